/*
 * Declares a contract that returns a list of PluginMenu items as sub-menus.
 */
using System.Collections.Generic;

namespace FendaVan.WebPluginFramework.Plugins {
    public interface IDynamicMenu {
        IList<PluginMenu> GetSubMenus();
    }
}
