using System.Threading.Tasks;

namespace ProfTraderDesktop.Core
{
    /// <summary>
    /// The one door to a ccxt exchange that the services use.
    /// </summary>
    public class CcxtWrapper
    {
        readonly ccxt.Exchange _exchange;

        public CcxtWrapper(ccxt.Exchange exchange)
        {
            _exchange = exchange;
        }

        public Task<ccxt.OrderBook> FetchOrderBook(string symbol)
        {
            return _exchange.FetchOrderBook(symbol);
        }
    }
}
