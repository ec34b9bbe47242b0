using JaldaVo.Resources;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using System.ComponentModel;
using System;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Security.Permissions;

namespace JaldaVo
{
    /// <summary>
    /// Subclasses the owner's native window so that the license window is resized over it on every
    /// message the owner gets. It detaches when the license window closes.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    class NativeWindowListener : System.Windows.Forms.NativeWindow
    {
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private const int WM_SHOWWINDOW = 0x0018;
        private const int WM_SIZE = 0x0005;
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private LicenseWindow _Holder;

        /**@fn NativeWindowListener(LicenseWindow Holder, IntPtr Handle)
         * @brief Constructor for the NativeWindowListener.
         * @param Holder = Licenseform.
         * @param Handle = handle of the native window to attach to.
        */
        public NativeWindowListener(LicenseWindow Holder, IntPtr Handle)
        {
            // This is hooked up before attaching, so the owner's handle is always released once
            // the license window is closed.
            Holder.Closed += new EventHandler(OnHandleDestroyed);
            this.AssignHandle(Handle);
            _Holder = Holder;
        }

        /**@fn OnHandleDestroyed(object sender, EventArgs e)
         * @brief Occurs when the underlying Win32 window handle for the window is destroyed.
         * @param object = sender: The source of the event.
         * @param EventArgs = e: An EventArgs that contains the event data.
        */
        internal void OnHandleDestroyed(object sender, EventArgs e)
        {
            this.ReleaseHandle();
        }

        /**@fn WndProc(ref Message m)
         * @brief Overrides the default Windows procedure.
         * @param Message m = a Message of the windows message.
        */
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // This runs for every message, not only the ones named above, and before default
            // processing.
            _Holder.SizeToOwner();
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// Interaktionslogik für LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {
        bool _bOkCancel;
        private NativeWindowListener nwOwner;
        public FrameworkElement MainWnd { get; set; }
        private DependencyObject myPopupPlacementTarget;

        /// <summary>
        /// Placement callback for the browser popup. The first candidate sits at the target's
        /// top-left with a vertical primary axis. The fallback sits at WbBorder's bottom-right
        /// corner.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            var placetop = new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical);
            var placerest = new CustomPopupPlacement(new Point(WbBorder.Width, WbBorder.Height), PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[] { placetop, placerest };
        }

        /// <summary>
        /// Loads the file as RTF if it can. If that fails, it shows the browser and navigates it to
        /// the same path.
        /// </summary>
        public LicenseWindow(string fileName)
        {
            InitializeComponent();

            myPopupPlacementTarget = TheGrid;
            Window win = Window.GetWindow(myPopupPlacementTarget);
            if (win != null)
            {
                // A popup does not follow its target when the window moves. Nudging the offset by
                // one and back makes it recompute its placement.
                win.LocationChanged += delegate (object sender, EventArgs args)
                {
                    var offset = WebBrowserHoster.HorizontalOffset;
                    // "force" a new placement by changing the offsets
                    // this is absolutely not elegant, but it works
                    WebBrowserHoster.HorizontalOffset = offset + 1;
                    WebBrowserHoster.HorizontalOffset = offset;
                };
                win.SizeChanged += delegate (object sender, SizeChangedEventArgs args)
                {
                    var offset = WebBrowserHoster.HorizontalOffset;
                    // The popup takes the border's size, so the browser fills exactly the area the
                    // border reserves.
                    WebBrowserHoster.Height = WbBorder.ActualHeight;
                    WebBrowserHoster.Width = WbBorder.ActualWidth;
                };
            }
            else
            {
                // When the grid isn't in a WPF window, the hosting Windows Forms form supplies the
                // move notifications instead.
                System.Windows.Forms.Form fm = MainFormAccess.FindForm(TheGrid);
                if (fm != null)
                {
                    fm.LocationChanged += delegate (object sender, EventArgs args)
                    {
                        var offset = WebBrowserHoster.HorizontalOffset;
                        // "force" a new placement by changing the offsets
                        // this is absolutely not elegant, but it works
                        WebBrowserHoster.HorizontalOffset = offset + 1;
                        WebBrowserHoster.HorizontalOffset = offset;
                    };
                }
            }
            HTMLView.Navigated += Webbroweser_Navigated;


            WebBrowserHoster.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(placePopup);
            WebBrowserHoster.IsOpen = true;

            try
            {
                // Any failure while opening or parsing the file switches to the browser view.
                FileStream sr = new FileStream(fileName, FileMode.Open);
                RtfDisplay.Selection.Load(sr, System.Windows.DataFormats.Rtf);
                RtfDisplay.Visibility = Visibility.Visible;
                HTMLView.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
                HTMLView.Visibility = Visibility.Visible;
                HTMLView.Navigate(fileName);
                RtfDisplay.Visibility = Visibility.Hidden;
            }
            MainView.SetParentMainWindowHandle(this);
            // SizeToOwner reads MainWnd, so it has to be set before the window becomes visible.
            MainWnd = MainView.GetMainView();
        }

        /// <summary>
        /// Sets Silent on the underlying COM browser through the WPF control's private field so
        /// that script errors show no dialogs. Returns without doing anything if the field or its
        /// value is missing.
        /// </summary>
        public void HideJsScriptErrors(System.Windows.Controls.WebBrowser wb)
        {
            FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb); if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { true });
        }

        /// <summary>
        /// With bOkCancel the window shows OK and Cancel instead of Close, drops the outer margin
        /// and is 550 wide. It also keeps its own size instead of covering the owner.
        /// </summary>
        public LicenseWindow(System.IO.Stream stream, bool bOkCancel = false)
        {
            _bOkCancel = bOkCancel;
            this.InitializeComponent();
            HTMLView.Navigated += Webbroweser_Navigated;

            try
            {
                RtfDisplay.Selection.Load(stream, System.Windows.DataFormats.Rtf);
                RtfDisplay.Visibility = Visibility.Visible;
                HTMLView.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {

                RtfDisplay.Visibility = Visibility.Hidden;
                HTMLView.Visibility = Visibility.Visible;
            }
            MainView.SetParentMainWindowHandle(this);
            MainWnd = MainView.GetMainView();

            if (_bOkCancel)
            {
                OkCancel.Visibility = Visibility.Visible;
                Close.Visibility = Visibility.Collapsed;
                MainBdr.Margin = new Thickness(0);
                this.Width = 550;
            }
        }

        private void Webbroweser_Navigated(object sender, NavigationEventArgs e)
        {
            HideJsScriptErrors(sender as WebBrowser);
        }

        /**@fn SizeToOwner()
        * @brief Move and Sizes the License window to Cover the Owner window of the application.
        */
        public void SizeToOwner()
        {
            // An OK/Cancel dialog keeps its own size and position. Otherwise the window covers
            // MainWnd.
            if (!_bOkCancel)
            {
                FrameworkElement  overlays = MainWnd;
                overlays.UpdateLayout();
                if (overlays != null)
                {
                    Width = overlays.ActualWidth;
                    Height = overlays.ActualHeight;
                }
                // The window's top-left is placed on MainWnd's top-left screen point.
                Point gridPoint = overlays.PointToScreen(new System.Windows.Point(0.0d, 0.0d));
                Top = gridPoint.Y;
                Left = gridPoint.X;
            }

        }

        /**@fn IsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        * @brief Checks when the Licenseform Is visibility changed. And act.
        * @param object = sender: The source of the event.
        * @param System.Windows.DependencyPropertyChangedEventArgs = e: An System.Windows.DependencyPropertyChangedEventArgs that contains the event data.
        */
        private void IsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.SizeToOwner();
            }

        }

        /**@fn OnLoaded(object sender, RoutedEventArgs e)
         * @brief Occurs whenever the applicaton window is loaded.
         * @param object = sender: The source of the event.
         * @param System.Windows.RoutedEventArgs = e: An System.Windows.RoutedEventArgs that contains the event data.
        */
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The owner handle is attached only once the window has loaded. From then on, every
            // owner message resizes this window.
            nwOwner = new NativeWindowListener(this, new System.Windows.Interop.WindowInteropHelper(this).Owner);
        }

        /**@fn Owner_LocationChanged(object sender, EventArgs e)
         * @brief Occurs whenever the applicaton window Location Changed.
         * @param object = sender: The source of the event.
         * @param EventArgs = e: An EventArgs that contains the event data.
        */
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            this.SizeToOwner();
        }

        /**@fn Owner_SizeChanged(object sender, SizeChangedEventArgs e)
         * @brief Occurs whenever the applicaton window Size Changed.
         * @param object = sender: The source of the event.
         * @param SizeChangedEventArgs = e: An SizeChangedEventArgs that contains the event data.
        */
        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SizeToOwner();
        }

        /// <summary>
        /// OK and Close share this handler. A result is set only in OK/Cancel mode, so Close leaves
        /// DialogResult null.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_bOkCancel)
                DialogResult = true;
            base.Close();
        }

        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            // Cancel gives false, and OpenMCLicenseWindow reads that as declined.
            if (_bOkCancel)
                DialogResult = false;
            base.Close();
        }

    }
}
