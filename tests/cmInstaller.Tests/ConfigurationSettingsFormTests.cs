/*
 * Runs ConfigurationSettingsForm against the stub ServerManager, pointed by the constructor at a
 * file in a new random temp folder, then checks the lines in uxStatusList and the XML written.
 * xUnit makes a new class instance for each test, so each test starts without a configuration
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace cmInstaller.Tests
{
    public class ConfigurationSettingsFormTests
    {
        /// <summary>
        /// The folder does not exist yet; the stub's CommitChanges creates it on the first save.
        /// </summary>
        private readonly string mConfigFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "applicationHost.config");

        public ConfigurationSettingsFormTests()
        {
            // Set before any form is built, since the stub reads the variable when each
            // ServerManager is constructed.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", mConfigFile);
        }

        /// <summary>Clicks aButton on the form for aInstance, as MainForm opens it.</summary>
        private static string[] Click(string aButton, string aInstance = "[Default]")
        {
            string[] lLines = null;
            Ui.Run(() =>
            {
                // The form copies only InstanceName into a CmiCommon of its own, so setting it
                // here is enough to pick the instance.
                var lCommon = new CmiCommon("") { InstanceName = aInstance };
                using (var lForm = new ConfigurationSettingsForm(lCommon))
                {
                    lForm.Show();
                    Ui.Call(lForm, aButton, null, EventArgs.Empty);
                    lLines = Ui.Get<ListBox>(lForm, "uxStatusList").Items.Cast<string>().ToArray();
                }
            });
            return lLines;
        }

        [Fact]
        public void ConfigureIisLeavesTheInstanceInTheConfiguration()
        {
            string[] lFirst = Click("uxConfigureIis_Click");
            Assert.Empty(Ui.Messages);
            // A second run on the same file must still leave a single site with the three
            // applications checked below.
            string[] lSecond = Click("uxConfigureIis_Click");
            Assert.Empty(Ui.Messages);

            XElement lSite = XDocument.Load(mConfigFile).Descendants("site").Single();
            Assert.Equal("CrashMagic", (string)lSite.Attribute("name"));
            // Each pair is path and pool; the site root application has no pool, hence "/:".
            Assert.Equal(new[] { "/:", "/cm:cmISAPI32", "/services/pdgisservices:pdGisServices" },
                lSite.Elements("application").Select(aApp => aApp.Attribute("path").Value + ":" + (string)aApp.Attribute("applicationPool")));
            Assert.Equal(new[] { "/", "/services", "/services/heatmapfiles" }, lSite.Elements("application").First().Elements("virtualDirectory").Select(aDir => (string)aDir.Attribute("path")));
            Assert.Equal(new[] { "/", "/CMFiles", "/CMCache" }, lSite.Elements("application").ElementAt(1).Elements("virtualDirectory").Select(aDir => (string)aDir.Attribute("path")));
            Assert.Equal(4, XDocument.Load(mConfigFile).Descendants("mimeMap").Count());
            Assert.Contains("+ name: (cmo)", lFirst);
            Assert.Contains("= Handler: (cmo) already exists", lSecond);
            Assert.Contains("= Mime entry already exists for (.pdxml)", lSecond);

            // A second instance adds site CrashMagicEast next to CrashMagic, with physical paths
            // taken from CmiCommon("East").
            Click("uxConfigureIis_Click", "East");
            var lEast = new CmiCommon("East");
            lSite = XDocument.Load(mConfigFile).Descendants("site").Single(aSite => (string)aSite.Attribute("name") == "CrashMagicEast");
            Assert.Equal(new[] { lEast.FilesFolder, lEast.ProgramFilesGis }, new[] { "/CMFiles", "/services" }.Select(aPath =>
                (string)lSite.Descendants("virtualDirectory").Single(aDir => (string)aDir.Attribute("path") == aPath).Attribute("physicalPath")));
        }

        [Fact]
        public void AccountStepReportsWhatFailed()
        {
            Click("uxCreateUser_Click");
            // Exactly one message is shown, made of RunStep's step name plus " failed", then
            // CreateLocalUserGroup as the failing call.
            Assert.StartsWith("Create user and group failed:\nCreateLocalUserGroup | ", Assert.Single(Ui.Messages));
        }
    }
}
