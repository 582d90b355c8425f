/*
 * Drives the installer window. It lists install packages (zip files) from a chosen folder and lets
 * the user name a new instance or pick existing ones to upgrade. It then unpacks each package
 * entry into Program Files, ProgramData or System folders for every chosen instance. The shared
 * CmiCommon object supplies folder names, instance lists and name checks to the handlers, and it
 * is created when the form is first shown. Selection changes flow into UpdateCopyFilesDescription,
 * which reads version files out of the package and colours the summary label. ValidControlValues
 * later reads that colour back before uxExtractFiles_Click extracts files, unpacks nested .zipdir
 * archives and runs the instance's PostInstall.txt commands.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Principal;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;



namespace cmInstaller
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Shared helper for folders, instance names and messages. It stays null until Form1_Shown,
        /// and uxExtractFiles_Click and uxConfigureSystem_Click change its state (RePopulate,
        /// InstanceName, InstallersFolder) as they run.
        /// </summary>
        CmiCommon mCommon;

        public MainForm()
        {
            // InitializeComponent wires every control event but leaves mCommon null, so nothing in
            // the constructor may touch mCommon.
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the window first appears. It creates mCommon first, then fills the controls in
        /// an order where each assignment can fire a handler that already needs mCommon.
        /// </summary>
        private void Form1_Shown(object aSender, EventArgs aE)
        {
            mCommon = new CmiCommon("");
            // Makes sure the base folder exists before any folder under it is listed or written.
            Directory.CreateDirectory(mCommon.VelvoMexFolder);

            RePopulateInstanceList(uxUpgradeInstanceList);
            RePopulateInstallers(mCommon.InstallersFolder);
            // Setting the label text fires uxInstallerFolder_TextChanged, which stores the folder
            // and lists the packages again. The text differs from the designer's placeholder, so
            // the event does fire.
            uxInstallerFolder.Text = mCommon.InstallersFolder;
            // Fires uxNewInstance_TextChanged, which colours the name box and refreshes the
            // summary.
            uxNewInstance.Text = mCommon.DefaultInstanceName;

            // With no existing instances the form starts in new-instance mode, otherwise in
            // upgrade mode. A change of radio state fires InstallUpgradeChanged, which swaps the
            // visible panels.
            if (mCommon.AllocInstanceList().Count == 0)
            {
                uxSelectNewInstance.Checked = true;
                uxSelectUpgradeInstance.Checked = false;
            }
            else
            {
                uxSelectNewInstance.Checked = false;
                uxSelectUpgradeInstance.Checked = true;
            }

            // When no instances exist, New instance is already checked by the designer and no
            // CheckedChanged fires, so the summary is refreshed here in either case.
            UpdateCopyFilesDescription();
        }

        private void RePopulateInstanceList(ListBox aListBox)
        {
            // Binds a fresh instance list each time, so instances created by an extraction appear
            // after uxExtractFiles_Click calls this again.
            aListBox.DataSource = mCommon.AllocInstanceList();
        }

        private void RePopulateInstallers(string aFolder)
        {
            // Rebuilds the package combo from the cmoInstall*.zip files in aFolder, creating the
            // folder if needed. Only file names are stored, and callers rebuild full paths from
            // uxInstallerFolder.Text.
            uxInstallerList.Items.Clear();
            Directory.CreateDirectory(aFolder);
            var lFiles = Directory.EnumerateFiles(aFolder, "cmoInstall*.zip").Select(Path.GetFileName).ToList();
            // Ordering is left to CmiCommon.StringSortByVersion, given the file-name prefix,
            // extension and separator character. The first item of its result becomes the default
            // selection.
            var lSorted = CmiCommon.StringSortByVersion(lFiles, "cmoInstall_", ".zip", '-');
            foreach (string lCurFile in lSorted)
            {
                uxInstallerList.Items.Add(lCurFile);
            }

            if (uxInstallerList.Items.Count > 0)
            {
                // Selecting index 0 fires SelectedValueChanged, so the summary label follows the
                // new default package.
                uxInstallerList.SelectedIndex = 0;
            }
            else
            {
                // An empty folder leaves the combo empty and points the user to the versions link
                // instead of failing.
                mCommon.ShowMessageBox("No upgrade packages found in (" + aFolder + "). Use the versions link to download one.", null);
            }
        }

        private bool RunningAsAdmin()
        {
            try
            {
                WindowsIdentity lIdentity = WindowsIdentity.GetCurrent();
                WindowsPrincipal lPrincipal = new WindowsPrincipal(lIdentity);
                return lPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        private void uxInstallerFolder_Click(object aSender, EventArgs aE)
        {

            // The picker starts at the default installers folder rather than the current one. On
            // OK, the label text change triggers uxInstallerFolder_TextChanged, which relists the
            // packages. Cancel leaves everything as it was.
            uxSelectInstallerFolder.RootFolder = Environment.SpecialFolder.CommonApplicationData;
            uxSelectInstallerFolder.SelectedPath = mCommon.DefaultInstallersFolder;

            if (uxSelectInstallerFolder.ShowDialog() == DialogResult.OK)
            {
                mCommon.InstallersFolder = uxSelectInstallerFolder.SelectedPath;
                uxInstallerFolder.Text = mCommon.InstallersFolder;
            }
        }

        private void uxInstallerFolder_TextChanged(object aSender, EventArgs aE)
        {
            // The label text is what decides the package folder: any change is copied into mCommon
            // and the combo is rebuilt from it.
            mCommon.InstallersFolder = uxInstallerFolder.Text;
            RePopulateInstallers(mCommon.InstallersFolder);
            if (uxInstallerList.Items.Count > 0)
            {
                uxInstallerList.SelectedIndex = 0;
            }
        }

        private void InstallUpgradeChanged(object aSender, EventArgs aE)
        {
            // Both radio buttons share this handler, so one switch can run it twice. It reads only
            // uxSelectNewInstance, so the last run leaves the panels matching the final state.
            if (uxSelectNewInstance.Checked)
            {
                uxNewInstanceNameControls.Show();
                uxUpgradeInstanceNameControls.Hide();
            }
            else
            {
                uxNewInstanceNameControls.Hide();
                uxUpgradeInstanceNameControls.Show();
            }

            UpdateCopyFilesDescription();
        }

        private void uxUseDefaultInstance_CheckedChanged(object aSender, EventArgs aE)
        {
            // Checked means the default name from mCommon is used and the box is hidden. Unchecked
            // clears the box for typing. Either assignment fires uxNewInstance_TextChanged, which
            // recolours the box.
            if (uxUseDefaultInstance.Checked)
            {
                uxNewInstance.Text = mCommon.DefaultInstanceName;
                uxNewInstance.Visible = false;
            }
            else
            {
                uxNewInstance.Text = string.Empty;
                uxNewInstance.Visible = true;
            }
            UpdateCopyFilesDescription();
        }

        private void uxNewInstance_TextChanged(object aSender, EventArgs aE)
        {
            // Gives live feedback only. The box turns pink when an instance with that name exists
            // or mCommon rejects the name, and green otherwise. ValidControlValues repeats both
            // checks with messages, so the colour alone blocks nothing.
            if (mCommon.InstanceExistsP(uxNewInstance.Text))
            {
                uxNewInstance.BackColor = Color.LightPink;
            }
            else if (!mCommon.ValidNewInstanceNameP(uxNewInstance.Text))
            {
                uxNewInstance.BackColor = Color.LightPink;
            }
            else
            {
                uxNewInstance.BackColor = Color.LightGreen;
            }

            UpdateCopyFilesDescription();
        }

        private string CheckThatInstallerSupportsUpgrade()
        {
            Version lThisVersion = Assembly.GetExecutingAssembly().GetName().Version;
            string lRequiredInstallerVersionNumber = ExtractZipVersion(uxInstallerFolder.Text + "\\" + uxInstallerList.Text, "RequiredInstallerVersionNumber.txt");
            Version lRequiredVersion;
            // A missing or unreadable file, or an empty package selection (the path then ends in a
            // bare backslash), gives placeholder or error text from ExtractZipVersion. That text
            // does not parse, so the missing-requirements message is returned.
            if (Version.TryParse(lRequiredInstallerVersionNumber, out lRequiredVersion))
            {
                if (lThisVersion >= lRequiredVersion)
                {
                    return "";
                }
                else
                {
                    return string.Format("Selected upgrade package requires a newer installer version: v{0}", lRequiredVersion);
                }
            }
            else
            {
                return "Selected upgrade package does not contain installer requirements";
            }

        }

        private void UpdateCopyFilesDescription()
        {
            // Rebuilds the summary label's text and colour from the current package, mode and
            // instance name. Red means the package cannot be used, or its version is not newer
            // than the installed one.
            string lCheckVersion = CheckThatInstallerSupportsUpgrade();
            if (lCheckVersion != string.Empty)
            {
                uxCopyFilesDescription.Text = "Cannot install from this upgrade package. " + lCheckVersion;
                uxCopyFilesDescription.ForeColor = Color.Red;
            }
            else
            {
                uxCopyFilesDescription.ForeColor = Color.Black;
                string lVersionNotFound = "Existing program version not available";
                string lInstanceName;

                // ListBox.Text is a single string, so in upgrade mode the description names one
                // instance even when several are selected.
                if (uxSelectNewInstance.Checked)
                    lInstanceName = uxNewInstance.Text;
                else
                    lInstanceName = uxUpgradeInstanceList.Text;


                // Reads the file version of the installed product DLL in the instance's ISAPI
                // folder. When the file is absent, the fallback text is used, which does not parse
                // and so skips the comparison below.
                string lExistingProductVersionFilename = mCommon.IsapiFolderP(lInstanceName) + "\\" + mCommon.DllFileName;
                string lExistingVersion;
                if (File.Exists(lExistingProductVersionFilename))
                {
                    System.Diagnostics.FileVersionInfo lExistingFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(lExistingProductVersionFilename);

                    lExistingVersion = lExistingFileVersionInfo.FileVersion;
                }
                else
                {
                    lExistingVersion = lVersionNotFound;
                }

                // Check Version Number
                string lInstallerVersion = "";
                if (uxInstallerList.Text.Length > 0)
                {
                    lInstallerVersion = ExtractZipVersion(uxInstallerFolder.Text + "\\" + uxInstallerList.Text, "cmVersionNumber.txt");
                    uxCopyFilesDescription.Text = uxSelectNewInstance.Checked ? "Install new instance of Crash Magic (v" + lInstallerVersion + ") named '" + mCommon.FullInstanceNameP(lInstanceName) + "'" : "Upgrade existing (v" + lExistingVersion + ") instance of Crash Magic named '" + mCommon.FullInstanceNameP(lInstanceName) + "' to v" + lInstallerVersion;
                }
                else
                {
                    uxCopyFilesDescription.Text = "Please select an upgrade package";
                }

                // If both versions are known then compare them.
                Version lVer1, lVer2;
                if (Version.TryParse(lInstallerVersion, out lVer1) & Version.TryParse(lExistingVersion, out lVer2))
                {
                    int lResult = lVer1.CompareTo(lVer2);
                    // Red here marks a package not newer than the installed program;
                    // ValidControlValues refuses an unsupported package first, so any red it then
                    // sees is a downgrade warning.
                    if (lResult > 0)
                    {
                        uxCopyFilesDescription.ForeColor = Color.Black;
                    }
                    else
                    {
                        uxCopyFilesDescription.ForeColor = Color.Red;
                    }
                }
            }
        }

        private bool ValidControlValues()
        {
            // Checks run in a fixed order and stop at the first failure: package support, then the
            // downgrade prompt, then an empty selection, then an empty package name, then
            // per-instance checks. Returns true only after every instance is confirmed with Yes.
            List<string> lUpgradeInstances = SelectedInstanceList();

            string lCheckVersion = CheckThatInstallerSupportsUpgrade();
            if (lCheckVersion != string.Empty)
            {
                MessageBox.Show("Cannot install from this upgrade package. " + lCheckVersion, "Crash Magic Online Installation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The colour was set by UpdateCopyFilesDescription, so this relies on that method
            // having run for the current selection.
            if (uxCopyFilesDescription.ForeColor == Color.Red)
            {
                DialogResult lAreYouSure = MessageBox.Show("You have selected an upgrade version that is older than the existing version.  Continue?", "Crash Magic Online Installation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (lAreYouSure == DialogResult.No)
                {
                    return false;
                }
            }

            // In new-instance mode SelectedInstanceList always returns one entry, so this triggers
            // only in upgrade mode with nothing selected.
            if (lUpgradeInstances.Count == 0)
            {
                MessageBox.Show("Please select an instance to upgrade, or choose to Install a New Crash Magic Instance.", "Crash Magic Online Installation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string lInstallerName = uxInstallerList.Text;
            if (lInstallerName == string.Empty)
            {
                MessageBox.Show("Please select an upgrade package and try again.", "Crash Magic Online Installation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Name checks apply only to new instances. Each instance, new or upgraded, gets its
            // own Yes/No prompt, and any answer other than Yes cancels the whole run.
            foreach (string lCurInstanceName in lUpgradeInstances)
            {
                if (uxSelectNewInstance.Checked)
                {
                    if (mCommon.InstanceExistsP(lCurInstanceName))
                    {
                        MessageBox.Show("The specified instance " + lCurInstanceName + " already exists.  Please select a different instance name or upgrade an existing one.", "Crash Magic Online Installation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    if (!mCommon.ValidNewInstanceNameP(lCurInstanceName))
                    {
                        MessageBox.Show("Instance names " + lCurInstanceName + " may only contain letters and numbers, no special characters.", "Crash Magic Online Installation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                if (uxSelectNewInstance.Checked)
                {
                    if (MessageBox.Show("Install " + uxInstallerList.Text + " as a new instance called " + lCurInstanceName + "?", "Crash Magic Online Installation", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        return false;
                    }
                }
                else
                {
                    if (MessageBox.Show("Upgrade existing instance " + lCurInstanceName + " to " + uxInstallerList.Text + "?", "Crash Magic Online Installation", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        private string ExtractZipVersion(string aZipFileName, string aVersionFileName)
        {
            // Returns the text of aVersionFileName found directly under the package's ProgramData
            // folder; if several entries match, the last one wins. Each match is copied to a
            // temporary file, read and deleted.
            string lFoundVersion = "UPGRADE PACKAGE VERSION NOT FOUND";

            // No match gives a fixed not-found text, and any exception becomes an error text, so
            // callers must parse the result rather than test it for null.
            try
            {
                using (ZipArchive lArchive = ZipFile.OpenRead(aZipFileName))
                {
                    var lVersionEntries = lArchive.Entries.Where(lCurrEntry => Path.GetDirectoryName(lCurrEntry.FullName) == "ProgramData").
                        Where(lCurrEntry => lCurrEntry.Name == aVersionFileName);

                    foreach (ZipArchiveEntry lVersionEntry in lVersionEntries)
                    {
                        var lFileName = Path.GetTempFileName();
                        lVersionEntry.ExtractToFile(lFileName, true);
                        lFoundVersion = File.ReadAllText(lFileName);
                        File.Delete(lFileName);
                    }
                }
            }
            catch (Exception lE)
            {
                lFoundVersion = "ERROR READING UPGRADE PACKAGE: " + lE.Message;
            }

            return lFoundVersion;
        }

        private void ExecuteCmSchemaDiff(string aZipFileName)
        {
            try
            {
                // Works in a SchemaDiffTemp folder under the system temp path, with a PdDlls
                // subfolder for the tool's DLLs.
                string lSchemaDiffTempFolder = Path.GetTempPath() + "SchemaDiffTemp";
                Directory.CreateDirectory(lSchemaDiffTempFolder);
                Directory.CreateDirectory(lSchemaDiffTempFolder + "\\PdDlls");

                try
                {
                    using (ZipArchive lArchive = ZipFile.OpenRead(aZipFileName))
                    {
                        // Takes cmSchemaDiff.exe from ProgramFiles\Bin\Util and every
                        // non-directory entry (non-empty Name) from ProgramFiles\Bin\PdDlls.
                        var lCmSchemaDiffItems = lArchive.Entries.
                            Where(lCurrEntry => ((Path.GetDirectoryName(lCurrEntry.FullName) == Path.Combine("ProgramFiles", "Bin", "Util") &&
                            lCurrEntry.Name == "cmSchemaDiff.exe")
                            ||
                            (Path.GetDirectoryName(lCurrEntry.FullName) == Path.Combine("ProgramFiles", "Bin", "PdDlls") && lCurrEntry.Name != string.Empty)));

                        foreach (ZipArchiveEntry lCurrItem in lCmSchemaDiffItems)
                        {
                            string lFileName = Path.GetFileName(lCurrItem.FullName);
                            // Only the file name is kept, so the executable lands in the temp
                            // folder root and every DLL in PdDlls.
                            lCurrItem.ExtractToFile(lFileName == "cmSchemaDiff.exe"
                                ? lSchemaDiffTempFolder + "\\" + lFileName
                                : lSchemaDiffTempFolder + "\\PdDlls\\" + lFileName
                                , true);
                        }
                    }

                    var lProcess = Process.Start(lSchemaDiffTempFolder + "\\cmSchemaDiff.exe");
                    if (lProcess == null)
                    {
                        throw new Exception("Failed to launch cmSchemaDiff");
                    }
                    // WaitForExit blocks the UI thread until cmSchemaDiff closes, and it keeps the
                    // extracted files in place while the tool runs.
                    lProcess.WaitForExit();
                }
                finally
                {
                    // The temporary folder is removed whether or not the launch worked. Any
                    // failure, this deletion included, is reported by the outer catch.
                    Directory.Delete(lSchemaDiffTempFolder, true);
                }
            }
            catch (Exception lE)
            {
                mCommon.ShowMessageBox("Failed to extract and launch cmSchemaDiff " + lE.Message, null);
            }
        }


        private List<string> SelectedInstanceList()
        {
            // New-instance mode returns the single typed or default name, which may be empty.
            // Upgrade mode walks every index because the list allows several selections.
            var lToReturn = new List<string>();

            if (uxSelectNewInstance.Checked)
                lToReturn.Add(uxNewInstance.Text);
            else
            {
                // Gather any multi-selections
                for (int lCounter = 0; lCounter < uxUpgradeInstanceList.Items.Count; lCounter++)
                {
                    if (uxUpgradeInstanceList.GetSelected(lCounter))
                    {
                        lToReturn.Add(uxUpgradeInstanceList.Items[lCounter].ToString());
                    }
                }
            }

            return lToReturn;
        }

        private bool ZipFileLocationInfo(string aInstanceName, string aEntryFullName, out string aAreaDescription, out string aDestinationBasePath, out string aCleanedFullName, out bool aDontOverwrite)
        {
            // Maps a package entry to a target base folder by its leading area prefix and returns
            // the remainder as a relative path with backslashes. The +1 in each Substring drops
            // the separator that follows the prefix.
            aAreaDescription = "root";
            aCleanedFullName = aEntryFullName.Replace("/", "\\");
            aDontOverwrite = false;

            // Order matters: the pdGISServices and VelvoMex forms must be tested before plain
            // ProgramData and ProgramFiles, which would also match them. Any other prefix returns
            // false with an empty base.
            if (aEntryFullName.StartsWith("Common"))
            {
                aAreaDescription = "ProgramFiles common";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\VelvoMex\\Common";
                aCleanedFullName = aCleanedFullName.Substring("Common".Length + 1);
            }
            else if (aEntryFullName.StartsWith("ProgramDatapdGISServices"))
            {
                aAreaDescription = "ProgramData GIS";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VelvoMex\\" + mCommon.ApplicationFolderBaseName + aInstanceName + "\\pdGISServices";
                aCleanedFullName = aCleanedFullName.Substring("ProgramDatapdGISServices".Length + 1);
            }
            else if (aEntryFullName.StartsWith("ProgramDataVelvoMex"))
            {
                aAreaDescription = "ProgramData root";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VelvoMex";
                aCleanedFullName = aCleanedFullName.Substring("ProgramDataVelvoMex".Length + 1);
            }
            else if (aEntryFullName.StartsWith("ProgramData"))
            {
                // Example: "ProgramData/Reports/a.xml" for instance X gives base
                // CommonApplicationData\VelvoMex\ + ApplicationFolderBaseName + X and relative
                // path "Reports\a.xml".
                aAreaDescription = "ProgramData cmo";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VelvoMex\\" + mCommon.ApplicationFolderBaseName + aInstanceName;
                aCleanedFullName = aCleanedFullName.Substring("ProgramData".Length + 1);
            }
            else if (aEntryFullName.StartsWith("ProgramFilesVelvoMex"))
            {
                aAreaDescription = "ProgramFiles root";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\VelvoMex";
                aCleanedFullName = aCleanedFullName.Substring("ProgramFilesVelvoMex".Length + 1);
            }
            else if (aEntryFullName.StartsWith("ProgramFilespdGISServices"))
            {
                aAreaDescription = "ProgramFiles GIS";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\VelvoMex\\" + mCommon.GisServicesFolderBaseName + aInstanceName + "\\pdGISServices";
                aCleanedFullName = aCleanedFullName.Substring("ProgramFilespdGISServices".Length + 1);
            }
            else if (aEntryFullName.StartsWith("ProgramFiles"))
            {
                aAreaDescription = "ProgramFiles cmo";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\VelvoMex\\" + mCommon.ApplicationFolderBaseName + aInstanceName;
                aCleanedFullName = aCleanedFullName.Substring("ProgramFiles".Length + 1);
            }
            else if (aEntryFullName.StartsWith("System32"))
            {
                // Entries under System32 go to the folder reported for SystemX86.
                aAreaDescription = "System";
                aDestinationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) ?? "";
                aCleanedFullName = aCleanedFullName.Substring("System32".Length + 1);
            }
            else
            {
                aDestinationBasePath = "";
                return false;

            }


            // The marker follows the area prefix. For example,
            // "ProgramFiles/$DONTOVERWRITE$web.config" becomes "web.config" with aDontOverwrite
            // set, so an existing file is kept.
            if (aCleanedFullName.StartsWith("$DONTOVERWRITE$"))
            {
                aCleanedFullName = aCleanedFullName.Substring("$DONTOVERWRITE$".Length);
                aDontOverwrite = true;
            }

            return true;
        }

        private string ReplaceParams(string aCommandLine, string aInstanceName)
        {
            // Expands placeholders such as {ProgramData} or {Common} in a post-install command by
            // asking ZipFileLocationInfo for each area's base folder. Each probe is the prefix
            // plus a space, so the Substring has a character to drop; only the base path is used.
            string lResult = aCommandLine;
            string lAreaDesciption, lDestinationBasePath, lCleanedFullName;
            bool lDontOverwrite;
            if (ZipFileLocationInfo(aInstanceName, "Common ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                lResult = lResult.Replace("{Common}", lDestinationBasePath);
            }
            if (ZipFileLocationInfo(aInstanceName, "ProgramDatapdGISServices ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                lResult = lResult.Replace("{ProgramDatapdGISServices}", lDestinationBasePath);
            }
            if (ZipFileLocationInfo(aInstanceName, "ProgramDataVelvoMex ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                lResult = lResult.Replace("{ProgramDataVelvoMex}", lDestinationBasePath);
            }
            if (ZipFileLocationInfo(aInstanceName, "ProgramData ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                lResult = lResult.Replace("{ProgramData}", lDestinationBasePath);
            }
            if (ZipFileLocationInfo(aInstanceName, "ProgramFilesVelvoMex ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                lResult = lResult.Replace("{ProgramFilesVelvoMex}", lDestinationBasePath);
            }
            if (ZipFileLocationInfo(aInstanceName, "ProgramFilespdGISServices ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                lResult = lResult.Replace("{ProgramFilespdGISServices}", lDestinationBasePath);
            }
            if (ZipFileLocationInfo(aInstanceName, "ProgramFiles ", out lAreaDesciption, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite))
            {
                // Example: "{ProgramFiles}\Bin\tool.exe" for instance X becomes
                // ProgramFilesX86\VelvoMex\ + ApplicationFolderBaseName + X + "\Bin\tool.exe".
                lResult = lResult.Replace("{ProgramFiles}", lDestinationBasePath);
            }
            return lResult;
        }

        private static bool PathInsideFolder(string aBasePath, string aFullFileName)
        {
            // Both paths are made absolute and compared case-insensitively; an empty base means
            // the current directory. The trailing separator stops a sibling with a longer name
            // from passing: base C:\A\B accepts C:\A\B\x.dll but not C:\A\BC\x.dll.
            string lBase = Path.GetFullPath(string.IsNullOrEmpty(aBasePath) ? "." : aBasePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string lFull = Path.GetFullPath(aFullFileName);
            return lFull.StartsWith(lBase, StringComparison.OrdinalIgnoreCase);
        }

        private void UpdateStatus(string aStatus)
        {
            uxStatus.Text = aStatus;
            // Refresh repaints the label at once, so the text shows even while the UI thread is
            // busy between awaits.
            uxStatus.Refresh();
        }

        private async void uxExtractFiles_Click(object aSender, EventArgs aE)
        {
            // For each selected instance, in order: reload mCommon, extract every package entry,
            // unpack any extracted .zipdir archives, then run the instance's PostInstall.txt.
            // Messages collect in lStatus and are shown once at the end.
            if (!ValidControlValues())
                return;
            // A second click would run another extraction loop beside this one.
            uxExtractFiles.Enabled = false;

            var lOldStatus = uxStatus.Text;

            List<string> lStatus = new List<string>();
            List<string> lZipsToExtract = new List<string>();
            List<string> lInstancesToInstall = SelectedInstanceList();

            foreach (string lCurInstance in lInstancesToInstall)
            {
                mCommon.RePopulate(lCurInstance);
                // Folder paths below use this derived name, while status messages use the name as
                // selected.
                string lInstanceName = mCommon.NameWithInstanceP("", lCurInstance);

                // Built from the label text, not from mCommon, because RePopulate changes
                // mCommon's installers folder.
                string lZipFileName = uxInstallerFolder.Text + "\\" + uxInstallerList.Text;
                
                try
                {
                    using (ZipArchive lArchive = ZipFile.OpenRead(lZipFileName))
                    {
                        uxProgress.Value = 0;
                        uxProgress.Minimum = 0;
                        // The bar counts every entry, directories included, and steps once per
                        // entry.
                        uxProgress.Maximum = lArchive.Entries.Count;
                        uxProgress.Step = 1;

                        foreach (ZipArchiveEntry lEntry in lArchive.Entries)
                        {
                            uxProgress.PerformStep();

                            // An empty Name marks a directory entry. Directories are instead
                            // created on demand from file paths.
                            if (lEntry.Name != string.Empty)
                            {
                                string lAreaDescription, lDestinationBasePath, lCleanedFullName;
                                bool lDontOverwrite;

                                bool lInfoFound = ZipFileLocationInfo(lInstanceName, lEntry.FullName, out lAreaDescription, out lDestinationBasePath, out lCleanedFullName, out lDontOverwrite);
                                if (lInfoFound)
                                {
                                    string lFullFileName = Path.Combine(lDestinationBasePath, lCleanedFullName);
                                    if (!PathInsideFolder(lDestinationBasePath, lFullFileName))
                                    {
                                        lStatus.Add("Error: Skipped entry outside its destination folder (" + lEntry.FullName + ")");
                                        continue;
                                    }
                                    string lJustPath = Path.GetDirectoryName(lFullFileName);
                                    if (lJustPath != null && lJustPath != string.Empty)
                                    {
                                        Directory.CreateDirectory(lJustPath);
                                    }

                                    bool lDoWrite = true;
                                    // With the marker, an existing file is left untouched and a
                                    // missing one is still written.
                                    if (lDontOverwrite)
                                    {
                                        lDoWrite = !File.Exists(lFullFileName);
                                    }

                                    if (lDoWrite)
                                    {
                                        UpdateStatus(lCurInstance + " Extracting: [" + lAreaDescription + "] " + lEntry.Name);
                                        // Extraction runs on a pool thread so the window keeps
                                        // painting. Each file is awaited before the next starts,
                                        // so entries are written one at a time.
                                        await Task.Run(() => lEntry.ExtractToFile(lFullFileName, true));
                                    }

                                    // A .zipdir file is queued even when it was not rewritten, so
                                    // an archive already on disk is still unpacked if its target
                                    // folder is missing.
                                    if (lFullFileName.EndsWith(".zipdir"))
                                    {
                                        lZipsToExtract.Add(lFullFileName);
                                    }
                                }
                                else
                                {
                                    UpdateStatus(lCurInstance + " Location info not found");
                                }
                            }
                            else
                            {
                                UpdateStatus(lCurInstance + " Blank entry");
                            }
                        }
                    }
                    lStatus.Add("Copied files to '" + lCurInstance + "'.");
                }
                catch (Exception lEZip)
                {
                    // A failure stops the remaining entries for this instance only. The zipdir and
                    // post-install steps below still run, and later instances are still processed.
                    lStatus.Add("Error: Failed to copy files to '" + lCurInstance + "'. " + lEZip.Message);
                }
                uxProgress.Value = 0;

                if (lZipsToExtract.Count > 0)
                {
                    UpdateStatus(string.Format("Preparing to unpack {0} zipdir files...", lZipsToExtract.Count));
                }

                try
                {
                    foreach (string lZipDirFileName in lZipsToExtract)
                    {
                        // The target folder is the archive path without its extension:
                        // ...\Maps.zipdir unpacks into ...\Maps. An existing folder counts as
                        // already unpacked and is left alone.
                        string lDestinationBasePath = lZipDirFileName.Substring(0, lZipDirFileName.Length - ".zipdir".Length);
                        string lZipDirName = Path.GetFileNameWithoutExtension(lZipDirFileName);
                        if (Directory.Exists(lDestinationBasePath))
                        {
                            lStatus.Add("Skipped ZipDir [" + lZipDirName + "].");
                            UpdateStatus("ZipDir exists, skipping [" + lZipDirName + "]");
                        }
                        else
                        {
                            UpdateStatus("ZipDir [" + lZipDirName + "]");

                            using (ZipArchive lArchive = ZipFile.OpenRead(lZipDirFileName))
                            {
                                uxProgress.Value = 0;
                                uxProgress.Minimum = 0;
                                uxProgress.Maximum = lArchive.Entries.Count;
                                uxProgress.Step = 1;

                                foreach (ZipArchiveEntry lEntry in lArchive.Entries)
                                {
                                    UpdateStatus(lCurInstance + " ZipDir: [" + lZipDirName + "] " + lEntry.Name);

                                    uxProgress.PerformStep();

                                    if (lEntry.Name != string.Empty)
                                    {
                                        // Entries are placed relative to the zipdir's target
                                        // folder, with the same escape check as the main package.
                                        string lCleanedFullName = lEntry.FullName.Replace("/", "\\");
                                        string lFullFileName = Path.Combine(lDestinationBasePath, lCleanedFullName);
                                        if (!PathInsideFolder(lDestinationBasePath, lFullFileName))
                                        {
                                            lStatus.Add("Error: Skipped ZipDir entry outside its destination folder (" + lEntry.FullName + ")");
                                            continue;
                                        }
                                        string lJustPath = Path.GetDirectoryName(lFullFileName);
                                        if (lJustPath != null && lJustPath != string.Empty)
                                        {
                                            Directory.CreateDirectory(lJustPath);
                                        }

                                        await Task.Run(() => lEntry.ExtractToFile(lFullFileName, true));
                                    }
                                }
                            }
                            lStatus.Add("Unpacked ZipDir [" + lZipDirName + "].");
                        }
                    }
                }
                catch (Exception lzipdirs)
                {
                    // One failing archive ends the zipdir step for this instance, and archives
                    // queued after it are not unpacked.
                    lStatus.Add("Error: Failed to extract zipdir files. " + lzipdirs.Message);
                }
                // Cleared so the next instance starts with an empty queue.
                lZipsToExtract.Clear();

                // Check for post install script now.
                string lPostInstallScript = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VelvoMex\\" + mCommon.ApplicationFolderBaseName + lInstanceName + "\\PostInstall.txt";
                // The script is read from the instance's ProgramData folder, where the package
                // extraction above may just have written it.
                if (File.Exists(lPostInstallScript))
                {
                    UpdateStatus("Preparing to execute post install script...");
                    // Each line is "exe|params". Text from "REM " onward is dropped, blank lines
                    // are skipped, and only the first two parts are used. Example:
                    // "{ProgramFiles}\Bin\setup.exe|/q {ProgramData} REM note" gives exe
                    // "{ProgramFiles}\Bin\setup.exe" and params "/q {ProgramData}".
                    string[] lBatLines = File.ReadAllLines(lPostInstallScript);
                    foreach (string lBatLine in lBatLines)
                    {
                        string lLocalBatLine = lBatLine;
                        int lCommentStart = lLocalBatLine.IndexOf("REM ");
                        if (lCommentStart >= 0)
                            lLocalBatLine = lLocalBatLine.Substring(0, lCommentStart);

                        lLocalBatLine = lLocalBatLine.Trim();

                        if (lLocalBatLine == string.Empty)
                        {
                            continue;
                        }

                        var lBatLineParts = lLocalBatLine.Split('|');
                        string lExe = lBatLineParts[0];
                        UpdateStatus("Preparing to execute " + lExe + "...");
                        string lParams = lBatLineParts.Length > 1 ? lBatLineParts[1] : string.Empty;

                        string lExeP = ReplaceParams(lExe, lInstanceName);
                        string lParamsP = ReplaceParams(lParams, lInstanceName);

                        // Only an exe that ReplaceParams changed, meaning it held a known
                        // placeholder, is started; others are reported as errors.
                        if (lExeP != lExe)
                        {
                            try
                            {
                                // The started process is not waited on, so commands may still be
                                // running when the summary appears.
                                if (lParamsP == string.Empty)
                                    Process.Start(lExeP);
                                else
                                    Process.Start(lExeP, lParamsP);
                            }
                            catch (Exception lStart)
                            {
                                lStatus.Add("Error: PostInstall script (" + lExeP + "): " + lStart.Message);
                            }

                        }
                        else
                        {
                            lStatus.Add("Error: Post install script attempts exe without replacements (" + lExeP + ")");
                        }
                    }
                }
            }
            // RePopulate reset the installers folder to the default; keep the one the label shows.
            mCommon.InstallersFolder = uxInstallerFolder.Text;

            // Restores the status text that was showing before extraction began.
            uxStatus.Text = lOldStatus;

            if (lStatus.Count > 0)
            {
                // The separator-free join only serves the search for "Error:". Any error entry
                // switches the summary to the error icon.
                string lToReport = string.Join("", lStatus.ToArray());
                if (lToReport.Contains("Error:"))
                {
                    MessageBox.Show(string.Join(Environment.NewLine, lStatus.ToArray()), "Crash Magic Installer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(string.Join(Environment.NewLine, lStatus.ToArray()), "Crash Magic Installer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("Nothing to do");
            }

            // Relists instances so new ones show, then re-enables the button disabled at the
            // start.
            RePopulateInstanceList(uxUpgradeInstanceList);
            uxExtractFiles.Enabled = true;
        }

        private void uxVersions_Click(object aSender, EventArgs aE)
        {
            // Opens the download dialog modally with the shared mCommon. It then relists packages,
            // since a download may have added one, and tries to select the version the dialog
            // reports.
            NewVersionDownloads lNvd = new NewVersionDownloads();
            lNvd.Initialize(mCommon);
            lNvd.ShowDialog();

            RePopulateInstallers(mCommon.InstallersFolder);
            string lDownloadedVersion = lNvd.SelectedVersion();
            uxInstallerList.SelectedItem = lDownloadedVersion;
        }

        private void uxInstallerList_SelectedValueChanged(object aSender, EventArgs aE)
        {
            // Also wired to the upgrade instance list's SelectedValueChanged, so the summary
            // follows both the package and the instance selection.
            UpdateCopyFilesDescription();
        }

        private void uxInstallerList_DropDown(object aSender, EventArgs aE)
        {
            // Relisting on every drop-down picks up zip files added while the form is open, and it
            // also resets the selection to the first item.
            RePopulateInstallers(mCommon.InstallersFolder);
        }

        protected override void WndProc(ref Message m)
        {
            // The NativeMethods.WM_SHOWME message restores and raises the window; every message,
            // this one included, still reaches the base handler.
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                ShowMe();
            }
            base.WndProc(ref m);
        }

        private void ShowMe()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            // get our current "TopMost" value
            bool top = TopMost;
            // make our form jump to the top of everything
            TopMost = true;
            // set it back to whatever it was
            TopMost = top;
        }

        private void label10_Click(object sender, EventArgs e)
        {

        }

        private void uxSchemaDiff_Click(object sender, EventArgs e)
        {
            // With no package selected, the path ends in a bare backslash, the open fails and
            // ExecuteCmSchemaDiff reports it.
            ExecuteCmSchemaDiff(uxInstallerFolder.Text + "\\" + uxInstallerList.Text);
        }

        private void uxCopyFilesDescription_Click(object sender, EventArgs e)
        {

        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {

        }

        private void uxConfigureSystem_Click(object sender, EventArgs e)
        {
            var lInstances = SelectedInstanceList();
            // Configuration needs exactly one instance. Its name is stored on the shared mCommon
            // before the form opens modally, so mCommon keeps that instance name afterwards.
            if (lInstances.Count == 1)
            {
                mCommon.InstanceName = lInstances[0];
                ConfigurationSettingsForm lCsf = new ConfigurationSettingsForm(mCommon);
                lCsf.ShowDialog();
            }
            else
            {
                mCommon.ShowMessageBox("Error", "Please select exactly one instance to configure at a time", null);
            }
        }
    }
}
