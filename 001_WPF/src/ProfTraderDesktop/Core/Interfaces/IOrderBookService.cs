/*
 * Contract for fetching a symbol's book grouped by depth, then analysing a grouped book.
 */
using System.Threading.Tasks;
using ProfTraderDesktop.Core.Models.OrderBook;

namespace ProfTraderDesktop.Core.Interfaces
{
    public interface IOrderBookService
    {
        Task<GroupedOrderBook> GroupOrders(string symbol, decimal depth);

        OrderBookAnalysis AnalyzeOrderBook(GroupedOrderBook orderBook, decimal depth, bool calculateObi, bool isDiagonalComparison);
    }
}
