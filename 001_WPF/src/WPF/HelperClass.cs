/*
 * Rebuilds a pie chart's legend so it shows one entry per data item of the chart's first series,
 * labelled with the item's Country. Each entry's Interior is bound to that series' Interior
 * through an InteriorConverter given the item's index. It stops early if the chart holds no
 * series, the first series is not a PieSeries, or its items are not a List<Model>.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Charts;

namespace WPF
{
    /// <summary>
    /// Helper class used to update legends.
    /// </summary>
    public static class HelperClass
    {
        #region Methods

        /// <summary>
        /// Updates the legend items with the interior colors of the first pie series.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        public static void Changed(object sender)
        {
            var series = sender as PieSeries;
            if (series.Area == null || series.Area.Series == null || series.Area.Series.Count == 0)
                return;
            if (!(series.Area.Series[0] is PieSeries))
                return;
            if (series.Area.Series != null && series.Area.Series.Count != 0)
            {

                // Entries always come from the chart's first series, whichever series raised the
                // call.
                var foodData = (series.Area.Series[0].ItemsSource as List<Model>);

                if (foodData != null)
                {
                    ObservableCollection<LegendItem> legendData = new ObservableCollection<LegendItem>();
                    for (int i = 0; i < foodData.Count; i++)
                    {
                        LegendItem item = new LegendItem()
                        {
                            Series = series.Area.Series[0],
                            Item = foodData[i],
                            Label = foodData[i].Country,
                        };
                        legendData.Add(item);
                        Binding binding = new Binding();
                        binding.Source = series.Area.Series[0];
                        binding.Path = new PropertyPath("Interior");
                        binding.Converter = new InteriorConverter(series.Area.Series[0]);
                        // The item's position picks its color, so the third item passes 2.
                        binding.ConverterParameter = i;
                        BindingOperations.SetBinding(item, LegendItem.InteriorProperty, binding);
                    }
                    var legend = (series.Area as SfChart).Legend as ChartLegend;

                    // A legend that is not a ChartLegend is left unchanged.
                    if (legend != null)
                        legend.ItemsSource = legendData;
                }
            }
        }
        #endregion
    }
}
