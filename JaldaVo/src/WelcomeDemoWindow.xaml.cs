/*
 * Shows the demo welcome screen. The constructor picks a background image and product name from
 * MainView.GetProduct(), fills in the buy-key and expiry texts, and disables StartDemo once the
 * demo expiry date has passed. Each button handler forwards a named action in the "WelcomeDemo"
 * group to _MainV.actH.Perform, closing the window first where the action leaves this screen. The
 * enabled state of StartDemo is the flag the close handlers read to tell an expired demo from a
 * running one. The background grid also serves as a handle for dragging the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for WelcomeDemoWindow.xaml
    /// </summary>
    public partial class WelcomeDemoWindow : Window
    {
        /// <summary>
        /// Owner view whose action handler actH receives every button's action; set once in the
        /// constructor.
        /// </summary>
        MainView _MainV;

        /// <summary>
        /// Win32 call that fills a RECT with the client area of a window handle, in client
        /// coordinates, so Left and Top come back as 0.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Win32 call that fills a RECT with a window's outer bounds in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Mirrors the native RECT layout; Sequential keeps the four ints in the order the Win32
        /// calls write them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            /// <summary>
            /// FromLTRB derives the size from the edges: RECT(10, 20, 110, 70) becomes X 10, Y 20,
            /// Width 100, Height 50.
            /// </summary>
            public static implicit operator System.Drawing.Rectangle(RECT rect)
            {
                return System.Drawing.Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
            }

            /// <summary>
            /// Rectangle.Right and Bottom are X+Width and Y+Height, so a round trip through both
            /// operators keeps the same four edges.
            /// </summary>
            public static implicit operator RECT(System.Drawing.Rectangle rect)
            {
                return new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);
            }
        }

        public WelcomeDemoWindow(MainView mv)
        {
            InitializeComponent();
            _MainV = mv;
            // Fallback name used in the expiry text when the product matches no case below; in
            // that case BuyKeyText keeps its markup value and no background is set.
            string productPhotoBasic = "StudioLine";
            ImageBrush ib = null;
            // Each product case sets a matching background image and a translated product name,
            // then fills that name into placeholder {0} of the buy-key text.
            switch (MainView.GetProduct())
            {
                case MainView.Product.StudioLinePhotoBasic:
                    ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Basic.png")));
                    productPhotoBasic = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoBasic").ToString();
                    BuyKeyText.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.BuyKeyBasic").ToString(), productPhotoBasic);
                    break;
                case MainView.Product.StudioLinePhotoClassic:
                    SLAction mySLAction = new SLAction();
                    // Classic splits on the SE flag read through SLAction: SE gets its own image,
                    // the translated Classic name with " SE" appended, and a separate buy-key
                    // text.
                    if (mySLAction.GetBoolValue(SLRoutedEventCommands.IsSEVersion, 0))
                    {
                        ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-ClassicSE.png")));
                        productPhotoBasic = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoClassic").ToString() + " SE";
                        BuyKeyText.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.BuyKeySE").ToString(), productPhotoBasic);
                    }
                    else
                    {
                        ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Classic.png")));
                        productPhotoBasic = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoClassic").ToString();
                        BuyKeyText.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.BuyKey").ToString(), productPhotoBasic);
                    }
                    break;
                case MainView.Product.StudioLinePhotoPro:
                    ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Pro.png")));
                    productPhotoBasic = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoPro").ToString();
                    BuyKeyText.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.BuyKey").ToString(), productPhotoBasic);
                    break;
                case MainView.Product.StudioLineWeb:
                    ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Web.png")));
                    productPhotoBasic = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductWeb").ToString();
                    BuyKeyText.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.BuyKey").ToString(), productPhotoBasic);
                    break;
                default: break;
            }
            // The brush is applied only when a case created one; it is top-aligned and scaled
            // uniformly without tiling, so the image keeps its aspect ratio.
            if (ib != null)
            {
                ib.AlignmentY = AlignmentY.Top;
                ib.Stretch = Stretch.Uniform;
                ib.TileMode = TileMode.None;
                gridDialog.Background = ib;
            }
            gridDialog.MouseLeftButtonDown += new MouseButtonEventHandler(gridDialog_MouseLeftButtonDown);

            // The expiry date is compared with the local current time; once it is earlier than
            // now, the demo counts as expired.
            DateTime dt = MainView.GetDemoExpiryDate();
            if (dt < DateTime.Now)
            {
                DemoExpires.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.IsExpired").ToString(), productPhotoBasic);
                // Disabling StartDemo is what CloseBtn_Click and StartDemo_Click later read to
                // tell an expired demo from a running one.
                StartDemo.IsEnabled = false;
            }
            else
            {
                // The date goes in as separate year, month and day arguments {1}, {2} and {3}
                // after the product name {0}, so the translated text decides their order.
                DemoExpires.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("WelcomeDemo.ExpiresOn").ToString(), productPhotoBasic, dt.Year, dt.Month, dt.Day);
            }
        }

        /// <summary>
        /// DragMove needs the left button to be down, which this event guarantees; marking the
        /// event handled stops it from bubbling further.
        /// </summary>
        private void gridDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            e.Handled = true;
        }

        /// <summary>
        /// Help and Manual leave this window open while their action runs.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            _MainV.actH.Perform("WelcomeDemo", "Help");
        }

        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            _MainV.actH.Perform("WelcomeDemo", "Manual");
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The window is already closed at this point. An expired demo sends ExitSL; otherwise
            // DemoStarted is sent only while MainView still reports demo mode, so closing outside
            // demo mode sends nothing.
            if (!StartDemo.IsEnabled)
                _MainV.actH.Perform("WelcomeDemo", "ExitSL");
            else
                if (MainView.IsDemo())
                _MainV.actH.Perform("WelcomeDemo", "DemoStarted");
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
            _MainV.actH.Perform("WelcomeDemo", "ExitSL");
        }

        private void StartDemo_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the button's enabled check, so an expired demo can never start through this
            // handler.
            if (StartDemo.IsEnabled)
            {
                Close();
                _MainV.actH.Perform("WelcomeDemo", "DemoStarted");
            }
        }

        /// <summary>
        /// Leaves the window open while the OpenShop action runs.
        /// </summary>
        private void BuyKey_Click(object sender, RoutedEventArgs e)
        {
            _MainV.actH.Perform("WelcomeDemo", "OpenShop");
        }

        private void EnterKey_Click(object sender, RoutedEventArgs e)
        {
            // Closes this window before the EnterKey action runs.
            Close();
            _MainV.actH.Perform("WelcomeDemo", "EnterKey");
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }
    }

}
