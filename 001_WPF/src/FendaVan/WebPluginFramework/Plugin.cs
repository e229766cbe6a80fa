/*
 * Turns a module's XML definition file into a Plugin object. Parse reads the root element's
 * attributes, then walks its child sections (profiles, content files, assemblies, security, menus,
 * features, tiles) into a PluginExtra. Permission groups from the Security section are merged at
 * once with any extra groups that ExtFunctionGroups holds under the module's name, so
 * ExtFunctionGroups.Init has to run before modules are parsed for that merge to happen. Requires
 * is not read during Parse; it reopens the file by its stored name on first access. The entry
 * class and the assemblies are resolved by reflection only when PluginClass or GetAssembliesByType
 * is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using Forks.Utils;
using Forks.Utils.Collections;
using Forks.Utils.IO;

using FendaVan.WebControls2;
using FendaVan.WebPluginFramework.Plugins;
using Forks.EnterpriseServices.DomainObjects2;
using Forks.EnterpriseServices.DFXaml2;

namespace FendaVan.WebPluginFramework
{
    /// <summary>
    /// Holds the sections Plugin.Parse reads from a module's definition file; a section the file
    /// lacks is left as CollectionUtil's null list for its item type.
    /// </summary>
    public sealed class PluginExtra
    {
        private IList<PluginContentFile> mContentFiles;
        public IList<PluginContentFile> ContentFiles { get { return mContentFiles; } set { mContentFiles = value; } }

        private IList<PluginAssembly> mAssemblies;
        public IList<PluginAssembly> Assemblies { get { return mAssemblies; } set { mAssemblies = value; } }

        private IList<FunctionGroup> mSecurity;
        public IList<FunctionGroup> Security { get { return mSecurity; } set { mSecurity = value; } }

        private IList<FunctionGroup> mLicensedSecurity;
        public IList<FunctionGroup> LicensedSecurity { get { return mLicensedSecurity; } set { mLicensedSecurity = value; } }

        private IList<PluginMenuResource> mMenuResources;
        public IList<PluginMenuResource> MenuResources { get { return mMenuResources; } set { mMenuResources = value; } }

        private IList<PluginFeatureResource> mFeatureResources;
        public IList<PluginFeatureResource> FeatureResources { get { return mFeatureResources; } set { mFeatureResources = value; } }

        private IList<PluginHippoTile> mHippoTiles;
        public IList<PluginHippoTile> HippoTiles { get { return mHippoTiles; } set { mHippoTiles = value; } }
    }
}

namespace FendaVan.WebPluginFramework.Plugins
{
    /// <summary>
    /// IDynamicMenu with no submenus of its own: GetSubMenus builds nothing and hands back
    /// CollectionUtil's null list.
    /// </summary>
    internal sealed class EmptyDynamicMenu : IDynamicMenu
    {

        #region IDynamicMenu 成员

        public IList<PluginMenu> GetSubMenus()
        {
            return CollectionUtil.GetNullList<PluginMenu>();
        }

        #endregion
    }
}

namespace FendaVan.WebPluginFramework.Plugins
{
    /// <summary>
    /// Ext function groups元数据，应该以XML格式从文件里初始化
    /// </summary>
    [ContentProperty("Groups")]
    public class ExtFunctionGroups
    {
        /// <summary>
        /// 初始化Ext function groups
        /// </summary>
        /// <remarks>Ext function groups包含了所有模块的扩展权限组信息</remarks>
        internal static void Init(string file) { Init(FS.OpenRead(file)); }

        /// <summary>
        /// 使用新的ext function groups
        /// </summary>
        /// <param name="groups"></param>
        internal static void Init(ExtFunctionGroups groups)
        {
            // Replaces the process-wide set that Plugins reads, and registers Reset with ResetUtil
            // so a later reset puts an empty instance back; modules parsed before this call were
            // merged against the old set.
            mCurrent = groups;
            ResetUtil.Add(Reset);
        }

        /// <summary>
        /// Starts empty, so until Init runs Plugins finds nothing and parsing merges no extra
        /// permission groups.
        /// </summary>
        private static ExtFunctionGroups mCurrent = new ExtFunctionGroups();

        /// <summary>
        /// Keyed by module name: ProcessExtFunctionGroups looks entries up by the name attribute of
        /// a definition file's root element.
        /// </summary>
        private readonly IDictionary<string, FunctionGroups> mGroups = new Dictionary<string, FunctionGroups>();
        /// <summary>
        /// 当前的所有模块ext function groups
        /// </summary>
        public IDictionary<string, FunctionGroups> Groups { get { return mGroups; } }

        /// <summary>
        /// 目前的模块扩展过的权限组
        /// </summary>
        public static IDictionary<string, FunctionGroups> Plugins { get { return mCurrent.Groups; } }

        /// <summary>
        /// Run through ResetUtil after Init; drops every extra group by swapping in a new empty
        /// set.
        /// </summary>
        private static void Reset() { mCurrent = new ExtFunctionGroups(); }

        /// <summary>
        /// Deserializes the stream with DFXamlUtil, and the cast throws unless the root object is
        /// an ExtFunctionGroups; the stream is disposed when loading ends, even on failure.
        /// </summary>
        internal static void Init(Stream stream) { using (stream)Init((ExtFunctionGroups)DFXamlUtil.Load(stream)); }
    }
}

namespace FendaVan.WebPluginFramework
{
    /// <summary>
    /// 模块定义
    /// </summary>
    [NonDmoType]
    public sealed class Plugin
    {
        private static readonly Logger mLogger = new Logger("Plugin");

        /// <summary>
        /// plugin file的XML namespace
        /// </summary>
        public const string PluginXmlNamespace = "http://www.FendaVan.com/Schemas/WPF.xsd";

        /// <summary>
        /// plugin的文件名
        /// </summary>
        private readonly string mFilename;

        /// <summary>
        /// Comes from the root's name attribute; it prefixes menu and feature identities and is the
        /// key used for extra permission groups and by ParseRole.
        /// </summary>
        private readonly string mName;
        /// <summary>
        /// 模块的真实名称
        /// </summary>
        /// <remarks>使用<see cref="PluginManager.FindByName"/>getPlugin with this name</remarks>
        public string Name { get { return mName; } }

        private readonly string mDisplayName;
        /// <summary>
        /// 显示在界面的名称（可多语言化）
        /// </summary>
        public string DisplayName
        {
            get { return mDisplayName; }
        }

        private string mSystemName;
        public string SystemName {

            // A null or unset value falls back to Name, so a definition without a systemName
            // attribute reports its Name here.
            get { return mSystemName ?? Name; }
            set { mSystemName = value; }
        }

        private readonly decimal mVersion;
        /// <summary>
        /// 模块自身的版本
        /// </summary>
        public decimal Version { get { return mVersion; } }

        private string mAppVersion;
        /// <summary>
        /// 兼容的平台版本
        /// </summary>
        /// <remarks>当模块被动态加载的时候这个版本号会被用来确认是否可添加</remarks>
        public string AppVersion { get { return mAppVersion; } set { mAppVersion = value; } }

        private readonly int mSortOrder;
        /// <summary>
        /// 使用小一点的整数表示，安装时按此顺序安装插件
        /// </summary>
        public int SortOrder { get { return mSortOrder; } }

        private readonly string mPluginClassName;
        /// <summary>
        /// 返回一个类的名称
        /// </summary>
        /// <remarks>这个类是模块受本身的相关操作的相应代理。</remarks>
        public string PluginClassName { get { return mPluginClassName; } }

        /// <summary>
        /// Null until Requires is first read or SetRequires is called; the null check in Requires
        /// is what makes the file parse happen only once.
        /// </summary>
        private IList<PluginRequire> mRequires;
        private PluginExtra mExtraInfo;
        private readonly PluginProfiles mProfiles;

        private bool mIsHead;
        /// <summary>
        /// 是父门户
        /// </summary>
        public bool IsHead
        {
            get { return this.mIsHead; }
            set { this.mIsHead = value; }
        }

        private bool mIsContent;
        public bool IsContent
        {
            get { return this.mIsContent; }
            set { this.mIsContent = value; }
        }

        /// <summary>
        /// Profiles must be non-null, which is why Parse substitutes an empty PluginProfiles when
        /// the file has no Profiles section.
        /// </summary>
        internal Plugin(string filename, string name, string displayName, decimal version, int sortOrder, string appVersion, PluginProfiles profiles, string pluginClassName)
        {
            PCheck.IsNotNull(profiles, "不能缺少profiles部分");
            mFilename = filename; mName = name; mDisplayName = displayName; mVersion = version;
            mAppVersion = appVersion; mProfiles = profiles;
            mSortOrder = sortOrder;
            mPluginClassName = pluginClassName;
        }

        /// <summary>
        /// 读取定义的<see cref="IPluginClass"/>
        /// </summary>
        /// <exception cref="TypeLoadException"/>
        public IPluginClass PluginClass
        {
            get
            {
                // Every read builds a new instance, so a caller that needs one shared object has
                // to keep it; with no pluginClass attribute a do-nothing EmptyPluginClass comes
                // back.
                if (PluginClassName == null)
                    return new EmptyPluginClass();

                // Type.GetType finds a bare type name only in the currently executing assembly and
                // mscorlib, so a class elsewhere needs its assembly-qualified name; an unresolved
                // name gives null, which PCheck rejects before the interface check.
                var type = Type.GetType(PluginClassName);
                PCheck.IsNotNull(type, "Plugin'{0}'定义的plguinClass '{1}'无法加载", Name, PluginClassName);
                PCheck.Assert(typeof(IPluginClass).IsAssignableFrom(type), "Plugin'{0}'定义的pluginClass '{1}' 没有实现IPluginClass接口", Name, PluginClassName);

                // The type needs a public parameterless constructor for this call to succeed.
                return (IPluginClass)Activator.CreateInstance(type);
            }
        }

        /// <summary>
        /// Opens a fresh reader over the definition, steps inside the Plugin root if positioned on
        /// it, and parses the items of the first child section named tagName; when no such section
        /// exists it returns CollectionUtil's null list.
        /// </summary>
        private static IList<TItem> ParseList<TItem>(Stream stream, string tagName, Func<ForksXmlReader, TItem> func)
        {
            using (PluginXmlReader reader = new PluginXmlReader(stream))
            {
                if (reader.LocalName == "Plugin")
                    reader.Read();

                while (reader.NodeType == XmlNodeType.Element)
                {
                    if (tagName == reader.LocalName)
                        return reader.ParseItems(func);
                    else
                        reader.Skip();
                }

                return CollectionUtil.GetNullList<TItem>();
            }
        }

        /// <summary>
        /// Reopens the definition file by the name stored at construction on every call, so the
        /// file must still be readable there when a lazy section such as Requires is first read.
        /// </summary>
        private IList<TItem> ParseItems<TItem>(string tagName, Func<ForksXmlReader, TItem> func)
        {
            mLogger.Debug("Parsing " + tagName + " of " + mFilename);
            using (var stream = FS.OpenRead(mFilename, openShareFlag: false))
                return ParseList(stream, tagName, func);
        }

        /// <exception cref="FileLoadException"/>
        public IList<PluginRequire> Requires
        {
            get
            {
                // If ParseItems or the check below throws, nothing is assigned and the next read
                // tries the file again.
                if (mRequires == null)
                {
                    var requires = ParseItems("Requires", PluginRequireParser.Parse);

                    // A content module may depend on at most one module: two Require entries throw
                    // here, while zero or one pass.
                    if (IsContent && requires.Count > 1) throw new WpfException("Content Plugin '{0}' 最多依赖一个模块", Name);
                    mRequires = requires;
                }
                return mRequires;
            }
        }

        /// <summary>
        /// Replaces the list with a copy, skipping both the file parse and the content-module limit
        /// that Requires applies.
        /// </summary>
        internal void SetRequires(IEnumerable<PluginRequire> requires) { mRequires = new List<PluginRequire>(requires); }

        public PluginExtra GetExtraInfo()
        {
            return this.mExtraInfo;
        }

        public PluginProfiles Profiles { get { return mProfiles; } }

        /// <summary>
        /// 解析Plugin定义
        /// </summary>
        public static Plugin Parse(string file)
        {
            Plugin plugin;
            // The stream is closed once Parse returns, so everything needed from it is read
            // eagerly here; only Requires goes back to the file later.
            using (var stream = FS.OpenRead(file))
                plugin = Parse(file, new PluginXmlReader(stream));
            mLogger.Debug("Parsed plugin file: " + file);
            return plugin;
        }

        /// <summary>
        /// Expects the reader on the root element: attributes are read first, then Read moves to
        /// the first child and the loop dispatches on each child element's name.
        /// </summary>
        private static Plugin Parse(string pluginFile, PluginXmlReader reader)
        {
            var name = reader["name"];
            // Missing displayName falls back to the name attribute, and missing appVersion to an
            // empty string.
            var displayName = reader.AsDFResString("displayName", null) ?? name;
            var appVersion = reader["appVersion"] ?? "";
            var version = reader.AsDecimal("version");
            // A missing sortOrder gives 100, so modules that set a smaller number install before
            // modules that leave it out.
            var sortOrder = reader.AsInt32("sortOrder", 100);
            var pluginClassName = reader["pluginClass"];
            var isHead = reader.AsBoolean("isHead", false);
            var isContent = reader.AsBoolean("isContent", false);
            Plugins.PluginProfiles profiles = null;

            string systemName = reader["systemName"];

            IList<PluginContentFile> contentFiles = CollectionUtil.GetNullList<PluginContentFile>();
            IList<PluginAssembly> assemblies = CollectionUtil.GetNullList<PluginAssembly>();
            IList<FunctionGroup> security = CollectionUtil.GetNullList<FunctionGroup>();

            IList<PluginMenuResource> menuResources = CollectionUtil.GetNullList<PluginMenuResource>();
            IList<PluginFeatureResource> featureResources = CollectionUtil.GetNullList<PluginFeatureResource>();

            IList<PluginHippoTile> hippoTiles = CollectionUtil.GetNullList<PluginHippoTile>();

            reader.Read();
            // Loops while the reader sits on a child element; sections with no case here, Requires
            // among them, are skipped and read lazily later.
            while (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "Profiles":
                        profiles = PluginProfiles.Parse(reader);
                        break;
                    case "ContentFiles":
                        contentFiles = reader.ParseItems(PluginContentFileParser.Parse);
                        break;
                    case "Assemblies":
                        assemblies = reader.ParseItems(PluginAssemblyParser.Parse);
                        break;
                    case "Security":
                        security = reader.ParseItems(PluginFunctionGroupParser.Parse);
                        // Merges the extra groups straight away under the name read above,
                        // changing the security list in place before it is stored in PluginExtra.
                        ProcessExtFunctionGroups(name, security); break;
                    case "Menus":
                        menuResources = reader.ParseItems(PluginMenuResourceParser.Parse);
                        break;
                    case "Features":
                        featureResources = reader.ParseItems(PluginFeatureResourceParser.Parse);
                        break;
                    case "Hippo":
                        hippoTiles = reader.ParseItems(PluginHippoTileParser.Parse);
                        break;
                    default: reader.Skip(); break;
                }
            }
            foreach (var item in menuResources)
            {
                // An identity is the module name plus the item ID: module Sales with menu ID
                // Orders gives Sales.Orders, which is also added to a non-empty Url as the
                // MenuIdentity parameter, while null or empty Urls stay as they are.
                item.Identity = name + "." + item.ID;
                if (!String.IsNullOrEmpty(item.Url))
                {
                    item.Url = AspUtil.AddParamToUrl(item.Url, "MenuIdentity", item.Identity);
                }
            }
            foreach (PluginFeatureResource item in featureResources)
            {
                // Features get the same name.ID identity but have no URL to change.
                item.Identity = name + "." + item.ID;
            }
            var pluginExtra = new PluginExtra
            {
                ContentFiles = contentFiles,
                Assemblies = assemblies,
                Security = security,
                MenuResources = menuResources,
                FeatureResources = featureResources,
                HippoTiles = hippoTiles,
            };
            // A missing systemName passes null here, so SystemName keeps falling back to Name.
            return new Plugin(pluginFile, name, displayName, version, sortOrder, appVersion, profiles ?? new PluginProfiles(null, null), pluginClassName) { IsHead = isHead, SystemName = systemName, IsContent = isContent, mExtraInfo = pluginExtra };
        }

        public static void ParseRole(string role, out Plugin plugin, out string group, out string function)
        {
            // Expects exactly three dot-separated parts, module.group.function; empty parts are
            // dropped first, so Sales..Orders.View still gives Sales, Orders and View, while
            // Sales.View fails the check.
            var items = role.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            PCheck.Assert(items.Length == 3, "权限'{0}'格式不正确", role);

            var name = items[0];
            group = items[1];
            function = items[2];

            // Only the module is looked up, by Name in the current PluginManager; group and
            // function come back as plain text without being checked against it.
            plugin = PluginManager.Current.FindByName(name);
        }

        /// <exception cref="WpfException"/>
        public IEnumerable<string> GetAssemblyFilesByType(AssemblyFileTypes t)
        {
            // Runs only when enumerated; an assembly is included if its Types shares any bit with
            // t, so asking for two flags at once returns assemblies marked with either one.
            foreach (var a in GetExtraInfo().Assemblies)
            {
                if ((a.Types & t) == 0)
                    continue;

                yield return a.FileName;
            }
        }

        /// <exception cref="WpfException"/>
        public IEnumerable<Assembly> GetAssembliesByType(AssemblyFileTypes t)
        {
            foreach (var a in GetAssemblyFilesByType(t))
            {
                // Only the file name without folder or extension is used, so Sales.Web.dll loads
                // the assembly named Sales.Web through normal Assembly.Load resolution, not from
                // the file's own path.
                var name = Path.GetFileNameWithoutExtension(a);
                yield return Assembly.Load(new AssemblyName(name));
            }
        }

        /// <summary>
        /// 扩展权限组中信息
        /// </summary>
        /// <param name="security"></param>
        private static void ProcessExtFunctionGroups(string pluginName, IList<FunctionGroup> security)
        {
            FunctionGroups t_FunctionGroups;
            // A module with no entry in the extra groups, or an entry with no groups, keeps its
            // security list exactly as parsed.
            if (!ExtFunctionGroups.Plugins.TryGetValue(pluginName, out t_FunctionGroups))
                return;

            if (t_FunctionGroups.Groups.Count == 0)
                return;

            foreach (FunctionGroup t_Group in t_FunctionGroups.Groups)
            {
                bool exits = false;
                // The search does not stop at the first match, so every parsed group with the same
                // name receives the merge.
                foreach (FunctionGroup t_Secrusite in security)
                {
                    if (t_Secrusite.Name == t_Group.Name)
                    {
                        exits = true;
                        // New functions are numbered after the highest existing Index: with parsed
                        // indexes 1, 2 and 5, two added functions get 6 and 7, and in a group with
                        // no functions they start at 1.
                        byte index = 0;
                        List<String> t_Names = new List<string>();
                        foreach (Function item in t_Secrusite.Functions)
                        {
                            t_Names.Add(item.Name);
                            if (item.Index > index)
                                index = item.Index;
                        }

                        foreach (Function func in t_Group.Functions)
                        {
                            // A function whose name the parsed group already has is skipped, so
                            // the file's own definition is kept over the extra one.
                            if (t_Names.Contains(func.Name))
                                continue;
                            func.Index = ++index;
                            t_Secrusite.Functions.Add(func);
                        }
                    }
                }
                if (!exits)
                {
                    // A group the file does not declare is appended whole, keeping its own
                    // function indexes.
                    security.Add(t_Group);
                }
            }

        }
    }
}
