/*
 * Backs the order book screen. On demand it fetches and analyzes an exchange's order book, and it
 * writes chosen price levels into a chart indicator's settings in a Chrome session through
 * Selenium. The constructor attaches to the browser in the background and then fills a 1-based
 * list of indicators to choose from. Results land in Analysis, whose setter toggles the copy
 * flags. The copy and support/resistance commands open the chosen indicator's settings, fill its
 * inputs and submit. Symbol and PriceDepth setters keep the analyze button's state in step with
 * whether both hold usable values.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using System.Windows.Input;
using ProfTraderDesktop.Core.Interfaces;
using ProfTraderDesktop.Core.Helpers;
using System.Windows;
using ProfTraderDesktop.Core.Models.OrderBook;
using ProfTraderDesktop.Core;
using ccxt;
using ProfTraderDesktop.Core.Services.OrderBook;
using WPF.CommonModels;
using ProfTraderDesktop.Core.Services.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Interactions;
using Newtonsoft.Json.Linq;


namespace WPF.Modules.OrderBook
{
    public class OrderBookViewModel : BindableBase
    {
        readonly IOrderBookService _orderBookService;
        /// <summary>
        /// Chrome session shared by every browser command. It is null until the background attach
        /// completes, and again after a dead session is dropped.
        /// </summary>
        ChromeDriver _driver;

        OrderBookAnalysis _analysis;
        public OrderBookAnalysis Analysis
        {
            get { return _analysis; }
            set { 
                // Setting null, as each new analysis does first, clears all three copy flags. The
                // two order flow flags also need their own lists to be present.
                _analysis = value; 
                RaisePropertyChanged("Analysis");
                CanCopyOrderFlow = Analysis != null && Analysis.OrderFlow != null;
                CanCopyObiOrderFlow = Analysis != null && Analysis.ObiOrderFlow != null;
                CanCopySupportResistance = Analysis != null;
            }
        }

        string _symbol;
        string _priceDepth = "0.1";
        public string Symbol
        {
            get { return _symbol; }
            set { 
                _symbol = value;
                RaisePropertyChanged("Symbol");
                // Recomputed on every edit of either field, so the button follows validity as the
                // user types.
                IsAnalyzeButtonEnabled = _canEnableAnalysis;
            }
        }
        public string PriceDepth
        {
            get { return _priceDepth; }
            set 
            { 
                _priceDepth = value;
                RaisePropertyChanged("PriceDepth");
                IsAnalyzeButtonEnabled = _canEnableAnalysis;
            }
        }

        /// <summary>
        /// Limit on copied prices: order flow copies up to this many in total, while support and
        /// resistance copy half of it, rounded up, on each side.
        /// </summary>
        int _maxCopyCount = 100;
        public int MaxCopyCount
        {
            get { return _maxCopyCount; }
            set {
                _maxCopyCount = value;
                RaisePropertyChanged("MaxCopyCount");
            }
        }

        bool _isAnalyzeButtonEnabled;
        public bool IsAnalyzeButtonEnabled
        {
            get { return _isAnalyzeButtonEnabled; }
            set { 
                _isAnalyzeButtonEnabled = value;
                RaisePropertyChanged("IsAnalyzeButtonEnabled");
            }
        }

        bool _canCopyOrderFlow;
        public bool CanCopyOrderFlow
        {
            get { return _canCopyOrderFlow; }
            set {
                _canCopyOrderFlow = value;
                RaisePropertyChanged("CanCopyOrderFlow");
            }
        }

        bool _canCopyObiOrderFlow;
        public bool CanCopyObiOrderFlow
        {
            get { return _canCopyObiOrderFlow; }
            set
            {
                _canCopyObiOrderFlow = value;
                RaisePropertyChanged("CanCopyObiOrderFlow");
            }
        }

        bool _CanCopySupportResistance;
        public bool CanCopySupportResistance
        {
            get { return _CanCopySupportResistance; }
            set
            {
                _CanCopySupportResistance = value;
                RaisePropertyChanged("CanCopySupportResistance");
            }
        }

        /// <summary>
        /// AnalyzeHandler recognizes only these two names when it picks an exchange client.
        /// </summary>
        List<string> _exchanges = new List<string>() { "Binance", "Bybit" };

        public List<string> Exchanges
        {
            get { return _exchanges; }
            set { 
                _exchanges = value;
                RaisePropertyChanged("Exchanges");
            }
        }

        string _selectedExchange;
        public string SelectedExchange
        {
            get { return _selectedExchange; }
            set {
                _selectedExchange = value;
                RaisePropertyChanged("SelectedExchange");
            }
        }

        bool _isDiagonalComparison;
        public bool IsDiagonalComparison
        {
            get { return _isDiagonalComparison; }
            set { 
                _isDiagonalComparison = value;
                RaisePropertyChanged("IsDiagonalComparison");
            }
        }

        bool _isAttachedToBrowser;
        public bool IsAttachedToBrowser
        {
            get { return _isAttachedToBrowser; }
            set 
            {
                _isAttachedToBrowser = value; 
                RaisePropertyChanged("IsAttachedToBrowser");
                // Keeps IsDetached as the negation whenever this flag changes.
                IsDetached = !value;
            }
        }

        bool _isDetached;
        public bool IsDetached
        {
            get { return _isDetached; }
            set {
                _isDetached = value;
                RaisePropertyChanged("IsDetached");
            }
        }

        public bool IsDebug => false;

        /// <summary>
        /// 1-based positions of the chart's indicator legend items, filled by
        /// RefreshIndicatorsHandler.
        /// </summary>
        IEnumerable<int> _IndicatorIndexes;
        public IEnumerable<int> IndicatorIndexes
        {
            get { return _IndicatorIndexes; }
            set 
            {
                _IndicatorIndexes = value;
                RaisePropertyChanged("IndicatorIndexes");
            }
        }

        int _SelectedIndicatorIndex;
        public int SelectedIndicatorIndex
        {
            get { return _SelectedIndicatorIndex; }
            set 
            {
                _SelectedIndicatorIndex = value;
                RaisePropertyChanged("SelectedIndicatorIndex");
            }
        }

        /// <summary>
        /// Symbol must be non-empty and PriceDepth must parse, in the current culture, to a
        /// positive number. For example "0.1" passes, while "0", "-1", "" and "abc" fail.
        /// </summary>
        bool _canEnableAnalysis => Symbol != null && Symbol.Length > 0 && PriceDepth != null && double.TryParse(PriceDepth, out var parsedDepth) && parsedDepth > 0;

        /// <summary>
        /// Label texts or label prefixes that the Selenium helpers match as substrings inside the
        /// indicator's settings dialog.
        /// </summary>
        const string USE_SEQUENTIAL_LEVELS = "Use Sequential Levels";
        const string PRICE_LEVELS = "Price Levels (comma-separated, sorted)";
        const string RESISTANCE_LEVELS = "Resistance Levels (comma";
        const string SUPPORT_LEVELS = "Support Levels (comma";

        public OrderBookViewModel(IOrderBookService orderBookService)
        {
            // Defaults the exchange to the first list entry, "Binance".
            SelectedExchange = Exchanges[0];

            _orderBookService = orderBookService;
            if(_driver != null && _driver.SessionId != null)
            {
                IsAttachedToBrowser = true;
            }
            else
            {
                // Attaches on a background task so construction does not wait for the browser. On
                // success it fills the indicator list; on failure it marks the view detached and
                // shows the error.
                Task.Run(async () =>
                {
                    try
                    {
                        _driver = await SeleniumHelper.AttachChrome("https://www.tradingview.com", true);
                        IsAttachedToBrowser = true;
                        this.RefreshIndicatorsHandler();
                    }
                    catch (Exception oops)
                    {
                        IsAttachedToBrowser = false;
                        MessageBox.Show(oops.Message);
                    }
                });
            }
            
        }

        /// <summary>
        /// Each read builds a new command, and none of these commands has a can-execute condition.
        /// </summary>
        public ICommand AnalyzeCommand { get { return new DelegateCommand(AnalyzeHandler); } }

        /// <summary>
        /// Both copy commands share one handler, and the list to copy arrives as the command
        /// parameter from the view.
        /// </summary>
        public ICommand CopyOrderFlowCommand { get { return new DelegateCommand<List<OrderLevelModel>>(CopyOrderFlowHandler); } }
        public ICommand CopyObiOrderFlowCommand { get { return new DelegateCommand<List<OrderLevelModel>>(CopyOrderFlowHandler); } }
        public ICommand SetSupportAndResistanceCommand { get { return new DelegateCommand(SetSupportAndResistanceHandler); } }
        public ICommand RefreshIndicatorsCommand { get { return new DelegateCommand(RefreshIndicatorsHandler); } }
        public ICommand CheckAttachStatus { get { return new DelegateCommand(() =>
        {
            if (_driver != null)
            {
                try
                {
                    // Reading the window handles makes a round trip to the browser, which throws a
                    // WebDriverException if the session is gone.
                    _ = _driver.WindowHandles;
                }
                catch (WebDriverException webException)
                {
                    // Only an invalid-session error leads to reattaching; other driver errors
                    // leave the state as it was.
                    if (webException.Message.Contains("invalid session id"))
                    {
                        this.IsAttachedToBrowser = false;
                        // Ends the old driver's process before a new one takes its place.
                        _driver.Dispose();
                        _driver = null;

                        Task.Run(async () =>
                        {
                            try
                            {
                                // Reattaches in the background like the constructor does, but does
                                // not refresh the indicator list afterwards.
                                _driver = await SeleniumHelper.AttachChrome("https://www.tradingview.com", true);
                                this.IsAttachedToBrowser = true;
                            }
                            catch (Exception oops)
                            {
                                MessageBox.Show(oops.Message);
                            }
                        });

                    }

                }
            }
            else
            {
                this.IsAttachedToBrowser = false;
            }
        }); } }

        public ICommand TestCommand { get { return new DelegateCommand(() => {
            try
            {
                // The picker is 1-based and the legend list is zero-based, so choosing 2 opens
                // legend item index 1.
                OrderBookSeleniumHelper.OpenSettings(this._driver, this.SelectedIndicatorIndex - 1);
            }
            catch (Exception oops)
            {
                MessageBox.Show(oops.Message);
            }
        }); } }

        void RefreshIndicatorsHandler() 
        {
            // Without a driver, the view is marked detached and nothing else happens.
            if(_driver == null)
            {
                this.IsAttachedToBrowser = false;
                return;
            }

            try
            {
                var count = OrderBookSeleniumHelper.IndicatorsCount(_driver);
                // Example: three legend items give the choices 1, 2, 3 with 1 selected. Zero items
                // give an empty list while 1 is still selected.
                this.IndicatorIndexes = Enumerable.Range(1, count);
                this.SelectedIndicatorIndex = 1;
            }
            catch (WebDriverException oops)
            {
                // A dead session only marks the view detached, with no message; any other error is
                // shown.
                if (oops.Message.Contains("invalid session id"))
                {
                    this.IsAttachedToBrowser = false;
                }
                else
                {
                    MessageBox.Show(oops.Message);
                }
            }
            catch (Exception oops)
            {
                MessageBox.Show(oops.Message);
            }
        }

        void SetSupportAndResistanceHandler()
        {
            try
            {
                (string res, string sup) = CreateSupportAndResistanceStrings(this.Analysis.ResistanceLevels, this.Analysis.SupportLevels);

                // The level strings are built first, so a missing analysis fails before any dialog
                // opens. The steps then follow the dialog: open settings, switch sequential levels
                // off, fill both inputs, submit.
                OrderBookSeleniumHelper.OpenSettings(this._driver, this.SelectedIndicatorIndex - 1);
                OrderBookSeleniumHelper.CheckboxOnOff(this._driver, USE_SEQUENTIAL_LEVELS, false);

                var resistanceInput = OrderBookSeleniumHelper.FindInput(this._driver, RESISTANCE_LEVELS);
                SetLevels(resistanceInput, res);
                var supportInput = OrderBookSeleniumHelper.FindInput(this._driver, SUPPORT_LEVELS);
                SetLevels(supportInput, sup);

                OrderBookSeleniumHelper.SubmitSettings(this._driver);
            }
            catch (Exception oops)
            {
                MessageBox.Show(oops.Message);
            }
        }

        void SetLevels(IWebElement input, string levelsString)
        {
            // Selecting all and deleting first makes the new text replace the field's content
            // instead of adding to it.
            input.SendKeys(Keys.Control + "a");
            input.SendKeys(Keys.Backspace);
            input.SendKeys(levelsString);

        }

        async void AnalyzeHandler() 
        {
            // The fetch runs off the UI thread. Because the method is async void, callers cannot
            // await it, so every error is caught and shown inside.
            await Task.Run(async () => {
                try
                {
                    // Clearing first removes the old results and resets the copy flags while the
                    // fetch runs.
                    Analysis = null;
                    // Convert.ToDecimal follows the current culture and throws on text it cannot
                    // parse, which lands in the catch below.
                    var depth = Convert.ToDecimal(PriceDepth);

                    CcxtWrapper wrapper = null;

                    // A new exchange client and service are built on every run from the current
                    // selection.
                    if(SelectedExchange == "Binance")
                    {
                        wrapper = new CcxtWrapper(new ccxt.binance());
                    }
                    else if(SelectedExchange == "Bybit")
                    {
                        wrapper = new CcxtWrapper(new ccxt.bybit());
                    }

                    var orderBookService = new OrderBookService(wrapper);
                    // The symbol is uppercased before the request, so "btcusdt" becomes "BTCUSDT".
                    // The grouped result and the same depth then feed the analysis together with
                    // the diagonal comparison flag.
                    var groupedOrderBookConcurrenct = await orderBookService.GroupOrders(Symbol.ToUpper(), depth);
                    Analysis = orderBookService.AnalyzeOrderBook(groupedOrderBookConcurrenct, depth, true, IsDiagonalComparison);
                }
                catch (Exception oops)
                {
                    MessageBox.Show(oops.Message);
                }
            });
        }

        void CopyOrderFlowHandler(List<OrderLevelModel> orderFlow)
        {
            try
            {
                var pricesString = CreateOrderFlowString(orderFlow);

                var indicatorsCount = OrderBookSeleniumHelper.IndicatorsCount(this._driver);

                OrderBookSeleniumHelper.OpenSettings(this._driver, this.SelectedIndicatorIndex - 1);
                // Order flow fills the single price-level list, so sequential levels are switched
                // on here, while the support/resistance path switches them off.
                OrderBookSeleniumHelper.CheckboxOnOff(this._driver, USE_SEQUENTIAL_LEVELS, true);

                var pricesInput = OrderBookSeleniumHelper.FindInput(this._driver, PRICE_LEVELS);
                // Same clear-then-type sequence as SetLevels.
                pricesInput.SendKeys(Keys.Control + "a");
                pricesInput.SendKeys(Keys.Backspace);
                pricesInput.SendKeys(pricesString);

                OrderBookSeleniumHelper.SubmitSettings(this._driver);

            }
            catch (Exception oops)
            {
                MessageBox.Show(oops.Message);
            }
        }

        string CreateOrderFlowString(List<OrderLevelModel> orderFlow)
        {
            var asks = orderFlow.FindAll(o => o.LevelType == OrderLevelType.Ask).Select(o => o.Price);
            var bids = orderFlow.FindAll(o => o.LevelType == OrderLevelType.Bid).Select(o => o.Price);

            // The returned string holds the first MaxCopyCount prices of orderFlow in the given
            // order, regardless of side. For example, 250 levels with a count of 100 give 100
            // prices joined by ", ". A count of zero or less gives an empty string.
            var takenInflow = orderFlow.Take(MaxCopyCount).ToList();

            var halfMaxForEachSide = (int)Math.Ceiling((decimal)MaxCopyCount / 2);

            asks = asks.Take(halfMaxForEachSide);
            bids = bids.Take(halfMaxForEachSide);

            var takenAsks = takenInflow.Select(o => o.Price);

            var all = bids.Concat(asks);
            var pricesString = String.Join(", ", takenAsks);

            return pricesString;
        }

        (string resistanceStrings, string supportStrings) CreateSupportAndResistanceStrings(
            List<OrderLevelModel> asks, 
            List<OrderLevelModel> bids)
        {
            // Asks become resistance and bids become support, each kept in list order. Null lists
            // throw from Select.
            var askPrices = asks.Select(o => o.Price);
            var bidPrices= bids.Select(o => o.Price);

            // Half the copy limit, rounded up: 100 gives 50 per side, 5 gives 3 and 1 gives 1.
            var halfMaxForEachSide = (int)Math.Ceiling((decimal)MaxCopyCount / 2);
            askPrices = askPrices.Take(halfMaxForEachSide);
            bidPrices = bidPrices.Take(halfMaxForEachSide);

            var resistanceStrings = String.Join(", ", askPrices);
            var supportsStrings = String.Join(", ", bidPrices);


            // An empty side is written as "0" instead of an empty string.
            if(resistanceStrings.Length == 0)
            {
                resistanceStrings = "0";
            }

            if (supportsStrings.Length == 0)
            {
                supportsStrings = "0";
            }

            return (resistanceStrings, supportsStrings);
        }
    }
}
