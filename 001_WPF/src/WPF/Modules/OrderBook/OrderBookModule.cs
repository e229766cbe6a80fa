/*
 * Registers the order book view for navigation. It also registers one shared order book service
 * instance for injection, built over a ccxt wrapper around a Binance exchange client.
 */
using ProfTraderDesktop.Core;
using ProfTraderDesktop.Core.Interfaces;
using ProfTraderDesktop.Core.Services.OrderBook;
using Prism.Ioc;
using Prism.Modularity;
using ccxt;

namespace WPF.Modules.OrderBook
{
    partial class OrderBookModule: IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<OrderBookView>();
            containerRegistry.RegisterInstance<IOrderBookService>(new OrderBookService(new CcxtWrapper(new binance())));
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
