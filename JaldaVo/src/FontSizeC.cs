/*
 * A dependency object that carries a bindable ItemSize double and three read-only sizes. Those
 * sizes are recomputed on every read by passing the fixed values 18, 28 and 15 through
 * PointsToPixConverter.PixelsToPoints in the vertical direction.
 */
using System.Windows;

namespace JaldaVo
{
    class FontSizeC : DependencyObject
    {
        /// <summary>
        /// Registered under the name ItemSize with a default of 0.0, so reads return 0.0 until a
        /// value is set or bound.
        /// </summary>
        public static readonly DependencyProperty ItemCountProperty =
            DependencyProperty.Register("ItemSize", typeof(double), typeof(FontSizeC), new PropertyMetadata(0.0));

        public double ItemSize
        {
            get { return (double)GetValue(ItemCountProperty); }
            set { SetValue(ItemCountProperty, value); }
        }

        public double FS18
        {
            get
            {
                // A fresh converter is created on each read, and nothing is cached.
                var conv = new PointsToPixConverter();
                return conv.PixelsToPoints(18, PointsToPixConverter.LengthDirection.Vertical);
            }
        }

        public double FS28
        {
            get
            {
                var conv = new PointsToPixConverter();
                return conv.PixelsToPoints(28, PointsToPixConverter.LengthDirection.Vertical);
            }
        }

        public double FS15
        {
            get
            {
                var conv = new PointsToPixConverter();
                return conv.PixelsToPoints(15, PointsToPixConverter.LengthDirection.Vertical);
            }
        }
    }
}
