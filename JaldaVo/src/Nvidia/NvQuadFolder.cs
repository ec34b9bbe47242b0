/*
 * Draws a one-pixel gray frame around a grid that holds four 4-pixel SteelBlue bars, one for each
 * MarkerPosition, all collapsed at the start. ShowCountMarks shows or hides one bar. All four bars
 * share one grid cell, so they overlap at the corners.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldaVo.Nvidia
{
    /// <summary>
    /// Output preview of the media-center transfer: a frame that shows a count mark on each side
    /// chosen with ShowCountMarks.
    /// </summary>
    public class NvQuadFolder : UserControl
    {
        /// <summary>
        /// The order of the values matters, because a value cast to int is the index into _marks.
        /// </summary>
        public enum MarkerPosition { Left, Right, Top, Bottom }

        private readonly Border[] _marks = new Border[4];

        public NvQuadFolder()
        {
            var grid = new Grid();
            for (int i = 0; i < _marks.Length; i++)
            {
                var pos = (MarkerPosition)i;
                // Left and Right bars are 4 wide with an automatic (NaN) height, so they stretch
                // top to bottom. Top and Bottom bars are 4 high and stretch across the width.
                _marks[i] = new Border
                {
                    Background = Brushes.SteelBlue,
                    Width = pos == MarkerPosition.Left || pos == MarkerPosition.Right ? 4 : double.NaN,
                    Height = pos == MarkerPosition.Top || pos == MarkerPosition.Bottom ? 4 : double.NaN,
                    HorizontalAlignment = pos == MarkerPosition.Left ? HorizontalAlignment.Left : pos == MarkerPosition.Right ? HorizontalAlignment.Right : HorizontalAlignment.Stretch,
                    VerticalAlignment = pos == MarkerPosition.Top ? VerticalAlignment.Top : pos == MarkerPosition.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Stretch,
                    Visibility = Visibility.Collapsed
                };
                grid.Children.Add(_marks[i]);
            }
            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = grid };
        }

        public void ShowCountMarks(bool show, MarkerPosition position)
        {
            // A value outside the four named ones throws IndexOutOfRangeException.
            _marks[(int)position].Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
