/*
 * Checks that a SpeechAir showing up in its device folder is downloaded to the configured download
 * folder, following the settings stored under the test's registry key. Each test writes its
 * settings first, then builds an instance or tray context, stages a device folder holding
 * device.ini and dictations from WriteDictation, and connects it by moving that folder into place.
 * The outcome is observed through balloon texts collected in Balloons, or through the settings
 * page appearing. WaitUntil pumps the message loop until one of these happens.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zentevik.DpmConnectForMinoza;
using Zentevik.DpmConnectForMinoza.Forms;

namespace DpmConnectForMinoza.Tests
{
    public class SpeechAirDownloadTests : TestBase
    {
        /// <summary>
        /// The About test expects these values back in the device info, as "Serial number: SN1" and
        /// "Firmware: 1.2".
        /// </summary>
        private const string SpeechAirIni = "SerialNumber=SN1\nVersion=1.2\n";

        /// <summary>
        /// Returns the folder's file names sorted ordinally and joined by spaces, so a test
        /// compares one string whatever order GetFiles returns; for example B.mp3 and A.dss give
        /// "A.dss B.mp3".
        /// </summary>
        private static string Dictations(string folder)
        {
            return string.Join(" ", Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
        }

        /// <summary>
        /// An instance watching for a SpeechAir whose settings page was already shown once.
        /// </summary>
        private DpmConnectForMinozaInstance WatchSpeechAir()
        {
            SetSetting("DownloadPath", Unc("dl"));
            // With the page marked as already shown, a connect goes straight to download unless
            // SpeechAirShowSettingsPageBeforeDownload asks for the page, as the theory below
            // shows.
            SetSetting("SpeechAirSettingsTabShown", "True");
            var instance = CreateInstance(new RecordingHelper());
            // The control must be initialized before Connect, or the moved device folder would go
            // unnoticed.
            Assert.True(instance.InitializeSpeechAirControl());
            return instance;
        }

        [Fact]
        public void FirstConnectShowsTheSpeechAirPageAndOkDownloads()
        {
            // SpeechAirSettingsTabShown is left unset here, so this connect counts as the first
            // and opens the settings at the SpeechAir page.
            SetSetting("DownloadPath", Unc("dl"));
            var context = CreateContext(new RecordingHelper());
            context.InitializeUI("en");
            // Mono can't make the WPF progress window, nor show a balloon from the download thread.
            context.RunningInstance.DownloadStateChanged -= context.RunningInstance_DownloadStateChanged;
            context.RunningInstance.DisplayBalloonTip -= context.RunningInstance_BalloonNeeded;
            // Records balloons in the same form CreateInstance uses, so HasBalloon works for the
            // tray context too.
            context.RunningInstance.DisplayBalloonTip += (text, icon) => { lock (Balloons) Balloons.Add(icon + ": " + text); };
            Assert.True(context.RunningInstance.InitializeSpeechAirControl());
            // The dictations are written into the staging folder and become visible all at once
            // when Connect moves it.
            string folder = Stage("speechair", SpeechAirIni);
            WriteDictation(Path.Combine(folder, "A.dss"), 0, 5, 1, "", "", "");
            WriteDictation(Path.Combine(folder, "B.mp3"), 0, 0, 0, "", "", "");

            Connect("speechair");
            // The page opens asynchronously after the connect, so the loop must be pumped until it
            // is visible.
            WaitUntil(() => Application.OpenForms.OfType<FrmSettings>().Any(f => f.Visible));
            var settings = Application.OpenForms.OfType<FrmSettings>().Single();
            Assert.Equal("tpSpeechAir", Find<TabControl>(settings, "tcSettings").SelectedTab.Name);
            Assert.Equal("True", GetSetting("SpeechAirSettingsTabShown"));
            // No balloon yet: the download waits until the page is confirmed.
            Assert.Empty(Balloons);

            // OK both saves the page, storing AllFiles as checked below, and starts the download.
            settings.AcceptButton.PerformClick();
            WaitUntil(() => HasBalloon("Info: Information: Download finished."));

            Assert.False(settings.Visible);
            Assert.Equal("AllFiles", GetSetting("SpeechAirDownloadFileSelection"));
            Assert.Equal("A.dss B.mp3", Dictations(Real("dl")));
            // WriteDictation leaves byte 8 at zero, so this shows that the download writes 0x02
            // there in the copy.
            Assert.Equal(0x02, File.ReadAllBytes(Real("dl/A.dss"))[8]);
            // Without delete-after-download, the device keeps both dictations and its device.ini.
            Assert.Equal("A.dss B.mp3 device.ini", Dictations(Real("speechair")));
        }

        /// <summary>
        /// "True" makes the connect raise ShowSpeechAirSettings and hold back the download; "False"
        /// downloads without raising it.
        /// </summary>
        [Theory]
        [InlineData("False", false)]
        [InlineData("True", true)]
        public void OnceThePageWasShownItComesOnlyWhenAskedFor(string showSettingsPageBeforeDownload, bool settingsShown)
        {
            SetSetting("SpeechAirShowSettingsPageBeforeDownload", showSettingsPageBeforeDownload);
            var instance = WatchSpeechAir();
            bool shown = false;
            instance.ShowSpeechAirSettings += () => shown = true;
            WriteDictation(Path.Combine(Stage("speechair", SpeechAirIni), "A.dss"), 0, 5, 1, "", "", "");

            Connect("speechair");
            // Waits for whichever outcome comes first; the file must exist exactly when the page
            // was not asked for.
            WaitUntil(() => shown || HasBalloon("Info: Information: Download finished."));

            Assert.Equal(settingsShown, shown);
            Assert.Equal(!settingsShown, File.Exists(Real("dl/A.dss")));
        }

        [Fact]
        public void TheKeywordSelectionFromTheSettingsApplies()
        {
            SetSetting("SpeechAirDownloadFileSelection", "SelectByKeyword");
            // Lowercase "smith" still selects the header keyword "SMITH", so the match ignores
            // case; "Jones" and the header-less C.mp3 are left out.
            SetSetting("SpeechAirKeyword1", "smith");
            WatchSpeechAir();
            string folder = Stage("speechair", SpeechAirIni);
            WriteDictation(Path.Combine(folder, "A.dss"), 1, 5, 1, "SMITH", "", "");
            WriteDictation(Path.Combine(folder, "B.dss"), 1, 5, 1, "Jones", "", "");
            WriteDictation(Path.Combine(folder, "C.mp3"), 0, 0, 0, "", "", "");

            Connect("speechair");
            WaitUntil(() => HasBalloon("Info: Information: Download finished."));

            Assert.Equal("A.dss", Dictations(Real("dl")));
        }

        [Fact]
        public void DeleteAfterDownloadRemovesDictationsAndTheirCompanionFiles()
        {
            SetSetting("SpeechAirDeleteFilesAfterDownload", "True");
            WatchSpeechAir();
            string folder = Stage("speechair", SpeechAirIni);
            WriteDictation(Path.Combine(folder, "A.dss"), 0, 5, 1, "", "", "");
            // A companion file of A.dss; it is not copied to the download folder but is removed
            // from the device with its dictation.
            File.WriteAllText(Path.Combine(folder, "A.dss.xml"), "<Dictation />");
            WriteDictation(Path.Combine(folder, "B.mp3"), 0, 0, 0, "", "", "");

            Connect("speechair");
            WaitUntil(() => HasBalloon("Info: Information: Download finished."));

            Assert.Equal("A.dss B.mp3", Dictations(Real("dl")));
            Assert.Equal("device.ini", Dictations(Real("speechair")));
        }

        [Fact]
        public void AboutShowsTheSpeechAirAloneAndBesideARecorder()
        {
            var instance = CreateInstance(new RecordingHelper());
            // SpeechAirSettingsTabShown is unset here; the empty handler answers a request for the
            // settings page without opening any form.
            instance.ShowSpeechAirSettings += () => { };
            var controller = new DpmController();
            Assert.True(instance.InitializeDpmControl(controller));
            Assert.True(instance.InitializeSpeechAirControl());
            Stage("speechair", SpeechAirIni);
            Connect("speechair");
            const string speechAir = "SpeechAir\nModel: SPA 1100\nFirmware: 1.2\nSerial number: SN1";

            // The SpeechAir block is built from device.ini together with the model name the
            // program supplies.
            Assert.Equal(speechAir, instance.GetDeviceInfoForAboutBox());

            // The expected firmware "2.10.b7" joins FirmwareVersion and BuildNumber, and
            // MACAddress appears as the serial number.
            Stage("dpm", "DeviceType=19\nMACAddress=M1\nFirmwareVersion=2.10\nBuildNumber=7\n");
            Connect("dpm");
            // The DPM is picked up asynchronously, so the test waits for the controller before
            // asking again.
            WaitUntil(() => controller.IsDeviceReady);

            // With both devices connected, the DPM block comes first and is separated from the
            // SpeechAir block by a blank line.
            Assert.Equal("DPM\nModel: SpeechMike 9600\nFirmware: 2.10.b7\nSerial number: M1\n\n" + speechAir, instance.GetDeviceInfoForAboutBox());
        }
    }
}
