/*
 * Tests the tray program: start through StartDpmConnectForMinoza, the single-instance check, the
 * culture taken from the Language setting, failing starts, and the About, Settings, Help and Exit
 * actions. Private fields of DpmConnectAppContext, the context menu and the notify icon, are read
 * by reflection. Most form tests use CreateTray, which initializes the UI and both device
 * controls. The forms are driven in process through their buttons and controls, and the results
 * are checked in the registry key that TestBase recreates for every test.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Zentevik.DpmConnectForMinoza;
using Zentevik.DpmConnectForMinoza.Forms;
using Zentevik.DpmConnectForMinoza.Interfaces;

namespace DpmConnectForMinoza.Tests
{
    public class TrayTests : TestBase
    {
        /// <summary>
        /// Starting the program changes the thread's UI culture, as the start test asserts; Dispose
        /// restores the value saved here so later tests keep the culture they started with.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentUICulture;

        public override void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = _culture;
            base.Dispose();
        }

        /// <summary>
        /// Runs the program's start; a timer ends the tray loop if it is reached, as Exit does.
        /// </summary>
        private static bool Start(DpmConnectAppContext context, DpmConnectForMinozaHelper helper, Action whileRunning = null)
        {
            // StartDpmConnectForMinoza blocks in the tray loop, and the timer can only tick inside
            // that loop. So looped tells whether the start got that far, and it stays false for a
            // second instance or a failed start.
            bool looped = false;
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // Stopping first makes the tick run once; whileRunning inspects the live tray,
                    // then Exit ends the loop so the start call returns.
                    timer.Stop();
                    looped = true;
                    (whileRunning ?? (() => { }))();
                    context.Exit();
                };
                timer.Start();
                DpmConnectForMinozaMainClass.StartDpmConnectForMinoza(context, helper);
            }
            return looped;
        }

        private static T Field<T>(DpmConnectAppContext context, string name)
        {
            // Reads a private instance field by name, so a renamed field makes GetField return
            // null and the test fail.
            return (T)typeof(DpmConnectAppContext).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context);
        }

        private static Menu.MenuItemCollection MenuItems(DpmConnectAppContext context)
        {
            return Field<ContextMenu>(context, "_contextMenu").MenuItems;
        }

        [Fact]
        public void StartCreatesTheSettingsKeyAndRunsTheTrayUntilExit()
        {
            // Removing the key shows that the start recreates it. Writing DownloadPath through
            // RegistryManager and reading it back proves the key exists and can be written.
            Registry.CurrentUser.DeleteSubKeyTree(DpmConnectForMinozaMainClass.DpmConnectForMinozaRootRegistryKey);
            var helper = new RecordingHelper();
            var context = CreateContext(helper);
            string[] menu = null;

            Assert.True(Start(context, helper, () => menu = MenuItems(context).Cast<MenuItem>().Select(i => i.Text).ToArray()));

            Assert.Empty(helper.Errors);
            Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            // Menu order with separators: About, Settings, Help, then Exit.
            Assert.Equal(new[] { "About", "-", "Settings", "Help", "-", "Exit" }, menu);
            new RegistryManager().SetDownloadPath(Unc("dl"));
            Assert.Equal(Unc("dl"), GetSetting("DownloadPath"));
        }

        [Fact]
        public void ASecondInstanceEndsWithoutUi()
        {
            // This instance is made first in the process, so the context's start finds the shared
            // named mutex taken and ends as the second instance.
            var first = CreateInstance(new RecordingHelper());
            Registry.CurrentUser.DeleteSubKeyTree(DpmConnectForMinozaMainClass.DpmConnectForMinozaRootRegistryKey);
            var helper = new RecordingHelper();
            var context = CreateContext(helper);

            Assert.False(Start(context, helper));

            Assert.True(first.IsFirst);
            Assert.Empty(helper.Errors);
            // No notify icon is ever created on this path.
            Assert.Null(Field<NotifyIcon>(context, "_notifyIcon"));
        }

        [Fact]
        public void TheLanguageSettingChoosesTheCulture()
        {
            var instance = CreateInstance(new RecordingHelper());
            // Select is lazy, so each language is written and read in turn during ToArray. An
            // unset language gives en-US, "DE" gives de-DE regardless of case, and "it" falls back
            // to en-US.
            var cultures = new[] { null, "DE", "fr", "it" }.Select(language =>
            {
                SetSetting("Language", language ?? "");
                return instance.GetUICultureInfo(new RegistryManager()).Name;
            });

            Assert.Equal(new[] { "en-US", "de-DE", "fr-FR", "en-US" }, cultures.ToArray());
        }

        /// <summary>
        /// Fails the DPM control's initialization with FileNotFoundException, which the start
        /// reports as the missing dpmctrl.dll module.
        /// </summary>
        private class ControlMissingInstance : DpmConnectForMinozaInstance
        {
            internal ControlMissingInstance(DpmConnectForMinozaHelper helper) : base(helper)
            {
            }

            internal override bool InitializeDpmControl(IDpmController dpmController)
            {
                throw new FileNotFoundException("dpmctrl.dll");
            }
        }

        /// <summary>
        /// Reports the header library as absent, so the start stops before the tray loop.
        /// </summary>
        private class HeaderLibraryMissingHelper : RecordingHelper
        {
            internal override bool CheckSpcApiDll()
            {
                return false;
            }
        }

        [Fact]
        public void StartEndsWithAnErrorWhenTheHeaderLibraryOrTheControlFails()
        {
            var helper = new HeaderLibraryMissingHelper();
            var context = CreateContext(helper);
            Assert.False(Start(context, helper));
            Assert.Equal(new[] { "Product module SpeechExecSpcapi.dll cannot be found. Please re-install product." }, helper.Errors);
            // The first context's instance is disposed before the next context is made, so the
            // second start does not end as a second instance.
            context.RunningInstance.Dispose();

            var otherHelper = new RecordingHelper();
            var otherContext = CreateContext(otherHelper);
            otherContext.RunningInstance.Dispose();
            // RunningInstance is settable, so the context's own instance is disposed and replaced
            // by the failing one.
            otherContext.RunningInstance = new ControlMissingInstance(otherHelper);
            Assert.False(Start(otherContext, otherHelper));
            Assert.Equal(new[] { "Product module dpmctrl.dll cannot be found. Please re-install product." }, otherHelper.Errors);

            foreach (var tray in new[] { context, otherContext })
            {
                // Both failed starts leave the notify icon created but hidden.
                Assert.False(Field<NotifyIcon>(tray, "_notifyIcon").Visible);
            }
        }

        /// <summary>
        /// A tray as the forms tests need it: UI in English and both device controls initialized.
        /// </summary>
        private DpmConnectAppContext CreateTray(DpmConnectForMinozaHelper helper)
        {
            var context = CreateContext(helper);
            context.InitializeUI("en");
            Assert.True(context.RunningInstance.InitializeDpmControl(new DpmController()));
            Assert.True(context.RunningInstance.InitializeSpeechAirControl());
            return context;
        }

        private static bool[] AboutAndSettingsEnabled(DpmConnectAppContext context)
        {
            // Looks up each key of GetFormDisplayerMenuItemKeys in the menu; Single requires
            // exactly one item for each key.
            return ContextMenuItemKeys.GetFormDisplayerMenuItemKeys().Select(key => MenuItems(context).Find(key, false).Single().Enabled).ToArray();
        }

        [Fact]
        public void AboutShowsTheProductAndDisablesTheDialogItemsWhileOpen()
        {
            var context = CreateTray(new RecordingHelper());

            context.ShowAboutBox();

            var about = Application.OpenForms.OfType<AboutBox>().Single();
            Assert.True(about.Visible);
            Assert.Equal("Connect for Minoza", about.Text);
            Assert.Equal("Connect for Minoza", Find<Label>(about, "lblProd").Text);
            Assert.StartsWith("Version ", Find<Label>(about, "lblVersionBuild").Text);
            // With no DPM connected, every field shows "-".
            Assert.Equal("DPM\nModel: -\nFirmware: -\nSerial number: -", Find<Label>(about, "lblAdditionalInfo").Text);
            Assert.Equal(new[] { false, false }, AboutAndSettingsEnabled(context));
            // Help is not one of the form items, so it stays enabled while About is open.
            Assert.True(MenuItems(context).Find(ContextMenuItemKeys.Help, false).Single().Enabled);

            about.AcceptButton.PerformClick();

            Assert.False(about.Visible);
            Assert.Equal(new[] { true, true }, AboutAndSettingsEnabled(context));
        }

        private static void PressEscape(Form form)
        {
            // Calls the protected Control.OnKeyDown by reflection so the form handles Escape as if
            // the key were pressed.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(Keys.Escape) });
        }

        [Fact]
        public void SettingsSaveOnOkAndCloseWithoutSavingOnCancelOrEscape()
        {
            var context = CreateTray(new RecordingHelper());

            // Opened without the SpeechAir flag, the settings start on the download folder page;
            // the same form object is reused for every later opening below.
            context.ShowSettings(false);
            var settings = Application.OpenForms.OfType<FrmSettings>().Single();
            Assert.Equal("tpDownloadFolder", Find<TabControl>(settings, "tcSettings").SelectedTab.Name);
            Find<RadioButton>(settings, "radDownloadManual").Checked = true;
            Find<TextBox>(settings, "txtManualPath").Text = Unc("dl");
            settings.AcceptButton.PerformClick();
            Assert.False(settings.Visible);
            Assert.Equal(Unc("dl"), GetSetting("DownloadPath"));

            context.ShowSettings(false);
            Find<TextBox>(settings, "txtManualPath").Text = Unc("other");
            Find<Button>(settings, "btnCancel").PerformClick();
            Assert.False(settings.Visible);

            context.ShowSettings(false);
            // Reopening after Cancel shows the saved path, so the edited text was discarded.
            Assert.Equal(Unc("dl"), Find<TextBox>(settings, "txtManualPath").Text);
            Find<TextBox>(settings, "txtManualPath").Text = Unc("other");
            PressEscape(settings);
            Assert.False(settings.Visible);
            Assert.Equal(Unc("dl"), GetSetting("DownloadPath"));
        }

        [Fact]
        public void SettingsLoadAndSaveEachSetting()
        {
            SetSetting("DownloadPath", Unc("dl"));
            SetSetting("SpeechAirDownloadFileSelection", "SelectByKeyword");
            SetSetting("SpeechAirKeyword1", "smith");
            SetSetting("SpeechAirDeleteFilesAfterDownload", "True");
            SetSetting("SpeechAirShowSettingsPageBeforeDownload", "True");
            var context = CreateTray(new RecordingHelper());

            context.ShowSettings(false);

            var settings = Application.OpenForms.OfType<FrmSettings>().Single();
            Assert.True(Find<RadioButton>(settings, "radDownloadManual").Checked);
            Assert.Equal(Unc("dl"), Find<TextBox>(settings, "txtManualPath").Text);
            Assert.True(Find<RadioButton>(settings, "radSpeechAirDownloadKeyword1Match").Checked);
            Assert.Equal("smith", Find<TextBox>(settings, "txtKeyword1").Text);
            Assert.True(Find<CheckBox>(settings, "chkSpeechAirDeleteFilesAfterDownload").Checked);
            Assert.True(Find<CheckBox>(settings, "chkSpeechAirShowSettingsPageBeforeDownload").Checked);

            Find<RadioButton>(settings, "radDownloadAuto").Checked = true;
            Find<RadioButton>(settings, "radSpeechAirDownloadEOLOnly").Checked = true;
            Find<CheckBox>(settings, "chkSpeechAirDeleteFilesAfterDownload").Checked = false;
            Find<CheckBox>(settings, "chkSpeechAirShowSettingsPageBeforeDownload").Checked = false;
            settings.AcceptButton.PerformClick();

            // Auto download saves an empty DownloadPath, and leaving keyword selection clears
            // SpeechAirKeyword1 as well.
            Assert.Equal(new[] { "", "EolFiles", "", "False", "False" }, new[] { "DownloadPath", "SpeechAirDownloadFileSelection",
                "SpeechAirKeyword1", "SpeechAirDeleteFilesAfterDownload", "SpeechAirShowSettingsPageBeforeDownload" }.Select(GetSetting));
        }

        [Fact]
        public void AManualPathIsCheckedWhileManualIsChosen()
        {
            var context = CreateTray(new RecordingHelper());
            context.ShowSettings(false);
            var settings = Application.OpenForms.OfType<FrmSettings>().Single();
            var error = Find<Label>(settings, "lblManualPathError");
            var ok = (Button)settings.AcceptButton;

            Find<RadioButton>(settings, "radDownloadManual").Checked = true;
            // A slash path is not the UNC form, so the error shows and OK is disabled.
            Find<TextBox>(settings, "txtManualPath").Text = Real("with/slash");
            Assert.True(error.Visible);
            Assert.False(ok.Enabled);

            Find<TextBox>(settings, "txtManualPath").Text = Unc("dl");
            Assert.False(error.Visible);
            Assert.True(ok.Enabled);

            Find<TextBox>(settings, "txtManualPath").Text = Real("with/slash");
            // Choosing auto hides the error and re-enables OK, even though the invalid text stays
            // in the box.
            Find<RadioButton>(settings, "radDownloadAuto").Checked = true;
            Assert.False(error.Visible);
            Assert.True(ok.Enabled);
        }

        [Fact]
        public void HelpOpensTheLanguagesPageOrNamesTheMissingOne()
        {
            string program = Path.GetDirectoryName(typeof(DpmConnectAppContext).Assembly.Location);
            var context = CreateTray(new RecordingHelper());
            // The log file is shared by all tests, so only the text logged after this length is
            // searched.
            int logged = LogText().Length;

            Assert.True(File.Exists(Path.Combine(program, "en", "DpmConnectForMinoza.html")));
            context.ShowHelp();
            // The English page exists, so no missing-help balloon is logged.
            Assert.DoesNotContain("RunningInstance_BalloonNeeded(Local Help documentation", LogText().Substring(logged));

            // "xx" has no help folder; the Help button in settings then logs a balloon naming the
            // full expected path.
            context.InitializeUI("xx");
            context.ShowSettings(false);
            Find<Button>(Application.OpenForms.OfType<FrmSettings>().Single(), "btnHelp").PerformClick();

            Assert.Contains("RunningInstance_BalloonNeeded(Local Help documentation " + Path.Combine(program, "xx", "DpmConnectForMinoza.html")
                + " could not be found.", LogText().Substring(logged));
        }

        [Fact]
        public void ExitWaitsForARunningDownloadThenEnds()
        {
            var context = CreateTray(new RecordingHelper());
            int logged = LogText().Length;
            bool ended = false;
            context.ThreadExit += (s, e) => ended = true;
            // The flag is set by hand; the thread clears it after 1.5 seconds.
            context.RunningInstance.IsDownloadRunning = true;
            new Thread(() => { Thread.Sleep(1500); context.RunningInstance.IsDownloadRunning = false; }).Start();
            var watch = Stopwatch.StartNew();

            context.Exit();

            // Exit blocked until the flag cleared; 1400 ms leaves room for timing jitter.
            Assert.True(watch.ElapsedMilliseconds >= 1400);
            Assert.True(context.RunningInstance.IsDownloadAborted);
            Assert.True(ended);
            // Exit marks the download as aborted and announces the abort with a balloon before the
            // tray ends.
            Assert.Contains("RunningInstance_BalloonNeeded(Download is aborting., Info)", LogText().Substring(logged));
        }
    }
}
