/*
 * Static accessors for the key string and the demo expiry date, plus an instance method that opens
 * the demo welcome dialog modally over the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
     public partial class MainView : UserControl
    {
        public static string GetKeys()
        {
            return sm_Keys;
        }

        public static DateTime GetDemoExpiryDate()
        {
            // Call only when IsDemo is true: a zero year, month or day makes the DateTime
            // constructor throw.
            return new DateTime(sm_DemoVear, sm_DemoMonth, sm_DemoDay);
        }

        public static bool IsDemo()
        {
            return sm_DemoVear != 0 || sm_DemoMonth != 0 || sm_DemoDay != 0;
        }
        public void OpenWelcomeDemoDialog()
        {
           WelcomeDemoWindow demodlg = new WelcomeDemoWindow(this);
            SetParentMainWindowHandle(demodlg);
            demodlg.ShowDialog();
        }
    }
}
