// Stand-in for ccxt's bybit exchange: the spot order book from GET /v5/market/orderbook.
using System;
using System.Text.Json;

namespace ccxt
{
    public class bybit : Exchange
    {
        public bybit() : base("CCXT_BYBIT_URL", "https://api.bybit.com")
        {
        }

        protected override string OrderBookPath(string marketId)
        {
            return "/v5/market/orderbook?category=spot&symbol=" + Uri.EscapeDataString(marketId) + "&limit=200";
        }

        // Bybit answers 200 with retCode and retMsg; the book sits in result.b and result.a.
        protected override (JsonElement bids, JsonElement asks) Sides(JsonElement answer)
        {
            if (answer.GetProperty("retCode").GetInt32() != 0)
                throw new InvalidOperationException("bybit: " + answer.GetProperty("retMsg").GetString());
            JsonElement result = answer.GetProperty("result");
            return (result.GetProperty("b"), result.GetProperty("a"));
        }
    }
}
