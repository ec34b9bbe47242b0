/*
 * Converts a bool to Visibility for WPF bindings: true shows the element, while false or any
 * non-bool value, including null, collapses it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JaldaVo
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        private object GetVisibility(object value)
        {
            if (!(value is bool)) return Visibility.Collapsed;
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetVisibility(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is unsupported, so a TwoWay binding throws.
            throw new NotSupportedException();
        }


    }
}
