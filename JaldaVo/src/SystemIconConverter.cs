/*
 * A one-way converter that ignores the bound value. It uses the converter parameter as the name of
 * a public static SystemIcons property, for example Warning, reads that icon by reflection and
 * returns a WPF bitmap built from its handle.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Drawing;
using System.Globalization;

namespace JaldaVo
{
    [ValueConversion(typeof(string), typeof(BitmapSource))]
    public class SystemIconConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            // If the parameter is null or names no such property, a NullReferenceException is
            // thrown. Int32Rect.Empty takes the whole icon.
            BitmapSource foo = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                ((Icon)typeof(SystemIcons).GetProperty(parameter.ToString(), BindingFlags.Static | BindingFlags.Public).GetValue(null, null)).Handle,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            return foo;
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            // Converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
