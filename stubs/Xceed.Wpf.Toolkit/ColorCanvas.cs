// Stands in for Xceed.Wpf.Toolkit's ColorCanvas: a colour picker with a preview, sliders for
// alpha (when UsingAlphaChannel), red, green and blue, and the colour as a hexadecimal string.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    public class ColorCanvas : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorCanvas),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorPropertyChanged));
        public static readonly DependencyProperty UsingAlphaChannelProperty = DependencyProperty.Register("UsingAlphaChannel", typeof(bool), typeof(ColorCanvas),
            new FrameworkPropertyMetadata(true, (d, e) => ((ColorCanvas)d).ShowColor()));
        public static readonly DependencyProperty HexadecimalStringProperty = DependencyProperty.Register("HexadecimalString", typeof(string), typeof(ColorCanvas),
            new FrameworkPropertyMetadata("#FF000000", OnHexadecimalStringPropertyChanged));
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorCanvas));

        private readonly Rectangle _preview = new Rectangle { Height = 24, Stroke = Brushes.Gray };
        private readonly Slider[] _sliders = new Slider[4];
        private readonly TextBox _hex = new TextBox();
        private readonly StackPanel _panel;
        private bool _bShowing;

        public ColorCanvas()
        {
            StackPanel panel = new StackPanel { Width = 200 };
            panel.Children.Add(_preview);
            for (int i = 0; i < 4; i++)
            {
                _sliders[i] = new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1 };
                _sliders[i].ValueChanged += (s, e) => OnSliderChanged();
                panel.Children.Add(_sliders[i]);
            }
            _hex.LostFocus += (s, e) => HexadecimalString = _hex.Text;
            panel.Children.Add(_hex);
            AddVisualChild(panel);
            AddLogicalChild(panel);
            _panel = panel;
            ShowColor();
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index) { return _panel; }

        protected override Size MeasureOverride(Size constraint)
        {
            _panel.Measure(constraint);
            return _panel.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _panel.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public bool UsingAlphaChannel
        {
            get { return (bool)GetValue(UsingAlphaChannelProperty); }
            set { SetValue(UsingAlphaChannelProperty, value); }
        }

        public string HexadecimalString
        {
            get { return (string)GetValue(HexadecimalStringProperty); }
            set { SetValue(HexadecimalStringProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorCanvas c = (ColorCanvas)d;
            c.ShowColor();
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        private static void OnHexadecimalStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorCanvas c = (ColorCanvas)d;
            if (c._bShowing)
                return;
            try
            {
                c.SelectedColor = (Color)ColorConverter.ConvertFromString((string)e.NewValue);
            }
            catch (System.FormatException)
            {
                c.ShowColor();
            }
        }

        private void ShowColor()
        {
            if (_panel == null || _bShowing)
                return;
            _bShowing = true;
            Color col = SelectedColor;
            _preview.Fill = new SolidColorBrush(col);
            _sliders[0].Visibility = UsingAlphaChannel ? Visibility.Visible : Visibility.Collapsed;
            _sliders[0].Value = col.A;
            _sliders[1].Value = col.R;
            _sliders[2].Value = col.G;
            _sliders[3].Value = col.B;
            string hex = UsingAlphaChannel ? col.ToString(CultureInfo.InvariantCulture) : string.Format("#{0:X2}{1:X2}{2:X2}", col.R, col.G, col.B);
            HexadecimalString = hex;
            _hex.Text = hex;
            _bShowing = false;
        }

        private void OnSliderChanged()
        {
            if (_bShowing)
                return;
            SelectedColor = Color.FromArgb(UsingAlphaChannel ? (byte)_sliders[0].Value : (byte)255,
                (byte)_sliders[1].Value, (byte)_sliders[2].Value, (byte)_sliders[3].Value);
        }
    }
}
