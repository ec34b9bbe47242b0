/*
 * Opens and closes the modeless welcome window, which is kept in _WelcomeDialog, and shows the
 * about window modally.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
     public partial class MainView : UserControl
    {
        public void OpenWelcomeDialog(string type, string permissions)
        {
            // Any earlier welcome window is closed first, so only one is tracked at a time.
            CloseWelcomeDialog();
            _WelcomeDialog = new WelcomeWindow(this, type, permissions);
            SetParentMainWindowHandle(_WelcomeDialog);
            _WelcomeDialog.Show();
        }
        public void CloseWelcomeDialog()
        {
            if (_WelcomeDialog != null)
            {
                _WelcomeDialog.Close();
                _WelcomeDialog = null;
            }
        }

        public void OpenAboutDialog()
        {
            AboutWindow aboutdlg = new AboutWindow(_DataPath);
            SetParentMainWindowHandle(aboutdlg);
            // The about window is modal, so this call returns only after it closes.
            aboutdlg.ShowDialog();

        }
  }
}
