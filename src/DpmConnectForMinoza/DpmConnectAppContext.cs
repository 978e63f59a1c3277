/*
 * Runs the tray-only user interface for the download instance. The constructor creates that
 * instance, gives it a WindowsFormsSynchronizationContext and subscribes to its download-state and
 * settings requests. InitializeUI must then build the context menu and notify icon, because
 * balloons and the help-file path depend on them. Menu items and instance events open modeless
 * dialogs through ShowDialog, which creates each dialog once and reuses it through a ref field.
 * Download-state events drive a progress window. Exit aborts any download, hides the icon and ends
 * the message loop, after which the ThreadExit handler disposes the menu, icon and dialogs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Zentevik.DpmConnectForMinoza.Forms;
using Zentevik.GALNENIA.SpeechExec;
using Properties = Zentevik.DpmConnectForMinoza.Properties;

namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// Encapsulate all Form management tasks.
    /// </summary>
    class DpmConnectAppContext : ApplicationContext
    {
        #region Application UI References

        // Modeless dialogs
        private AboutBox _aboutBox;
        /// <summary>
        /// Created on first use by ShowDialog, reused on later calls and disposed in the ThreadExit
        /// handler.
        /// </summary>
        private FrmSettings _settingsDialog;

        // Progress form for Speech Air Download
        private WndProgress _progressWindow;

        // Notify icon on task bar
        private NotifyIcon _notifyIcon;

        // Context Menu
        private ContextMenu _contextMenu;
       
        #endregion Application UI References

        #region Application Internal Storages

        /// <summary>
        /// Supplied by the caller; used for error messages and file checks, and passed on to the
        /// settings form.
        /// </summary>
        private DpmConnectForMinozaHelper _helper;
        /// <summary>
        /// Culture folder name used to build the help-file path; stays null until InitializeUI
        /// runs.
        /// </summary>
        private string _language;

        /// <summary>
        /// Stays null if the DpmConnectForMinozaInstance constructor throws.
        /// </summary>
        public DpmConnectForMinozaInstance RunningInstance { get; internal set; }

        #endregion Application Internal Storages

        #region Constructors (1)

        /// <summary>
        /// Create an invisible form and monitor the device if possible.
        /// </summary>
        public DpmConnectAppContext(DpmConnectForMinozaHelper helper)
        {
            Trace.LogEnter("DpmConnectAppContext", "DpmConnectAppContext");
            _helper = helper;
            try
            {
                RunningInstance = new DpmConnectForMinozaInstance(helper);
                // A WindowsFormsSynchronizationContext targets the thread that creates it, which
                // is the thread running this constructor.
                RunningInstance.SynchronizationContext = new WindowsFormsSynchronizationContext();
                RunningInstance.DownloadStateChanged += RunningInstance_DownloadStateChanged;
                RunningInstance.ShowSpeechAirSettings += RunningInstance_ShowSpeechAirSettings;
            }
            catch (Exception ex)
            {
                // The failure is logged and shown but not rethrown, so the context is still built
                // and its cleanup still gets hooked.
                Trace.LogError(ex);                
                _helper.ShowError(string.Format(Properties.Resources.ErrorProductCannotBeStarted,
                    Properties.Resources.TextProductName));
            }

            // Registered outside the try so the cleanup runs even when setup failed.
            ThreadExit += new EventHandler(DpmConnectAppContext_ThreadExit);
        }

        /// <summary>
        /// Opens the settings dialog on the SpeechAir page, where pressing OK starts a download.
        /// </summary>
        private void RunningInstance_ShowSpeechAirSettings()
        {
            ShowSettings(true);
        }
        #endregion Constructors (1)

        #region Internal Methods (5)

        /// <summary>
        /// Initialize UI and synchronization context, should be called in UI thread, not working thread.
        /// </summary>
        internal virtual void InitializeUI(string language)
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name, "{0}", language);
            _language = language;

            // This guard makes repeated calls harmless: the menu, icon and balloon subscription
            // are created once, while a newer language is still stored.
            if (_contextMenu == null)
            {
                // Kept as a variable because both the About item and a double-click on the icon
                // use it.
                EventHandler showAboutBox = (s, e) =>
                {
                    this.ShowAboutBox();
                };

                _contextMenu = new ContextMenu();

                // MenuItems.Add returns the new item so its Name can be set; ShowDialog later
                // finds items by these names.
                var showAboutBoxItem = _contextMenu.MenuItems.Add(Properties.Resources.TextAbout, showAboutBox);

                showAboutBoxItem.Name = ContextMenuItemKeys.About;

                // A "-" caption adds a separator line.
                _contextMenu.MenuItems.Add("-");

                var showSettingsItem = _contextMenu.MenuItems.Add(Properties.Resources.TextSettings, (s, e) =>
                {
                    this.ShowSettings(false);
                });

                showSettingsItem.Name = ContextMenuItemKeys.Settings;

                var showHelpItem = _contextMenu.MenuItems.Add(Properties.Resources.TextHelp, (s, e) =>
                {
                    this.ShowHelp();
                });

                showHelpItem.Name = ContextMenuItemKeys.Help;

                _contextMenu.MenuItems.Add("-");

                var exitItem = _contextMenu.MenuItems.Add(Properties.Resources.TextExit, (s, e) =>
                {
                    this.Exit();
                });

                exitItem.Name = ContextMenuItemKeys.Exit;

                _notifyIcon = new NotifyIcon();
                _notifyIcon.Icon = Properties.Resources.AppIcon;
                _notifyIcon.Visible = true;
                _notifyIcon.ContextMenu = _contextMenu;
                _notifyIcon.DoubleClick += showAboutBox;
                _notifyIcon.Text = Properties.Resources.TextProductName;

                // Subscribed inside the guard so repeated calls add no duplicate handler; balloons
                // need _notifyIcon, which exists only from here on.
                this.RunningInstance.DisplayBalloonTip += this.RunningInstance_BalloonNeeded;
            }

        }


        /// <summary>
        /// Hide the icon on task bar.
        /// </summary>
        internal virtual void HideNotifyIcon()
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The icon is null until InitializeUI has run.
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
            }
        }
       
        /// <summary>
        /// Exit the application directly.
        /// </summary>
        internal void Exit()
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Runs first so that no download keeps going after the UI is gone; ExitThread then
            // ends the message loop and raises ThreadExit.
            RunningInstance.AbortDpmDownloadIfRunning();
            HideNotifyIcon();
            ExitThread();
        }

        /// <summary>
        /// Show the settings form.
        /// </summary>
        internal void ShowSettings(bool showSpeechAirPage)
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The field is passed by ref so the dialog is created once and then stored for later
            // calls.
            this.ShowDialog<FrmSettings>(ref _settingsDialog, settings =>
            {
                settings.Helper = _helper;

                // OnOKPressed is set on every call because the dialog is reused; otherwise a plain
                // open would keep a download action left from an earlier SpeechAir request.
                if (showSpeechAirPage)
                {
                    settings.ShowSpeechAirPage();
                    settings.OnOKPressed = () =>
                    {
                        RunningInstance.StartSpeechAirDownload(null);
                    };
                }
                else
                {
                    settings.OnOKPressed = null;
                }
            });
        }


        /// <summary>
        /// Show the Zentevik online help.
        /// </summary>
        internal void ShowHelp()
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name);
            // _language comes from InitializeUI; Path.Combine throws while it is still null. With
            // "en" this gives "<assembly folder>\en\DpmConnectForMinoza.html".
            string helpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), _language, "DpmConnectForMinoza.html");
            // A missing file is reported in a balloon, which needs the icon that InitializeUI
            // creates.
            if (!_helper.IsFileExists(helpFile))
            {
                RunningInstance_BalloonNeeded(string.Format(Properties.Resources.ErrorOnlineHelpCannotBeFound, helpFile),
                    ToolTipIcon.Error);
                return;
            }

            try
            {
                // With a file name, Process.Start opens the HTML file in its associated program;
                // any failure is ignored.
                System.Diagnostics.Process.Start(helpFile);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Show the about box.
        /// </summary>
        internal void ShowAboutBox()
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name);
            this.ShowDialog<AboutBox>(ref _aboutBox, (aboutBox) =>
            {
                // Runs on every call, after Show, so the device information is refreshed each time
                // the box is reopened.
                aboutBox.DeviceInformation = this.RunningInstance.GetDeviceInfoForAboutBox();
            });
        }

        /// <summary>
        /// Displays the dialog
        /// </summary>
        /// <typeparam name="T">Dialog to be shown</typeparam>
        /// <param name="dialog">Dialof to be shown</param>
        /// <param name="initialization">Initialization delegate</param>
        internal void ShowDialog<T>(ref T dialog, Action<T> initialization) where T : FormBase
        {
            // Creation and event wiring happen only while the field is null; later calls reuse the
            // stored dialog.
            if (dialog == null)
            {
                // T needs a public parameterless constructor.
                dialog = Activator.CreateInstance<T>();

                // Pressing F1 in any dialog opens the online help.
                dialog.HelpRequested += (s, args) =>
                {
                    this.ShowHelp();
                };

                // For a dialog that cannot share the screen, the About and Settings items are
                // disabled while it is visible and enabled again when it hides.
                if (!dialog.IsDisplayableWithOtherDialogs())
                {
                    EventHandler visibleChanged = (s, args) =>
                    {
                        FormBase form = s as FormBase;
                        if (form != null)
                        {
                            foreach (string key in ContextMenuItemKeys.GetFormDisplayerMenuItemKeys())
                            {
                                // Passing false searches only the top-level menu items.
                                foreach (MenuItem item in _contextMenu.MenuItems.Find(key, false))
                                {
                                    item.Enabled = !form.Visible;
                                }
                            }
                        }
                    };
                    dialog.VisibleChanged += visibleChanged;
                }
            }

            // An already visible dialog is not shown again; it is just brought to the front below.
            if (!dialog.Visible)
            {
                dialog.Show();
            }

            // Runs after Show, so the initialization can update a form that is already visible.
            initialization(dialog);

            dialog.BringToFront();
            dialog.Focus();
        }

        /// <summary>
        /// Download failed or successful, show the notification in a balloon.
        /// </summary>
        /// <param name="text">Notification text.</param>
        /// <param name="icon">Icon to be displayed at the start of the text.</param>
        internal void RunningInstance_BalloonNeeded(string text, ToolTipIcon icon)
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name, "{0}, {1}", text, icon);
            // 5 * 1000 gives a timeout of 5000 ms; throws if InitializeUI has not yet created
            // _notifyIcon.
            _notifyIcon.ShowBalloonTip(5 * 1000, Properties.Resources.TextProductName, text, icon);
        }

        internal void RunningInstance_DownloadStateChanged(object sender, DownloadStateArgs e)
        {
            Trace.LogEnter("DpmConnectAppContext", System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Each branch handles one subclass of DownloadStateArgs.
            DownloadStartedArgs started = e as DownloadStartedArgs;
            if (started != null)
            {
                // The window is created on the first start and reused for later downloads.
                if (_progressWindow == null)
                {
                    _progressWindow = new WndProgress();
                }
                // One step per dictation: with 3 dictations the maximum is 3, and each progress
                // event increments once.
                _progressWindow.MaxProgressValue = started.DictationCount;
                // The sender must be a DpmConnectForMinozaInstance, or this throws
                // NullReferenceException.
                _progressWindow.CurrentDeviceType = (sender as DpmConnectForMinozaInstance).CurrentDeviceType;
                _progressWindow.Show();
            }
            else if (e is DownloadFinishedArgs)
            {
                // Finishing only hides the window, which is kept for the next start.
                if (_progressWindow != null && _progressWindow.IsVisible)
                {
                    _progressWindow.Hide();
                }
            }
            else if (e is DownloadProgressArgs)
            {
                DownloadProgressArgs args = e as DownloadProgressArgs;
                // Progress and failure events rely on an earlier start event having created the
                // window.
                _progressWindow.CurrentDictationFileName = args.DictationFileName;
                _progressWindow.Increment();
            }
            else if (e is DownloadFileFailedArgs)
            {
                _progressWindow.SetErrorTaskbarProgressState();
            }
        }
		#endregion Internal Methods (5)

        #region Private Methods
        private void DpmConnectAppContext_ThreadExit(object sender, EventArgs e)
        {
            // Each disposal has its own try, so one failure does not skip the rest.
            try
            {
                if (_contextMenu != null)
                {
                    _contextMenu.Dispose();
                }
            }
            catch
            {
            }
            try
            {
                if (_notifyIcon != null)
                {
                    _notifyIcon.Dispose();
                }
            }
            catch
            {
            }
            try
            {
                if (_aboutBox != null)
                {
                    _aboutBox.Dispose();
                }
            }
            catch
            {
            }
            try
            {
                if (_settingsDialog != null)
                {
                    _settingsDialog.Dispose();
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
