/*
 * Prism module that registers the test view for navigation under its type name. Its constructor
 * and initialization do nothing.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation.Regions;


namespace WPF.Modules.Test
{
    class TestModule: IModule
    {
        public TestModule(IRegionManager regionManager) 
        {
        }
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }


        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<TestView>();
        }
    }
}
