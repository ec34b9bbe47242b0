/*
 * Collects a new folder's name, color index and two option flags into a NewFolderInfo, then hands
 * that object to the calling MainView's action handler, which creates the folder or folders. The
 * constructor opens the window at the mouse cursor and restores a stored width. It reads both
 * flags from the current user's registry, hides the controls of disabled features and pins the
 * height. The NewFolderInfo becomes the DataContext, so bindings fill the name, color and flags.
 * OK or Return trims the name, invokes the GetNewFolderInfo action and closes only if the handler
 * set CanClose. Ctrl+Return, the multiple-folders checkbox or a multi-line paste switch the name
 * box into multi-line mode, where several names can be entered one per line.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Drawing;

namespace JaldaVo
{
    /// <summary>
    /// Carries the dialog's input to the action handler and its answers back; OkClicked reads
    /// CanClose and NewDirID right after the handler returns.
    /// </summary>
    public class NewFolderInfo
    {
        public String Name { get { return _Name; } set { _Name = value; } }
        /// <summary>
        /// Color index: 2 to 7 match the radio buttons Col2 to Col7, and 1 is used when the color
        /// grid is hidden.
        /// </summary>
        public int color { get; set; }

        /// <summary>
        /// Stored as an int flag in the registry under ImageArchive/NewFolderOpen, read at
        /// construction and written back when the dialog closes successfully.
        /// </summary>
        public int OpenFolder { get; set; }
        public int Descriptors { get; set; }

        /// <summary>
        /// -1 means no folder was created; CancelClicked resets it to -1, and OkClicked only
        /// remembers the color when the handler returned a positive ID.
        /// </summary>
        public int NewDirID = -1;
        public string NewDirIDs = "";
        public bool CanClose;
        public int ParentID;
        string _Name = "";

        public NewFolderInfo(int Parent)
        {
            ParentID = Parent;
        }
    } 
    public partial class NewFolder : Window
    {
        [DllImport("user32.dll")]
        static extern bool GetCursorPos(ref System.Drawing.Point lpPoint);

        private MainView _caller;
        private NewFolderInfo _Info;
        /// <summary>
        /// Static, so it outlives each dialog: the next NewFolder preselects the color of the last
        /// folder that was created with a positive ID.
        /// </summary>
        static int      s_nDefaultColor = 1;

        /// <summary>
        /// Single-line height left after hidden feature rows are subtracted; collapsing multi-line
        /// mode and the resize handler both measure against it.
        /// </summary>
        private double  _dNormalDlgHeight;
        /// <summary>
        /// Zero in single-line mode; otherwise the name box's original height, which doubles as the
        /// multi-line mode flag for the key, paste, resize and checkbox handlers.
        /// </summary>
        private double  _dNormalEditHeight;
        public String FolderName { get; set; }
        public bool OpenFolderChecked { get; set; }
        public bool DescriptorsChecked { get; set; }
        public bool result { get; set; }
        private bool _bSupportMultipleFolders = true;

        public NewFolder(MainView Caller, int ParentID)
        {
            InitializeComponent();

            System.Drawing.Point pt;
            pt = new System.Drawing.Point();
            // GetCursorPos reports device pixels, so the values are converted to WPF units before
            // becoming Left and Top; the dialog's top-left corner lands at the mouse.
            GetCursorPos(ref pt);

            PointsToPixConverter PixCnv = new PointsToPixConverter();
            double WinLeft = PixCnv.PixelsToPoints(pt.X, PointsToPixConverter.LengthDirection.Horizontal);
            double WinTop = PixCnv.PixelsToPoints(pt.Y, PointsToPixConverter.LengthDirection.Vertical);

            double ScreenWidth = SystemParameters.VirtualScreenWidth;
            Top = WinTop;
            Left = WinLeft;
            double   WinWidth = this.Width;
            double   WinHeigth = this.Height;

            // default size below. could be overidden by the stored one.
            DialogSettings.GetDialogSize("NewFolder", ref WinWidth, ref WinHeigth);
            // Example: cursor at 1700, width 400 and a 1920-wide virtual screen give 2100 > 1920,
            // so the width becomes 220, is capped at MaxWidth, then raised back to Width if
            // smaller.
            double    FitWidth = WinLeft + WinWidth;
            if (FitWidth > ScreenWidth)
            {
                WinWidth = ScreenWidth - WinLeft;
                WinWidth = Math.Min(WinWidth, MaxWidth);
                WinWidth = Math.Max(WinWidth, Width);
            }
            Width = WinWidth;

            _caller = Caller;
            SLRegistry reg = new SLRegistry();
            _Info = new NewFolderInfo(ParentID);
            // A registry default of 1 makes both options start enabled on first use.
            _Info.OpenFolder = Convert.ToInt32(reg.GetCurrentUserValue("ImageArchive", "NewFolderOpen", 1));
            _Info.Descriptors = Convert.ToInt32(reg.GetCurrentUserValue("ImageArchive", "NewFolderDescriptors", 1));
            _Info.color = s_nDefaultColor;
            if (s_nDefaultColor != 1)
            {
                // last time, a default color was used, set the 
                // user back to that color
                RadioButton theButton = null;
                // Selects the radio button for the remembered color so the UI matches _Info.color.
                switch (s_nDefaultColor)
                {
                    default:
                    // Color 1 and any unknown value leave the radio buttons as they are.
                    case 1:
                        break;
                    case 2:
                        theButton = Col2;
                        break;
                    case 3:
                        theButton = Col3;
                        break;
                    case 4:
                        theButton = Col4;
                        break;
                    case 5:
                        theButton = Col5;
                        break;
                    case 6:
                        theButton = Col6;
                        break;
                    case 7:
                        theButton = Col7;
                        break;
                }
                if (theButton != null)
                {
                    theButton.IsChecked = true;
                }
            }

            // Allow or disallow defining descriptors
            if( ((MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) == false) ||
                (_caller.actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, (int)Features.Descriptors) == false)))
            {
                   // Each hidden row takes 23 units off both Height and MinHeight, guarded by a
                   // minimum-height check.
                   _Info.Descriptors = 0;
                   defineDescriptors.Visibility = Visibility.Collapsed;
                   if (this.Height > 130)
                   {
                       this.MinHeight -= 23;
                       this.Height -= 23;
                   }
            }

            // Allow or disallow defining color
            if (((MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) == false) ||
                (_caller.actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, (int)Features.FolderColor) == false)))
            {
                _Info.color = 1;
                gridColors.Visibility = Visibility.Collapsed;
                if (Height > 107)
                {
                    MinHeight -= 23;
                    Height -= 23;
                }
            }

            // Allow or disallow multiple selection of folders 
            if (((MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) == false) ||
                (_caller.actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, (int)Features.Descriptors) == false)))
            {
                // Uses the same condition as the descriptors check; clearing
                // _bSupportMultipleFolders then blocks Ctrl+Return expansion and multi-line paste
                // handling.
                m_chkMultipleFolders.Visibility = Visibility.Collapsed;
                _bSupportMultipleFolders = false;
                if (Height > 84)
                {
                    MinHeight -= 23;
                    Height -= 23;
                }
            }
            // Pinning MinHeight and MaxHeight to the computed height stops vertical resizing until
            // ExpandEditMultiLine widens those limits.
            this.MaxHeight = this.Height;
            this.MinHeight = this.Height;
            _dNormalDlgHeight = this.Height;
            _dNormalEditHeight = 0;
            // Binding to _Info lets the name, color and flag controls write straight into the
            // object passed to the action handler.
            this.DataContext = _Info;

            Name.Focus();
        }

        public NewFolderInfo FolderInfo
        {
            get { return _Info; }
            set {   }
        }
        /// <summary>
        /// Shared Click handler of the color radio buttons; CommandParameter holds the color index
        /// and is converted to a number.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            _Info.color = System.Convert.ToInt16(button.CommandParameter);
        }

        private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Also called from OnKeyUp with null event args, so it must not use e.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            result = true;
            _Info.Name    = _Info.Name.Trim();
            // Trimming the box as well drops leading and trailing blank lines in multi-line mode,
            // which keeps the later IndexOf search in step with the text.
            Name.Text= Name.Text.Trim();
            // IsNullOrWhiteSpace already covers the empty case; an empty name opens the hint popup
            // and keeps the dialog open.
            if (String.IsNullOrEmpty(_Info.Name) || String.IsNullOrWhiteSpace(_Info.Name) )
            {
                // invalid user input
                FieldMustBeFilled.IsOpen = true;
                return;
            }
            // Both buttons stay disabled while the handler runs and are re-enabled below if it
            // refuses to close.
            m_btnOK.IsEnabled = false;
            m_btnCancel.IsEnabled = false;
            // caller will add the new folder and let the ui update itself.
            SLCommandArgs pArgs = new SLCommandArgs(SLRoutedEventCommands.GetNewFolderInfo, _Info, null);
            // CanClose is read right after DoAction returns, so the handler must set it before
            // returning.
            _caller.actH.DoAction(pArgs);

            if (_Info.CanClose == true)
            {
                SLRegistry reg = new SLRegistry();
                reg.SetCurrentUserValue("ImageArchive", "NewFolderOpen", _Info.OpenFolder);
                reg.SetCurrentUserValue("ImageArchive", "NewFolderDescriptors", _Info.Descriptors);
                if (_Info.NewDirID > 0)
                {
                    // remember the default color.
                    s_nDefaultColor = _Info.color;
                }
                // The size is saved for the constructor's GetDialogSize call next time.
                DialogSettings.SaveDialogSize("NewFolder", ActualWidth, ActualHeight);
                this.Close();
            }
            else
            {
                m_btnOK.IsEnabled = true;
                m_btnCancel.IsEnabled = true;
                // Single-line entry: the box is reset to the trimmed name the handler left in
                // _Info.Name.
                if (!Name.Text.Contains("\n"))
                {   
                    // if a /n is included, we'll leave the name
                    // on the user for correction.
                    Name.Text = _Info.Name;
                    return;
                }
                else
                {
                    // The folder name already existed, stay in multi folder
                    // entry mode and select the bad name.
                    int nIndex = Name.Text.IndexOf(_Info.Name);
                    if (nIndex > -1)
                    {
                        Name.CaretIndex = nIndex;
                        // Clamps the length so the selection cannot run past the end of the text.
                        int nLength = Math.Min(_Info.Name.Length, Name.Text.Length - nIndex);
                        if ((nIndex + nLength) < Name.Text.Length)
                        {
                            // take the newline as well
                            if (Name.Text[nIndex + nLength] == '\n')
                            {
                                nLength++;
                            }
                        }
                        Name.Select(nIndex, nLength);
                    }
                }
                Name.Focus();
            }
        }
        private void CancelClicked(object sender, RoutedEventArgs e)
        {

            // Reset so that callers reading FolderInfo after Cancel see that no folder was
            // created.
            _Info.NewDirID = -1;
            result = false;
            this.Close();
        }

        /// <summary>
        /// Handles Return on key release: Ctrl+Return enters multi-line mode, a plain Return inside
        /// multi-line mode is left to the text box, and any other Return submits.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {

            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Only the first Ctrl+Return expands; once _dNormalEditHeight is set, this branch
                // is skipped.
                if (((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != 0) && 
                     _dNormalEditHeight == 0 &&
                    _bSupportMultipleFolders == true)
                {
                    // Expand the edit control to take a second row.
                    ExpandEditMultiLine(true);

                    // AcceptsReturn stays false if ExpandEditMultiLine skipped the expansion
                    // because the dialog was 100 units or shorter; the Return then falls through
                    // to OK.
                    if (Name.AcceptsReturn == true)
                    {
                        if (Name.CaretIndex < 0)
                        {
                            Name.CaretIndex = Name.Text.Length;
                        }

                        // Splits at the caret; example: "AB" with the caret at 1 becomes "A\nB"
                        // with the caret at 2.
                        string sLeft = Name.Text.Substring(0, Name.CaretIndex);
                        string sRight = Name.Text.Substring(Name.CaretIndex);
                        if (!String.IsNullOrEmpty(sLeft) || !String.IsNullOrEmpty(sRight))
                        {
                            // insert a new line here
                            Name.Text = sLeft + "\n" + sRight;
                        }
                        Name.CaretIndex = sLeft.Length + 1;
                        Name.SelectionLength = 0;
                        e.Handled = true;
                    }
                }

                // After expansion the focused box handles Return itself, so the method returns
                // here instead of submitting.
                if (_dNormalEditHeight > 0 && Name.IsFocused == true)
                {
                    // in multi line mode, <CR> adds a new line instead of closing the dialog.
                    return;
                }

                // Copies the box text so OkClicked validates exactly what is on screen.
                _Info.Name = Name.Text;
                OkClicked(sender, null);
            }
        }
        /// <summary>
        /// Switches between single-line and multi-line modes and keeps the checkbox in step.
        /// Setting IsChecked raises OnCheckMultipleFolders, which finds the mode already switched
        /// and does nothing more, so there is no loop.
        /// </summary>
        private void ExpandEditMultiLine(bool bExpand)
        {
            if (bExpand == true)
            {
                // Example: text height 20 and dialog height 150 give a name box of 80, Height 210,
                // MinHeight 190 and MaxHeight 650; MaxLines allows up to 250 lines.
                if (_dNormalEditHeight == 0 && _dNormalDlgHeight > 100)
                {
                    double dTextHeight = Name.ActualHeight;
                    Name.Height = dTextHeight * 4; // always 4 lines
                    this.MaxHeight = _dNormalDlgHeight + dTextHeight * 25;
                    this.MinHeight = _dNormalDlgHeight + dTextHeight * 2;
                    this.Height = _dNormalDlgHeight + dTextHeight * 3;
                    Name.MaxLines = 250;
                    Name.AcceptsReturn = true;
                    Name.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    _dNormalEditHeight = dTextHeight;
                }

                if (m_chkMultipleFolders.IsChecked == false)
                {
                    // expanding was not called from check multiple folder checkbox
                    // Avoid potential recursive calls
                    m_chkMultipleFolders.IsChecked = true;
                }
            }
            else
            {
                // Restores the saved heights and re-pins the dialog, so it cannot be resized
                // again.
                if (_dNormalEditHeight > 0)
                {
                    // revert to single line entry in our dialog box
                    Name.Height = _dNormalEditHeight;
                    _dNormalEditHeight = 0;
                    this.MinHeight = _dNormalDlgHeight;
                    this.MaxHeight = _dNormalDlgHeight;
                    this.Height = _dNormalDlgHeight;
                    Name.MaxLines = 1;
                    Name.AcceptsReturn = false;
                    Name.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
                if (m_chkMultipleFolders.IsChecked == true)
                {
                    // joining was not called from check multiple folder checkbox
                    // Avoid potential recursive calls
                    m_chkMultipleFolders.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Reports whether multi-line mode is active, using _dNormalEditHeight as the flag.
        /// </summary>
        private bool EditHasMultiLineSupport()
        {
            if (_dNormalEditHeight > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Grows the name box by the dialog's extra height in multi-line mode. Example: normal 150,
        /// edit 20 and a new height of 210 give a box of 80, matching the expansion step.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The dialog has only one resize handle, active in the bottom right corner.
            // Only allow shrinking the box if expanded.
            if (_dNormalEditHeight > 0)
            {
                double dDelta = Height - _dNormalDlgHeight;
                if (dDelta > 0)
                {
                    Name.Height = _dNormalEditHeight + dDelta;
                }
            }
        }
        /// <summary>
        /// CanExecute handler for Paste that rewrites the clipboard before the paste runs, so the
        /// box receives cleaned text; CanExecute is always set to true.
        /// </summary>
        private void CheckCanPasteOperation(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            /*
             * If a user copies a text to the Clipboard, it could be multiple lines separated by
             * newlines. We're going to allow such text to be pasted into the Name edit field.
             * Any line containing empty strings or only blank spaces will be dropped.
             */

            string sClip = System.Windows.Clipboard.GetText();
            string sConvert = sClip.Trim();
            string sNew = "\n";
            // Example: "  A \n\n B\r\n" trims to "A \n\n B", splits into "A ", "" and " B", and
            // rebuilds as "A\nB". Trim also drops '\r', so CRLF lines become LF.
            string[] Lines = sConvert.Split('\n');
            foreach (string sLine in Lines)
            {
                string sTrimmed = sLine.Trim();
                if (!String.IsNullOrEmpty(sTrimmed))
                {
                    sNew = sNew + sTrimmed + "\n";
                }
            }
            sNew = sNew.Trim();

            if (sNew.Contains('\n') &&
                _bSupportMultipleFolders == true)
            {
                // Moves the insertion point to the end of the current line, or to the end of the
                // text if no later line break exists.
                int nCursorPos = Math.Max(Name.CaretIndex, 0);
                nCursorPos = Name.Text.IndexOf('\n', nCursorPos); // End of this line
                if (nCursorPos < 0)
                {
                    // no more control character, paste at the end of line
                    nCursorPos = Math.Max(Name.Text.Length, 0);
                }
                // If the cursor is after the end of a line, insert a nc on the line breaking
                if (!String.IsNullOrEmpty(Name.Text) &&
                     nCursorPos > 0 &&
                     Name.Text[nCursorPos - 1] != '\n')
                {
                    // Prefixes a line break when the insertion point follows text, so the first
                    // pasted name starts its own line.
                    sNew = '\n' + sNew;
                }
                // The cursor will be set after the end of the last line
                Name.CaretIndex = nCursorPos;
                Name.Select(nCursorPos, 0);
                // Expands before the paste runs so the box accepts the line breaks in the pasted
                // text.
                ExpandEditMultiLine(true);
                if (sNew != sClip)
                {
                    System.Windows.Clipboard.SetText(sNew);
                }
            }
            else if (sClip.Contains('\n'))
            {
                // single line entry, trim the clipboard text
                sNew = sClip.Trim();
                // In single-line mode only leading and trailing whitespace is removed from the
                // clipboard.
                System.Windows.Clipboard.SetText(sNew);
            }
            e.CanExecute = true;
        }
        /// <summary>
        /// While the trimmed text holds more than one line, the checkbox is disabled so the user
        /// cannot leave multi-line mode; it is re-enabled once only one line remains.
        /// </summary>
        private void OnEditTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Name.Text.Trim().Contains('\n'))
            {
                // When we have mulitple folders, disenable the addition
                // of sub folders
                if (m_chkMultipleFolders.IsEnabled == true)
                {
                    m_chkMultipleFolders.IsEnabled = false;
                }
            }
            else
            {
                if (m_chkMultipleFolders.IsEnabled == false)
                {
                    // allow addition of sub folders.
                    m_chkMultipleFolders.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Runs on both Checked and Unchecked. Checking expands unless the box is already
        /// multi-line; unchecking collapses only when the text holds at most one name.
        /// </summary>
        private void OnCheckMultipleFolders(object sender, RoutedEventArgs e)
        {
            if (m_chkMultipleFolders.IsChecked == true)
            {
                // Expand the edit control for multiple lines
                if (_dNormalEditHeight == 0)
                {
                    ExpandEditMultiLine(true);
                    Name.Focus();
                }
            }
            else if (_dNormalEditHeight > 0)
            {
                // revert to single line folder creation, if one string
                // entry is entered, or no string is entered
                string sOneFolder = Name.Text.Trim();
                if (!sOneFolder.Contains('\n'))
                {
                    Name.Text = sOneFolder;
                    ExpandEditMultiLine(false);
                }
                else
                {    // disable multiple folder creation
                    // With several lines present the mode stays multi-line, and the checkbox is
                    // disabled instead of being reverted.
                    m_chkMultipleFolders.IsEnabled = false;
                }
                Name.Focus();
            }
        }
    }
}
