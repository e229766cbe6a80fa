/*
 * Backs the left menu's navigation buttons. Each command asks the region manager to show a view in
 * the main region. The target is named by the view's type name, which matches the key its module
 * registered for navigation. Every read of a command property builds a fresh command, so no
 * command keeps state between clicks.
 */
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation.Regions;

namespace WPF.Modules.LeftMenu
{
    class LeftMenuViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        public LeftMenuViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;

        }
        public ICommand GoToHomeCommand 
        { 
            get 
            {
                return new DelegateCommand(() =>
                {
                    _regionManager.RequestNavigate(Regions.MainRegion, nameof(Modules.Home.HomeView));
                });
            }
        }

        public ICommand GoToOrderBookCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    _regionManager.RequestNavigate(Regions.MainRegion, nameof(Modules.OrderBook.OrderBookView));
                });
            }
        }

        public ICommand GoToTestCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    _regionManager.RequestNavigate(Regions.MainRegion, nameof(Modules.Test.TestView));
                });
            }
        }
        
    }
}
