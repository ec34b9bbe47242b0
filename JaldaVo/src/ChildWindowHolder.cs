/*
 * Keeps one shared top-level window over the window that hosts this decorator, and sizes that
 * shared window to match the decorator. On Loaded, it creates the shared window if none exists
 * yet. It then makes the nearest logical Window ancestor its owner, shows it, and hooks the
 * ancestor's message loop. From then on, moves of the ancestor drag the shared window along, and
 * size changes of the decorator resize it. The shared window is static, so every instance uses the
 * same one until it is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace JaldaVo
{
    public class ChildWindowHolder : Decorator, IDisposable
    {
        private const int WM_MOVING = 0x0216;
        /// <summary>
        /// Shared by all instances; the Closed handler resets it to null so that the next Loaded
        /// builds a fresh one.
        /// </summary>
        private static Window wndLayer;
        private Window root;

        /// <summary>
        /// Recurses up the logical tree and returns the first ancestor of type T, or null when the
        /// tree ends; the child itself is never tested.
        /// </summary>
        public static T FindLogicalParentOf<T>(DependencyObject child) where T : FrameworkElement
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(child);
            if (parent == null)
                return null;

            T parentOfType = parent as T;
            if (parentOfType != null)
                return parentOfType;

            return FindLogicalParentOf<T>(parent);
        }

        public ChildWindowHolder()
        {
            SizeChanged += ChildWindowHolder_SizeChanged;
            Loaded += (owner, e) =>
            {
                if (wndLayer == null)
                {
                    wndLayer = new Window();
                    wndLayer.Closed += (layer, args) => wndLayer = null;
                }

                // If there is no logical Window ancestor, root is null: Owner is cleared and no
                // message hook is installed.
                root = FindLogicalParentOf<Window>(this);
                wndLayer.Top = 10;
                wndLayer.Left = 10;
                wndLayer.Width = 100;
                wndLayer.Height = 100;
                wndLayer.Owner = root;
                wndLayer.Show();

                if (root != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(root);
                    HwndSource source = HwndSource.FromHwnd(helper.Handle);
                    if (source != null)
                        source.AddHook(HwndMessageHook);
                }
            };
        }

        /// <summary>
        /// On WM_MOVING, places the shared window 20 units below the host's top and at its left
        /// edge. It returns zero and leaves bHandled false, so the message still gets normal
        /// handling.
        /// </summary>
        private IntPtr HwndMessageHook(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            if (msg == WM_MOVING)
            {
                root = FindLogicalParentOf<Window>(this);
                if (root != null && wndLayer != null)
                {
                    wndLayer.Top = root.Top + 20;
                    wndLayer.Left = root.Left;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Copies the decorator's new size onto the shared window; this does nothing while no
        /// shared window exists.
        /// </summary>
        private void ChildWindowHolder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (wndLayer != null)
            {
                wndLayer.Height = e.NewSize.Height;
                wndLayer.Width = e.NewSize.Width;
            }
        }

        public void Dispose()
        {
        }
    }
}
