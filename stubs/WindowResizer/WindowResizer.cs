// Stands in for the WindowResizer helper: sizes a borderless window from its edge rectangles
// (named left, right, top, topLeft, topRight, bottom, bottomLeft, bottomRight) and moves it.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace JaldaVo
{
    public class WindowResizer
    {
        private const uint WM_SYSCOMMAND = 0x112;
        private const int SC_SIZE = 0xF000;
        private static readonly string[] Edges = { "", "left", "right", "top", "topLeft", "topRight", "bottom", "bottomLeft", "bottomRight" };
        private static readonly Cursor[] EdgeCursors = { Cursors.Arrow, Cursors.SizeWE, Cursors.SizeWE, Cursors.SizeNS, Cursors.SizeNWSE,
            Cursors.SizeNESW, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeNWSE };
        private readonly Window _window;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public WindowResizer(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// The SC_SIZE direction of the edge rectangle sender (1..8), or 0 for any other element.
        /// </summary>
        private static int Edge(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            return element == null ? 0 : Math.Max(0, Array.IndexOf(Edges, element.Name));
        }

        public void resizeWindow(object sender)
        {
            int edge = Edge(sender);
            HwndSource source = PresentationSource.FromVisual(_window) as HwndSource;
            if (edge == 0 || source == null || Mouse.LeftButton != MouseButtonState.Pressed)
                return;
            SendMessage(source.Handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + edge), IntPtr.Zero);
        }

        public void displayResizeCursor(object sender)
        {
            _window.Cursor = EdgeCursors[Edge(sender)];
        }

        public void resetCursor()
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                _window.Cursor = Cursors.Arrow;
        }

        public void dragWindow()
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                _window.DragMove();
        }
    }
}
