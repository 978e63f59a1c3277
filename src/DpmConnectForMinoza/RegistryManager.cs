using Microsoft.Win32;
using Zentevik.GALNENIA.SpeechExec;

namespace Zentevik.DpmConnectForMinoza
{
	/// <summary>
	/// Reads and writes the application's settings as values under one HKCU key. All values are
	/// strings, booleans included.
	/// </summary>
	class RegistryManager
	{
		#region Constants
        private const string RegKeyNameDownloadPath = "DownloadPath";
        private const string RegKeyNameLastUsedMinozaDownloadPath = "LastUsedMinozaDownloadPath";
		private const string RegKeyNameLanguage = "Language";

        private const string RegKeyNameSpeechAirDownloadFileSelection = "SpeechAirDownloadFileSelection";
        private const string RegKeyNameSpeechAirKeyword1 = "SpeechAirKeyword1";
        private const string RegKeyNameSpeechAirDeleteFilesAfterDownload = "SpeechAirDeleteFilesAfterDownload";
        private const string RegKeyNameSpeechAirShowSettingsPageBeforeDownload = "SpeechAirShowSettingsPageBeforeDownload";
        private const string RegKeyNameSpeechAirSettingsTabShown = "SpeechAirSettingsTabShown";
		#endregion Constants

		#region Public Methods
		/// <summary>
		/// Returns the language string fromthe registry.
		/// </summary>
		/// <returns>
		/// the language string
		/// </returns>
		internal virtual string GetLanguage()
		{
            Trace.LogEnter("RegistryManager", "GetLanguage");
            // Null when the value is missing or not a string.
            return GetRootRegValue(RegKeyNameLanguage) as string;
		}

		/// <summary>
		/// Returns the download path from the registry.
		/// </summary>
		/// <returns>
		/// the download path
		/// </returns>
		internal virtual string GetDownloadPath()
		{
			Trace.LogEnter("RegistryManager", "GetDownloadPath");
			return GetRootRegValue(RegKeyNameDownloadPath) as string;
		}

		/// <summary>
		/// Sets the download path in the registry.
		/// </summary>
		/// <param name="downloadPath">the download path</param>
		internal virtual void SetDownloadPath(string downloadPath)
		{
			Trace.LogEnter("RegistryManager", "SetDownloadPath", "{0}", downloadPath);
			SetRootRegStringValue(RegKeyNameDownloadPath, downloadPath);
		}

		/// <summary>
		/// Returns the current active selection of SpeechAir device page from the registry.
		/// </summary>
		/// <returns>
		/// the current active selection on SpeechAirDeivePage
		/// </returns>
		internal virtual string GetSpeechAirDownloadFileSelection()
		{
			Trace.LogEnter("RegistryManager", "GetSpeechAirDownloadFileSelection");
			return GetRootRegValue(RegKeyNameSpeechAirDownloadFileSelection) as string;
		}

		/// <summary>
		/// Sets the download file selection in the registry as soon as a download is started.
		/// </summary>
		/// <param name="speechAirDownloadFileSelection">Current active selection on the SpeechAir device page</param>
		internal virtual void SetSpeechAirDownloadFileSelection(string speechAirDownloadFileSelection)
		{
			Trace.LogEnter("RegistryManager", "SetSpeechAirDownloadFileSelection", "{0}", speechAirDownloadFileSelection);
			SetRootRegStringValue(RegKeyNameSpeechAirDownloadFileSelection, speechAirDownloadFileSelection);
		}

		/// <summary>
		/// Returns the SpeechAirKeyword1 from the registry.
		/// </summary>
		/// <returns>
		/// the keyword 1 string
		/// </returns>
		internal virtual string GetSpeechAirKeyword1()
		{
			Trace.LogEnter("RegistryManager", "GetSpeechAirKeyword1");
			return GetRootRegValue(RegKeyNameSpeechAirKeyword1) as string;
		}

		/// <summary>
		/// Sets the SpeechAirKeyword1 in the registry as soon as a download is started.
		/// </summary>
		/// <param name="speechAirKeyword1">the keyword 1 string</param>
		internal virtual void SetSpeechAirKeyword1(string speechAirKeyword1)
		{
			Trace.LogEnter("RegistryManager", "SetSpeechAirKeyword1", "{0}", speechAirKeyword1);
			SetRootRegStringValue(RegKeyNameSpeechAirKeyword1, speechAirKeyword1);
		}

		/// <summary>
		/// Returns the SpeechAirDeleteFilesAfterDownload from the registry.
		/// </summary>
		/// <returns>
		/// returns the regkey value which is a bool as string representation. True if files should be deleted
		/// </returns>
		internal virtual string GetSpeechAirDeleteFilesAfterDownload()
		{
			Trace.LogEnter("RegistryManager", "GetSpeechAirDeleteFilesAfterDownload");
			// Bool stored as text; parsing is left to the caller.
			return GetRootRegValue(RegKeyNameSpeechAirDeleteFilesAfterDownload) as string;
		}

		/// <summary>
		/// Sets the SpeechAirDeleteFilesAfterDownload in the registry as soon as a download is started.
		/// </summary>
		/// <param name="speechAirDeleteFilesAfterDownload">SpeechAirDeleteFilesAfterDownload as bool string representaiton</param>
		internal virtual void SetSpeechAirDeleteFilesAfterDownload(string speechAirDeleteFilesAfterDownload)
		{
			Trace.LogEnter("RegistryManager", "SetSpeechAirDeleteFilesAfterDownload", "{0}", speechAirDeleteFilesAfterDownload);
			SetRootRegStringValue(RegKeyNameSpeechAirDeleteFilesAfterDownload, speechAirDeleteFilesAfterDownload);
		}

		/// <summary>
		/// Returns the SpeechAirShowSettingsPageBeforeDownload from the registry.
		/// </summary>
		/// <returns>
		/// returns the regkey value which is a bool as string representation. True if SpeechAir device page should be shown before download
		/// </returns>
		internal virtual string GetSpeechAirShowSettingsPageBeforeDownload()
		{
			Trace.LogEnter("RegistryManager", "GetSpeechAirShowSettingsPageBeforeDownload");
			return GetRootRegValue(RegKeyNameSpeechAirShowSettingsPageBeforeDownload) as string;
		}

		/// <summary>
		/// Sets the SpeechAirShowSettingsPageBeforeDownload in the registry as soon as a download is started.
		/// </summary>
		/// <param name="speechAirShowSettingsPageBeforeDownload">SpeechAirShowSettingsPageBeforeDownload as bool string representaiton</param>
		internal virtual void SetSpeechAirShowSettingsPageBeforeDownload(string speechAirShowSettingsPageBeforeDownload)
		{
			Trace.LogEnter("RegistryManager", "SetSpeechAirShowSettingsPageBeforeDownload", "{0}", speechAirShowSettingsPageBeforeDownload);
			SetRootRegStringValue(RegKeyNameSpeechAirShowSettingsPageBeforeDownload, speechAirShowSettingsPageBeforeDownload);
		}

		/// <summary>
		/// Returns the GetSpeechAirSettingsTabShown from the registry to inicate if the SpeechAir Device page was shown once
		/// </summary>
		/// <returns>
		/// returns the regkey value which is a bool as string representation.
		/// </returns>
		internal virtual string GetSpeechAirSettingsTabShown()
		{
			Trace.LogEnter("RegistryManager", "GetSpeechAirSettingsTabShown");
			return GetRootRegValue(RegKeyNameSpeechAirSettingsTabShown) as string;
		}

		/// <summary>
		/// Sets the GetSpeechAirSettingsTabShown in the registry to indicate for later times if the SpeechAir Device page was already shown
		/// </summary>
		/// <param name="speechAirSettingsTabShown">SpeechAirSettingsTabShown as bool string representaiton</param>
		internal virtual void SetSpeechAirSettingsTabShown(string speechAirSettingsTabShown)
		{
			Trace.LogEnter("RegistryManager", "SetSpeechAirSettingsTabShown", "{0}", speechAirSettingsTabShown);
			SetRootRegStringValue(RegKeyNameSpeechAirSettingsTabShown, speechAirSettingsTabShown);
		}

        /// <summary>
        /// Returns the LastUsedMinozaDownloadPath path from the registry.
        /// </summary>
        /// <returns>
        /// The LastUsedMinozaDownloadPath path
        /// </returns>
        internal virtual string GetLastUsedMinozaDownloadPath()
        {
            Trace.LogEnter("RegistryManager", "GetLastUsedMinozaDownloadPath");
            return GetRootRegValue(RegKeyNameLastUsedMinozaDownloadPath) as string;
        }

        /// <summary>
        /// Sets the LastUsedMinozaDownloadPath path in the registry.
        /// </summary>
        /// <param name="downloadPath">the LastUsedMinozaDownloadPath path</param>
        internal virtual void SaveLastUsedMinozaDownloadPath(string downloadPath)
        {
            Trace.LogEnter("RegistryManager", "SaveLastUsedMinozaDownloadPath", "{0}", downloadPath);
            SetRootRegStringValue(RegKeyNameLastUsedMinozaDownloadPath, downloadPath);
        }
		#endregion Public Methods
		#region Private Methods
		/// <summary>
		/// Opens the registry key under HKCU in which the application stores its settings.
		/// </summary>
		/// <param name="writable">Whether the key should be writable or not</param>
		/// <returns>The registry key or null if it does not exist</returns>
		RegistryKey GetRootRegKey(bool writable)
		{
			Trace.LogEnter("RegistryManager", "GetRootRegKey", "{0}", writable);
			
			// Resolves to HKCU\SOFTWARE\Zentevik Speech\DpmConnectForMinoza\.
			string subkey = @"SOFTWARE\" + "Zentevik Speech" + @"\" + "DpmConnectForMinoza" + @"\";

			RegistryKey key = null;
			try
			{
				// OpenSubKey returns null when the key does not exist; it is not created here.
				key = Registry.CurrentUser.OpenSubKey(subkey, writable);
			}
			catch (System.Exception ex)
			{
				Trace.LogDebug("Unable to open registry key: HKCU\\" + subkey + System.Environment.NewLine + ex.Message);
				// Logged and rethrown so the caller sees the failure; GetUICultureInfo swallows it
				// and falls back to en-US.
				throw;
			}
			return key;
		}

		object GetRootRegValue(string regValueName)
		{
			Trace.LogEnter("RegistryManager", "GetRootRegValue", "{0}", regValueName);
			// If the key does not exist, key is null and GetValue throws; GetValue itself returns
			// null for a missing value.
			using (RegistryKey key = GetRootRegKey(false))
			{
				try
				{
					// Returns the raw registry object; callers cast with "as string", so a
					// non-string value reads as null.
					return key.GetValue(regValueName);
				}
				catch (System.Exception ex)
				{
					Trace.LogDebug("Unable to get registry value: HKCU\\" + key.Name + " -  " + regValueName + "." + System.Environment.NewLine + ex.Message);
					throw;
				}
			}
		}

		void SetRootRegStringValue(string regValueName, string stringValue)
		{
			Trace.LogEnter("RegistryManager", "SetRootRegStringValue", "regValueName = {0}, stringValue = {1}", regValueName, stringValue);
			// Opened writable because the key must already exist; it is never created here, so a
			// missing key makes SetValue fail.
			using (RegistryKey key = GetRootRegKey(true))
			{
				try
				{
					// Always stored as REG_SZ, so booleans and paths are all saved as text.
					key.SetValue(regValueName, stringValue, RegistryValueKind.String);
				}
				catch (System.Exception ex)
				{
					Trace.LogDebug("Unable to set registry value: HKCU\\" + key.Name + " -  " + regValueName + "." + System.Environment.NewLine + ex.Message);
					throw;
				}
			}
		}
        #endregion Private Methods
    }
}
