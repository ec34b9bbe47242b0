using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SearchReplaceDlg.xaml
    /// </summary>
    public partial class SearchReplaceDlg : Window
    {
        #region Private Members

        /// <summary>
        /// The host reads the search and replace text from here and may set m_sMessage during the
        /// callback, which the dialog then shows.
        /// </summary>
        public class SearchReplaceCallbackData
        {
            public long m_pClass;
            public string m_sSearch;
            public string m_sReplace;
            public string m_sMessage;

            public SearchReplaceCallbackData()
            {
                m_pClass = 0;
                m_sSearch = "";
                m_sReplace = "";
                m_sMessage = "";
            }
        }

        /// <summary>
        /// nAction carries a SearchReplaceAction cast to int, so 3 means eCloseDlg.
        /// </summary>
        public delegate void SearchReplaceCallback(int nAction, long pData);

        /// <summary>
        /// The host is only called when this delegate is set and m_pCallbackData is non-zero.
        /// </summary>
        public SearchReplaceCallback m_pSearchReplaceCallback;
        public long m_pCallbackData;
        public SearchReplaceCallbackData m_CallbackData;

        /// <summary>
        /// Set once by the closing handler so the host hears about the close only once and
        /// CloseDialog does not close again.
        /// </summary>
        bool m_bCloseRequested;

        #endregion

        #region Enums

        /// <summary>
        /// These values go to the host as ints. Window_Closing passes the literal 3, so eCloseDlg
        /// must keep its position.
        /// </summary>
        public enum SearchReplaceAction
        {
            eReplace,
            eReplaceAll,
            eFindNext,
            eCloseDlg
        }

        #endregion

        #region Win32 API Functions

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int GetWindowLong(System.IntPtr hWnd, int lOffset);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int SetWindowLong(System.IntPtr hWnd, int lOffset, int lValue);

        public const int GWL_STYLE = -16;
        public const int WS_MINIMIZEBOX = 0X00020000;
        public const int WS_MAXIMIZEBOX = 0X00010000;

        #endregion

        public SearchReplaceDlg()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(DlgLoaded);

            m_CallbackData = new SearchReplaceCallbackData();
            Title = SLLocalizer.GetLocalized("SEARCH_AND_REPLACE");
            m_txtDescriptor.Text = SLLocalizer.GetLocalized("IDS_TEXT_DESCRIPTOR") + SLLocalizer.GetLocalized("COMMON_COLON_BLANK");
            m_txtSearchFor.Text = SLLocalizer.GetLocalized("SEARCH_WHAT") + SLLocalizer.GetLocalized("COMMON_COLON_BLANK");
            m_txtReplaceBy.Text = SLLocalizer.GetLocalized("REPLACE_BY") + SLLocalizer.GetLocalized("COMMON_COLON_BLANK");
            m_txtBtnReplace.Text = SLLocalizer.GetLocalized("REPLACE_REP");
            m_txtBtnReplaceAll.Text = SLLocalizer.GetLocalized("REPLACE_ALL");
            m_txtbtnFindNext.Text = SLLocalizer.GetLocalized("SEARCH_FIND_NEXT");
            m_txtbtnClose.Text = SLLocalizer.GetLocalized("COMMON_CLOSE");

            //
            // Set the new border size based on pixels...
            //
            PointsToPixConverter ptp = new PointsToPixConverter();
            // Each side is one pixel converted with PixelsToPoints, which gives the text boxes a
            // one-pixel border.
            Thickness AllBorders = new Thickness(ptp.PixelsToPoints(1, PointsToPixConverter.LengthDirection.Vertical), ptp.PixelsToPoints(1, PointsToPixConverter.LengthDirection.Horizontal), ptp.PixelsToPoints(1, PointsToPixConverter.LengthDirection.Vertical), ptp.PixelsToPoints(1, PointsToPixConverter.LengthDirection.Horizontal));
            m_Descriptor.BorderThickness = AllBorders;
            m_SearchFor.BorderThickness = AllBorders;
            m_Replace.BorderThickness = AllBorders;
            // When one pixel comes out under 1.0, the buttons get two pixels instead. The text
            // boxes keep the one-pixel value.
            if (AllBorders.Top < 1.0)
            {
                AllBorders = new Thickness(ptp.PixelsToPoints(2, PointsToPixConverter.LengthDirection.Vertical), ptp.PixelsToPoints(2, PointsToPixConverter.LengthDirection.Horizontal), ptp.PixelsToPoints(2, PointsToPixConverter.LengthDirection.Vertical), ptp.PixelsToPoints(2, PointsToPixConverter.LengthDirection.Horizontal));
            }
            m_btnReplace.BorderThickness = AllBorders;
            m_btnReplaceAll.BorderThickness = AllBorders;
            m_btnFindNext.BorderThickness = AllBorders;
            m_btnClose.BorderThickness = AllBorders;

            // Clamped to at least 1 so the divisions below never divide by zero or scale the
            // position up.
            double yNumPixels = System.Math.Max(ptp.PointsToPixels(1, PointsToPixConverter.LengthDirection.Vertical), 1);
            double xNumPixels = System.Math.Max(ptp.PointsToPixels(1, PointsToPixConverter.LengthDirection.Horizontal), 1);

            // Throws if GetMainView returns null, since the result is dereferenced right away.
            MainView mainView = MainView.GetMainView();

            // Screen pixels are divided by pixels per point, so a screen x of 900 at 1.5 gives a
            // left of 600.
            var parentLoc = mainView.PointToScreen(new Point(0.0, 0.0));

            var left = parentLoc.X / xNumPixels;
            var top = parentLoc.Y / yNumPixels;

            // Right-aligns the dialog with the main view's right edge.
            left += mainView.Width;
            left -= this.Width;

            var monitorRect = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point(System.Convert.ToInt32(left), System.Convert.ToInt32(top)));
            // This is the room between the dialog's right edge and the working area's right edge.
            var rightSpace = monitorRect.X / xNumPixels + monitorRect.Width / xNumPixels - left - this.Width;

            // Moves right by the free room, capped at 60, so 25 gives +25 and 200 gives +60. With
            // 10 or less it moves 5 to the left.
            if (rightSpace > 10)
            {
                left = left + System.Math.Min(rightSpace, 60);
            }
            else
            {
                left -= 5;
            }

            top = top + 30;

            Left = left;
            Top = top;
        }
        private void DlgLoaded(object sender, RoutedEventArgs e)
        {
            // Freezes the laid-out height and sets the current width as a minimum, so the dialog
            // can only be widened.
            MinWidth = ActualWidth;
            MinHeight = ActualHeight;
            MaxHeight = ActualHeight;

            Keyboard.Focus(m_SearchFor);
        }

        public void DoShowDialog()
        {
            // You can open a dialog that has neither a minimize or maximize option.
            // However, when you have a child dialog in your app, you want to be able to maximize the app if the
            // dialog is the same size as the parent main app window. However, There doesn't seem to be any way to
            // do that via WPF. To accomplish this, we leave the dialog "non-modal" and use a little Win32
            // message hacking to turn off both the minimize and maximize options.
            //
            // Fortunately, WPF allows us to display a non-modal child dialog. But because the parent remains
            // active at the same time as the child, the parent dlg covers the child dialog. Therefore...
            // We also need to manually set our own location based on the parent.

            Show();

            //
            // Disable Minmize and Maximize
            //
            System.IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // This must follow Show(), because the window handle is zero until the window has been
            // shown.
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_MINIMIZEBOX);
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_MAXIMIZEBOX);

        }


        public void CloseDialog()
        {
            // Skips Close when the closing handler has already run.
            if (m_bCloseRequested == false)
            {
                Close();
            }
        }

        public void InitDescriptorFields(string strLocalizedVarName, string strSearchFor)
        {
            // Null and empty both become "". Clearing the replace text and calling UpdateButtons
            // also re-enables the inputs.
            m_Descriptor.Text = string.IsNullOrEmpty(strLocalizedVarName) ? "" : strLocalizedVarName;
            m_SearchFor.Text = string.IsNullOrEmpty(strSearchFor) ? "" : strSearchFor;
            m_Replace.Text = "";
            UpdateButtons();
        }

        public void SetFocus()
        {
            Activate();
        }

        #region Window Events
        //
        // The Search and Replace Dialog is a pain. We needed to open it non-modal to allow users to
        // access the maximize button of the main window. But when we open it non-modal, we get an issue
        // where a user can re-open it by pressing the 'F' hotkey again...
        //

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close itself is never cancelled. The host is told once with action 3, and only
            // if the callback is set. Collapsing first hides the dialog while the host runs.
            if (m_pSearchReplaceCallback != null && m_pCallbackData != 0 && m_bCloseRequested == false)
            {
                m_bCloseRequested = true;

                Visibility = Visibility.Collapsed;

                UpdateCallbackData();
                m_pSearchReplaceCallback(3, m_pCallbackData);
            }
        }
        #endregion

        #region Design Functions
        /// <summary>
        /// The descriptor field is not touched. Close stays enabled only when bAllowClose is true.
        /// </summary>
        public void DisableAllButtons(bool bAllowClose = false)
        {
            m_SearchFor.IsEnabled = false;
            m_Replace.IsEnabled = false;
            m_btnReplace.IsEnabled = false;
            m_btnReplaceAll.IsEnabled = false;
            m_btnFindNext.IsEnabled = false;
            if (bAllowClose == false)
            {
                m_btnClose.IsEnabled = false;
            }
        }
        /// <summary>
        /// Always re-enables both inputs and Close, which undoes DisableAllButtons.
        /// </summary>
        public void UpdateButtons()
        {
            bool bFindEnabled;
            bool bReplaceEnabled;

            //
            // Make sure we are configured to accept inputs...
            //
            if (m_SearchFor.IsEnabled == false)
            {
                m_SearchFor.IsEnabled = true;
            }
            if (m_Replace.IsEnabled == false)
            {
                m_Replace.IsEnabled = true;
            }
            if (m_btnClose.IsEnabled == false)
            {
                m_btnClose.IsEnabled = true;
            }

            // Find Next needs any text in either field, whitespace included.
            bFindEnabled = (string.IsNullOrEmpty(m_SearchFor.Text) && string.IsNullOrEmpty(m_Replace.Text)) ? false : true;

            bReplaceEnabled = (string.IsNullOrWhiteSpace(m_SearchFor.Text) && string.IsNullOrWhiteSpace(m_Replace.Text)) ? false : true;
            // A search of only spaces with an empty replace still enables replace, so the match is
            // deleted. A replace of only spaces with an empty search stays disabled.
            if (bReplaceEnabled == false && !((m_SearchFor.Text == null || m_Replace.Text == null)) && m_SearchFor.Text.Length > 0)
            {
                // Search for valid, replace empty (delete)
                bReplaceEnabled = true;
            }
            // Identical texts, such as "a" and "a", would change nothing.
            if (bReplaceEnabled == true && m_SearchFor.Text == m_Replace.Text)
            {
                // search for and replace are the same, disable replace actions...
                bReplaceEnabled = false;
            }

            if (m_btnReplace.IsEnabled != bReplaceEnabled)
            {
                m_btnReplace.IsEnabled = bReplaceEnabled;
            }
            if (m_btnReplaceAll.IsEnabled != bReplaceEnabled)
            {
                m_btnReplaceAll.IsEnabled = bReplaceEnabled;
            }
            if (m_btnFindNext.IsEnabled != bFindEnabled)
            {
                m_btnFindNext.IsEnabled = bFindEnabled;
            }

            // The accent border marks Find Next as the action that Enter triggers from the text
            // fields, matching OnKeyUp.
            if (m_SearchFor.IsFocused || m_Replace.IsFocused || m_btnFindNext.IsFocused)
            {
                if (m_btnFindNext.IsEnabled == true)
                {
                    m_btnFindNext.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0x78, 0xD7));
                }
                else
                {
                    m_btnFindNext.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xad, 0xad, 0xad));
                }
            }
            else
            {
                m_btnFindNext.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xad, 0xad, 0xad));
            }

        }

        #endregion

        #region Private

        private void UpdateCallbackData()
        {
            // The host never sees null, only "".
            m_CallbackData.m_sSearch  = string.IsNullOrEmpty(m_SearchFor.Text) ? "" : m_SearchFor.Text;
            m_CallbackData.m_sReplace = string.IsNullOrEmpty(m_Replace.Text) ? "" : m_Replace.Text;
            // Cleared before each callback so an old message is not shown again.
            m_CallbackData.m_sMessage = "";
        }

        #endregion

        private void ReplaceClicked(object sender, MouseButtonEventArgs e)
        {
            ButtonClicked(SearchReplaceAction.eReplace);
        }

        private void ReplaceAllClicked(object sender, MouseButtonEventArgs e)
        {
            ButtonClicked(SearchReplaceAction.eReplaceAll);
        }

        private void FindNextClicked(object sender, MouseButtonEventArgs e)
        {
            ButtonClicked(SearchReplaceAction.eFindNext);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtons();
        }
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Key.Enter and Key.Return are the same enum value. The Borders have no keyboard click
            // of their own, so Enter is routed here.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (m_btnClose.IsFocused)
                {
                    CloseDialog();
                }
                else if (m_btnFindNext.IsFocused)
                {
                    ButtonClicked(SearchReplaceAction.eFindNext);
                }
                else if (m_btnReplace.IsFocused)
                {
                    ButtonClicked(SearchReplaceAction.eReplace);
                }
                else if (m_btnReplaceAll.IsFocused)
                {
                    ButtonClicked(SearchReplaceAction.eReplaceAll);
                }
                else if (m_SearchFor.IsFocused || m_Replace.IsFocused)
                {
                    // Enter in a text field does nothing while Find Next is disabled.
                    if (m_btnFindNext.IsEnabled == true)
                    {
                        ButtonClicked(SearchReplaceAction.eFindNext);
                    }
                }
            }
        }

        private void OnFocusChanged(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }

        private void ButtonClicked(SearchReplaceAction eAction)
        {
            // UpdateCallbackData will set the Message to "", so we can't do UpdateCallbackData and Callback then Show Message
            // We need to do a acllback intact, get the m_CallbackData.m_sMessage, then UpdateCallBackData
            DisableAllButtons();

            UpdateCallbackData();
            if (m_pSearchReplaceCallback != null && m_pCallbackData != 0)
            {
                m_pSearchReplaceCallback((int)eAction, m_pCallbackData);
            }
            UpdateButtons();
            // You want the result of a find and replace to take focus, unless the action is to close the replace.
            if (eAction != SearchReplaceAction.eCloseDlg)
            {
                // Brings the dialog back to the front after the host has acted on the main window.
                SetFocus();
                if (!string.IsNullOrEmpty(m_CallbackData.m_sMessage))
                {
                    SLMsgBox.ShowModal(this, m_CallbackData.m_sMessage, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void CancelClicked(object sender, MouseButtonEventArgs e)
        {
            CloseDialog();
        }
    }

    /// <summary>
    /// The DPI is read once from the screen device context at first use. Later DPI changes are not
    /// picked up.
    /// </summary>
    public static class GraphicsHelpers
    {
        public static readonly float DpiX;
        public static readonly float DpiY;

        static GraphicsHelpers()
        {
            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                DpiX = gfx.DpiX;
                DpiY = gfx.DpiY;
            }
        }

        public static System.Windows.Media.Color WpfGetPixel(double x,
                                                             double y,
                                                             FrameworkElement AssociatedObject)
        {
            try
            {
                // The whole element is rendered again for every pixel sampled, and its width and
                // height are truncated to whole numbers.
                RenderTargetBitmap renderTargetBitmap =
                    new RenderTargetBitmap((int)AssociatedObject.ActualWidth,
                                           (int)AssociatedObject.ActualHeight,
                                           DpiX, DpiY,
                                           PixelFormats.Default);

                renderTargetBitmap.Render(AssociatedObject);

                // A point past the right or bottom edge gives Transparent.
                if (x >= renderTargetBitmap.PixelWidth)
                    return Colors.Transparent;

                if (y >= renderTargetBitmap.PixelHeight)
                    return Colors.Transparent;


                // x and y are truncated to whole pixels.
                CroppedBitmap cb = new CroppedBitmap(renderTargetBitmap, new Int32Rect((int)x, (int)y, 1, 1));

                // If the origin (x,y), plus the width and height is contained in the image, a crop region
                // can be set successfully and pixel data can be extracted.
                // If the region is outside the image, this will, in strange ways.

                int stride = 4 * cb.PixelWidth; //  4 = (32 bits per pixel) / (8 bits per byte).
                byte[] pixelData = new byte[4];

                cb.CopyPixels(pixelData, stride, 0);
                // The bytes are stored in blue, green, red, alpha order.
                Color pixelColour = Color.FromArgb(pixelData[3], pixelData[2], pixelData[1], pixelData[0]);

                return pixelColour;
            }
            catch (System.OutOfMemoryException) // Sooner or Later this will happen!!!
            {
                return Colors.Transparent;
            }
        }

        /// <summary>
        /// The caller owns the returned Bitmap and must dispose it.
        /// </summary>
        public static System.Drawing.Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            System.Drawing.Bitmap bitmap;
            using (System.IO.MemoryStream outStream = new System.IO.MemoryStream())
            {
                // from System.Media.BitmapImage to System.Drawing.Bitmap
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (System.Drawing.Bitmap streamBitmap = new System.Drawing.Bitmap(outStream))
                {
                    bitmap = new System.Drawing.Bitmap(streamBitmap);
                }
            }
            return bitmap;
        }

    }
}
