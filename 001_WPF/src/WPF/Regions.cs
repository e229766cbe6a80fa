/*
 * Holds region name constants used when placing views and requesting navigation.
 */
namespace WPF
{
    class Regions
    {
        public const string MainRegion = "MainRegion";
        public const string LeftMenuRegion = "LeftMenuRegion";
        
        public const string HomeRegion = "HomeRegion";

        public const string OrderBookRegion = "OrderBookRegion";
    }
}
