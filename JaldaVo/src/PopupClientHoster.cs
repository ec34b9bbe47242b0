/*
 * Keeps a separate WPF window positioned and sized exactly over a placement element of another
 * window. The constructor finds the element's window, subscribes to that window's moves and the
 * element's resizes, and unsubscribes on Closed. It shows itself, with that window as Owner, only
 * once that window is visible. On each move or resize, OnSizeLocationChanged converts the
 * element's owner-relative rectangle to device pixels and screen coordinates and moves this window
 * there.
 */
using JaldaVo;
using System;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for PopupClientHoster.xaml
    /// </summary>
    public partial class PopupClientHoster : Window
    {
        FrameworkElement _placementTarget;

        /// <summary>
        /// placementTarget must already sit inside a Window; the owner found here is dereferenced
        /// right away.
        /// </summary>
        public PopupClientHoster(FrameworkElement placementTarget)
        {
            InitializeComponent();

            _placementTarget = placementTarget;

            var owner = Window.GetWindow(placementTarget);

            // The handlers are kept in locals so the Closed lambda can remove the same delegate
            // instances.
            EventHandler onLocationChanged = ((a, b) => OnSizeLocationChanged());
            SizeChangedEventHandler onSizeChanged = ((a, b) => OnSizeLocationChanged());
            owner.LocationChanged += onLocationChanged;
            _placementTarget.SizeChanged += onSizeChanged;
            Closed += ((a, b) =>
            {
                owner.LocationChanged -= onLocationChanged;
                _placementTarget.SizeChanged -= onSizeChanged;
            });

            if (owner.IsVisible == true)
            {
                Owner = owner;
                Show();
            }
            else
            {
                // This handler removes itself on the first visible change, or when this window
                // closes first.
                DependencyPropertyChangedEventHandler onVisibleChanged = null;
                onVisibleChanged = ((a,b) =>
                {
                    if (owner.IsVisible == true)
                    {
                        owner.IsVisibleChanged -= onVisibleChanged;
                        Owner = owner;
                        Show();
                    }
                });
                owner.IsVisibleChanged += onVisibleChanged;
                Closed += ((a, b) => owner.IsVisibleChanged -= onVisibleChanged);
            }
        }

        /// <summary>
        /// Returns early while Owner is unset, which covers the time before a hidden owner becomes
        /// visible. TransformToDevice scales DIPs to pixels: at 150% scaling a 100x40 element
        /// becomes 150x60. The point, still relative to the owner, goes through
        /// Win32p.ClientToScreen with the owner's handle before Win32p.MoveWindow places this
        /// window.
        /// </summary>
        private void OnSizeLocationChanged()
        {
            if (Owner == null)
                return;
            var point = _placementTarget.TranslatePoint(new Point(0, 0), Owner);
            var size = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

            var source = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(Owner);

            var factors = source.CompositionTarget;
            point = factors.TransformToDevice.Transform(point);
            size = factors.TransformToDevice.Transform(size);

            var point1 = new Win32p.POINT(point);
            var wh = source.Handle;
            Win32p.ClientToScreen(wh, ref point1);

            var point2 = new Win32p.POINT(size);
            var hwnd = ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle;
            Win32p.MoveWindow(hwnd, point1.X, point1.Y, point2.X, point2.Y, true);
        }
    }
}
