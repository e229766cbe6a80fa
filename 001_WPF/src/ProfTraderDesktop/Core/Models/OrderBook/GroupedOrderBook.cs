using System.Collections.Generic;

namespace ProfTraderDesktop.Core.Models.OrderBook
{
    /// <summary>
    /// An order book grouped by price depth, each side best first.
    /// </summary>
    public class GroupedOrderBook
    {
        public List<OrderLevelModel> Bids { get; set; }
        public List<OrderLevelModel> Asks { get; set; }
    }
}
