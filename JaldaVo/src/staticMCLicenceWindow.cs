/*
 * Shows the terms-of-use text in a modal license window with OK and Cancel buttons, and returns
 * true only when the user confirms with OK.
 */
using Microsoft.Web.WebView2.Wpf;
using JaldaVo.Resources;
using System;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Forms;

namespace JaldaVo
{
    public static class staticMCLicenceWindow
    {
        public static bool OpenMCLicenseWindow()
        {
            // The resource string is turned into a byte stream because LicenseWindow loads its
            // content as RTF from a stream.
            Stream stream = new MemoryStream(Encoding.Default.GetBytes(global::JaldaVo.Resources.Resources.TermsOfUse));

            var lw = new LicenseWindow(stream, true);

            lw.AllowsTransparency = false;
            lw.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            // DialogResult = null is false
            Nullable<bool> res = lw.ShowDialog();
            return res == true;
        }
    }
}
