using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace JaldaVo
{
    /// <summary>
    /// Resizes and moves a window without a frame. The edge elements are named after the side or
    /// corner they stand for (left, topRight, bottom...); pressing one starts the system's sizing
    /// loop for that side.
    /// </summary>
    public class WindowResizer
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_SIZE = 0xF000;

        // The sizing directions that SC_SIZE takes in its low bits.
        private static readonly Dictionary<string, int> _directions = new Dictionary<string, int>
        {
            { "left", 1 }, { "right", 2 }, { "top", 3 }, { "topLeft", 4 },
            { "topRight", 5 }, { "bottom", 6 }, { "bottomLeft", 7 }, { "bottomRight", 8 }
        };

        private static readonly Dictionary<string, Cursor> _cursors = new Dictionary<string, Cursor>
        {
            { "left", Cursors.SizeWE }, { "right", Cursors.SizeWE }, { "top", Cursors.SizeNS }, { "bottom", Cursors.SizeNS },
            { "topLeft", Cursors.SizeNWSE }, { "bottomRight", Cursors.SizeNWSE }, { "topRight", Cursors.SizeNESW }, { "bottomLeft", Cursors.SizeNESW }
        };

        private readonly Window _window;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public WindowResizer(Window window)
        {
            _window = window;
        }

        public void resizeWindow(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && _directions.TryGetValue(element.Name, out int nDirection))
            {
                IntPtr hWnd = new WindowInteropHelper(_window).Handle;
                SendMessage(hWnd, WM_SYSCOMMAND, new IntPtr(SC_SIZE + nDirection), IntPtr.Zero);
            }
        }

        public void displayResizeCursor(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && _cursors.TryGetValue(element.Name, out Cursor cursor))
                _window.Cursor = cursor;
        }

        public void resetCursor()
        {
            // While a side is held the sizing loop keeps its cursor.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                _window.Cursor = Cursors.Arrow;
        }

        public void dragWindow()
        {
            _window.DragMove();
        }
    }
}
