// Stand-in support shared by the DPM control and SpeechAir SDK stand-ins: a device is a folder named
// by an environment variable, connected while the folder exists, with an optional device.ini of
// key=value lines for its identity and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PIA.DpmCtrlLib
{
	internal sealed class DeviceFolder
	{
		private readonly string _path;
		private readonly Action _connected;
		private readonly Action _disconnected;
		private readonly SynchronizationContext _context;
		private readonly object _lock = new object();
		private Timer _timer;
		private bool _wasConnected;

		internal DeviceFolder(string environmentVariable, Action connected, Action disconnected)
		{
			_path = Environment.GetEnvironmentVariable(environmentVariable);
			_connected = connected;
			_disconnected = disconnected;
			// Events reach the program on the thread that started the watch, as the real controls
			// raise theirs on the UI thread.
			_context = SynchronizationContext.Current;
		}

		/// <summary>
		/// Looks for the folder at once and then about once a second.
		/// </summary>
		internal void Start()
		{
			_timer = new Timer(state => Look(), null, 0, 1000);
		}

		internal bool IsConnected
		{
			get { return !string.IsNullOrEmpty(_path) && Directory.Exists(_path); }
		}

		/// <summary>
		/// The folder path with a trailing separator.
		/// </summary>
		internal string RootPath
		{
			get { return _path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar; }
		}

		/// <summary>
		/// The device.ini values; empty when there is no device.ini.
		/// </summary>
		internal Dictionary<string, string> ReadSettings()
		{
			var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string iniPath = Path.Combine(_path, "device.ini");
			if (File.Exists(iniPath))
			{
				foreach (string line in File.ReadAllLines(iniPath))
				{
					int separator = line.IndexOf('=');
					if (separator > 0)
					{
						settings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
					}
				}
			}
			return settings;
		}

		private void Look()
		{
			Action raise;
			lock (_lock)
			{
				bool connected = IsConnected;
				if (connected == _wasConnected)
				{
					return;
				}
				_wasConnected = connected;
				raise = connected ? _connected : _disconnected;
			}
			if (_context != null)
			{
				_context.Post(state => raise(), null);
			}
			else
			{
				raise();
			}
		}
	}
}
