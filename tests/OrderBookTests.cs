/*
 * Tests the order book service end to end against a local HTTP server standing in for Binance and
 * Bybit, and tests its analysis of a fixed book. LocalServer takes a free loopback port, answers
 * every request with one fixed body and records the request path, which the tests check for each
 * exchange's URL. Each exchange class is given an environment variable name for its base URL, and
 * each test sets that variable to its server before building the exchange. Levels renders results
 * as compact strings such as b100.0:3.5 for comparison. A last test opens a served page through
 * SeleniumHelper.AttachChrome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ProfTraderDesktop.Core;
using ProfTraderDesktop.Core.Models.OrderBook;
using ProfTraderDesktop.Core.Services.OrderBook;
using ProfTraderDesktop.Core.Services.Selenium;
using Xunit;

namespace Tests
{
    // A one-answer HTTP server on 127.0.0.1 that records the request it was sent.
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public string Url { get; }
        public string RequestPath { get; private set; }

        public LocalServer(string contentType, string body)
        {
            // Port 0 lets the OS pick a free port. The probe is stopped at once so HttpListener
            // can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Serves requests in the background until the listener closes, always with the same
            // body.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Dispose closes the listener, the pending GetContextAsync throws and the
                    // loop ends quietly.
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // Each request overwrites this, so only the last path and query are kept.
                    RequestPath = context.Request.Url.PathAndQuery;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = contentType;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class OrderBookTests
    {
        static OrderLevelModel Bid(decimal price, decimal quantity) => new OrderLevelModel { Price = price, Quantity = quantity, LevelType = OrderLevelType.Bid };
        static OrderLevelModel Ask(decimal price, decimal quantity) => new OrderLevelModel { Price = price, Quantity = quantity, LevelType = OrderLevelType.Ask };

        /// <summary>
        /// decimal keeps its scale in ToString, so 100.0 and 100 render differently and the
        /// expected strings pin the scale as well.
        /// </summary>
        static string Levels(IEnumerable<OrderLevelModel> levels) =>
            string.Join(" ", levels.Select(l => (l.LevelType == OrderLevelType.Bid ? "b" : "a") + l.Price + ":" + l.Quantity));

        /// <summary>
        /// Built with null because the tests that use it call only AnalyzeOrderBook.
        /// </summary>
        static readonly OrderBookService service = new OrderBookService(null);

        /// <summary>
        /// Worked for step 0.5: bids fall to the step below, so 100.40 and 100.05 go to 100.0 (1.5
        /// + 2 = 3.5) and 99.90 goes to 99.5. Asks rise to the step above, so 100.45 and 100.50 go
        /// to 100.5 (2 + 0.25 = 2.25) and 100.60 goes to 101.0. Bids are listed high to low, asks
        /// low to high.
        /// </summary>
        static void AssertGrouped(GroupedOrderBook book)
        {
            Assert.Equal("b100.0:3.5 b99.5:1", Levels(book.Bids));
            Assert.Equal("a100.5:2.25 a101.0:4", Levels(book.Asks));
        }

        [Fact]
        public async Task GroupOrdersFromBinance()
        {
            using var server = new LocalServer("application/json",
                "{\"lastUpdateId\":1,\"bids\":[[\"100.40\",\"1.5\"],[\"100.05\",\"2\"],[\"99.90\",\"1\"]]," +
                "\"asks\":[[\"100.45\",\"2\"],[\"100.50\",\"0.25\"],[\"100.60\",\"4\"]]}");
            // Points the binance class at the local server through the variable named in its
            // constructor.
            Environment.SetEnvironmentVariable("CCXT_BINANCE_URL", server.Url);
            var book = await new OrderBookService(new CcxtWrapper(new ccxt.binance())).GroupOrders("BTC/USDT", 0.5m);
            // The symbol BTC/USDT reaches the exchange as BTCUSDT.
            Assert.StartsWith("/api/v3/depth?symbol=BTCUSDT", server.RequestPath);
            AssertGrouped(book);
        }

        [Fact]
        public async Task GroupOrdersFromBybit()
        {
            // Bybit's asks arrive out of order, yet the grouped book equals Binance's, so grouping
            // sorts the levels itself.
            using var server = new LocalServer("application/json",
                "{\"retCode\":0,\"retMsg\":\"OK\",\"result\":{\"s\":\"BTCUSDT\"," +
                "\"b\":[[\"100.4\",\"1.5\"],[\"100.05\",\"2\"],[\"99.9\",\"1\"]]," +
                "\"a\":[[\"100.6\",\"4\"],[\"100.45\",\"2\"],[\"100.5\",\"0.25\"]],\"ts\":1,\"u\":1}}");
            Environment.SetEnvironmentVariable("CCXT_BYBIT_URL", server.Url);
            var book = await new OrderBookService(new CcxtWrapper(new ccxt.bybit())).GroupOrders("BTC/USDT", 0.5m);
            Assert.StartsWith("/v5/market/orderbook?category=spot&symbol=BTCUSDT", server.RequestPath);
            AssertGrouped(book);
        }

        [Fact]
        public async Task BybitErrorAnswerFails()
        {
            using var server = new LocalServer("application/json", "{\"retCode\":10001,\"retMsg\":\"Not supported symbols\",\"result\":{}}");
            Environment.SetEnvironmentVariable("CCXT_BYBIT_URL", server.Url);
            // A nonzero retCode makes bybit's Sides throw, and the exception reaches the
            // GroupOrders caller with its type and message.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(
                () => new OrderBookService(new CcxtWrapper(new ccxt.bybit())).GroupOrders("NO/PE", 1m));
            Assert.Contains("Not supported symbols", error.Message);
        }

        /// <summary>
        /// Bids descend and asks ascend, with one ask more than bids, so in straight pairing ask
        /// 103 has no partner.
        /// </summary>
        static GroupedOrderBook Book() => new GroupedOrderBook
        {
            Bids = new List<OrderLevelModel> { Bid(99, 5), Bid(98, 1), Bid(97, 8) },
            Asks = new List<OrderLevelModel> { Ask(100, 5), Ask(101, 4), Ask(102, 2), Ask(103, 9) }
        };

        [Fact]
        public void AnalyzePairsStraightAndSplitsSupportAndResistance()
        {
            var analysis = service.AnalyzeOrderBook(Book(), 1m, true, false);
            // Pairs: 99/100 tie -> bid, 98/101 -> ask, 97/102 -> bid, none/103 -> ask.
            Assert.Equal("a103:9 b97:8 b99:5 a101:4", Levels(analysis.OrderFlow));
            // Imbalances: 103 1, 97 0.6, 101 0.6, 99 0.
            Assert.Equal("a103:9 b97:8 a101:4 b99:5", Levels(analysis.ObiOrderFlow));
            // Support keeps the bid winners and resistance the ask winners, each ordered by
            // quantity, largest first.
            Assert.Equal("b97:8 b99:5", Levels(analysis.SupportLevels));
            Assert.Equal("a103:9 a101:4", Levels(analysis.ResistanceLevels));
        }

        [Fact]
        public void AnalyzePairsDiagonallyWithoutObi()
        {
            // Per the test name, this pairs levels diagonally and skips the imbalance flow, so
            // ObiOrderFlow stays null.
            var analysis = service.AnalyzeOrderBook(Book(), 1m, false, true);
            // Ask 100 faces nothing; pairs: 99/101 -> bid, 98/102 -> ask, 97/103 -> ask.
            Assert.Equal("a103:9 a100:5 b99:5 a102:2", Levels(analysis.OrderFlow));
            Assert.Null(analysis.ObiOrderFlow);
        }

        [Fact]
        public void AnalyzeABookWithOneSideEmpty()
        {
            var book = new GroupedOrderBook { Bids = new List<OrderLevelModel> { Bid(99, 1), Bid(98, 3) }, Asks = new List<OrderLevelModel>() };
            var analysis = service.AnalyzeOrderBook(book, 1m, true, true);
            // Every bid faces no ask and wins; the flows list them by quantity, 3 before 1.
            Assert.Equal("b98:3 b99:1", Levels(analysis.OrderFlow));
            Assert.Equal("b98:3 b99:1", Levels(analysis.ObiOrderFlow));
            // No ask wins, so resistance is an empty list rather than null.
            Assert.Empty(analysis.ResistanceLevels);
        }

        [Fact]
        public async Task AttachChromeOpensALocalPage()
        {
            // Serves a page whose title the driver must read back, showing the browser reached the
            // local URL.
            using var server = new LocalServer("text/html", "<html><head><title>Local order book page</title></head><body>ok</body></html>");
            var driver = await SeleniumHelper.AttachChrome(server.Url, false);
            try
            {
                Assert.Equal("Local order book page", driver.Title);
            }
            finally
            {
                // Quit runs in finally so the browser ends even when the assert fails.
                driver.Quit();
            }
        }
    }
}
