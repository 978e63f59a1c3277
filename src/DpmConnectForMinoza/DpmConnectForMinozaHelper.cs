/*
 * Works out where dictation files from a connected recorder should be downloaded, picks which
 * device files to copy, and rewrites the headers of the copies. GetDownloadFolder tries a registry
 * override first. If that is empty, it looks for a settings XML file and takes its first enabled
 * download folder, falling back to the path last saved in the registry. It then resolves
 * placeholders and checks the path. GetUserXmlFilePath must run before ResolveFolderPath, because
 * it sets the per-user or shared-documents mode that ResolveFolderPath reads. After a file is
 * copied, WriteDSSHeaderValues marks it through the native header API and, for .dss and .ds2 files
 * only, rebuilds the second 512-byte header and the index and instruction tables in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Zentevik.GALNENIA.SpeechExec;
using Zentevik.DpmConnectForMinoza.Properties;
using Zentevik.DpmConnectForMinoza.Interfaces;

namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// Almost every member is internal virtual, so a subclass can replace any file-system,
    /// registry, native-header or UI access that the download logic goes through.
    /// </summary>
    internal class DpmConnectForMinozaHelper
    {
        #region Constants

        /// <summary>
        /// Byte offset inside Header 1 where Minoza_LicenseeID_Value is written by both header
        /// writers.
        /// </summary>
        private const int DSS_LicenseeID_Offset = 8;
        private const byte Minoza_LicenseeID_Value = 0x02;
        /// <summary>
        /// Header 2 begins right after Header 1, so the rewrite zeroes bytes 512 to 1023 before
        /// filling in individual fields.
        /// </summary>
        private const int DSS_Header2Start_Offset = 512;
        private const int DSS_HeaderLength = 512;

        #endregion

        #region Properties

        public DeviceType DeviceType { get; set; }
        /// <summary>
        /// Starts true and is overwritten only by GetUserXmlFilePath. It picks between the Personal
        /// and CommonDocuments folders in ResolveFolderPath, so a resolve done before any settings
        /// file is found uses the personal folder.
        /// </summary>
        private bool _individualUserMode = true;

        #endregion

        #region Static Members

        /// <summary>
        /// Used by IsValidUncPath. ':' and '\' are not in this list, so drive-letter and UNC paths
        /// pass this check.
        /// </summary>
        internal static readonly char[] InvalidFilenameCharacters = new[] { '*', '?', '\"', '<', '>', '|', '/' };
        /// <summary>
        /// Entries are lower case. GetDictationsToDownload lowercases each file path before taking
        /// its extension, so ".DS2" on the device also matches.
        /// </summary>
        internal static readonly List<string> SupportedFileTypes = new List<string>(4) { ".dss", ".ds2", ".mp3", ".wav" };

        #endregion

        #region Public Members

        public DpmConnectForMinozaHelper() { }

        /// <summary>
        /// With initiallyOwned set to true, the calling thread owns the named mutex only when this
        /// call created it. newCreated tells the caller whether that happened, and a false value
        /// means the mutex already existed elsewhere.
        /// </summary>
        internal virtual Mutex CreateMutex(string mutexName, out bool newCreated)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "CreateMutex");
            return new Mutex(true, mutexName, out newCreated);
        }

        /// <summary>
        /// Minoza DSS and ODMS folder paths are configured in Minoza settings XML file. 
        /// This method replaces all placeholders in the given path with their corresponding 
        /// absolute paths.
        /// 
        /// Supported placeholders:
        /// [PersonalFolder] -> Environment.SpecialFolder.Personal path. Generally "C:\users\<user>\documents\"
        /// [USERPROFILE]Documents -> Generally "C:\users\<user>\documents"
        /// [DataFolder] -> Not supported yet
        /// </summary>
        internal virtual String ResolveFolderPath(string folderPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "ResolveFolderPath", "{0}", folderPath);

            Dictionary<string, string> dictPlaceholderToPathMap = new Dictionary<string, string>();

            // Shared mode points both placeholders at the common documents folder instead of the
            // user's own documents folder.
            string myDocumentsPath = _individualUserMode ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

            // Keys are regex patterns, so the square brackets are escaped. This replacement adds a
            // trailing backslash, while the [USERPROFILE]Documents one does not, because that
            // placeholder already ends in the folder name.
            dictPlaceholderToPathMap.Add("\\[PersonalFolder\\]",  myDocumentsPath + "\\");
            dictPlaceholderToPathMap.Add("\\[USERPROFILE\\]Documents", myDocumentsPath);

            String modifiedFolderPath = folderPath;

            foreach (var placeHolderToPathMap in dictPlaceholderToPathMap)
            {
                Regex regEx = new Regex(placeHolderToPathMap.Key,RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                modifiedFolderPath = regEx.Replace(modifiedFolderPath, placeHolderToPathMap.Value);
            }

            return modifiedFolderPath;
        }


        /// <summary>
        /// Returns the raw Path text, still holding any placeholders, of the first qualifying
        /// folder node. It returns null if the file is missing or unreadable, if the XML fails to
        /// parse, or if no node qualifies. GetDownloadFolder resolves the placeholders afterwards.
        /// </summary>
        internal virtual string GetDownloadTargetFolderFromUserXml(string userXmlFilePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetDownloadTargetFolderFromUserXml", "{0}", userXmlFilePath);

            Stream fileStreamUserXmlFile = null;
            try
            {
                // GetFileStream returns null for a missing file. An exception while opening is
                // swallowed here so that it ends in the same null result.
                fileStreamUserXmlFile = GetFileStream(userXmlFilePath);
            }
            catch (Exception) { }

            if (fileStreamUserXmlFile == null)
            {
                return null;
            }

            try
            {
                // Load user folder design file and loop through all folders
                XPathDocument xpathDocument = new XPathDocument(fileStreamUserXmlFile);
                XPathNavigator navigator = xpathDocument.CreateNavigator();

                const string XPathToFolderNodes = "/Profile/AuthorInformation/FolderDesign/FolderList/Folder";
                XPathNodeIterator folderIterator = navigator.Select(XPathToFolderNodes);

                if (folderIterator != null)
                {
                    // Stops at the first node that passes every test, so document order decides
                    // between several qualifying folders.
                    while (folderIterator.MoveNext())
                    {
                        // Check if this folder should be selected for download
                        XPathNavigator currentFolderNode = folderIterator.Current;

                        string parentFolderType = GetAttributeValueSafe(currentFolderNode, "parent");

                        string folderType = GetAttributeValueSafe(currentFolderNode, "type");

                        // Only consider child folder nodes within the DSS player work folder
                        if (IsParentFolderTypeValidForDownload(parentFolderType) && IsFolderTypeValidForDownload(folderType))
                        {
                            // Only consider folders Enabled=1
                            IsFolderEnabledInXmlResult isFolderEnabledInXmlResult = IsFolderEnabledInXml(currentFolderNode);
                            
                            // Folders whose Enabled value is missing or not a number
                            // (Indeterminate) are skipped exactly like disabled ones.
                            if (isFolderEnabledInXmlResult == IsFolderEnabledInXmlResult.Enabled)
                            {
                                // Finally, get the path for this folder
                                string folderPath = GetFolderPathValueFromXml(currentFolderNode);

                                // A qualifying folder with an empty Path does not end the search;
                                // the loop moves on to the next node.
                                if (!string.IsNullOrEmpty(folderPath))
                                {
                                    return folderPath;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.LogError("DpmConnectForMinozaHelper.GetDownloadTargetFolderFromUserXml FAILED!", ex);
            }
            finally
            {
                // A using block on a null stream is allowed, and the explicit Close inside is
                // guarded. Disposal therefore happens on every exit path, including the early
                // return from inside the loop.
                using (fileStreamUserXmlFile)
                {
                    if (fileStreamUserXmlFile != null)
                    {
                        try
                        {
                            fileStreamUserXmlFile.Close();
                        }
                        catch (Exception exceptionFileStreamUserXmlFile)
                        {
                            Trace.LogDebug(exceptionFileStreamUserXmlFile);
                        }
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// Reads the text of the first "Attribultes/Path" child element under the folder node. This
        /// element name must match the settings file exactly.
        /// </summary>
        private string GetFolderPathValueFromXml(XPathNavigator currentFolderNode)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper","GetFolderPathValueFromXml");
            // Get path attribute
            XPathNodeIterator pathIterator = currentFolderNode.Select("Attribultes/Path");

            if (pathIterator != null)
            {
                pathIterator.MoveNext();
                if (pathIterator.Current != null)
                {
                    return pathIterator.Current.Value;
                }
            }

            return null;
        }


        private enum IsFolderEnabledInXmlResult
        {
            Indeterminate = 0,
            Enabled = 1,
            NotEnabled = 2
        }


        /// <summary>
        /// Maps the Enabled element's text to three outcomes: "1" gives Enabled, any other integer
        /// such as "0" gives NotEnabled, and text that does not parse gives Indeterminate.
        /// </summary>
        private IsFolderEnabledInXmlResult IsFolderEnabledInXml(XPathNavigator currentFolderNode)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsFolderEnabledInXml");
            // Get enabled attribute
            XPathNodeIterator pathIterator = currentFolderNode.Select("Attribultes/Enabled");

            if (pathIterator != null)
            {
                pathIterator.MoveNext();
                if (pathIterator.Current != null)
                {
                    Int32 result = -1;
                    if (Int32.TryParse(pathIterator.Current.Value, out result))
                    {
                        if (result == 1)
                        {
                            return IsFolderEnabledInXmlResult.Enabled;
                        }
                        else
                        {
                            return IsFolderEnabledInXmlResult.NotEnabled;
                        }
                    }
                }
            }

            return IsFolderEnabledInXmlResult.Indeterminate;
        }


        private bool IsParentFolderTypeValidForDownload(string minozaParentFolderType)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsParentFolderTypeValidForDownload", "{0}", minozaParentFolderType);
            // The comparison is exact, so " 2" or "02" does not count as the required parent type.
            return (!string.IsNullOrEmpty(minozaParentFolderType) && (minozaParentFolderType == "2"));
        }

        /// <summary>
        /// Only the first non-blank character is tested. For example, "4" and " 12x" give 4 and 1,
        /// so the first is accepted and the second rejected. A two-digit type such as "10" is
        /// rejected because it starts with '1'.
        /// </summary>
        private bool IsFolderTypeValidForDownload(string minozaFolderType)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsFolderTypeValidForDownload", "{0}", minozaFolderType);
            // VALID are >= 3
            return (!string.IsNullOrEmpty(minozaFolderType) && 
                    Regex.Match(minozaFolderType.Trim().First().ToString() ?? string.Empty, "[3-9]", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.Singleline).Success);
        }



        /// <summary>
        /// Turns an exception from reading the attribute into a null result, so the type checks
        /// above simply reject the node.
        /// </summary>
        private string GetAttributeValueSafe(XPathNavigator node, string attributeName)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetAttributeValueSafe", "{0}", attributeName);
            string value = null;
            try
            {
                // An empty namespace URI matches attributes with no namespace. A missing attribute
                // comes back as an empty string, which the type checks reject just like null.
                value = node.GetAttribute(attributeName, "");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return value;
        }



        /// <summary>
        /// Checks four candidate files in a fixed order: two per-user files under the roaming
        /// application data folder, named after the user, and then two machine-wide files under the
        /// common application data folder, named after the machine. The first one that exists wins,
        /// and null means none were found.
        /// </summary>
        internal virtual string GetUserXmlFilePath()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetUserXmlFilePath");

            string appDataRoamingPathForCurrentUser = this.GetAppDataRoamingPathForCurrentUser();
            string xmlFileNameForCurrentUser = System.Environment.UserName + ".xml";
            string programDataPath = this.GetProgramDataPath();
            string xmlFileNameForMachine = System.Environment.MachineName + ".xml";

            List<string> settingsFilePaths = new List<string>(2);
            settingsFilePaths.AddRange(new string[] { 
                Path.Combine(appDataRoamingPathForCurrentUser, @"Minoza\DSSPlayerProR5", xmlFileNameForCurrentUser),
                Path.Combine(appDataRoamingPathForCurrentUser, @"Minoza\ODMSR6\DMTM", xmlFileNameForCurrentUser),
                Path.Combine(programDataPath, @"Minoza\DSSPlayerProR5", xmlFileNameForMachine),
                Path.Combine(programDataPath, @"Minoza\ODMSR6\DMTM", xmlFileNameForMachine)
            });

            bool fileExists = false;
            foreach (var settingsFilePath in settingsFilePaths)
            {
                // Reset for each candidate so that an exception from File.Exists counts as "not
                // found" rather than reusing the previous result.
                fileExists = false;

                try
                {
                    fileExists = File.Exists(settingsFilePath);
                }
                catch (Exception exception)
                {
                    Trace.LogDebug("Exception when checking existence of:" + settingsFilePath, new object[] { exception.ToString() });
                }

                if (fileExists)
                {
                    // Side effect: a per-user settings file switches ResolveFolderPath to the
                    // personal documents folder, and a machine-wide one switches it to the common
                    // documents folder.
                    this._individualUserMode = settingsFilePath.StartsWith(appDataRoamingPathForCurrentUser);
                    return settingsFilePath;
                }

            }

            return null;
        }



        /// <summary>
        /// Returns null when the file should not be downloaded, either because it fails the active
        /// filter or because an identical copy already exists. Otherwise it returns a free target
        /// path that mirrors the file's folder layout under downloadDirectory, creating the parent
        /// folder if needed.
        /// </summary>
        internal virtual string GetAndCreateDownloadFilePath(IDpmController dpmController, string dpmFile, string downloadDirectory, DownloadInfo downloadInfo)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetAndCreateDownloadFilePath");            

            // Check if file should be downloaded.
            DownloadFilter downloadFilter = (this.DeviceType == DeviceType.DPM) ? dpmController.DownloadFilter : this.GetSpeechAirDownloadFileSelection();
            // AllFiles and any other value fall through without a check. EolFiles keeps only files
            // whose header EOL flag is set, and a file whose header cannot be read counts as not
            // set. SelectByKeyword compares Keyword 1 ignoring case.
            switch (downloadFilter)
            {
                case DownloadFilter.EolFiles:
                    if (!this.GetEolValue(dpmFile))
                    {
                        return null;
                    }
                    break;

                case DownloadFilter.SelectByKeyword:
                    // The filter itself is chosen from this.DeviceType, but the keyword source is
                    // chosen from downloadInfo.DeviceType.
                    string downloadFilterKeyword1 = (downloadInfo.DeviceType == DeviceType.DPM) ? dpmController.DownloadFilterKeyword1 : this.GetSpeechAirKeyword1();

                    // If the header cannot be read, GetKeyword1Value returns null. Null compared
                    // with any non-null keyword, including the empty string the registry fallback
                    // returns, is nonzero, so such files are skipped.
                    if (String.Compare(this.GetKeyword1Value(dpmFile), downloadFilterKeyword1, true) != 0)
                    {
                        return null;
                    }
                    break;
            }


            string driveLetter = (downloadInfo.DeviceType == DeviceType.DPM) ? dpmController.DriveLetter : downloadInfo.DictationPath;

            // Strips the device root from the source path to keep its relative layout. For
            // example, "E:\DICT\A\x.ds2" with root "E:" and target "D:\Dl" gives
            // "D:\Dl\DICT\A\x.ds2".
            string downloadFilePath = Path.Combine(downloadDirectory, dpmFile.Substring(driveLetter.Length).TrimStart(new[] { '\\' }));

            // The counter only grows inside the loop body, and each new candidate is tested again
            // by the loop condition.
            for (int counter = 1; this.IsFileExists(downloadFilePath);)
            {
                // An existing file with the same last-write time as the source is treated as
                // already downloaded, so the whole download is skipped instead of renamed.
                if (!this.IsLastModifiedDateDifferent(dpmFile, downloadFilePath))
                {
                    return null;
                }

                string directory = Path.GetDirectoryName(downloadFilePath);
                string filename = Path.GetFileNameWithoutExtension(dpmFile);
                string extension = Path.GetExtension(dpmFile);

                // Different timestamps mean a new file with the same name, so a three-digit suffix
                // is tried. In the example above, this gives "x_001.ds2", then "x_002.ds2", and so
                // on.
                downloadFilePath = Path.Combine(directory, filename + "_" + counter++.ToString("000") + extension);
            }

            string downloadDirectoryPath = Path.GetDirectoryName(downloadFilePath);
            if (!this.IsDirectoryExists(downloadDirectoryPath))
            {
                try
                {
                    // A failure here is ignored; the later copy to this path fails instead.
                    this.CreateDirectory(downloadDirectoryPath);
                }
                catch { }
            }

            return downloadFilePath;
        }



        internal string GetAppDataRoamingPathForCurrentUser()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetAppDataRoamingPathForCurrentUser");
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        }

        internal string GetProgramDataPath()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetProgramDataPath");
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        }



        /// <summary>
        /// Returns a trimmed absolute folder path, or null when no source yields a folder or the
        /// resolved path fails IsValidUncPath. Sources are tried in order: the registry override,
        /// the settings XML, and then the last used path from the registry.
        /// </summary>
        internal virtual string GetDownloadFolder()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetDownloadFolder");

            // Check if download target folder is overwritten by environment variable
            string downloadTargetFolder = this.GetOverrideDownloadFolder();

            if (string.IsNullOrEmpty(downloadTargetFolder))
            {
                // Get user settings file path
                string userXmlFilePath = this.GetUserXmlFilePath();

                if (string.IsNullOrEmpty(userXmlFilePath))
                {
                    // No Minoza settings file found, so try to find a previously used download target folder
                    downloadTargetFolder = this.TryGetLastUsedMinozaDownloadPath();
                }
                else
                {
                    // This call runs only after GetUserXmlFilePath has set the user mode, which
                    // the ResolveFolderPath call below depends on.
                    downloadTargetFolder = this.GetDownloadTargetFolderFromUserXml(userXmlFilePath);

                    // Remember download target folder if we really got one.
                    if (downloadTargetFolder != null)
                    {
                        // The saved value is the unresolved path, placeholders included. It is
                        // resolved again on the next read, using whatever user mode is current
                        // then.
                        this.TrySaveLastUsedMinozaDownloadPath(downloadTargetFolder);
                    }
                }
            }
            if (string.IsNullOrEmpty(downloadTargetFolder))
            {
                return null;
            }

            // An override or last-used path also passes through the placeholder resolution. When
            // the override is used, GetUserXmlFilePath has not run in this call, so the mode is
            // the default or the one set by an earlier call.
            downloadTargetFolder = this.ResolveFolderPath(downloadTargetFolder);

            if (!this.IsValidUncPath(downloadTargetFolder))
            {
                return null;
            }

            // Trimming happens after validation; IsValidUncPath checks a trimmed, lowercased copy
            // and leaves the string itself unchanged.
            downloadTargetFolder = downloadTargetFolder.Trim();

            return downloadTargetFolder;
        }

        internal DownloadFilter GetSpeechAirDownloadFileSelection()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetSpeechAirDownloadFileSelection");

            try
            {
                // Enum.Parse matches the stored text against the enum member names
                // case-sensitively. Text that does not match, or any registry failure, gives
                // AllFiles.
                return (DownloadFilter)Enum.Parse(typeof(DownloadFilter), new RegistryManager().GetSpeechAirDownloadFileSelection());
            }
            catch
            {
                // Assume default to download all files if anything goes wrong.
                return DownloadFilter.AllFiles;
            }
        }

        internal string GetSpeechAirKeyword1()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetSpeechAirKeyword1");

            try
            {
                return new RegistryManager().GetSpeechAirKeyword1();
            }
            catch
            {
                // An empty keyword makes every file with a readable Keyword 1 that is not empty
                // fail the SelectByKeyword comparison.
                return string.Empty;
            }
        }

        internal bool GetSpeechAirDeleteFilesAfterDownload()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetSpeechAirDeleteFilesAfterDownload");

            try
            {
                // bool.Parse accepts only "True" or "False" in any case, with surrounding white
                // space. Anything else, or a registry failure, gives false, which is also the
                // result for the two getters below.
                return bool.Parse(new RegistryManager().GetSpeechAirDeleteFilesAfterDownload());
            }
            catch
            {
                return false;
            }
        }

        internal bool GetSpeechAirShowSettingsPageBeforeDownload()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetSpeechAirShowSettingsPageBeforeDownload");

            try
            {
                return bool.Parse(new RegistryManager().GetSpeechAirShowSettingsPageBeforeDownload());
            }
            catch
            {
                return false;
            }
        }

        internal bool GetSpeechAirSettingsTabShown()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetSpeechAirSettingsTabShown");

            try
            {
                return bool.Parse(new RegistryManager().GetSpeechAirSettingsTabShown());
            }
            catch
            {
                return false;
            }
        }


        internal virtual string TryGetLastUsedMinozaDownloadPath()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "TryGetLastUsedMinozaDownloadPath");
            try
            {
                // Any registry failure is reported as null, which GetDownloadFolder treats the
                // same as "no folder".
                return new RegistryManager().GetLastUsedMinozaDownloadPath();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so a failed save never stops the download.
        /// </summary>
        internal virtual bool TrySaveLastUsedMinozaDownloadPath(string downloadPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "TrySaveLastUsedMinozaDownloadPath", "{0}", downloadPath);
            try
            {
                new RegistryManager().SaveLastUsedMinozaDownloadPath(downloadPath);
                return true;
            }
            catch
            {
                return false;
            }
        }




        /// <summary>
        /// A non-empty value here takes priority over every settings file.
        /// </summary>
        internal virtual string GetOverrideDownloadFolder()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetOverrideDownloadFolder");
            try
            {
                return new RegistryManager().GetDownloadPath();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Recursion goes only one level deep, because each subfolder is scanned with
        /// recursiveInFirstDirectory set to false. Files from the root come first, followed by each
        /// subfolder's files in the order the file system returns them. An unreadable folder
        /// contributes nothing.
        /// </summary>
        internal virtual string[] GetDictationsToDownload(string rootDirectory, bool recursiveInFirstDirectory)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetDictationsToDownload", "{0}, {1}", rootDirectory, recursiveInFirstDirectory);

            List<string> fileNameResults = new List<string>();

            // Add file paths in current folder
            foreach (string filePath in this.GetFilesFromFolder(rootDirectory))
            {
                if (SupportedFileTypes.Contains(Path.GetExtension(filePath.ToLower())))
                {
                    fileNameResults.Add(filePath);
                }
            }

            // Add dictation file names in sub-folders?
            if (recursiveInFirstDirectory)
            {
                foreach (string folderPath in this.GetSubFoldersFromFolder(rootDirectory))
                {
                    // Add all dictations from sub-folder
                    fileNameResults.AddRange(this.GetDictationsToDownload(folderPath, false));
                }
            }

            return fileNameResults.ToArray();
        }

        /// <summary>
        /// Keeps the first 40 and last 6 characters, so a 60-character path becomes 49 characters
        /// with "..." in between. Paths of 50 characters or fewer are returned unchanged. A null
        /// path throws.
        /// </summary>
        internal virtual string GetFilePathWithEllipsis(string filePath)
        {
            if (filePath.Length <= 50)
            {
                return filePath;
            }
            return filePath.Substring(0, 40) + "..." + filePath.Substring(filePath.Length - 6);
        }

        internal virtual string[] GetFilesFromFolder(string folderPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetFilesFromFolder", "{0}", folderPath);

            try
            {
                // Any exception, such as a missing or unreadable folder, is logged and turned into
                // an empty array.
                return Directory.GetFiles(folderPath);
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
            }

            return new string[0];
        }

        internal virtual string[] GetSubFoldersFromFolder(string folderPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetSubFoldersFromFolder", "{0}", folderPath);

            try
            {
                return Directory.GetDirectories(folderPath);
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
            }

            return new string[0];
        }



        internal virtual void CopyFile(string sourceFilePath, string destinationFilePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "CopyFile", "{0}, {1}", sourceFilePath, destinationFilePath);
            // File.Copy without an overwrite flag throws if the destination exists;
            // GetAndCreateDownloadFilePath is what picks a free name beforehand.
            File.Copy(sourceFilePath, destinationFilePath);
        }
        
        internal virtual Stream GetFileStream(string filePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetFileStream", "{0}", filePath);
            if (!IsFileExists(filePath))
            {
                return null;
            }
            // The file can still be removed between the existence check and this open, and in that
            // case File.OpenRead throws.
            return File.OpenRead(filePath);
        }


        internal virtual bool IsFileExists(string filePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsFileExists");
            return File.Exists(filePath);
        }

        internal virtual bool IsDirectoryExists(string folderPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsDirectoryExists");
            return Directory.Exists(folderPath);
        }

        internal virtual void CreateDirectory(string folderPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "CreateDirectory");
            Directory.CreateDirectory(folderPath);
        }

        internal virtual void DeleteDirectory(string folderPath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "DeleteDirectory");
            try
            {
                // Directory.Delete without the recursive flag removes only an empty folder. Any
                // failure is ignored.
                Directory.Delete(folderPath);
            }
            catch { }
        }

        internal virtual bool IsLastModifiedDateDifferent(string filePath1, string filePath2)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsLastModifiedDateDifferent", "{0}, {1}", filePath1, filePath2);

            try
            {
                // Only an exact match counts as unchanged. A download whose copy got a different
                // timestamp is seen as different, and a missing file makes File.GetLastWriteTime
                // return a fixed placeholder time rather than throw.
                return File.GetLastWriteTime(filePath1) != File.GetLastWriteTime(filePath2);
            }
            catch
            {
                // Assume time is different if there are any file access exceptions
                return true;
            }
        }

        /// <summary>
        /// Proves write access by creating a file with a random name and then deleting it. When the
        /// folder had to be created and keepDirectoryAfterCreation is false, the folder is removed
        /// again, after the probe file.
        /// </summary>
        internal virtual bool IsDirectoryWritable(string fullPath, bool keepDirectoryAfterCreation = true)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsDirectoryWritable");

            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }

            // A folder created here for the probe is deleted in finally, after the probe file.
            bool deleteDirectory = false;
            if (!this.IsDirectoryExists(fullPath))
            {
                try
                {
                    this.CreateDirectory(fullPath);
                    deleteDirectory = !keepDirectoryAfterCreation;
                }
                catch
                {
                    return false;
                }
            }

            FileStream writeStream = null;
            string uniqueFileName = Path.Combine(fullPath, Guid.NewGuid().ToString());
            try
            {
                writeStream = File.Create(uniqueFileName);
                // The return value is fixed here, but the finally block below still runs first to
                // close and delete the probe.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (writeStream != null)
                {
                    writeStream.Close();
                }

                try
                {
                    File.Delete(uniqueFileName);
                }
                catch { }

                if (deleteDirectory)
                {
                    this.DeleteDirectory(fullPath);
                }
            }
        }

        internal virtual bool IsPathAccessible(string path)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsPathAccessible", "{0}", path);

            if (String.IsNullOrEmpty(path))
            {
                // In case of empty path return false
                return false;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            try
            {
                // Reading Attributes forces an actual file-system query, so denied or unreachable
                // paths throw here and return false.
                _ = directoryInfo.Attributes;
            }
            catch
            {
                return false;
            }

            // Exists is false for a file, so a path that names a file rather than a folder also
            // returns false.
            return directoryInfo.Exists;
        }

        /// <summary>
        /// Despite the name, any absolute path such as "C:\dict" can pass. A null input throws
        /// inside the try block and returns false.
        /// </summary>
        internal virtual bool IsValidUncPath(string path)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsValidUncPath", "{0}", path);

            try
            {
                string testPath = path.ToLower().Trim();
                if (testPath.Length == 0)
                {
                    return false;
                }

                // check for invalid filename characters
                if (testPath.IndexOfAny(InvalidFilenameCharacters) != -1)
                {
                    return false;
                }

                // is FileInfo constructor ok with this?
                Uri uri = new Uri(testPath);
                FileInfo fileInfo = new FileInfo(testPath);

                // check if the path is too long 
                if (testPath.Length >= 248)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal virtual DateTime GetLastModificationTime(string filepath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetLastModificationTime", "{0}", filepath);
            return File.GetLastWriteTime(filepath);
        }

        internal virtual void SetLastModificationTime(string filepath, DateTime time)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "SetLastModificationTime", "{0}, {1}", filepath, time);
            File.SetLastWriteTime(filepath, time);
        }


        internal virtual bool CheckSpcApiDll()
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "CheckSpcApiDll");

            try
            {
                // Only checks that the native header call can be made without throwing. The empty
                // path argument and the returned value are both ignored.
                NativeMethods.I.ReadDpm2Header(string.Empty);
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                return false;
            }
            return true;
        }

        internal virtual string GetKeyword1Value(string dpm2FilePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetKeyword1Value", "{0}", dpm2FilePath);

            try
            {
                NativeMethods.Dpm2Header? dpm2Header = NativeMethods.I.ReadDpm2Header(dpm2FilePath);
                if (dpm2Header.HasValue)
                {
                    // Keyword 1 is read up to the first zero byte, with at most
                    // Dpm2HeaderOtherSize bytes.
                    return ByteArrayToString(dpm2Header.Value.szKeyword1String, NativeMethods.Dpm2HeaderOtherSize);
                }
            }
            catch { }

            return null;
        }

        internal virtual bool GetEolValue(string dpm2FilePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "GetEolValue", "{0}", dpm2FilePath);

            try
            {
                NativeMethods.Dpm2Header? dpm2Header = NativeMethods.I.ReadDpm2Header(dpm2FilePath);
                if (dpm2Header.HasValue)
                {
                    // Any non-zero EOL byte counts as set. A missing header or any exception
                    // reports false.
                    return (dpm2Header.Value.bEOL != 0x00);
                }
            }
            catch { }

            return false;
        }


        /// <summary>
        /// Decodes a zero-terminated single-byte buffer. The usable length is the position of the
        /// first zero byte, capped at length. For example, bytes {0x41, 0x42, 0x00, 0x43} with
        /// length 4 give "AB". Each byte becomes the character with the same code.
        /// </summary>
        internal virtual string ByteArrayToString(byte[] byteArray, int length)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "ByteArrayToString");

            int byteArrayRealLength = 0;
            for (; byteArrayRealLength < length && byteArray[byteArrayRealLength] != 0x00; byteArrayRealLength++) { }
            length = byteArrayRealLength;
            char[] charArray = new char[length];

            for (int counter = 0; counter < length; counter++)
            {
                try
                {
                    charArray[counter] = Convert.ToChar(byteArray[counter]);
                }
                catch
                {
                    charArray[counter] = ' ';
                }
            }
            return new string(charArray, 0, length);
        }

        /// <summary>
        /// The EOL write runs for every file type before the extension check. The header is read
        /// after that write, so the values copied into Header 2 come from the file as it is then.
        /// </summary>
        internal virtual void WriteDSSHeaderValues(string dictationFilePath)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "WriteDSSHeaderValues", "{0}", dictationFilePath);

            // Write Minoza EOL tag in Header 1 
            NativeMethods.I.WriteEolInDpm2Header(dictationFilePath);

            // Get original speech pro DPM header if exists.  
            string originalFileExtensionType = Path.GetExtension(dictationFilePath);

            // Extensions are compared case-insensitively, and only .ds2 and .dss go on to the
            // header rewrite.
            if ((!string.Equals(originalFileExtensionType, ".ds2", StringComparison.OrdinalIgnoreCase)) 
                && (!string.Equals(originalFileExtensionType, ".dss", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            var originalSpsDPMHeader = NativeMethods.I.ReadDpm2Header(dictationFilePath);
            // Is this a DS2 file ?
            if (string.Equals(originalFileExtensionType, ".ds2", StringComparison.OrdinalIgnoreCase))
            {
                this.WriteDs2MinozaHeader(dictationFilePath, originalSpsDPMHeader);
                return;
            }

            if (string.Equals(originalFileExtensionType, ".dss", StringComparison.OrdinalIgnoreCase))
            {
                this.WriteDssMinozaHeader(dictationFilePath, originalSpsDPMHeader);
            }
        }

        /// <summary>
        /// Opens the same file twice: a reader that allows sharing for writing, and a writer that
        /// allows sharing for reading. The two share modes must match each other, or the second
        /// open fails. Reads made later by WriteDssMinozaIndexInfo come from offsets 86 to 133 and
        /// from 1024 on, which this method does not write. They therefore see the original bytes
        /// even though the writer buffers its output.
        /// </summary>
        private void WriteDssMinozaHeader(string dictationFilePath, NativeMethods.Dpm2Header? originalSpsDPMHeader)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "WriteDssMinozaHeader", "dictationFilePath = {0}", dictationFilePath);

            using (FileStream fileStreamDSS = File.Open(dictationFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (FileStream writeStreamDSS = File.Open(dictationFilePath, FileMode.Open, FileAccess.Write, FileShare.Read))
                {
                    using (BinaryWriter finalDSSStreamWriter = new BinaryWriter(writeStreamDSS))
                    {
                        // Write LicenseeID in first 512 (Minoza DSS Header 1)
                        finalDSSStreamWriter.Seek(DSS_LicenseeID_Offset, SeekOrigin.Begin);
                        finalDSSStreamWriter.Write(Minoza_LicenseeID_Value);

                        // Prepare 512 bytes HEADER2
                        byte[] headerBytes = new byte[DSS_HeaderLength];

                        // Write no of bytes
                        finalDSSStreamWriter.Seek(DSS_Header2Start_Offset, SeekOrigin.Begin);
                        // Header 2 is cleared to zeros first. If no header could be read, it stays
                        // zero apart from what the index step writes.
                        finalDSSStreamWriter.Write(headerBytes);
                        if (originalSpsDPMHeader != null)
                        {
                            byte[] dictationSize = new byte[4];
                            // The length is stored little-endian at 512 to 515; ConvertUIntToBytes
                            // shows the byte order.
                            this.ConvertUIntToBytes(originalSpsDPMHeader.Value.dwExactLengthOfDictation, dictationSize);
                            finalDSSStreamWriter.Seek(DSS_Header2Start_Offset, SeekOrigin.Begin);
                            finalDSSStreamWriter.Write(dictationSize);

                            // Write priority
                            // priority is between Low = 0 -> High = 10. We show only two levels to the user Normal = 5, and High = 9. Write 0 for all values less than 8 and 1 for all else
                            finalDSSStreamWriter.Seek(793, SeekOrigin.Begin);
                            // For example, level 5 is written as 0 and level 9 as 1.
                            finalDSSStreamWriter.Write((originalSpsDPMHeader.Value.bPriorityLevel <= 7) ? (byte)0x00 : (byte)0x01);

                            // Write keyWord 2
                            finalDSSStreamWriter.Seek(692, SeekOrigin.Begin);
                            // Exactly 16 bytes are copied, so the native buffer must hold at least
                            // that many.
                            finalDSSStreamWriter.Write(originalSpsDPMHeader.Value.szKeyword2String, 0, 16);

                            // Write keyWord 5
                            finalDSSStreamWriter.Seek(798, SeekOrigin.Begin);
                            finalDSSStreamWriter.Write(originalSpsDPMHeader.Value.szKeyword5String, 0, NativeMethods.Dpm2HeaderOtherSize);
                        }

                        // Write index info
                        using (BinaryReader finalDSSStreamReader = new BinaryReader(fileStreamDSS))
                        {
                            this.WriteDssMinozaIndexInfo(finalDSSStreamReader, finalDSSStreamWriter);
                        }

                        // Flush and close all streams
                        finalDSSStreamWriter.Flush();
                        finalDSSStreamWriter.Close();
                    }

                    writeStreamDSS.Close();
                    fileStreamDSS.Close();
                }
            }
        }


        /// <summary>
        /// Scans up to 16 eight-byte entries from offset 1024, stopping early at an all-0xFF start
        /// block or at the end of the file. Each entry whose start and end halves are equal becomes
        /// a 10-byte record in the Header 2 index area at 516. Bytes 0 and 1 and byte 4 of each
        /// record come from the 3-byte table entry at 86 + position*3, and bytes 6 to 9 hold the
        /// start block.
        /// </summary>
        private void WriteDssMinozaIndexInfo(BinaryReader binaryReader, BinaryWriter binaryWriter)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "WriteDssMinozaIndexInfo");

            // Index preamble len
            binaryReader.BaseStream.Seek(1024, SeekOrigin.Begin);
            Dictionary<int, byte[]> dictIndices = new Dictionary<int, byte[]>(16);

            int counter = 0;
            // The counter grows for every entry, not only for matches, so each key is the entry's
            // position among the first 16. An empty read at the end of the file counts as all 0xFF
            // and ends the scan.
            for (byte[] startBlock = binaryReader.ReadBytes(4); !this.AllFFBytes(startBlock) && counter < 16; startBlock = binaryReader.ReadBytes(4), counter++)
            {
                byte[] endBlock = binaryReader.ReadBytes(4);
                if (this.IsIndexMarker(startBlock, endBlock))
                {
                    byte[] indexBuffer = Enumerable.Repeat((byte)0x00, 10).ToArray();
                    Buffer.BlockCopy(startBlock, 0, indexBuffer, 6, 4);

                    // For example, entries "marker, other, marker, FFFFFFFF" give keys 0 and 2,
                    // whose table bytes are read at 86 and 92.
                    dictIndices[counter] = indexBuffer;
                }
            }

            // Copy relevant details from previous DSS file (for each previously identified index), 
            foreach (int key in dictIndices.Keys)
            {
                binaryReader.BaseStream.Seek(86 + (key*3), SeekOrigin.Begin);
                byte[] startEndTime = binaryReader.ReadBytes(3);

                Buffer.BlockCopy(startEndTime, 0, dictIndices[key], 0, 2);
                Buffer.BlockCopy(startEndTime, 2, dictIndices[key], 4, 1);
            }

            // Write out indices in index area of DSS
            binaryWriter.Seek(516, SeekOrigin.Begin);

            // Keys are sorted so the records are written in entry order; the dictionary's own
            // order is not relied on.
            foreach (int key in dictIndices.Keys.OrderBy(x => x))
            {
                binaryWriter.Write(dictIndices[key]);
            }

            // Fill up with 0xFF as needed
            if (dictIndices.Count < 16)
            {
                // With two records, writing ends at 536 and 140 bytes of 0xFF fill the rest of the
                // 160-byte area.
                binaryWriter.Seek(516 + (dictIndices.Count*10), SeekOrigin.Begin);
                byte[] ffBuffer = Enumerable.Repeat((byte)0xFF, (10*(16-dictIndices.Count))).ToArray();                
                binaryWriter.Write(ffBuffer);
            }
        }

        /// <summary>
        /// Uses the same two-stream arrangement as WriteDssMinozaHeader. The index step reads
        /// offsets 86 to 325 and from 1280 on before it writes anything, so the buffered Header 2
        /// writes do not affect what it reads.
        /// </summary>
        private void WriteDs2MinozaHeader(string dictationFilePath, NativeMethods.Dpm2Header? originalSpsDPMHeader)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "WriteDs2MinozaHeader", "dictationFilePath = {0}", dictationFilePath);

            using (FileStream fileStreamDS2 = File.Open(dictationFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (FileStream writeStreamDS2 = File.Open(dictationFilePath, FileMode.Open, FileAccess.Write, FileShare.Read))
                {
                    using (BinaryWriter finalDS2StreamWriter = new BinaryWriter(writeStreamDS2))
                    {
                        // Write LicenseeID in first 512 (Minoza DSS Header 1)
                        finalDS2StreamWriter.Seek(DSS_LicenseeID_Offset, SeekOrigin.Begin);
                        finalDS2StreamWriter.Write(Minoza_LicenseeID_Value);

                        // Prepare 512 bytes HEADER2
                        byte[] headerBytes = new byte[DSS_HeaderLength];

                        // Write no of bytes
                        finalDS2StreamWriter.Seek(DSS_Header2Start_Offset, SeekOrigin.Begin);
                        finalDS2StreamWriter.Write(headerBytes);
                        if (originalSpsDPMHeader != null)
                        {
                            byte[] dictationSize = new byte[4];
                            this.ConvertUIntToBytes(originalSpsDPMHeader.Value.dwExactLengthOfDictation, dictationSize);
                            finalDS2StreamWriter.Seek(DSS_Header2Start_Offset, SeekOrigin.Begin);
                            finalDS2StreamWriter.Write(dictationSize);

                            // Write Misc. Flag
                            finalDS2StreamWriter.Seek(520, SeekOrigin.Begin);
                            // Only the low byte of the compression mode fits into the single byte
                            // at offset 520.
                            byte compressionModes = (byte)originalSpsDPMHeader.Value.wCompressionMode;
                            finalDS2StreamWriter.Write(compressionModes);

                            // Write priority
                            // priority is between Low = 0 -> High = 10. We show only two levels to the user Normal = 5, and High = 9. Write 0 for all values less than 8 and 1 for all else
                            finalDS2StreamWriter.Seek(521, SeekOrigin.Begin);
                            finalDS2StreamWriter.Write((originalSpsDPMHeader.Value.bPriorityLevel <= 7) ? (byte)0x00 : (byte)0x01);

                            // Write keyWord 2
                            finalDS2StreamWriter.Seek(522, SeekOrigin.Begin);
                            finalDS2StreamWriter.Write(originalSpsDPMHeader.Value.szKeyword2String, 0, 16);

                            // Write keyWord 5
                            finalDS2StreamWriter.Seek(898, SeekOrigin.Begin);
                            finalDS2StreamWriter.Write(originalSpsDPMHeader.Value.szKeyword5String, 0, NativeMethods.Dpm2HeaderOtherSize);
                        }

                        // Write index info
                        using (BinaryReader finalDS2StreamReader = new BinaryReader(fileStreamDS2))
                        {
                            this.WriteDs2MinozaIndexAndSpokenInstructionInfo(finalDS2StreamReader, finalDS2StreamWriter);
                        }

                        // Flush and close all streams
                        finalDS2StreamWriter.Flush();
                        finalDS2StreamWriter.Close();
                    }

                    writeStreamDS2.Close();
                    fileStreamDS2.Close();
                }
            }
        }

        /// <summary>
        /// Walks the eight-byte entries from 1280. Entries with equal halves are index markers and
        /// are only counted. Every other entry is treated as a spoken instruction and copied into a
        /// 384-byte area, 32 slots of 12 bytes, written at 1024. Its matching slot is removed from
        /// both tables at 86 and 134 by shifting the later slots down and padding the end with
        /// 0xFF.
        /// </summary>
        private void WriteDs2MinozaIndexAndSpokenInstructionInfo(BinaryReader binaryReader, BinaryWriter binaryWriter)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "WriteDs2MinozaIndexAndSpokenInstructionInfo");

            byte[] spiUnmarkedZoneBuffer = Enumerable.Repeat((byte)0xFF, 12).ToArray();

            int totalNoOfValidIndexRefs = 0;
            int validIndexRefsPosition = 0;
            // Never changes in this method, so every padding byte written below is 0.
            byte endTime_MostSignificantByte = 0;

            // Read the existing 16 index entries (3 bytes each)
            binaryReader.BaseStream.Seek(86, SeekOrigin.Begin);
            byte[] existingIndicies = binaryReader.ReadBytes(16 * 3);

            // Read the existing 32 SPI entries (6 bytes each)
            binaryReader.BaseStream.Seek(134, SeekOrigin.Begin);
            byte[] existingSpiIndicies = binaryReader.ReadBytes(32 * 6);

            // SPI "area" of the target, pre-filled with 0xFF
            byte[] spiIndices = Enumerable.Repeat((byte)255, 384).ToArray();
            // The reader is positioned on the entry list, while the table buffers read above are
            // edited only in memory.
            binaryReader.BaseStream.Seek(1280, SeekOrigin.Begin);

            using (MemoryStream spiWriteStreamDss = new MemoryStream(spiIndices, true))
            {
                using (BinaryWriter finalDSS2SpiStreamWriter = new BinaryWriter(spiWriteStreamDss))
                {
                    // for each index marker
                    for (byte[] startBlock = binaryReader.ReadBytes(4); !AllFFBytes(startBlock); startBlock = binaryReader.ReadBytes(4))
                    {
                        byte[] endBlock = binaryReader.ReadBytes(4);
                        if (IsIndexMarker(startBlock, endBlock))
                        {
                            totalNoOfValidIndexRefs++;
                        }
                        else
                        {
                            // Seek to valid SPI ref in the SPI buffer
                            finalDSS2SpiStreamWriter.Seek(validIndexRefsPosition * 6 * 2, SeekOrigin.Begin);

                            // From DS2 (source) start 
                            // - Offset 
                            finalDSS2SpiStreamWriter.Write(startBlock, 0, 3);
                            // - Pad offset
                            finalDSS2SpiStreamWriter.Write(endTime_MostSignificantByte);
                            // - Start Time
                            finalDSS2SpiStreamWriter.Write(startBlock[3]);
                            // - Pad Start Time
                            finalDSS2SpiStreamWriter.Write(endTime_MostSignificantByte);

                            // - End/Stop Time
                            finalDSS2SpiStreamWriter.Write(endBlock, 0, 3);
                            // - Pad End Time
                            finalDSS2SpiStreamWriter.Write(endTime_MostSignificantByte);
                            // - End time
                            finalDSS2SpiStreamWriter.Write(endBlock[3]);
                            // - Pad End time
                            finalDSS2SpiStreamWriter.Write(endTime_MostSignificantByte);

                            // Index position
                            if (totalNoOfValidIndexRefs < 16)
                            {
                                // Remove the index bytes at the current position
                                int indexScratchPadPosition = totalNoOfValidIndexRefs * 3;
                                // Removing slot n shifts the later slots down by one. For example,
                                // with n = 2 the 39 bytes from offset 9 move to offset 6, and
                                // bytes 45 to 47 are refilled with 0xFF.
                                int existingIndiciesPosition = (totalNoOfValidIndexRefs + 1) * 3;
                                Buffer.BlockCopy(existingIndicies, existingIndiciesPosition, existingIndicies, indexScratchPadPosition, 48 - existingIndiciesPosition);

                                // Fill back the 3 index bytes.
                                Buffer.BlockCopy(spiUnmarkedZoneBuffer, 0, existingIndicies, 45, 3);
                            }

                            // Remove the SPI entry at the current position
                            int spiScratchPadPosition = totalNoOfValidIndexRefs * 6;
                            int existingSpiIndiciesPosition = (totalNoOfValidIndexRefs + 1) * 6;

                            // Works the same way for the 6-byte instruction table: the slots after
                            // n move down and the last slot, 186 to 191, is refilled.
                            Buffer.BlockCopy(existingSpiIndicies, existingSpiIndiciesPosition, existingSpiIndicies, spiScratchPadPosition, 192 - existingSpiIndiciesPosition);

                            // Fill back the 6 SPI bytes.
                            Buffer.BlockCopy(spiUnmarkedZoneBuffer, 0, existingSpiIndicies, 186, 6);
                            validIndexRefsPosition++;
                        }

                        // Only consider 32 entries in total for DS2
                        if (totalNoOfValidIndexRefs + validIndexRefsPosition >= 32)
                        {
                            // Markers plus instruction entries are capped at 32. Together with the
                            // marker count staying below 16, this keeps the shift offsets inside
                            // both tables.
                            break;
                        }
                    }
                }
            }

            // Write out indices in index area of DS2
            binaryWriter.Seek(86, SeekOrigin.Begin);
            binaryWriter.Write(existingIndicies);

            // Write out SPI entries in SPI area of DS2
            binaryWriter.Seek(134, SeekOrigin.Begin);
            binaryWriter.Write(existingSpiIndicies);

            binaryWriter.Seek(1024, SeekOrigin.Begin);
            // The 384-byte area ends at 1408, and 12 more 0xFF bytes follow it up to 1420.
            binaryWriter.Write(spiIndices);
            binaryWriter.Write(spiUnmarkedZoneBuffer, 0, 12);
        }

        /// <summary>
        /// An empty buffer returns true, which is what ends both entry scans at the end of the
        /// file.
        /// </summary>
        private bool AllFFBytes(byte[] buffer)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "AllFFBytes");

            for (int counter = 0; counter < buffer.Length; counter++)
            {
                if (buffer[counter] != 0xFF)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares only as many bytes as startBlock holds, so endBlock must be at least that long.
        /// </summary>
        private bool IsIndexMarker(byte[] startBlock, byte[] endBlock)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "IsIndexMarker");

            for (int counter = 0; counter < startBlock.Length; counter++)
            {
                if (startBlock[counter] != endBlock[counter])
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Little-endian: 10000 (0x2710) becomes {0x10, 0x27, 0x00, 0x00}. targetBytes must hold at
        /// least 4 bytes.
        /// </summary>
        public void ConvertUIntToBytes(uint value, byte[] targetBytes)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "ConvertUIntToBytes");

            targetBytes[0] = (byte)(value % 256);
            targetBytes[1] = (byte)(value >> 8);
            targetBytes[2] = (byte)(value >> 16);
            targetBytes[3] = (byte)(value >> 24);
        }

        /// <summary>
        /// Inverse of ConvertUIntToBytes: {0x10, 0x27, 0x00, 0x00} gives 10000.
        /// </summary>
        public uint ConvertBytesToUInt(byte[] bytes)
        {
            Trace.LogEnter("DpmConnectForMinozaHelper", "ConvertBytesToUInt");

           return (uint)((bytes[3]) * 256 * 256 * 256 + (bytes[2]) * 256 * 256 + (bytes[1]) * 256 + (bytes[0]));
        }

        internal virtual void ShowError(string errorMessage)
        {
            // Shows a modal box with only an OK button, titled with the product name from
            // resources, and blocks until it is closed.
            MessageBox.Show(errorMessage, Resources.TextProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal virtual void QueueWorkItemInThreadPool(WaitCallback action, DownloadInfo downloadInfo)
        {
            // downloadInfo is handed to the callback as its state argument on a thread-pool
            // thread.
            ThreadPool.QueueUserWorkItem(action, downloadInfo);
        }

        #endregion
    }
}
