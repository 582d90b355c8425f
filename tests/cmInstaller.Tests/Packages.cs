/*
 * Builds test package zips in memory. Compile turns C# source into assembly bytes through CodeDOM,
 * and Zip packs named byte arrays into an archive. Write combines them into one package with
 * version files, a versioned dll, the tool exe, a nested zipdir and a post-install line. Entry
 * prefixes such as ProgramFiles/, ProgramData/ and Common/ choose where each file installs, as
 * RuleTests checks.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.CSharp;
using Xunit;

namespace cmInstaller.Tests
{
    /// <summary>
    /// Writes package zips like the vendor's, with a managed cmo.dll of the package's version and a
    /// tool exe that writes "ran" into the file its argument names or, without one, lists the
    /// files of the temp folder SchemaDiffTemp into ToolMarker.
    /// </summary>
    internal static class Packages
    {
        public static readonly string ToolMarker = Path.Combine(Path.GetTempPath(), "SchemaDiffTemp") + ".ran";

        /// <summary>
        /// The doubled quotes are verbatim-string escapes, and the source has only a Main method,
        /// so it must be compiled as an executable.
        /// </summary>
        private const string ToolSource = @"class Tool { static void Main(string[] a) {
            string t = System.IO.Path.Combine(System.IO.Path.GetTempPath(), ""SchemaDiffTemp"");
            System.IO.File.WriteAllText(a.Length > 0 ? a[0] : t + "".ran"",
                a.Length > 0 ? ""ran"" : string.Join(""\n"", System.IO.Directory.GetFiles(t, ""*"", System.IO.SearchOption.AllDirectories))); } }";

        public static byte[] Compile(string aSource, bool aExecutable)
        {
            // A random temp name keeps runs apart; the output is read back into memory and
            // deleted, so only bytes leave this method.
            string lOutput = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + (aExecutable ? ".exe" : ".dll"));
            CompilerResults lResults = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = aExecutable, OutputAssembly = lOutput }, aSource);
            // Any compile error fails the calling test before a package is built from it.
            Assert.Empty(lResults.Errors);
            byte[] lBytes = File.ReadAllBytes(lOutput);
            File.Delete(lOutput);
            return lBytes;
        }

        public static byte[] Zip(Dictionary<string, byte[]> aEntries)
        {
            using (var lStream = new MemoryStream())
            {
                // The archive must be disposed before ToArray, because ZipArchive writes the zip's
                // central directory on dispose; reading the stream earlier would give an
                // incomplete zip.
                using (var lArchive = new ZipArchive(lStream, ZipArchiveMode.Create))
                {
                    foreach (var lEntry in aEntries)
                    {
                        // A key ending in '/', like ProgramFiles/Bin/PdDlls/ in Write, becomes a
                        // folder entry with no data.
                        using (Stream lEntryStream = lArchive.CreateEntry(lEntry.Key).Open())
                            lEntryStream.Write(lEntry.Value, 0, lEntry.Value.Length);
                    }
                }
                return lStream.ToArray();
            }
        }

        /// <summary>
        /// Writes cmoInstall_{version with '-'}.zip into aFolder. The post-install line runs the tool
        /// from the installed ProgramFiles folder, writing aPostInstallMarker.
        /// </summary>
        public static string Write(string aFolder, string aVersion, string aRequiredVersion, string aCommonFile, string aPostInstallMarker)
        {
            string lName = "cmoInstall_" + aVersion.Replace('.', '-') + ".zip";
            // cmo.dll carries only an AssemblyFileVersion, so its file version equals the package
            // version. The $DONTOVERWRITE$ settings text names the version, so a test can tell
            // which package wrote it. Docs.zipdir is a zip inside the zip. The post-install line
            // begins with {ProgramFiles}, one of the tokens RuleTests shows being swapped, and the
            // marker path follows the '|'.
            var lEntries = new Dictionary<string, byte[]>
            {
                { "ProgramData/cmVersionNumber.txt", Text(aVersion) },
                { "ProgramData/RequiredInstallerVersionNumber.txt", Text(aRequiredVersion) },
                { "ProgramFiles/Bin/ISAPI/cmo.dll", Compile("[assembly: System.Reflection.AssemblyFileVersion(\"" + aVersion + "\")]", false) },
                { "ProgramFiles/Bin/Util/cmSchemaDiff.exe", Compile(ToolSource, true) },
                { "ProgramFiles/Bin/PdDlls/", new byte[0] },
                { "ProgramFiles/Bin/PdDlls/pd.dll", Text("pd") },
                { "ProgramData/$DONTOVERWRITE$settings.ini", Text("from " + aVersion) },
                { "Common/" + aCommonFile, Text("common") },
                { "ProgramData/Docs.zipdir", Zip(new Dictionary<string, byte[]> { { "help/a.txt", Text("a") } }) },
                { "ProgramData/PostInstall.txt", Text(@"{ProgramFiles}\Bin\Util\cmSchemaDiff.exe|" + aPostInstallMarker + " REM lists the installed tool folder") },
            };
            Directory.CreateDirectory(aFolder);
            // CreateDirectory does nothing when the folder already exists, so several packages can
            // share one folder.
            File.WriteAllBytes(Path.Combine(aFolder, lName), Zip(lEntries));
            return lName;
        }

        private static byte[] Text(string aText)
        {
            return System.Text.Encoding.UTF8.GetBytes(aText);
        }
    }
}
