using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProfTraderDesktop.Core.Helpers;
using ProfTraderDesktop.Core.Interfaces;
using ProfTraderDesktop.Core.Models.OrderBook;

namespace ProfTraderDesktop.Core.Services.OrderBook
{
    /// <summary>
    /// The rules:
    /// - GroupOrders fetches the book once and groups it by depth: a bid's price rounds down to a
    ///   multiple of depth, an ask's rounds up; the quantities of one group add up; bids come best
    ///   (highest) first, asks best (lowest) first.
    /// - AnalyzeOrderBook pairs the groups outward from the spread: bid i with ask i, or, with
    ///   isDiagonalComparison, bid i with ask i+1. Of each pair, the level of the larger side goes
    ///   to OrderFlow (a tie goes to the bid; a level with no partner faces zero), ordered by
    ///   quantity, largest first. When calculateObi is true, ObiOrderFlow holds the same levels
    ///   ordered by imbalance |bid - ask| / (bid + ask), largest first; otherwise it is null.
    ///   SupportLevels are OrderFlow's bid levels and ResistanceLevels its ask levels, in
    ///   OrderFlow's order.
    /// </summary>
    public class OrderBookService : IOrderBookService
    {
        readonly CcxtWrapper _wrapper;

        public OrderBookService(CcxtWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public async Task<GroupedOrderBook> GroupOrders(string symbol, decimal depth)
        {
            ccxt.OrderBook book = await _wrapper.FetchOrderBook(symbol);
            return new GroupedOrderBook
            {
                Bids = Group(book.bids, depth, OrderLevelType.Bid).OrderByDescending(l => l.Price).ToList(),
                Asks = Group(book.asks, depth, OrderLevelType.Ask).OrderBy(l => l.Price).ToList()
            };
        }

        static IEnumerable<OrderLevelModel> Group(List<decimal[]> orders, decimal depth, OrderLevelType type)
        {
            return orders
                .GroupBy(o => PriceHelper.RoundToDepth(o[0], depth, type == OrderLevelType.Ask))
                .Select(g => new OrderLevelModel { Price = g.Key, Quantity = g.Sum(o => o[1]), LevelType = type });
        }

        public OrderBookAnalysis AnalyzeOrderBook(GroupedOrderBook orderBook, decimal depth, bool calculateObi, bool isDiagonalComparison)
        {
            List<OrderLevelModel> bids = orderBook.Bids, asks = orderBook.Asks;
            int shift = isDiagonalComparison ? 1 : 0;
            var winners = new List<(OrderLevelModel Level, decimal Imbalance)>();
            // Diagonally, the best ask has no bid to face.
            for (int a = 0; a < shift && a < asks.Count; a++)
                winners.Add(Winner(null, asks[a]));
            for (int i = 0; i < Math.Max(bids.Count, asks.Count - shift); i++)
                winners.Add(Winner(i < bids.Count ? bids[i] : null, i + shift < asks.Count ? asks[i + shift] : null));

            var byQuantity = winners.OrderByDescending(w => w.Level.Quantity).ToList();
            var orderFlow = byQuantity.Select(w => w.Level).ToList();
            return new OrderBookAnalysis
            {
                OrderFlow = orderFlow,
                ObiOrderFlow = calculateObi ? byQuantity.OrderByDescending(w => w.Imbalance).Select(w => w.Level).ToList() : null,
                SupportLevels = orderFlow.FindAll(l => l.LevelType == OrderLevelType.Bid),
                ResistanceLevels = orderFlow.FindAll(l => l.LevelType == OrderLevelType.Ask)
            };
        }

        static (OrderLevelModel, decimal) Winner(OrderLevelModel bid, OrderLevelModel ask)
        {
            decimal b = bid?.Quantity ?? 0, a = ask?.Quantity ?? 0;
            decimal imbalance = b + a == 0 ? 0 : Math.Abs(b - a) / (b + a);
            return (bid != null && b >= a ? bid : ask, imbalance);
        }
    }
}
