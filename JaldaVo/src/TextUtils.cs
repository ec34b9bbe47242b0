using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Text measuring for the recent folder/page combos.
    /// </summary>
    public static class TextUtils
    {
        /// <summary>
        /// Width of the text in the default UI font at the given size, in device-independent units.
        /// </summary>
        public static double MeasureString(string text, double fontSize)
        {
            FormattedText formatted = new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                fontSize, Brushes.Black, 1.0);
            return formatted.WidthIncludingTrailingWhitespace;
        }

        /// <summary>
        /// Keeps the first and the last part of the path and drops whole parts from the middle,
        /// putting "..." in their place, until the text fits into maxWidth.
        /// </summary>
        public static string ShortenWithEllipsisAsPath(string path, int maxWidth, double fontSize, char separator = '\\')
        {
            if (string.IsNullOrEmpty(path) || MeasureString(path, fontSize) <= maxWidth)
                return path;
            string[] parts = path.Split(separator);
            string sep = separator.ToString();
            for (int drop = 1; drop < parts.Length - 1; drop++)
            {
                int keepHead = (parts.Length - drop) / 2;
                int keepTail = parts.Length - drop - keepHead;
                string shortened = string.Join(sep, parts, 0, keepHead) + sep + "..." + sep
                    + string.Join(sep, parts, parts.Length - keepTail, keepTail);
                if (MeasureString(shortened, fontSize) <= maxWidth)
                    return shortened;
            }
            string last = parts[parts.Length - 1];
            while (last.Length > 1 && MeasureString("..." + last, fontSize) > maxWidth)
                last = last.Substring(1);
            return "..." + last;
        }
    }
}
