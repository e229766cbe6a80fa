/*
 * Groups three private float properties: price, quantity and running sum.
 */
namespace WPF.CommonModels
{
    internal class OrderBookOrder
    { 
        float Price { get; set; }
        float Quantity { get; set; }
        float Sum { get; set; }
    }
}
