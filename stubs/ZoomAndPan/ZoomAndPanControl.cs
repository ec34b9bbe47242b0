// Stands in for ZoomAndPan's ZoomAndPanControl: a ContentControl that shows its content at its
// natural size, scaled by ContentScale and scrolled to ContentOffsetX/Y (content units). Content
// smaller than the view is centred. The zoom focus is the content point at the view centre.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZoomAndPan
{
    /// <summary>
    /// This stub does not implement IScrollInfo, so a surrounding ScrollViewer cannot scroll it.
    /// The ZoomAndPan library's ZoomAndPanControl does implement IScrollInfo.
    /// </summary>
    public class ZoomAndPanControl : ContentControl
    {
        /// <summary>
        /// The scale limits are fixed constants in this stub. The library exposes them as the
        /// settable MinContentScale and MaxContentScale dependency properties.
        /// </summary>
        private const double MinContentScale = 0.01;
        private const double MaxContentScale = 10.0;

        public static readonly DependencyProperty ContentScaleProperty = DependencyProperty.Register("ContentScale", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(1.0, OnContentScaleChanged, (d, v) => Math.Min(Math.Max((double)v, MinContentScale), MaxContentScale)));
        public static readonly DependencyProperty ContentOffsetXProperty = DependencyProperty.Register("ContentOffsetX", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0, OnContentOffsetChanged, (d, v) => ((ZoomAndPanControl)d).CoerceOffset((double)v, true)));
        public static readonly DependencyProperty ContentOffsetYProperty = DependencyProperty.Register("ContentOffsetY", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0, OnContentOffsetChanged, (d, v) => ((ZoomAndPanControl)d).CoerceOffset((double)v, false)));
        public static readonly DependencyProperty ContentZoomFocusXProperty = DependencyProperty.Register("ContentZoomFocusX", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0));
        public static readonly DependencyProperty ContentZoomFocusYProperty = DependencyProperty.Register("ContentZoomFocusY", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0));
        public static readonly DependencyProperty ContentViewportWidthProperty = DependencyProperty.Register("ContentViewportWidth", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0));
        public static readonly DependencyProperty ContentViewportHeightProperty = DependencyProperty.Register("ContentViewportHeight", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0));

        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TranslateTransform _translate = new TranslateTransform();
        private readonly TransformGroup _transform = new TransformGroup();
        private Size _extent;
        private bool _bZooming;

        public event EventHandler ContentScaleChanged;

        public ZoomAndPanControl()
        {
            ClipToBounds = true;
            _transform.Children.Add(_scale);
            _transform.Children.Add(_translate);
        }

        public double ContentScale
        {
            get { return (double)GetValue(ContentScaleProperty); }
            set { SetValue(ContentScaleProperty, value); }
        }

        public double ContentOffsetX
        {
            get { return (double)GetValue(ContentOffsetXProperty); }
            set { SetValue(ContentOffsetXProperty, value); }
        }

        public double ContentOffsetY
        {
            get { return (double)GetValue(ContentOffsetYProperty); }
            set { SetValue(ContentOffsetYProperty, value); }
        }

        public double ContentZoomFocusX
        {
            get { return (double)GetValue(ContentZoomFocusXProperty); }
            set { SetValue(ContentZoomFocusXProperty, value); }
        }

        public double ContentZoomFocusY
        {
            get { return (double)GetValue(ContentZoomFocusYProperty); }
            set { SetValue(ContentZoomFocusYProperty, value); }
        }

        public double ContentViewportWidth
        {
            get { return (double)GetValue(ContentViewportWidthProperty); }
            set { SetValue(ContentViewportWidthProperty, value); }
        }

        public double ContentViewportHeight
        {
            get { return (double)GetValue(ContentViewportHeightProperty); }
            set { SetValue(ContentViewportHeightProperty, value); }
        }

        /// <summary>
        /// Zooms to newContentScale keeping the content point contentZoomFocus where it is in the
        /// view, then calls callback.
        /// </summary>
        public void ZoomAboutPoint(double newContentScale, Point contentZoomFocus, EventHandler callback)
        {
            double viewX = _translate.X + contentZoomFocus.X * ContentScale;
            double viewY = _translate.Y + contentZoomFocus.Y * ContentScale;
            _bZooming = true;
            ContentScale = newContentScale;
            UpdateViewport();
            ContentOffsetX = contentZoomFocus.X - viewX / ContentScale;
            ContentOffsetY = contentZoomFocus.Y - viewY / ContentScale;
            _bZooming = false;
            UpdateView();
            if (callback != null)
                callback(this, EventArgs.Empty);
        }

        /// <summary>
        /// Zooms to newContentScale about the zoom focus, then calls callback.
        /// </summary>
        public void ZoomTo(double newContentScale, EventHandler callback)
        {
            ZoomAboutPoint(newContentScale, new Point(ContentZoomFocusX, ContentZoomFocusY), callback);
        }

        private static void OnContentScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomAndPanControl c = (ZoomAndPanControl)d;
            if (!c._bZooming)
            {
                // Keeps the zoom focus at the view centre.
                double focusX = c.ContentZoomFocusX, focusY = c.ContentZoomFocusY;
                c.UpdateViewport();
                c._bZooming = true;
                c.ContentOffsetX = focusX - c.ContentViewportWidth / 2;
                c.ContentOffsetY = focusY - c.ContentViewportHeight / 2;
                c._bZooming = false;
                c.UpdateView();
            }
            if (c.ContentScaleChanged != null)
                c.ContentScaleChanged(c, EventArgs.Empty);
        }

        private static void OnContentOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomAndPanControl c = (ZoomAndPanControl)d;
            if (!c._bZooming)
                c.UpdateView();
        }

        private double CoerceOffset(double value, bool bX)
        {
            double max = bX ? _extent.Width - ActualWidth / ContentScale : _extent.Height - ActualHeight / ContentScale;
            return Math.Max(0, Math.Min(value, max));
        }

        private void UpdateViewport()
        {
            ContentViewportWidth = ActualWidth / ContentScale;
            ContentViewportHeight = ActualHeight / ContentScale;
        }

        private void UpdateView()
        {
            UpdateViewport();
            CoerceValue(ContentOffsetXProperty);
            CoerceValue(ContentOffsetYProperty);
            _scale.ScaleX = _scale.ScaleY = ContentScale;
            double w = _extent.Width * ContentScale, h = _extent.Height * ContentScale;
            _translate.X = w < ActualWidth ? (ActualWidth - w) / 2 : -ContentOffsetX * ContentScale;
            _translate.Y = h < ActualHeight ? (ActualHeight - h) / 2 : -ContentOffsetY * ContentScale;
            ContentZoomFocusX = ContentOffsetX + ContentViewportWidth / 2;
            ContentZoomFocusY = ContentOffsetY + ContentViewportHeight / 2;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size child = base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(double.IsInfinity(constraint.Width) ? child.Width : constraint.Width,
                double.IsInfinity(constraint.Height) ? child.Height : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (VisualChildrenCount > 0)
            {
                UIElement child = (UIElement)GetVisualChild(0);
                _extent = child.DesiredSize;
                child.Arrange(new Rect(_extent));
                child.RenderTransform = _transform;
            }
            Dispatcher.BeginInvoke(new Action(UpdateView));
            return arrangeBounds;
        }
    }
}
