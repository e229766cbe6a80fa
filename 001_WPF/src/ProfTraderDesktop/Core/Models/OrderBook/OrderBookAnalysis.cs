/*
 * Holds the results of one order-book analysis. ObiOrderFlow is null unless imbalance ordering was
 * requested.
 */
using System.Collections.Generic;

namespace ProfTraderDesktop.Core.Models.OrderBook
{
    public class OrderBookAnalysis
    {
        public List<OrderLevelModel> OrderFlow { get; set; }
        public List<OrderLevelModel> ObiOrderFlow { get; set; }
        public List<OrderLevelModel> SupportLevels { get; set; }
        public List<OrderLevelModel> ResistanceLevels { get; set; }
    }
}
