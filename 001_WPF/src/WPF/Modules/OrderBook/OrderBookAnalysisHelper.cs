/*
 * Declares an empty class in the order book module.
 */
namespace WPF.Modules.OrderBook
{
    class OrderBookAnalysisHelper
    {
        
    }
}
