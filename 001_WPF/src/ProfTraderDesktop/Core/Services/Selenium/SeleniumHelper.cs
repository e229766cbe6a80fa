using System.IO;
using System.Threading.Tasks;
using OpenQA.Selenium.Chrome;

namespace ProfTraderDesktop.Core.Services.Selenium
{
    public static class SeleniumHelper
    {
        // Debian's chromium and chromium-driver; elsewhere Chrome and its driver are found as usual.
        const string DebianDriverFolder = "/usr/bin";
        const string DebianChromium = "/usr/bin/chromium";

        /// <summary>
        /// Starts Chrome through ChromeDriver and opens url; with leaveBrowserRunning the browser
        /// stays open after the driver ends.
        /// </summary>
        public static Task<ChromeDriver> AttachChrome(string url, bool leaveBrowserRunning)
        {
            return Task.Run(() =>
            {
                var options = new ChromeOptions { LeaveBrowserRunning = leaveBrowserRunning };
                ChromeDriverService service;
                if (File.Exists(Path.Combine(DebianDriverFolder, "chromedriver")))
                {
                    options.BinaryLocation = DebianChromium;
                    options.AddArguments("--no-sandbox", "--disable-gpu", "--no-first-run",
                        "--disable-background-networking", "--disable-component-update", "--disable-sync");
                    service = ChromeDriverService.CreateDefaultService(DebianDriverFolder, "chromedriver");
                }
                else
                {
                    service = ChromeDriverService.CreateDefaultService();
                }
                var driver = new ChromeDriver(service, options);
                driver.Navigate().GoToUrl(url);
                return driver;
            });
        }
    }
}
