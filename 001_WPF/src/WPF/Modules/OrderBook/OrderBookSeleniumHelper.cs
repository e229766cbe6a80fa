/*
 * Static helpers that drive a chart page in a Chrome session through Selenium. They count
 * indicator legend entries, open one indicator's settings dialog, find inputs and checkboxes by
 * their label text, and press submit. Callers open the settings first, then edit fields, then
 * submit, because the field lookups expect the dialog's labels to be on the page. Each lookup
 * throws when its element is missing, and the callers catch and show that.
 */
using Newtonsoft.Json.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using ProfTraderDesktop.Core.Models.OrderBook;
using System;
using System.Web;

namespace WPF.Modules.OrderBook
{
    class OrderBookSeleniumHelper
    {
        internal static IWebElement FindInput(ChromeDriver driver, string labelName)
        {
            // Finds the first div whose text contains the label and steps up to its parent. It
            // then takes that parent's next sibling element and returns the first input inside it.
            var input = driver
                .FindElement(By.XPath($"//div[contains(text(), '{labelName}')]"))
                .FindElement(By.XPath(".."))
                .FindElement(By.XPath("following-sibling::*[1]"))
                .FindElement(By.TagName("input"));

            return input;
        }

        internal static int IndicatorsCount(ChromeDriver driver)
        {
            var indicators = driver.FindElements(By.CssSelector("[data-name='legend-source-item']"));
            return indicators.Count;
        }

        internal static void OpenSettings(ChromeDriver driver, int indicatorIndex)
        {
            // indicatorIndex is zero-based, and an index at or past the legend count throws from
            // the collection indexer.
            var indicator = driver.FindElements(By.CssSelector("[data-name='legend-source-item']"))[indicatorIndex];
            var actions = new Actions(driver);

            // Hovers at minus half the item's width as a horizontal offset, for example -100 for a
            // width of 200. Only then does it look up the settings button inside the item, and it
            // hovers that button before clicking it.
            var shiftVal = -indicator.Size.Width / 2;
            actions.MoveToElement(indicator, shiftVal, 0).Perform();
            var setingsButton = indicator.FindElement(By.CssSelector("[data-name='legend-settings-action']"));
            actions.MoveToElement(setingsButton).Perform();

            setingsButton.Click();
        }

        internal static void SubmitSettings(ChromeDriver driver)
        {
            var settingsDialog = driver.FindElement(By.XPath("//*[@data-name='indicator-properties-dialog']"));
            var settingsDialogClasses = settingsDialog.GetAttribute("class");
            var submitButton = driver.FindElement(By.XPath("//*[@data-name='submit-button']"));
            submitButton.Click();
        }

        internal static void CheckboxOnOff(ChromeDriver driver, string content, bool newValue)
        {
            // content is matched as a substring of a span nested two levels inside a label.
            var checkbox = driver.FindElement(By.XPath($"//label[span/span[contains(text(), '{content}')]]"));

            try
            {
                // A label holding an svg counts as checked, and a failed lookup counts as
                // unchecked. It clicks only when the current state differs from newValue: an svg
                // with newValue false clicks, while an svg with newValue true does nothing.
                var checkboxState = checkbox.FindElement(By.CssSelector("svg"));

                if (!newValue)
                {
                    checkbox.Click();
                }
            }
            catch (Exception oops)
            {
                if (newValue)
                {
                    checkbox.Click();
                }
            }
        }
    }
}
