/*
 * Keeps a Popup laid over the window that owns it. When the popup loads, the behavior walks up the
 * logical tree to the enclosing Window, then hooks that window's Win32 message stream. Every size
 * or move message re-places the popup at absolute screen coordinates, inset from the window's
 * edges. The hook is installed only when both a Window ancestor and its HwndSource exist, so a
 * popup without such an ancestor is never repositioned.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace JaldaVo
{
    public class AutoRepositionPopupBehavior : Behavior<Popup>
    {
        /// <summary>
        /// Win32 message ids for a window whose size has changed, that is being sized, and that is
        /// being moved.
        /// </summary>
        private const int WM_SIZE = 0x05;
        private const int WM_SIZING = 0x214;
        private const int WM_MOVING = 0x216;
        private Window root;

        /// <summary>
        /// Climbs through visual parents for Visual or Visual3D nodes and through logical parents
        /// for anything else, then returns the last node that had no parent; an element without a
        /// parent returns itself.
        /// </summary>
        private DependencyObject GetTopmostParent(DependencyObject element)
        {
            DependencyObject lastChecked = element;
            DependencyObject tmp = element;

            while (tmp != null)
            {
                lastChecked = tmp;
                if (tmp is System.Windows.Media.Visual || tmp is System.Windows.Media.Media3D.Visual3D)
                    tmp = System.Windows.Media.VisualTreeHelper.GetParent(tmp);
                else
                    tmp = LogicalTreeHelper.GetParent(tmp);
            }

            return lastChecked;
        }

        /// <summary>
        /// Recursive search of the logical tree only: returns the nearest ancestor of type T, never
        /// the child itself, or null once the root is passed.
        /// </summary>
        public static T FindLogicalParentOf<T>(DependencyObject child) where T : FrameworkElement
        {
            DependencyObject parentDepObj = LogicalTreeHelper.GetParent(child);

            if (parentDepObj == null)
            {
                return null;
            }

            if (parentDepObj is T parent)
            {
                return parent;
            }
            else
            {
                return FindLogicalParentOf<T>(parentDepObj);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            root = FindLogicalParentOf<Window>(AssociatedObject);
            if (root != null)
            {
                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(root);

                //Enables to receive Window Messages
                HwndSource mainWindowSrc = HwndSource.FromHwnd(windowInteropHelper.Handle);

                if (mainWindowSrc != null)
                {
                    mainWindowSrc.AddHook(HwndMessageHook);
                }
            }
        }

        /// <summary>
        /// Returns zero and leaves bHandled false, so the window still handles every message
        /// itself; messages other than the three listed are ignored.
        /// </summary>
        private IntPtr HwndMessageHook(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            switch (msg)
            {
                case WM_SIZE:
                case WM_SIZING:
                case WM_MOVING:
                    Update();
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Insets the popup 5 units left and right and 25 top and 5 bottom: a window at Left 100,
        /// Top 50 with width 800 and height 600 gives offsets 105 and 75, width 790 and height 570.
        /// </summary>
        public void Update(int width, int height)
        {
            AssociatedObject.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            AssociatedObject.HorizontalOffset = root.Left + 5;
            AssociatedObject.VerticalOffset = root.Top + 25;
            AssociatedObject.Height = height - 30;
            AssociatedObject.Width = width - 10;
        }

        /// <summary>
        /// Looks the window up again and runs a layout pass first, then applies the same insets as
        /// above using the window's own Width and Height instead of passed values.
        /// </summary>
        public void Update()
        {
            Window root = FindLogicalParentOf<Window>(AssociatedObject);
            root.UpdateLayout();
            AssociatedObject.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            AssociatedObject.HorizontalOffset = root.Left + 5;
            AssociatedObject.VerticalOffset = root.Top + 25;
            AssociatedObject.Height = root.Height - 30;
            AssociatedObject.Width = root.Width - 10;
        }
    }
}
