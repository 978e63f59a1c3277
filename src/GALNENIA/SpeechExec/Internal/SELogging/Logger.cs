/*
 * Forwards usage messages to a FileAppender built from the given path (appending unless told
 * otherwise), which opens the file on the first LogUsage call; DeInitLogger closes it and swallows
 * any exception.
 */
namespace Zentevik.GALNENIA.SpeechExec.Internal.SELogging
{
    public class Logger
    {
        #region public interafce
        public Logger(string sLogFilePath)
        {
            m_logger = new FileAppender(sLogFilePath);
        }
        public Logger(string sLogFilePath, bool bAppendToFile)
        {
            m_logger = new FileAppender(sLogFilePath, bAppendToFile);
        }
        public void LogUsage(string message)
        {
            if (m_logger != null)
                m_logger.SubAppend(message);
        }
        /// <summary>
        /// Finalization also runs DeInitLogger, so the file is closed even when no caller did so.
        /// </summary>
        ~Logger()
        {
            DeInitLogger();
        }
        public void DeInitLogger()
        {
            try
            {
                if (m_logger != null)
                    m_logger.CloseFile();
            }
            catch
            {

            }

        }

        #endregion // public interafce

        private FileAppender m_logger; 

    }
}
