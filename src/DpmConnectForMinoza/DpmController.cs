/*
 * Wraps the DPM COM control and caches what it reports about the docked device. Initialize keeps
 * the control, attaches the ready and disconnect handlers and starts it. When a device becomes
 * ready, device 0's type and settings are copied into properties, each read falling back to a
 * default if it throws, and DeviceReady is raised. The deletion, symbol and about-box methods work
 * from these cached values, and failing device calls are swallowed rather than passed on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using PIA.DpmCtrlLib;
using Zentevik.DpmConnectForMinoza.Interfaces;
using Zentevik.DpmConnectForMinoza.Properties;
using Zentevik.GALNENIA.SpeechExec;

namespace Zentevik.DpmConnectForMinoza
{
	internal class DpmController : IDpmController
	{
		private const int ThirdPartyDeviceTypeValue = 25;

		/// <summary>
		/// Null until Initialize runs; DisplaySymbol and GetDpmInfoForAboutBox only touch it once
		/// IsDeviceReady is true, which needs a ready event.
		/// </summary>
		private DPMControlClass _dpmControl;

		/// <summary>
		/// Raised only after the properties below are filled in, and not at all when device 0
		/// cannot be fetched.
		/// </summary>
		public event Action DeviceReady;

		public DpmController()
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name);
		}

		/// <summary>
		/// Keeps the control, hooks the device handlers to its events and starts it.
		/// </summary>
		public void Initialize(DPMControlClass dpmControl)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name);

			_dpmControl = dpmControl;
			// Handlers are attached before Start so events raised once the control runs reach
			// them.
			_dpmControl.DeviceReady += OnDeviceReady;
			_dpmControl.DeviceDisconnected += OnDeviceDisconnected;
			_dpmControl.Start();
		}

		public void OnDeviceReady(int deviceId)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name, "{0}", deviceId);

			// Set before the device lookup and regardless of deviceId, so the flag is true even
			// when device 0 is null and nothing else is updated.
			IsDeviceReady = true;

			var device = _dpmControl.get_DPMDevice(0);
			if (device != null)
			{
				try
				{
					// If the type cannot be read the device is treated as not third-party, so the
					// settings below are still attempted.
					IsThirdPartyDeviceConnected = device.DeviceType == (dpmDeviceType)ThirdPartyDeviceTypeValue;
				}
				catch (Exception ex)
				{
					IsThirdPartyDeviceConnected = false;
					Trace.LogError("Could not get IsThirdPartyDeviceConnected");
					Trace.LogError(ex);
				}

				// Only DPM is enabled to read device setting. 
				if (!IsThirdPartyDeviceConnected)
				{
					try
					{
						DownloadFilter = (DownloadFilter)device.DeviceSettings.DownloadFilter;
					}
					catch (Exception ex)
					{
						DownloadFilter = DownloadFilter.AllFiles;
						Trace.LogError("Could not get DeviceSettings.DownloadFilter");
						Trace.LogError(ex);
					}

					// The keyword is only read for keyword filtering; otherwise
					// DownloadFilterKeyword1 keeps whatever value it held before.
					if (DownloadFilter == DownloadFilter.SelectByKeyword)
					{
						try
						{
							DownloadFilterKeyword1 = device.DeviceSettings.Keyword1String;
						}
						catch (Exception ex)
						{
							DownloadFilterKeyword1 = string.Empty;
							Trace.LogError("Could not get DeviceSettings.Keyword1String");
							Trace.LogError(ex);
						}
					}

					try
					{
						IsDeleteFilesAfterDownloadEnabled = device.DeviceSettings.DeleteFilesAfterDownload;
					}
					catch (Exception ex)
					{
						IsDeleteFilesAfterDownloadEnabled = true;
						Trace.LogError("Could not get DeviceSettings.DeleteFilesAfterDownload");
						Trace.LogError(ex);
					}

					try
					{
						IsMassStorageWriteProtected = device.DeviceSettings.MassStorageWriteProtection;
					}
					catch (Exception ex)
					{
						IsMassStorageWriteProtected = false;
						Trace.LogError("Could not get DeviceSettings.MassStorageWriteProtection");
						Trace.LogError(ex);
					}
				}
				else
				{
					// Third-party devices get fixed values: all files, delete after download, no
					// write protection.
					DownloadFilter = DownloadFilter.AllFiles;
					IsDeleteFilesAfterDownloadEnabled = true;
					IsMassStorageWriteProtected = false;
				}
				try
				{
					DriveLetter = device.DriveLetter;
				}
				catch (Exception ex)
				{
					DriveLetter = null;
					Trace.LogError("Could not get DriveLetter");
					Trace.LogError(ex);
				}

				var handler = DeviceReady;
				if (handler != null)
				{
					handler();
				}
			}
		}

		public void OnDeviceDisconnected(int deviceId)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name, "{0}", deviceId);

			// Only the flag is cleared; the drive letter and settings keep their last values.
			IsDeviceReady = false;
		}

		public virtual bool IsDeviceReady { get; private set; }

		public string DriveLetter { get; private set; }

		public bool IsThirdPartyDeviceConnected { get; private set; }

		public virtual DownloadFilter DownloadFilter { get; internal set; }

		public virtual string DownloadFilterKeyword1 { get; internal set; }

		public virtual bool IsDeleteFilesAfterDownloadEnabled { get; internal set; }

		public virtual bool IsMassStorageWriteProtected { get; internal set; }

		/// <summary>
		/// Builds the about-box text from "-" placeholders, overwriting each only when its own read
		/// succeeds; with no ready device all three stay "-".
		/// </summary>
		public virtual string GetDpmInfoForAboutBox()
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name);

			string dpmInfo = "-";
			string firmwareVersion = "-";
			string dockingSerial = "-";

			try
			{
				if (IsDeviceReady)
				{
					var device = _dpmControl.get_DPMDevice(0);
					if (device != null)
					{
						try
						{
							dockingSerial = device.MACAddress;
						}
						catch
						{
						}

						try
						{
							// get correct DPM device type
							DpmDeviceType type = DpmDeviceType.DPM3_9600;
							// A Spc51_52 type whose MAC address parses above 100000, such as
							// "123456", is shown as DTS_9850_00, while "99999" keeps the cast
							// type; a non-numeric address makes int.Parse throw and the name stays
							// "-".
							if (device.DeviceType == dpmDeviceType.USB_SEC_Spc51_52
								&& int.Parse(dockingSerial, NumberFormatInfo.InvariantInfo) > 100000)
							{
								type = DpmDeviceType.DTS_9850_00;
							}
							else
							{
								type = (DpmDeviceType)device.DeviceType;
							}
							dpmInfo = type.ToString();
							string localizedDpmInfo;

							// A resource named TextDpmDeviceType_ plus the enum name overrides the
							// raw enum name when present.
							localizedDpmInfo = Resources.ResourceManager.GetString("TextDpmDeviceType_" + type.ToString());
							if (localizedDpmInfo != null)
							{
								dpmInfo = localizedDpmInfo;
							}
						}
						catch
						{
						}

						try
						{
							// For example version "1.2" with build 345 gives "1.2.b345".
							firmwareVersion = device.FirmwareVersion + ".b" +
											  device.BuildNumber.ToString(NumberFormatInfo.InvariantInfo);
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.LogError(ex);
			}

			return String.Format(CultureInfo.CurrentUICulture, Resources.TextDeviceAboutBoxInfo,
			                     "DPM", dpmInfo, firmwareVersion, dockingSerial);
		}

		public void DeleteFileIfSettingIsEnabled(string filePath)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name, "{0}", filePath);

			// Nothing is deleted when the setting is off; with write protection on, the file is
			// removed through the device instead of the file system.
			if (IsDeleteFilesAfterDownloadEnabled)
			{
				if (IsMassStorageWriteProtected)
				{
					TryDeleteFileFromSpecialDpm(filePath);
				}
				else
				{
					TryDeleteFileNormal(filePath);
				}
			}
		}

		internal virtual void TryDeleteFileFromSpecialDpm(string filePath)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name, "{0}", filePath);

			try
			{
				var device = _dpmControl.get_DPMDevice(0);
				if (device != null)
				{
					device.DeleteFile(filePath);
				}
			}
			catch
			{
			}
		}

		internal virtual void TryDeleteFileNormal(string filePath)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name, "{0}", filePath);

			try
			{
				File.Delete(filePath);
			}
			catch
			{
			}
		}

		public void DisplaySymbol(Symbol symbolToShow)
		{
			Trace.LogEnter(GetType().Name, MethodBase.GetCurrentMethod().Name, "{0}", symbolToShow);

			try
			{
				if (IsDeviceReady)
				{
					var device = _dpmControl.get_DPMDevice(0);
					if (device != null)
					{
						device.DisplaySymbol(symbolToShow);
					}
				}
			}
			catch
			{
			}
		}
	}
}
