// Stand-in for Prism's application base class: builds the container, loads the modules and shows the shell.
using System.Linq;
using System.Windows;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation.Regions;

namespace Prism
{
    public abstract class PrismApplication : Application
    {
        readonly Container container = new Container();

        public IContainerProvider Container => container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var regionManager = new RegionManager(container);
            RegionManager.Current = regionManager;
            ViewModelLocator.Container = container;
            // Only the region manager and the container are registered here. Prism also registers
            // its event aggregator, dialog and module services.
            container.RegisterInstance<IRegionManager>(regionManager);
            container.RegisterInstance<IContainerProvider>(container);
            RegisterTypes(container);

            var catalog = new ModuleCatalog();
            ConfigureModuleCatalog(catalog);
            var modules = catalog.Modules.Select(type => (IModule)container.Resolve(type)).ToList();
            foreach (IModule module in modules)
                module.RegisterTypes(container);

            Window shell = CreateShell();
            MainWindow = shell;
            foreach (IModule module in modules)
                module.OnInitialized(container);
            shell.Show();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }
    }
}
