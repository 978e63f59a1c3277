// Stand-in for the DPM recorder control (PIA.DpmCtrlLib): the recorder is the folder named by
// DPM_DEVICE_FOLDER, its identity and settings come from device.ini there, and what it shows on its
// display is printed to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PIA.DpmCtrlLib
{
	public enum dpmDeviceType
	{
		USB_SEC_Spc51_52 = 30
	}

	public enum Symbol
	{
		Connected,
		Transfer,
		Successful,
		Unsuccessful
	}

	public class DPMControlClass
	{
		private readonly DeviceFolder _folder;

		public DPMControlClass()
		{
			_folder = new DeviceFolder("DPM_DEVICE_FOLDER", () => Raise(DeviceReady), () => Raise(DeviceDisconnected));
		}

		/// <summary>
		/// Raised with device id 0 when the recorder is connected and ready.
		/// </summary>
		public event Action<int> DeviceReady;

		public event Action<int> DeviceDisconnected;

		public void Start()
		{
			_folder.Start();
		}

		/// <summary>
		/// The connected recorder, or null.
		/// </summary>
		public DPMDevice get_DPMDevice(int deviceId)
		{
			return deviceId == 0 && _folder.IsConnected ? new DPMDevice(_folder.RootPath, _folder.ReadSettings()) : null;
		}

		private static void Raise(Action<int> handler)
		{
			if (handler != null)
			{
				handler(0);
			}
		}
	}

	public class DPMDevice
	{
		private readonly Dictionary<string, string> _settings;

		internal DPMDevice(string driveLetter, Dictionary<string, string> settings)
		{
			DriveLetter = driveLetter;
			_settings = settings;
			DeviceSettings = new DPMDeviceSettings
			{
				DownloadFilter = int.Parse(Get("DownloadFilter", "0"), CultureInfo.InvariantCulture),
				Keyword1String = Get("Keyword1String", string.Empty),
				DeleteFilesAfterDownload = bool.Parse(Get("DeleteFilesAfterDownload", "false")),
				MassStorageWriteProtection = bool.Parse(Get("MassStorageWriteProtection", "false"))
			};
		}

		public string DriveLetter { get; private set; }

		public DPMDeviceSettings DeviceSettings { get; private set; }

		public dpmDeviceType DeviceType
		{
			get { return (dpmDeviceType)int.Parse(Get("DeviceType", "0"), CultureInfo.InvariantCulture); }
		}

		public string MACAddress
		{
			get { return Get("MACAddress", string.Empty); }
		}

		public string FirmwareVersion
		{
			get { return Get("FirmwareVersion", string.Empty); }
		}

		public int BuildNumber
		{
			get { return int.Parse(Get("BuildNumber", "0"), CultureInfo.InvariantCulture); }
		}

		public void DeleteFile(string filePath)
		{
			File.Delete(filePath);
		}

		public void DisplaySymbol(Symbol symbol)
		{
			Console.WriteLine(symbol);
		}

		private string Get(string key, string defaultValue)
		{
			string value;
			return _settings.TryGetValue(key, out value) ? value : defaultValue;
		}
	}

	public class DPMDeviceSettings
	{
		public int DownloadFilter { get; internal set; }

		public string Keyword1String { get; internal set; }

		public bool DeleteFilesAfterDownload { get; internal set; }

		public bool MassStorageWriteProtection { get; internal set; }
	}
}
