using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Controls;


namespace JaldaVo.Win32
{
    public class User32
    {

        /// <summary>
        /// The id must be unique per window. This returns false if the key combination is already
        /// registered. Undo it with UnregisterHotKey using the same hWnd and id.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool RegisterHotKey(
            [In] IntPtr hWnd,
            [In] int id,
            [In] int fsModifiers,
            [In] int vlc);
 
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnregisterHotKey(
            [In] IntPtr hWnd,
            [In] int id);
 
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a zero handle was returned.
        /// </summary>
        [DllImport("user32.dll", SetLastError=true)]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);
      }



    
    public class Kernel32
    {

        /// <summary>
        /// Returns 0 on failure. Global atoms are reference counted system-wide, so every add needs
        /// a matching GlobalDeleteAtom.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern Int32 GlobalAddAtom(
            [In] String Name);

        [DllImport("kernel32.dll")]
        public static extern Int32 GlobalDeleteAtom(
            [In] Int32 atom);

        /// <summary>
        /// Returns IntPtr.Zero on failure. Each successful lock needs a matching GlobalUnlock.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(
            [In] IntPtr hMem);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern Boolean GlobalUnlock(
            [In] IntPtr hMem);
  
    }










    // This class extends NativeWindow and create a delegate member
    // to process message within the underlying Object
    public class NativeWindowWithEvent : NativeWindow
    {
        public event MessageEventHandler ProcessMessage;

        /// <summary>
        /// Default processing runs unless a handler sets the flag. All subscribers share the one
        /// ref flag, so the last writer decides.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (ProcessMessage != null)
            {
                bool    MessageHandled = false;
                ProcessMessage(this, ref m, ref MessageHandled);
                if (!MessageHandled)
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }

    // This is the original subclassing class with a modified constructor
    // It now requires an instance of a Window class and uses the new
    // NativeWindowWithEvent to delegate the Message parsing to the caller
    public class DummyWindowWithEvent : NativeWindowWithEvent, IDisposable
    {

        /// <summary>
        /// Default CreateParams has no visible style, so this creates a hidden window that can
        /// receive messages. On failure the error is logged and Handle stays zero.
        /// </summary>
        public DummyWindowWithEvent()
        {
            try
            {
                CreateParams MyCP = new CreateParams();
                // Set any required window parameters (for example
                // you could subclass a certain window class)

                CreateHandle(MyCP);
            }
            catch (Exception ex)
            {
                TraceLog.Logger(ex.Message + ex.StackTrace.ToString());
            }
        }
         
            /// <summary>
            /// Skips DestroyHandle when no handle was created.
            /// </summary>
            public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                DestroyHandle();
            }
        }
    }
}
