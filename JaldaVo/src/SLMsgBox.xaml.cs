/*
 * A WPF control, hosted in an SLWindow, that imitates a Win32 message box: the low four bits of a
 * flag word choose the button set and the next four choose the icon. Show builds the view, then
 * blocks, either in a borderless transparent Window shown with ShowDialog or by pumping the
 * dispatcher. It waits until a button handler sets _Retval and closes the box, and then returns
 * that value. The static Show, ShowThread and ShowFromThread route a call onto the main view's
 * dispatcher. ShowModal turns MessageBoxButton and MessageBoxImage into the flag word, maps the
 * result back to MessageBoxResult and reports the See Again checkbox through a ref argument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// UserControl enables user to create a custom  messages like MsgBox 
    /// </summary>
    public partial class SLMsgBox : UserControl
    {
        //Message box button constants
        //This message box will have an "OK" button only
        public const long MB_OK = 0x00000000L;

        //This message box will have "OK" and "Cancel" buttons
        public const long MB_OKCANCEL = 0x00000001L;

        //This message box will have "Abort", "Retry" and "Ignore" buttons
        public const long MB_ABORTRETRYIGNORE = 0x00000002L;

        //This message box will have "YES", "No" and "Cancel" buttons
        public const long MB_YESNOCANCEL = 0x00000003L;

        //This message box will have "Yes" and "No" buttons
        public const long MB_YESNO = 0x00000004L;

        //This message box will have "Retry" and "Cancel" buttons
        public const long MB_RETRYCANCEL = 0x00000005L;

        //This message box will have "Cancel" and "TryContinue" buttons
        public const long MB_CANCELTRYCONTINUE = 0x00000006L;
        //Message box icon constants
        //This icon's appearance will be the same as the "STOP sign" icon 
        private const long MB_ICONHAND = 0x00000010L;

        //This icon's appearance will be the same as the "?" icon
        private const long MB_ICONQUESTION = 0x00000020L;

        //This icon's appearance will be the same as the "!" icon
        private const long MB_ICONEXCLAMATION = 0x00000030L;

        //This icon's appearance will be the same as the "round I" icon
        private const long MB_ICONASTERISK = 0x00000040L;

        //The return value is the button that was selected
        public const int IDOK = 1;
        public const int IDCANCEL = 2;
        public const int IDABORT = 3;
        public const int IDRETRY = 4;
        public const int IDIGNORE = 5;
        public const int IDYES = 6;
        public const int IDNO = 7;

        /// <summary>
        /// Same signature as ShowFromThread, so ShowThread can pass that method to
        /// Dispatcher.Invoke together with its arguments.
        /// </summary>
        public delegate int ShowMsgCallBack(FrameworkElement MainFrame, string strText, string strCaption, uint btnsIcon, bool SetModal = true);
        /// <summary>
        /// Frame passed to the most recent Show call; static, so it is shared by every box.
        /// </summary>
        private static FrameworkElement _MainFrame = null;
        /// <summary>
        /// Set by every button handler; ends the dispatcher-pumping loop in Show when there is no
        /// host window.
        /// </summary>
        private bool _hideRequest = false;
        /// <summary>
        /// Value Show returns; it stays 0 if the window closes without any button being clicked.
        /// </summary>
        private int _Retval;
        private Window _wndModal = null;
        private string _Caption;

        private SLWindow progWin;
        private Button _focusBtn;
        private bool _CancelClicked = false;
        public string btnText1;
        public string btnText2;
        public string btnText3;
        private string _urlBrowser = "";
        private IntPtr _parentWindowHandle = new IntPtr(0);
        /// <summary>
        /// Each instance that reaches Show is appended here; nothing in this file removes entries.
        /// </summary>
        private static List<SLMsgBox> progMsgBoxes = new List<SLMsgBox>();

        //The indicator of Cancel feature in the message box
        public bool CancelClicked
        {
            get
            {
                return _CancelClicked;
            }

            set
            {
                _CancelClicked = value;
            }
        }

        //Format of message box caption text
        public string Caption
        {
            get
            {
                return _Caption;
            }

            set
            {
                _Caption = value;
                progWin.Caption = Caption;
            }
        }

        //When message box is shown,this property will show text on middle of box
        public string InnerText
        {
            set { MsgText.Text = value; }
        }

        //Sets the caption of See Again text
        public string SeeAgainText
        {
            set
            {
                SeeAgain.Content = value;
                // Only a non-empty caption shows the checkbox; setting the text to empty later
                // does not hide it again.
                if (!string.IsNullOrEmpty(value))
                    SeeAgain.Visibility = Visibility.Visible;
            }
        }

        //Returns whether the See Again checkbox is checked or not
        public bool IsSeeAgainChecked
        {
            // Casting the nullable IsChecked throws if the checkbox is in its null state.
            get { return (bool)SeeAgain.IsChecked; }
        }


        public SLMsgBox()
        {
            // Points the shared translation manager at the assembly's resx resources before
            // InitializeComponent loads the XAML.
            TranslationByMarkupExtension.TranslationManager.Instance.TranslationProvider = new TranslationByMarkupExtension.ResxTranslationProvider("JaldaVo.Resources.Resources", System.Reflection.Assembly.GetExecutingAssembly());


            this.InitializeComponent();

            progWin = new SLWindow();
            if (progWin.Wnd != null)
            {
                // Keeps the SLWindow's element from taking keyboard focus, leaving focus for
                // _focusBtn.
                progWin.Wnd.Focusable = false;
            }
        }

        //Loaded event handler of message box window
        //This method is used for setting the focus
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // _focusBtn is the first button of the visible panel, chosen in Show; its parent panel
            // becomes a focus scope with that button as the focused element.
            if (_focusBtn != null)
            {
                if (_focusBtn.Parent != null)
                {
                    FocusManager.SetIsFocusScope(_focusBtn.Parent, true);
                    FocusManager.SetFocusedElement(_focusBtn.Parent, _focusBtn);
                }
                // Set the focus
                Keyboard.Focus(_focusBtn);
            }
        }

        //this method sets the url text and the link to be displayed
        public void SetUrl(string szURL, string szURLText)
        {
            _urlBrowser = szURL;
            LinkBtn.Content = szURLText;
            // With an empty URL the link text is still assigned but the link stays hidden.
            if (!string.IsNullOrEmpty(szURL))
            {
                LinkBtn.Visibility = Visibility.Visible;
            }
        }
        
        //Create BitmapSource from the image
        public static BitmapSource CreateBitmapSourceFromGdiBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");

            var rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);

            // Format32bppArgb is stored in memory as B, G, R, A bytes, which is the layout Bgra32
            // expects below.
            var bitmapData = bitmap.LockBits(
                rect,
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                // Buffer length in bytes at four per pixel; for example, a 32×32 icon gives 32 ×
                // 32 × 4 = 4096.
                var size = (rect.Width * rect.Height) * 4;

                return BitmapSource.Create(
                    bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution,
                    System.Windows.Media.PixelFormats.Bgra32, null,
                    bitmapData.Scan0, size, bitmapData.Stride);
            }
            finally
            {
                // Runs even when Create throws, so the bitmap is not left locked.
                bitmap.UnlockBits(bitmapData);
            }
        }


        //Show method calls  the actual message box and displays various controls in required view
        [STAThread]
        public int Show(FrameworkElement MainFrame, string strText, string strCaption, uint btnsIcon, bool SetModal = true)
        {

            // The caption assigned here is still the previous one; strCaption is applied a few
            // lines below.
            progWin.Attatch(this);
            progWin.Caption = Caption;
            if (MainFrame == null)
            {
                // A null frame falls back to the main view for sizing and placement.
                MainFrame = MainView.GetMainView();
            }
            _MainFrame = MainFrame;
            progWin.Width = 600;

            InnerText = strText;
            Caption = strCaption;

            try
            {
                _wndModal = new Window();
            }
            catch (Exception e)
            {
                TraceLog.Log("Error opening SLMsgBox: " + e.Message);
                throw e;
            }
            
            if (_wndModal == null)
            {
                Canvas.SetLeft(progWin.Wnd, (MainFrame.ActualWidth / 2) - 200);
                Canvas.SetTop(progWin.Wnd, (MainFrame.ActualHeight / 2) - 100);
            }

            // The host window is created before this point, so the Canvas placement just above is
            // skipped on this path.
            progMsgBoxes.Add(this);

            //Decide on which buttons are displayed

            switch ((long)(btnsIcon & 0xF))
            {
                // The low four bits choose the button set; 6 (MB_CANCELTRYCONTINUE) and any
                // unlisted value fall to default and show OK only. For example, 0x24 & 0xF = 4
                // selects the Yes/No panel.
                case MB_OK:
                    OkBtns.Visibility = Visibility.Visible;
                    break;
                case MB_OKCANCEL:
                    OkCancelBtns.Visibility = Visibility.Visible;
                    break;
                case MB_RETRYCANCEL:
                    RetryCancelBtns.Visibility = Visibility.Visible;
                    break;
                case MB_ABORTRETRYIGNORE:
                    AbortRetryIgnoreBtns.Visibility = Visibility.Visible;
                    break;
                case MB_YESNOCANCEL:
                    YesNoCancelBtns.Visibility = Visibility.Visible;
                    break;
                case MB_YESNO:
                    YesNoBtns.Visibility = Visibility.Visible;
                    break;
                default:
                    OkBtns.Visibility = Visibility.Visible;
                    break;
            }

            // Get the buttons from visible panel
            StackPanel buttonPanel = null;
            // Scans buttonsHolder's children in order for the first visible StackPanel, relying on
            // the switch above having made one visible; that panel's first child is the StackPanel
            // holding the buttons themselves.
            int buttonIdx = 0;
            while (buttonPanel == null || buttonPanel.Visibility != Visibility.Visible)
            {
                buttonPanel = (StackPanel)buttonsHolder.Children[buttonIdx++];
            }
            buttonPanel = (StackPanel)buttonPanel.Children[0];

            // For all buttons the minimum width is 85 pixel
            for (int buttonIndex = 0; buttonIndex < buttonPanel.Children.Count; buttonIndex++)
            {
                Button button = (Button)buttonPanel.Children[buttonIndex];
                // Each button in the chosen panel gets a width of at least 85, and the leftmost
                // one receives focus when the window loads.
                button.MinWidth = 85;
                // Define the first button as focus button
                if (buttonIndex == 0)
                    _focusBtn = button;
            }

            // An renaming button is available (ohnly after DialogPlus)
            if (!string.IsNullOrEmpty(btnText1))
            {
                ((Button)buttonPanel.Children[0]).Content = btnText1;
            }

            // An renaming button is available (ohnly after DialogPlus)
            if (!string.IsNullOrEmpty(btnText2) && buttonPanel.Children.Count > 1)
            {
                ((Button)buttonPanel.Children[1]).Content = btnText2;
            }

            // An renaming button is available (ohnly after DialogPlus)
            if (!string.IsNullOrEmpty(btnText3) && buttonPanel.Children.Count > 2)
            {
                ((Button)buttonPanel.Children[2]).Content = btnText3;
            }



            //Decide which icon to use
            switch ((long)(btnsIcon & 0xF0))
            {
                // Bits 4 to 7 choose the icon: 0x24 & 0xF0 = 0x20 shows the question icon, while 0
                // or an unlisted value leaves the icon area hidden.
                case MB_ICONHAND:
                    IconDisp.Visibility = Visibility.Visible;
                    Icon.Source = CreateBitmapSourceFromGdiBitmap(SystemIcons.Hand.ToBitmap());
                    break;
                case MB_ICONQUESTION:
                    IconDisp.Visibility = Visibility.Visible;
                    Icon.Source = CreateBitmapSourceFromGdiBitmap(SystemIcons.Question.ToBitmap());
                    break;
                case MB_ICONEXCLAMATION:
                    IconDisp.Visibility = Visibility.Visible;
                    Icon.Source = CreateBitmapSourceFromGdiBitmap(SystemIcons.Exclamation.ToBitmap());
                    break;
                case MB_ICONASTERISK:
                    IconDisp.Visibility = Visibility.Visible;
                    Icon.Source = CreateBitmapSourceFromGdiBitmap(SystemIcons.Asterisk.ToBitmap());
                    break;
            }

            // Modal mode is on while the box is displayed and is switched off again after it
            // closes.
            progWin.SetModalDialog(SetModal);
            // Only a MainView frame is passed on to the SLWindow as its main frame.
            if (_MainFrame is MainView)
                progWin.SetMainFrame(_MainFrame);

            progWin.MinWidth = 200;
            progWin.MinHeight = 150;

            if (_wndModal == null)
            {
                // Keeps the caller blocked but responsive. Each pass runs queued dispatcher work
                // at Background priority through an empty delegate, then sleeps 20 ms, until a
                // button sets _hideRequest or the dispatcher shuts down.
                while (!_hideRequest)
                {
                    if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                    {
                        break;
                    }

                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                      new ThreadStart(delegate { }));  //Does nothing 
                    Thread.Sleep(20);
                }
            }
            else
            {
                // Loaded sets the initial focus; the host window is borderless, hidden from the
                // taskbar, and carries the SLWindow as its content.
                _wndModal.Loaded += new RoutedEventHandler(WindowLoaded);
                _wndModal.Content = progWin;
                _wndModal.ShowInTaskbar = false;
                _wndModal.WindowStyle = WindowStyle.None;
                //Transparent background is needed for some dialogs, like MessageBoxes with yellow sticker
                _wndModal.AllowsTransparency = true;
                _wndModal.Background = System.Windows.Media.Brushes.Transparent;

                WindowInteropHelper h = new WindowInteropHelper(_wndModal);
                // The default zero handle leaves the window without a native owner.
                h.Owner = _parentWindowHandle;

                // Lays the host window over the frame. The frame's screen origin is converted from
                // pixels to points for Left and Top, with Top kept at 0 or above, and the size
                // copies the frame but is never smaller than 600×350. The message panel sits at
                // 20% of the width and 40% of the height, for example at (200, 320) on a 1000×800
                // frame.
                Dispatcher.Invoke(new Action<FrameworkElement>(mf => { PointsToPixConverter i = new PointsToPixConverter();
                    System.Windows.Point p = mf.PointToScreen(new System.Windows.Point(0, 0));
                    double Width = MainFrame.ActualWidth;
                    double Height = MainFrame.ActualHeight;
                    double left = i.PixelsToPoints((int)p.X, PointsToPixConverter.LengthDirection.Horizontal);
                    double top = i.PixelsToPoints((int)p.Y, PointsToPixConverter.LengthDirection.Vertical);
                    _wndModal.Left = left;
                    _wndModal.Width = Width;
                    _wndModal.Top = Math.Max(top, 0);
                    _wndModal.Height = Height;
                    _wndModal.MinWidth = 600;
                    _wndModal.MinHeight = 350;
                    Canvas.SetLeft(progWin.Wnd, (Width* 0.2));
                    Canvas.SetTop(progWin.Wnd, (Height * 0.4));
                }), MainFrame);
                // Blocks until a button handler closes the window.
                _wndModal.ShowDialog();
            }

            // Runs after the box closes on either path and releases the SLWindow.
            progWin.SetModalDialog(false);
            progWin.DestroyWnd();
            return _Retval;
        }

        /// <summary>
        /// Creates and shows a new box synchronously on the main view's dispatcher thread; with no
        /// frame given, the main frame's handle becomes the owner.
        /// </summary>
        private static int ShowFromThread(FrameworkElement MainFrame, string strText, string strCaption, uint btnsIcon, bool SetModal = true)
        {
            int rVal = -1;
            var view = MainView.GetMainView();
            view.Dispatcher.Invoke(new Action(() =>
            {
                SLMsgBox smb = new SLMsgBox();
                if (MainFrame == null) {
                    smb.SetParentWindowHandle(MainView.MainFrameHandle);
                }
                rVal = smb.Show(MainFrame, strText, strCaption, btnsIcon, SetModal);
            }));
            return rVal;
        }

        public static int ShowThread(Thread thread, string strText, string strCaption="", uint btnsIcon=0)
        {
            int rVal = -1;
            // Runs ShowFromThread through the current thread's dispatcher with no frame and modal
            // on; a result that is not an int leaves -1.
            object oVal = System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(new ShowMsgCallBack(ShowFromThread), null, strText, strCaption, btnsIcon, true);
            if (oVal != null && oVal is int?)
                rVal = (int)oVal;
            return rVal;
        }

        public static int Show(string strText, string strCaption = "", uint btnsIcon = 0, Thread thread= null)
        {
            int rVal = -1;
            try
            {
                rVal = ShowThread(thread, strText, strCaption, btnsIcon);
            }
            catch (System.Exception )
            {
                // If showing fails for any reason, the standard WPF MessageBox is used instead,
                // and its result is cast to int.
                rVal = (int)MessageBox.Show(strText, strCaption);
            }
            return rVal;
        }

        //ShowModal method displays a modal window 
        public static MessageBoxResult ShowModal(FrameworkElement parentWnd, string sText, string sCaption, MessageBoxButton msgBoxButton, MessageBoxImage msgBoxImage, string sButton1Txt = null, string sButton2Txt = null, string sButton3Txt = null)
        {
            // No See Again checkbox: the empty text keeps it hidden and the ref result is thrown
            // away.
            string sSeeAgain = "";
            bool bSeeAgainChecked = false;
            return ShowModal(parentWnd, sText, sCaption, sSeeAgain, ref bSeeAgainChecked, msgBoxButton, msgBoxImage, sButton1Txt, sButton2Txt, sButton3Txt);
        }

        //ShowModal method displays a modal window with renaming text
        public static MessageBoxResult ShowModal(FrameworkElement parentWnd, string sText, string sCaption, string sSeeAgain, ref bool bSeeAgainChecked, MessageBoxButton msgBoxButton, MessageBoxImage msgBoxImage, string sButton1Txt = null, string sButton2Txt = null, string sButton3Txt = null)
        {
            MessageBoxResult RetVal = MessageBoxResult.None;

            SLMsgBox smsbox = new SLMsgBox();
            smsbox.SeeAgainText = sSeeAgain == null ? "" : sSeeAgain;
            if (!string.IsNullOrEmpty(sSeeAgain))
            {
                if (bSeeAgainChecked)
                    smsbox.SetSeeAgainChecked();
            }



            // Button and image values sit in separate bits, so their sum is the flag word that
            // Show splits apart; for example, YesNo (4) plus Question (32) gives 0x24.
            uint type = (uint)(int)msgBoxButton; //ist eigentlich nur long
            type = type + (uint)(int)msgBoxImage; //ist eigentlich nur long

            if (!string.IsNullOrEmpty(sButton1Txt))
                smsbox.btnText1 = sButton1Txt;

            if (!string.IsNullOrEmpty(sButton2Txt))
                smsbox.btnText2 = sButton2Txt;

            if (!string.IsNullOrEmpty(sButton3Txt))
                smsbox.btnText3 = sButton3Txt;
            TraceLog.Log($"MessageBox: (ShowModal) Title: {sText} {sCaption} {type}");

            // Only a parent that is a Window supplies an owner handle; any other element still
            // sizes and places the box.
            if (parentWnd != null && parentWnd is Window)
            {
                WindowInteropHelper h = new WindowInteropHelper(parentWnd as Window);
                smsbox.SetParentWindowHandle(h.Handle);
            }
            int result = smsbox.Show(parentWnd, sText, sCaption, type, true);
            // IDs 1 to 7 match the numbers of MessageBoxResult, so they convert by a plain cast (6
            // is Yes, 7 is No); 0, from a close without a button, gives None.
            if (result > 0 && result < 8)
            {
                RetVal = (MessageBoxResult)result;
            }


            // Name of the chosen button, used only for the log; values outside 1 to 7 stay "none".
            string button = "none";
            switch (result)
            {
                case SLMsgBox.IDOK: button = "IDOK"; break;
                case SLMsgBox.IDCANCEL: button = "IDCANCEL"; break;
                case SLMsgBox.IDABORT: button = "IDABORT"; break;
                case SLMsgBox.IDRETRY: button = "IDRETRY"; break;
                case SLMsgBox.IDIGNORE: button = "IDIGNORE"; break;
                case SLMsgBox.IDYES: button = "IDYES"; break;
                case SLMsgBox.IDNO: button = "IDNO"; break;
            }

            TraceLog.Log($"MessageBox (ShowModal): {button} ({result}) selected");

            // Copies the checkbox state back to the caller after the box has closed.
            bSeeAgainChecked = smsbox.IsSeeAgainChecked;

            return RetVal;
        }

        public void DestroyWnd()
        {
            progWin.DestroyWnd();
        }

        private void TabKeyPressed(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        // All button has been clicked, thie fuunction hide's the messagebox
        private void CancelBtnClicked(object sender, RoutedEventArgs e)
        {
            // Every button handler follows this pattern: _hideRequest ends the pumping loop,
            // _Retval becomes Show's return value, and closing the host window ends ShowDialog.
            _hideRequest = true;
            _Retval = IDCANCEL;
            if (_wndModal != null)
                _wndModal.Close();
        }

        private void OkBtnClicked(object sender, RoutedEventArgs e)
        {
            _hideRequest = true;
            _Retval = IDOK;
            // Marks the click as handled so it does not route any further.
            e.Handled = true;
            if (_wndModal != null)
                _wndModal.Close();
        }

        private void RetryBtnClicked(object sender, RoutedEventArgs e)
        {
            _hideRequest = true;
            _Retval = IDRETRY;
            if (_wndModal != null)
                _wndModal.Close();
        }

        private void IgnoreBtnClicked(object sender, RoutedEventArgs e)
        {
            _hideRequest = true;
            _Retval = IDIGNORE;
            if (_wndModal != null)
                _wndModal.Close();
        }

        private void YesBtnClicked(object sender, RoutedEventArgs e)
        {
            _hideRequest = true;
            _Retval = IDYES;
            if (_wndModal != null)
                _wndModal.Close();
        }

        private void NoBtnClicked(object sender, RoutedEventArgs e)
        {
            _hideRequest = true;
            _Retval = IDNO;
            if (_wndModal != null)
                _wndModal.Close();
        }

        //launches the user's default browser when link is clicked
        private void OnLinkClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the URL stored by SetUrl with the system's default handler.
                System.Diagnostics.Process.Start(_urlBrowser);
            }
            catch (System.ComponentModel.Win32Exception noBrowser)
            {
                // Only this error code is reported, and other Win32Exceptions pass silently; the
                // message opens in a new box through the static Show.
                if (noBrowser.ErrorCode == -2147467259)
                    Show(noBrowser.Message, "", 0, null);
            }
            catch (System.Exception other)
            {
                Show(other.Message, "", 0, null);
            }
        }

        public void SetSeeAgainChecked()
        {
            // ShowModal calls this to restore the caller's earlier See Again choice.
            SeeAgain.IsChecked = true;
        }
        public void SetParentWindowHandle(IntPtr hWndParent) {
            // Stored here and applied as the host window's owner in Show.
            _parentWindowHandle = hWndParent;
        }

    }
}
