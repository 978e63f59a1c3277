using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Zentevik.GALNENIA.SpeechExec.Internal.SELogging;

namespace Zentevik.GALNENIA.SpeechExec
{
	/// <summary>
	/// Writes each call as one line to the log file of the entry assembly in the temporary folder.
	/// Logging never throws to the caller.
	/// </summary>
	public static class Trace
	{
		private static readonly object m_oLockObj = new object();

		internal static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), GetEntryAssemblyName().Name + ".log");

		private static readonly Logger m_logger = new Logger(LogFilePath);

		public static void LogEnter(string className, string methodName)
		{
			Write("ENTER " + className + "." + methodName);
		}

		public static void LogEnter(string className, string methodName, string format, params object[] args)
		{
			Write("ENTER " + className + "." + methodName + "(" + Format(format, args) + ")");
		}

		public static void Log(string message)
		{
			Write("INFO  " + message);
		}

		public static void LogError(Exception exception)
		{
			Write("ERROR " + exception);
		}

		public static void LogError(string message)
		{
			Write("ERROR " + message);
		}

		public static void LogError(string message, Exception exception)
		{
			Write("ERROR " + message + " " + exception);
		}

		public static void LogDebug(object value)
		{
			Write("DEBUG " + value);
		}

		public static void LogDebug(string format, params object[] args)
		{
			Write("DEBUG " + Format(format, args));
		}

		/// <summary>
		/// A message without arguments is taken as it is, so braces in it need no escaping.
		/// </summary>
		private static string Format(string format, object[] args)
		{
			try
			{
				return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
			}
			catch (FormatException)
			{
				return format + " " + string.Join(", ", args);
			}
		}

		private static AssemblyName GetEntryAssemblyName()
		{
			return (Assembly.GetEntryAssembly() ?? typeof(Trace).Assembly).GetName();
		}

		private static void Write(string message)
		{
			try
			{
				lock (m_oLockObj)
				{
					// The first line of a process names the program and its version.
					if (!StartupTimeLogFlag.AssemblyInfoHasBeenLogged)
					{
						StartupTimeLogFlag.AssemblyInfoHasBeenLogged = true;
						AssemblyName name = GetEntryAssemblyName();
						m_logger.LogUsage("START " + name.Name + " " + name.Version);
					}
					m_logger.LogUsage(message);
				}
			}
			catch
			{
			}
		}
	}
}
