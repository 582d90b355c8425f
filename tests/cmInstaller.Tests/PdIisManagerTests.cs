/*
 * Exercises PdIisManager against a throwaway IIS configuration file. The constructor sets
 * APPLICATIONHOST_CONFIG to a random temp path, each test calls manager methods with a status
 * list, and Saved loads the written file and picks elements by XPath. Most tests keep two lists:
 * mFirst for the run that creates entries and mSecond for a later run on a new manager. They check
 * '+' lines for additions and '=' lines for entries already present. NewSite supplies the site and
 * the /cm application that the other jobs build on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelvoMex.Windows;
using Xunit;

namespace cmInstaller.Tests
{
    /// <summary>
    /// Each job runs twice through PdIisManager on a new configuration file, and its result is read
    /// back from the saved file.
    /// </summary>
    public class PdIisManagerTests
    {
        /// <summary>
        /// XPath to the test site's element under system.applicationHost/sites; tests append child
        /// paths to it.
        /// </summary>
        private const string Site = "system.applicationHost/sites/site[@name='CrashMagic']";
        /// <summary>
        /// xUnit creates a new class instance for each test, and each instance gets its own random
        /// folder, so every test starts from its own file.
        /// </summary>
        private readonly string mConfigFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "applicationHost.config");
        /// <summary>
        /// The status lines of the first run; the assertions read a leading '+' as an addition and
        /// '=' as something already there.
        /// </summary>
        private readonly List<string> mFirst = new List<string>();
        private readonly List<string> mSecond = new List<string>();

        public PdIisManagerTests()
        {
            // The variable is process-wide and is set before any PdIisManager is created in the
            // test.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", mConfigFile);
        }

        private XElement Saved(string aXPath)
        {
            // A missing element throws with its XPath, so a failed check says what was not saved
            // instead of failing on a null reference.
            return XDocument.Load(mConfigFile).Root.XPathSelectElement(aXPath) ?? throw new Exception("Not saved: " + aXPath);
        }

        /// <summary>
        /// Creates the site rooted at C:\pub and the /cm application at C:\isapi, logging to
        /// mFirst.
        /// </summary>
        private PdIisManager NewSite()
        {
            var lIis = new PdIisManager();
            lIis.AddNewSite("CrashMagic", @"C:\pub", mFirst);
            lIis.AddNewApplication("CrashMagic", "/cm", @"C:\isapi", mFirst);
            return lIis;
        }

        [Fact]
        public void SiteApplicationIsAttachedToTheSetUpPool()
        {
            // Builds the pool, site and application in order, then attaches /cm to the pool.
            var lIis = new PdIisManager();
            lIis.AddNewApplicationPool("cmISAPI32", mFirst);
            lIis.SetUpApplicationPool("cmISAPI32", "cmUser", "pw", mFirst);
            lIis.AddNewSite("CrashMagic", @"C:\pub", mFirst);
            lIis.AddNewApplication("CrashMagic", "/cm", @"C:\isapi", mFirst);
            lIis.AttachSiteToApplicationPool("CrashMagic", "/cm", "cmISAPI32", mFirst);

            XElement lPool = Saved("system.applicationHost/applicationPools/add[@name='cmISAPI32']");
            // The 32-bit flag, the machine-name prefix on the user and the 03:00:00 schedule entry
            // are the values SetUpApplicationPool is expected to write.
            Assert.Equal("true", (string)lPool.Attribute("enable32BitAppOnWin64"));
            Assert.Equal(Environment.MachineName + @"\cmUser", (string)lPool.Element("processModel").Attribute("userName"));
            Assert.Equal("03:00:00", (string)lPool.Descendants("schedule").Single().Element("add").Attribute("value"));
            // AddNewSite is expected to add a port 80 binding on all addresses with no host name.
            Assert.Equal("*:80:", (string)Saved(Site + "/bindings/binding").Attribute("bindingInformation"));
            Assert.Equal(@"C:\pub", (string)Saved(Site + "/application[@path='/']/virtualDirectory").Attribute("physicalPath"));
            Assert.Equal("cmISAPI32", (string)Saved(Site + "/application[@path='/cm']").Attribute("applicationPool"));
            Assert.Contains("+ Site: (CrashMagic) added to pool: (cmISAPI32)", mFirst);
        }

        [Fact]
        public void IsapiRestrictionAndHandlerAreAddedOnce()
        {
            // The first pass starts from NewSite and the second from a fresh manager on the saved
            // file, so the second must find what the first added.
            foreach (var lStatus in new[] { mFirst, mSecond })
            {
                PdIisManager lIis = lStatus == mFirst ? NewSite() : new PdIisManager();
                lIis.VerifyDllAllowed("Crash Magic Online", @"C:\isapi\cmo.dll", "cmo", lStatus);
                lIis.CreateISAPIHandler("CrashMagic", "", "/cm", "cmo", @"C:\isapi", "cmo.dll", lStatus);
            }

            // The restriction is stored under system.webServer/security, and the handler under a
            // location element for CrashMagic/cm.
            Assert.Equal("true", (string)Saved(@"system.webServer/security/isapiCgiRestriction/add[@path='C:\isapi\cmo.dll']").Attribute("allowed"));
            XElement lHandlers = Saved("location[@path='CrashMagic/cm']/system.webServer/handlers");
            Assert.Equal("Read, Script, Execute", (string)lHandlers.Attribute("accessPolicy"));
            Assert.Equal(@"C:\isapi\cmo.dll", (string)lHandlers.Element("add").Attribute("scriptProcessor"));
            Assert.Contains("+ Path=(C:\\isapi\\cmo.dll)", mFirst);
            Assert.Contains("= An element already exists that points to (C:\\isapi\\cmo.dll)", mSecond);
            Assert.Contains("= Handler: (cmo) already exists", mSecond);
        }

        [Fact]
        public void DefaultDocumentIsInsertedFirst()
        {
            // index.html is added first and cmo.dll must then be placed ahead of it. The third
            // call differs only in letter case and is expected to be found, so the comparison
            // ignores case.
            NewSite().VerifyDefaultDocument("CrashMagic", "/cm", "index.html", mFirst);
            new PdIisManager().VerifyDefaultDocument("CrashMagic", "/cm", "cmo.dll", mFirst);
            new PdIisManager().VerifyDefaultDocument("CrashMagic", "/cm", "CMO.DLL", mSecond);

            XElement lDefault = Saved("location[@path='CrashMagic/cm']/system.webServer/defaultDocument");
            Assert.Equal("true", (string)lDefault.Attribute("enabled"));
            Assert.Equal(new[] { "cmo.dll", "index.html" }, lDefault.Element("files").Elements("add").Select(aAdd => (string)aAdd.Attribute("value")));
            // Lines starting with '*' are left out and the first remaining line is skipped,
            // leaving only the duplicate report.
            Assert.Equal(new[] { "= (CMO.DLL) already exists as default" }, mSecond.Where(aLine => !aLine.StartsWith("*")).Skip(1));
        }

        [Fact]
        public void VirtualFoldersAreAddedOnce()
        {
            // The cache path ends in '$' and is expected to appear unchanged in the status line.
            var lFolders = new List<VirtualFolder> { new VirtualFolder("CMFiles", @"C:\pub\files"), new VirtualFolder("CMCache", @"C:\pub\Default\Cache\$") };
            NewSite().VerifyVirtualFolders("CrashMagic", "/cm", lFolders, mFirst);
            new PdIisManager().VerifyVirtualFolders("CrashMagic", "/cm", lFolders, mSecond);

            XElement lApplication = Saved(Site + "/application[@path='/cm']");
            // /cm keeps its root '/' directory, followed by the two new ones in list order.
            Assert.Equal(new[] { "/", "/CMFiles", "/CMCache" }, lApplication.Elements("virtualDirectory").Select(aDir => (string)aDir.Attribute("path")));
            Assert.Contains(@"+ Added virtual directory (/CMCache=C:\pub\Default\Cache\$)", mFirst);
            Assert.Contains("= Virtual directory (/CMFiles) already exists", mSecond);
        }

        [Fact]
        public void MimeTypeAtTheSiteRootCountsForASubPath()
        {
            // .svg is added at the site root; /cm then asks for .svg and .xap. .svg is reported as
            // existing because root entries count, and only .xap is written under CrashMagic/cm.
            NewSite().VerifyMimeTypes("CrashMagic", "/", new List<MimeEntry> { new MimeEntry(".svg", "image/svg+xml") }, mFirst);
            var lEntries = new List<MimeEntry> { new MimeEntry(".svg", "image/svg+xml"), new MimeEntry(".xap", "application/x-silverlight-app") };
            new PdIisManager().VerifyMimeTypes("CrashMagic", "/cm", lEntries, mSecond);

            Assert.Equal(".svg", (string)Saved("location[@path='CrashMagic']/system.webServer/staticContent/mimeMap").Attribute("fileExtension"));
            Assert.Equal(".xap", (string)Saved("location[@path='CrashMagic/cm']/system.webServer/staticContent").Elements("mimeMap").Single().Attribute("fileExtension"));
            Assert.Contains("= Mime entry already exists for (.svg)", mSecond);
            Assert.Contains("+ Added mime type: (application/x-silverlight-app) for (.xap)", mSecond);
        }

        [Fact]
        public void RequestLimitsAndServerRuntimeValuesAreSetOnce()
        {
            // Both passes use new managers on the same file.
            foreach (var lStatus in new[] { mFirst, mSecond })
            {
                var lIis = new PdIisManager();
                lIis.SetMaxAllowedContentLength("CrashMagic", int.MaxValue, lStatus);
                lIis.SetServerRuntimeValues("CrashMagic", int.MaxValue, 1000, lStatus);
            }

            // Allow on these section definitions lets the site's location element hold its own
            // values.
            Assert.Equal("Allow", (string)Saved("configSections/sectionGroup[@name='system.webServer']/sectionGroup[@name='security']/section[@name='requestFiltering']").Attribute("overrideModeDefault"));
            Assert.Equal("Allow", (string)Saved("configSections/sectionGroup[@name='system.webServer']/section[@name='serverRuntime']").Attribute("overrideModeDefault"));
            // int.MaxValue is saved as 2147483647.
            Assert.Equal("2147483647", (string)Saved("location[@path='CrashMagic']/system.webServer/security/requestFiltering/requestLimits").Attribute("maxAllowedContentLength"));
            XElement lRuntime = Saved("location[@path='CrashMagic']/system.webServer/serverRuntime");
            Assert.Equal("2147483647", (string)lRuntime.Attribute("uploadReadAheadSize"));
            Assert.Equal("1000", (string)lRuntime.Attribute("maxRequestEntityAllowed"));
            // Three values are set, giving three '+' lines on the first pass and three '=' lines
            // on the repeat.
            Assert.Equal(3, mFirst.Count(aLine => aLine.StartsWith("+")));
            Assert.Equal(3, mSecond.Count(aLine => aLine.StartsWith("=")));
        }

        [Fact]
        public void ApplicationUserIsSetOnTheRootVirtualDirectory()
        {
            NewSite().SetApplicationUser("CrashMagic", "/cm", "cmUser", "secret", mFirst);
            // The second call passes a different password, yet "secret" stays saved: a user name
            // that is already set counts as done.
            new PdIisManager().SetApplicationUser("CrashMagic", "/cm", "cmUser", "other", mSecond);

            XElement lDirectory = Saved(Site + "/application[@path='/cm']/virtualDirectory[@path='/']");
            Assert.Equal("cmUser", (string)lDirectory.Attribute("userName"));
            Assert.Equal("secret", (string)lDirectory.Attribute("password"));
            Assert.Contains("+ Set userName: (cmUser)", mFirst);
            Assert.Contains("= UserName: (cmUser) already set", mSecond);
        }

        [Fact]
        public void DeletesRemoveAndMissingNamesThrowWrapped()
        {
            // Creating an existing site, pool or application a second time throws an Exception
            // whose message names the step, and the application list shows no duplicate /cm
            // afterwards.
            var lIis = NewSite();
            lIis.AddNewApplicationPool("cmISAPI32", mFirst);
            Assert.Equal("AddNewSite", Assert.Throws<Exception>(() => lIis.AddNewSite("CrashMagic", @"C:\pub", mFirst)).Message);
            Assert.Equal("Add New ApplicationPool", Assert.Throws<Exception>(() => lIis.AddNewApplicationPool("cmISAPI32", mFirst)).Message);
            Assert.Equal("Add New Application", Assert.Throws<Exception>(() => lIis.AddNewApplication("CrashMagic", "/cm", @"C:\isapi", mFirst)).Message);
            Assert.Equal(new[] { "/", "/cm" }, Saved(Site).Elements("application").Select(aApp => (string)aApp.Attribute("path")));
            lIis.DeleteSite("CrashMagic", mFirst);
            lIis.DeleteApplicationPool("cmISAPI32", mFirst);
            Assert.Empty(Saved("system.applicationHost/sites").Elements());
            Assert.Empty(Saved("system.applicationHost/applicationPools").Elements());

            // After the deletes, a fresh manager also throws for a missing site, pool or
            // application user, with the messages asserted below.
            lIis = new PdIisManager();
            Assert.Equal("DeleteSite", Assert.Throws<Exception>(() => lIis.DeleteSite("CrashMagic", mSecond)).Message);
            Assert.Equal("Delete Application", Assert.Throws<Exception>(() => lIis.DeleteApplicationPool("cmISAPI32", mSecond)).Message);
            Assert.Equal("SetApplicationUser", Assert.Throws<Exception>(() => lIis.SetApplicationUser("CrashMagic", "/cm", "cmUser", "pw", mSecond)).Message);
        }
    }
}
