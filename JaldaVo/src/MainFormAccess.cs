/*
 * Finds the Windows Forms form that hosts a WPF visual through an ElementHost, or returns null
 * when there is none.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using WF = System.Windows.Forms;

namespace JaldaVo
{
    public static class MainFormAccess
    {
        public static WF.Form FindForm(this Visual element)
        {
            HwndSource source = PresentationSource.FromVisual(element) as HwndSource;
            // Null when the visual is not connected to an HwndSource window.
            if (source == null) { return null; }
            WF.Control control = WF.Control.FromChildHandle(source.Handle);
            ElementHost host = control as ElementHost;
            WF.Form theform = host?.FindForm();
            return theform;
        }
    }
}
