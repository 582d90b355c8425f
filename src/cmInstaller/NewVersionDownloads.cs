/*
 * Dialog that lists installer files on a server and downloads the chosen one. Initialize must run
 * first: it stores the CmiCommon settings (list URL, download base URL, target folder), fetches
 * the list synchronously and fills the list box in version order. Download checks the selected
 * name and starts an asynchronous WebClient download, disabling Download and Done and showing
 * Cancel. DownloadCompleted restores those controls and reports the outcome.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace cmInstaller
{
    public partial class NewVersionDownloads : Form
    {
        public NewVersionDownloads()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the list box text, which is an empty string when nothing is selected.
        /// </summary>
        public string SelectedVersion()
        {
            return this.uxVersionList.Text;
        }

        CmiCommon mConst;
        /// <summary>
        /// Set only between starting a download and its completion. Cancel is visible only in that
        /// window, so uxCancel_Click sees a live client.
        /// </summary>
        WebClient mClient;

        /// <summary>
        /// The request runs on the calling thread and its exceptions are not caught here, so they
        /// reach the caller.
        /// </summary>
        internal void Initialize(CmiCommon aConst)
        {
            this.mConst = aConst;
            uxCancel.Visible = false;
            this.uxVersionList.Items.Clear();

            string fileList;
            var request = (HttpWebRequest)WebRequest.Create(mConst.VersionsListUrl);
            request.AutomaticDecompression = DecompressionMethods.GZip;

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                fileList = reader.ReadToEnd();
            }

            // StringSplitOptions.None keeps empty entries: with CRLF line breaks,
            // "a.zip\r\nb.zip\r\n" splits into "a.zip", "b.zip" and "".
            var versionList = fileList.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();

            versionList = CmiCommon.StringSortByVersion(versionList, "cmoInstall_", ".zip", '-');
            foreach (var fileName in versionList)
            {
                this.uxVersionList.Items.Add(fileName);
            }
        }

        private void uxDone_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void uxAddVersion_Click(object sender, EventArgs e)
        {
            if(MessageBox.Show("Download the selected Crash Magic version?", "Crash Magic Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            string versionFile = this.uxVersionList.Text;

            // The name is appended to both the URL and the local path, so it must be a single file
            // name. The invalid file-name characters include the path separators, and "." or ".."
            // would name a folder, not a file in InstallersFolder.
            if (!IsPlainFileName(versionFile))
            {
                MessageBox.Show("The selected version is not a valid file name: " + versionFile, "Crash Magic Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Uri myUrl = new Uri(this.mConst.VersionsUrl + "/" + versionFile);

            this.mClient = new WebClient();
            // Handlers are attached before the download starts so no progress or completion event
            // is missed.
            this.mClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompleted);
            this.mClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgress);
            this.uxAddVersion.Enabled = false;
            // With ControlBox off, Done is the only way to close the dialog, so disabling it keeps
            // the form open during the download.
            this.uxDone.Enabled = false;
            this.uxCancel.Visible = true;
            this.UseWaitCursor = true;
            this.mClient.DownloadFileAsync(myUrl, this.mConst.InstallersFolder + "\\" + versionFile);
        }

        /// <summary>
        /// An empty name, from no selection or a trailing line break, fails this check too.
        /// </summary>
        private static bool IsPlainFileName(string aName)
        {
            return aName != string.Empty && aName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && aName != "." && aName != "..";
        }

        void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            this.uxProgressBar.Minimum = 0;
            this.uxProgressBar.Maximum = 100;
            this.uxProgressBar.Value = e.ProgressPercentage;
        }

        void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.uxAddVersion.Enabled = true;
            this.uxDone.Enabled = true;
            this.uxCancel.Visible = false;
            // Controls are reset for every outcome before a message is shown.
            this.uxProgressBar.Value = 0;
            this.UseWaitCursor = false;
            this.mClient = null;

            if (e.Cancelled)
            {
                MessageBox.Show("Download cancelled", "Crash Magic Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (e.Error != null)
                {
                    MessageBox.Show("Download error: " + e.Error.Message, "Crash Magic Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Download complete", "Crash Magic Configuration", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void uxCancel_Click(object sender, EventArgs e)
        {
            this.mClient.CancelAsync();
        }
    }
}
