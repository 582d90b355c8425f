using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VelvoMex.Windows;

namespace cmInstaller
{
    internal class CmiCommon
    {
        // WindowsProgramFiles is typically "C:\program files (x86)"
        public string WindowsProgramFiles => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

        // WindowsProgramData is typically "C:\ProgramData"
        public string WindowsProgramData => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        // ApplicationName is typically "Crash Magic Online"
        public string ApplicationName => "Crash Magic Online";

        // URL locations
        // VersionsUrl is typically "https://www.vendor.example/CrashMagicAppResources/versions"
        public string VersionsUrl => Properties.Settings.Default.VersionsUrl;
        // VersionsListUrl is typically "https://www.vendor.example/CrashMagicAppResources/versions/Versions.txt"
        public string VersionsListUrl => VersionsUrl + @"/Versions.txt";

        // Folder type
        // CompanyFolder is typically "VelvoMex"
        public string CompanyFolder => "VelvoMex";

        // ApplicationFolderBaseName is typically "cmo"
        public string ApplicationFolderBaseName => "cmo";

        // Folder names specific for GIS
        // GisServicesFolderBaseName is typically "cmsvc"
        public string GisServicesFolderBaseName => "cmsvc";

        // Derived CM folders

        // Display name of the unnamed instance
        public string DefaultInstanceName => "[Default]";

        // DllFileName is typically "cmo.dll" for Crash Magic
        public string DllFileName => "cmo.dll";

        // FullInstanceName is the name of the Crash Magic Online instance
        public string InstanceName { get; set; }
        /// <summary>
        /// For example, "cmo" for the default instance and "cmoEast" for instance "East".
        /// </summary>
        public string FullInstanceName => FullInstanceNameP(InstanceName);

        // InstallersFolder tracks the current working installers folder
        public string InstallersFolder { get; set; }

        // Typically "C:\Program Files (x86)\VelvoMex\cmo"
        public string ProgramFiles => WindowsProgramFiles + @"\" + CompanyFolder + @"\" + FullInstanceName;

        // Typically "C:\Program Files (x86)\VelvoMex"
        public string VelvoMexFolder => WindowsProgramFiles + @"\" + CompanyFolder;

        // Typically "C:\Program Files (x86)\VelvoMex\cmo\Bin\ISAPI"
        public string IsapiFolder => ProgramFiles + @"\Bin\ISAPI";

        // Typically "C:\ProgramData\VelvoMex\cmo"
        public string ProgramData => WindowsProgramData + @"\" + CompanyFolder + @"\" + FullInstanceName;

        // Typically "C:\ProgramData\VelvoMex\cmo\Pub"
        public string PubFolder => ProgramData + @"\Pub";

        // focus on these folders as the IIS virtual directories
        private readonly List<VirtualFolder> iVirtualFolders = new List<VirtualFolder>();

        public List<VirtualFolder> VirtualFolders => iVirtualFolders;

        // Typically "C:\ProgramData\VelvoMex\cmo\Pub\files"
        public string FilesFolder => PubFolder + @"\files";

        // Typically "C:\ProgramData\VelvoMex\cmo\Pub\Default\Cache\$"
        public string CacheFolder => PubFolder + @"\Default\Cache\$";

        // Typically "C:\ProgramData\VelvoMex\Installers\cmo"
        public string DefaultInstallersFolder => WindowsProgramData + @"\" + CompanyFolder + @"\Installers\" + ApplicationFolderBaseName;

        // FullInstanceNameGis is the name of the gis services instance
        public string FullInstanceNameGis => FullInstanceNameGisP(InstanceName);

        // Typically "C:\Program Files (x86)\VelvoMex\cmsvc"
        public string ProgramFilesGis => WindowsProgramFiles + @"\" + CompanyFolder + @"\" + FullInstanceNameGis;

        // Typically "C:\ProgramData\VelvoMex\cmsvc"
        public string ProgramDataGis => WindowsProgramData + @"\" + CompanyFolder + @"\" + FullInstanceNameGis;

        // Typically "C:\ProgramData\VelvoMex\cmsvc\output\heatmapfiles"
        public string GisHeatmapFilesFolder => ProgramDataGis + @"\output\heatmapfiles";

        // Typically "C:\Program Files (x86)\VelvoMex\cmsvc\pdgisservices"
        public string GisPdGisServicesFolder => ProgramFilesGis + @"\pdgisservices";

        // focus folders as the IIS virtual directories
        private readonly List<VirtualFolder> iGisVirtualFolders = new List<VirtualFolder>();

        public List<VirtualFolder> GisVirtualFolders => iGisVirtualFolders;

        // derived CM accounts, sites/apps, app pools
        public string InstanceUserName => NameWithInstanceP("cmUser", InstanceName);
        public string InstanceUserGroupName => NameWithInstanceP("cmUserGroup", InstanceName);
        public string InstanceSiteName => NameWithInstanceP("CrashMagic", InstanceName);
        public string InstanceAppName => NameWithInstanceP("/cm", InstanceName);
        public string InstanceAppPoolName => NameWithInstanceP("cmISAPI32", InstanceName);
        public string AppNameEndGis => "/services/pdgisservices";
        public string InstanceAppPoolNameGis => NameWithInstanceP("pdGisServices", InstanceName);

        /// <summary>
        /// Extension and MIME type pairs, rebuilt on each RePopulate.
        /// </summary>
        private readonly List<MimeEntry> iMimeEntries = new List<MimeEntry>();

        public List<MimeEntry> MimeEntries => iMimeEntries;

        // log names and sources
        public string VelvoMexLogName => "VelvoMex";
        public string CmLogSource => NameWithInstanceP("cmo", InstanceName);
        public string GisLogSource => NameWithInstanceP("pdGisServices", InstanceName);

        // constructors
        public CmiCommon(string aInstanceName)
        {
            RePopulate(aInstanceName);
        }

        /// <summary>
        /// Sets InstanceName first, because every folder, site and pool name below is derived from
        /// it. The lists are then rebuilt so that no entries stay behind from a previously selected
        /// instance.
        /// </summary>
        public void RePopulate(string aInstanceName)
        {
            InstanceName = aInstanceName;

            // CM Virtual Folders listing

            RePopulateVirtualFolders();

            // GIS Virtual Folders listing

            RePopulateGisVirtualFolders();

            // Mime entries

            RePopulateMimeEntries();

            // Set default installers folder location
            InstallersFolder = DefaultInstallersFolder;
        }

        private void RePopulateVirtualFolders()
        {
            iVirtualFolders.Clear();

            // Setup from scratch
            iVirtualFolders.Add(new VirtualFolder("CMFiles", FilesFolder));
            // The cache path ends in a literal "$" folder.
            iVirtualFolders.Add(new VirtualFolder("CMCache", CacheFolder));
        }

        private void RePopulateGisVirtualFolders()
        {
            iGisVirtualFolders.Clear();

            // Setup from scratch
            iGisVirtualFolders.Add(new VirtualFolder("services", ProgramFilesGis));
            // The heatmap folder is nested under the "services" virtual directory, so "services"
            // has to be added first.
            iGisVirtualFolders.Add(new VirtualFolder("services/heatmapfiles", GisHeatmapFilesFolder));
        }

        private void RePopulateMimeEntries()
        {
            // Setup from scratch
            MimeEntries.Clear();
            MimeEntries.Add(new MimeEntry(".svg", "image/svg+xml"));
            MimeEntries.Add(new MimeEntry(".xap", "application/x-silverlight-app"));
            MimeEntries.Add(new MimeEntry(".xaml", "application/xaml+xml"));
            MimeEntries.Add(new MimeEntry(".pdxml", "application/pdxml+xml"));
        }

        // Instance Name Utilities
        public string NameWithInstanceP(string aName, string aInstanceName)
        {
            // Only the literal "[Default]" maps to the bare name, for example "cmUser". Any other
            // value is appended as is, so "East" gives "cmUserEast", and an empty string also
            // gives the bare name.
            return aInstanceName == DefaultInstanceName ? (aName) : (aName + aInstanceName);
        }
        public string FullInstanceNameP(string aInstanceName)
        {
            return NameWithInstanceP(ApplicationFolderBaseName, aInstanceName);
        }
        public string FullInstanceNameGisP(string aInstanceName)
        {
            return NameWithInstanceP(GisServicesFolderBaseName, aInstanceName);
        }
        public string ProgramFilesP(string aInstanceName)
        {
            return WindowsProgramFiles + @"\" + CompanyFolder + @"\" + FullInstanceNameP(aInstanceName);
        }
        public string IsapiFolderP(string aInstanceName)
        {
            return ProgramFilesP(aInstanceName) + @"\Bin\ISAPI";
        }

        public bool InstanceExistsP(string aInstanceName)
        {
            // The single | evaluates both Directory.Exists calls. The instance counts as existing
            // if either its Program Files folder or its ProgramData folder is present.
            return Directory.Exists(WindowsProgramFiles + @"\" + CompanyFolder + @"\" + FullInstanceNameP(aInstanceName))
                   | Directory.Exists(WindowsProgramData + @"\" + CompanyFolder + @"\" + FullInstanceNameP(aInstanceName));
        }
        /// <summary>
        /// The default instance is checked under its empty suffix, so an existing unnamed instance
        /// rejects "[Default]".
        /// </summary>
        public bool ValidNewInstanceNameP(string aInstanceName)
        {
            // the default instance name stands for the unnamed instance
            if (aInstanceName == DefaultInstanceName)
                aInstanceName = @"";
            if (InstanceExistsP(aInstanceName))
                return false;
            // A new name must be empty or letters and digits only, for example "East2" but not
            // "East-2" or "East 2".
            var m = new Regex("^[a-zA-Z0-9]+$");
            return aInstanceName == string.Empty || m.IsMatch(aInstanceName);
        }

        public static List<string> StringSortByVersion(List<string> aStringVersionList, string aPrefix, string aPostfix, char aSeparator)
        {
            try
            {
                var lVersionsList = new List<Version>();
                foreach (var currStringVersion in aStringVersionList)
                {
                    // Cuts the prefix and postfix off and turns separators into dots, for example
                    // "v4_2_1.zip" with "v", ".zip" and '_' gives "4.2.1". Version.Parse needs two
                    // to four numeric parts, and any entry that fails to parse or is too short for
                    // the prefix and postfix throws into the catch below.
                    var lCurrStrippedString = currStringVersion.Substring(aPrefix.Length, currStringVersion.Length - aPrefix.Length - aPostfix.Length).Replace(aSeparator, '.');
                    var lVersion = Version.Parse(lCurrStrippedString);
                    lVersionsList.Add(lVersion);
                }
                lVersionsList.Sort();
                // Sort is ascending, so the reverse leaves the newest version first.
                lVersionsList.Reverse();
                // Maps each parsed version back to its original string by rebuilding the text from
                // Version.ToString. Text with leading zeros such as "4_02" rebuilds as "4_2",
                // finds no match, throws in First, and ends in the catch.
                var lResultList = lVersionsList.Select(aVersion => aStringVersionList
                    .First(aStringVersion => aStringVersion.Contains(aPrefix + aVersion.ToString().Replace('.',aSeparator) + aPostfix)))
                    .ToList();
                return lResultList;
            }
            catch
            {
                // more graceful exit - return unaltered list if something goes wrong
            }
            // On any failure the caller gets back the same list object in its original order.
            return aStringVersionList;
        }
        public static string GetApplicationVersion()
        {
            Assembly lCurrAssemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();
            // Reports the file version resource, which can differ from the assembly version used
            // by CheckThatInstallerSupportsUpgrade.
            FileVersionInfo lVersion = FileVersionInfo.GetVersionInfo(lCurrAssemblyInfo.Location);
            return lVersion.FileVersion;
        }

        // Instance support
        public List<string> AllocInstanceList()
        {
            var lResultList = new List<string>();

            // only list folders of products that follow the cmoxxxxx convention
            var lListOfDirectories = Directory.GetDirectories(VelvoMexFolder, ApplicationFolderBaseName + "*");
            foreach (var currDirectory in lListOfDirectories)
            {
                var lInstanceName = Path.GetFileName(currDirectory);
                if (lInstanceName == null)
                    continue;
                // Takes what follows "cmo", so a folder named "cmo" yields an empty suffix, which
                // is listed as "[Default]".
                var lInstanceNameOnly = lInstanceName.Substring(ApplicationFolderBaseName.Length, lInstanceName.Length - ApplicationFolderBaseName.Length);
                // Rechecks the derived name, so only folders whose name maps back to an instance
                // are listed.
                if (InstanceExistsP(lInstanceNameOnly))
                    lResultList.Add(lInstanceNameOnly == string.Empty ? DefaultInstanceName : lInstanceNameOnly);
            }

            return lResultList;
        }

        // extract version number from upgrade package
        public string ExtractZipVersion(string aZipFileName, string aVersionFileName)
        {
            // set starting value
            var lResultStr = @"UPGRADE PACKAGE VERSION NOT FOUND";

            // Without a matching entry the "NOT FOUND" text is returned. With several matching
            // entries, the last one read wins.
            try
            {
                // open the zip file
                using (var lZipFile = ZipFile.OpenRead(aZipFileName))
                {
                    // find the specific entry
                    var lVersionEntries = lZipFile.Entries.Where(lCurrEntry => Path.GetDirectoryName(lCurrEntry.FullName) == "ProgramData")
                        .Where(lCurrEntry => lCurrEntry.Name == aVersionFileName);

                    // only one, but extract it to a temp file if found and return contents
                    foreach (var currVersionEntry in lVersionEntries)
                    {
                        // extract to temp file
                        var lTempFile = Path.GetTempFileName();
                        // Overwrite must be true because Path.GetTempFileName has already created
                        // the empty file.
                        currVersionEntry.ExtractToFile(lTempFile, true);

                        // get contents and return
                        lResultStr = File.ReadAllText(lTempFile);

                        // remove temp file
                        File.Delete(lTempFile);
                    }
                }
            }
            catch (Exception e)
            {
                // The error text is returned in place of a version, so callers must parse the
                // result rather than test it for emptiness.
                lResultStr = @"ERROR READING UPGRADE PACKAGE: " + e.Message;
            }

            return lResultStr;
        }

        // check to see if the current installer's code supports this upgrade process
        public string CheckThatInstallerSupportsUpgrade(string aInstallerFolder, string aInstallerList)
        {
            // get requirements from the upgrade package
            var lCurrInstallerVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // The package is looked for at the installer folder joined with the list entry's name.
            var lResultVersionStr = ExtractZipVersion(aInstallerFolder + @"\" + aInstallerList, @"RequiredInstallerVersionNumber.txt");
            // Both "NOT FOUND" and "ERROR READING" texts fail to parse, so they fall through to
            // the missing requirements message.
            if (Version.TryParse(lResultVersionStr, out var lResultVersion))
            {
                // An empty string means the running assembly version is at least the required one
                // and the upgrade may go ahead. Any other string is a message meant for the user.
                return lCurrInstallerVersion >= lResultVersion
                    ? @""
                    : String.Format(@"Selected upgrade package requires a newer installer version: v{0}", lResultVersion);
            }

            return @"Selected upgrade package does not contain installer requirements";
        }

        // message box utility functions
        public string DialogTitle => ApplicationName + @" Install and Configuration Tool v" + GetApplicationVersion();

        // show a message box based on the input
        public void ShowMessageBox(string aDialogTitle, string aMessage, Exception aException = null)
        {
            // With an exception the caller's message is followed by a colon and the cleaned
            // exception text. Without one, a null message shows as an empty box.
            var lMessage = (aException != null) ? aMessage + ":\n" + PdActiveDirectory.CleanedException(aException) : (aMessage ?? @"");
            MessageBox.Show(lMessage, aDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // show a message box based on the input
        public void ShowMessageBox(string aMessage, Exception aException = null)
        {
            var lMessage = (aException != null) ? aMessage + ":\n" + PdActiveDirectory.CleanedException(aException) : (aMessage ?? @"");
            MessageBox.Show(lMessage, DialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public string IniFileName(string aInstanceName)
        {
            // An empty instance name gets no ini path. "[Default]" maps to the "cmo" folder under
            // VelvoMex in ProgramData.
            return aInstanceName == string.Empty
                ? @""
                : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VelvoMex\" + FullInstanceNameP(aInstanceName) + @"\cmVirtualRegistry.ini";
        }
    }
}
