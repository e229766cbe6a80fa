/*
 * Converts equipment objects into display strings for WPF data binding. Each converter reads
 * public fields of the bound object and returns null for types it does not handle. ConvertBack
 * hands the target value back unchanged, so edited text is never parsed back into an object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ClassLibrary1;

namespace WPF
{
    [ValueConversion(typeof(Printer), typeof(string))]
    public class PrinterConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as cast yields null for both a null value and a non-Printer value, so both cases
            // fall through to return null.
            Printer p = value as Printer;
            if (p != null)
                return p.nom + " " + p.col.ToString();
            return null;
        }

        public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    [ValueConversion(typeof(Printer), typeof(string))]
    public class EquipmentConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Printer)
            {
                Printer p = value as Printer;
                // For example, nom "P1" and year 2010 give "Printer P1 2010".
                return "Printer " + p.nom + " " + p.year;

            }
            if (value is Computer)
            {
                Computer p = value as Computer;
                return "Computer " + p.nom + " " + p.year;
            }

            // A null value also ends here, because both is checks are false for null.
            return null;
        }

        public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
