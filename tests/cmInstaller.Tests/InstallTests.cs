/*
 * Drives the main installer form end to end. Each test writes one or more package zips into
 * mInstallers, opens the form and points its installer label at that folder. It then triggers the
 * copy step and checks both the form's messages and description and the files left in the instance
 * folders. The packages carry mMarker's path, so the post-install line can be seen to have run.
 * mPaths is built from the random instance name and gives every test the folder paths it asserts
 * on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace cmInstaller.Tests
{
    /// <summary>
    /// Installs into the real instance folders under a random instance name, removed afterwards.
    /// </summary>
    public class InstallTests : IDisposable
    {
        /// <summary>
        /// Removing the dot leaves only letters and digits; RuleTests shows that names with '-' or
        /// a space are refused.
        /// </summary>
        private readonly string mName = "T" + Path.GetRandomFileName().Replace(".", "");
        /// <summary>
        /// Package zips go here; Packages.Write creates the folder and Dispose deletes it.
        /// </summary>
        private readonly string mInstallers = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Only a path is built here; the first test expects the post-install tool to write "ran"
        /// into it.
        /// </summary>
        private readonly string mMarker = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly CmiCommon mPaths;

        public InstallTests()
        {
            mPaths = new CmiCommon(mName);
        }

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, and a refused install never creates
            // ProgramFiles, so each folder is checked first.
            foreach (string lFolder in new[] { mPaths.ProgramFiles, mPaths.ProgramData, mInstallers })
            {
                if (Directory.Exists(lFolder))
                    Directory.Delete(lFolder, true);
            }
            // The Common/ package entry lands in the shared Common folder rather than the instance
            // folders deleted above, so its file is removed by its instance-based name.
            File.Delete(mPaths.VelvoMexFolder + @"\Common\" + mName + ".txt");
        }

        private string WritePackage(string aVersion, string aRequiredVersion = "1.0")
        {
            return Packages.Write(mInstallers, aVersion, aRequiredVersion, mName + ".txt", mMarker);
        }

        /// <summary>
        /// Once the form's mCommon field is set, the installer label is overridden with mInstallers
        /// and the messages are cleared, so start-up messages such as "No upgrade packages found"
        /// stay out of the assertions.
        /// </summary>
        private MainForm ShowMainForm()
        {
            var lForm = new MainForm();
            lForm.Show();
            Ui.Until(() => Ui.Get<CmiCommon>(lForm, "mCommon") != null);
            Ui.Get<Label>(lForm, "uxInstallerFolder").Text = mInstallers;
            Ui.Messages.Clear();
            return lForm;
        }

        /// <summary>
        /// The copy step ends in a message containing either "Copied files" or "Error:"; the last
        /// message is returned so callers can compare the whole text, including its ZipDir line.
        /// </summary>
        private string Install(MainForm aForm)
        {
            Ui.Call(aForm, "uxExtractFiles_Click", null, EventArgs.Empty);
            Ui.Until(() => Ui.Messages.Any(aMessage => aMessage.Contains("Copied files") || aMessage.Contains("Error:")));
            return Ui.Messages.Last();
        }

        private void InstallNew(MainForm aForm)
        {
            Ui.Get<RadioButton>(aForm, "uxSelectNewInstance").Checked = true;
            Ui.Get<CheckBox>(aForm, "uxUseDefaultInstance").Checked = false;
            Ui.Get<TextBox>(aForm, "uxNewInstance").Text = mName;
            Ui.Get<ComboBox>(aForm, "uxInstallerList").SelectedItem = "cmoInstall_4-1-0-0.zip";
            // The label is expected to show the full folder name, 'cmo' plus mName, while the
            // result message uses the bare name.
            Assert.Equal("Install new instance of Crash Magic (v4.1.0.0) named 'cmo" + mName + "'", Ui.Get<Label>(aForm, "uxCopyFilesDescription").Text);
            // "\r" is stripped so the expected text can use "\n" alone; a fresh instance unpacks
            // the Docs.zipdir entry.
            Assert.Equal("Copied files to '" + mName + "'.\nUnpacked ZipDir [Docs].", Install(aForm).Replace("\r", ""));
        }

        [Fact]
        public void NewInstanceGetsEveryFileAndRunsThePostInstallLine()
        {
            // After the form closes, each kind of package entry is checked at its destination: the
            // ISAPI dll, the version file, the $DONTOVERWRITE$ settings file with its prefix
            // dropped, the shared common file and the help file unpacked from Docs.zipdir.
            WritePackage("4.1.0.0");
            Ui.Run(() =>
            {
                using (MainForm lForm = ShowMainForm())
                {
                    InstallNew(lForm);
                    // After the install, the drop-down handler is expected to leave exactly the
                    // one written package in the list.
                    Ui.Call(lForm, "uxInstallerList_DropDown", null, EventArgs.Empty);
                    Assert.Equal(new[] { "cmoInstall_4-1-0-0.zip" }, Ui.Get<ComboBox>(lForm, "uxInstallerList").Items.Cast<string>());
                }
            });

            Assert.True(File.Exists(mPaths.IsapiFolder + @"\cmo.dll"));
            Assert.Equal("4.1.0.0", File.ReadAllText(mPaths.ProgramData + @"\cmVersionNumber.txt"));
            Assert.Equal("from 4.1.0.0", File.ReadAllText(mPaths.ProgramData + @"\settings.ini"));
            Assert.Equal("common", File.ReadAllText(mPaths.VelvoMexFolder + @"\Common\" + mName + ".txt"));
            Assert.Equal("a", File.ReadAllText(mPaths.ProgramData + @"\Docs\help\a.txt"));
            // The marker is checked again and again until it exists and holds "ran", the text the
            // tool writes when it is given a path argument.
            Ui.Run(() => Ui.Until(() => File.Exists(mMarker) && File.ReadAllText(mMarker) == "ran"));
        }

        [Fact]
        public void UpgradeKeepsEditedFilesAndWarnsWhenThePackageIsNotNewer()
        {
            WritePackage("4.1.0.0");
            WritePackage("4.2.0.0");
            WritePackage("4.0.0.0");
            Ui.Run(() =>
            {
                using (MainForm lForm = ShowMainForm())
                {
                    InstallNew(lForm);
                    // Editing settings.ini after the first install lets the final check show that
                    // its $DONTOVERWRITE$ entry is not written over by the upgrade.
                    File.WriteAllText(mPaths.ProgramData + @"\settings.ini", "edited");
                    Ui.Get<RadioButton>(lForm, "uxSelectUpgradeInstance").Checked = true;
                    var lInstances = Ui.Get<ListBox>(lForm, "uxUpgradeInstanceList");
                    // Selection is cleared first, so only this test's instance is chosen even when
                    // other instances are in the list.
                    lInstances.ClearSelected();
                    lInstances.SetSelected(lInstances.Items.IndexOf(mName), true);
                    Ui.Get<ComboBox>(lForm, "uxInstallerList").SelectedItem = "cmoInstall_4-2-0-0.zip";
                    var lDescription = Ui.Get<Label>(lForm, "uxCopyFilesDescription");
                    // The bracketed installed version is expected to come from the installed
                    // cmo.dll, which the package compiled with file version 4.1.0.0.
                    Assert.Equal("Upgrade existing (v4.1.0.0) instance of Crash Magic named 'cmo" + mName + "' to v4.2.0.0", lDescription.Text);
                    Assert.Equal(Color.Black, lDescription.ForeColor);
                    Ui.Messages.Clear();

                    // On upgrade, the existing Docs folder is expected to be skipped rather than
                    // unpacked again.
                    Assert.Equal("Copied files to '" + mName + "'.\nSkipped ZipDir [Docs].", Install(lForm).Replace("\r", ""));
                    // The first message after clearing is the confirmation question for the
                    // upgrade.
                    Assert.Equal("Upgrade existing instance " + mName + " to cmoInstall_4-2-0-0.zip?", Ui.Messages[0]);

                    Ui.Get<ComboBox>(lForm, "uxInstallerList").SelectedItem = "cmoInstall_4-0-0-0.zip";
                    Assert.Equal("Upgrade existing (v4.2.0.0) instance of Crash Magic named 'cmo" + mName + "' to v4.0.0.0", lDescription.Text);
                    Assert.Equal(Color.Red, lDescription.ForeColor);

                    // An installed cmo.dll without a version is not compared.
                    File.WriteAllText(mPaths.IsapiFolder + @"\cmo.dll", "no version");
                    // With no file version to read, the bracket is empty and the label stays
                    // black.
                    Ui.Get<ComboBox>(lForm, "uxInstallerList").SelectedItem = "cmoInstall_4-2-0-0.zip";
                    Assert.Equal("Upgrade existing (v) instance of Crash Magic named 'cmo" + mName + "' to v4.2.0.0", lDescription.Text);
                    Assert.Equal(Color.Black, lDescription.ForeColor);
                }
            });

            // The edited text survives, while the version file shows the upgrade.
            Assert.Equal("edited", File.ReadAllText(mPaths.ProgramData + @"\settings.ini"));
            Assert.Equal("4.2.0.0", File.ReadAllText(mPaths.ProgramData + @"\cmVersionNumber.txt"));
        }

        [Fact]
        public void PackageNeedingANewerInstallerIsRefusedInRed()
        {
            // A required installer version of 99.0 makes the description refuse the package as
            // soon as the form opens.
            WritePackage("4.1.0.0", "99.0");
            Ui.Run(() =>
            {
                using (MainForm lForm = ShowMainForm())
                {
                    var lDescription = Ui.Get<Label>(lForm, "uxCopyFilesDescription");
                    Assert.Equal("Cannot install from this upgrade package. Selected upgrade package requires a newer installer version: v99.0", lDescription.Text);
                    Assert.Equal(Color.Red, lDescription.ForeColor);

                    Ui.Get<RadioButton>(lForm, "uxSelectNewInstance").Checked = true;
                    Ui.Get<CheckBox>(lForm, "uxUseDefaultInstance").Checked = false;
                    Ui.Get<TextBox>(lForm, "uxNewInstance").Text = mName;
                    // Clicking install anyway is expected only to repeat the refusal text as the
                    // sole message, and no ProgramFiles folder is created.
                    Ui.Call(lForm, "uxExtractFiles_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { lDescription.Text }, Ui.Messages);
                }
            });
            Assert.False(Directory.Exists(mPaths.ProgramFiles));
        }

        [Fact]
        public void SchemaDiffRunsFromATempFolderThatIsRemovedAfterwards()
        {
            // ToolMarker is a fixed path shared by every run, so any leftover file is removed
            // first.
            File.Delete(Packages.ToolMarker);
            WritePackage("4.1.0.0");
            Ui.Run(() =>
            {
                using (MainForm lForm = ShowMainForm())
                    Ui.Call(lForm, "uxSchemaDiff_Click", null, EventArgs.Empty);
            });

            // The schema diff step is expected to add no messages.
            Assert.Empty(Ui.Messages);
            // The tool ran with no argument, so the marker lists every file under SchemaDiffTemp;
            // backslashes become slashes so the paths compare the same way.
            string[] lListed = File.ReadAllLines(Packages.ToolMarker).Select(aPath => aPath.Replace('\\', '/')).ToArray();
            string lFolder = (Path.GetTempPath() + "SchemaDiffTemp").Replace('\\', '/');
            // Only the tool and PdDlls/pd.dll are expected, with PdDlls kept as a subfolder, and
            // the temp folder must be gone afterwards.
            Assert.Equal(new[] { lFolder + "/cmSchemaDiff.exe", lFolder + "/PdDlls/pd.dll" }, lListed.OrderBy(aPath => aPath));
            Assert.False(Directory.Exists(lFolder));
        }
    }
}
