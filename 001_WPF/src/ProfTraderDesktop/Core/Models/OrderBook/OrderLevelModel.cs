namespace ProfTraderDesktop.Core.Models.OrderBook
{
    public enum OrderLevelType
    {
        Ask,
        Bid
    }

    /// <summary>
    /// One price level of the book: the summed quantity of the orders grouped at Price.
    /// </summary>
    public class OrderLevelModel
    {
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public OrderLevelType LevelType { get; set; }
    }
}
