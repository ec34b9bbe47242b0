// Stands in for Xceed.Wpf.Toolkit's WatermarkTextBox: a TextBox that shows Watermark while it is
// empty and not focused.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(WatermarkTextBox),
            new FrameworkPropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        private WatermarkAdorner _adorner;

        public WatermarkTextBox()
        {
            Loaded += (s, e) => UpdateWatermark();
        }

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UpdateWatermark();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            // Where no AdornerLayer is found above the box, this stub shows no watermark at all.
            // Xceed's WatermarkTextBox draws the watermark from its own control template, so it
            // does not depend on an adorner layer.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;
            if (_adorner != null)
                layer.Remove(_adorner);
            _adorner = null;
            if (Watermark != null && string.IsNullOrEmpty(Text) && !IsKeyboardFocusWithin)
            {
                _adorner = new WatermarkAdorner(this, Watermark);
                layer.Add(_adorner);
            }
        }

        private class WatermarkAdorner : Adorner
        {
            private readonly ContentPresenter _presenter;

            public WatermarkAdorner(UIElement adorned, object watermark) : base(adorned)
            {
                IsHitTestVisible = false;
                _presenter = new ContentPresenter { Content = watermark, Opacity = 0.5, Margin = new Thickness(4, 2, 2, 2), VerticalAlignment = VerticalAlignment.Center };
                AddVisualChild(_presenter);
            }

            protected override int VisualChildrenCount { get { return 1; } }

            protected override Visual GetVisualChild(int index) { return _presenter; }

            protected override Size MeasureOverride(Size constraint)
            {
                _presenter.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _presenter.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
