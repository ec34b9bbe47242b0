using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace JaldaVo
{
// Multiconverter class that links texbox focus to visibility
public class TextInputToVisibilityConverter : System.Windows.Data.IMultiValueConverter
{
    /// <summary>
    /// Collapsed when values[1] is true or values[0] is false. Visible otherwise, including when
    /// either input is not a bool.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Always test MultiValueConverter inputs for non-null
        // (to avoid crash bugs for views in the designer)
        if (values[0] is bool && values[1] is bool)
        {
            bool hasText = !(bool)values[0];
            if ((bool)values[1] || hasText)
                return Visibility.Collapsed;
        }
        return Visibility.Visible;
    }
    /// <summary>
    /// One-way only; ConvertBack throws.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
/// <summary>
/// Inverse of the converter above for bool inputs: Visible when values[1] is true or values[0] is
/// false. Non-bool inputs give Collapsed.
/// </summary>
public class TextInputToVisibilityConverter2 : System.Windows.Data.IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Always test MultiValueConverter inputs for non-null
        // (to avoid crash bugs for views in the designer)
        if (values[0] is bool && values[1] is bool)
        {
            bool hasText = !(bool)values[0];
            if ((bool)values[1])
                return Visibility.Visible;
            else if (hasText)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }
        return Visibility.Collapsed;
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


}
}
