/*
 * Extends IPluginClass with OnUnload, so implementers supply both an initialization hook and an
 * unload hook.
 */
namespace FendaVan.WebPluginFramework {
    public interface IPluginClassUnload: IPluginClass {
        void OnUnload();
    }
}
