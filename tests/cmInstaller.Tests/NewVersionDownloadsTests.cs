/*
 * Checks the download form against a local HTTP server. The constructor picks a free loopback
 * port, starts an HttpListener there and points the VersionsUrl setting at it. Serve answers
 * Versions.txt with three package names and every other path with the body "package", but gives a
 * 404 status for the 4-10 package. Download opens the form, records the listed names, selects one
 * and triggers the download. The tests then check the second message and the saved file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace cmInstaller.Tests
{
    /// <summary>
    /// A file server on 127.0.0.1 stands for the vendor's: it serves Versions.txt and one package.
    /// </summary>
    public class NewVersionDownloadsTests : IDisposable
    {
        private readonly HttpListener mServer = new HttpListener();
        private readonly string mInstallers = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public NewVersionDownloadsTests()
        {
            // Port 0 lets the system assign a free port; the port is read and the socket stopped
            // so that HttpListener can bind the same port.
            var lPort = new TcpListener(IPAddress.Loopback, 0);
            lPort.Start();
            string lUrl = "http://127.0.0.1:" + ((IPEndPoint)lPort.LocalEndpoint).Port;
            lPort.Stop();
            mServer.Prefixes.Add(lUrl + "/");
            mServer.Start();
            mServer.BeginGetContext(Serve, null);
            // This changes the shared settings object, so the form created later sends its
            // requests to this server.
            Properties.Settings.Default["VersionsUrl"] = lUrl;
            Directory.CreateDirectory(mInstallers);
        }

        public void Dispose()
        {
            // Closing the listener makes the pending EndGetContext throw ObjectDisposedException,
            // which Serve takes as the end.
            mServer.Close();
            Directory.Delete(mInstallers, true);
        }

        private void Serve(IAsyncResult aResult)
        {
            HttpListenerContext lContext;
            try
            {
                lContext = mServer.EndGetContext(aResult);
                // The next BeginGetContext is queued before this request is answered, so requests
                // keep being served one after another.
                mServer.BeginGetContext(Serve, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            string lFile = lContext.Request.Url.AbsolutePath;
            // The names are listed out of order (4-1, 4-10, 4-2) so the form's sorting can be
            // checked.
            byte[] lBody = Encoding.UTF8.GetBytes(lFile == "/Versions.txt" ? string.Join(Environment.NewLine, "cmoInstall_4-1-0-0.zip", "cmoInstall_4-10-0-0.zip", "cmoInstall_4-2-0-0.zip") : "package");
            // 4-10 is listed but answered with 404 while the body is still written, and the second
            // test relies on this.
            lContext.Response.StatusCode = lFile == "/cmoInstall_4-10-0-0.zip" ? 404 : 200;
            lContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
            lContext.Response.Close();
        }

        /// <summary>Lists the served versions, then downloads the one at aIndex.</summary>
        private string[] Download(int aIndex)
        {
            string[] lListed = null;
            Ui.Run(() =>
            {
                using (var lForm = new NewVersionDownloads())
                {
                    lForm.Initialize(new CmiCommon("") { InstallersFolder = mInstallers });
                    lForm.Show();
                    var lList = Ui.Get<ListBox>(lForm, "uxVersionList");
                    lListed = lList.Items.Cast<string>().ToArray();
                    // aIndex indexes the sorted list: 0 is 4-10-0-0, answered with 404, and 1 is
                    // 4-2-0-0.
                    lList.SelectedIndex = aIndex;
                    Ui.Call(lForm, "uxAddVersion_Click", null, EventArgs.Empty);
                    // Two messages are expected before the form closes; the tests read the second
                    // one as the download result.
                    Ui.Until(() => Ui.Messages.Count == 2);
                }
            });
            return lListed;
        }

        [Fact]
        public void ListsNewestFirstAndDownloadsIntoTheInstallersFolder()
        {
            // Newest first: 4-10 sorts above 4-2 because the parts compare as numbers.
            Assert.Equal(new[] { "cmoInstall_4-10-0-0.zip", "cmoInstall_4-2-0-0.zip", "cmoInstall_4-1-0-0.zip" }, Download(1));
            Assert.Equal("Download complete", Ui.Messages[1]);
            Assert.Equal("package", File.ReadAllText(Path.Combine(mInstallers, "cmoInstall_4-2-0-0.zip")));
        }

        [Fact]
        public void NameTheServerLacksEndsInADownloadError()
        {
            Download(0);
            Assert.StartsWith("Download error: ", Ui.Messages[1]);
        }
    }
}
