using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Zentevik.DpmConnectForMinoza.Interfaces;
using Zentevik.GALNENIA.SpeechExec;
using Zentevik.DpmConnectForMinoza.Properties;
using PIA.DpmCtrlLib;
using PSP.SpeechAir.SDK;
using Trace = Zentevik.GALNENIA.SpeechExec.Trace;


namespace Zentevik.DpmConnectForMinoza
{
	#region DpmDownloadInstance

	/// <summary>
	/// This class is responsible for download dictation files from the connected DPM device.
	/// </summary>
	class DpmConnectForMinozaInstance : IDisposable
	{
		#region Constants

		/// <summary>
		/// The name of the global mutex object (single application instance).
		/// </summary>
		internal const string DPM_CONNECT_FOR_MINOZA_MUTEX_NAME = "DpmConnectPro_1234567890987654321";

		#endregion // Constants

		#region Fields

		/// <summary>
		/// Named mutex held for the process lifetime so a second start can detect the running
		/// instance; released and closed in Dispose.
		/// </summary>
		private Mutex _mutex;
		/// <summary>
		/// True only when this process created the mutex; IsFirst reports it and Dispose resets it
		/// to false.
		/// </summary>
		private bool _newCreated;

		private IDpmController _dpmController;
		private DpmConnectForMinozaHelper _helper;

		private SpeechAirControl _speechAirControl;
        /// <summary>
        /// Guards the check-and-set of IsDownloadRunning and IsDownloadAborted so a DPM and a
        /// SpeechAir connect cannot both start a download.
        /// </summary>
        private object _downloadLockObject = new Object();

		#endregion Fields

		#region Events
		/// <summary>
		/// Event which is raised in order to display ballon tip messages by UI.
		/// </summary>
		internal event Action<string, ToolTipIcon> DisplayBalloonTip;

		/// <summary>
		/// Occurs when the download state changed
		/// </summary>
		internal virtual event EventHandler<DownloadStateArgs> DownloadStateChanged;


        internal event Action ShowSpeechAirSettings;

		#endregion Events

		#region Constructor

		/// <summary>
		/// Constructs a new <see cref="DpmConnectForMinozaInstance"/>
		/// </summary>
		internal DpmConnectForMinozaInstance(DpmConnectForMinozaHelper helper)
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "DpmConnectForMinozaInstance");
			_helper = helper;
			// The out flag is false when another process already owns a mutex of this name, which
			// makes IsFirst false.
			_mutex = _helper.CreateMutex(DPM_CONNECT_FOR_MINOZA_MUTEX_NAME, out _newCreated);
		}
		#endregion Constructor
		#region Properties

        /// <summary>
        /// False when another instance already created the mutex.
        /// </summary>
        internal virtual bool IsFirst
		{
			get
			{
				return _newCreated;
			}
		}

        /// <summary>
        /// Set by AbortDpmDownloadIfRunning and never reset here, so once true no later download
        /// starts in this instance.
        /// </summary>
        internal virtual bool IsDownloadAborted { get; set; }

        internal virtual bool IsDownloadRunning { get; set; }

		/// <summary>
		/// Must be assigned before any download runs, since symbol display and progress events are
		/// posted through it without a null check.
		/// </summary>
		public SynchronizationContext SynchronizationContext { get; set;}

		#endregion Properties
		#region Methods
		#region Public Methods
		/// <summary>
		/// Perform application defined tasks associated with freeing, releasing, or 
		/// resetting unmanaged resources
		/// </summary>
		public void Dispose()
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "Dispose");
			if (_mutex != null)
			{
				try
				{
					// ReleaseMutex throws when this thread does not own the mutex, which is
					// ignored so Close still runs.
					_mutex.ReleaseMutex();
				}
				catch
				{
				}
				try
				{
					_mutex.Close();
				}
				catch
				{
				}

				_newCreated = false;
			}

		}
        #endregion Public Methods

        #region Download Methods

        /// <summary>
        /// Maps the stored language to a culture: "de" gives de-DE, "fr" gives fr-FR, anything
        /// else, null or a failed read gives en-US.
        /// </summary>
        internal virtual CultureInfo GetUICultureInfo(RegistryManager regMan)
        {
            Trace.LogEnter("DpmConnectForMinozaInstance", "GetUICultureInfo");
            string lang = null;
            try
            {
                lang = regMan.GetLanguage();
            }
            catch
            { }

            if (string.IsNullOrEmpty(lang))
            {
                return new CultureInfo("en-US");
            }
            // ToLower makes the match case-insensitive, so "DE" also gives de-DE.
            switch (lang.ToLower())
            {
                case "de":
                    return new CultureInfo("de-DE");
                case "fr":
                    return new CultureInfo("fr-FR");
                default:
                    return new CultureInfo("en-US");
            }
        }

        internal virtual bool CheckSpcApiDll()
        {
            Trace.LogEnter("DpmConnectForMinozaInstance", "CheckSpcApiDll");
            if (!_helper.CheckSpcApiDll())
            {
                _helper.ShowError(string.Format(Resources.ErrorModuleCannotBeFound, "SpeechExecSpcapi.dll"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false and shows an error when the control cannot be created; the DeviceReady
        /// handler is attached only on success.
        /// </summary>
        internal virtual bool InitializeDpmControl(IDpmController dpmController)
        {
            Trace.LogEnter("DpmConnectForMinozaInstance", "InitializeDpmControl");
            _dpmController = dpmController;
            try
            {
                _dpmController.Initialize(new DPMControlClass());
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                _helper.ShowError(string.Format(Resources.ErrorModuleCannotBeFound, "dpmctrl.dll"));
                return false;
            }
            // Subscribed after Initialize succeeds so no device event arrives for a controller
            // that failed to start.
            _dpmController.DeviceReady += DpmDeviceReady;
            return true;
        }

        internal bool InitializeSpeechAirControl()
        {
            try
            {
                // On failure _speechAirControl may stay null; the about-box methods read it
                // without a null check.
                _speechAirControl = new SpeechAirControl();
                _speechAirControl.Initialize(SpeechAirControlMode.Default);
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                _helper.ShowError(Resources.ErrorCouldNotInitializeSpeechAirControl);
                return false;
            }
            _speechAirControl.DeviceConnected += SpeechAirDeviceConnected;
            return true;
        }

        /// <summary>
        /// A null device means use the currently connected one, e.g. when the download is started
        /// from the settings page.
        /// </summary>
        internal void StartSpeechAirDownload(ISpeechAirDevice device)
        {
            if (device == null)
            {
                device = _speechAirControl.ConnectedDevice;
            }

            // Only one download at a time: a second request while one runs, or after an abort, is
            // dropped without notice.
            lock (_downloadLockObject)
			{
				if (IsDownloadAborted || IsDownloadRunning)
				{
					return;
				}
				IsDownloadRunning = true;
			}

			DownloadInfo downloadInfo = new DownloadInfo
			{
				CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
				DeviceType = DeviceType.SpeechAir
			};
			try
			{
				// A failure here is tolerated; a null path is later caught in Download by the path
				// check.
				downloadInfo.DictationPath = device.ZentevikDictationRecorderDictationPath;
			}
			catch (Exception ex)
			{
				Trace.LogError("Cannot get PDR dictation path!", ex);
				// We do not exit the method since we do not need the dictation path when the PDR mode is off
				// dictation path should only be required when the PDR mode is on and we catch this error during Download()
				downloadInfo.DictationPath = null;
			}

			// continue download process in Threadpool
			_helper.QueueWorkItemInThreadPool(Download, downloadInfo);
		}

		/// <summary>
		/// Shows the settings page instead of downloading when the user asked for it or the page
		/// was never shown yet.
		/// </summary>
		void SpeechAirDeviceConnected(ISpeechAirDevice device)
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "SpeechAirDeviceConnected");
			// If user wants it or it is the first time show the settings page else download directly
			if (_helper.GetSpeechAirShowSettingsPageBeforeDownload() || !_helper.GetSpeechAirSettingsTabShown())
			{
                ShowSpeechAirSettings();
			}
			else
			{
				StartSpeechAirDownload(device);
			}
		}

		/// <summary>
		/// Runs on the controller's event thread; the actual copy is moved to the thread pool so
		/// the event returns quickly.
		/// </summary>
		internal virtual void DpmDeviceReady()
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "DpmDeviceReady");
			// set lock only before executing DpmDeviceReady
			lock (_downloadLockObject)
			{
				if (IsDownloadAborted || IsDownloadRunning)
				{
					return;
				}
				IsDownloadRunning = true;
			}

			DownloadInfo downloadInfo = new DownloadInfo
			{
				CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
				DeviceType = DeviceType.DPM,
				DictationPath = null
			};

			// continue download process in Threadpool
			_helper.QueueWorkItemInThreadPool(Download, downloadInfo);
		}

		/// <summary>
		/// Thread-pool entry point. The finally clears IsDownloadRunning on every exit path,
		/// including early returns and exceptions, which AbortDpmDownloadIfRunning waits on.
		/// </summary>
		internal virtual void Download(object state)
		{
			try
			{
				DownloadInfo downloadInfo = state as DownloadInfo;
				if (downloadInfo == null)
				{
					Trace.LogError("Invalid DownloadInfo argument!");
					return;
				}
				CurrentDeviceType = downloadInfo.DeviceType;
				// Third-party DPM devices are skipped silently, without a balloon tip.
				if ((downloadInfo.DeviceType == DeviceType.DPM) && (_dpmController.IsThirdPartyDeviceConnected))
				{
					// ignore third party devices
					return;
				}

				// set UI culture, because this thread will call resource dependent methods
				Thread.CurrentThread.CurrentUICulture = downloadInfo.CurrentUICulture;

				// read dictations from DPM device
				string driveOrDictationPath = downloadInfo.DeviceType == DeviceType.DPM ? _dpmController.DriveLetter : downloadInfo.DictationPath;
				// For DPM the path is the device drive letter, for SpeechAir the dictation path
				// taken at connect time.
				if (driveOrDictationPath == null || !_helper.IsPathAccessible(driveOrDictationPath))
				{
					ShowBalloonTip(Resources.ErrorCannotRetrieveDpmDriveLetterOrNotAccessible, ToolTipIcon.Error);
					return;
				}

				// get and check download folder
				_helper.DeviceType = downloadInfo.DeviceType;
				string downloadFolder = _helper.GetDownloadFolder();
				if (String.IsNullOrEmpty(downloadFolder))
				{
					ShowBalloonTip(Resources.ErrorDownloadNotPossibleBecauseDonwloadFolderCannotBeDetermined, ToolTipIcon.Error);
					return;
				}
				// Checked before copying so a missing or read-only folder yields one message
				// instead of one failure per file.
				if (!_helper.IsDirectoryWritable(downloadFolder, true))
				{
					ShowBalloonTip(string.Format(Resources.ErrorDownloadNotPossibleBecauseDonwloadFolderIsNotAccessible, downloadFolder, Resources.TextProductName), ToolTipIcon.Error);
					return;
				}

				// abort if download is already aborted
				if (IsDownloadAborted)
				{
					return;
				}

				// get dictations from device
				string[] dpmDictations = _helper.GetDictationsToDownload(
					driveOrDictationPath,
					downloadInfo.DeviceType == DeviceType.DPM ? _dpmController.IsThirdPartyDeviceConnected : false
				);
				if (dpmDictations == null || dpmDictations.Length == 0)
				{
					ShowBalloonTip(Resources.InfoDownloadNoFileToDownload, ToolTipIcon.Info);
					return;
				}
				// copy dictation from device to download folder
				StartCopyFromDevice(dpmDictations, downloadFolder, downloadInfo);
			}
			finally
			{
				// download finished
				IsDownloadRunning = false;
			}
		}

        /// <summary>
        /// Copies each file, writes header defaults and optionally deletes the source. A per-file
        /// failure is counted and the loop continues; abort or DPM disconnect ends it early.
        /// DownloadFinishedArgs is always raised.
        /// </summary>
        internal virtual void StartCopyFromDevice(string[] dpmDictations, string downloadDirectory, DownloadInfo downloadInfo)
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "StartCopyFromDevice", "{0}", downloadDirectory);

			if (downloadInfo.DeviceType == DeviceType.DPM)
			{
				ShowSymbolOnDpmSynchronized(Symbol.Transfer);
			}
			RaiseDownloadProgressSynchronized(new DownloadStartedArgs(dpmDictations.Length));
			ShowBalloonTip(string.Format(Resources.InfoDownloadStarted, downloadInfo.DeviceType == DeviceType.DPM ? _dpmController.DriveLetter : downloadInfo.DictationPath), ToolTipIcon.Info);
			StringBuilder errorDictationList = new StringBuilder();
			// Counts failed files; only the first three are listed by name, the fourth adds "...",
			// later ones are only counted. E.g. 5 failures list 3 names plus "...".
			int failedFileCount = 0;
			try
			{
				foreach (string dpmDictation in dpmDictations)
				{
					// Abort is checked between files only; the file in progress finishes first.
					if (IsDownloadAborted)
					{
						if (downloadInfo.DeviceType == DeviceType.DPM)
						{
							ShowSymbolOnDpmSynchronized(Symbol.Connected);
						}
						return;
					}
					// A disconnect ends the loop; since errorDictationList may be empty, the code
					// after the finally still shows the success message.
					if ((downloadInfo.DeviceType == DeviceType.DPM) && (!_dpmController.IsDeviceReady))
					{
						ShowBalloonTip(Resources.ErrorDeviceDisconnectedDuringDownload, ToolTipIcon.Error);
						return;
					}

					RaiseDownloadProgressSynchronized(new DownloadProgressArgs(Path.GetFileName(dpmDictation)));

					// determine absolute path
					string dictationFilePath = _helper.GetAndCreateDownloadFilePath(_dpmController, dpmDictation, downloadDirectory, downloadInfo);

					// copy the file from the device
					if (!string.IsNullOrEmpty(dictationFilePath))
					{
						try
						{
							// Copy file
							_helper.CopyFile(dpmDictation, dictationFilePath);

							// Write Header 
							WriteEolHeaderWithoutLastModificationTimeChange(dictationFilePath, downloadInfo);

							// Delete file
							if (downloadInfo.DeviceType == DeviceType.DPM)
							{
								// The source is deleted only after copy and header write both
								// succeeded, because an exception there jumps past this step.
								_dpmController.DeleteFileIfSettingIsEnabled(dpmDictation);
							}
							else if (_helper.GetSpeechAirDeleteFilesAfterDownload())
							{
								// Delete DS1 File
								try
								{
									File.Delete(dpmDictation);
								}
								catch (Exception ex)
								{
									Trace.LogError(string.Format("Could not delete file after download. Path: {0}", dpmDictation), ex);
								}

								// Delete DS1.xml File
								var dpmDictationXmlPath = dpmDictation + ".xml";
								try
								{
									if (File.Exists(dpmDictationXmlPath))
									{
										File.Delete(dpmDictationXmlPath);
									}
								}
								catch (Exception ex)
								{
									Trace.LogError(string.Format("Could not delete xml file after download. Path: {0}", dpmDictationXmlPath), ex);
									// Rethrown so the file is reported as failed, unlike a failed
									// DS1 delete which is only logged.
									throw;
								}
							}
						}
						catch (Exception ex)
						{
							Trace.LogError("DpmConnectForMinozaInstance.StartCopyFromDevice ERROR:", ex);

							if (failedFileCount < 3)
							{
								errorDictationList.Append(Environment.NewLine + " " + _helper.GetFilePathWithEllipsis(dpmDictation));
							}
							else if (failedFileCount == 3)
							{
								errorDictationList.Append(Environment.NewLine + " ...");
							}
							++failedFileCount;

							RaiseDownloadProgressSynchronized(new DownloadFileFailedArgs());
						}
					}
				}
			}
			finally
			{
				// Raised even on early return so the UI leaves its progress state.
				RaiseDownloadProgressSynchronized(new DownloadFinishedArgs());
			}

			// when no error occured show success message
			if (errorDictationList.Length == 0)
			{
				if (downloadInfo.DeviceType == DeviceType.DPM)
				{
					ShowSymbolOnDpmSynchronized(Symbol.Successful);
				}
				ShowBalloonTip(Resources.InfoDownloadFinished, ToolTipIcon.Info);
				return;
			}
			// else show warning
			if (downloadInfo.DeviceType == DeviceType.DPM)
			{
				ShowSymbolOnDpmSynchronized(Symbol.Unsuccessful);
			}
			ShowBalloonTip(string.Format(Resources.InfoDownloadFinishedWithErrors, errorDictationList.ToString()), ToolTipIcon.Warning);
			return;
		}

        /// <summary>
        /// Writes header defaults while keeping the file's last modification time. If reading the
        /// time fails, the header is still written and the time is left as changed.
        /// </summary>
        internal virtual void WriteEolHeaderWithoutLastModificationTimeChange(string dictationFilePath, DownloadInfo downloadInfo)
        {
            Trace.LogEnter("DpmConnectForMinozaInstance", "WriteEolHeaderWithoutLastModificationTimeChange", "{0}", dictationFilePath);
            // ignore third party dictations (e.g. Grundig or noxon)
            if ((downloadInfo.DeviceType == DeviceType.DPM) && (_dpmController.IsThirdPartyDeviceConnected))
            {
                return;
            }

            // store the time before write to set it since writing the header would change it
            DateTime lastModificationTimeBeforeHeaderWrite = DateTime.MinValue;
            try
            {
                lastModificationTimeBeforeHeaderWrite = _helper.GetLastModificationTime(dictationFilePath);
            }
            catch
            { }
            
            // write the header defaults
            _helper.WriteDSSHeaderValues(dictationFilePath);

            // write the saved original modification time
            if (lastModificationTimeBeforeHeaderWrite != DateTime.MinValue)
            {
                try
                {
                    _helper.SetLastModificationTime(dictationFilePath, lastModificationTimeBeforeHeaderWrite);
                }
                catch
                { }
            }
        }

		/// <summary>
		/// Aborts the currently running DPM download process.
		/// </summary>
		internal void AbortDpmDownloadIfRunning()
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "AbortDpmDownloadIfRunning");
			lock (_downloadLockObject)
			{
				if (IsDownloadRunning)
				{
					IsDownloadAborted = true;
					ShowBalloonTip(Resources.InfoDownloadIsAborting, ToolTipIcon.Info);
				}
			}
			// Blocks the caller until Download's finally clears the flag, polling about once a
			// second; with no download running it returns at once.
			while (IsDownloadRunning)
			{
				Thread.Sleep(1100);
			}
		}

		#endregion Download Methods
		#region About Box Methods

		/// <summary>
		/// Returns the SpeechAir info for the About Box, see <see cref="GetDeviceInfoForAboutBox"/>.
		/// </summary>
		/// <returns>SpeechAir info for the About Box.</returns>
		internal string GetSpeechAirInfoForAboutBox()
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "GetSpeechAirInfoForAboutBox");
			string productName = "-";
			string firmwareVersion = "-";
			string serialNumber = "-";
			try
			{
				if (_speechAirControl.ConnectedDevice != null)
				{
					// currently only the SpeechAir 1100 exists
					productName = "SPA 1100";
					serialNumber = _speechAirControl.ConnectedDevice.SerialNumber;
					firmwareVersion = _speechAirControl.ConnectedDevice.SpeechAirOSConfiguration.Firmware.Version;
				}
			}
			catch (Exception ex)
			{
				Trace.LogError(ex);
			}

			// Each field stays "-" when no device is connected or reading it fails.
			return string.Format(Resources.TextDeviceAboutBoxInfo, "SpeechAir", productName, firmwareVersion, serialNumber);
		}

		/// <summary>
		/// Returns the device info for the About Box.
		/// </summary>
		/// <returns>Device info for the About Box.</returns>
		internal virtual string GetDeviceInfoForAboutBox()
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "GetDeviceInfoForAboutBox");
			// DPM info alone when no SpeechAir is connected; both, separated by a blank line, when
			// both devices are present.
			if (_speechAirControl.ConnectedDevice == null)
			{
				return _dpmController.GetDpmInfoForAboutBox();
			}
			else
			{
				if (_dpmController.IsDeviceReady)
				{
					return _dpmController.GetDpmInfoForAboutBox() + "\n\n" + GetSpeechAirInfoForAboutBox();
				}
				else
				{
					return GetSpeechAirInfoForAboutBox();
				}
			}

		}
		#endregion About Box Methods
		#region Private Methods

		/// <summary>
		/// Sends command to the DPM device in order to display given symbol synchronized with given SynchronizationContext.
		/// </summary>
		/// <param name="symbol">The symbol to display.</param>
		internal virtual void ShowSymbolOnDpmSynchronized(Symbol symbol)
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "ShowSymbolOnDpmSynchronized", "{0}", symbol);
			// Posted to the UI context so the control is only used from that thread; Post returns
			// without waiting for it.
			SynchronizationContext.Post((state) => { _dpmController.DisplaySymbol((Symbol)state); }, symbol);
		}

		/// <summary>
		/// Raise the DownloadStateChanged event synchronized with <see cref="SynchronizationContext"/>.
		/// </summary>
		/// <param name="args">The event argument.</param>
		internal virtual void RaiseDownloadProgressSynchronized(DownloadStateArgs args)
		{
			Trace.LogEnter("DpmConnectForMinozaInstance", "RaiseDownloadProgressSynchronized");
			SynchronizationContext.Post((state) =>
			{
				// Copying the delegate first avoids a race with unsubscription between check and
				// invoke.
				EventHandler<DownloadStateArgs> handler = DownloadStateChanged;
				if (handler != null)
				{
					handler(this, (DownloadStateArgs)state);
				}
			}, args);
		}

		private void ShowBalloonTip(string text, ToolTipIcon icon)
		{
			// Called on the worker thread; the handler must marshal to the UI itself.
			if (DisplayBalloonTip != null)
			{
				DisplayBalloonTip(text, icon);
			}
		}
        #endregion Private Methods
        #endregion Methods
        public DeviceType CurrentDeviceType { get; private set; }
    }
    #endregion DpmDownloadInstance
}
