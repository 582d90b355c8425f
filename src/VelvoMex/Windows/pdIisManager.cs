/*
 * Wraps one Microsoft.Web.Administration ServerManager and applies IIS setup steps through it:
 * creating and deleting sites, application pools and applications, allowing and mapping an ISAPI
 * DLL, and adjusting request limits, default documents, MIME maps, virtual directories and pool
 * identities. Each public step takes a status list and appends a capitalised heading, then lines
 * marked "*" for context, "+" for a change written and "=" for something already present, so a
 * caller can show a log of the whole run. The Verify and Set steps read the current value first
 * and write and call CommitChanges only when it differs, so repeating them leaves the
 * configuration as it was. Many steps rethrow failures wrapped in an exception whose message names
 * the step, keeping the cause as InnerException.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Web.Administration;

namespace VelvoMex.Windows
{
    public class PdIisManager
    {
        /// <summary>
        /// The one configuration session that every method reads and commits through; ReLoad
        /// replaces it, so it cannot be readonly.
        /// </summary>
        private ServerManager mServerManager;

        public PdIisManager()
        {
            mServerManager = new ServerManager();
        }

        /// <summary>
        /// Collections and elements taken from Sites or ApplicationPools before this call belong to
        /// the disposed instance; read the properties again afterwards to see the reloaded
        /// configuration.
        /// </summary>
        public void ReLoad()
        {
            mServerManager.Dispose();
            mServerManager = new ServerManager();   // No way to refresh
        }
        /// <summary>
        /// Exposes the live collection of the current ServerManager, so edits a caller makes to it
        /// are saved only by a later CommitChanges in one of the methods here.
        /// </summary>
        public SiteCollection Sites
        {
            get { return mServerManager.Sites; }
        }
        public ApplicationPoolCollection ApplicationPools
        {
            get { return mServerManager.ApplicationPools; }
        }
        public void AddNewSite(string aName, string aFolder, List<string> aStatus)
        {
            aStatus.Add("NEW SITE");
            try
            {
                // The binding "*:80:" means all IP addresses, port 80 and no host name; aFolder
                // becomes the physical path of the site's root application.
                mServerManager.Sites.Add(aName, "http", "*:80:", aFolder);
                mServerManager.CommitChanges();
                aStatus.Add("+ Name: (" + aName + ")");
                aStatus.Add("+ Protocol: (http), binding: (*:80:)");
            }
            catch (System.Exception e)
            {
                throw new System.Exception("AddNewSite", e);
            }
        }
        public void DeleteSite(string aName, List<string> aStatus)
        {
            aStatus.Add("DELETE SITE");
            try
            {
                // The "+" line is added only after the removal is committed, so a heading without
                // it in the status marks where the step failed.
                Site lSite = mServerManager.Sites[aName];
                mServerManager.Sites.Remove(lSite);
                mServerManager.CommitChanges();
                aStatus.Add("+ Name: (" + aName + ")");
            }
            catch (System.Exception e)
            {
                throw new System.Exception("DeleteSite", e);
            }
        }

        /// <summary>
        /// Ensures the server-wide ISAPI and CGI restriction list in applicationHost.config has an
        /// entry for aDLLPath. An entry counts as present when its path matches, whatever its
        /// allowed flag or group; otherwise a new add element is appended with groupId aName,
        /// allowed true and the description, then committed.
        /// </summary>
        public void VerifyDllAllowed(string aName, string aDLLPath, string aDescription, List<string> aStatus)
        {
            aStatus.Add("NEW ISAPI CGI RESTRICTION");
            Configuration lConfig = mServerManager.GetApplicationHostConfiguration();
            ConfigurationSection lConfigurationSection = lConfig.GetSection("system.webServer/security/isapiCgiRestriction");
            ConfigurationElementCollection lCollection = lConfigurationSection.GetCollection();
            aStatus.Add("* Section: (system.webServer/security/isapiCgiRestriction)");
            // The path attribute is compared as an exact string, so a path differing only in
            // letter case or by a trailing backslash is treated as new and added.
            bool found = lCollection.Any(aConfigurationElement =>
                aConfigurationElement.Attributes["path"].Value.Equals(aDLLPath));
            if (found)
            {
                aStatus.Add("= An element already exists that points to (" + aDLLPath + ")");
            }
            else
            {
                ConfigurationElement lElem = lCollection.CreateElement("add");
                lElem["groupId"] = aName;
                lElem["path"] = aDLLPath;
                lElem["allowed"] = true;
                lElem["description"] = aDescription;
                lCollection.Add(lElem);
                mServerManager.CommitChanges();
                aStatus.Add(string.Format("+ GroupId: ({0})", lElem["groupId"]));
                aStatus.Add(string.Format("+ Path=({0})", lElem["path"]));
                aStatus.Add(string.Format("+ Allowed=({0})", lElem["allowed"]));
                aStatus.Add(string.Format("+ Description=({0})", lElem["description"]));
            }
        }

        /// <summary>
        /// Adds a handler mapping at the site and virtual path so that requests for the file name
        /// aDLLFN run through IsapiModule with the DLL at aDLLPath\aDLLFN; aInstance appears only
        /// in status and error text. Each stage has its own try, so the inner exception names the
        /// stage (for example "GetCollection()"), and the outer catch wraps that again with
        /// lContext, giving a chain of call, stage and original cause.
        /// </summary>
        public void CreateISAPIHandler(string aSiteName, string aInstance, string aVirtualPath, string aHandlerName, string aDLLPath, string aDLLFN, List<string> aStatus)
        {
            aStatus.Add("ADD ISAPI HANDLER");
            string lContext = "(SiteName=" + aSiteName + ", Instance=" + aInstance + ", VirtualPath=" + aVirtualPath + ", Handler=" + aHandlerName + ", DllPath=" + aDLLPath + ")";
            try
            {
                Configuration lConfig;
                try
                {
                    lConfig = mServerManager.GetWebConfiguration(aSiteName, aVirtualPath);
                    aStatus.Add("* Site / Instance / Path: (" + aSiteName + " / " + aInstance + " / " + aVirtualPath + ")");
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("GetWebConfiguration()", e);
                }
                ConfigurationSection lConfigurationSection;
                try
                {
                    lConfigurationSection = lConfig.GetSection("system.webServer/handlers");
                    // accessPolicy is set on every call, before the existence check; Execute is
                    // included because the mapping added below demands requireAccess Execute,
                    // which IIS only serves when the policy allows it.
                    lConfigurationSection["accessPolicy"] = @"Read, Script, Execute";
                    aStatus.Add(@"* Set system.webServer/handlers/accessPolicy to (Read, Script, Execute)");
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("GetSection() and set accessPolicy", e);
                }
                ConfigurationElementCollection lCollection;
                try
                {
                    lCollection = lConfigurationSection.GetCollection();
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("GetCollection()", e);
                }
                bool found;
                try
                {
                    // Handlers are matched by name only, so an existing handler with that name is
                    // left untouched even if it points at a different DLL.
                    found = lCollection.Any(aConfigurationElement =>
                                            aConfigurationElement.Attributes["name"].Value.Equals(aHandlerName));
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Check Handler Exists", e);
                }

                if (found)
                {
                    aStatus.Add("= Handler: (" + aHandlerName + ") already exists");
                }
                else
                {
                    try
                    {
                        ConfigurationElement lElem = lCollection.CreateElement("add");
                        lElem["name"] = aHandlerName;
                        // path holds only the file name, so the mapping applies to requests for
                        // that name; scriptProcessor joins folder and name, e.g. "C:\app" and
                        // "x.dll" give "C:\app\x.dll", and a trailing backslash on aDLLPath would
                        // be doubled.
                        lElem["path"] = aDLLFN;
                        lElem["allowPathInfo"] = "true";
                        lElem["verb"] = @"*";
                        lElem["modules"] = @"IsapiModule";
                        lElem["scriptProcessor"] = aDLLPath + @"\" + aDLLFN;
                        lElem["resourceType"] = @"File";
                        lElem["requireAccess"] = @"Execute";
                        // bitness32 limits the mapping to 32-bit worker processes, which matches
                        // the Enable32BitAppOnWin64 setting that SetUpApplicationPool applies.
                        lElem["preCondition"] = @"bitness32";
                        lCollection.Add(lElem);
                        mServerManager.CommitChanges();
                        aStatus.Add(string.Format("+ name: ({0})", lElem["name"]));
                        aStatus.Add(string.Format("+ path: ({0})", lElem["path"]));
                        aStatus.Add(string.Format("+ allowPathInfo: ({0})", lElem["allowPathInfo"]));
                        aStatus.Add(string.Format("+ verb: ({0})", lElem["verb"]));
                        aStatus.Add(string.Format("+ modules: ({0})", lElem["modules"]));
                        aStatus.Add(string.Format("+ scriptProcessor: ({0})", lElem["scriptProcessor"]));
                        aStatus.Add(string.Format("+ resourceType: ({0})", lElem["resourceType"]));
                        aStatus.Add(string.Format("+ requireAccess: ({0})", lElem["requireAccess"]));
                        aStatus.Add(string.Format("+ preCondition: ({0})", lElem["preCondition"]));
                    }
                    catch (System.Exception e)
                    {
                        throw new System.Exception("Add Handler", e);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("CreateISAPIHandler" + lContext, e);
            }
        }
        /// <summary>
        /// Sets requestLimits/maxAllowedContentLength in the site's own configuration. It first
        /// unlocks the requestFiltering section by setting OverrideModeDefault to Allow in
        /// applicationHost.config and committing, because a section locked at server level cannot
        /// be changed at site level. That unlock is committed on every call, even when the length
        /// already matches.
        /// </summary>
        public void SetMaxAllowedContentLength(string aSiteName, int aLength, List<string> aStatus)
		{
            aStatus.Add("SET MAX ALLOWED CONTENT LENGTH");
            Configuration lConfig = mServerManager.GetApplicationHostConfiguration();
            SectionDefinition lRequestFiltering = lConfig.RootSectionGroup.SectionGroups["system.webServer"].SectionGroups["security"].Sections["requestFiltering"];
            lRequestFiltering.OverrideModeDefault = "Allow";
            mServerManager.CommitChanges();
            aStatus.Add("* Section: (system.webServer/security/requestFiltering) Set OverrideModeDefault to (Allow).");
		    Configuration lWebConfig = mServerManager.GetWebConfiguration(aSiteName);
		    ConfigurationSection lConfigurationSection = lWebConfig.GetSection("system.webServer/security/requestFiltering");
		    ConfigurationElement lConfigurationElement = lConfigurationSection.GetChildElement("requestLimits");
            // The stored value is converted to long and compared with the int argument; e.g.
            // stored 1048576 and aLength 1048576 match, so nothing more is written.
            long lCurrentValue = System.Convert.ToInt64(lConfigurationElement.GetAttributeValue("maxAllowedContentLength"));
		    if (lCurrentValue == aLength)
			{
                aStatus.Add(string.Format("= requestLimits/maxAllowedContentLength already set to ({0})", lCurrentValue));
		    }
			else
            {
                lConfigurationElement.SetAttributeValue("maxAllowedContentLength", aLength);
                mServerManager.CommitChanges();
                // The value is read back from the element after committing, so the status shows
                // what is now held rather than echoing the argument.
                aStatus.Add(string.Format("+ Set requestLimits/maxAllowedContentLength to ({0})", lConfigurationElement.GetAttributeValue("maxAllowedContentLength")));
            }
        }
		/// <summary>
		/// Follows the same order as SetMaxAllowedContentLength for system.webServer/serverRuntime:
		/// unlock at server level and commit, then update uploadReadAheadSize and
		/// maxRequestEntityAllowed at site level. Each attribute is compared and committed on its
		/// own, so one can be written while the other is reported as already set.
		/// </summary>
		public void SetServerRuntimeValues(string aSiteName, uint aUploadReadAheadSize, uint aMaxRequestEntityAllowed, List<string> aStatus)
        {
            aStatus.Add("SET SERVER RUNTIME PARAMETERS");
            Configuration lConfig = mServerManager.GetApplicationHostConfiguration();
            SectionDefinition lServerRuntime = lConfig.RootSectionGroup.SectionGroups["system.webServer"].Sections["serverRuntime"];
			lServerRuntime.OverrideModeDefault = "Allow";
			mServerManager.CommitChanges();
			aStatus.Add("* Section (system.webServer/serverRuntime) Set OverrideModeDefault to (Allow).");
			
			Configuration lWebConfig = mServerManager.GetWebConfiguration(aSiteName);
			ConfigurationSection lConfigurationSection = lWebConfig.GetSection("system.webServer/serverRuntime");
			// The uint arguments widen to long in these comparisons, so values above int.MaxValue
			// still compare correctly.
			long lCurrentValue = System.Convert.ToInt64(lConfigurationSection.GetAttributeValue("uploadReadAheadSize"));
			if (lCurrentValue == aUploadReadAheadSize)
			{
                aStatus.Add(string.Format("= uploadReadAheadSize already set to ({0})", lCurrentValue));
			}
			else
			{
				lConfigurationSection.SetAttributeValue("uploadReadAheadSize", aUploadReadAheadSize);
				mServerManager.CommitChanges();
  	        	aStatus.Add(string.Format("+ Set uploadReadAheadSize: ({0})", lConfigurationSection.GetAttributeValue("uploadReadAheadSize")));
			}

			lCurrentValue = System.Convert.ToInt64(lConfigurationSection.GetAttributeValue("maxRequestEntityAllowed"));
			if (lCurrentValue == aMaxRequestEntityAllowed)
			{
                aStatus.Add(string.Format("= maxRequestEntityAllowed already set to ({0})", lCurrentValue));
			}
			else
			{
				lConfigurationSection.SetAttributeValue("maxRequestEntityAllowed", aMaxRequestEntityAllowed);
				mServerManager.CommitChanges();
  	        	aStatus.Add(string.Format("+ Set maxRequestEntityAllowed: ({0})", lConfigurationSection.GetAttributeValue("maxRequestEntityAllowed")));
			}
        }
		
		/// <summary>
		/// Makes aFileName the first default document for the site and virtual path, unless the
		/// files list already contains it.
		/// </summary>
		public void VerifyDefaultDocument(string aSiteName, string aVirtualPath, string aFileName, List<string> aStatus)
		{
			aStatus.Add("SET DEFAULT DOCUMENT");
			Configuration lWebConfig = mServerManager.GetWebConfiguration(aSiteName, aVirtualPath);
			ConfigurationSection lConfigurationSection = lWebConfig.GetSection("system.webServer/defaultDocument");
			lConfigurationSection["enabled"] = true;
			aStatus.Add("* Section: (system.webServer/defaultDocument) Set enabled = true");
			aStatus.Add("* Site / Path: (" + aSiteName + aVirtualPath + ")");
			bool found = false;
			ConfigurationElementCollection lCollection = lConfigurationSection.GetCollection("files");
			foreach (ConfigurationElement lFile in lCollection)
            {
				// Names are compared case-insensitively, e.g. "Index.html" matches an existing
				// "index.html", so no entry differing only in case is added.
				if (aFileName.ToLower() == ((string)lFile["value"]).ToLower()) found = true;
            }
            if (found)
            {
                aStatus.Add("= (" + aFileName + ") already exists as default");
            }
            else
            {
                ConfigurationElement lElem = lCollection.CreateElement("add");
                lElem["value"] = aFileName;
                // AddAt(0) places the entry ahead of those already listed, so IIS tries this file
                // first.
                lCollection.AddAt(0, lElem);
                mServerManager.CommitChanges();
                aStatus.Add("+ Inserted (" + aFileName + ") as the first default document");
            }
		}
		
		/// <summary>
		/// Reports whether aExtension has a mimeMap entry at the site root or at aVirtualPath. For
		/// a path other than "/" it first calls itself with "/", so the recursion is only one level
		/// deep; e.g. "/app" checks "/" and reads "/app" only if the root has no entry. Only the
		/// extension is compared, not the mime type already mapped.
		/// </summary>
		public bool MimeTypeRegistered(string aSiteName, string aVirtualPath, string aExtension, string aMimeType)
		{
			bool lMimeFound = false;
			if (aVirtualPath != "/")
				lMimeFound = this.MimeTypeRegistered(aSiteName, "/", aExtension, aMimeType);
			if (!lMimeFound)
			{
				Configuration lWebConfig = mServerManager.GetWebConfiguration(aSiteName, aVirtualPath);
				ConfigurationSection lConfigurationSection = lWebConfig.GetSection("system.webServer/staticContent");
				ConfigurationElementCollection lCollection = lConfigurationSection.GetCollection();
                ConfigurationElement element = lCollection.FirstOrDefault(aMapEntry => 
					(string) aMapEntry.Attributes["fileExtension"].Value == aExtension);
				lMimeFound = element != null;
			}
			return lMimeFound;
		}
		
		/// <summary>
		/// Adds a mimeMap at aVirtualPath only when MimeTypeRegistered finds none there or at the
		/// site root, so an extension already mapped at the root is not repeated lower down; each
		/// new entry is committed on its own.
		/// </summary>
		public void VerifyMimeType(string aSiteName, string aVirtualPath, string aExtension, string aMimeType, List<string> aStatus)
		{
            if (MimeTypeRegistered(aSiteName, aVirtualPath, aExtension, aMimeType))
            {
                aStatus.Add("= Mime entry already exists for (" + aExtension + ")");
            }
            else
            {
                Configuration lWebConfig = mServerManager.GetWebConfiguration(aSiteName, aVirtualPath);
                ConfigurationSection lConfigurationSection = lWebConfig.GetSection("system.webServer/staticContent");
                ConfigurationElementCollection lCollection = lConfigurationSection.GetCollection();
                ConfigurationElement lMap = lCollection.CreateElement("mimeMap");
                lMap["fileExtension"] = aExtension;
                lMap["mimeType"] = aMimeType;
                lCollection.Add(lMap);
                mServerManager.CommitChanges();
                aStatus.Add("+ Added mime type: (" + aMimeType + ") for (" + aExtension + ")");
            }
        }
		
		/// <summary>
		/// Writes the heading once, then VerifyMimeType adds its "+" or "=" line per entry beneath
		/// it; an empty list leaves only the heading lines.
		/// </summary>
		public void VerifyMimeTypes(string aSiteName, string aApplicationPath, List<MimeEntry> aMimeEntries, List<string> aStatus)
		{
			aStatus.Add("SET MIME TYPES");
            aStatus.Add("* Section: (system.webServer/staticContent)");
			aStatus.Add("* Site / Path: (" + aSiteName + aApplicationPath + ")");
			foreach(MimeEntry lEntry in aMimeEntries)
			{
				VerifyMimeType(aSiteName, aApplicationPath, lEntry.Extension, lEntry.MimeType, aStatus);
			}
		}
		
		/// <summary>
		/// Returns the first element in aCollection whose tag name matches and whose attributes
		/// match every name/value pair in aKeyValues, or null when none does. aKeyValues alternates
		/// attribute name and expected value, so its length must be even; an odd length makes
		/// aKeyValues[i + 1] throw. Tag names and values compare case-insensitively after ToString,
		/// and an attribute whose value is null matches only a null expected value. With no pairs,
		/// the first element with the tag is returned.
		/// </summary>
		private static ConfigurationElement FindElement(ConfigurationElementCollection aCollection, string aElementTagName, params string[] aKeyValues)
        {
            foreach (ConfigurationElement element in aCollection) {
                if (string.Equals(element.ElementTagName, aElementTagName, System.StringComparison.OrdinalIgnoreCase)) {
                    bool match = true;
                    for (int i = 0; i < aKeyValues.Length; i += 2) {
                        object o = element.GetAttributeValue(aKeyValues[i]);
                        string value = null;
                        if (o != null) {
                            value = o.ToString();
                        }
                        if (!string.Equals(value, aKeyValues[i + 1], System.StringComparison.OrdinalIgnoreCase)) {
                            match = false;
                            break;
                        }
                    }
                    if (match) {
                        return element;
                    }
                }
            }
            return null;
        }
		
        /// <summary>
        /// Sets the user name and password on the root virtual directory ("/") of one application,
        /// walking applicationHost.config from the sites collection to the site by name, then its
        /// application by path, then that application's virtual directories. The password is
        /// written only together with a changed user name; when the name already matches, a
        /// different password is not applied.
        /// </summary>
        public void SetApplicationUser(string aSite, string aApplication, string aUserName, string aPassword, List<string> aStatus)
        {
            aStatus.Add("SET APPLICATION USER");
            try
            {
                Configuration lConfig = mServerManager.GetApplicationHostConfiguration();
                ConfigurationSection lSiteSection = lConfig.GetSection("system.applicationHost/sites");
                ConfigurationElementCollection lSiteCollection = lSiteSection.GetCollection();
                ConfigurationElement lSiteElem = FindElement(lSiteCollection, "site", "name", aSite);
                ConfigurationElementCollection lApplicationCollection = lSiteElem.GetCollection();
                ConfigurationElement lAppElem = FindElement(lApplicationCollection, "application", "path", aApplication);
                ConfigurationElementCollection lVirtualCollection = lAppElem.GetCollection();
                ConfigurationElement lVirtualElem = FindElement(lVirtualCollection, "virtualDirectory", "path", "/");
                aStatus.Add("* Application: (" + aApplication + ")");
                aStatus.Add("* Site: (" + aSite + ")");
                if (lVirtualElem.Attributes["userName"].Value.Equals(aUserName))
                {
                    aStatus.Add(string.Format("= UserName: ({0}) already set", lVirtualElem.Attributes["userName"].Value));
                }
                else
                {
                    lVirtualElem.Attributes["userName"].Value = aUserName;
                    lVirtualElem.Attributes["password"].Value = aPassword;
                    mServerManager.CommitChanges();
                    aStatus.Add(string.Format("+ Set userName: ({0})", lVirtualElem.Attributes["userName"].Value));
                    aStatus.Add("+ Set password: (***)");
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SetApplicationUser", e);
            }
        }
        public void AddNewApplication(string aSite, string aApplication, string aPath, List<string> aStatus)
        {
            aStatus.Add("ADD APPLICATION");
            try
            {
                // Applications.Add takes the application path first and its physical folder
                // second, so aApplication is the path (e.g. "/app") and aPath the folder.
                mServerManager.Sites[aSite].Applications.Add(aApplication, aPath);
                mServerManager.CommitChanges();
                aStatus.Add("+ Site / Path: (" + aSite + aPath + ")");
                aStatus.Add("+ Application: (" + aApplication + ")");
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Add New Application", e);
            }
        }

        /// <summary>
        /// An existing virtual directory is recognised by its physical folder compared
        /// case-insensitively, not by its alias, so a new alias for an already mapped folder is
        /// reported as existing and not added.
        /// </summary>
        private void VerifyVirtualDirectory(string aSite, string aApplication, string aVirtualName, string aPhysicalDir, List<string> aStatus)
        {
            try
            {
                bool exists = false;
                // Applications is indexed by application path, so aApplication must be a path such
                // as "/" or "/app".
                Microsoft.Web.Administration.Application lApp = mServerManager.Sites[aSite].Applications[aApplication];
                foreach(VirtualDirectory lDir in lApp.VirtualDirectories)
                {
                    if (lDir.PhysicalPath.ToLower() == aPhysicalDir.ToLower()) exists = true;
                }
                if (exists)
                {
                    aStatus.Add("= Virtual directory (" + aVirtualName + ") already exists");
                }
                else
                {
                    lApp.VirtualDirectories.Add(aVirtualName, aPhysicalDir);
                    mServerManager.CommitChanges();
                    aStatus.Add("+ Added virtual directory (" + aVirtualName + "=" + aPhysicalDir + ")");
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Add New Virtual Directory ", e);
            }
        }
		public void VerifyVirtualFolders(string aSiteName, string aApplicationPath, List<VirtualFolder> aFolders, List<string> aStatus)
		{
			aStatus.Add("ADD VIRTUAL FOLDERS");
			aStatus.Add("* Site / Path: (" + aSiteName + aApplicationPath + ")");
			foreach(VirtualFolder lFolder in aFolders)
			{
				// Each alias gets a leading "/" to form the virtual path, e.g. alias "images"
				// becomes "/images" under aApplicationPath.
				VerifyVirtualDirectory(aSiteName, aApplicationPath, @"/" + lFolder.Alias, lFolder.PhysicalFolder, aStatus);
			}
		}
		
		/// <summary>
		/// Configures an existing pool for .NET 4 in Integrated mode with 32-bit support,
		/// optionally applies the fixed start, idle and recycling settings, and optionally runs it
		/// under a local account. Every change waits for the single CommitChanges at the end, so a
		/// failure part way skips the commit here.
		/// </summary>
		public void SetUpApplicationPool(string aApplicationPoolName, string aUserName, string aPassword, List<string> aStatus, bool aUseCmSettings = true)
		{
			aStatus.Add("PREPARE APPLICATION POOL");
			try
			{
				aStatus.Add("* Pool name: (" + aApplicationPoolName + ")");
				ApplicationPool lPool = mServerManager.ApplicationPools[aApplicationPoolName];
				lPool.ManagedRuntimeVersion = @"v4.0";
				aStatus.Add("+ Set ManagedRuntimeVersion: (" + lPool.ManagedRuntimeVersion + ")");
				lPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
				aStatus.Add(string.Format("+ Set ManagedPipelineMode: ({0})", lPool.ManagedPipelineMode));
				lPool.Enable32BitAppOnWin64 = true;
				aStatus.Add(string.Format("+ Set Enable32BitAppOnWin64: ({0})", lPool.Enable32BitAppOnWin64));
				if (aUseCmSettings)
				{
					lPool.AutoStart = true;
					aStatus.Add(string.Format("+ Set AutoStart: ({0})", lPool.AutoStart));
					// TimeSpan(0, 360, 0) is 360 minutes, so the worker process shuts down after
					// six hours without requests.
					lPool.ProcessModel.IdleTimeout = new System.TimeSpan(0, 360, 0);
					aStatus.Add(string.Format("+ Set ProcessModel.IdleTimeout: ({0})", lPool.ProcessModel.IdleTimeout));
					lPool.Recycling.DisallowOverlappingRotation = true;
					aStatus.Add(string.Format("+ Set Recycling.DisallowoverlappingRotation: ({0})", lPool.Recycling.DisallowOverlappingRotation));
					// A zero PeriodicRestart.Time turns off recycling by elapsed time; the
					// schedule is then cleared and given one entry, so the pool recycles once a
					// day at 03:00.
					lPool.Recycling.PeriodicRestart.Time = new System.TimeSpan(0, 0, 0);
					aStatus.Add(string.Format("+ Set Recycling.PeriodicRestart.Time: ({0})", new System.TimeSpan(0, 0, 0)));
					lPool.Recycling.PeriodicRestart.Schedule.Clear();
					lPool.Recycling.PeriodicRestart.Schedule.Add(new System.TimeSpan(3, 0, 0));
					aStatus.Add(string.Format("+ Set Recycling.PeriodicRestart.Schedule: ({0})", new System.TimeSpan(3, 0, 0)));
				}
				// Only an empty string skips this branch; the account name gets the local machine
				// name as prefix, e.g. user "svc" on machine "HOST1" becomes "HOST1\svc".
				if (aUserName != string.Empty)
				{
					lPool.ProcessModel.UserName = System.Environment.MachineName + @"\" + aUserName;
					lPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
					lPool.ProcessModel.Password = aPassword;
					aStatus.Add("+ Set ProcessModelUserName: (" + lPool.ProcessModel.UserName + ") Password: (***)");
					aStatus.Add("+ Set IdentityType: (SpecificUser)");
				}
				else
					aStatus.Add("* No User Name sent");
				mServerManager.CommitChanges();
			}
			catch (System.Exception e)
			{
				throw new System.Exception("Set Up ApplicationPool", e);
			}
		}
		
		public void AddNewApplicationPool(string aApplicationPoolName, List<string> aStatus)
		{
			aStatus.Add("ADD APPLICATION POOL");
			try
			{
				mServerManager.ApplicationPools.Add(aApplicationPoolName);
			    mServerManager.CommitChanges();
			    aStatus.Add("+ Pool name: (" + aApplicationPoolName + ")");
			}
			catch (System.Exception e)
			{
				throw new System.Exception("Add New ApplicationPool", e);
			}
		}
		
		public void DeleteApplicationPool(string aApplicationPoolName, List<string> aStatus)
		{
			aStatus.Add("DELETE APPLICATION POOL");
			try
			{
				ApplicationPool lPool = mServerManager.ApplicationPools[aApplicationPoolName];
				if (lPool == null)
				{
					// This not-found exception is caught just below and wrapped again, so the
					// caller sees "Delete Application" with this message as InnerException.
					throw new System.Exception("DeleteApplicationPool - Application pool not found");
				}
				ApplicationPoolCollection lPoolCollection = mServerManager.ApplicationPools;
				lPoolCollection.Remove(lPool);
			    mServerManager.CommitChanges();
			    aStatus.Add("+ Pool name: (" + aApplicationPoolName + ")");
			}
			catch (System.Exception e)
			{
				throw new System.Exception("Delete Application", e);
			}
		}
		
		/// <summary>
		/// Assigns the application at aApplicationPath in aSite to the named pool. The status line
		/// is added before CommitChanges, so it appears even if the commit then fails, and lPool is
		/// looked up only to print its name.
		/// </summary>
		public void AttachSiteToApplicationPool(string aSite, string aApplicationPath, string aApplicationPool, List<string> aStatus)
		{
			aStatus.Add("ADD SITE TO APPLICATION POOL");
			try
			{
				Microsoft.Web.Administration.Application lApp = mServerManager.Sites[aSite].Applications[aApplicationPath];
				lApp.ApplicationPoolName = aApplicationPool;
				ApplicationPool lPool = mServerManager.ApplicationPools[aApplicationPool];
				aStatus.Add("+ Site: (" + mServerManager.Sites[aSite].Name + ") added to pool: (" + lPool.Name + ")");
				mServerManager.CommitChanges();
			}
			catch (System.Exception e)
			{
				throw new System.Exception("Attach Site To Application Pool", e);
			}
		}
	}
}
