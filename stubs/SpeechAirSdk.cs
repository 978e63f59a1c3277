// Stand-in for the SpeechAir SDK (PSP.SpeechAir.SDK): the SpeechAir is the folder named by
// SPEECHAIR_DEVICE_FOLDER, and its serial number and firmware version come from device.ini there.
using System;
using PIA.DpmCtrlLib;

namespace PSP.SpeechAir.SDK
{
	public enum SpeechAirControlMode
	{
		Default
	}

	public interface ISpeechAirDevice
	{
		/// <summary>
		/// The folder that holds the recorder's dictations, with a trailing separator.
		/// </summary>
		string ZentevikDictationRecorderDictationPath { get; }

		string SerialNumber { get; }

		SpeechAirOSConfiguration SpeechAirOSConfiguration { get; }
	}

	public class SpeechAirOSConfiguration
	{
		public SpeechAirFirmware Firmware { get; internal set; }
	}

	public class SpeechAirFirmware
	{
		public string Version { get; internal set; }
	}

	public class SpeechAirControl
	{
		private DeviceFolder _folder;

		public event Action<ISpeechAirDevice> DeviceConnected;

		public void Initialize(SpeechAirControlMode mode)
		{
			_folder = new DeviceFolder("SPEECHAIR_DEVICE_FOLDER", OnConnected, () => { });
			_folder.Start();
		}

		/// <summary>
		/// The connected SpeechAir, or null.
		/// </summary>
		public ISpeechAirDevice ConnectedDevice
		{
			get { return _folder != null && _folder.IsConnected ? new SpeechAirDevice(_folder) : null; }
		}

		private void OnConnected()
		{
			var handler = DeviceConnected;
			var device = ConnectedDevice;
			if (handler != null && device != null)
			{
				handler(device);
			}
		}

		private class SpeechAirDevice : ISpeechAirDevice
		{
			internal SpeechAirDevice(DeviceFolder folder)
			{
				var settings = folder.ReadSettings();
				string value;
				ZentevikDictationRecorderDictationPath = folder.RootPath;
				SerialNumber = settings.TryGetValue("SerialNumber", out value) ? value : string.Empty;
				SpeechAirOSConfiguration = new SpeechAirOSConfiguration
				{
					Firmware = new SpeechAirFirmware { Version = settings.TryGetValue("Version", out value) ? value : string.Empty }
				};
			}

			public string ZentevikDictationRecorderDictationPath { get; private set; }

			public string SerialNumber { get; private set; }

			public SpeechAirOSConfiguration SpeechAirOSConfiguration { get; private set; }
		}
	}
}
