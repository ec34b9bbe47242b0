// Stands in for DesignInControl's RangeSlider: a track with two thumbs that pick LowerValue and
// UpperValue within Minimum..Maximum, the lower never above the upper.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DesignInControl
{
    public class RangeSlider : UserControl
    {
        private const double ThumbWidth = 10;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(0.0, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(100.0, OnRangeChanged));
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged,
                (d, v) => Math.Max(((RangeSlider)d).Minimum, Math.Min((double)v, ((RangeSlider)d).UpperValue))));
        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged,
                (d, v) => Math.Min(((RangeSlider)d).Maximum, Math.Max((double)v, ((RangeSlider)d).LowerValue))));

        private readonly Canvas _canvas = new Canvas { Height = 20, Background = Brushes.Transparent };
        private readonly Rectangle _track = new Rectangle { Height = 4, Fill = Brushes.Gray };
        private readonly Rectangle _range = new Rectangle { Height = 4, Fill = Brushes.SteelBlue };
        private readonly Thumb _lowerThumb = new Thumb { Width = ThumbWidth, Height = 20 };
        private readonly Thumb _upperThumb = new Thumb { Width = ThumbWidth, Height = 20 };

        public RangeSlider()
        {
            Canvas.SetTop(_track, 8);
            Canvas.SetTop(_range, 8);
            _canvas.Children.Add(_track);
            _canvas.Children.Add(_range);
            _canvas.Children.Add(_lowerThumb);
            _canvas.Children.Add(_upperThumb);
            _lowerThumb.DragDelta += (s, e) => LowerValue += e.HorizontalChange * ValuePerPixel();
            _upperThumb.DragDelta += (s, e) => UpperValue += e.HorizontalChange * ValuePerPixel();
            SizeChanged += (s, e) => Place();
            Content = _canvas;
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(UpperValueProperty);
            d.CoerceValue(LowerValueProperty);
            ((RangeSlider)d).Place();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RangeSlider)d).Place();
        }

        private double TrackWidth()
        {
            return Math.Max(0, ActualWidth - ThumbWidth);
        }

        private double ValuePerPixel()
        {
            return TrackWidth() > 0 ? (Maximum - Minimum) / TrackWidth() : 0;
        }

        private double Position(double value)
        {
            return Maximum > Minimum ? (value - Minimum) / (Maximum - Minimum) * TrackWidth() : 0;
        }

        private void Place()
        {
            double lower = Position(LowerValue), upper = Position(UpperValue);
            _track.Width = TrackWidth();
            Canvas.SetLeft(_track, ThumbWidth / 2);
            _range.Width = Math.Max(0, upper - lower);
            Canvas.SetLeft(_range, lower + ThumbWidth / 2);
            Canvas.SetLeft(_lowerThumb, lower);
            Canvas.SetLeft(_upperThumb, upper);
        }
    }
}
