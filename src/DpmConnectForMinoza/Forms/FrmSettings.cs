using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zentevik.DpmConnectForMinoza.Interfaces;
using Zentevik.DpmConnectForMinoza.Properties;
using Zentevik.GALNENIA.SpeechExec;

namespace Zentevik.DpmConnectForMinoza.Forms
{
    public partial class FrmSettings : FormBase
    {
        private DpmConnectForMinozaHelper _helper;
        /// <summary>
        /// Sets the helper object.
        /// </summary>
        internal DpmConnectForMinozaHelper Helper
        {
            set
            {
                // Assign the helper before loading the UI, because checking a download radio
                // raises DownloadModeChanged, which validates the path through _helper.
                _helper = value;

                // Load the download folder settings into the UI.
                this.SetDownloadFolderSettingUI();
                //Load the SpeechAir settings into the UI.
                this.SetSpeechAirDownloadFileSelectionUI();
                // The two check boxes have no change handlers, so loading them here has no side
                // effects.
                this.chkSpeechAirDeleteFilesAfterDownload.Checked = _helper.GetSpeechAirDeleteFilesAfterDownload();
                this.chkSpeechAirShowSettingsPageBeforeDownload.Checked = _helper.GetSpeechAirShowSettingsPageBeforeDownload();
            }
        }

        /// <summary>
        /// The method to invoke when the user closes the dialog using the OK button.
        /// </summary>
        private Action _onOKPressed = () => { };

        /// <summary>
        /// The method to invoke when the user closes the dialog using the OK button.
        /// </summary>
        public Action OnOKPressed
        {
            get
            {
                return _onOKPressed;
            }
            set
            {
                // A null value is replaced with a no-op, so btnOK_Click can always invoke the
                // callback without checking it.
                _onOKPressed = value ?? (() => { });
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FrmSettings()
        {
            Trace.LogEnter("FrmSettings", "FrmSettings");
            this.InitializeComponent();
            // Set the form title.
            this.Text = Resources.TextProductName;

            // Set this text here since it is a string format.
            this.lblManualPathError.Text = string.Format(Resources.ErrorDirectoryIsInvalid,
                Resources.TextProductName);
        }

        /// <summary>
        /// Sets up the download folder UI to match the current setting.
        /// </summary>
        private void SetDownloadFolderSettingUI()
        {
            Trace.LogEnter("FrmSettings", "SetDownloadFolderSettingUI");
            string overrideDownloadFolder = _helper.GetOverrideDownloadFolder();
            // A null or empty override means automatic mode. SaveDownloadPath writes an empty
            // string for automatic mode, so the setting reads back the same way.
            if (string.IsNullOrEmpty(overrideDownloadFolder))
            {
                this.radDownloadAuto.Checked = true;
            }
            else
            {
                // Check the radio first so the path box is enabled. Then setting the text
                // validates the loaded path and shows the error if it is invalid.
                this.radDownloadManual.Checked = true;
                this.txtManualPath.Text = overrideDownloadFolder;
            }
        }

        /// <summary>
        /// Sets up the SpeechAir download file selection UI to match the current setting.
        /// </summary>
        private void SetSpeechAirDownloadFileSelectionUI()
        {
            Trace.LogEnter("FrmSettings", "SetSpeechAirDownloadFileSelectionUI");
            switch(_helper.GetSpeechAirDownloadFileSelection())
            {
                case DownloadFilter.AllFiles:
                    this.radSpeechAirDownloadAllFiles.Checked = true;
                    break;
                case DownloadFilter.EolFiles:
                    this.radSpeechAirDownloadEOLOnly.Checked = true;
                    break;
                case DownloadFilter.SelectByKeyword:
                    this.radSpeechAirDownloadKeyword1Match.Checked = true;
                    // Setting this text raises txtKeyword1_TextChanged, which re-checks the
                    // keyword radio. The keyword is loaded only in this mode, so the other modes
                    // keep their radio selection.
                    this.txtKeyword1.Text = _helper.GetSpeechAirKeyword1();
                    break;
                default:
                    // The exception escapes the Helper setter, so the caller assigning Helper
                    // receives it.
                    throw new InvalidOperationException("Invalid SpeechAirDownloadFileSelection enum value!");
            }
        }

        /// <summary>
        /// Saves the download settings.
        /// </summary>
        /// <returns>True if settings were saved successfully. False otherwise.</returns>
        private bool SaveDownloadSettings()
        {
            Trace.LogEnter("FrmSettings", "SaveDownloadSettings");
            // Settings are written one at a time. Any failure lands in the catch, and the dialog
            // stays open.
            RegistryManager registryManager = new RegistryManager();
            try
            {
                this.SaveDownloadPath(registryManager);
                this.SaveSpeechAirDownloadFileSelection(registryManager);
                // Booleans are stored as their string form, "True" or "False".
                registryManager.SetSpeechAirDeleteFilesAfterDownload(
                    this.chkSpeechAirDeleteFilesAfterDownload.Checked.ToString());
                registryManager.SetSpeechAirShowSettingsPageBeforeDownload(
                    this.chkSpeechAirShowSettingsPageBeforeDownload.Checked.ToString());
                return true;
            }
            catch(Exception exception)
            {
                Trace.LogError("Unable to set setting in registry.", exception);
                MessageBox.Show(this, Resources.ErrorSettingsCouldNotBeSaved, Resources.TextProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning false keeps the dialog visible, because btnOK_Click hides it only on
                // success.
                return false;
            }
        }

        /// <summary>
        /// Saves the download path.
        /// </summary>
        /// <param name="registryManager">An instance of RegistryManager.</param>
        private void SaveDownloadPath(RegistryManager registryManager)
        {
            // Automatic mode is stored as an empty string rather than leaving the old manual path
            // in place.
            string downloadPath = string.Empty;
            if (this.radDownloadManual.Checked)
            {
                downloadPath = this.txtManualPath.Text.Trim();
            }
            registryManager.SetDownloadPath(downloadPath);
        }

        /// <summary>
        /// Saves the SpeechAir download file selection.
        /// </summary>
        /// <param name="registryManager">An instance of RegistryManager.</param>
        private void SaveSpeechAirDownloadFileSelection(RegistryManager registryManager)
        {
            // AllFiles applies whenever neither of the other radios is checked. The keyword is
            // cleared unless keyword mode is chosen.
            DownloadFilter downloadFileSelection = DownloadFilter.AllFiles;
            string keyword1 = string.Empty;
            if (this.radSpeechAirDownloadEOLOnly.Checked)
            {
                downloadFileSelection = DownloadFilter.EolFiles;
            }
            else if(this.radSpeechAirDownloadKeyword1Match.Checked)
            {
                downloadFileSelection = DownloadFilter.SelectByKeyword;
                keyword1 = this.txtKeyword1.Text.Trim();
            }
            // The enum is stored by name, for example "EolFiles".
            registryManager.SetSpeechAirDownloadFileSelection(downloadFileSelection.ToString());
            registryManager.SetSpeechAirKeyword1(keyword1);
        }

        /// <summary>
        /// Called when the user press the OK button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Trace.LogEnter("FrmSettings", "btnOK_Click");
            if (this.SaveDownloadSettings())
            {
                // The form is hidden, not closed, so the instance can be shown again. The callback
                // runs only after every setting was written.
                this.Hide();
                this.OnOKPressed();
            }
        }

        /// <summary>
        /// Called when the user press the Cancel button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Trace.LogEnter("FrmSettings", "btnCancel_Click");
            // Nothing is saved here. The controls are reloaded from settings only when Helper is
            // assigned again.
            this.Hide();
        }

        /// <summary>
        /// Called when the user clicks the Help button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            Trace.LogEnter("FrmSettings", "btnHelp_Click");
            this.OnHelpRequested(new HelpEventArgs(new System.Drawing.Point()));
        }

        /// <summary>
        /// Called when the user changes the download mode.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void DownloadModeChanged(object sender, EventArgs e)
        {
            Trace.LogEnter("FrmSettings", "DownloadModeChanged");
            // Both download radios share this handler, so one switch raises it twice. Only manual
            // mode enables the path controls.
            this.txtManualPath.Enabled = this.btnManualPathBrowse.Enabled = this.radDownloadManual.Checked;
            ValidateManualPath();
        }

        /// <summary>
        /// Called when the user presses the Browse button to select a manual folder.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void btnManualPathBrowse_Click(object sender, EventArgs e)
        {
            Trace.LogEnter("FrmSettings", "btnManualPathBrowse_Click");
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // Show the browse dialog. Make the folder be selected if possible.
                dlg.SelectedPath = this.txtManualPath.Text;
                dlg.Description = this.lblDownloadManualExplanation.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.txtManualPath.Text = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Called when the text within the manual path changes.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void txtManualPath_TextChanged(object sender, EventArgs e)
        {
            Trace.LogEnter("FrmSettings", "txtManualPath_TextChanged");
            ValidateManualPath();
        }

        /// <summary>
        /// Validates the manual path.
        /// Shows or hides the error controls.
        /// Changes the OK button to match.
        /// </summary>
        private void ValidateManualPath()
        {
            Trace.LogEnter("FrmSettings", "ValidateManualPath");
            // The path is checked only while the box is enabled. It is trimmed the same way
            // SaveDownloadPath trims it, so the value validated is the value saved.
            if (!this.txtManualPath.Enabled || this._helper.IsValidUncPath(this.txtManualPath.Text.Trim()))
            {
                this.picManualPathError.Visible = this.lblManualPathError.Visible = false;
                this.btnOK.Enabled = true;
            }
            else
            {
                this.picManualPathError.Visible = this.lblManualPathError.Visible = true;
                this.btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Called when then user changes which settings tabe is shown.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void tcSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This records the first visit to the SpeechAir tab and writes the flag only while the
            // helper reports it unset.
            if (this.tcSettings.SelectedTab == this.tpSpeechAir && !_helper.GetSpeechAirSettingsTabShown())
            {
                new RegistryManager().SetSpeechAirSettingsTabShown(true.ToString());
            }
        }

        /// <summary>
        /// Shows the SpeechAir settings page.
        /// </summary>
        internal void ShowSpeechAirPage()
        {
            // If the tab actually changes, SelectedIndexChanged fires and marks the tab as shown.
            this.tcSettings.SelectedTab = this.tpSpeechAir;
        }

        /// <summary>
        /// Called when the keyword 1 text value is changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void txtKeyword1_TextChanged(object sender, EventArgs e)
        {
            // Typing a keyword selects keyword mode, so the keyword is saved rather than
            // discarded.
            this.radSpeechAirDownloadKeyword1Match.Checked = true;
        }

        /// <summary>
        /// Handles key down events on the form.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void FrmSettings_KeyDown(object sender, KeyEventArgs e)
        {
            // Hide the form if escape is pressed.
            if (e.KeyCode == Keys.Escape && !e.Control && !e.Alt && !e.Shift)
            {
                // KeyPreview lets the form see Escape before the focused control does. Like
                // Cancel, this hides the form without saving.
                e.Handled = true;
                this.Hide();
            }
        }
    }
}
