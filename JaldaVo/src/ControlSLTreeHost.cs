/*
 * Embeds an existing native window, given by handle, in WPF layout through HwndHost. When WPF
 * builds the host, BuildWindowCore reparents that window under the WPF parent and replaces its
 * style, then returns it as the hosted handle. SetSize converts device-independent units to device
 * pixels before moving the window, and OnWindowPositionChanged repaints it after WPF moves the
 * host. The handle stored by the constructor is the state all these methods share.
 */
using System;
using System.Linq;
using System.Windows.Interop;
using System.Runtime.InteropServices;

using System.Windows.Forms.Integration;

using System.Windows;
using System.Windows.Media;

namespace JaldaVo
{
	class ControlSLTreeHost : HwndHost
	{
		nint hwndControl;
		/// <summary>
		/// The native window taken from the constructor; it is reparented, returned by
		/// BuildWindowCore and targeted by each positioning and repaint call here.
		/// </summary>
		nint hwndHost;

		/// <summary>
		/// Constructor values truncated toward zero, so 120.7 becomes 120.
		/// </summary>
		int hostHeight; 
		int hostWidth;

		/// <summary>
		/// Each flag is a distinct bit, so flags combine with OR; SWP_NOSIZE | SWP_NOMOVE gives
		/// 0x0003.
		/// </summary>
		const short SWP_NOSIZE = 0x0001;
		const short SWP_NOMOVE = 0x0002;
		const short SWP_NOZORDER = 0x0004;
		const short SWP_NOREDRAW = 0x0008;
		const short SWP_NOACTIVATE = 0x0010;

		const short SWP_FRAMECHANGED = 0x0020;  /* The frame changed: send WM_NCCALCSIZE */
		const short SWP_SHOWWINDOW = 0x0040;
		const short SWP_HIDEWINDOW = 0x0080;
		const short SWP_NOCOPYBITS = 0x0100;
		const short SWP_NOOWNERZORDER = 0x0200;  /* Don't do owner Z ordering */
		const short SWP_NOSENDCHANGING = 0x0400;  /* Don't send WM_WINDOWPOSCHANGING */



		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int SetParent(nint hwnd, nint Parent);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int MoveWindow(nint hwnd, int x, int y, int cx, int cy,
			int update);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int InvalidateRect(nint hwnd, nint lpRect, bool bWithBackgrnd);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int UpdateWindow(nint hwnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetWindowLong(nint hwnd, int lOffset);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int SetWindowLong(nint hwnd, int lOffset, int lValue);

		[DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		public static extern bool 
			SetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y,
						 int cx, int cy, int flags);


		[DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		public static extern int
			IsWindow(nint hWnd);


		/// <summary>
		/// Zero passed as the insert-after handle puts the window at the top of the Z order.
		/// </summary>
		nint HWND_TOP = IntPtr.Zero;
		string Name = "";
		public ControlSLTreeHost(nint hwnd, double height, double width, string name = null)
		{
			// An invalid handle only raises a message box; construction still goes on with that
			// handle.
			if(IsWindow(hwnd)==0)
			{
				SLMsgBox.Show("Wrong Windows Handle!");
			}
			if(name!=null)
			{
				this.Name = name;
			}
			hwndHost = hwnd;
			hostHeight = (int)height; 
			hostWidth = (int)width;

			this.Name = name;
		}
		public void SetSize(double X, double Y, double width, double height)
		{
			// FromVisual is null while the host is not connected to a presentation source, so the
			// scale factors stay at 1.
			PresentationSource source = PresentationSource.FromVisual(this);
			double dpiFactor = 1;
			double dpiFactorY = 1;
			if (source != null)
			{
				// The diagonal entries are the horizontal and vertical scale; at 144 DPI both are
				// 1.5, so a width of 200 becomes 300 pixels.
				dpiFactor = source.CompositionTarget.TransformToDevice.M11;
				dpiFactorY = source.CompositionTarget.TransformToDevice.M22;
			}

			// SWP_NOZORDER keeps the stacking order, so only position and size change.
			SetWindowPos(hwndHost, IntPtr.Zero, (int)(X * dpiFactor), (int)(Y * dpiFactorY), (int)(width * dpiFactor), (int)(height * dpiFactorY),
				SWP_NOZORDER);
			UpdateWindow(hwndHost);

		}
		public void RefreshWindow(){
		}

		protected override void OnWindowPositionChanged(Rect rcBoundingBox)
		{
			base.OnWindowPositionChanged(rcBoundingBox);

			// A null rectangle invalidates the whole client area without erasing the background,
			// and UpdateWindow then paints it at once instead of waiting for the message queue.
			InvalidateRect(hwndHost, IntPtr.Zero, false);
			UpdateWindow(hwndHost);
		}



		protected override HandleRef BuildWindowCore(HandleRef hwndParent)
		{
			hwndControl = IntPtr.Zero;

			// Reparent the host
			SetParent(hwndHost, hwndParent.Handle);

			// Turn the host into a plain child window (WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN)
			int nStyle = GetWindowLong(hwndHost, (int)-16);
			nStyle = 0x46000000;
			// SetWindowLong returns the previous style, so nStyle holds the old value afterwards.
			nStyle = SetWindowLong(hwndHost, (int)-16, nStyle);
			return new HandleRef(this, this.hwndHost);
		}
		public void BringClientToTop() {
            if (hwndHost != IntPtr.Zero)
            {
				// With both flags set, the zero coordinates and size are ignored and only the Z
				// order changes.
				ControlSLTreeHost.SetWindowPos(hwndHost, HWND_TOP, 0, 0, 0, 0, (int)SWP_NOSIZE | (int)SWP_NOMOVE);
			}
			
		}
		protected override nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
		{
			// Pass unhandled messages from host to client.
			handled = false;
			return (nint)0;

		}
        protected override void DestroyWindowCore(HandleRef hwnd)
        {

        }

    }
}
