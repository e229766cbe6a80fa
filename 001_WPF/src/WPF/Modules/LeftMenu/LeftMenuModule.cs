/*
 * Prism module that places the left menu view into the left menu region as soon as it is
 * constructed with the injected region manager. It registers no types.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation.Regions;

namespace WPF.Modules.LeftMenu
{
    class LeftMenuModule : IModule
    {
        public LeftMenuModule(IRegionManager regionManager)
        {
            regionManager.RegisterViewWithRegion<LeftMenuView>(Regions.LeftMenuRegion);
        }
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }


        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }
    }
}
