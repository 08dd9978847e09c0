/*
 * Binds a radio button's checked state to a shared value. The button is checked when the value
 * equals the ConverterParameter. Checking it writes the parameter back to the source. Unchecking
 * returns Binding.DoNothing, which leaves the source unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace PTest
{
    public class RadioButtonCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
