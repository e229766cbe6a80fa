/*
 * Do-nothing IPluginClass that Plugin.PluginClass returns when a module names no entry class.
 */
namespace FendaVan.WebPluginFramework
{
    internal sealed class EmptyPluginClass : IPluginClass
    {

        #region IPluginClass 成员

        public void OnInit()
        {
        }

        #endregion
    }
}
