// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which needs IIS and is
// served by no registry here. It holds only what VelvoMex.Windows.PdIisManager calls, and keeps the
// configuration in one XML file laid out as IIS keeps applicationHost.config. The file's path is
// taken from APPLICATIONHOST_CONFIG, else <CommonApplicationData>/inetsrv/applicationHost.config.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Only Integrated exists here; the library's enum also has Classic.
    /// </summary>
    public enum ManagedPipelineMode { Integrated }

    /// <summary>
    /// Only SpecificUser exists here; the library also has LocalSystem, LocalService,
    /// NetworkService and ApplicationPoolIdentity.
    /// </summary>
    public enum ProcessModelIdentityType { SpecificUser }

    public class ServerManager : IDisposable
    {
        private readonly string mPath;
        private readonly XDocument mDocument;

        /// <summary>
        /// Loads the file as it is now; a missing file is an empty configuration. Edits stay in
        /// memory until CommitChanges.
        /// </summary>
        public ServerManager()
        {
            mPath = Environment.GetEnvironmentVariable("APPLICATIONHOST_CONFIG") ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "inetsrv", "applicationHost.config");
            mDocument = File.Exists(mPath) ? XDocument.Load(mPath) : new XDocument(new XElement("configuration"));
        }

        public SiteCollection Sites => new SiteCollection(ConfigurationElement.Descend(mDocument.Root, "system.applicationHost/sites"));

        public ApplicationPoolCollection ApplicationPools => new ApplicationPoolCollection(ConfigurationElement.Descend(mDocument.Root, "system.applicationHost/applicationPools"));

        public void CommitChanges()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mPath)));
            mDocument.Save(mPath);
        }

        /// <summary>
        /// Holds no handle, only the loaded document, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(mDocument.Root);
        }

        public Configuration GetWebConfiguration(string aSiteName)
        {
            return GetWebConfiguration(aSiteName, "/");
        }

        /// <summary>
        /// Sections of a site or path are kept under location "site/path", "site" for its root.
        /// </summary>
        public Configuration GetWebConfiguration(string aSiteName, string aVirtualPath)
        {
            // The library reads and writes the web.config under the site's path, but this stub
            // keeps such sections in a location element of the one file. For site "Default" and
            // path "/app/", the location path is "Default/app".
            string lLocationPath = (aSiteName + "/" + aVirtualPath.Trim('/')).TrimEnd('/');
            XElement lLocation = mDocument.Root.Elements("location").FirstOrDefault(aLocation => (string)aLocation.Attribute("path") == lLocationPath);
            if (lLocation == null)
            {
                lLocation = new XElement("location", new XAttribute("path", lLocationPath));
                mDocument.Root.Add(lLocation);
            }
            return new Configuration(lLocation);
        }
    }

    public class Configuration
    {
        private readonly XElement mRoot;

        internal Configuration(XElement aRoot)
        {
            mRoot = aRoot;
        }

        public ConfigurationSection GetSection(string aSectionPath)
        {
            return new ConfigurationSection(ConfigurationElement.Descend(mRoot, aSectionPath));
        }

        public SectionGroup RootSectionGroup => new SectionGroup(ConfigurationElement.Descend(mRoot, "configSections"));
    }

    /// <summary>
    /// A group of section declarations in configSections. IIS declares every one of its sections,
    /// so a declaration that the file lacks is written when it is first asked for.
    /// </summary>
    public class SectionGroup
    {
        private readonly XElement mElement;

        internal SectionGroup(XElement aElement)
        {
            mElement = aElement;
        }

        public DeclarationCollection<SectionGroup> SectionGroups => new DeclarationCollection<SectionGroup>(mElement, "sectionGroup", aElement => new SectionGroup(aElement));

        public DeclarationCollection<SectionDefinition> Sections => new DeclarationCollection<SectionDefinition>(mElement, "section", aElement => new SectionDefinition(aElement));
    }

    public class DeclarationCollection<T>
    {
        private readonly XElement mParent;
        private readonly string mTag;
        private readonly Func<XElement, T> mWrap;

        internal DeclarationCollection(XElement aParent, string aTag, Func<XElement, T> aWrap)
        {
            mParent = aParent;
            mTag = aTag;
            mWrap = aWrap;
        }

        public T this[string aName]
        {
            get
            {
                XElement lElement = mParent.Elements(mTag).FirstOrDefault(aElement => (string)aElement.Attribute("name") == aName);
                if (lElement == null)
                {
                    lElement = new XElement(mTag, new XAttribute("name", aName));
                    mParent.Add(lElement);
                }
                return mWrap(lElement);
            }
        }
    }

    public class SectionDefinition
    {
        private readonly XElement mElement;

        internal SectionDefinition(XElement aElement)
        {
            mElement = aElement;
        }

        public string OverrideModeDefault
        {
            set { mElement.SetAttributeValue("overrideModeDefault", value); }
        }
    }

    /// <summary>
    /// One XML element. Attribute values are kept as text; one never written reads as null, or as
    /// IIS's default for the few that PdIisManager reads.
    /// </summary>
    public class ConfigurationElement
    {
        private static readonly Dictionary<string, string> iDefaults = new Dictionary<string, string>
        {
            { "virtualDirectory/userName", "" },
            { "virtualDirectory/password", "" },
            { "requestLimits/maxAllowedContentLength", "30000000" },
            { "serverRuntime/uploadReadAheadSize", "49152" },
            { "serverRuntime/maxRequestEntityAllowed", "4294967295" },
        };

        // The tag of the items in an element's default collection, "add" where not named here.
        private static readonly Dictionary<string, string> iItemTags = new Dictionary<string, string>
        {
            { "sites", "site" },
            { "site", "application" },
            { "application", "virtualDirectory" },
            { "staticContent", "mimeMap" },
        };

        internal ConfigurationElement(XElement aElement)
        {
            Element = aElement;
        }

        internal XElement Element { get; }

        public string ElementTagName => Element.Name.LocalName;

        public ConfigurationAttributeCollection Attributes => new ConfigurationAttributeCollection(this);

        public object this[string aName]
        {
            get { return GetAttributeValue(aName); }
            set { SetAttributeValue(aName, value); }
        }

        public object GetAttributeValue(string aName)
        {
            string lDefault;
            iDefaults.TryGetValue(ElementTagName + "/" + aName, out lDefault);
            // Values come back as strings, defaults included, where the library returns them typed
            // by the IIS schema, for example maxAllowedContentLength as a number.
            return (string)Element.Attribute(aName) ?? lDefault;
        }

        public void SetAttributeValue(string aName, object aValue)
        {
            Element.SetAttributeValue(aName, aValue is bool ? XmlConvert.ToString((bool)aValue) : Convert.ToString(aValue, CultureInfo.InvariantCulture));
        }

        public ConfigurationElement GetChildElement(string aName)
        {
            return new ConfigurationElement(Descend(Element, aName));
        }

        public ConfigurationElementCollection GetCollection()
        {
            string lItemTag;
            return new ConfigurationElementCollection(Element, iItemTags.TryGetValue(ElementTagName, out lItemTag) ? lItemTag : "add");
        }

        public ConfigurationElementCollection GetCollection(string aName)
        {
            return GetChildElement(aName).GetCollection();
        }

        /// <summary>
        /// Follows a '/'-separated path of child elements, adding those that are missing.
        /// </summary>
        internal static XElement Descend(XElement aElement, string aPath)
        {
            foreach (string lName in aPath.Split('/'))
            {
                XElement lChild = aElement.Element(lName);
                if (lChild == null)
                {
                    lChild = new XElement(lName);
                    aElement.Add(lChild);
                }
                aElement = lChild;
            }
            return aElement;
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement aElement) : base(aElement)
        {
        }
    }

    public class ConfigurationAttribute
    {
        private readonly ConfigurationElement mElement;
        private readonly string mName;

        internal ConfigurationAttribute(ConfigurationElement aElement, string aName)
        {
            mElement = aElement;
            mName = aName;
        }

        public object Value
        {
            get { return mElement.GetAttributeValue(mName); }
            set { mElement.SetAttributeValue(mName, value); }
        }
    }

    public class ConfigurationAttributeCollection
    {
        private readonly ConfigurationElement mElement;

        internal ConfigurationAttributeCollection(ConfigurationElement aElement)
        {
            mElement = aElement;
        }

        public ConfigurationAttribute this[string aName] => new ConfigurationAttribute(mElement, aName);
    }

    /// <summary>
    /// The child elements with one tag. A lookup by key that finds nothing returns null, removing
    /// null throws, and adding a key that is already there throws.
    /// </summary>
    public class ConfigurationElementCollectionBase<T> : IEnumerable<T> where T : ConfigurationElement
    {
        private readonly XElement mParent;
        private readonly string mTag;
        private readonly string mKey;
        private readonly Func<XElement, T> mWrap;

        internal ConfigurationElementCollectionBase(XElement aParent, string aTag, string aKey, Func<XElement, T> aWrap)
        {
            mParent = aParent;
            mTag = aTag;
            mKey = aKey;
            mWrap = aWrap;
        }

        public T this[string aKey] => this.FirstOrDefault(aItem => string.Equals((string)aItem.Element.Attribute(mKey), aKey, StringComparison.OrdinalIgnoreCase));

        public void Remove(T aItem)
        {
            if (aItem == null)
                throw new ArgumentNullException(nameof(aItem));
            aItem.Element.Remove();
        }

        public void Clear()
        {
            mParent.Elements(mTag).Remove();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mParent.Elements(mTag).Select(mWrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal T AddItem(string aKey, params object[] aContent)
        {
            if (this[aKey] != null)
                throw new InvalidOperationException("Cannot add duplicate collection entry with key '" + aKey + "'");
            var lElement = new XElement(mTag, new XAttribute(mKey, aKey), aContent);
            mParent.Add(lElement);
            return mWrap(lElement);
        }
    }

    public class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        private readonly XElement mParent;

        internal ConfigurationElementCollection(XElement aParent, string aItemTag)
            : base(aParent, aItemTag, "name", aElement => new ConfigurationElement(aElement))
        {
            mParent = aParent;
        }

        public ConfigurationElement CreateElement(string aTagName)
        {
            return new ConfigurationElement(new XElement(aTagName));
        }

        public void Add(ConfigurationElement aElement)
        {
            // No duplicate check here, unlike the library's Add, which throws for a key already in
            // the collection.
            mParent.Add(aElement.Element);
        }

        public void AddAt(int aIndex, ConfigurationElement aElement)
        {
            List<XElement> lItems = mParent.Elements(aElement.ElementTagName).ToList();
            if (aIndex < lItems.Count)
                lItems[aIndex].AddBeforeSelf(aElement.Element);
            else
                mParent.Add(aElement.Element);
        }
    }

    public class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XElement aSites) : base(aSites, "site", "name", aElement => new Site(aElement))
        {
        }

        /// <summary>
        /// The new site gets its root application "/", with virtual directory "/" on the folder,
        /// and one binding.
        /// </summary>
        public Site Add(string aName, string aProtocol, string aBindingInformation, string aPhysicalPath)
        {
            // No id attribute is written, while the library gives each new site a numeric id.
            Site lSite = AddItem(aName, new XElement("bindings",
                new XElement("binding", new XAttribute("protocol", aProtocol), new XAttribute("bindingInformation", aBindingInformation))));
            lSite.Applications.Add("/", aPhysicalPath);
            return lSite;
        }
    }

    public class Site : ConfigurationElement
    {
        internal Site(XElement aElement) : base(aElement)
        {
        }

        public string Name => (string)Element.Attribute("name");

        public ApplicationCollection Applications => new ApplicationCollection(Element);
    }

    public class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(XElement aSite) : base(aSite, "application", "path", aElement => new Application(aElement))
        {
        }

        public Application Add(string aPath, string aPhysicalPath)
        {
            Application lApplication = AddItem(aPath);
            lApplication.VirtualDirectories.Add("/", aPhysicalPath);
            return lApplication;
        }
    }

    public class Application : ConfigurationElement
    {
        internal Application(XElement aElement) : base(aElement)
        {
        }

        public string ApplicationPoolName
        {
            set { Element.SetAttributeValue("applicationPool", value); }
        }

        public VirtualDirectoryCollection VirtualDirectories => new VirtualDirectoryCollection(Element);
    }

    public class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(XElement aApplication) : base(aApplication, "virtualDirectory", "path", aElement => new VirtualDirectory(aElement))
        {
        }

        public VirtualDirectory Add(string aPath, string aPhysicalPath)
        {
            return AddItem(aPath, new XAttribute("physicalPath", aPhysicalPath));
        }
    }

    public class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XElement aElement) : base(aElement)
        {
        }

        public string PhysicalPath => (string)Element.Attribute("physicalPath");
    }

    public class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement aPools) : base(aPools, "add", "name", aElement => new ApplicationPool(aElement))
        {
        }

        public ApplicationPool Add(string aName)
        {
            return AddItem(aName);
        }
    }

    /// <summary>
    /// Typed views on the attributes of a pool and of its child elements.
    /// </summary>
    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement aElement) : base(aElement)
        {
        }

        public string Name => (string)Element.Attribute("name");

        public string ManagedRuntimeVersion
        {
            get { return (string)Element.Attribute("managedRuntimeVersion"); }
            set { SetAttributeValue("managedRuntimeVersion", value); }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            // Without the attribute, Enum.Parse throws here, and so do the casts in the bool
            // getters below. The library returns the schema defaults instead: Integrated, false
            // for enable32BitAppOnWin64 and true for autoStart.
            get { return (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), (string)Element.Attribute("managedPipelineMode")); }
            set { SetAttributeValue("managedPipelineMode", value); }
        }

        public bool Enable32BitAppOnWin64
        {
            get { return (bool)Element.Attribute("enable32BitAppOnWin64"); }
            set { SetAttributeValue("enable32BitAppOnWin64", value); }
        }

        public bool AutoStart
        {
            get { return (bool)Element.Attribute("autoStart"); }
            set { SetAttributeValue("autoStart", value); }
        }

        public ProcessModel ProcessModel => new ProcessModel(Descend(Element, "processModel"));

        public Recycling Recycling => new Recycling(Descend(Element, "recycling"));
    }

    public class ProcessModel : ConfigurationElement
    {
        internal ProcessModel(XElement aElement) : base(aElement)
        {
        }

        public TimeSpan IdleTimeout
        {
            // With no idleTimeout attribute, TimeSpan.Parse throws here; the library gives twenty
            // minutes.
            get { return TimeSpan.Parse((string)Element.Attribute("idleTimeout"), CultureInfo.InvariantCulture); }
            set { SetAttributeValue("idleTimeout", value); }
        }

        public string UserName
        {
            get { return (string)Element.Attribute("userName"); }
            set { SetAttributeValue("userName", value); }
        }

        public ProcessModelIdentityType IdentityType
        {
            set { SetAttributeValue("identityType", value); }
        }

        public string Password
        {
            // Kept as plain text, whereas IIS stores this password encrypted.
            set { SetAttributeValue("password", value); }
        }
    }

    public class Recycling : ConfigurationElement
    {
        internal Recycling(XElement aElement) : base(aElement)
        {
        }

        public bool DisallowOverlappingRotation
        {
            // Throws when the attribute is missing, where the library returns false.
            get { return (bool)Element.Attribute("disallowOverlappingRotation"); }
            set { SetAttributeValue("disallowOverlappingRotation", value); }
        }

        public PeriodicRestart PeriodicRestart => new PeriodicRestart(Descend(Element, "periodicRestart"));
    }

    public class PeriodicRestart : ConfigurationElement
    {
        internal PeriodicRestart(XElement aElement) : base(aElement)
        {
        }

        public TimeSpan Time
        {
            set { SetAttributeValue("time", value); }
        }

        public ScheduleCollection Schedule => new ScheduleCollection(Descend(Element, "schedule"));
    }

    public class ScheduleCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ScheduleCollection(XElement aSchedule) : base(aSchedule, "add", "value", aElement => new ConfigurationElement(aElement))
        {
        }

        public ConfigurationElement Add(TimeSpan aTime)
        {
            return AddItem(aTime.ToString());
        }
    }
}
