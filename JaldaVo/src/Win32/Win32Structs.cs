/*
 * Handler signature that passes a Windows Forms message and a Handled flag by reference.
 */
using System.Windows;

namespace JaldaVo.Win32
{
    public delegate void MessageEventHandler(object Sender, ref System.Windows.Forms.Message msg, ref bool Handled);
}
