/*
 * Starts the Prism application. The container resolves ShellView as the main window, and this
 * class registers no types of its own. It lists four modules in the catalog, which are resolved
 * and initialised in the order they are added.
 */
using System.Windows;
using Prism;
using Prism.Ioc;
using Prism.Modularity;

namespace WPF
{
    /// <summary>
    /// The start: the shell and its modules.
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            return Container.Resolve<ShellView>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<Modules.LeftMenu.LeftMenuModule>();
            moduleCatalog.AddModule<Modules.Home.HomeModule>();
            moduleCatalog.AddModule<Modules.Test.TestModule>();
            moduleCatalog.AddModule<Modules.OrderBook.OrderBookModule>();
        }
    }
}
