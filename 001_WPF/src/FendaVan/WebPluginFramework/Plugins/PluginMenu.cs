/*
 * Models the plugin menu tree, where each PluginMenu owns its children and is shown only when both
 * the license check and the user's roles allow it. UpdateHyperID, run from the root, gives each
 * node a position code of three digits per level (the first child is "001"); GetByHyperID,
 * HyperIDToHyperPath and Split walk the tree by that code. GetByHyperPath instead walks by titles
 * separated by '/'. Search walks visible nodes depth-first and stops at 20 hits. DynamicPluginMenu
 * asks its IDynamicMenu provider for children on every access instead of storing them.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using Forks.Utils;
using Forks.Utils.Collections;
using Forks.Utils.IO;
using FendaVan.WebControls2;

namespace FendaVan.WebPluginFramework.Plugins
{
    // 描述的是PluginMenu,对应于PluginXml.menuItem节点 
    [Serializable]
    public class PluginMenu : IOwnList<PluginMenu>
    {
        internal static PluginMenu CreateRoot(IList<PluginMenu> children)
        {
            // The root has ID -1 and an empty title, and it is never shown in paths because
            // HyperIDToHyperPath only adds the titles of the nodes below it.
            return new PluginMenu(-1, String.Empty, String.Empty, Array<string>.Empty, false, children);
        }

        public PluginMenu(string title, string url, IList<string> roles, bool overlay)
            : this(null, title, url, roles, overlay, new LazyList<PluginMenu, List<PluginMenu>>())
        {
        }

        internal PluginMenu(int? id, string title, string url, IList<string> roles, bool overlay, IList<PluginMenu> children)
        {
            mID = id;
            mTitle = title;
            Url = AspUtil.UrlNormalize(url);
            Roles = roles;
            mOverlay = overlay;
            mChildren = children;
        }

        /// <summary>
        ///  用于功能唯一标识.
        /// </summary>
        public string MenuIdentity { get; set; }

        public IList<string> Features { get; set; }

        public int? ID { get { return mID; } }

        public string Title { get { return mTitle; } }

        public string Url { get; internal set; }

        public string IconUrl { get; set; }

        public virtual IList<PluginMenu> Children { get { return mChildren; } }

        public IList<string> Roles { get; set; }

        public bool Overlay { get { return mOverlay; } }

        public string HyperID { get { return mHyperID; } }

        //外部需要使用HyperID生成格式化后的路径在界面展现，
        //例如：模拟经营运行方案的HyperID为"001001002001001001"，转换为"模拟经营根目录/模拟经营运行模拟 /模拟经营运行方案对比/模拟经营运行方案对比菜单/模拟经营运行方案"
        //根据HyperID逐级获取PluginMenu对象，拼出界面显示的文本
        public string HyperIDToHyperPath(string hyperID)
        {
            var sbPath = new StringBuilder();

            var t = this;
            foreach (var id in Split(hyperID))
            {
                t = t.Children[id];
                if (sbPath.Length != 0)
                    sbPath.Append('/');

                sbPath.Append(t.Title);
            }
            return sbPath.ToString();
        }

        /// <summary>
        /// 获取菜单过滤条件
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private bool GetNodeVisible(IPrincipal user)
        {
            return LicenseEnabled && HasRole(user);
        }

        /// <summary>
        /// A static hook shared by all menus; when it is unset, every menu counts as licensed.
        /// </summary>
        internal static Func<IList<string>, bool> GetLicenseEnabled;

        private bool LicenseEnabled
        {
            get
            {
                // The result is computed once per instance, so later changes to the hook or to
                // Features do not affect a menu that has already been checked.
                if (mLicenseEnabled == null)
                    mLicenseEnabled = GetLicenseEnabled == null || GetLicenseEnabled(this.Features);
                return mLicenseEnabled.Value;
            }
        }

        /// <summary>
        ///  是否符合权限，如果权限集合为空，或其中任何一个节点是符合的，
        ///    则返回true.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private bool HasRole(IPrincipal user)
        {
            if (Roles.Count == 0)
            {
                return true;
            }
            else
            {
                foreach (var role in Roles)
                {
                    //逻辑或
                    if (IsInRole(user, role))
                    {
                        return true;
                    }
                }
                // Reached only when Roles is non-empty and no role matched, so this returns false.
                return Roles.Count == 0 ? true : false;
            }
        }

        /// <summary>
        /// 角色是否被授权给用户.
        /// 如果user.IsInRole(role)时抛出RoleNameNotDefinedException异常时，认为用户没有该角色.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        private static bool IsInRole(IPrincipal user, string role)
        {
            try
            {
                return user.IsInRole(role);
            }
            catch (RoleNameNotDefinedException)
            {
                // .Net对于RoleNameNotDefinedException的解释是：
                //   当角色未被定义的时候，将抛出此异常。
                return false;
            }
        }

        /// <summary>
        /// 本菜单是否可见（基于许可，权限等）.
        ///   如果没有任何设置，或者所有的条件都满足，则可见.
        ///   基于AOP的设计，PluginMenu不依赖于HttpContext中的任何信息.
        ///   所以要求调用者将User传进来
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool IsVisible(IPrincipal user)
        {
            if (!LicenseEnabled)
                return false;

            if (!GetNodeVisible(user))
                return false;

            // A menu with children is shown only if at least one descendant is visible, so a
            // branch whose leaves are all hidden disappears too.
            if (Children.Count > 0)
            {
                //子节点
                foreach (var child in Children)
                {
                    if (child.IsVisible(user))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        internal void UpdateHyperID()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                var t = Children[i];
                // Root's mHyperID is null, and null + "001" gives "001", so the root's first child
                // gets "001" and that child's second child gets "001002".
                t.mHyperID = HyperID + FormatHyperID(i);

                t.UpdateHyperID();
            }
        }

        private static string FormatHyperID(int id)
        {
            // Example: index 0 becomes "001" and index 11 becomes "012".
            return (id + 1).ToString("000");
        }

        /// <summary>
        /// 只返回前20项查找结果
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public IList<PluginMenu> Search(string txt, IPrincipal user)
        {
            var sb = new List<PluginMenu>();
            this.doSearch(sb, txt, user);
            return sb;
        }

        //以当前节点为根节点，递归搜索符合要求的Menu， 如果搜索到的Menu的数量大于等于20就停止搜索.
        public void doSearch(List<PluginMenu> result, string txt, IPrincipal user)
        {
            foreach (var item in Children)
            {
                // Checked before each item, so the list never grows past 20 even across recursive
                // calls.
                if (result.Count >= 20)
                {
                    return;
                }

                // A hidden item is skipped together with its whole subtree.
                if (!item.IsVisible(user))
                {
                    continue;
                }

                if (Match(txt, user, item))
                {
                    result.Add(item);
                }

                //递归处理子节点
                item.doSearch(result, txt, user);
            }
        }

        private static bool Match(string qbe, IPrincipal user, PluginMenu item)
        {
            var text = item.Title;
            //匹配菜单的四位资源编号
            //匹配菜单的名字
            //匹配菜单名字的拼音
            // 菜单可见
            return (MatchMenuResource(qbe, item)
                    || text.EContains(qbe, StringComparison.OrdinalIgnoreCase)
                    || text.GetPinYin().EContains(qbe, StringComparison.OrdinalIgnoreCase))
                && item.IsVisible(user);
        }

        /// <summary>
        /// Resource codes only match when the query matches the resource name pattern and is found
        /// inside the Url after its first character.
        /// </summary>
        private static bool MatchMenuResource(string qbe, PluginMenu item)
        {
            //如果搜索条件不是4位0-9的菜单资源编号
            if (!PluginMenuResource.MatchName(qbe))
                return false;
            //url为空则false
            if (string.IsNullOrEmpty(item.Url))
                return false;
            //当搜索条件是菜单资源编号时，去匹配Url
            return item.Url.IndexOf(qbe) > 0;
        }

        /// <summary>
        /// 扫描树查找给定路径代表的菜单
        /// </summary>
        /// <param name="hyperPath">如插件行政区划菜单</param>
        /// <param name="result">路径存在时，返回查询结果</param>
        /// <returns>路径存在时为true</returns>
        public bool GetByHyperPath(string hyperPath, out PluginMenu result)
        {
            // Example: "Plugins/Regions" looks up a child titled "Plugins", then its child
            // "Regions"; if any step fails, result is null and false is returned.
            result = this;
            foreach (var node in hyperPath.Split('/'))
                if (!result.TryGetChild(node, out result))
                    return false;
            return true;
        }

        //以当前节点(第一次调用时为根节点)为父节点，查找其孩子节点中符合hyperID的节点，
        //例如:hyperID为"001002003",则查找this.Children[0].Children[1].Children[2]
        public PluginMenu GetByHyperID(string hyperID)
        {
            PluginMenu result = this;
            foreach (var id in Split(hyperID))
                result = result.Children[id];
            return result;
        }

        private static IEnumerable<int> Split(string parentID)
        {
            // Left-pads to a multiple of three digits: "1002" becomes "001002" and yields the
            // indexes 0 and 1.
            while (parentID.Length % 3 != 0)
                parentID = '0' + parentID;

            //parentID=="001002003"
            //返回001
            //     002
            //     003
            for (int i = 0; i < parentID.Length / 3; i++)
                yield return int.Parse(parentID.Substring(i * 3, 3),
                                       System.Globalization.CultureInfo.InvariantCulture) - 1;
        }

        /// <summary>
        /// 查找是否存在指定标题的子菜单
        /// </summary>
        /// <param name="title">子菜单标题</param>
        /// <param name="result">返回找到的子菜单</param>
        public bool TryGetChild(string title, out PluginMenu result)
        {
            foreach (var childMenu in Children)
            {
                //忽略大小写比较
                if (StringComparer.InvariantCultureIgnoreCase.Compare(title, childMenu.Title) == 0)
                {
                    result = childMenu;
                    return true;
                }
            }
            result = null;
            return false;
        }

        IList<PluginMenu> IOwnList<PluginMenu>.List { get { return Children; } }

        ICollection<PluginMenu> IOwnCollection<PluginMenu>.Collection { get { return Children; } }


        readonly int? mID;
        readonly string mTitle;
        readonly IList<PluginMenu> mChildren;
        readonly bool mOverlay;
        /// <summary>
        /// Written by the parent's UpdateHyperID, and stays null until that has run.
        /// </summary>
        internal string mHyperID;
        bool? mLicenseEnabled;
    }

    // 子节点由动态菜单提供者生成的PluginMenu
    internal sealed class DynamicPluginMenu : PluginMenu
    {
        /// <summary>
        /// No child list is stored here, because Children is read from the provider instead.
        /// </summary>
        public DynamicPluginMenu(int? id, string title, string url, IList<string> roles, IDynamicMenu provider)
            : base(id, title, url, roles, false, null)
        {
            mProvider = provider;
        }

        public override IList<PluginMenu> Children
        {
            // The provider is called on every access, so lookups and UpdateHyperID see whatever
            // list it returns at that moment.
            get { return mProvider.GetSubMenus(); }
        }

        readonly IDynamicMenu mProvider;
    }
}
