/*
 * Holds one static flag, AssemblyInfoHasBeenLogged, starting false; its getter and setter both
 * lock the same static object, so threads read and write it one at a time.
 */
using System;

namespace Zentevik.GALNENIA.SpeechExec.Internal.SELogging
{
    public sealed class StartupTimeLogFlag
    {
        public static Boolean AssemblyInfoHasBeenLogged
        {
            get 
            {
                lock(m_oLockObj)
                {
                    return m_bAssemblyInfoHasBeenLogged;
                }
            }

            set
            {
                lock(m_oLockObj)
                {
                    m_bAssemblyInfoHasBeenLogged = value;
                }
            }
        }


        private static Boolean m_bAssemblyInfoHasBeenLogged = false;

        private static object  m_oLockObj = new object();
    }
}
