/*
 * Embeds a native window in this control through a ControlSLTreeHost placed in FilterWndHolder,
 * and hides the parts of it that fall outside a given rectangle by setting a Win32 window region.
 * The FilterWnd setter builds the host once a non-zero handle arrives, taking its height from the
 * native client area. ClipWnd is called with the container's bounds. It compares them with this
 * control's bounds, both in root-visual coordinates, to decide whether the top, the bottom, both
 * or neither are cut off.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using MessageBoxButton = System.Windows.MessageBoxButton;



namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for FilterWindow.xaml
    /// </summary>
    public partial class FilterWindow : UserControl
    {

        /// <summary>
        /// Host for the native window; it is created in the FilterWnd setter and set as
        /// FilterWndHolder's child.
        /// </summary>
        private ControlSLTreeHost slFilterWndControl;

        #region for ClipChild

        /// <summary>
        /// Win32 declarations used by ClipWnd. RECT and POINT mirror the native layouts field by
        /// field, since C# structs are laid out sequentially by default.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [System.Runtime.InteropServices.DllImport("User32.dll", SetLastError = true)]
        static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

        [System.Runtime.InteropServices.DllImport("Gdi32.dll", SetLastError = true)]
        static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [System.Runtime.InteropServices.DllImport("Gdi32.dll", SetLastError = true)]
        static extern bool DeleteObject(IntPtr hObject);

        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern int ScreenToClient(IntPtr hWnd, ref POINT pt);

        /// <summary>
        /// Handle of the hosted native window; it stays zero until a non-zero handle is set.
        /// </summary>
        private IntPtr _FilterWnd = new IntPtr(0);

        // holds X and Y coordinates of a point
        public struct POINT
        {
            public int X;
            public int Y;

            // constructor
            public POINT(int x, int y)
            {
                X = x; Y = y;
            }

            // conversion constructor
            public POINT(System.Drawing.Point pt) : this(pt.X, pt.Y) { }

            // conversion operator
            public static implicit operator System.Drawing.Point(POINT p)
            {
                return new System.Drawing.Point(p.X, p.Y);
            }

            // conversion operator
            public static implicit operator POINT(System.Drawing.Point p)
            {
                return new POINT(p.X, p.Y);
            }
        }

        // rectangle used by the Win32 interop calls
        private struct RECT
        {
            public int Left;        // x position of upper-left corner  
            public int Top;         // y position of upper-left corner  
            public int Right;       // x position of lower-right corner  
            public int Bottom;      // y position of lower-right corner  

            // constructor
            public RECT(int left, int top, int right, int bottom)
            {
                Left = left; Top = top; Right = right; Bottom = bottom;
            }

            /// <summary>
            /// Conversions to and from System.Drawing.Rectangle go through the left, top, right and
            /// bottom edges, so a width is Right minus Left.
            /// </summary>
            public static implicit operator Rectangle(RECT rect)
            { return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom); }

            public static implicit operator RECT(Rectangle rect)
            { return new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom); }
        }

        #endregion
        /// <summary>
        /// The setter does the hosting, so InitializeComponent must run first for FilterWndHolder
        /// to exist.
        /// </summary>
        public FilterWindow(IntPtr hWnd, int Panel)
        {
            this.InitializeComponent();
            FilterWnd = hWnd;
        }

        public IntPtr FilterWnd
        {
            set
            {
                // A zero handle is ignored and leaves any earlier host in place.
                if (value != IntPtr.Zero)
                {
                    _FilterWnd = value;
                    var childSize = new RECT();
                    // A client rectangle starts at 0,0, so Bottom is the client height; the host
                    // width comes from the holder instead.
                    GetClientRect(_FilterWnd, out childSize);

                    // make our host (HWND)
                    slFilterWndControl = new ControlSLTreeHost(_FilterWnd,
                        this.FilterWndHolder.Width, childSize.Bottom, null);

                    FilterWndHolder.Child = slFilterWndControl;

                }
            }
            get
            {
                return _FilterWnd;
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer with ties going to even, so 2.5 becomes 2
        /// and 3.5 becomes 4; values outside int range throw.
        /// </summary>
        public int ConvI(double d)
        {
            return Convert.ToInt32(d);
        }

        // clip a part of the edit-filter window - out of client area
        public void ClipWnd(Rect rc, ScrollViewer Container)
        {
            // Returns early while the control is not connected to a presentation source.
            var source = PresentationSource.FromVisual(this);
            if (source == null || source.RootVisual == null)
                return;
            var root = source.RootVisual;
            var controlSize = new Point(this.FilterWndHolder.RenderSize.Width, this.FilterWndHolder.RenderSize.Height);
            var controlOffset = new Point(this.FilterWndHolder.Padding.Left, this.FilterWndHolder.Padding.Right);
            Rect controlBounds = this.TransformToAncestor(root).TransformBounds(
                new Rect(controlOffset.X, controlOffset.Y, controlSize.X, controlSize.Y));


            RECT wndRC;
            // get the whole window on screen
            GetWindowRect(_FilterWnd, out wndRC);
            var wndScreen = new Rect((double)wndRC.Left, (double)wndRC.Top,
                (double)(wndRC.Right - wndRC.Left), (double)(wndRC.Bottom - wndRC.Top));

            Rect.Intersect(rc, wndScreen);


            Rect rcIn = new Rect();
            IntPtr hRgn = IntPtr.Zero;
            // Top overflow example: a container top of 100, a control top of 80 and a holder
            // height of 60 give rcIn.Y 20 and height 40. The region then keeps rows 20 to 60, in
            // coordinates relative to the native window's upper-left corner.
            if (controlBounds.Top < rc.Top)
            {
                rcIn.X = 0;
                rcIn.Y = rc.Top - controlBounds.Top;
                rcIn.Width = this.FilterWndHolder.ActualWidth;
                rcIn.Height = Math.Max(0, (this.FilterWndHolder.ActualHeight - rcIn.Y));

                hRgn = CreateRectRgn(ConvI(rcIn.X), ConvI(rcIn.Y), ConvI(rcIn.X + rcIn.Width), ConvI(rcIn.Y + rcIn.Height));
            }
            // When both edges overflow, this region keeps the top cut and replaces the one built
            // above, whose handle is released.
            if (controlBounds.Bottom > rc.Bottom)
            {
                rcIn.X = 0;
                rcIn.Y = hRgn != IntPtr.Zero ? rcIn.Y : 0;
                rcIn.Width = this.FilterWndHolder.ActualWidth;
                // Bottom-only example: a control bottom of 170 and a container bottom of 150, with
                // height 60, give 60 - 20 - 0 = 40, keeping rows 0 to 40. Max stops a negative
                // height when the control lies fully below the container.
                rcIn.Height = Math.Max(this.FilterWndHolder.ActualHeight - (controlBounds.Bottom - rc.Bottom) - rcIn.Y, 0);

                if (hRgn != IntPtr.Zero)
                {
                    DeleteObject(hRgn);
                }
                hRgn = CreateRectRgn(ConvI(rcIn.X), ConvI(rcIn.Y), ConvI(rcIn.X + rcIn.Width), ConvI(rcIn.Y + rcIn.Height));
            }

            this.FilterName.Text = string.Format("{0} , {1}", rcIn.Left, controlOffset.Y);

            // A zero handle removes any region, showing the whole window again; after a successful
            // call the system owns the region, so DeleteObject is only for a failed call.
            if (SetWindowRgn(this._FilterWnd, hRgn, false) == 0 && hRgn != IntPtr.Zero)
            {
                DeleteObject(hRgn);
            }

        }

        private void CopyBtnClicked(object sender, RoutedEventArgs e)
        {
        }

        private void OnDragCopyBtn(object sender, DragStartedEventArgs e)
        {
        }

        private void OnDragCopyDelta(object sender, DragDeltaEventArgs e)
        {
        }

        private void OnDragCpyBtnCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        private void HelpButton(object sender, RoutedEventArgs e)
        {
        }

        private void HelpPanel(object sender, RoutedEventArgs e)
        {
        }

        private void CopyBtnClicked(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
