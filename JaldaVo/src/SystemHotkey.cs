using System;
using System.Windows.Forms;
using JaldaVo.Win32;

namespace JaldaVo
{
    /// <summary>
    /// A system-wide hot key: setting Shortcut registers it on a hidden message window, and
    /// Pressed is raised on each WM_HOTKEY.
    /// </summary>
    public class SystemHotkey : IDisposable
    {
        private const int WM_HOTKEY = 0x0312;

        private DummyWindowWithEvent _window = new DummyWindowWithEvent();
        private int _id;
        private Shortcut _shortcut = Shortcut.None;

        public event EventHandler Pressed;

        public SystemHotkey()
        {
            _window.ProcessMessage += OnMessage;
        }

        public Shortcut Shortcut
        {
            get => _shortcut;
            set
            {
                Unregister();
                _shortcut = value;
                if (value == Shortcut.None)
                    return;
                Keys keys = (Keys)value;
                int modifiers = 0;
                if ((keys & Keys.Alt) == Keys.Alt)
                    modifiers |= (int)Modifiers.MOD_ALT;
                if ((keys & Keys.Control) == Keys.Control)
                    modifiers |= (int)Modifiers.MOD_CONTROL;
                if ((keys & Keys.Shift) == Keys.Shift)
                    modifiers |= (int)Modifiers.MOD_SHIFT;
                _id = Kernel32.GlobalAddAtom("SystemHotkey" + GetHashCode());
                if (!User32.RegisterHotKey(_window.Handle, _id, modifiers, (int)(keys & Keys.KeyCode)))
                    TraceLog.Log("SystemHotkey: RegisterHotKey failed for " + value);
            }
        }

        private void OnMessage(object sender, ref Message msg, ref bool handled)
        {
            if (msg.Msg == WM_HOTKEY && (int)msg.WParam == _id)
            {
                handled = true;
                Pressed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Unregister()
        {
            if (_id != 0)
            {
                User32.UnregisterHotKey(_window.Handle, _id);
                Kernel32.GlobalDeleteAtom(_id);
                _id = 0;
            }
        }

        public void Dispose()
        {
            Unregister();
            _window.Dispose();
        }
    }
}
