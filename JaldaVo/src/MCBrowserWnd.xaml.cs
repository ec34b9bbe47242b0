using System;
using System.ComponentModel;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// The window of the media-center browser (MCBrowse): the page, uploads and downloads.
    /// </summary>
    public partial class MCBrowserWnd : Window
    {
        public MCBrowserWnd()
        {
            InitializeComponent();
        }

        /// <summary>The command the page runs (an image id to show); set after MCbrowser.BasePath.</summary>
        public string cmd
        {
            get { return MCbrowser.Cmd; }
            set { MCbrowser.Navigate(MCbrowser.Url, value); }
        }

        /// <summary>
        /// True when the window may close: no transfer is running, or the user stops it (when
        /// the host program itself closes, it is stopped without asking).
        /// </summary>
        public bool Check4Closing()
        {
            return MCbrowser.CanClose() || MCbrowser.StopTheTransfer();
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!Check4Closing())
                e.Cancel = true;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            MCbrowser.OnClosing();
        }
    }
}
