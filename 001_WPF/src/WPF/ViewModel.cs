using System;
using System.Collections.Generic;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.Windows.Shared;

namespace WPF
{
    public class ViewModel
    {

        #region Private Members

        private readonly Random _rnd = new Random();

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds ChartSeriesCollection.
        /// </summary>
        private ChartSeriesCollection series;

        /// <summary>
        ///  Gets or sets the list of series in the chart.
        /// </summary>
        public ChartSeriesCollection Series
        {
            get { return series; }
            set { series = value; }
        }

        /// <summary>
        /// Represents the label template.
        /// </summary>
        public System.Windows.DataTemplate labelTemplate;

        public ICommand BuildPieCommand
        {
            get { return new DelegateCommand<object>(DoSomething); }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Initializes an instance for the <see cref="ViewModel"/> class.
        /// </summary>
        public ViewModel()
        {
            Series = new ChartSeriesCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the pie series with new random data.
        /// </summary>
        private void BuildPie()
        {
            Series.Clear();
            int piecesCount = _rnd.Next(2, 5);
            for (int i = 1; i <= 2; i++)
            {
                ChartAdornmentInfo info = new ChartAdornmentInfo();
                info.ShowLabel = true;
                info.SegmentLabelContent = LabelContent.Percentage;
                labelTemplate = GetAdornmentTemplate();
                if (labelTemplate != null)
                    info.LabelTemplate = labelTemplate;

                var series = new PieSeries()
                {
                    ItemsSource = BuilModel(),
                    XBindingPath = "Country",
                    YBindingPath = "Count",             
                    Label = "series " + i,
                    LabelPosition = CircularSeriesLabelPosition.Inside,
                    AdornmentsInfo = info
                };

                Series.Add(series);
                series.Loaded += series_Loaded;
            }
        }

        /// <summary>
        /// Builds an adornment template and returns adornment template.
        /// </summary>
        /// <returns>TextBlock datatemplate.</returns>
        private System.Windows.DataTemplate GetAdornmentTemplate()
        {
            System.Windows.DataTemplate template = new System.Windows.DataTemplate();
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
            System.Windows.FrameworkElementFactory textBlock = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            System.Windows.FrameworkElementFactory grid = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.Grid));
            binding.Converter = new PieLabelConverter();
            textBlock.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkBlue));
            textBlock.SetValue(System.Windows.Controls.TextBlock.FontSizeProperty, 12.0);
            textBlock.SetBinding(System.Windows.Controls.TextBlock.TextProperty, binding);
            grid.AppendChild(textBlock);
            template.VisualTree = grid;
            return template;
        }

        /// <summary>
        /// Handles the Loaded event of a pie series.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Routed event args.</param>
        private void series_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Updates the legend with the colors of the pie segments.
            HelperClass.Changed(sender);
        }

        /// <summary>
        /// Builds the model with random data for the pie series.
        /// </summary>
        public   List<Model> BuilModel()
        {
            List<Model> Data = new List<Model>
            {
                RamdomModel(), 
                RamdomModel(),
                RamdomModel(),
                RamdomModel(),
                RamdomModel(),
                RamdomModel()
            };
            return Data;
        }

        /// <summary>
        /// Generate ramdom data.
        /// </summary>
        /// <returns>Model object.</returns>
        private Model RamdomModel()
        {
            Model m = new Model { Count = _rnd.Next(50, 300) };
            switch (_rnd.Next(1, 6))
            {

                case 1: m.Country = "Canada"; break;

                case 2: m.Country = "Argentina"; break;

                case 3: m.Country = "USA"; break;

                case 4: m.Country = "Japan"; break;

                case 5: m.Country = "China"; break;
            }

            return m;
        }

        /// <summary>
        /// Builds the pie based on specified commands.
        /// </summary>
        /// <param name="instance">Object.</param>
        private void DoSomething(object instance)
        {
            this.BuildPie();
        }

        #endregion

    }

    public class PieLabelConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string s = value.ToString();
            double input = Double.Parse(s.Remove(s.Length - 1));
            double i = Math.Round(input, 2);

            if (!(i <= -1 || i >= 1))
                return "";

            return string.Format(@"{0} %", i);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
