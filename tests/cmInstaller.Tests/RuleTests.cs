/*
 * Tests the install rules directly, without showing a form. FormWithCommon builds a MainForm and
 * sets its private mCommon field through reflection. Private members such as ZipFileLocationInfo,
 * ReplaceParams and PathInsideFolder are then named as strings. Expected paths are built from the
 * real 32-bit Program Files and ProgramData folders, with "E" as the instance name.
 * StringSortByVersion and the instance-name helpers on CmiCommon are public and are called
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace cmInstaller.Tests
{
    /// <summary>
    /// The rules that install and upgrade rest on: where a package entry lands, post-install tokens,
    /// the extraction guard, the package order and instance names.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// PF and PD in the data rows stand for these two folders when the expected base path is
        /// built.
        /// </summary>
        private static readonly string iProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        private static readonly string iProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        private static MainForm FormWithCommon()
        {
            var lForm = new MainForm();
            // mCommon is set by reflection because the form is never shown in these tests.
            typeof(MainForm).GetField("mCommon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lForm, new CmiCommon(""));
            return lForm;
        }

        /// <summary>
        /// Each row gives the entry, the area expected in slot 2, the base folder expected in slot
        /// 3 and the name expected in slot 4. Prefixes without '/', such as ProgramDataVelvoMex,
        /// pick other areas than ProgramData/. An unknown prefix gives false and an empty base.
        /// </summary>
        [Theory]
        [InlineData("Common/x.dll", "ProgramFiles common", "PF\\VelvoMex\\Common", "x.dll")]
        [InlineData("ProgramDatapdGISServices/a/b.txt", "ProgramData GIS", "PD\\VelvoMex\\cmoE\\pdGISServices", "a\\b.txt")]
        [InlineData("ProgramDataVelvoMex/v.ini", "ProgramData root", "PD\\VelvoMex", "v.ini")]
        [InlineData("ProgramData/$DONTOVERWRITE$cfg.ini", "ProgramData cmo", "PD\\VelvoMex\\cmoE", "cfg.ini")]
        [InlineData("ProgramFilesVelvoMex/t.exe", "ProgramFiles root", "PF\\VelvoMex", "t.exe")]
        [InlineData("ProgramFilespdGISServices/s.dll", "ProgramFiles GIS", "PF\\VelvoMex\\cmsvcE\\pdGISServices", "s.dll")]
        [InlineData("ProgramFiles/Bin/ISAPI/cmo.dll", "ProgramFiles cmo", "PF\\VelvoMex\\cmoE", "Bin\\ISAPI\\cmo.dll")]
        [InlineData("System32/x.dll", "System", "", "x.dll")]
        [InlineData("Other/x.dll", null, "", "")]
        public void EntryAreaPrefixesChooseTheDestination(string aEntry, string aArea, string aBase, string aName)
        {
            Ui.Run(() =>
            {
                // Slot 0 is the instance name "E" and slot 1 the entry; slots 2 to 5 start as null
                // and are read back after the call.
                object[] lArguments = { "E", aEntry, null, null, null, null };
                bool lFound = (bool)Ui.Call(FormWithCommon(), "ZipFileLocationInfo", lArguments);
                Assert.Equal(aArea != null, lFound);
                // The base is checked even when nothing is found; for System32 and unknown entries
                // it is expected to be empty.
                Assert.Equal(aBase.Replace("PF", iProgramFiles).Replace("PD", iProgramData), lArguments[3]);
                if (lFound)
                {
                    Assert.Equal(aArea, lArguments[2]);
                    Assert.Equal(aName, lArguments[4]);
                    // Slot 5 is true only for entries carrying $DONTOVERWRITE$, whose prefix is
                    // dropped from the name in slot 4.
                    Assert.Equal(aEntry.Contains("$DONTOVERWRITE$"), lArguments[5]);
                }
            });
        }

        [Fact]
        public void ReplaceParamsSwapsEachAreaToken()
        {
            Ui.Run(() =>
            {
                // Each known token becomes its folder for instance E, so {ProgramData} ends in
                // \cmoE, while the unknown {Other} is left as it is.
                string lLine = (string)Ui.Call(FormWithCommon(), "ReplaceParams", @"{ProgramFiles}\Bin\x.exe {ProgramData} {Common} {Other}", "E");
                Assert.Equal(iProgramFiles + @"\VelvoMex\cmoE\Bin\x.exe " + iProgramData + @"\VelvoMex\cmoE " + iProgramFiles + @"\VelvoMex\Common {Other}", lLine);
            });
        }

        /// <summary>
        /// Both a path that leaves the base through '..' and a sibling such as \tmp\ab, which
        /// shares the base's prefix \tmp\a, count as outside.
        /// </summary>
        [Theory]
        [InlineData(@"\tmp\a", @"\tmp\a\x.txt", true)]
        [InlineData(@"\tmp\a", @"\tmp\a\..\b\x.txt", false)]
        [InlineData(@"\tmp\a", @"\tmp\ab\x.txt", false)]
        public void PathInsideFolderKeepsEntriesUnderTheBase(string aBase, string aFull, bool aInside)
        {
            Assert.Equal(aInside, Ui.Call(typeof(MainForm), "PathInsideFolder", aBase, aFull));
        }

        [Fact]
        public void StringSortByVersionPutsTheNewestFirstOrLeavesTheList()
        {
            // Parts compare as numbers, so 10 > 9 > 2 even though the names have different part
            // counts.
            var lNames = new List<string> { "cmoInstall_4-2-0.zip", "cmoInstall_4-10-1.zip", "cmoInstall_4-9.zip" };
            Assert.Equal(new[] { "cmoInstall_4-10-1.zip", "cmoInstall_4-9.zip", "cmoInstall_4-2-0.zip" }, CmiCommon.StringSortByVersion(lNames, "cmoInstall_", ".zip", '-'));

            // An empty name, or a part with a leading zero like 02, makes the method return the
            // same list object unsorted.
            var lEmptyLine = new List<string> { "cmoInstall_4-2.zip", "cmoInstall_4-10.zip", "" };
            Assert.Same(lEmptyLine, CmiCommon.StringSortByVersion(lEmptyLine, "cmoInstall_", ".zip", '-'));
            var lLeadingZero = new List<string> { "cmoInstall_4-02.zip", "cmoInstall_4-10.zip" };
            Assert.Same(lLeadingZero, CmiCommon.StringSortByVersion(lLeadingZero, "cmoInstall_", ".zip", '-'));
        }

        [Fact]
        public void InstanceNamesMapToFoldersAndNewNamesAreChecked()
        {
            // "[Default]" maps to the bare folder name cmo.
            var lCommon = new CmiCommon("[Default]");
            Assert.Equal("cmo", lCommon.FullInstanceName);
            // The instance name is appended to the base name.
            Assert.Equal("cmUserEast", lCommon.NameWithInstanceP("cmUser", "East"));
            // Only letters and digits pass; '-' and spaces fail.
            Assert.True(lCommon.ValidNewInstanceNameP("East2"));
            Assert.False(lCommon.ValidNewInstanceNameP("East-2"));
            Assert.False(lCommon.ValidNewInstanceNameP("East 2"));

            string lName = "T" + Path.GetRandomFileName().Replace(".", "");
            // A name whose ProgramFiles folder already exists is refused and appears in
            // AllocInstanceList.
            Directory.CreateDirectory(lCommon.ProgramFilesP(lName));
            try
            {
                Assert.False(lCommon.ValidNewInstanceNameP(lName));
                Assert.Contains(lName, lCommon.AllocInstanceList());
            }
            finally
            {
                // The folder is deleted in finally, so a failed assert leaves no instance folder
                // behind.
                Directory.Delete(lCommon.ProgramFilesP(lName));
            }
        }
    }
}
