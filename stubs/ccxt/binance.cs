// Stand-in for ccxt's binance exchange: the spot order book from GET /api/v3/depth.
using System;
using System.Text.Json;

namespace ccxt
{
    public class binance : Exchange
    {
        public binance() : base("CCXT_BINANCE_URL", "https://api.binance.com")
        {
        }

        protected override string OrderBookPath(string marketId)
        {
            return "/api/v3/depth?symbol=" + Uri.EscapeDataString(marketId) + "&limit=1000";
        }

        protected override (JsonElement bids, JsonElement asks) Sides(JsonElement answer)
        {
            return (answer.GetProperty("bids"), answer.GetProperty("asks"));
        }
    }
}
