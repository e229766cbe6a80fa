/*
 * Declares the base plugin contract, a single parameterless OnInit method.
 */
namespace FendaVan.WebPluginFramework {
    public interface IPluginClass {
        void OnInit();
    }
}
