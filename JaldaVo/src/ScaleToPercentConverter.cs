/*
 * Converts between a fractional scale and a whole-number percentage for WPF data binding, and back
 * again from either a string or a double.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JaldaVo
{
    /// <summary>
    /// Converts from a double to a whole-number percentage
    /// by multiplying by 100
    /// </summary>
    public class ScaleToPercentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast to int truncates, so 0.1234 becomes 12.34 and then 12, returned as a
            // double; a round trip therefore drops any fraction of a percent.
            return (double)(int)((double)value * 100);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Typed text such as "150" gives 1.5; this parse uses the current culture rather than
            // the culture argument.
            if (value is string)
            {
                return System.Convert.ToDouble(value) / 100.0;
            }
            return ((double)value) / 100.0;
        }

        #endregion

    }
}
