/*
 * Groups an order book's ask and bid entries as two arrays of orders.
 */
namespace WPF.CommonModels
{
    internal class OrderBook
    {
        OrderBookOrder[] Asks { get; set; }
        OrderBookOrder[] Bids { get; set; }
    }
}
