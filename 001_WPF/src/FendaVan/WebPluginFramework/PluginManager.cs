/*
 * Builds a registry from a set of parsed plugin descriptions and answers questions about it: which
 * modules are installed, in what dependency order they come, which module owns an assembly, and
 * which menus, features, tiles and permissions the system defines. The constructor splits the
 * input into regular plugins and content plugins, and only the regular list feeds every lookup,
 * sort and aggregated dictionary. Each aggregated dictionary is built on first access through
 * LazyInitializer and then kept for the life of the instance. Init parses a folder into the static
 * Current instance and registers Reset with ResetUtil, which clears it again; Current fails until
 * Init has run. Lookups by name treat a name ending in StubSurfix as also matching the plugin
 * named by the rest of the string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Forks.Utils;
using Forks.Utils.Collections;
using Forks.Utils.IO;
using Forks.Utils.Text;
using FendaVan.WebPluginFramework.Plugins;
using System.IO;
using System.Diagnostics;

namespace FendaVan.WebPluginFramework {
    public class PluginManager {
        /// <summary>
        /// Suffix that marks a stub name; for example "Sales_Stub" has the base name "Sales", and
        /// the lookups fall back to that base when no plugin has the full name.
        /// </summary>
        const string StubSurfix = "_Stub";

        Dictionary<string, PluginHippoTile> mGlobalHippoTiles;

        public Dictionary<string, PluginHippoTile> GlobalHippoTiles {
            get {
                // If several threads race, the factory may run more than once, but only one
                // dictionary is published and returned from then on.
                return LazyInitializer.EnsureInitialized(ref mGlobalHippoTiles, () => CreateGlobalHippoTiles(mPlugins));
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name. Keys are the plugin name, a dot and
        /// the tile ID, for example "Sales.Orders"; a repeated key makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, PluginHippoTile> CreateGlobalHippoTiles(IList<Plugin> mPlugins) {

            var tiles = new Dictionary<string, PluginHippoTile>();
            foreach (var plugin in mPlugins) {
                PluginExtra pe = plugin.GetExtraInfo();
                foreach (var tile in pe.HippoTiles) {
                    tiles.Add(plugin.Name + "." + tile.ID, tile);
                }
            }
            return tiles;
        }

        Dictionary<string, PluginFeatureResource> mGlobalFeatureResources;

        public Dictionary<string, PluginFeatureResource> GlobalFetureResources {
            get {
                return LazyInitializer.EnsureInitialized(ref mGlobalFeatureResources, () => CreateGlobalFeatureResources(mPlugins));
            }
        }

        /// <summary>
        /// Keys are the feature Identity values across all regular plugins; a second feature with
        /// the same Identity is rejected with an explicit exception, even when it comes from a
        /// different plugin.
        /// </summary>
        private static Dictionary<string, PluginFeatureResource> CreateGlobalFeatureResources(IEnumerable<Plugin> plugins) {

            var feartures = new Dictionary<string, PluginFeatureResource>();

            foreach (Plugin plugin in plugins) {
                PluginExtra pe = plugin.GetExtraInfo();
                foreach (PluginFeatureResource f in pe.FeatureResources) {
                    if (feartures.ContainsKey(f.Identity))
                        throw new Exception(string.Format("发现ID重复的功能资源:{0}", f.Identity));
                    feartures.Add(f.Identity, f);
                }
            }
            return feartures;
        }

        Dictionary<string, PluginMenuResource> mGlobalMenuResources;

        public Dictionary<string, PluginMenuResource> GlobalMenuResources {
            get {
                return LazyInitializer.EnsureInitialized(ref mGlobalMenuResources, () => CreateGlobalMenuResources(mPlugins));
            }
        }

        Dictionary<string, PluginMenuResource> mGlobalMobileMenuResources;

        public Dictionary<string, PluginMenuResource> GlobalMobileMenuResources {
            get {
                // Filters the merged menu dictionary, so overlays are already applied. The match
                // on "Mobile" is exact and case-sensitive.
                return LazyInitializer.EnsureInitialized(ref mGlobalMobileMenuResources, () => GlobalMenuResources.Where(pair => pair.Value.Client == "Mobile").ToDictionary(pair => pair.Key, pair => pair.Value));
            }
        }

        /// <summary>
        /// Works in two passes. The first pass separates overlay menus, keyed by the identity they
        /// replace, from original menus, keyed by their own Identity. The second pass swaps each
        /// overlay in for its target and gives it the target's Identity. For example, if plugin B
        /// has an overlay with Overlay "A.Orders", the key "A.Orders" ends up holding B's menu,
        /// whose Identity becomes "A.Orders". An overlay whose target is not found is dropped
        /// silently.
        /// </summary>
        private static Dictionary<string, PluginMenuResource> CreateGlobalMenuResources(IList<Plugin> plugins) {

            var overlayMenus = new Dictionary<string, PluginMenuResource>();
            var originMenus = new Dictionary<string, PluginMenuResource>();
            foreach (Plugin plugin in plugins) {
                PluginExtra pe = plugin.GetExtraInfo();
                foreach (PluginMenuResource m in pe.MenuResources) {
                    if (!string.IsNullOrEmpty(m.Overlay)) {
                        // At most one overlay may target a given menu; a second one throws, and
                        // the message names both overlays.
                        if (overlayMenus.ContainsKey(m.Overlay))
                            throw new Exception(string.Format("菜单资源{0}和{1}同时覆盖了菜单资源{2}", overlayMenus[m.Overlay].ID, m.ID, m.Overlay));
                        overlayMenus.Add(m.Overlay, m);
                    } else {
                        if (originMenus.ContainsKey(m.Identity))
                            throw new Exception(string.Format("发现ID重复的菜单资源:{0}", m.Identity));
                        originMenus.Add(m.Identity, m);
                    }
                }
            }

            foreach (PluginMenuResource om in overlayMenus.Values) {
                if (originMenus.ContainsKey(om.Overlay)) {
                    om.Identity = originMenus[om.Overlay].Identity;
                    originMenus[om.Overlay] = om;
                }
            }
            return originMenus;
        }

        internal PluginManager(IEnumerable<Plugin> plugins) : this(plugins, false) { }

        /// <summary>
        /// When parseOnly is true the head-module check is skipped. When it runs, the check covers
        /// all incoming plugins, content ones included, before they are split. Content plugins are
        /// kept only in mContentPlugins, so Plugins, the dependency sort and every aggregated
        /// dictionary leave them out.
        /// </summary>
        private PluginManager(IEnumerable<Plugin> plugins, bool parseOnly) {
            if (!parseOnly)
                ValidHeadPlugins(plugins);

            mPlugins = new List<Plugin>();
            mContentPlugins = new List<Plugin>();
            foreach (var plugin in plugins) {
                if (plugin.IsContent) {
                    mContentPlugins.Add(plugin);
                } else {
                    mPlugins.Add(plugin);
                }
            }
        }

        /// <summary>
        /// Only rejects more than one head. Zero heads passes here and fails later, when HeadPlugin
        /// is read.
        /// </summary>
        private static void ValidHeadPlugins(IEnumerable<Plugin> plugins) {
            var headPlugins = plugins.Where(p => p.IsHead);
            if (headPlugins.Count() > 1)
                throw new WpfException("[PluginManager] 系统中只能定义一个头模块，而{0}都是头模块", string.Join(", ", headPlugins.Select(p => "'" + p.Name + "/" + p.DisplayName + "'")));
        }

        private readonly IList<Plugin> mPlugins;

        public IList<Plugin> Plugins {
            get { return mPlugins; }
        }

        /// <summary>
        /// 指定的插件是否已经安装
        /// </summary>
        /// <param name="name">插件名称，结尾是_Stub时也会查找其基础插件</param>
        public bool Installed(string name) {
            // Tries the exact name first; only a stub name can fall back, so
            // Installed("Sales_Stub") is true when only "Sales" is present.
            if (Plugins.Any(p => p.Name == name))
                return true;
            else if (IsStub(name)) {
                string stubBase = GetStubBase(name);
                return Plugins.Any(p => p.Name == stubBase);
            }

            return false;
        }

        private static string GetStubBase(string name) {
            // Precondition: name ends with StubSurfix. Every caller checks IsStub first, otherwise
            // Substring could get a negative length.
            return name.Substring(0, name.Length - StubSurfix.Length);
        }

        private static bool IsStub(string name) {
            // The match is ordinal and therefore case-sensitive, so "Sales_stub" is not treated as
            // a stub.
            return name.EndsWith(StubSurfix, StringComparison.Ordinal);
        }

        public IEnumerable<string> GetAssemblyFilesByType(AssemblyFileTypes t) {
            // An iterator, so the sort runs only when enumeration starts and runs again each time
            // the result is enumerated.
            foreach (var plugin in this.SortByDependency()) {
                foreach (var af in plugin.GetAssemblyFilesByType(t)) {
                    yield return af;
                }
            }
        }

        public IEnumerable<Assembly> GetAssembliesByType(AssemblyFileTypes t) {
            foreach (var plugin in this.SortByDependency()) {
                foreach (var asm in plugin.GetAssembliesByType(t)) {
                    yield return asm;
                }
            }
        }

        /// <summary>
        /// 整个系统的名字，从头插件(HeadPlugin)中获取
        /// </summary>
        public string SystemName {
            get {
                return HeadPlugin.SystemName;
            }
        }

        /// <summary>
        /// Uses the same stub fallback as Installed, but throws instead of returning null when
        /// nothing matches.
        /// </summary>
        public Plugin FindByName(string name) {
            var plugin = Plugins.FirstOrDefault(p => p.Name == name);
            if (plugin == null) {
                //when _Stub not present , then search _Stub's base plugin
                if (IsStub(name)) {
                    var basePlugin = GetStubBase(name);
                    plugin = Plugins.FirstOrDefault(p => p.Name == basePlugin);
                }
            }

            if (plugin != null) {
                return plugin;
            } else {
                throw new WpfException("'{0}'模块没有安装，该模块可能被当前已安装的模块所依赖", name);
            }
        }


        /// <summary>
        /// Reverses the order produced by TopologicalRec Sort. GetAssemblyFilesByType and
        /// GetAssembliesByType yield their results in this order.
        /// </summary>
        public IList<Plugin> SortByDependency() {
            var recs = ToPluginSortRecs(this.Plugins);
            return recs.Sort().Reverse().ToList();
        }

        /// <summary>
        /// Links each record to the records of the plugins it requires. A requirement with no
        /// matching regular plugin is skipped, so the sort never fails on a missing module;
        /// CheckIntegrity reports those instead. Matching is by exact name only, so a "_Stub"
        /// requirement does not link to its base here.
        /// </summary>
        static IEnumerable<TopologicalRec<Plugin>> ToPluginSortRecs(IEnumerable<Plugin> plugins) {
            List<TopologicalRec<Plugin>> ret = plugins.Select(p => new TopologicalRec<Plugin>(p)).ToList();
            foreach (var item in ret) {
                foreach (var aDepend in item.Data.Requires) {
                    var p = plugins.FirstOrDefault(x => aDepend.Name == x.Name);
                    if (p != null) {
                        item.DependsOn.Add(ret.First(x => x.Data == p));
                    }
                }
            }
            return ret;
        }

        IDictionary<string, Function> mRoleDict;

        private IDictionary<string, Function> RoleDict {
            get {
                return LazyInitializer.EnsureInitialized(ref mRoleDict, () => CreateRoleDict(mPlugins));
            }
        }

        IDictionary<string, Function> mLicensedRoleDict;

        private IDictionary<string, Function> LicensedRoleDict {
            get {
                return LazyInitializer.EnsureInitialized(ref mLicensedRoleDict, () => CreateLicenseRoleDict(mPlugins));
            }
        }

        /// <summary>
        /// Same scheme as CreateRoleDict but reads LicensedSecurity. Keys are
        /// plugin.group.function, for example "Sales.Orders.Edit", and a repeated key throws.
        /// </summary>
        private static IDictionary<string, Function> CreateLicenseRoleDict(IEnumerable<Plugin> plugins) {
            var roleDict = new Dictionary<string, Function>();
            foreach (var plugin in plugins) {
                foreach (var group in plugin.GetExtraInfo().LicensedSecurity) {
                    foreach (var rg in group.Functions) {
                        var roleName = plugin.Name + "." + group.Name + "." + rg.Name;
                        if (roleDict.ContainsKey(roleName)) {
                            throw new Exception("重复的权限定义" + roleName);
                        }
                        roleDict.Add(roleName, rg);
                    }
                }
            }
            return roleDict;
        }

        /// <summary>
        /// Builds keys the same way from Security. RoleDefined and CheckRoleGroup read only this
        /// dictionary.
        /// </summary>
        private static IDictionary<string, Function> CreateRoleDict(IEnumerable<Plugin> plugins) {
            var roleDict = new Dictionary<string, Function>();
            foreach (var plugin in plugins) {
                foreach (var group in plugin.GetExtraInfo().Security) {
                    foreach (var rg in group.Functions) {
                        var roleName = plugin.Name + "." + group.Name + "." + rg.Name;
                        if (roleDict.ContainsKey(roleName)) {
                            throw new Exception("重复的权限定义" + roleName);
                        }
                        roleDict.Add(roleName, rg);
                    }
                }
            }
            return roleDict;
        }

        public bool RoleDefined(string roleName) {
            return RoleDict.ContainsKey(roleName);
        }

        /// <summary>
        /// A licensed role returns its own Function. A role defined only in Security resolves to
        /// Function.Empty, and a name found in neither dictionary throws
        /// RoleNameNotDefinedException.
        /// </summary>
        public Function ResolveRole(string roleName) {
            try {
                return LicensedRoleDict[roleName];
            } catch (KeyNotFoundException) {
                if (RoleDict.ContainsKey(roleName)) {
                    return Function.Empty;
                }

                throw new RoleNameNotDefinedException("权限'" + roleName + "'不存在");
            }
        }


        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from callers compiled
        /// without DEBUG. It looks only at Security roles.
        /// </summary>
        [Conditional("DEBUG")]
        public void CheckRoleGroup(Plugin plugin, string roleGroup) {
            PCheck.IsNotNull(plugin);
            // The trailing dot stops group "Ord" from matching keys under "Orders".
            string preFix = plugin.Name + "." + roleGroup + ".";
            foreach (var key in RoleDict.Keys) {
                if (key.StartsWith(preFix)) {
                    return;
                }
            }

            PCheck.Fail("插件'{0}'中没有定义'{1}'权限组", plugin.Name, roleGroup);
        }

        public static PluginManager Parse(string pluginFolder) {
            return Parse(pluginFolder, false);
        }

        /// <summary>
        /// With parseOnly true the head-module check is skipped. Plugin.Parse runs in parallel and
        /// the results are ordered by SortOrder; ToList makes the query run before the manager is
        /// built.
        /// </summary>
        public static PluginManager Parse(string pluginFolder, bool parseOnly) {

            List<Plugin> plugins = FS.GetFiles(pluginFolder, "*.plugin")
                .AsParallel()
                .Select(Plugin.Parse)
                .OrderBy(x => x.SortOrder).ToList();
            return new PluginManager(plugins, parseOnly);
        }



        /// <summary>
        /// Each call replaces Current and registers Reset again.
        /// </summary>
        public static void Init(string pluginFolder) {
            mCurrent = Parse(pluginFolder);
            Forks.Utils.ResetUtil.Add(Reset);
        }

        static void Reset() {
            mCurrent = null;
        }

        public static event EventHandler Refreshed;

        static PluginManager mCurrent;

        public static PluginManager Current {
            get {
                // Fails until Init has run, and again after Reset has cleared the instance.
                PCheck.IsNotNull(mCurrent, "PluginManager还没有初始化");
                return mCurrent;
            }
        }

        public Plugin HeadPlugin {
            get {
                Plugin ret;
                try {
                    // Searches only regular plugins, so a head plugin flagged IsContent is not
                    // found. The exception that First throws when there is no match is turned into
                    // a WpfException.
                    ret = mPlugins.First(p => p.IsHead);
                } catch (InvalidOperationException) {
                    throw new WpfException("[PluginManager] 需要头模块");
                }
                return ret;
            }
        }

        private readonly ICollection<Plugin> mContentPlugins;
        public IEnumerable<Plugin> ContentPlugins {
            get { return mContentPlugins; }
        }



        /// <summary>
        /// Collects every problem as one line in msg rather than stopping at the first, and returns
        /// true only when nothing was appended.
        /// </summary>
        public bool CheckIntegrity(out string msg) {
            var sb = new StringBuilder();
            foreach (var plugin in mPlugins) {

                // A stub and its base plugin must not both be installed; for example "Sales_Stub"
                // together with "Sales" is reported.
                if (IsStub(plugin.Name) && Installed(GetStubBase(plugin.Name))) {
                    sb.AppendFormat("模块'{1}'和模块'{0}'不能同时安装\n", plugin.Name, GetStubBase(plugin.Name));
                }

                foreach (var req in plugin.Requires) {
                    if (Installed(req.Name)) {
                        var installedPlugin = FindByName(req.Name);
                        //标记了$appVersion则不判断
                        if (!CompareVersion(installedPlugin.AppVersion, req.Version) && installedPlugin.Name == req.Name) {
                            sb.AppendFormat("'{0}'所依赖的模块'{1}'不是正确的版本，期望'{2}'但安装的版本是'{3}'\n", plugin.Name, req.Name, req.Version, installedPlugin.AppVersion);
                        }
                    } else {
                        sb.AppendFormat("'{0}'所依赖的模块'{1}'没有安装\n", plugin.Name, req.Name);
                    }

                }
            }

            msg = sb.ToString();
            return msg.Length == 0;
        }

        /// <summary>
        /// "$appVersion" on either side counts as a match. Otherwise plain string equality decides,
        /// so "1.0" and "1.0.0" differ.
        /// </summary>
        private static bool CompareVersion(string ver1, string ver2) {
            if (ver1 == "$appVersion" || ver2 == "$appVersion")
                return true;

            return ver1 == ver2;
        }

        IDictionary<string, Plugin> mAsmNamePluginDict;

        private IDictionary<string, Plugin> AsmNamePluginDict {
            get {
                return LazyInitializer.EnsureInitialized(ref mAsmNamePluginDict, LoadAmsNamePluginDict);
            }
        }

        /// <summary>
        /// Maps file names without extension, compared case-insensitively, to the plugin that lists
        /// them, using only the Bo, Bl and Web assembly types. A name listed twice, even twice in
        /// the same plugin, throws with both owner names.
        /// </summary>
        private IDictionary<string, Plugin> LoadAmsNamePluginDict() {
            Dictionary<string, Plugin> ret = new Dictionary<string, Plugin>(StringComparer.OrdinalIgnoreCase);
            foreach (var pl in mPlugins) {
                foreach (var assemblyFile in pl.GetAssemblyFilesByType(AssemblyFileTypes.Bo | AssemblyFileTypes.Bl | AssemblyFileTypes.Web)) {
                    var name = Path.GetFileNameWithoutExtension(assemblyFile);
                    try {
                        ret.Add(name, pl);
                    } catch (ArgumentException) {
                        throw new WpfException("assembly只能在一个plugin中定义，但'{0}'同时出现在'{1}'和'{2}'中", name, ret[name].Name, pl.Name);
                    }
                }
            }

            return ret.ReadOnly();
        }

        /// <summary>
        /// The lookup ignores case because of the dictionary's comparer; a name that no plugin
        /// lists throws instead of returning null.
        /// </summary>
        public Plugin GetPluginByAssembly(string asmName) {
            Plugin ret;
            if (AsmNamePluginDict.TryGetValue(asmName, out ret)) {
                return ret;
            } else throw new WpfException("Assembly '{0}' 没有在.plugin文件中定义", asmName);
        }

        public Plugin GetPluginByAssembly(Assembly asm) {
            // Uses the assembly's simple name, without version or culture, to match the file-name
            // keys.
            return GetPluginByAssembly(asm.GetName().Name);
        }
    }
}
