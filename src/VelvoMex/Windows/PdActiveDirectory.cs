/*
 * Manages local Windows accounts and file-system permissions. It creates local groups and users
 * through one WinNT directory entry bound to the local computer, and it can also check for a group
 * or add a user to a group. Other methods add access rules to folder and file ACLs. Each public
 * operation wraps a failure in a new Exception whose message names the step and whose inner
 * exception is the cause, so CleanedException can flatten the chain into one line.
 */
using System;
using System.Linq;
using System.DirectoryServices;
using System.IO;

namespace VelvoMex.Windows
{
    public class PdActiveDirectory
    {
        public PdActiveDirectory()
        {
            // The WinNT provider path names the local machine by its current name. Every account
            // method works under this entry's Children, so every account created or found is local
            // to this computer.
            mActiveDirectory = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
        }

        /// <summary>
        /// Walks the InnerException chain from the outermost exception inward and joins each
        /// message with " | ". For example, a failure in CreateLocalUser becomes "CreateLocalUser |
        /// Create User | &lt;cause&gt;". aException must not be null, since its Message is read
        /// first.
        /// </summary>
        public static string CleanedException(Exception aException)
        {
            var currentException = aException;
            var exceptionMessage = aException.Message;
            while (currentException.InnerException != null)
            {
                currentException = currentException.InnerException;
                exceptionMessage += " | " + currentException.Message;
            }
            return exceptionMessage;
        }

        DirectoryEntry mActiveDirectory;

        public void CreateLocalUserGroup(String aGroupName, String aDescription)
        {
            try
            {
                //create new local group on local machine
                DirectoryEntry NewGroup = mActiveDirectory.Children.Add(aGroupName, "group");

                //set properties for local group machine
                NewGroup.Invoke("Put", new object[] { "Description", aDescription });
                // The group exists only after CommitChanges; Add and Put just stage it on the new
                // entry.
                NewGroup.CommitChanges();
                NewGroup.Dispose();
            }
            catch (Exception ex)
            {
                // The provider's exception stays as InnerException, so CleanedException still
                // shows it after the method name.
                throw new Exception("CreateLocalUserGroup", ex);
            }
        }

        public void CreateLocalUser(String aUserName, String aUserPassword, String aDescription)
        {
            try
            {
                // The inner handler tags a failure "Create User" and the outer one adds
                // "CreateLocalUser", so every error from this method carries two wrapper levels
                // above the cause.
                try
                {
                    //create new local user on local machine
                    DirectoryEntry AD = mActiveDirectory.Children.Add(aUserName, "user");

                    //set properties for local user on local machine
                    AD.Invoke("SetPassword", new object[] { aUserPassword });
                    AD.Invoke("Put", new object[] { "Description", aDescription });

                    //Get default local user flags
                    int flags = 0;
                    // The WinNT provider keeps them in UserFlags; if it is null the flags start from
                    // zero.
                    if (AD.Properties["UserFlags"].Value != null)
                    {
                        // Reading the existing value first means the OR below keeps any flags
                        // already set and only adds the two bits.
                        flags = (int)AD.Properties["UserFlags"].Value;
                    }

                    //configure local user flags

                    // Disable password expiry for this user and prevent the user from changing the password
                    AD.Properties["UserFlags"].Value = flags | 0x10000 | 0x0040;

                    AD.CommitChanges();
                    AD.Dispose();
                }
                catch (Exception e)
                {
                    throw new Exception("Create User", e);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CreateLocalUser", ex);
            }
        }

        public bool GroupExists(string aGroupName)
        {
            try
            {
                // Find throws when no such group exists. Because every exception is caught, a
                // failure to reach the provider also reports false.
                mActiveDirectory.Children.Find(aGroupName, "group").Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void AddUserToGroup(String aUserName, string aGroupName)
        {
            DirectoryEntry AD, Group;
            // Each lookup is wrapped separately so the message says whether the user or the group
            // could not be found.
            try
            {
                AD = mActiveDirectory.Children.Find(aUserName, "user");
            }
            catch (Exception e)
            {
                throw new Exception("Find User", e);
            }

            try
            {
                Group = mActiveDirectory.Children.Find(aGroupName, "group");
            }
            catch (Exception e)
            {
                throw new Exception("Find Group", e);
            }

            try
            {
                // The WinNT group's Add method takes the member's ADsPath, here the found user's
                // path. CommitChanges writes the membership.
                Group.Invoke("Add", new object[] { AD.Path.ToString() });
                Group.CommitChanges();
                Group.Dispose();
                AD.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("AddUserToGroup", ex);
            }
        }

        /// <summary>
        /// Applies dSecurity to dInfo, visits its files, then recurses depth-first into each
        /// subdirectory with the same security object and callback. The callback runs once per
        /// directory, after its ACL is set, and once per file, with "Setting security on:" plus the
        /// full path. aCallback must not be null.
        /// </summary>
        static void ReplaceAllDescendantPermissionsFromObject(System.IO.DirectoryInfo dInfo, System.Security.AccessControl.DirectorySecurity dSecurity, SetStatusCallback aCallback)
        {
            dInfo.SetAccessControl(dSecurity);
            aCallback("Setting security on:" + dInfo.FullName);

            foreach (var file in dInfo.GetFiles())
            {
                aCallback("Setting security on:" + file.FullName);
                var fsecurity = file.GetAccessControl();
                fsecurity.SetAccessRuleProtection(false, true);
            }

            dInfo.GetDirectories().ToList().ForEach(d =>
                ReplaceAllDescendantPermissionsFromObject(d, dSecurity, aCallback)
            );
        }

        /// <summary>
        /// Add the specified account with the specified rights and AccessControlType to the DACL for the specified folder
        /// </summary>
        public void AddDirectorySecurity(string aDirectory, string aAccount, System.Security.AccessControl.FileSystemRights aRights, System.Security.AccessControl.AccessControlType aControlType)
        {
            try
            {
                var di = new DirectoryInfo(aDirectory);
                // The ACL is read, changed and written back. The new rule has no effect on disk
                // until SetAccessControl runs.
                var dSecurity = di.GetAccessControl();

                dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(aAccount, aRights,
                    // Inheritance flags
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    // Propagation flag -- InheritOnly means no permissions are applied to the folder provided in the aDirectory param, only to its descendants
                    System.Security.AccessControl.PropagationFlags.InheritOnly,
                    // Allow or Deny the rights
                    aControlType));

                di.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                throw new Exception("AddDirectorySecurity", ex);
            }
        }

        /// <summary>
        /// Add the specified account with the specified rights and AccessControlType to the DACL for the specified file
        /// </summary>
        public void AddFileSecurity(string aFolderName, string aFileName, string aAccount, System.Security.AccessControl.FileSystemRights aRights, System.Security.AccessControl.AccessControlType aControlType)
        {
            // The path is built before the try so the wrapper message can name it; for example,
            // folder C:\Data and file a.txt give C:\Data\a.txt.
            string fullpath = aFolderName + "\\" + aFileName;
            try
            {
                var fileInfo = new FileInfo(fullpath);
                var fileSecurity = fileInfo.GetAccessControl();
                fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(aAccount, aRights, aControlType));
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (Exception ex)
            {
                throw new Exception("AddFileSecurity to " + fullpath, ex);
            }
        }

        public delegate void SetStatusCallback(string aStatus);
    }
}
