using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Zentevik.DpmConnectForMinoza;

// The tests share the registry key, the named mutex and the device folders' environment variables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DpmConnectForMinoza.Tests
{
    /// <summary>
    /// A fresh settings key and a temporary folder for each test; the folder is given in the UNC
    /// form that the program accepts (\\tmp\name stands for /tmp/name under MONO_IOMAP=all).
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string Root = "/tmp/dpmtest-" + Guid.NewGuid().ToString("N");
        protected readonly List<string> Balloons = new List<string>();
        private readonly List<Action> _cleanups = new List<Action>();

        protected TestBase()
        {
            Registry.CurrentUser.DeleteSubKeyTree(DpmConnectForMinozaMainClass.DpmConnectForMinozaRootRegistryKey, false);
            Registry.CurrentUser.CreateSubKey(DpmConnectForMinozaMainClass.DpmConnectForMinozaRootRegistryKey).Close();
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("DPM_DEVICE_FOLDER", Real("dpm"));
            Environment.SetEnvironmentVariable("SPEECHAIR_DEVICE_FOLDER", Real("speechair"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Real("config"));
        }

        protected string Real(string name)
        {
            return Path.Combine(Root, name);
        }

        protected string Unc(string name)
        {
            return "\\" + Root.Replace('/', '\\') + "\\" + name;
        }

        protected static void SetSetting(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DpmConnectForMinozaMainClass.DpmConnectForMinozaRootRegistryKey, true))
            {
                key.SetValue(name, value);
            }
        }

        protected static string GetSetting(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DpmConnectForMinozaMainClass.DpmConnectForMinozaRootRegistryKey))
            {
                return key.GetValue(name) as string;
            }
        }

        /// <summary>
        /// Fills a device folder elsewhere; Connect then moves it into place, so it appears complete.
        /// </summary>
        protected string Stage(string name, string deviceIni)
        {
            string staging = Real(name + ".staging");
            Directory.CreateDirectory(staging);
            File.WriteAllText(Path.Combine(staging, "device.ini"), deviceIni);
            return staging;
        }

        protected void Connect(string name)
        {
            Directory.Move(Real(name + ".staging"), Real(name));
        }

        /// <summary>
        /// An instance as the program makes it, reporting to this test inline on the worker thread.
        /// </summary>
        internal DpmConnectForMinozaInstance CreateInstance(DpmConnectForMinozaHelper helper, List<DownloadStateArgs> states = null)
        {
            var instance = new DpmConnectForMinozaInstance(helper) { SynchronizationContext = new InlineContext() };
            _cleanups.Add(instance.Dispose);
            instance.DisplayBalloonTip += (text, icon) => { lock (Balloons) Balloons.Add(icon + ": " + text); };
            if (states != null)
            {
                instance.DownloadStateChanged += (sender, args) => states.Add(args);
            }
            return instance;
        }

        /// <summary>
        /// The tray context as the program makes it, on the UI thread of this test.
        /// </summary>
        internal DpmConnectAppContext CreateContext(DpmConnectForMinozaHelper helper)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var context = new DpmConnectAppContext(helper);
            _cleanups.Add(() => { context.ExitThread(); context.RunningInstance.Dispose(); });
            return context;
        }

        internal static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        internal static string LogText()
        {
            using (var reader = new StreamReader(new FileStream(Zentevik.GALNENIA.SpeechExec.Trace.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Pumps the message loop until the condition holds, for at most ten seconds.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        protected bool HasBalloon(string start)
        {
            lock (Balloons) return Balloons.Exists(b => b.StartsWith(start, StringComparison.Ordinal));
        }

        /// <summary>
        /// A dictation of 2048 bytes; a .dss or .ds2 gets the header image that the header library
        /// reads at 512, with the fields laid out as NativeMethods.Dpm2Header.
        /// </summary>
        internal static void WriteDictation(string path, byte eol, byte priority, uint length, string keyword1, string keyword2, string keyword5)
        {
            var bytes = new byte[2048];
            for (int i = 1024; i < bytes.Length; i++) bytes[i] = 0xFF;
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension == ".dss" || extension == ".ds2")
            {
                bytes[0] = 0x02;
                Encoding.ASCII.GetBytes(extension.Substring(1), 0, 3, bytes, 1);
                bytes[512 + Offset("bEOL")] = eol;
                bytes[512 + Offset("bPriorityLevel")] = priority;
                BitConverter.GetBytes(length).CopyTo(bytes, 512 + Offset("dwExactLengthOfDictation"));
                BitConverter.GetBytes((ushort)0x0103).CopyTo(bytes, 512 + Offset("wCompressionMode"));
                Encoding.ASCII.GetBytes(keyword1).CopyTo(bytes, 512 + Offset("szKeyword1String"));
                Encoding.ASCII.GetBytes(keyword2).CopyTo(bytes, 512 + Offset("szKeyword2String"));
                Encoding.ASCII.GetBytes(keyword5).CopyTo(bytes, 512 + Offset("szKeyword5String"));
            }
            File.WriteAllBytes(path, bytes);
        }

        internal static int Offset(string field)
        {
            return Marshal.OffsetOf(typeof(NativeMethods.Dpm2Header), field).ToInt32();
        }

        public virtual void Dispose()
        {
            _cleanups.ForEach(cleanup => cleanup());
            foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
            {
                form.Dispose();
            }
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// Records the errors that the program would show in a message box.
    /// </summary>
    internal class RecordingHelper : DpmConnectForMinozaHelper
    {
        internal readonly List<string> Errors = new List<string>();

        internal override void ShowError(string errorMessage)
        {
            Errors.Add(errorMessage);
        }
    }

    /// <summary>
    /// Runs what the program posts to its UI thread at once, on the posting thread.
    /// </summary>
    internal class InlineContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object state)
        {
            callback(state);
        }
    }
}
