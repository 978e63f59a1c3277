using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zentevik.DpmConnectForMinoza;
using Zentevik.DpmConnectForMinoza.Interfaces;

namespace DpmConnectForMinoza.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor and Dispose wrap every single
    /// test in its own output redirection.
    /// </summary>
    public class DpmDownloadTests : TestBase
    {
        private readonly StringWriter _display = new StringWriter();
        /// <summary>
        /// Keeps the runner's writer so Dispose can put it back; otherwise later tests would write
        /// into a discarded StringWriter.
        /// </summary>
        private readonly TextWriter _console = Console.Out;

        public DpmDownloadTests()
        {
            // The recorder stand-in prints the symbols it shows.
            Console.SetOut(_display);
        }

        /// <summary>
        /// Restores the console first, so nothing the base cleanup prints lands in this test's
        /// capture.
        /// </summary>
        public override void Dispose()
        {
            Console.SetOut(_console);
            base.Dispose();
        }

        /// <summary>
        /// fill writes into the folder that Stage returns, before Connect, so every dictation is
        /// already there when the connection starts the download; the method returns only once the
        /// controller reports the device ready.
        /// </summary>
        internal DpmController ConnectRecorder(DpmConnectForMinozaInstance instance, string deviceIni, Action<string> fill)
        {
            fill(Stage("dpm", deviceIni));
            var controller = new DpmController();
            Assert.True(instance.InitializeDpmControl(controller));
            Connect("dpm");
            WaitUntil(() => controller.IsDeviceReady);
            return controller;
        }

        /// <summary>
        /// Downloads four dictations and one other file with deletion enabled, then checks the
        /// copies, the headers, what is left on the recorder, the balloons, the display symbols and
        /// the state events.
        /// </summary>
        [Fact]
        public void ConnectedRecorderIsDownloadedWithMinozaHeaders()
        {
            SetSetting("DownloadPath", Unc("dl"));
            var states = new List<DownloadStateArgs>();
            var instance = CreateInstance(new DpmConnectForMinozaHelper(), states);
            var writeTime = new DateTime(2020, 1, 2, 3, 4, 5);

            // DeleteFilesAfterDownload=true makes the recorder delete each dictation once it is
            // downloaded, which the listing of the recorder folder checks below.
            ConnectRecorder(instance, "DeleteFilesAfterDownload=true\n", folder =>
            {
                // The fourth value, 4321, is the one expected as a little-endian UInt32 at offset
                // 512 of the rewritten header.
                WriteDictation(Path.Combine(folder, "A.dss"), 1, 9, 4321, "", "KW2", "KW5");
                WriteDictation(Path.Combine(folder, "B.ds2"), 1, 5, 8765, "", "", "");
                WriteDictation(Path.Combine(folder, "C.mp3"), 0, 0, 0, "", "", "");
                WriteDictation(Path.Combine(folder, "D.wav"), 0, 0, 0, "", "", "");
                // No dictation extension, so E.txt is neither downloaded, counted nor deleted.
                File.WriteAllText(Path.Combine(folder, "E.txt"), "not a dictation");
                File.SetLastWriteTime(Path.Combine(folder, "A.dss"), writeTime);
            });
            WaitUntil(() => HasBalloon("Info: Information: Download finished."));

            Assert.Equal(new[] { "A.dss", "B.ds2", "C.mp3", "D.wav" }, Directory.GetFiles(Real("dl")).Select(Path.GetFileName).OrderBy(n => n));
            // Ordinal order puts "E.txt" before "device.ini", because 'E' (0x45) sorts before 'd'
            // (0x64).
            Assert.Equal(new[] { "E.txt", "device.ini" }, Directory.GetFiles(Real("dpm")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // The copy keeps the recorder file's last write time.
            Assert.Equal(writeTime, File.GetLastWriteTime(Real("dl/A.dss")));
            byte[] dss = File.ReadAllBytes(Real("dl/A.dss"));
            // Both DSS and DS2 headers get byte 8 set to 0x02, and the fourth WriteDictation value
            // moves to offset 512.
            Assert.Equal(0x02, dss[8]);
            Assert.Equal(4321u, BitConverter.ToUInt32(dss, 512));
            Assert.Equal(0x01, dss[793]);
            byte[] ds2 = File.ReadAllBytes(Real("dl/B.ds2"));
            Assert.Equal(0x02, ds2[8]);
            Assert.Equal(8765u, BitConverter.ToUInt32(ds2, 512));

            // The start balloon names the recorder folder with the trailing separator that
            // RootPath adds.
            Assert.Contains("Info: Download has started from " + Real("dpm/") + ".", Balloons);
            // RemoveEmptyEntries drops the empty piece after the final newline, so exactly two
            // symbols are compared.
            Assert.Equal(new[] { "Transfer", "Successful" }, _display.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            // The count is 4 because E.txt is not a dictation.
            Assert.Equal(4, ((DownloadStartedArgs)states.First()).DictationCount);
            // The names are sorted so the test does not depend on the order in which the files are
            // copied.
            Assert.Equal(new[] { "A.dss", "B.ds2", "C.mp3", "D.wav" }, states.OfType<DownloadProgressArgs>().Select(p => p.DictationFileName).OrderBy(n => n));
            Assert.IsType<DownloadFinishedArgs>(states.Last());
        }

        /// <summary>
        /// Filter 0 takes everything. Filter 1 takes only A.dss, whose second WriteDictation value
        /// is 1. Filter 2 takes only B.dss, matching "smith" against the keyword "SMITH" regardless
        /// of case. C.mp3 has no flag or keyword, so it passes only filter 0.
        /// </summary>
        [Theory]
        [InlineData("DownloadFilter=0\n", "A.dss B.dss C.mp3")]
        [InlineData("DownloadFilter=1\n", "A.dss")]
        [InlineData("DownloadFilter=2\nKeyword1String=smith\n", "B.dss")]
        public void TheRecordersFilterSelectsTheDictations(string deviceIni, string expected)
        {
            SetSetting("DownloadPath", Unc("dl"));
            var instance = CreateInstance(new DpmConnectForMinozaHelper());

            ConnectRecorder(instance, deviceIni, folder =>
            {
                WriteDictation(Path.Combine(folder, "A.dss"), 1, 5, 1, "Jones", "", "");
                WriteDictation(Path.Combine(folder, "B.dss"), 0, 5, 1, "SMITH", "", "");
                WriteDictation(Path.Combine(folder, "C.mp3"), 0, 0, 0, "", "", "");
            });
            WaitUntil(() => HasBalloon("Info: Information: Download finished."));

            Assert.Equal(expected, string.Join(" ", Directory.GetFiles(Real("dl")).Select(Path.GetFileName).OrderBy(n => n)));
        }

        [Fact]
        public void DownloadFolderComesFromSettingsMinozaOrMemoryInThatOrder()
        {
            var helper = new DpmConnectForMinozaHelper();
            // There is no DownloadPath, profile or remembered path, so no folder is found.
            Assert.Null(helper.GetDownloadFolder());

            string settingsFolder = Real("config/Minoza/DSSPlayerProR5");
            Directory.CreateDirectory(settingsFolder);
            string settingsFile = Path.Combine(settingsFolder, Environment.UserName + ".xml");
            // Of the six entries, the ones passed over are the disabled one, the one under parent
            // 1, the type 2 one and the one with an empty path; work is chosen ahead of second,
            // which comes after it.
            File.WriteAllText(settingsFile, "<Profile><AuthorInformation><FolderDesign><FolderList>"
                + Folder("2", "4", "0", Unc("disabled")) + Folder("1", "4", "1", Unc("otherparent"))
                + Folder("2", "2", "1", Unc("type2")) + Folder("2", "3", "1", "") + Folder("2", "5", "1", Unc("work"))
                + Folder("2", "6", "1", Unc("second")) + "</FolderList></FolderDesign></AuthorInformation></Profile>");
            Assert.Equal(Unc("work"), helper.GetDownloadFolder());
            // A folder found in the profile is stored as LastUsedMinozaDownloadPath.
            Assert.Equal(Unc("work"), GetSetting("LastUsedMinozaDownloadPath"));

            SetSetting("DownloadPath", Unc("manual"));
            // A DownloadPath setting wins over the profile.
            Assert.Equal(Unc("manual"), helper.GetDownloadFolder());

            SetSetting("DownloadPath", "");
            File.Delete(settingsFile);
            // With no DownloadPath and the profile gone, the remembered folder is used.
            Assert.Equal(Unc("work"), helper.GetDownloadFolder());

            SetSetting("DownloadPath", Real("with/slash"));
            // This DownloadPath gives null, and the remembered work folder is not used in its
            // place.
            Assert.Null(helper.GetDownloadFolder());

            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // [PersonalFolder] becomes the Documents folder plus a backslash, for example
            // Documents\Dictations. The lower-case [userprofile] is replaced as well; the second
            // check holds where Documents lies under the profile folder.
            Assert.Equal(documents + "\\Dictations", helper.ResolveFolderPath("[PersonalFolder]Dictations"));
            Assert.Equal(documents + "\\x", helper.ResolveFolderPath("[userprofile]Documents\\x"));
        }

        /// <summary>
        /// Builds one profile FolderList entry with the element names as the profile uses them.
        /// </summary>
        private static string Folder(string parent, string type, string enabled, string path)
        {
            return "<Folder parent=\"" + parent + "\" type=\"" + type + "\"><Attribultes><Enabled>" + enabled
                + "</Enabled><Path>" + path + "</Path></Attribultes></Folder>";
        }

        [Fact]
        public void AnUndeterminableOrUnwritableFolderGivesAnErrorBalloon()
        {
            var instance = CreateInstance(new DpmConnectForMinozaHelper());
            ConnectRecorder(instance, "", folder => WriteDictation(Path.Combine(folder, "A.dss"), 0, 5, 1, "", "", ""));
            // With no folder determinable, the automatic download only reports an error.
            WaitUntil(() => HasBalloon("Error: Error: Download is not possible because download folder could not be determined"));

            File.WriteAllText(Real("afile"), "");
            // afile is a file, so a folder beneath it cannot exist or be created.
            SetSetting("DownloadPath", Unc("afile\\dl"));
            instance.Download(new DownloadInfo { DeviceType = DeviceType.DPM, CurrentUICulture = CultureInfo.CurrentUICulture });
            // Download raises this balloon before it returns, so no WaitUntil is needed, and the
            // dictation stays on the recorder.
            Assert.True(HasBalloon("Error: Error: Download is not possible because download folder " + Unc("afile\\dl") + " is not accessible."));
            Assert.True(File.Exists(Real("dpm/A.dss")));

            // A folder created only for the check is probed, then removed.
            Assert.True(new DpmConnectForMinozaHelper().IsDirectoryWritable(Real("probe"), false));
            // The probe folder did not exist before and is gone again after the check.
            Assert.False(Directory.Exists(Real("probe")));
        }

        [Fact]
        public void ADownloadedFileIsSkippedAndANewOneNumbered()
        {
            var instance = CreateInstance(new DpmConnectForMinozaHelper());
            var controller = ConnectRecorder(instance, "", folder => WriteDictation(Path.Combine(folder, "A.dss"), 0, 5, 1, "", "", ""));
            var helper = new DpmConnectForMinozaHelper();
            var info = new DownloadInfo { DeviceType = DeviceType.DPM };
            string source = Real("dpm/A.dss");
            Directory.CreateDirectory(Real("dl"));
            File.Copy(source, Real("dl/A.dss"));
            File.SetLastWriteTime(source, new DateTime(2020, 1, 1));
            File.SetLastWriteTime(Real("dl/A.dss"), new DateTime(2020, 1, 1));

            // A target with the same name and the same last write time counts as already
            // downloaded, so null is returned.
            Assert.Null(helper.GetAndCreateDownloadFilePath(controller, source, Real("dl"), info));

            File.SetLastWriteTime(Real("dl/A.dss"), new DateTime(2000, 1, 1));
            // With a different write time the name gets a three-digit suffix: A.dss becomes
            // A_001.dss.
            Assert.Equal(Real("dl/A_001.dss"), helper.GetAndCreateDownloadFilePath(controller, source, Real("dl"), info));

            File.WriteAllText(Real("dl/A_001.dss"), "");
            // A_001.dss is taken, so the suffix counts on to A_002.dss.
            Assert.Equal(Real("dl/A_002.dss"), helper.GetAndCreateDownloadFilePath(controller, source, Real("dl"), info));
        }

        [Fact]
        public void DssHeaderIsRewrittenForMinoza()
        {
            string path = Real("A.dss");
            // 0x01020304 should come back at 512 as 4, 3, 2, 1, little-endian.
            WriteDictation(path, 0, 8, 0x01020304, "", "KEYWORD2-0123456789", "KEYWORD5");
            byte[] source = File.ReadAllBytes(path);
            // Marker pairs from 1024: an index (start = end), a spoken instruction, an index, the end.
            Put(source, 1024, 1, 2, 3, 4, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 9, 9, 10, 11, 12, 13, 10, 11, 12, 13);
            // Three-byte times at 86, one per pair.
            Put(source, 86, 0x11, 0x12, 0x13, 0x31, 0x32, 0x33, 0x21, 0x22, 0x23);
            File.WriteAllBytes(path, source);

            new DpmConnectForMinozaHelper().WriteDSSHeaderValues(path);

            byte[] expected = (byte[])source.Clone();
            expected[8] = 0x02;
            // The whole block from 512 to 1023 is rebuilt from zeros.
            Array.Clear(expected, 512, 512);
            Put(expected, 512, 4, 3, 2, 1);
            // Only the two index pairs (start equals end) are kept, as ten-byte entries. Time 0x11
            // 0x12 0x13 becomes 0x11, 0x12, 0, 0, 0x13, 0, followed by the four-byte marker 1, 2,
            // 3, 4. The spoken instruction with time 0x31 to 0x33 is left out.
            Put(expected, 516, 0x11, 0x12, 0, 0, 0x13, 0, 1, 2, 3, 4, 0x21, 0x22, 0, 0, 0x23, 0, 10, 11, 12, 13);
            // The two entries end at 536. The 140 bytes up to 676 are 14 empty ten-byte slots, so
            // 16 slots start at 516.
            for (int i = 536; i < 676; i++) expected[i] = 0xFF;
            // Keyword 2 is cut to 16 characters: "KEYWORD2-0123456789" becomes "KEYWORD2-0123456".
            Encoding.ASCII.GetBytes("KEYWORD2-0123456").CopyTo(expected, 692);
            // Byte 793 becomes 0x01 here although the second WriteDictation value is 0.
            expected[793] = 0x01;
            Encoding.ASCII.GetBytes("KEYWORD5").CopyTo(expected, 798);
            Assert.Equal(expected, File.ReadAllBytes(path));
        }

        [Fact]
        public void Ds2HeaderIndexAndSpokenInstructionsAreRewrittenForMinoza()
        {
            string path = Real("B.ds2");
            WriteDictation(path, 0, 7, 77, "", "K2", "K5");
            byte[] source = File.ReadAllBytes(path);
            for (int i = 0; i < 48; i++) source[86 + i] = (byte)(0x40 + i);
            for (int i = 0; i < 192; i++) source[134 + i] = (byte)(0x80 + i % 100);
            // Marker pairs from 1280: an index, then a spoken instruction, then the end.
            Put(source, 1280, 1, 1, 1, 1, 1, 1, 1, 1, 0x10, 0x11, 0x12, 0x13, 0x20, 0x21, 0x22, 0x23);
            File.WriteAllBytes(path, source);

            new DpmConnectForMinozaHelper().WriteDSSHeaderValues(path);

            byte[] expected = (byte[])source.Clone();
            expected[8] = 0x02;
            // The spoken instruction's entries leave the index and SPI tables, which close up.
            Buffer.BlockCopy(source, 86 + 6, expected, 86 + 3, 42);
            Put(expected, 86 + 45, 0xFF, 0xFF, 0xFF);
            // The same happens in the six-byte SPI table: bytes 6 to 11 go, 180 bytes move up by
            // six, and the last six bytes become 0xFF.
            Buffer.BlockCopy(source, 134 + 12, expected, 134 + 6, 180);
            for (int i = 134 + 186; i < 134 + 192; i++) expected[i] = 0xFF;
            Array.Clear(expected, 512, 512);
            Put(expected, 512, 77, 0, 0, 0);
            // DS2 keeps keywords at 522 and 898, not at the DSS offsets 692 and 798.
            Put(expected, 520, 0x03, 0x00);
            Encoding.ASCII.GetBytes("K2").CopyTo(expected, 522);
            Encoding.ASCII.GetBytes("K5").CopyTo(expected, 898);
            for (int i = 1024; i < 1420; i++) expected[i] = 0xFF;
            // The spoken instruction's start and end are copied from 1024, each four-byte value
            // spread to six bytes: 0x10, 0x11, 0x12, 0, 0x13, 0. The rest up to 1419 is 0xFF.
            Put(expected, 1024, 0x10, 0x11, 0x12, 0, 0x13, 0, 0x20, 0x21, 0x22, 0, 0x23, 0);
            Assert.Equal(expected, File.ReadAllBytes(path));
        }

        private static void Put(byte[] target, int offset, params byte[] values)
        {
            values.CopyTo(target, offset);
        }

        [Fact]
        public void AThirdPartyRecorderIsIgnored()
        {
            SetSetting("DownloadPath", Unc("dl"));
            var instance = CreateInstance(new DpmConnectForMinozaHelper());
            // DeviceType 25 is DpmDeviceType.Third_Party_Devices_1.
            var controller = ConnectRecorder(instance, "DeviceType=25\n", folder => WriteDictation(Path.Combine(folder, "A.dss"), 0, 5, 1, "", "", ""));

            instance.Download(new DownloadInfo { DeviceType = DeviceType.DPM, CurrentUICulture = CultureInfo.CurrentUICulture });

            Assert.True(controller.IsThirdPartyDeviceConnected);
            // Neither the automatic download on connection nor this Download call raises a balloon
            // or creates the download folder.
            Assert.Empty(Balloons);
            Assert.False(Directory.Exists(Real("dl")));
        }

        [Fact]
        public void AFailedFileIsListedInTheWarning()
        {
            SetSetting("DownloadPath", Unc("dl"));
            var states = new List<DownloadStateArgs>();
            var instance = CreateInstance(new DpmConnectForMinozaHelper(), states);
            // C.mp3 goes from the recorder after the dictations were listed, before they are copied.
            instance.DisplayBalloonTip += (text, icon) => File.Delete(Real("dpm/C.mp3"));

            ConnectRecorder(instance, "", folder =>
            {
                WriteDictation(Path.Combine(folder, "A.dss"), 0, 5, 1, "", "", "");
                WriteDictation(Path.Combine(folder, "C.mp3"), 0, 0, 0, "", "", "");
            });
            WaitUntil(() => HasBalloon("Warning: "));

            // A path over 50 characters keeps its first 40 and last 6.
            Assert.Contains("Warning: Information: Download finished with errors." + Environment.NewLine + " " + Root.Substring(0, 40) + ".../C.mp3", Balloons);
            Assert.True(File.Exists(Real("dl/A.dss")));
            // Only C.mp3 fails; A.dss is still downloaded.
            Assert.Single(states.OfType<DownloadFileFailedArgs>());
            // A download with errors ends with Unsuccessful on the recorder display.
            Assert.EndsWith("Unsuccessful" + Environment.NewLine, _display.ToString());
        }

        [Fact]
        public void DeletingFollowsTheRecordersSettings()
        {
            var controller = new DeleteRecordingController();
            controller.DeleteFileIfSettingIsEnabled("a");
            controller.IsDeleteFilesAfterDownloadEnabled = true;
            controller.DeleteFileIfSettingIsEnabled("b");
            controller.IsMassStorageWriteProtected = true;
            controller.DeleteFileIfSettingIsEnabled("c");

            // With deletion off, "a" is kept. With deletion on, "b" is deleted as a normal file.
            // Once the mass storage is also write protected, "c" is deleted through the device.
            Assert.Equal(new[] { "file b", "device c" }, controller.Deleted);
        }

        /// <summary>
        /// Overrides both delete paths to record which one DeleteFileIfSettingIsEnabled takes,
        /// without touching any file.
        /// </summary>
        private class DeleteRecordingController : DpmController
        {
            internal readonly List<string> Deleted = new List<string>();

            internal override void TryDeleteFileFromSpecialDpm(string filePath)
            {
                Deleted.Add("device " + filePath);
            }

            internal override void TryDeleteFileNormal(string filePath)
            {
                Deleted.Add("file " + filePath);
            }
        }

        /// <summary>
        /// DeviceType 19 is DPM3_9600 and 30 is DTS_9850_52, each shown by its model text. Firmware
        /// is FirmwareVersion, then ".b", then BuildNumber, so "2.10" with build 7 gives 2.10.b7.
        /// The serial number shown is MACAddress.
        /// </summary>
        [Theory]
        [InlineData("DeviceType=19\nMACAddress=00AA11BB\nFirmwareVersion=2.10\nBuildNumber=7\n", "SpeechMike 9600\nFirmware: 2.10.b7\nSerial number: 00AA11BB")]
        [InlineData("DeviceType=30\nMACAddress=100001\nFirmwareVersion=1.00\nBuildNumber=12\n", "SpeechMike 9850\nFirmware: 1.00.b12\nSerial number: 100001")]
        public void AboutShowsTheConnectedRecorder(string deviceIni, string expected)
        {
            var instance = CreateInstance(new DpmConnectForMinozaHelper());
            // The SpeechAir control is initialised too, yet the text describes the DPM recorder.
            Assert.True(instance.InitializeSpeechAirControl());
            ConnectRecorder(instance, deviceIni, folder => { });

            // The lines are joined with "\n", not Environment.NewLine.
            Assert.Equal("DPM\nModel: " + expected, instance.GetDeviceInfoForAboutBox());
        }
    }
}
