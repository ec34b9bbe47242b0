/*
 * Collects the recipients, sender name and address, subject, message and recipient language into
 * an MCSendMailResult, then closes the window; with a stored login token it also collects link
 * security, download limit, expiry and background. The constructor fills the fields from the
 * passed result and sizes the window for files mode, for no login or for no service. CheckLogin
 * runs again after login and logout to rebuild the option combos and the scroller row. OkClicked
 * validates in a fixed order and stops at the first failure with a hint; only a full pass sets bOk
 * to true and saves the export settings and contacts. Focus and mouse handlers share
 * _openedInfoPopup to track the info hint that is open, and the password box switches between an
 * edit view and a bullet view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace JaldaVo
{
    public partial class MCOneSendMailWnd : Window
    {
        /// <summary>
        /// Wraps the MailTo box with a contacts popup. It is created at the end of the constructor,
        /// so the CheckLogin call made earlier there skips LogonOrOff. It is detached before the
        /// window closes on both OK and Cancel.
        /// </summary>
        private MailaddressInputTextboxPopup _UserContactsPopup;
        /// <summary>
        /// The info hint currently held open. Handlers that open a hint store it here, and every
        /// close path sets IsOpen false and then null, so a new hint replaces the tracked one and
        /// closing twice does no harm.
        /// </summary>
        private InfoHintPopup _openedInfoPopup;
        /// <summary>
        /// Set true by the options wheel handler and set back to false by ScrollToExtendedSettings
        /// and ScrollToTop.
        /// </summary>
        private bool _dSkipScrolling;
        /// <summary>
        /// Set by OkClicked when a password option is chosen but the box is empty.
        /// OnMailPasswordGotFocus consumes it to show the error message in place of the info hint,
        /// then clears it.
        /// </summary>
        private bool _OKMessageRequired;

        /// <summary>
        /// Static, so it spans every instance of the window in the process; once OpenMCWebPage has
        /// run, later dialogs no longer attach it to the info popup's Closed event.
        /// </summary>
        private static bool _sbMCWebPageOpened = false;
        /// <summary>
        /// Read only in the constructor here: when false and CheckLogin finds no token, the whole
        /// login area and its height are removed.
        /// </summary>
        private static bool _s_bUseMCOne = true;        // disable dependent on licensed lineups
        /// <summary>
        /// Returned to the caller through DlgResult. OkClicked writes the inputs into it and sets
        /// bOk, while CancelClicked only sets bOk to false.
        /// </summary>
        public MCSendMailResult _result = new MCSendMailResult();

        /// <summary>
        /// The default describes the designed layout, but the constructor overwrites it with the
        /// window's actual height after InitializeComponent. The worked numbers in this class hold
        /// only while the markup keeps 795.
        /// </summary>
        private double _dFullDlgHeight = 795.0;
        /// <summary>
        /// Designed height of the options scroller row, also replaced in the constructor.
        /// CheckLogin and ResizeWindow compute the row's Height and MaxHeight from this value and
        /// not from the current row.
        /// </summary>
        private System.Windows.GridLength _dGridLengthOptionScroller = new System.Windows.GridLength(360.0);
        /// <summary>
        /// Amount removed from both the row and the window when no login token exists and only the
        /// login link is shown.
        /// </summary>
        private double _dDeltaNotLoggedIn = 148.0;
       
        /// <summary>
        /// Amount removed when the login area is dropped completely, in files mode and when
        /// _s_bUseMCOne is false.
        /// </summary>
        private static double _dDeltaLoginUnsupported = 189;      // mc not licensed
        /// <summary>
        /// The logged-in window is shorter than the designed height by this amount, while the row
        /// stays at full size with its MaxHeight lowered by it. ResizeWindow measures growth from
        /// this logged-in height.
        /// </summary>
        private double _dScrollableOffs = 80.0;
        /// <summary>
        /// Panning only from a logged-in mouse-down on the grip until release, or until a move
        /// without the left button; ResizeWindow ignores moves in any other mode.
        /// </summary>
        private MouseHandlingMode _mouseHandlingMode;
        /// <summary>
        /// Mouse position, relative to the window, at the start of a resize.
        /// </summary>
        private System.Windows.Point _ptResizeMouseDown = new System.Windows.Point(0, 0);
        /// <summary>
        /// Window height minus the mouse-down Y, kept so the bottom edge keeps its distance to the
        /// pointer while dragging.
        /// </summary>
        private double _dResizeDiffHeight;

        /// <summary>
        /// Order matters here. The result is taken before InitializeComponent and the designed
        /// sizes are read right after it. Files mode and login state then shrink the window, and
        /// the contacts popup is wired last.
        /// </summary>
        public MCOneSendMailWnd(MCSendMailResult result)
        {
            // A null argument keeps the fresh MCSendMailResult created by the field initializer,
            // so the reads below still have an object.
            if (result != null)
                DlgResult = result;
            InitializeComponent();

            // The designed sizes are captured before any mode changes them; every later height is
            // computed from these two values, not from the current height.
            _dFullDlgHeight = this.Height;
            _dGridLengthOptionScroller = new System.Windows.GridLength( m_OptionScrollerGridRow.Height.Value );

            m_LogoText.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendFiles").ToString();
            m_txtExportSettings.Text = SLLocalizer.GetLocalized( "MCEMAIL_IMAGESETTINGS");
            m_txtAdvancedSettings.Text = SLLocalizer.GetLocalized( "FILEWATCH_ADVANCED_SETTINGS");
            // Below the Classic product level the image settings button gets the same hint text
            // that OnSettingsClicked shows in place of opening the settings dialog.
            if (MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) == false)
                m_ExportImageSettings.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ImageSettingsTryClassic").ToString();

            // Fields are prefilled only from non-empty result values; an empty value leaves
            // whatever the markup holds.
            if (!string.IsNullOrEmpty(_result.sMailTo))
                MailTo.Text = _result.sMailTo;
            // The log line records the sender name the dialog starts with. It is written even when
            // no name was passed, and then ends after the colon.
            string sLogUserFrom = "MCOneSendMailWnd: UserFrom initialized with: ";
            if (!string.IsNullOrEmpty(_result.sUserFrom))
            {
                UserFrom.Text = _result.sUserFrom;
                sLogUserFrom += _result.sUserFrom;
            }
            TraceLog.Log(sLogUserFrom, MainView.GetMainView());
            // A stored sender address pre-ticks the terms box, so the terms check in OkClicked
            // passes without another click. Hyperlink_RequestNavigate ticks it as well.
            if (!string.IsNullOrEmpty(_result.sMailFrom))
            {
                MailFrom.Text = _result.sMailFrom;
                TermsRead.IsChecked = true;
            }
            // The sender language is always replaced by the UI culture, and the recipient language
            // falls back to it. SetLanguage ignores codes it does not know; the flag button then
            // keeps its markup state and sMailToLang keeps its previous value.
            _result.sMailFromLang = MainView.GetUICulture();
            if (!string.IsNullOrEmpty(_result.sMailToLang))
                SetLanguage(_result.sMailToLang);
            else
                SetLanguage(_result.sMailFromLang);


            // Exactly one file uses the singular text. Every other count, including 0, goes
            // through the plural text formatted with the count.
            int iFilesSelected = GetExportImageCount();
            if (iFilesSelected == 1)
                m_txtFilesSelected.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.FileSelectedOne").ToString();
            else
                m_txtFilesSelected.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.FileSelected").ToString(), iFilesSelected);
            m_txtLinkPerReceiver.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.LinkPerRecipient").ToString();
            m_txtPasswordProtectedLink.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.PasswordProtected").ToString();
            m_txtEncryptFiles.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.EncryptFiles").ToString();
            m_txtMailPassword.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MailPassword").ToString();

            string sTempPath = "";
            // The settings summary returns its first line and writes a second line into sTempPath
            // through the ref parameter. OnSettingsClicked rebuilds both lines the same way.
            m_txtExportOptions.Text = ExportSettings.GetExportImageSettingsText(_result.exportSettings, ref sTempPath);
            m_txtExportOptions2.Text = sTempPath;

            // Files mode has no image rendering options and no login, so the image row and both
            // login grids are removed together and the resize grip is hidden.
            if (_result.eSendMailDlgMode == MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles)
            {
                m_ImageRenderingPanel.Visibility = System.Windows.Visibility.Collapsed;
                // The image row height is read before the row is set to 0, because the same amount
                // is subtracted later from the scroller row and the window height.
                var dDeltaHeight = m_ImageRenderGridRow.Height;
                m_ImageRenderGridRow.Height = new System.Windows.GridLength(0);
                m_GridLogin.Visibility = System.Windows.Visibility.Collapsed;
                m_GridLoggedIn.Visibility = System.Windows.Visibility.Collapsed;
                // Files mode hides the image row and both login grids, so the scroller and window
                // shrink by the unsupported-login delta plus the image row height plus 3; with
                // defaults 360 - 189 - 110 - 3 = 58 for the row and 795 - 302 = 493 for the
                // window.
                m_OptionScrollerGridRow.Height = new System.Windows.GridLength(_dGridLengthOptionScroller.Value - _dDeltaLoginUnsupported - dDeltaHeight.Value - 3);
                // With the bar hidden, the wheel handler swallows wheel events over the options,
                // so this layout does not scroll.
                m_OptionsScroller.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                m_OptionsScroller.CanContentScroll = false;
                // Window height is reduced by the same amount as the scroller row so the remaining
                // rows keep their fixed sizes.
                this.Height = _dFullDlgHeight - _dDeltaLoginUnsupported - dDeltaHeight.Value - 3;
                m_Resizer.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Login is only checked outside files mode; in files mode the login grids stay
            // collapsed and IsLoggedIn stays false, so OkClicked never reads the extended options.
            if (_result.eSendMailDlgMode != MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles)
            {
                // CheckLogin first sets the sizes for the logged-in or the logged-out layout. The
                // block below may then shrink them further, so the two steps must stay in this
                // order.
                CheckLogin();
                // When the service is not in use and no login exists, the login area is removed
                // entirely: row 360 - 189 = 171, window 795 - 189 = 606.
                if (IsLoggedIn() == false && _s_bUseMCOne == false)
                {
                    // Computed from the designed row height, not from the 212 that CheckLogin just
                    // set, so this layout replaces it; the MaxHeight of 212 from CheckLogin stays
                    // above the new 171.
                    m_OptionScrollerGridRow.Height = new System.Windows.GridLength(_dGridLengthOptionScroller.Value - _dDeltaLoginUnsupported);
                    m_GridLogin.Visibility = System.Windows.Visibility.Collapsed;
                    m_GridLoggedIn.Visibility = System.Windows.Visibility.Collapsed;
                    m_OptionsScroller.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                    this.Height = _dFullDlgHeight - _dDeltaLoginUnsupported;
                    m_OptionsScroller.CanContentScroll = false;
                }
            }

            // The popup is placed against MailTo with the given offsets. Its Opened and Closed
            // events refresh the MailTo hint texts, and its key handler moves on to the subject on
            // Tab.
            _UserContactsPopup = new MailaddressInputTextboxPopup(MailTo, -10.0, -21.0, 8.0, 0.0);
            _UserContactsPopup.SetTextboxMargin(new Thickness(10.0, -1.0, 0.0, 1.0));
            _UserContactsPopup.SetBgColor(255, 247, 247, 247);
            _UserContactsPopup.Opened += TextboxPopupOpened;
            _UserContactsPopup.Closed += TextboxPopupClosed;
            _UserContactsPopup.PreviewKeyDown += OnUserContactsPreviewKeyDown;
        }

        /// <summary>
        /// Read by the caller after the window closes. Setting it after construction does not
        /// refill the controls, which were filled from the previous object.
        /// </summary>
        public MCSendMailResult DlgResult
        {
            get
            {
                return (_result);
            }
            set
            {
                _result = value;
            }
        }


        /// <summary>
        /// Validation runs in a fixed order: the popup check, the address count, each address, the
        /// name, the sender address, the terms, the size and the passwords. Each failure shows one
        /// hint and returns before any field of _result is assigned here, so only a complete pass
        /// reaches the assignments.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // Cleared on every OK, so a flag left from an earlier failed attempt cannot show a
            // stale password message.
            _OKMessageRequired = false;
            // The tracked info hint is closed first so it does not overlap the validation message
            // shown below.
            if (_openedInfoPopup != null)
            {
                _openedInfoPopup.IsOpen = false;
                _openedInfoPopup = null;
            }
            // The popup's own validity check runs first. The popup is opened and its info hint
            // cleared before the message is placed beside MailTo.
            if (_UserContactsPopup.HasInvalidMailAdress())
            {
                _UserContactsPopup.OpenTextboxPopup();
                _UserContactsPopup.ShowInfoHint("");
                // Messages for a field are anchored at its right edge and raised by half its
                // height; the later checks reuse the same placement.
                m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.InvalidMail").ToString(), MailToGrid, MailTo.ActualWidth, -MailTo.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                return;
            }


            // Keys are the addresses and values are the contact texts later stored under "C". The
            // same dictionary is passed to UpdateContacts at the end.
            Dictionary<string, string> collContacts = SLMailContacts.ParseMailAdresses(MailTo.Text);

            // Validation Receivers: Only one changed and last email in list is not validated
            int iSeparator = MailTo.Text.Split('@').Length - 1;
            if ((collContacts.Count < 1) || (collContacts.Count < iSeparator))
            {
                _UserContactsPopup.OpenTextboxPopup();
                _UserContactsPopup.ShowInfoHint("");
                m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.InvalidMail").ToString(), MailToGrid, MailTo.ActualWidth, -MailTo.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                return;
            }

            // Each parsed address goes through ValidMailAddress, which shows its own hint at
            // MailTo; the first invalid one ends the OK.
            foreach (var contact in collContacts)
            {
                var addr = contact.Key;
                if (ValidMailAddress(addr, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.InvalidMail").ToString(),
                    MailToGrid, MailTo.ActualWidth, -MailTo.ActualHeight / 2.0) == false)
                    return;
            }

            // The sender name is only checked for emptiness, and focus moves to the box so it can
            // be typed at once.
            if (string.IsNullOrEmpty(UserFrom.Text))
            {
                m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ContactErrorNoName").ToString(), UserFromGrid, 
                    UserFrom.ActualWidth, -UserFrom.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                UserFrom.Focus();
                return;
            }

            if (string.IsNullOrEmpty(MailFrom.Text))
            {
                m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ContactErrorNoMail").ToString(), MailFromGrid,
                    MailFrom.ActualWidth, -MailFrom.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                MailFrom.Focus();
                return;
            }
            // The sender address gets the same syntax check as the recipients, with a different
            // message key and anchor.
            if (ValidMailAddress(MailFrom.Text, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.InvalidMailFrom").ToString(),
                MailFromGrid, MailFrom.ActualWidth, -MailFrom.ActualHeight / 2.0) == false)
            {
                MailFrom.Focus();
                return;
            }
            // The terms box can be ticked by the user, by a prefilled sender address in the
            // constructor, or by following the terms link.
            if (TermsRead.IsChecked == false)
            {
                m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.TermsNotAccepted").ToString(), TermsOfUse_2,
                    TermsOfUse_2.ActualWidth + 10, -TermsOfUse_2.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                return;
            }
            // lMailQuota is divided by 1024 to compare with the size in MB, so the quota is taken
            // to be in KB.
            if (GetExportImageSizeMB() > _result.lMailQuota/1024)
            {
                // Example: a quota of 20480 allows up to 20 MB, and a selection of 21.5 MB stops
                // here with a hint at the image settings button. A quota of 0 rejects any
                // selection larger than 0 MB.
                m_Message.ShowMessage(SLLocalizer.GetLocalized("MCEMAIL_MAX_SIZE_EXCEEDED_CHOOSE_IMAGESETTINGS"), m_ExportImageSettings,
                    m_ExportImageSettings.ActualWidth + 10, -m_ExportImageSettings.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                return;
            }

            if (IsLoggedIn())
            {
                // A password is only required when logged in, since the security options exist
                // only in the logged-in grid.
                if ((string.IsNullOrEmpty(MailPassword.Text)) && (m_radioPasswordProtectedLink.IsChecked == true))
                {
                    // Marks that OnMailPasswordGotFocus must show the missing-password hint once
                    // focus lands on the box.
                    _OKMessageRequired = true;
                    // The scroller moves to its end, where the password box lies, before focus or
                    // the message is placed.
                    m_OptionsScroller.ScrollToEnd();
                    // If the box already has focus, GotFocus will not fire again, so the message
                    // is shown here directly.
                    if (MailPassword.IsFocused)
                        m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ErrorNoMailPassword").ToString(), m_txtMailPassword,  
                            m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                    else
                        SetFocusToMailPassword();
                    return;
                }
                // Same as the password-link case, but with the passphrase message for encrypted
                // files.
                if ((string.IsNullOrEmpty(MailPassword.Text)) && (m_radioEncryptFiles.IsChecked == true))
                {
                    _OKMessageRequired = true;
                    m_OptionsScroller.ScrollToEnd();
                    if (MailPassword.IsFocused)
                        m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ErrorNoMailPassphrase").ToString(), m_txtMailPassword,
                            m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                    else
                        SetFocusToMailPassword();
                    return;
                }
            }

            // Every check has passed at this point. The text fields are copied untrimmed and
            // trimmed further below.
            _result.bOk = true;
            _result.sUserFrom = (UserFrom.Text);
            _result.sMailFrom = MailFrom.Text;
            _result.sMailTo = MailTo.Text;
            _result.sMailMsg = MailMsg.Text;
            _result.sMailSubject = MailSubject.Text;
            // The recipient language is the code that SetLanguage stored in the flag button's Tag.
            _result.sMailToLang = m_btnLangSel.Tag.ToString();
            
            if (IsLoggedIn())
            {
                // The background is stored as the item's display text. OnSendAccessClicked and
                // CheckLogin match _result.sMailBackground against the same text to reselect it.
                _result.sMailBackground = m_cmbBackgrounds.SelectedItem != null && m_cmbBackgrounds.SelectedIndex > 0 ? 
                    ((ComboBoxItem)m_cmbBackgrounds.SelectedItem).Content.ToString() : "";
                // Both security values are reset first, so an empty password box yields no
                // password and no encryption.
                _result.sMailPwd = "";
                _result.bMailEncryptFiles = false;
                
                if (string.IsNullOrEmpty(MailPassword.Text) == false)
                {
                    // With a link per recipient the password is dropped even if text was typed.
                    _result.sMailPwd = m_radioPasswordProtectedLink.IsChecked == true ? MailPassword.Text : "";
                    // Example: with encryption and the text "ab", UTF-16 gives the bytes 61 00 62
                    // 00, and sMailPwd becomes "YQBiAA==", overwriting the value set just above.
                    _result.bMailEncryptFiles = m_radioEncryptFiles.IsChecked == true ? true : false;
                    if (_result.bMailEncryptFiles)
                        _result.sMailPwd = Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(MailPassword.Text));
                }
                // An empty or zero limit becomes 1; the result is 0 for preview only, -1 for
                // unlimited, otherwise the limit.
                int iMaxDownloads = Math.Max(GetMaxDownloads(), 1);
                // Example: limited downloads with 5 in the box gives 5, preview only gives 0
                // whatever the box holds, and view and download gives -1.
                _result.nMaxDownloads = m_radioPreviewOnly.IsChecked == true ? 0 : ( m_radioViewAndDownload.IsChecked == true ? -1 : iMaxDownloads);
                // The expiry is the item's Tag, such as "d7" for the preselected seven days or "*"
                // for never; with nothing selected it is empty.
                _result.sMailExpiry = m_cmbMailExpiry.SelectedItem != null && m_cmbMailExpiry.SelectedIndex > -1 ?
                    ((ComboBoxItem)m_cmbMailExpiry.SelectedItem).Tag.ToString() : "";
            }
            else
            {
                // Without a login the extended options are not shown, so fixed values are
                // returned: no background, no password, no encryption, unlimited downloads and no
                // expiry.
                _result.sMailBackground = "";
                _result.sMailPwd = "";
                _result.bMailEncryptFiles = false;
                _result.nMaxDownloads = -1;
                _result.sMailExpiry = "";
            }

            // Trimmed after being stored, so the contacts saved below are parsed from the
            // untrimmed text.
            _result.sMailFrom = _result.sMailFrom.Trim();
            _result.sMailTo = _result.sMailTo.Trim();
            // The log line records the sender name as it leaves the dialog.
            string sLogUserFrom = "MCOneSendMailWnd Ok: returned UserFrom: ";
            if (!string.IsNullOrEmpty(UserFrom.Text))
                sLogUserFrom += UserFrom.Text;
            TraceLog.Log(sLogUserFrom, MainView.GetMainView());

            // Pending export settings are saved under their own key first and then always under
            // the default key.
            if (!string.IsNullOrEmpty(_result.exportSettings.SettingsNeedSave))
                ExportSettings.SaveSettings(_result.exportSettings, _result.exportSettings.SettingsNeedSave);

            // DlgResult is the same object as _result, so this saves the current export settings
            // under the empty key on every successful OK.
            ExportSettings.SaveSettings(DlgResult.exportSettings, "");
            
            // Contacts are saved with the recipient language just chosen; UpdateContacts decides
            // whether each recipient keeps a stored language instead.
            UpdateContacts(collContacts, _result.sMailToLang);

            // The contacts popup is detached before closing on both OK and Cancel.
            if (_UserContactsPopup != null)
                _UserContactsPopup.Detach();

            Close();
        }

        /// <summary>
        /// Cancel copies no control text into the result and only sets bOk to false. Values the
        /// constructor already wrote, such as the languages and the cleaned file lists, remain.
        /// </summary>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            if (_UserContactsPopup != null)
                _UserContactsPopup.Detach();

            _result.bOk = false;
            Close();
        }

        /// <summary>
        /// Counts the selected files and writes the cleaned list back into _result, so later
        /// readers see the normalised string.
        /// </summary>
        private int GetExportImageCount()
        {
            int iFilesSelected = 0;
            if (string.IsNullOrEmpty(_result.exportSettings.sExportImageList) == false)
            {
                // Empty entries are removed so that "a,,b," counts as 2; only one level of doubled
                // commas is collapsed per call, so ",,," still leaves one empty entry.
                _result.exportSettings.sExportImageList = _result.exportSettings.sExportImageList.Replace(",,", ",");
                _result.exportSettings.sExportImageList = _result.exportSettings.sExportImageList.Trim(',');
                var imgList = _result.exportSettings.sExportImageList.Split(',');
                // Each split entry counts once, so the result equals the array length.
                foreach (var s in imgList)
                {
                    iFilesSelected++;
                }
            }
            else if (string.IsNullOrEmpty(_result.sMailFilesToSend) == false && _result.eSendMailDlgMode == MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles)
            {
                // Line endings are normalised to "\n" first so blank lines can be collapsed and
                // counted the same way as commas.
                _result.sMailFilesToSend = _result.sMailFilesToSend.Replace("\r\n", "\n");
                _result.sMailFilesToSend = _result.sMailFilesToSend.Replace("\n\n", "\n");
                _result.sMailFilesToSend = _result.sMailFilesToSend.Trim('\n');
                // Example: "f1\r\nf2\r\n\r\nf3" becomes "f1\nf2\n\nf3", then "f1\nf2\nf3", which
                // splits into 3. A file list outside files mode is not counted at all.
                var filename = _result.sMailFilesToSend.Split('\n');
                foreach (var s in filename)
                {
                    iFilesSelected++;
                }
            }
            // With neither list set the count is 0, which the constructor shows through the plural
            // text.
            return iFilesSelected;
        }

        /// <summary>
        /// The size comes from the main view's action handler: the result object travels in
        /// getInfo.m_object, and the value left in m_dParam after DoAction is returned as the size
        /// in MB.
        /// </summary>
        private double GetExportImageSizeMB()
        {
            // max size check
            SLGetInfo getInfo = new SLGetInfo();
            getInfo.m_object = _result;

            var cmdArgs = new SLCommandArgs( SLRoutedEventCommands.GetExportSizes, getInfo, null );
            MainView.GetMainView().actH.DoAction( cmdArgs );
            return getInfo.m_dParam;
        }

        /// <summary>
        /// Parses a raw address text and stores it as contacts; an empty text writes nothing.
        /// </summary>
        private void UpdateContacts(string sMailTo, string sMailToLang )
        {
            if (string.IsNullOrEmpty(sMailTo) == false)
            {
                var collContacts = SLMailContacts.ParseMailAdresses(sMailTo);
                UpdateContacts(collContacts, sMailToLang);
            }
        }

        /// <summary>
        /// An empty dictionary writes nothing. Otherwise each address is stored in the "Contacts"
        /// list with its contact text and a language, and the list is written once after the loop.
        /// </summary>
        private void UpdateContacts(Dictionary<string,string> collContacts, string sMailToLang )
        {
            if (collContacts.Count > 0)
            {
                // The constructor arguments choose the stored list; "C" and "L" below are the
                // element keys for the contact text and the language.
                SLSettingsList list = new SLSettingsList("", "Contacts", "ML", "i");

                foreach (var contact in collContacts)
                {
                    var addr = contact.Key;
                    string sLang = sMailToLang;
                    // With several recipients each contact keeps its stored language, falling back
                    // to the selected one; a single recipient always gets the selected language.
                    if (collContacts.Count > 1)
                        sLang = list.GetString("L", sLang);
                    // Removing then creating the element makes a repeated address replace its old
                    // entry.
                    list.RemoveListElement(addr);
                    list.CreateListElement(addr);
                    list.Set("C", contact.Value, false);
                    list.Set("L", sLang, false);
                }
                list.Write();
            }
        }

        /// <summary>
        /// Closes open popups before the drag so they are not left at the old position while the
        /// window moves.
        /// </summary>
        private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            CheckClosePopups();
            try
            {
                // DragMove throws if the left button is no longer pressed, which is ignored.
                this.DragMove();
            }
            catch
            {
            }
        }

        private void BackgroundMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the window background closes popups the same way as a click on the title.
            CheckClosePopups();
        }
        
        // close popups on click into mask
        private void CheckClosePopups()
        {
            // All three steps share one catch that discards exceptions, so a failure in an early
            // step skips the later ones.
            try
            {
                if (_UserContactsPopup != null)
                {
                    // A click on the small recipients hint leaves the popup open.
                    if (_UserContactsPopup.IsOpen == true &&
                        m_txtMailToHintSmall.IsMouseDirectlyOver == false)
                    {
                        _UserContactsPopup.DoClose();
                    }
                }

                if (_openedInfoPopup != null)
                {
                    _openedInfoPopup.IsOpen = false;
                    _openedInfoPopup = null;
                }

                // A row span over 1 means the message box is expanded; moving focus away from it
                // collapses it through OnMailMsgFocusLost.
                if (Grid.GetRowSpan(MailMsgGrid) > 1)
                {
                    // The message box collapses when the click lands outside it or on its collapse
                    // button; a click inside the expanded box keeps it open.
                    if (MailMsgGrid.IsMouseOver == false ||
                        m_btnCollapseMailMsg.IsMouseDirectlyOver)
                        this.m_OptionsScroller.Focus();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The sender's Tag selects the text, and an unknown tag leaves sInfo empty so no hint
        /// opens. These hints open in m_Info, separate from the focus hints tracked in
        /// _openedInfoPopup.
        /// </summary>
        private void InfoMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // build the Info-Dialog
            string sInfo = "";
            FrameworkElement element = null;
            if (sender is FrameworkElement)
            {
                element = sender as FrameworkElement;
                // Every element wired to this handler must carry a Tag, because it is read without
                // a null check.
                switch (element.Tag.ToString())
                {
                    case "InfoSendFiles":
                        // Below the Classic product level a different text is shown, and the page
                        // from the mc.mcUri translation is queued to open when the hint closes.
                        if (MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) == false)
                        {
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoFilesBasic").ToString();
                            // The web page is opened when the info popup closes, at most once per
                            // process because the flag is static.
                            if (_sbMCWebPageOpened == false)
                                m_Info.Closed += OpenMCWebPage;
                        }
                        else
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoFiles").ToString();
                        // This hint is anchored to the cancel button instead of the hovered
                        // element.
                        element = m_btnCancel;
                        break;
                    case "InfoMailTo":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoReceiver").ToString();
                        break;
                    case "InfoUserFrom":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoSenderName").ToString();
                        break;
                    case "InfoMailFrom":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoSender").ToString();
                        break;
                    case "InfoMailMsg":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoMessage").ToString();
                        break;
                    case "InfoMailSubject":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoMessageSubject").ToString();
                        break;
                }

                if (!string.IsNullOrEmpty(sInfo))
                {
                    // Translations store line breaks as a literal backslash followed by n; these
                    // are turned into real newlines here.
                    sInfo = sInfo.Replace("\\n", "\n");
                    // The hint is placed 10 left of the anchor and raised by half its height; for
                    // InfoSendFiles the anchor is the cancel button.
                    m_Info.ShowInfo(sInfo, element, -10, -element.ActualHeight / 2.0);
                }
            }
        }

        private bool ValidMailAddress(string sMailAddress, string strMsg, 
            UIElement placementtarget, double  dPlacementHOffs, double dPlacementVOffs )
        {
            bool bOk = true;

            // An empty address marks failure but does not return, so the checks below still run on
            // it.
            if (string.IsNullOrEmpty(sMailAddress))
                bOk = false;

            // The last '@' splits local part from host, so '@' inside a quoted local part is
            // allowed; ix 0 means an empty local part and a trailing '@' means an empty host.
            int ix = sMailAddress.LastIndexOf('@');
            if (ix < 1)
                bOk = false;
            else if (ix == sMailAddress.Length - 1)
                bOk = false;
            else
            {
                string local = sMailAddress.Substring(0, ix);
                // The host keeps its leading '@', so "@ab" already has length 3 and a host like
                // "a" is rejected.
                string host = sMailAddress.Substring(ix);

                // A local part made of just two double quotes is rejected before any other check.
                if (local == "\"\"")
                    bOk = false;

                if (bOk)
                {
                    // Character and ".." checks are skipped only when the local part begins and
                    // ends with a backslash.
                    if (!(sMailAddress[0] == '\\' && sMailAddress[ix - 1] == '\\'))
                    {
                        string sSearch = " \"(),:;<>@[\\]";
                        if (local.IndexOfAny(sSearch.ToCharArray()) > -1)
                            bOk = false;

                        if (local.IndexOf("..") > -1)
                            bOk = false;
                    }
                    else if (local == "\"\"" || local == "\" \"")
                    {
                        bOk = false;
                    }
                    if (bOk)
                    {
                        if (host.Length < 3)
                            bOk = false;
                        else
                        {
                            if (host.IndexOf("..") > -1)
                                bOk = false;

                            if (host.LastIndexOf('.') == host.Length - 1)
                                bOk = false;
                        }
                    }
                }
            }
            // One message is shown per call, however many rules failed.
            if (!bOk)
            {
                m_Message.ShowMessage(strMsg, placementtarget, dPlacementHOffs, dPlacementVOffs, MessageHint.eDialogType.eHint );
            }
            return bOk;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The UI language is appended to the terms link, which already carries a query string;
            // following the link also counts as having read the terms.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri + "&l=" + MainView.GetUICulture()));
            // Handled is set so the hyperlink's own navigation does not run as well.
            e.Handled = true;
            TermsRead.IsChecked = true;
        }

        /// <summary>
        /// Hovering the flag opens the language picker preset to the flag's Tag, or to "en" while
        /// no Tag is set.
        /// </summary>
        private void LanguageSelectionMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement element = null;
                element = sender as FrameworkElement;
                string strText = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SelectLanguage").ToString();
                string strSelectedLang = "en";
                if (element.Tag != null)
                    strSelectedLang = element.Tag.ToString();
                m_LanguageSelection.ShowLanguageSelection(strSelectedLang, strText, element, 10, -element.ActualHeight / 2.0);
            }
        }

        /// <summary>
        /// The picker raises this event with itself as sender. The chosen code goes through
        /// SetLanguage, so codes it does not know are ignored there.
        /// </summary>
        private void OnLanguageSelected(object sender, RoutedEventArgs e)
        {
            if ( sender is LanguageSelectionPopup )
            {
                var sLang = (sender as LanguageSelectionPopup).GetSelectedLanguage();
                SetLanguage(sLang);
            }
        }

        private void SetLanguage(string sLang)
        {
            // Only en, de, es, fr and it change the flag and language; any other code leaves the
            // previous selection in place.
            sLang = sLang.ToLower();
            // Example: "DE" becomes "de", selects the de flag, stores "de" in the Tag and in
            // _result.sMailToLang, and looks up "Language.DE" for the label.
            Uri uriSource = null;
            switch (sLang)
            {
                case "en":
                    uriSource = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/en-mini.png",
                       UriKind.RelativeOrAbsolute);
                    break;
                case "de":
                    uriSource = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/de-mini.png",
                       UriKind.RelativeOrAbsolute);
                    break;
                case "es":
                    uriSource = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/es-mini.png",
                       UriKind.RelativeOrAbsolute);
                    break;
                case "fr":
                    uriSource = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/fr-mini.png",
                       UriKind.RelativeOrAbsolute);
                    break;
                case "it":
                    uriSource = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/it-mini.png",
                       UriKind.RelativeOrAbsolute);
                    break;
            }
            if (uriSource != null)
            {
                // The Tag holds the recipient language that OkClicked and the language picker
                // read.
                m_btnLangSel.Tag = sLang;
                m_btnLangSel.Source = new System.Windows.Media.Imaging.BitmapImage(uriSource);
                _result.sMailToLang = m_btnLangSel.Tag.ToString();
                try
                {
                    // A missing translation must not stop the language from being set, so the
                    // label update is guarded.
                    string sLangTranslated = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language." + sLang.ToUpper()).ToString();
                    m_txtSelectedLang.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendMailLang").ToString(), sLangTranslated);
                }
                catch (Exception )
                {
                }
                
            }
        }

        /// <summary>
        /// With the Classic product level, the export settings dialog opens over this window with
        /// _result.exportSettings. Otherwise only a hint appears, and the page is queued to open
        /// when the hint closes.
        /// </summary>
        private void OnSettingsClicked(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) == true)
                {
                    ExportSettingsWnd dlg = new ExportSettingsWnd();
                    // Owner and Topmost follow this window so the modal dialog stays in front of
                    // it.
                    dlg.Owner = Window.GetWindow(this);
                    
                    dlg.Topmost = this.Topmost;
                    dlg.ShowInTaskbar = false;

                    // The dialog is placed from the anchor with a horizontal offset of its width
                    // minus 80 and a vertical offset of -160.
                    dlg.ShowDialog( _result.exportSettings, element, element.ActualWidth - 80, -160 );

                    // The summary lines are rebuilt after the dialog returns, from
                    // _result.exportSettings, so any change made to that object is shown.
                    string sTempPath = "";
                    m_txtExportOptions.Text = ExportSettings.GetExportImageSettingsText(_result.exportSettings, ref sTempPath);
                    m_txtExportOptions2.Text = sTempPath;
                }
                else
                {
                    string sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ImageSettingsTryClassic").ToString();
                    m_Info.ShowInfo(sInfo, element, -10, -element.ActualHeight / 2.0);
                    // The handler is attached only while the static flag is unset, and
                    // OpenMCWebPage removes it after a successful start.
                    if (_sbMCWebPageOpened == false)
                        m_Info.Closed += OpenMCWebPage;
                }
            }
        }

        /// <summary>
        /// The flag is set before the process starts, so even a failed start stops later dialogs
        /// from attaching the handler again; the catch discards start errors.
        /// </summary>
        private void OpenMCWebPage(object sender, EventArgs e)
        {
            _sbMCWebPageOpened = true;
            try
            {
                Process.Start(new ProcessStartInfo(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.mcUri").ToString()));
                m_Info.Closed -= OpenMCWebPage;
            }
            catch(Exception)
            {
            }
        }


        /// <summary>
        /// The view is scrolled to the top before logout. CheckLogin then rebuilds the combos and
        /// shrinks the window to the logged-out size.
        /// </summary>
        private void LogoutClicked(object sender, RoutedEventArgs e)
        {
            this.m_OptionsScroller.ScrollToTop();
            MCLogHelper helper = new MCLogHelper();
            helper.LogoutMCUser();
            CheckLogin();
        }
        /// <summary>
        /// CheckLogin runs only when the login dialog returns true; a cancelled login leaves the
        /// layout as it is.
        /// </summary>
        private void LoginClicked(object sender, RoutedEventArgs e)
        {
            MCLogin dlg = new MCLogin();
            dlg.ShowInTaskbar = false;
            dlg.Topmost = true;

            if ( true == dlg.ShowDialog() )
            {
                CheckLogin();
            }
        }

        /// <summary>
        /// Shared by the access radio buttons. The null checks matter because the handler can fire
        /// while the markup is still loading, before later named elements are assigned.
        /// </summary>
        private void OnSendAccessClicked(object sender, RoutedEventArgs e)
        {
            // Visible if view and download limited
            if(m_radioPreviewOnly != null && m_cmbBackgrounds != null)
            {
                // Preview only disables the background choice; any other access mode enables it
                // again when backgrounds exist.
                if(m_radioPreviewOnly.IsChecked == true)
                {
                    m_cmbBackgrounds.IsEnabled = false;
                    // Preview only allows no background, so the selection is cleared.
                    m_cmbBackgrounds.SelectedIndex = -1;
                }
                else if (m_cmbBackgrounds.Items.Count > 0)
                {
                    m_cmbBackgrounds.IsEnabled = true;
                    int iSelect = 0;
                    // The previously chosen background is reselected if present, otherwise the
                    // default at index 0.
                    for (int ii = 0; ii < m_cmbBackgrounds.Items.Count; ii++)
                    {
                        // The cast relies on CheckLogin filling the combo only with ComboBoxItem
                        // objects through AddItemToComboBox.
                        ComboBoxItem item = (ComboBoxItem)m_cmbBackgrounds.Items.GetItemAt(ii);
                        if (item != null && item.Content.ToString() == _result.sMailBackground)
                        {
                            iSelect = ii;
                            break;
                        }
                    }
                    // The index is set only when it differs, so an unchanged selection raises no
                    // new selection change.
                    if(iSelect != m_cmbBackgrounds.SelectedIndex)
                        m_cmbBackgrounds.SelectedIndex = iSelect;
                }
            }
            if (m_radioViewAndLimitedDownloads != null)
            {
                // Choosing limited downloads shows the limit editor and focuses it; any other
                // choice hides the whole limit row.
                if (m_radioViewAndLimitedDownloads.IsChecked == true)
                {
                    m_stkMaxDownloads.Visibility = Visibility.Visible;
                    MailMaxDownloads.Visibility = Visibility.Visible;
                    m_txtMaxDownloads.Visibility = Visibility.Visible;
                    m_txtMaxDownloadsNo.Visibility = Visibility.Collapsed;
                    m_OptionsScroller.ScrollToEnd();
                    MailMaxDownloads.Focus();
                }
                else
                {
                    m_stkMaxDownloads.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// A click on the limit label swaps it for the edit box and focuses the box, the same as
        /// choosing limited downloads.
        /// </summary>
        private void OnMaxDownloadsTextMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_txtMaxDownloads.Visibility = Visibility.Visible;
            m_txtMaxDownloadsNo.Visibility = Visibility.Collapsed;
            MailMaxDownloads.Visibility = Visibility.Visible;
            m_OptionsScroller.ScrollToEnd();
            MailMaxDownloads.Focus();
        }

        /// <summary>
        /// On focus the edit view replaces the label, and the whole text is selected so typing
        /// replaces it.
        /// </summary>
        private void OnMaxDownloadsGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                m_txtMaxDownloadsNo.Visibility = Visibility.Collapsed;
                m_txtMaxDownloads.Visibility = Visibility.Visible;
                MailMaxDownloads.Visibility = Visibility.Visible;
                // An empty or zero limit is shown as 10 when the box gets focus.
                if (GetMaxDownloads() < 1)
                    MailMaxDownloads.Text = "10";
                MailMaxDownloads.SelectAll();
            }
        }

        /// <summary>
        /// On leaving, the box is hidden behind a label built from the limit. For example, 25 fills
        /// the label format with 25, while an empty or zero entry is reset to 10 first.
        /// </summary>
        private void OnMaxDownloadsLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                if (GetMaxDownloads() > 0)
                    m_txtMaxDownloadsNo.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MaxDownloadsNo").ToString(), GetMaxDownloads());
                else
                {
                    MailMaxDownloads.Text = "10";
                    m_txtMaxDownloadsNo.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MaxDownloadsNo").ToString(), MailMaxDownloads.Text);
                }
                m_txtMaxDownloadsNo.Visibility = Visibility.Visible;
                m_txtMaxDownloads.Visibility = Visibility.Collapsed;
                MailMaxDownloads.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Example: "a1b2c3d4" keeps "123"; "0050" stops after three digits at "005" and trims to
        /// "5"; "000" becomes empty, which reads as below 1 and is reset to 10 when focus leaves.
        /// </summary>
        private void OnMaxDownloadsChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(MailMaxDownloads.Text) == false)
            {
                // digits only, at most three
                string sDigits = "";
                // Keeps at most three digits, so the limit ranges from 1 to 999; leading zeros are
                // dropped, so "0" becomes empty.
                for (int ii = 0; ii < MailMaxDownloads.Text.Length; ii++)
                {
                    // Non-digit characters are skipped rather than rejecting the whole input.
                    char ch = MailMaxDownloads.Text[ii];
                    if (ch >= '0' && ch <= '9')
                        sDigits += ch.ToString();
                    if (sDigits.Length == 3)
                        break;
                }
                sDigits = sDigits.TrimStart('0');
                // The text is only reassigned when it differs, which keeps this handler from
                // running again endlessly.
                if (sDigits != MailMaxDownloads.Text)
                    MailMaxDownloads.Text = sDigits;
            }
        }

        /// <summary>
        /// Callers treat any result below 1 as no limit entered: OkClicked raises it to 1, and the
        /// focus handlers reset the box to 10.
        /// </summary>
        private int GetMaxDownloads()
        {
            int iMax = -1;
            // Returns -1 for an empty label; a failed parse of the box leaves 0.
            if (string.IsNullOrEmpty(m_txtMaxDownloads.Text))
                iMax = -1;
            else
                Int32.TryParse(MailMaxDownloads.Text.ToString(), out iMax);
            return iMax;
        }
        private void OnBackgroundSelected(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops the selection change from bubbling up to parent
            // elements.
            e.Handled = true;
        }

        private bool IsLoggedIn()
        {
            // Login state is read from the visibility set by CheckLogin, so it must run before
            // this is meaningful.
            return (m_GridLoggedIn.Visibility == Visibility.Visible);
        }
        /// <summary>
        /// Called from the constructor, after login and after logout. The token lookup decides
        /// between the two layouts, and both combos are rebuilt from scratch each time.
        /// </summary>
        private void CheckLogin()
        {
            string sMCUserName = "";
            string sMCBackgrounds = "";
            MCLogHelper helper = new MCLogHelper();
            // The helper returns the token and fills the user name and a newline-separated list of
            // background names through the ref arguments.
            string sMCUserToken = helper.GetMCUserToken(ref sMCUserName, ref sMCBackgrounds);
            // Both combos are emptied first because CheckLogin runs again after login and logout
            // and would otherwise add duplicate items.
            m_cmbBackgrounds.Items.Clear();
            m_cmbMailExpiry.Items.Clear();
            
            if (string.IsNullOrEmpty(sMCUserToken))
            {
                this.m_GridLogin.Visibility = Visibility.Visible;
                this.m_GridLoggedIn.Visibility = Visibility.Collapsed;
                // Not logged in: only the login link is shown, so the row becomes 360 - 148 = 212
                // and the window 795 - 148 = 647, and MaxHeight pins the row so it cannot grow.
                m_OptionScrollerGridRow.Height = new System.Windows.GridLength( _dGridLengthOptionScroller.Value - _dDeltaNotLoggedIn );
                m_OptionScrollerGridRow.MaxHeight = m_OptionScrollerGridRow.Height.Value;
                m_OptionsScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                this.Height = _dFullDlgHeight - _dDeltaNotLoggedIn;
                this.m_OptionsScroller.CanContentScroll = false;
                // Resizing is only offered while logged in; ResizeWindowStart and ResizeWindow
                // also return early when not logged in.
                this.m_Resizer.Visibility = Visibility.Hidden;
            }
            else
            {
                // The logged-in label joins the translated prefix, the translated colon, a space
                // and the user name.
                m_txtLoggedIn.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.LoggedInAs").ToString() +
                    TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.Colon").ToString() + " " + sMCUserName;
                // The result of Trim is discarded, so empty lines are skipped by the null-or-empty
                // check in the loop instead.
                sMCBackgrounds.Trim();

                // The first background item is the default one; OkClicked treats index 0 as no
                // background and returns an empty string.
                AddItemToComboBox(m_cmbBackgrounds, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SettingsBackgroundDefault").ToString(), null, false);

                var backgrounds = sMCBackgrounds.Split('\n');
                foreach (var background in backgrounds)
                {
                    if(string.IsNullOrEmpty(background) == false)
                    {
                        // A background whose name equals the stored sMailBackground is selected as
                        // it is added; an empty stored value selects none.
                        bool bSelect = (string.IsNullOrEmpty(_result.sMailBackground) == false && _result.sMailBackground == background) ? true : false;
                        AddItemToComboBox(m_cmbBackgrounds, background, null, bSelect);
                    }
                }

                // If the stored background is not among the returned ones, the default at index 0
                // is selected.
                if(m_cmbBackgrounds.SelectedIndex < 0)
                    m_cmbBackgrounds.SelectedIndex = 0;

                // The expiry tags are returned unchanged in sMailExpiry; 7 days is preselected.
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryDays").ToString(), 7), "d7", true);
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryDays").ToString(), 14), "d14", false);
                // Items added without the last argument use bSelect false, so only the seven-day
                // item is selected.
                AddItemToComboBox(m_cmbMailExpiry, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryMonth").ToString(), "m1");
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryMonths").ToString(), 3), "m3");
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryMonths").ToString(), 6), "m6");
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryMonths").ToString(), 9), "m9");
                AddItemToComboBox(m_cmbMailExpiry, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryYear").ToString(),"y1");
                AddItemToComboBox(m_cmbMailExpiry, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendExpiryNever").ToString(), "*");
                
                // The password row's visibility and label are refreshed for the current security
                // radio before the logged-in grid becomes visible.
                CheckMailPasswordVisibility();

                this.m_GridLogin.Visibility = Visibility.Collapsed;
                this.m_GridLoggedIn.Visibility = Visibility.Visible;
                // Logged in: the row keeps its full 360 but MaxHeight is 280, and the window is
                // 795 - 80 = 715, leaving the extra options to scroll.
                m_OptionScrollerGridRow.Height = new System.Windows.GridLength( _dGridLengthOptionScroller.Value );
                m_OptionScrollerGridRow.MaxHeight = m_OptionScrollerGridRow.Height.Value - _dScrollableOffs;
                m_OptionsScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                this.Height = _dFullDlgHeight - _dScrollableOffs;
                this.m_OptionsScroller.CanContentScroll = true;
                this.m_Resizer.Visibility = Visibility.Visible;
            }

            // In the constructor the popup does not exist yet, so only later login changes reach
            // it.
            if (_UserContactsPopup != null)
                _UserContactsPopup.LogonOrOff();
        }

        /// <summary>
        /// Adds a text item and returns its index. Empty text adds nothing and returns -1, and with
        /// bSelect the new item becomes the selection. An exception before the add is swallowed and
        /// also gives -1.
        /// </summary>
        private int AddItemToComboBox(ComboBox cmb, string sText, object tag,  bool bSelect = false)
        {
            if (string.IsNullOrEmpty(sText))
                return -1;

            int iNewItemIndex = -1;
            try
            {
                ComboBoxItem itemNew = new ComboBoxItem();
                itemNew.Content = sText;
                // Items are 80 narrower than the combo's minimum width.
                itemNew.MinWidth = cmb.MinWidth - 80;
                if (tag != null)
                    itemNew.Tag = tag;
                iNewItemIndex = cmb.Items.Add(itemNew);
                if (bSelect)
                    cmb.SelectedIndex = iNewItemIndex;
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }
            return iNewItemIndex;
        }

        /// <summary>
        /// Example: with a row of 42, the expanded grid is 149 high and spans two rows. Height and
        /// span are set before CheckTextboxVisibility, which reads the span to hide the large hint
        /// and show the collapse button.
        /// </summary>
        private void OnMailMsgFocus(object sender, RoutedEventArgs e)
        {
            double dIncrement = 107;
            // Expanding the message box spans it over the options row below; the collapse button
            // and CheckClosePopups use the row span to tell the state.
            MailMsgGrid.Height = MailMsgGridRow.Height.Value + dIncrement;
            Grid.SetRowSpan(MailMsgGrid, 2);
            CheckTextboxVisibility("MailMsg");
            OnTextboxGotFocus(sender, e);
        }

        /// <summary>
        /// The span is reset to 1 before CheckTextboxVisibility, which reads it to pick the hints,
        /// and the tracked hint is closed afterwards.
        /// </summary>
        private void OnMailMsgFocusLost(object sender, RoutedEventArgs e)
        {
            // Collapsed height is row height minus 2, matching the 40 set in the markup.
            MailMsgGrid.Height = MailMsgGridRow.Height.Value - 2;
            Grid.SetRowSpan(MailMsgGrid, 1);
            CheckTextboxVisibility("MailMsg");
            OnTextboxLostFocus(sender, e);
        }

        /// <summary>
        /// Focusing the recipients box calls the contacts popup's open method.
        /// </summary>
        private void OnMailReceiversFocus(object sender, RoutedEventArgs e)
        {
            _UserContactsPopup.OpenTextboxPopup();
        }

        /// <summary>
        /// The plus button is shown only while MailTo holds text.
        /// </summary>
        private void OnMailReceiversTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(MailTo.Text))
                m_mail_plus.Visibility = Visibility.Collapsed;
            else
                m_mail_plus.Visibility = Visibility.Visible;
        }

        public void OnMailPlusButtonClicked(object sender, RoutedEventArgs e)
        {
            _UserContactsPopup.OpenTextboxPopup();
        }

        /// <summary>
        /// The tooltip is rebuilt on each hover. With recipients present, a blank line, the
        /// translated "Receivers" label with a colon and the raw MailTo text are appended.
        /// </summary>
        public void OnMailPlusButtonMouseEnter(object sender, RoutedEventArgs e)
        {
            string sTooltip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MoreReceiversTooltip").ToString();
            if (!string.IsNullOrEmpty(MailTo.Text))
            {
                sTooltip += "\n\n";
                sTooltip += TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.Receivers").ToString() + 
                    TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.Colon").ToString();
                sTooltip += "\n" + MailTo.Text;
            }
            m_mail_plus_Tooltip.Text = sTooltip;
        }

        /// <summary>
        /// The text box name picks both the hint text and its own popup, and the contacts popup is
        /// closed before any hint opens.
        /// </summary>
        private void OnTextboxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                string sInfo = "";
                TextBox edit = sender as TextBox;
                InfoHintPopup popup = null;
                int yOffset = -10;
                switch (edit.Name)
                {
                    case "UserFrom":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoSenderName").ToString();
                        popup = m_InfoUserFrom;
                        break;
                    case "MailFrom":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoSender").ToString();
                        popup = m_InfoMailFrom;
                        break;
                    case "MailSubject":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoMessageSubject").ToString();
                        popup = m_InfoMailSubject;
                        break;
                    case "MailMsg":
                        sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoMessage").ToString();
                        popup = m_InfoMailMsg;
                        // The hint is moved up by half the expanded box height and by 10 for the
                        // text box margin.
                        yOffset -= (Convert.ToInt32(MailMsgGrid.Height) / 2);	// center
                        // Example: with the box expanded to 149, the offset is -10 - 74 - 10 =
                        // -94, using integer halving.
                        yOffset -= 10;	// due to the margen of the textbox
                        break;
                    case "MailPassword":
                        // The password hint text follows the security radio: passphrase for
                        // encryption, password otherwise.
                        if (m_radioEncryptFiles.IsChecked == true)
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoPassphrase").ToString();
                        else
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoPassword").ToString();
                        popup = m_InfoMailPassword;
                        break;
                }

                if (_UserContactsPopup != null && _UserContactsPopup.IsOpen)
                    _UserContactsPopup.DoClose();

                // No info hint is opened while a validation message is showing.
                if (!string.IsNullOrEmpty(sInfo) && popup != null && (m_Message.IsOpen == false))
                {
                    _openedInfoPopup = popup;
                    _openedInfoPopup.ShowInfo(sInfo, edit, edit.ActualWidth + 10, yOffset);
                }
            }
        }

        /// <summary>
        /// Any tracked hint is closed when a text box loses focus; for MailMsg this runs after the
        /// box has collapsed.
        /// </summary>
        private void OnTextboxLostFocus(object sender, RoutedEventArgs e)
        {
            if ( _openedInfoPopup != null)
            {
                _openedInfoPopup.IsOpen = false;
                _openedInfoPopup = null;
            }
        }

        /// <summary>
        /// A hint is shown only while the drop-down is open. Expiry and background both reuse the
        /// subject's hint popup, each with its own text.
        /// </summary>
        private void OnCmbGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox)
            {
                string sInfo = "";
                ComboBox edit = sender as ComboBox;
                if (edit.IsDropDownOpen == true)
                {
                    InfoHintPopup popup = null;
                    int yOffset = -10;
                    switch (edit.Name)
                    {
                        case "m_cmbMailExpiry":
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoExpiry").ToString();
                            popup = m_InfoMailSubject;
                            break;
                        case "m_cmbBackgrounds":
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoBackground").ToString();
                            popup = m_InfoMailSubject;
                            break;
                    }

                    if (!string.IsNullOrEmpty(sInfo) && popup != null)
                    {
                        bool bShow = true;
                        // A hint already showing the same text is not reopened, which avoids
                        // flicker while the drop-down toggles focus.
                        if (_openedInfoPopup != null && (_openedInfoPopup.m_InfoHint.InfoHintText.Text == sInfo))
                            bShow = false;
                        if (bShow)
                        {
                            _openedInfoPopup = popup;
                            _openedInfoPopup.ShowInfo(sInfo, edit, edit.ActualWidth + 10, yOffset);
                        }
                    }
                }
            }
        }

        private void OnCmbLostFocus(object sender, RoutedEventArgs e)
        {
            // bClose starts as true, so a sender that is not a ComboBox also closes the tracked
            // hint.
            bool bClose = true;
            if (sender is ComboBox)
            {
                // Focus moves into the open drop-down, so the hint stays until it really closes.
                if ((sender as ComboBox).IsDropDownOpen == true)
                    bClose = false;
            }
            if (_openedInfoPopup != null && bClose == true)
            {
                _openedInfoPopup.IsOpen = false;
                _openedInfoPopup = null;
            }
        }

        /// <summary>
        /// Places the name hint beside UserFrom when an info popup opens with this handler.
        /// </summary>
        private void PopupOpened(object sender, System.EventArgs e)
        {
            if (sender is InfoHintPopup)
            {
                (sender as InfoHintPopup).ShowInfo("Enter your name here", UserFrom, UserFrom.ActualWidth + 10, 0);
            }
        }

        private bool IsBeta()
        {
            return MainView.VersionIsBeta();
        }

        /// <summary>
        /// Any wheel turn over the options closes the tracked hint, so it is not left beside a
        /// control that has scrolled away.
        /// </summary>
        private void OnOptionsScrollerPreviewMouseWeel(object sender, MouseWheelEventArgs e)
        {
            if(sender is ScrollViewer && e.Handled == false)
            {
                if (_openedInfoPopup != null)
                {
                    _openedInfoPopup.IsOpen = false;
                    _openedInfoPopup = null;
                }
                // When the scroll bar is hidden the content cannot scroll, so the wheel is
                // swallowed.
                if (m_OptionsScroller.VerticalScrollBarVisibility != ScrollBarVisibility.Visible)
                    e.Handled = true;
                _dSkipScrolling = true;
            }
        }

        /// <summary>
        /// Scrolls to the extended settings at the end of the options and resets the wheel flag.
        /// </summary>
        private void ScrollToExtendedSettings(object sender, RoutedEventArgs e)
        {
            m_OptionsScroller.ScrollToEnd();
            _dSkipScrolling = false;
        }
        private void ScrollToTop(object sender, RoutedEventArgs e)
        {
            m_OptionsScroller.ScrollToTop();
            _dSkipScrolling = false;
        }

        /// <summary>
        /// Password visibility is refreshed first. Encryption then disables preview only, moves a
        /// checked preview to view and download, and swaps the access labels for download texts.
        /// </summary>
        private void OnMailSecurityItemClicked(object sender, RoutedEventArgs e)
        {
            CheckMailPasswordVisibility();

            string sViewDownload = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendAccessFull").ToString());
            string sLimitedDownloads = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendAccessLimitedDownloads").ToString());
            if (m_radioEncryptFiles.IsChecked == true)
            {
                // No Preview Only of encrypted Files
                if(m_radioPreviewOnly.IsChecked == true)
                    m_radioViewAndDownload.IsChecked = true;
                m_radioPreviewOnly.IsEnabled = false;

                sViewDownload = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendDownloadEncrypted").ToString());
                sLimitedDownloads = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SendAccessLimitedDownloadOnly").ToString());
            }
            else
            {
                m_radioPreviewOnly.IsEnabled = true;
            }
            m_txtViewAndDownload.Content = sViewDownload;
            m_txtViewAndLimitedDownloads.Content = sLimitedDownloads;
            // Choosing a password option moves focus to the password box, unless
            // SetFocusToMailPassword finds the Tag flag set.
            if ((m_radioEncryptFiles.IsChecked == true || m_radioPasswordProtectedLink.IsChecked == true))
                SetFocusToMailPassword();
        }

        /// <summary>
        /// Makes the password edit view visible and focuses it. A Tag of 1 skips all of this once
        /// and clears itself.
        /// </summary>
        private void SetFocusToMailPassword()
        {
            // Tag 1 is set in OnMailPasswordLostFocus when the click that took focus hit the label
            // or the checked radio; that click must not pull focus straight back, and the flag is
            // used once.
            if (MailPassword.Tag != null && MailPassword.Tag is int && ((int)MailPassword.Tag == 1))
            {
                MailPassword.Tag = null;
                return;
            }

            // The box is scrolled into view only when it lies fully outside the visible scroller
            // area.
            Rect bounds = MailPassword.TransformToAncestor(m_OptionsScroller).TransformBounds
                            (new Rect(0.0, 0.0, MailPassword.ActualWidth, MailPassword.ActualHeight));
            // Both rectangles are in scroller coordinates: the box bounds are transformed into the
            // scroller, and the visible area starts at 0,0 with the scroller's render size.
            Rect rect = new Rect(new System.Windows.Point(0.0, 0.0), m_OptionsScroller.RenderSize);
            if (!rect.IntersectsWith(bounds))
                m_OptionsScroller.ScrollToEnd();

            // The edit view replaces the bullet view before Focus, so focus goes to a visible box.
            m_stkMailPassword.Visibility = Visibility.Visible;
            MailPassword.Visibility = Visibility.Visible;
            m_txtMailPassword.Visibility = Visibility.Visible;
            m_stkMailPasswordHidden.Visibility = Visibility.Collapsed;

            MailPassword.Focus();
        }
        /// <summary>
        /// The row is hidden only for link per recipient. The label and hidden view say passphrase
        /// for encryption and password otherwise, and "abc" shows as three bullets.
        /// </summary>
        private void CheckMailPasswordVisibility()
        {
            Visibility vis = Visibility.Visible;
            // The password row is shown for password link and encryption only.
            if (m_radioLinkPerReceiver.IsChecked == true)
                vis = Visibility.Collapsed;
            string sMailPassword = (m_radioEncryptFiles.IsChecked == true) ? TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MailPassphrase").ToString() :
                TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MailPassword").ToString();

            m_stkMailPassword.Visibility = vis;
            m_txtMailPassword.Text = sMailPassword;
            m_txtMailPasswordHidden.Text = sMailPassword + "  ";
            m_txtMailPasswordBullets.Text = "";
            // The hidden view shows one bullet per character so the length is visible but not the
            // text.
            for (int ii = 0; ii < MailPassword.Text.Length; ii++)
                m_txtMailPasswordBullets.Text += "•";
        }

        /// <summary>
        /// Switches to the edit view. After a failed OK the missing-password message shows once;
        /// otherwise an info hint opens beside the checked password radio.
        /// </summary>
        private void OnMailPasswordGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                // password edit visible
                m_stkMailPasswordHidden.Visibility = Visibility.Collapsed;
                m_txtMailPassword.Visibility = Visibility.Visible;
                MailPassword.Visibility = Visibility.Visible;

                    RadioButton btnFocus = null;
                // After a failed OK, the first focus shows the missing-password message instead of
                // the info hint, and only once.
                if (_OKMessageRequired == true)
                {
                    if ((string.IsNullOrEmpty(MailPassword.Text)) && (m_radioPasswordProtectedLink.IsChecked == true))
                        m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ErrorNoMailPassword").ToString(), m_txtMailPassword,
                            m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                    else if ((string.IsNullOrEmpty(MailPassword.Text)) && (m_radioEncryptFiles.IsChecked == true))
                        m_Message.ShowMessage(TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ErrorNoMailPassphrase").ToString(), m_txtMailPassword,
                            m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint );
                    _OKMessageRequired = false;
                }
                else
                {
                    if (m_radioEncryptFiles.IsChecked == true)
                        btnFocus = m_radioEncryptFiles;
                    else if (m_radioPasswordProtectedLink.IsChecked == true)
                        btnFocus = m_radioPasswordProtectedLink;
                }
                // btnFocus stays null after the message case, so no info hint competes with the
                // message.
                if (btnFocus != null)
                {
                    string sInfo = "";
                    InfoHintPopup popup = null;
                    int yOffset = -10;
                    switch (btnFocus.Name)
                    {
                        case "m_radioPasswordProtectedLink":
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoPassword").ToString();
                            popup = m_InfoMailPassword;
                            break;
                        case "m_radioEncryptFiles":
                            sInfo = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.UploadInfoPassphrase").ToString();
                            popup = m_InfoMailPassword;
                            break;
                    }
                    if (!string.IsNullOrEmpty(sInfo) && popup != null)
                    {
                        bool bShow = true;
                        // As in OnCmbGotFocus, a hint already showing the same text is left alone.
                        if (_openedInfoPopup != null && (_openedInfoPopup.m_InfoHint.InfoHintText.Text == sInfo))
                            bShow = false;
                        if (bShow)
                        {

                            _openedInfoPopup = popup;
                            _openedInfoPopup.ShowInfo(sInfo, btnFocus, btnFocus.ActualWidth + 10, yOffset);
                        }
                    }
                }
            }
            // Any pending focus-suppression flag is cleared once the box really has focus.
            MailPassword.Tag = null;
        }

        /// <summary>
        /// Switches back to the bullet view with the current label and length, closes the tracked
        /// hint, and records whether the pointer is over the label or a checked password radio.
        /// </summary>
        private void OnMailPasswordLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                string sMailPassword = (m_radioEncryptFiles.IsChecked == true) ? TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MailPassphrase").ToString() :
                    TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.MailPassword").ToString();
                m_txtMailPasswordHidden.Text = sMailPassword + "  ";
                m_txtMailPasswordBullets.Text = "";
                for (int ii = 0; ii < MailPassword.Text.Length; ii++)
                    m_txtMailPasswordBullets.Text += "•";

                m_stkMailPasswordHidden.Visibility = Visibility.Visible;
                m_txtMailPassword.Visibility = Visibility.Collapsed;
                MailPassword.Visibility = Visibility.Collapsed;

                if (_openedInfoPopup != null)
                {
                    _openedInfoPopup.IsOpen = false;
                    _openedInfoPopup = null;
                }

                MailPassword.Tag = null;
                // Only a checked radio counts: a click on an unchecked radio changes the option
                // and is let through to refocus the box.
                if (m_txtMailPassword.IsMouseOver)
                    MailPassword.Tag = 1;
                else if (m_radioEncryptFiles.IsMouseOver && (m_radioEncryptFiles.IsChecked == true))
                    MailPassword.Tag = 1;
                else if (m_radioPasswordProtectedLink.IsMouseOver && (m_radioPasswordProtectedLink.IsChecked == true))
                    MailPassword.Tag = 1;
            }
        }

        /// <summary>
        /// A click on the bullet view reopens the edit box only while a password option is chosen.
        /// </summary>
        private void OnHiddenPasswordMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_radioEncryptFiles.IsChecked == true || m_radioPasswordProtectedLink.IsChecked == true)
                SetFocusToMailPassword();
        }

        /// <summary>
        /// The contacts popup refreshes the MailTo hints; any other popup sender refreshes the
        /// message hints.
        /// </summary>
        private void TextboxPopupOpened(object sender, EventArgs e)
        {
            string sField = "MailMsg";
            if (sender is MailaddressInputTextboxPopup)
                sField = "MailTo";
            CheckTextboxVisibility(sField);
        }
        /// <summary>
        /// Uses the same field choice as TextboxPopupOpened; after the contacts popup closes, it
        /// may also move focus to the subject.
        /// </summary>
        private void TextboxPopupClosed(object sender, EventArgs e)
        {
            string sField = "MailMsg";
            if (sender is MailaddressInputTextboxPopup)
                sField = "MailTo";
            CheckTextboxVisibility(sField);
            // OneToManygrid modes create a Userclosed event after focus event (moves focus)
            if ( (sender is MailaddressInputTextboxPopup) && (_UserContactsPopup.MoveFocusOnClose() == true))
                MailSubject.Focus();
        }

        /// <summary>
        /// The large and small hints never show together. The large one shows only while the field
        /// is empty and the message box is not expanded or the recipients popup is not open, and
        /// the collapse button shows only while the message box is expanded.
        /// </summary>
        private void CheckTextboxVisibility(string sField)
        {
            if (sField == "MailMsg")
            {
                Visibility vis = Visibility.Visible;
                if (Grid.GetRowSpan(MailMsgGrid) > 1 || MailMsg.Text.Length > 0)
                    vis = Visibility.Collapsed;
                m_txtMailMsgHintSmall.Visibility = vis == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                m_btnCollapseMailMsg.Visibility = Grid.GetRowSpan(MailMsgGrid) > 1 ? Visibility.Visible : Visibility.Collapsed;
                m_txtMailMsgHint.Visibility = vis;
            }
            if (sField == "MailTo")
            {
                Visibility vis = Visibility.Visible;
                if (_UserContactsPopup.IsOpen == true || MailTo.Text.Length > 0)
                    vis = Visibility.Collapsed;
                m_txtMailToHintSmall.Visibility = vis == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                m_txtMailToHint.Visibility = vis;
            }
        }

        /// <summary>
        /// A click on a field's grid focuses its text box, chosen by the grid's name; unknown names
        /// do nothing.
        /// </summary>
        private void OpenTextBox(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                var fe = sender as FrameworkElement;
                if (fe.Name == "UserFromGrid")
                    UserFrom.Focus();
                else if (fe.Name == "MailFromGrid")
                    MailFrom.Focus();
                else if (fe.Name == "MailToGrid")
                {
                    // receiver popup will close -> no further message box
                    if (_UserContactsPopup.IsOpen == false)
                    {
                        // Handled is set only when focus was moved here, so a click while the
                        // popup is open is left to the popup's closing.
                        MailTo.Focus();
                        e.Handled = true;
                    }
                }
                else if (fe.Name == "MailBetreffGrid")
                    MailSubject.Focus();
                else if (fe.Name == "MailMsgGrid" || fe.Name == "m_txtMailMsgHintSmall")
                    MailMsg.Focus();
            }
        }
        private void CloseTextBox(object sender, System.EventArgs e)
        {
            CheckClosePopups();
        }

        /// <summary>
        /// Tab inside the contacts popup is swallowed, the popups close, and focus jumps straight
        /// to the subject.
        /// </summary>
        private void OnUserContactsPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Tab )
            {
                // following Preview keydown must be disabled ..
                e.Handled = true;
                // close popup
                CheckClosePopups();
                MailSubject.Focus();
            }
        }

        #region Resize methods
        /// <summary>
        /// Resizing starts only when logged in, and the grip captures the mouse so moves keep
        /// arriving outside it. Example: a height of 715 and a grab at Y 700 give an offset of 15.
        /// </summary>
        private void ResizeWindowStart(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsLoggedIn() == false)
                return;
            m_Resizer.CaptureMouse();
            _mouseHandlingMode = MouseHandlingMode.Panning;
            // The position is taken relative to the window, the same frame ResizeWindow uses.
            this._ptResizeMouseDown = e.GetPosition(this);
            // The offset between the window bottom and the grab point is kept so the window edge
            // follows the mouse without jumping.
            this._dResizeDiffHeight = this.Height - _ptResizeMouseDown.Y;
        }

        private void ResizeWindowFinished(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releases capture and ends panning whatever the login state.
            this.m_Resizer.ReleaseMouseCapture();
            _mouseHandlingMode = MouseHandlingMode.None;
        }

        private void ResizeWindow(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsLoggedIn() == false)
                return;
            if (_mouseHandlingMode != MouseHandlingMode.Panning)
                return;
            // A release outside the grip may not reach ResizeWindowFinished, so a move without the
            // left button ends the resize here.
            if (System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                _mouseHandlingMode = MouseHandlingMode.None;
                return;
            }
            // Example: grabbed at Y 700 with an offset of 15 and moved to Y 750, the new height is
            // 700 + 50 + 15 = 765.
            System.Windows.Point PtCurrent = e.GetPosition(this);
            // The new height is the height at mouse-down plus the vertical drag distance; dDiffTop
            // and the stored Y cancel so only the drag delta matters.
            double dDiffTop = PtCurrent.Y - _ptResizeMouseDown.Y;
            double dHCurrent = _ptResizeMouseDown.Y + dDiffTop + _dResizeDiffHeight;

            // dBaseHeight is the height of everything except the scroller row, 795 - 360 = 435 by
            // default; it is the base for the lower bound.
            double dBaseHeight = _dFullDlgHeight - _dGridLengthOptionScroller.Value;
            // dMaxHeight is the height at which the whole options content fits without scrolling,
            // and serves as the upper bound.
            double dMaxHeight = dBaseHeight + m_OptionsScroller.ScrollableHeight + m_OptionsScroller.ViewportHeight;
            // min size - must be adjusted if the Options-list is changed/extended
            dHCurrent = Math.Max(dHCurrent, dBaseHeight + 155);
            // Applied after the lower bound, so if the content is shorter than 155 the upper bound
            // wins.
            dHCurrent = Math.Min(dHCurrent, dMaxHeight);
            // With defaults the lower bound is 435 + 155 = 590. The upper bound is the base plus
            // the scroller's full content height, so the window stops growing once no scrolling is
            // left. The height is written only when it changed.
            if (this.Height != dHCurrent)
            {
                this.Height = dHCurrent;
                // dFillDelta is the growth over the logged-in height of 715; dragging to 765 adds
                // 50, so MaxHeight becomes 330 and the row 410.
                double dFillDelta = dHCurrent - (_dFullDlgHeight - _dScrollableOffs);
                // Row MaxHeight and Height change by the same delta, keeping the gap of 80 that
                // CheckLogin set; dragging below 715 makes the delta negative.
                m_OptionScrollerGridRow.MaxHeight = _dGridLengthOptionScroller.Value - _dScrollableOffs + dFillDelta;
                m_OptionScrollerGridRow.Height = new System.Windows.GridLength(_dGridLengthOptionScroller.Value + dFillDelta);
            }
        }
        #endregion
    }
}
