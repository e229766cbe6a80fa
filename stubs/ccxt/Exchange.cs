// Stand-in for ccxt's exchange base class: fetches a spot order book from an exchange's public API.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace ccxt
{
    public abstract class Exchange
    {
        static readonly HttpClient http = new HttpClient();

        // The API address: the environment variable named by the exchange, else its public address.
        protected readonly string apiUrl;

        protected Exchange(string urlSetting, string publicUrl)
        {
            apiUrl = (Environment.GetEnvironmentVariable(urlSetting) ?? publicUrl).TrimEnd('/');
        }

        /// <summary>The order book of a unified symbol such as BTC/USDT: [price, amount] pairs, best first.</summary>
        public async Task<OrderBook> FetchOrderBook(string symbol)
        {
            string body = await http.GetStringAsync(apiUrl + OrderBookPath(symbol.Replace("/", "")));
            using JsonDocument json = JsonDocument.Parse(body);
            (JsonElement bids, JsonElement asks) = Sides(json.RootElement);
            return new OrderBook { bids = Levels(bids), asks = Levels(asks) };
        }

        // The path and query of the exchange's order-book endpoint for a market id such as BTCUSDT.
        protected abstract string OrderBookPath(string marketId);

        // The bids and asks arrays of the exchange's answer.
        protected abstract (JsonElement bids, JsonElement asks) Sides(JsonElement answer);

        static List<decimal[]> Levels(JsonElement side)
        {
            return side.EnumerateArray()
                .Select(level => new[] { Number(level[0]), Number(level[1]) })
                .ToList();
        }

        // Prices and amounts come as strings.
        static decimal Number(JsonElement value)
        {
            return decimal.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    public class OrderBook
    {
        public List<decimal[]> bids;
        public List<decimal[]> asks;
    }
}
