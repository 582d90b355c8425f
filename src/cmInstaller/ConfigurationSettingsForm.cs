/*
 * Each button hands one setup step to RunStep. RunStep asks for the account password, runs the
 * step with it and a fresh list of status lines, copies those lines into uxStatusList and reports
 * any exception through mCommon.ShowMessageBox. The account step uses PdActiveDirectory for the
 * local group, the user and the folder rights. The IIS step uses PdIisManager for the instance and
 * GIS pools, the site and its applications, and their settings. Every name and folder comes from
 * the CmiCommon built in the constructor, which is the only state the form keeps.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Windows.Forms;
using VelvoMex.Windows;

namespace cmInstaller
{
    /// <summary>
    /// Configures the machine for the instance named by mCommon.InstanceName: its local account and
    /// group, and its IIS site, applications and pools.
    /// </summary>
    public partial class ConfigurationSettingsForm : Form
    {
        /// <summary>
        /// Built once in the constructor and only read afterwards; both steps take all their names,
        /// folders and paths from it.
        /// </summary>
        CmiCommon mCommon;

        internal ConfigurationSettingsForm(CmiCommon aCommon)
        {
            InitializeComponent();
            // A CmiCommon of its own, so that the folder lists are the selected instance's.
            mCommon = new CmiCommon(aCommon.InstanceName);
            this.Text = mCommon.DialogTitle;
            this.uxInstanceName.Text = mCommon.FullInstanceName;
        }

        /// <summary>
        /// Asks for the account's password (Cancel stops), then runs aStep with it. Every status line
        /// the step added is listed, also when it failed; a failure is shown with its cleaned
        /// exception chain.
        /// </summary>
        private void RunStep(string aWhat, Action<string, List<string>> aStep)
        {
            string lPassword = "";
            // The account step creates the user with the password typed here, and the IIS step
            // sets the same password on the instance pool and application. Cancel returns before
            // anything is changed.
            if (PdInput.Show(this, "Password of the account " + mCommon.InstanceUserName, mCommon.DialogTitle, ref lPassword) != DialogResult.OK)
            {
                return;
            }

            var lStatus = new List<string>();
            Exception lError = null;
            try
            {
                aStep(lPassword, lStatus);
            }
            catch (Exception e)
            {
                lError = e;
            }
            // This runs after the catch, so lines from a step that threw part way are still
            // listed. It also runs before the message box, so the lines are already shown when the
            // box appears. The account step never writes to its list and adds no lines.
            this.uxStatusList.Items.AddRange(lStatus.ToArray());
            if (lError != null)
            {
                mCommon.ShowMessageBox(aWhat + " failed", lError);
            }
        }

        private void uxCreateUser_Click(object sender, EventArgs e)
        {
            RunStep("Create user and group", (aPassword, aStatus) =>
            {
                var lDirectory = new PdActiveDirectory();
                string lDescription = mCommon.ApplicationName + " (" + mCommon.FullInstanceName + ")";
                // Only the group is looked up first; CreateLocalUser is called on every run. The
                // user joins the group before the rights are set, and the rights go to the group,
                // not to the user.
                if (!lDirectory.GroupExists(mCommon.InstanceUserGroupName))
                {
                    lDirectory.CreateLocalUserGroup(mCommon.InstanceUserGroupName, lDescription);
                }
                lDirectory.CreateLocalUser(mCommon.InstanceUserName, aPassword, lDescription);
                lDirectory.AddUserToGroup(mCommon.InstanceUserName, mCommon.InstanceUserGroupName);
                lDirectory.AddDirectorySecurity(mCommon.ProgramData, mCommon.InstanceUserGroupName, FileSystemRights.Modify, AccessControlType.Allow);
                lDirectory.AddDirectorySecurity(mCommon.ProgramFiles, mCommon.InstanceUserGroupName, FileSystemRights.ReadAndExecute, AccessControlType.Allow);
            });
        }

        private void uxConfigureIis_Click(object sender, EventArgs e)
        {
            RunStep("Configure IIS", (aPassword, aStatus) =>
            {
                var lIis = new PdIisManager();
                string lSite = mCommon.InstanceSiteName;

                // A pool, site or application is created only when its lookup returns null, but
                // the set-up calls after each lookup run on every click, so a second run reapplies
                // the settings without adding entries. The site must be added before its
                // Applications are read, since Sites[lSite] is null until then.
                if (lIis.ApplicationPools[mCommon.InstanceAppPoolName] == null)
                {
                    lIis.AddNewApplicationPool(mCommon.InstanceAppPoolName, aStatus);
                }
                lIis.SetUpApplicationPool(mCommon.InstanceAppPoolName, mCommon.InstanceUserName, aPassword, aStatus);
                if (lIis.Sites[lSite] == null)
                {
                    lIis.AddNewSite(lSite, mCommon.PubFolder, aStatus);
                }
                if (lIis.Sites[lSite].Applications[mCommon.InstanceAppName] == null)
                {
                    lIis.AddNewApplication(lSite, mCommon.InstanceAppName, mCommon.IsapiFolder, aStatus);
                }
                lIis.AttachSiteToApplicationPool(lSite, mCommon.InstanceAppName, mCommon.InstanceAppPoolName, aStatus);
                lIis.SetApplicationUser(lSite, mCommon.InstanceAppName, mCommon.InstanceUserName, aPassword, aStatus);
                lIis.VerifyDllAllowed(mCommon.ApplicationName, mCommon.IsapiFolder + @"\" + mCommon.DllFileName, mCommon.FullInstanceName, aStatus);
                lIis.CreateISAPIHandler(lSite, mCommon.InstanceName, mCommon.InstanceAppName, mCommon.FullInstanceName, mCommon.IsapiFolder, mCommon.DllFileName, aStatus);
                lIis.VerifyDefaultDocument(lSite, mCommon.InstanceAppName, mCommon.DllFileName, aStatus);
                lIis.VerifyVirtualFolders(lSite, mCommon.InstanceAppName, mCommon.VirtualFolders, aStatus);
                lIis.VerifyMimeTypes(lSite, mCommon.InstanceAppName, mCommon.MimeEntries, aStatus);
                lIis.SetMaxAllowedContentLength(lSite, int.MaxValue, aStatus);
                lIis.SetServerRuntimeValues(lSite, int.MaxValue, int.MaxValue, aStatus);

                // GIS services
                if (lIis.ApplicationPools[mCommon.InstanceAppPoolNameGis] == null)
                {
                    lIis.AddNewApplicationPool(mCommon.InstanceAppPoolNameGis, aStatus);
                }
                // Unlike the instance pool, the GIS pool is given an empty user name and password.
                lIis.SetUpApplicationPool(mCommon.InstanceAppPoolNameGis, string.Empty, string.Empty, aStatus, false);
                // The GIS folders go on the site root "/", not on the instance application.
                lIis.VerifyVirtualFolders(lSite, "/", mCommon.GisVirtualFolders, aStatus);
                if (lIis.Sites[lSite].Applications[mCommon.AppNameEndGis] == null)
                {
                    lIis.AddNewApplication(lSite, mCommon.AppNameEndGis, mCommon.GisPdGisServicesFolder, aStatus);
                }
                lIis.AttachSiteToApplicationPool(lSite, mCommon.AppNameEndGis, mCommon.InstanceAppPoolNameGis, aStatus);
            });
        }

        private void uxClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
