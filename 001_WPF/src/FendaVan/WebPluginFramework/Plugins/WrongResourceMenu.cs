/*
 * Builds a placeholder menu whose title embeds the given identity and which points at
 * ~/Error.aspx, with the list argument taken from CollectionUtil.GetNullList.
 */
using System;
using Forks.Utils.Collections;

namespace FendaVan.WebPluginFramework.Plugins {
    public class WrongResourceMenu : PluginMenu {
        public WrongResourceMenu(String identity)
            : base(String.Format("错误的菜单定义:{0}", identity), "~/Error.aspx", CollectionUtil.GetNullList<string>())
        {
        }
    }
}
