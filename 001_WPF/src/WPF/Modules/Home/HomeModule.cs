/*
 * Prism module that registers the home view for navigation under its type name. Initialization
 * does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;


namespace WPF.Modules.Home
{
    class HomeModule: IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }


        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<HomeView>();
        }
    }
}
