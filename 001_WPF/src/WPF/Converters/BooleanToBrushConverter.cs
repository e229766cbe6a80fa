/*
 * Turns a bound boolean into a brush. The converter parameter may carry two color names split by a
 * pipe, with the true color first. With any other parameter, true becomes green and false becomes
 * red. A non-boolean value gets a transparent brush, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WPF.Converters
{
    public class BooleanToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                // Example: "Lime|Gray" splits into two parts, so true gives a lime brush and false
                // a gray one. "Lime" alone has one part and takes the default branch.
                var colors = parameter?.ToString()?.Split('|');
                if (colors != null && colors.Length == 2)
                {
                    var yesColor = (Color)ColorConverter.ConvertFromString(colors[0]);
                    var noColor = (Color)ColorConverter.ConvertFromString(colors[1]);

                    // Explicitly return the correct color based on the boolean value
                    if (!boolValue)
                    {
                        return new SolidColorBrush(noColor);
                    }

                    return new SolidColorBrush(yesColor);
                }
                else
                {
                    // Default behavior if no parameter is provided
                    if (!boolValue)
                    {
                        return Brushes.Red;
                    }

                    return Brushes.Green;
                }
            }

            return Brushes.Transparent;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
