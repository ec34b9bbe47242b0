/*
 * A WPF dialog that gathers the data for sending files by mail: recipients, sender name and
 * address, subject, message and recipient language. When a user token is present it also gathers
 * link protection, download limits, background and expiry, and it writes all of this into an
 * MCSendMailResult that the caller reads after the window closes. The constructor fills the
 * controls from the passed result, sizes the window for the dialog mode and login state, and
 * attaches popup helpers to the recipient and message boxes. OkClicked runs an ordered chain of
 * checks and stops at the first failure, showing a hint beside the control at fault; only when
 * every check passes does it copy the values into the result, save export settings and contacts,
 * and close. Login state is kept in no field: IsLoggedIn reads the visibility of m_GridLoggedIn,
 * which CheckLogin sets, so CheckLogin has to run before any code that branches on IsLoggedIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using TranslationByMarkupExtension;

using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Windows.Threading;

namespace JaldaVo
{
    /// <summary>
    /// Interaktionslogik für MCSendMail.xaml
    /// </summary>
    public partial class MCSendMailWnd : Window
    {
        /// <summary>
        /// Static, so it outlives a single dialog: once OpenMCWebPage has run in this process,
        /// later info popups in any instance skip attaching it to m_Info.Closed again.
        /// </summary>
        private static bool _sbMCWebPageOpened = false;
        /// <summary>
        /// Static switch read in the constructor and nowhere changed in this class. While it is
        /// true, a missing token still leaves the login prompt visible instead of hiding both login
        /// panels, and the alternate logo text is shown.
        /// </summary>
        private static bool _s_bUseMCOne = true;
        /// <summary>
        /// Holds the caller's values on entry and the dialog's output on exit. The constructor
        /// replaces this default instance when a non-null result is passed, and DlgResult exposes
        /// the same object.
        /// </summary>
        public MCSendMailResult _result = new MCSendMailResult();

        private MailaddressInputTextboxPopup _UserContactsPopup = null;
        private TextboxPopup _TextBoxPopup = null;
        private InfoHintPopup _openedInfoPopup = null;

        /// <summary>
        /// Replaced in the constructor by the Height from XAML. Every layout branch subtracts its
        /// delta from this base and not from the current Height, so repeated CheckLogin calls after
        /// login or logout do not shrink the window step by step.
        /// </summary>
        private double _dFullDlgHeight = 795;
        /// <summary>
        /// Pixels taken off both the option row and the window when neither login panel is shown,
        /// as in files mode or when login is unsupported.
        /// </summary>
        private static double _dDeltaLoginUnsupported = 189;
        /// <summary>
        /// Replaced in the constructor by the XAML height of the option scroller row; it is the
        /// base from which each layout branch derives the row height.
        /// </summary>
        private GridLength _dGridLengthOptionScroller = new GridLength(360);
        /// <summary>
        /// Pixels taken off the option row and the window when no token exists and the login prompt
        /// takes the place of the logged-in options.
        /// </summary>
        private double _dDeltaNotLoggedIn = 148;
        /// <summary>
        /// Used when logged in: the window loses this many pixels while the option row keeps its
        /// full height but gets a MaxHeight reduced by the same amount, so the extra options
        /// scroll. With a 360 row the MaxHeight becomes 280.
        /// </summary>
        private double _dScrollableOffs = 80;
        /// <summary>
        /// Set to true by the mouse wheel handler and back to false by the two scroll buttons.
        /// </summary>
        private bool _dSkipScrolling = false;
        /// <summary>
        /// Set when OkClicked stops for a missing password or passphrase. OnMailPasswordGotFocus
        /// then shows the error message in place of the usual hint and clears the flag, because the
        /// focus often arrives after OkClicked has already returned.
        /// </summary>
        private bool _OKMessageRequired = false;

        /// <summary>
        /// Takes the values to pre-fill; null keeps the default result created by the field
        /// initializer.
        /// </summary>
        public MCSendMailWnd(MCSendMailResult result)
        {
            // Assigned before InitializeComponent, so every later read of _result in the
            // constructor and in handlers fired during initialization sees the caller's values.
            if (result != null)
            {
                DlgResult = result;
            }

            InitializeComponent();

            // Read after InitializeComponent so the XAML sizes become the baselines for all later
            // size calculations.
            _dFullDlgHeight = Height;
            _dGridLengthOptionScroller = new GridLength(m_OptionScrollerGridRow.Height.Value);

            m_LogoText.Text = TranslationManager.Instance.Translate("mc.SendFiles").ToString();
            m_txtExportSettings.Text = SLLocalizer.GetLocalized("MCEMAIL_IMAGESETTINGS");
            m_txtAdvancedSettings.Text = SLLocalizer.GetLocalized("FILEWATCH_ADVANCED_SETTINGS");

            // Below the Classic product level the image settings click shows an info hint instead
            // of the settings dialog, and the tooltip already points at that.
            if (!MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic))
            {
                m_ExportImageSettings.ToolTip = TranslationManager.Instance.Translate("mc.ImageSettingsTryClassic").ToString();
            }

            if (!string.IsNullOrEmpty(_result.sMailTo))
            {
                MailTo.Text = _result.sMailTo;
            }

            string sTraceLine = "MCSendMailWnd: UserFrom initialized with: ";
            if (!string.IsNullOrEmpty(_result.sUserFrom))
            {
                UserFrom.Text = _result.sUserFrom;
                sTraceLine += _result.sUserFrom;
            }

            TraceLog.Log(sTraceLine, MainView.GetMainView());

            // A stored sender address is taken to mean the terms were accepted on an earlier send,
            // so the terms box starts checked.
            if (!string.IsNullOrEmpty(_result.sMailFrom))
            {
                MailFrom.Text = _result.sMailFrom;
                TermsRead.IsChecked = true;
            }

            // The sender language is set from the UI culture every time. The recipient language
            // falls back to it when the result brings none, and SetLanguage leaves the flag
            // unchanged for codes it does not know.
            _result.sMailFromLang = MainView.GetUICulture();

            if (!string.IsNullOrEmpty(_result.sMailToLang))
            {
                SetLanguage(_result.sMailToLang);
            }
            else
            {
                SetLanguage(_result.sMailFromLang);
            }

            // Chooses the singular text for exactly one file; every other count, including 0, uses
            // the format text with the number inserted.
            int iFileCount = GetExportImageCount();
            if (iFileCount == 1)
            {
                m_txtFilesSelected.Text = TranslationManager.Instance.Translate("mc.FileSelectedOne").ToString();
            }
            else
            {
                m_txtFilesSelected.Text = string.Format(TranslationManager.Instance.Translate("mc.FileSelected").ToString(), iFileCount);
            }

            m_txtLinkPerReceiver.Content = TranslationManager.Instance.Translate("mc.LinkPerRecipient").ToString();
            m_txtPasswordProtectedLink.Content = TranslationManager.Instance.Translate("mc.PasswordProtected").ToString();
            m_txtEncryptFiles.Content = TranslationManager.Instance.Translate("mc.EncryptFiles").ToString();
            m_txtMailPassword.Text = TranslationManager.Instance.Translate("mc.MailPassword").ToString();

            // GetExportImageSettingsText returns the first summary line and fills sE with the
            // second, so sE must be a fresh empty string for each call.
            string sE = "";
            m_txtExportOptions.Text = ExportSettings.GetExportImageSettingsText(_result.exportSettings, ref sE);
            m_txtExportOptions2.Text = sE;

            // Files mode needs neither image rendering options nor login. The window shrinks by
            // the login delta, the old render row height and 3 more pixels; with a 795 base and a
            // 100-pixel render row the result is 795 - 189 - 100 - 3 = 503.
            if (_result.eSendMailDlgMode == MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles)
            {
                m_ImageRenderingPanel.Visibility = Visibility.Collapsed;
                // Saved before the row is set to 0, because its former height is what has to be
                // subtracted from the option row and the window.
                GridLength hImageRender = m_ImageRenderGridRow.Height;
                m_ImageRenderGridRow.Height = new GridLength(0);

                // no need for login or supported login
                m_GridLogin.Visibility = Visibility.Collapsed;
                m_GridLoggedIn.Visibility = Visibility.Collapsed;
                m_OptionScrollerGridRow.Height = new GridLength(_dGridLengthOptionScroller.Value - _dDeltaLoginUnsupported - hImageRender.Value - 3);
                m_OptionsScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                m_OptionsScroller.CanContentScroll = false;

                this.Height = _dFullDlgHeight - _dDeltaLoginUnsupported - hImageRender.Value - 3;
            }

            // Other modes query the token through CheckLogin, which sizes the window for the
            // logged-in or login-prompt layout. Without a token and with _s_bUseMCOne false, that
            // sizing is then overridden by the smaller layout that has no login panel at all.
            if (_result.eSendMailDlgMode != MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles)
            {
                CheckLogin();
                if (!IsLoggedIn() && !_s_bUseMCOne)
                {
                    m_OptionScrollerGridRow.Height = new GridLength(_dGridLengthOptionScroller.Value - _dDeltaLoginUnsupported);
                    m_GridLogin.Visibility = Visibility.Collapsed;
                    m_GridLoggedIn.Visibility = Visibility.Collapsed;
                    m_OptionsScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    this.Height = _dFullDlgHeight - _dDeltaLoginUnsupported;
                    m_OptionsScroller.CanContentScroll = false;
                }
            }

            if (_s_bUseMCOne)
            {
                LogoText.Visibility = Visibility.Collapsed;
                LogoTextOne.Visibility = Visibility.Visible;
            }

            // Popup helpers that expand the recipient and message boxes; the message popup starts
            // at the 160 height that OnMailMsgFocus uses for short texts.
            _UserContactsPopup = new MailaddressInputTextboxPopup(MailTo, -10, -25, 0, 0);
            _UserContactsPopup.SetTextboxMargin(new Thickness(10, 1, 0, 1));
            _UserContactsPopup.SetBgColor(255, 247, 247, 247);
            _TextBoxPopup = new TextboxPopup(MailMsg, -10, -45, 3, 160);
            _TextBoxPopup.SetTextboxMargin(new Thickness(10, 1, 0, 1));
            _TextBoxPopup.SetBgColor(255, 247, 247, 247);
        }

        /// <summary>
        /// Another access path to _result; both name the same object, which OkClicked also relies
        /// on when it saves DlgResult.exportSettings.
        /// </summary>
        public MCSendMailResult DlgResult
        {
            get => _result;
            set => _result = value;
        }

#region Events
        /// <summary>
        /// The checks run in this order: addresses flagged by the contacts popup, parsed recipient
        /// count, each recipient, sender name, sender address, terms, export size against quota,
        /// and the password or passphrase when protection is chosen. Any failure shows a hint and
        /// returns, so the window stays open and bOk keeps its prior value.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // Cleared first so a flag left over from an earlier click cannot turn the next
            // ordinary password focus into an error message.
            _OKMessageRequired = false;

            // The open field hint is closed so it cannot overlap the error hint shown below.
            if (_openedInfoPopup != null)
            {
                _openedInfoPopup.IsOpen = false;
                _openedInfoPopup = null;
            }

            if (_UserContactsPopup.HasInvalidMailAdress())
            {
                _UserContactsPopup.OpenTextboxPopup();
                m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.InvalidMail").ToString(), (FrameworkElement)this.MailToGrid,
                    MailTo.ActualWidth, -MailTo.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                return;
            }

            MailTo.Text.Trim();
            MailFrom.Text.Trim();
            UserFrom.Text.Trim();
            UserFrom.Text.Trim(';');

            Dictionary<string, string> sMailAdrList = SLMailContacts.ParseMailAdresses(MailTo.Text);
            int ntoCount = MailTo.Text.Split('@').Length - 1;
            if ((sMailAdrList.Count < 1) || (sMailAdrList.Count < ntoCount))
            {
                m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.InvalidMail").ToString(), MailToGrid,
                    MailTo.ActualWidth, -MailTo.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                return;
            }

            // Keys are the addresses checked here; the values travel on to UpdateContacts, which
            // stores them under "C".
            foreach (KeyValuePair<string, string> msPair in sMailAdrList)
            {
                string sMailAddress = msPair.Key;
                if (!ValidMailAddress(sMailAddress, TranslationManager.Instance.Translate("mc.InvalidMail").ToString(), (FrameworkElement)this.MailToGrid,
                    MailTo.ActualWidth, -MailTo.ActualHeight / 2.0))
                {
                    return;
                }
            }

            if (string.IsNullOrEmpty(UserFrom.Text))
            {
                m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.ContactErrorNoName").ToString(), (FrameworkElement)this.UserFromGrid,
                    UserFrom.ActualWidth, -UserFrom.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                return;
            }

            if (string.IsNullOrEmpty(MailFrom.Text))
            {
                m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.ContactErrorNoMail").ToString(), (FrameworkElement)this.MailFromGrid,
                    MailFrom.ActualWidth, -MailFrom.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                return;
            }

            // The sender check uses its own message text but the same rules as the recipients.
            if (!ValidMailAddress(MailFrom.Text, TranslationManager.Instance.Translate("mc.InvalidMailFrom").ToString(), (FrameworkElement)this.MailFromGrid,
                   MailFrom.ActualWidth, -MailFrom.ActualHeight / 2.0))
            {
                return;
            }

            if (TermsRead.IsChecked == false)
            {
                m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.TermsNotAccepted").ToString(), (FrameworkElement)this.TermsOfUse_2,
                    TermsOfUse_2.ActualWidth + 10, -TermsOfUse_2.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                return;
            }

            // The quota is divided by 1024 before it is compared with the size in megabytes, so a
            // quota of 2048 allows up to 2 MB. The size comes from the main view's action handler.
            if (GetExportImageSizeMB() > _result.lMailQuota / 1024)
            {
                m_Message.ShowMessage(SLLocalizer.GetLocalized("MCEMAIL_MAX_SIZE_EXCEEDED_CHOOSE_IMAGESETTINGS"), (FrameworkElement)this.m_ExportImageSettings,
                    m_ExportImageSettings.ActualWidth + 10, -m_ExportImageSettings.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                return;
            }

            // Password checks apply only when logged in, because the protection radios live on the
            // logged-in panel.
            if (IsLoggedIn())
            {
                if (string.IsNullOrEmpty(MailPassword.Text))
                {
                    if (m_radioPasswordProtectedLink.IsChecked == true)
                    {
                        // If the box already has focus, the message is shown now. Otherwise
                        // SetFocusToMailPassword moves the focus there, and OnMailPasswordGotFocus
                        // shows the message because the flag is set.
                        _OKMessageRequired = true;
                        m_OptionsScroller.ScrollToEnd();
                        if (MailPassword.IsFocused)
                        {
                            m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.ErrorNoMailPassword").ToString(), (FrameworkElement)this.m_txtMailPassword,
                                m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                        }
                        else
                        {
                            SetFocusToMailPassword();
                        }
                        return;
                    }
                }
                // The same check for file encryption, which asks for a passphrase with its own
                // message.
                if (string.IsNullOrEmpty(MailPassword.Text))
                {
                    if (m_radioEncryptFiles.IsChecked == true)
                    {
                        _OKMessageRequired = true;
                        m_OptionsScroller.ScrollToEnd();
                        if (MailPassword.IsFocused)
                        {
                            m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.ErrorNoMailPassphrase").ToString(), (FrameworkElement)this.m_txtMailPassword,
                                m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                        }
                        else
                        {
                            SetFocusToMailPassword();
                        }
                        return;
                    }
                }
            }

            // Reached only after every check has passed; from here on the result is filled and the
            // window closes.
            _result.bOk = true;
            _result.sUserFrom = UserFrom.Text;
            _result.sMailFrom = MailFrom.Text;
            _result.sMailTo = MailTo.Text;
            _result.sMailMsg = MailMsg.Text;
            _result.sMailSubject = MailSubject.Text;

            // The Tag holds the lowercase code last accepted by SetLanguage.
            _result.sMailToLang = m_btnLangSel.Tag.ToString();

            if(IsLoggedIn())
            {
                // Index 0 is the default entry that CheckLogin adds first, so choosing it, or
                // having no selection, stores an empty background name.
                _result.sMailBackground = (m_cmbBackgrounds.SelectedItem != null && m_cmbBackgrounds.SelectedIndex > 0)
                    ? ((ComboBoxItem)m_cmbBackgrounds.SelectedItem).Content.ToString() : "";
                _result.sMailPwd = "";
                _result.bMailEncryptFiles = false;
                // The password is kept only when one of the two protection radios is checked. For
                // encryption it is stored as Base64 of its UTF-16 bytes: "ab" gives the bytes 61
                // 00 62 00 and so "YQBiAA==".
                if (!string.IsNullOrEmpty(MailPassword.Text))
                {
                    _result.sMailPwd = ((m_radioPasswordProtectedLink.IsChecked == true) || (m_radioEncryptFiles.IsChecked == true)) ? MailPassword.Text : "";
                    _result.bMailEncryptFiles = (m_radioEncryptFiles.IsChecked == true) ? true : false;
                    if (_result.bMailEncryptFiles == true)
                    {
                        _result.sMailPwd = Convert.ToBase64String(Encoding.Unicode.GetBytes(MailPassword.Text));
                    }
                }
                // Coding of nMaxDownloads: 0 for preview only, -1 for unlimited viewing and
                // download, otherwise the typed limit raised to at least 1. An empty or
                // non-numeric box makes GetMaxDownloads return 0 or -1, and the limit becomes 1.
                int imax = Math.Max(GetMaxDownloads(), 1);
                _result.nMaxDownloads = (m_radioPreviewOnly.IsChecked == true) ? 0 : ((m_radioViewAndDownload.IsChecked == true) ? -1 : imax);
                // The Tag is a code such as "d7" or "m3" set by CheckLogin, not the translated
                // text shown in the list.
                _result.sMailExpiry = (m_cmbMailExpiry.SelectedItem != null && m_cmbMailExpiry.SelectedIndex > -1) 
                    ? ((ComboBoxItem)m_cmbMailExpiry.SelectedItem).Tag.ToString() : "";
            }
            else
            {
                // Without login, every protection option falls back to its neutral value, with
                // unlimited downloads coded as -1.
                _result.sMailBackground = "";
                _result.sMailPwd = "";
                _result.bMailEncryptFiles = false;
                _result.nMaxDownloads = -1;
                _result.sMailExpiry = "";
            }

            _result.sMailFrom.Trim();
            _result.sMailTo.Trim();

            string sTraceLine = "MCSendMailWnd Ok: returned UserFrom: ";
            if (!string.IsNullOrEmpty(UserFrom.Text))
            {
                sTraceLine += UserFrom.Text;
            }
            TraceLog.Log(sTraceLine, MainView.GetMainView());

            // When SettingsNeedSave names a target, the settings are saved there first; after that
            // they are saved with an empty name in every case. DlgResult and _result are the same
            // object.
            if (!string.IsNullOrEmpty(_result.exportSettings.SettingsNeedSave))
            {
                ExportSettings.SaveSettings(_result.exportSettings, _result.exportSettings.SettingsNeedSave);
            }
            ExportSettings.SaveSettings(DlgResult.exportSettings, "");

            // Each parsed recipient is stored or refreshed in the contact list together with the
            // recipient language chosen for this mail.
            UpdateContacts(sMailAdrList, _result.sMailToLang);

            // The contacts popup is detached before Close, on this path and in CancelClicked.
            if (_UserContactsPopup != null)
            {
                _UserContactsPopup.Detach();
            }
            Close();
        }

        /// <summary>
        /// Leaves the result fields as they were except bOk, so the caller sees the original
        /// values.
        /// </summary>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            if (_UserContactsPopup != null)
            {
                _UserContactsPopup.Detach();
            }
            _result.bOk = false;
            Close();
        }

        /// <summary>
        /// Counts the entries and writes the normalised list back into the result, so later readers
        /// get the cleaned string. For example ",a,,b," becomes ",a,b," after Replace, "a,b" after
        /// Trim, and counts 2.
        /// </summary>
        private int GetExportImageCount()
        {
            int iCount = 0;

            if (!string.IsNullOrEmpty(_result.exportSettings.sExportImageList))
            {
                _result.exportSettings.sExportImageList = _result.exportSettings.sExportImageList.Replace(",,", ",");
                _result.exportSettings.sExportImageList = _result.exportSettings.sExportImageList.Trim(',');

                foreach (string s in _result.exportSettings.sExportImageList.Split(','))
                {
                    iCount++;
                }
            }
            else if (!string.IsNullOrEmpty(_result.sMailFilesToSend) && (_result.eSendMailDlgMode == MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles))
            {
                _result.sMailFilesToSend = _result.sMailFilesToSend.Replace("\r\n", "\n");
                _result.sMailFilesToSend = _result.sMailFilesToSend.Replace("\n\n", "\n");
                _result.sMailFilesToSend = _result.sMailFilesToSend.Trim('\n');

                foreach (string s in _result.sMailFilesToSend.Split('\n'))
                {
                    iCount++;
                }
            }

            return iCount;
        }

        /// <summary>
        /// Sends a GetExportSizes command carrying the result through the main view's action
        /// handler. The handler writes its figure into m_dParam, and that value is returned as the
        /// size in megabytes.
        /// </summary>
        private double GetExportImageSizeMB()
        {
            double dRet = 0;

            SLGetInfo oInfo = new SLGetInfo();
            oInfo.m_object = _result;

            SLCommandArgs cmdInfo = new SLCommandArgs(SLRoutedEventCommands.GetExportSizes, (object)oInfo);
            MainView.GetMainView().actH.DoAction(cmdInfo);

            dRet = oInfo.m_dParam;

            return dRet;
        }

        /// <summary>
        /// Parses a raw recipient string with the same parser OkClicked uses and hands the entries
        /// to the dictionary overload; an empty string changes nothing.
        /// </summary>
        private void UpdateContacts(string sMailTo, string sMailToLang)
        {
            if (!string.IsNullOrEmpty(sMailTo))
            {
                Dictionary<string, string> sMailAdrList = SLMailContacts.ParseMailAdresses(sMailTo);
                UpdateContacts(sMailAdrList, sMailToLang);
            }
        }

        /// <summary>
        /// Each address becomes an element of the "Contacts" settings list with values "C" and "L".
        /// The element is removed and created again, so resending to a known address replaces its
        /// entry instead of duplicating it. The list is written once after the loop.
        /// </summary>
        private void UpdateContacts(Dictionary<string, string> collContacts, string sMailToLang)
        {
            if (collContacts.Count > 0)
            {
                SLSettingsList list = new SLSettingsList("", "Contacts", "ML", "i");

                foreach (KeyValuePair<string, string> msPair in collContacts)
                {
                    string sUserLang = sMailToLang;
                    // With several recipients the language is taken from GetString("L") with the
                    // chosen language as fallback; a single recipient gets the chosen language
                    // directly.
                    if (collContacts.Count > 1)
                    {
                        sUserLang = list.GetString("L", sUserLang);
                    }
                    list.RemoveListElement(msPair.Key);

                    list.CreateListElement(msPair.Key);
                    list.Set("C", msPair.Value, false);
                    list.Set("L", sUserLang, false);
                }

                list.Write();
            }
        }

        /// <summary>
        /// Closes both popups before moving the window by its title. DragMove throws an
        /// InvalidOperationException when the left button is no longer down, and the catch ignores
        /// it.
        /// </summary>
        private void title_MouseLeftDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (_UserContactsPopup != null && _UserContactsPopup.IsOpen)
                {
                    _UserContactsPopup.DoClose();
                }
                if (_openedInfoPopup != null)
                {
                    _openedInfoPopup.IsOpen = false;
                    _openedInfoPopup = null;
                }
                DragMove();

            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// The Tag of the hovered icon selects the text; an unknown Tag leaves sInfo empty, and
        /// then nothing is shown.
        /// </summary>
        private void InfoMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            string sInfo = "";
            FrameworkElement placementTarget = null;
            if (sender is FrameworkElement)
            {
                placementTarget = (sender as FrameworkElement);
                switch (placementTarget.Tag.ToString())
                {
                    // The files hint is anchored at the cancel button instead of the icon. Below
                    // the Classic level, closing it opens the web page once, through
                    // OpenMCWebPage.
                    case "InfoSendFiles":
                        if (!MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic))
                        {
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoFilesBasic").ToString();
                            if (!_sbMCWebPageOpened)
                            {
                                m_Info.Closed += OpenMCWebPage;
                            }
                        }
                        else
                        {
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoFiles").ToString();
                        }
                        placementTarget = m_btnCancel;
                        break;
                    case "InfoMailTo":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoReceiver").ToString();
                        break;
                    case "InfoUserFrom":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoSenderName").ToString();
                        break;
                    case "InfoMailFrom":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoSender").ToString();
                        break;
                    case "InfoMailSubject":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoMessageSubject").ToString();
                        break;
                    case "InfoMailMsg":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoMessage").ToString();
                        break;
                }
                if (!string.IsNullOrEmpty(sInfo))
                {
                    // The translations hold literal backslash-n pairs, which are turned into real
                    // line breaks here.
                    sInfo = sInfo.Replace("\\n", "\n");
                    m_Info.ShowInfo(sInfo, placementTarget, -10, -placementTarget.ActualHeight / 2.0);
                }
            }
        }

        /// <summary>
        /// Checks one address and shows strMsg at the given target when any rule fails, so a single
        /// hint covers every failed rule. Empty input fails because LastIndexOf returns -1.
        /// </summary>
        private bool ValidMailAddress(string sMailAddress,
            string strMsg, UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffs)
        {
            // specified at  RFC 5322

            bool bOk = true;

            if (string.IsNullOrEmpty(sMailAddress))
            {
                bOk = false;
            }
            int iAt = sMailAddress.LastIndexOf('@');
            if (iAt < 1)
            {
                bOk = false;
            }
            else if (iAt == (sMailAddress.Length - 1))
            {
                bOk = false;
            }
            else
            {
                string sLocal = sMailAddress.Substring(0, iAt);
                // Substring(iAt) keeps the '@', so the domain lengths checked below count it.
                string sDomain = sMailAddress.Substring(iAt);

                if (sLocal == "\"\"") // at wiki called quoted double dot; testing characters at quoted
                {
                    bOk = false;
                }

                // local part
                if (bOk)
                {
                    // Compares the first character of the address and the one before '@' with a
                    // backslash; in that case only the empty and single-space forms are rejected,
                    // and the character list below is skipped.
                    if ((sMailAddress[0] == '\\') && (sMailAddress[iAt - 1] == '\\')) // quoted string with blank or special characters
                    {
                        if ((sLocal == "\"\"") || (sLocal == "\" \""))
                        {
                            bOk = false;
                        }
                    }
                    else
                    {
                        // The forbidden characters are space, double quote, parentheses, comma,
                        // colon, semicolon, angle brackets, '@', square brackets and backslash.
                        string strInvalidChar = " \"(),:;<>@[\\]";
                        if (sLocal.IndexOfAny(strInvalidChar.ToCharArray()) > -1) // testing characters not at quoted (space, double quotes, parentheses, comma, colon, semicolon)
                        {
                            bOk = false;
                        }

                        if (sLocal.IndexOf("..") > -1) // double dot not allowed
                        {
                            bOk = false;
                        }
                    }
                }

                // domain part
                if (bOk)
                {
                    // With the '@' counted, "@b" has length 2 and is rejected, so "a@b" fails
                    // while "a@bc" passes this rule.
                    if (sDomain.Length < 3) // a one letter domain is not allowed
                    {
                        bOk = false;
                    }
                    else
                    {
                        if (sDomain.IndexOf("..") > -1) // double dot not allowed
                        {
                            bOk = false;
                        }

                        if (sDomain.LastIndexOf('.') == (sDomain.Length - 1)) // last dot not allowed
                        {
                            bOk = false;
                        }
                    }
                }
            }

            if (!bOk)
            {
                m_Message.ShowMessage(strMsg, placementtarget, dPlacementHOffs, dPlacementVOffs, MessageHint.eDialogType.eHint);
            }

            return bOk;
        }

		/// <summary>
		/// Opens the link with "&amp;l=" and the UI culture appended. Clicking it counts as reading
		/// the terms, so the checkbox is set.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri + "&l=" + MainView.GetUICulture()));
            e.Handled = true;
            TermsRead.IsChecked = true;
        }

        private void LanguageSelectionMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement placementTarget = null;
                placementTarget = (sender as FrameworkElement);
                string sInfo = TranslationManager.Instance.Translate("mc.SelectLanguage").ToString();

                // Without a Tag the language popup starts on "en".
                string sLang = "en";
                if (placementTarget.Tag != null)
                {
                    sLang = placementTarget.Tag.ToString();
                }
                m_LanguageSelection.ShowLanguageSelection(sLang, sInfo, placementTarget, -10, -placementTarget.ActualHeight / 2.0);
            }
        }

        /// <summary>
        /// Only a LanguageSelectionPopup sender is accepted; its chosen code goes through the same
        /// path as the constructor's initial language.
        /// </summary>
        private void OnLanguageSelected(object sender, RoutedEventArgs e)
        {
            if (sender is LanguageSelectionPopup)
            {
                string sLang = ((LanguageSelectionPopup)(sender)).GetSelectedLanguage();
                SetLanguage(sLang);
            }
        }

        /// <summary>
        /// Lowercases the code, so "DE" is handled as "de". Only en, de, es, fr and it map to a
        /// flag image; any other code leaves the Tag, flag, label and sMailToLang unchanged.
        /// </summary>
        private void SetLanguage(string sLang)
        {
            sLang = sLang.ToLower();
            Uri locOut = null;

            switch (sLang)
            {
                case "en":
                    {
                        locOut = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/en-mini.png");
                    }
                    break;
                case "de":
                    {
                        locOut = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/de-mini.png");
                    }
                    break;
                case "es":
                    {
                        locOut = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/es-mini.png");
                    }
                    break;
                case "fr":
                    {
                        locOut = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/fr-mini.png");
                    }
                    break;
                case "it":
                    {
                        locOut = new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/it-mini.png");
                    }
                    break;
            }

            if (locOut != null)
            {
                // Tag, flag image and result are updated together, so OkClicked can read the
                // language back from the Tag.
                m_btnLangSel.Tag = sLang;
                m_btnLangSel.Source = new BitmapImage(locOut);
                _result.sMailToLang = m_btnLangSel.Tag.ToString();
                try
                {
                    // The hint key uses uppercase, as in "Language.DE". A failed translation
                    // leaves the previous label text in place.
                    string sLangHint = TranslationManager.Instance.Translate("Language." + sLang.ToUpper()).ToString();
                    m_txtSelectedLang.Text = string.Format(TranslationManager.Instance.Translate("mc.SendMailLang").ToString(), sLangHint);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Below the Classic level only an info hint appears, and the web page opens once it
        /// closes. Otherwise the modal ExportSettingsWnd edits _result.exportSettings in place, and
        /// both summary lines are rebuilt from it afterwards.
        /// </summary>
        private void OnSettingsClicked(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement placementTarget = null;
                placementTarget = (sender as FrameworkElement);

                if (!MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic))
                {
                    string sInfo = TranslationManager.Instance.Translate("mc.ImageSettingsTryClassic").ToString();
                    m_Info.ShowInfo(sInfo, placementTarget, -10, -placementTarget.ActualHeight / 2.0);
                    if (!_sbMCWebPageOpened)
                    {
                        m_Info.Closed += new EventHandler(OpenMCWebPage);
                    }
                }
                else
                {
                    ExportSettingsWnd expSetDlg = new ExportSettingsWnd();
                    expSetDlg.ShowDialog(_result.exportSettings, placementTarget, placementTarget.ActualWidth - 80, -160);
                    string sE = "";
                    m_txtExportOptions.Text = ExportSettings.GetExportImageSettingsText(_result.exportSettings, ref sE);
                    m_txtExportOptions2.Text = sE;
                }
            }
        }

        /// <summary>
        /// The static flag is set before the process starts, so later popups in any dialog stop
        /// attaching this handler even if opening the page fails; the handler is detached only when
        /// the start succeeds.
        /// </summary>
        private void OpenMCWebPage(object sender, EventArgs e)
        {
            _sbMCWebPageOpened = true;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(TranslationManager.Instance.Translate("mc.mcUri").ToString()));
                m_Info.Closed -= OpenMCWebPage;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scrolls to the top first, because the logged-out layout shrinks the scroller; CheckLogin
        /// then finds no token and switches to the login prompt.
        /// </summary>
        private void LogoutClicked(object sender, RoutedEventArgs e)
        {
            m_OptionsScroller.ScrollToTop();

            MCLogHelper helper = new MCLogHelper();
            helper.LogoutMCUser();
            CheckLogin();
        }

        /// <summary>
        /// The layout is recomputed only when the login dialog returns true; cancelling it keeps
        /// the current state.
        /// </summary>
        private void LoginClicked(object sender, RoutedEventArgs e)
        {
            MCLogin loginDlg = new MCLogin();
            loginDlg.ShowInTaskbar = false;
            loginDlg.Topmost = true;
            bool? bShowDlg = loginDlg.ShowDialog();
            if (bShowDlg == true)
            {
                CheckLogin();
            }
        }

        /// <summary>
        /// WPF can raise Checked events while InitializeComponent is still building the tree and
        /// later controls are still null, which is why these fields are checked first.
        /// </summary>
        private void OnSendAccessClicked(object sender, RoutedEventArgs e)
        {
            if ((m_radioPreviewOnly != null) && (m_cmbBackgrounds != null))
            {
                // Preview only sends no download viewer, so the background list is disabled and
                // its selection cleared.
                if (m_radioPreviewOnly.IsChecked == true)
                {
                    // download viewer is not sent; use of background images is not required
                    m_cmbBackgrounds.IsEnabled = false;
                    m_cmbBackgrounds.SelectedIndex = -1;
                }
                else
                {
                    // Any other mode enables the list again and reselects the background from the
                    // result, or index 0, the default, when none matches.
                    if (m_cmbBackgrounds.Items.Count > 0)
                    {
                        m_cmbBackgrounds.IsEnabled = true;

                        int iIndex = 0;
                        for (int iCmb = 0; iCmb < m_cmbBackgrounds.Items.Count; iCmb++)
                        {
                            ComboBoxItem item = (ComboBoxItem)m_cmbBackgrounds.Items.GetItemAt(iCmb);
                            if (item != null)
                            {
                                if (item.Content.ToString() == _result.sMailBackground)
                                {
                                    iIndex = iCmb;
                                    break;
                                }
                            }
                        }
                        if (iIndex != m_cmbBackgrounds.SelectedIndex)
                        {
                            m_cmbBackgrounds.SelectedIndex = iIndex;
                        }
                    }
                }
            }

            // maximum downloads only used if link is limited; maximum downloads 0 means that only the downloadviewer is send, but no downloads
            if (m_radioViewAndLimitedDownloads != null)
            {
                // Limited downloads shows the count editor and moves the focus into it; every
                // other mode hides the whole panel.
                if (m_radioViewAndLimitedDownloads.IsChecked == true)
                {
                    m_stkMaxDownloads.Visibility = Visibility.Visible;
                    MailMaxDownloads.Visibility = Visibility.Visible;
                    m_txtMaxDownloads.Visibility = Visibility.Visible;
                    m_txtMaxDownloadsNo.Visibility = Visibility.Collapsed;
                    m_OptionsScroller.ScrollToEnd();
                    MailMaxDownloads.Focus();
                    return;
                }
            }
            m_stkMaxDownloads.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clicking the summary text swaps it back for the editable count box.
        /// </summary>
        private void OnMaxDownloadsTextMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            m_txtMaxDownloads.Visibility = Visibility.Visible;
            m_txtMaxDownloadsNo.Visibility = Visibility.Collapsed;
            MailMaxDownloads.Visibility = Visibility.Visible;
            m_OptionsScroller.ScrollToEnd();
            MailMaxDownloads.Focus();
        }

        /// <summary>
        /// An empty or zero count becomes 10 on focus, and the text is selected so typing replaces
        /// it.
        /// </summary>
        private void OnMaxDownloadsGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                m_txtMaxDownloadsNo.Visibility = Visibility.Collapsed;
                m_txtMaxDownloads.Visibility = Visibility.Visible;
                MailMaxDownloads.Visibility = Visibility.Visible;

                if (GetMaxDownloads() < 1)
                {
                    MailMaxDownloads.Text = "10";
                }
                MailMaxDownloads.SelectAll();
            }
        }

        /// <summary>
        /// Shows the count as summary text and hides the editor; a count below 1 is reset to 10
        /// first.
        /// </summary>
        private void OnMaxDownloadsLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                if (GetMaxDownloads() > 0)
                {
                    m_txtMaxDownloadsNo.Text = string.Format(TranslationManager.Instance.Translate("mc.MaxDownloadsNo").ToString(), GetMaxDownloads());
                }
                else
                {
                    MailMaxDownloads.Text = "10";
                    m_txtMaxDownloadsNo.Text = string.Format(TranslationManager.Instance.Translate("mc.MaxDownloadsNo").ToString(), MailMaxDownloads.Text);
                }
                m_txtMaxDownloadsNo.Visibility = Visibility.Visible;
                m_txtMaxDownloads.Visibility = Visibility.Collapsed;
                MailMaxDownloads.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps only digits, at most three, and strips leading zeros: "a0125x" yields "012" and
        /// then "12", so the limit cannot exceed 999. Setting Text raises this handler again, and
        /// that second pass finds nothing to change.
        /// </summary>
        private void OnMaxDownloadsChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(MailMaxDownloads.Text))
            {
                string sText = MailMaxDownloads.Text;

                string sOut = "";
                for(int i=0; i< MailMaxDownloads.Text.Length; i++)
                {
                    char cCh = MailMaxDownloads.Text[i];
                    if ((cCh >= '0') && (cCh <= '9'))
                    {
                        sOut += cCh.ToString();
                    }
                    if (sOut.Length == 3)
                    {
                        break;
                    }
                }

                sOut = sOut.TrimStart('0');
                if (sOut != MailMaxDownloads.Text)
                {
                    MailMaxDownloads.Text = sOut;
                }
            }
        }

        /// <summary>
        /// Returns -1 when the m_txtMaxDownloads label is empty. Otherwise it parses the box;
        /// TryParse gives 0 for empty or non-numeric text.
        /// </summary>
        private int GetMaxDownloads()
        {
            int iPar = -1;
            if (string.IsNullOrEmpty(m_txtMaxDownloads.Text))
            {
                iPar = -1;
            }
            else
            {
                int.TryParse(MailMaxDownloads.Text.ToString(), out iPar);
            }
            return iPar;
        }

        /// <summary>
        /// Marks the selection change handled so it goes no further; OkClicked reads the selection
        /// directly.
        /// </summary>
        private void OnBackgroundSelected(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Derives login state from the panel CheckLogin made visible, so it is only correct after
        /// CheckLogin has run.
        /// </summary>
        private bool IsLoggedIn()
        {
            return (m_GridLoggedIn.Visibility == Visibility.Visible) ? true : false;
        }

        /// <summary>
        /// Asks the helper for the user token, which also fills the user name and a
        /// newline-separated background list by ref. Both combo boxes are cleared first, so login
        /// and logout can call this repeatedly without duplicating entries.
        /// </summary>
        private void CheckLogin()
        {
            MCLogHelper helper = new MCLogHelper();
            string sMcUser = "";
            string sMcLogs = "";
            string sUserToken = helper.GetMCUserToken(ref sMcUser, ref sMcLogs);

            m_cmbBackgrounds.Items.Clear();
            m_cmbMailExpiry.Items.Clear();

            // No token gives the login prompt. MaxHeight equal to Height means the option row
            // cannot scroll.
            if (string.IsNullOrEmpty(sUserToken))
            {
                m_GridLogin.Visibility = Visibility.Visible;
                m_GridLoggedIn.Visibility = Visibility.Collapsed;
                m_OptionScrollerGridRow.Height = new GridLength(_dGridLengthOptionScroller.Value - _dDeltaNotLoggedIn);
                m_OptionScrollerGridRow.MaxHeight = m_OptionScrollerGridRow.Height.Value;
                m_OptionsScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                this.Height = _dFullDlgHeight - _dDeltaNotLoggedIn;
                m_OptionsScroller.CanContentScroll = false;
            }
            else
            {
                m_txtLoggedIn.Text = TranslationManager.Instance.Translate("mc.LoggedInAs").ToString()
                                    + TranslationManager.Instance.Translate("Common.Colon").ToString() + " " + sMcUser;

                sMcLogs.Trim();

                // The default background is entry 0; OkClicked maps index 0 to an empty background
                // name.
                AddItemToComboBox(m_cmbBackgrounds, TranslationManager.Instance.Translate("mc.SettingsBackgroundDefault").ToString(), null, false);

                // Each non-empty line becomes a background entry. The one matching the result's
                // stored background is preselected, and without a match the default at index 0 is
                // chosen below.
                foreach (string sPub in sMcLogs.Split('\n'))
                {
                    if (string.IsNullOrEmpty(sPub))
                        continue;
                    {
                        bool bSelect = (!string.IsNullOrEmpty(_result.sMailBackground) && _result.sMailBackground == sPub);
                        AddItemToComboBox(m_cmbBackgrounds, sPub, null, bSelect);
                    }
                }

                if (m_cmbBackgrounds.SelectedIndex < 0)
                {
                    m_cmbBackgrounds.SelectedIndex = 0;
                }

                // The expiry list has seven days preselected. Each entry keeps a short code in its
                // Tag, and OkClicked returns that code.
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationManager.Instance.Translate("mc.SendExpiryDays").ToString(), 7), "d7", true);
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationManager.Instance.Translate("mc.SendExpiryDays").ToString(), 14), "d14", false);
                AddItemToComboBox(m_cmbMailExpiry, TranslationManager.Instance.Translate("mc.SendExpiryMonth").ToString(), "m1", false);
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationManager.Instance.Translate("mc.SendExpiryMonths").ToString(), 3), "m3", false);
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationManager.Instance.Translate("mc.SendExpiryMonths").ToString(), 6), "m6", false);
                AddItemToComboBox(m_cmbMailExpiry, string.Format(TranslationManager.Instance.Translate("mc.SendExpiryMonths").ToString(), 9), "m9", false);
                AddItemToComboBox(m_cmbMailExpiry, TranslationManager.Instance.Translate("mc.SendExpiryYear").ToString(), "y1", false);
                AddItemToComboBox(m_cmbMailExpiry, TranslationManager.Instance.Translate("mc.SendExpiryNever").ToString(), "*", false);

                // The password row follows the current radio choice before the logged-in panel
                // becomes visible.
                CheckMailPasswordVisibility();

                m_GridLogin.Visibility = Visibility.Collapsed;
                m_GridLoggedIn.Visibility = Visibility.Visible;
                // Full row height with a reduced MaxHeight, so the options scroll: with 360 and
                // 795 the MaxHeight is 280 and the window 715.
                m_OptionScrollerGridRow.Height = _dGridLengthOptionScroller;
                m_OptionScrollerGridRow.MaxHeight = m_OptionScrollerGridRow.Height.Value - _dScrollableOffs;
                m_OptionsScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                this.Height = _dFullDlgHeight - _dScrollableOffs;
                m_OptionsScroller.CanContentScroll = true;
            }

            // Tells the contacts popup that the login state may have changed.
            if (_UserContactsPopup != null)
            {
                _UserContactsPopup.LogonOrOff();
            }
        }

        /// <summary>
        /// Returns the new item's index, or -1 for empty text or a failed add. Several calls with
        /// bSelect true leave the last of them selected.
        /// </summary>
        private int AddItemToComboBox(ComboBox cmb, string sText, Object tag, bool bSelect)
        {
            if (string.IsNullOrEmpty(sText))
                return -1;
            {

                int iIndex = -1;
                try
                {
                    ComboBoxItem cmbItem = new ComboBoxItem();
                    cmbItem.Content = sText;
                    // Items are 80 pixels narrower than the combo box's minimum width.
                    cmbItem.MinWidth = cmb.MinWidth - 80;
                    if (tag != null)
                    {
                        cmbItem.Tag = tag;
                    }
                    iIndex = cmb.Items.Add(cmbItem);
                    if (bSelect == true)
                    {
                        cmb.SelectedIndex = iIndex;
                    }
                }
                catch (Exception e)
                {
                    string sEx = e.Message;
                }
                return iIndex;
            }
        }

        /// <summary>
        /// Opens the expanded message box at 260 pixels once the text has more than six lines,
        /// otherwise at 160.
        /// </summary>
        private void OnMailMsgFocus(object sender, RoutedEventArgs e)
        {
            _TextBoxPopup.OpenTextboxPopup();
            if (MailMsg.LineCount > 6)
            {
                _TextBoxPopup.SetTextboxHeight(260);
            }
            else
            {
                _TextBoxPopup.SetTextboxHeight(160);
            }
            string sInfo = TranslationManager.Instance.Translate("mc.UploadInfoMessage").ToString();
            _TextBoxPopup.ShowInfoHint(sInfo);
        }

        private void OnMailReceiversFocus(object sender, RoutedEventArgs e)
        {
            _UserContactsPopup.OpenTextboxPopup();
        }

        /// <summary>
        /// The plus button appears only while some recipient text exists.
        /// </summary>
        private void OnMailReceiversTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(MailTo.Text))
            {
                m_mail_plus.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_mail_plus.Visibility = Visibility.Visible;
            }
        }

        public void OnMailPlusButtonClicked(object sender, RoutedEventArgs e)
        {
            _UserContactsPopup.OpenTextboxPopup();
        }

        /// <summary>
        /// The tooltip lists the current recipient text under a heading when there is any.
        /// </summary>
        public void OnMailPlusButtonMouseEnter(object sender, RoutedEventArgs e)
        {
            string sTip = TranslationManager.Instance.Translate("mc.MoreReceiversTooltip").ToString();
            if (!string.IsNullOrEmpty(MailTo.Text))
            {
                sTip += "\n\n";
                sTip += TranslationManager.Instance.Translate("mc.Receivers").ToString();
                sTip += TranslationManager.Instance.Translate("Common.Colon").ToString();
                sTip += "\n" + MailTo.Text;
            }
            m_mail_plus_Tooltip.Text = sTip;
        }

        /// <summary>
        /// The box's Name selects the text and popup. The popup is stored in _openedInfoPopup, so
        /// losing focus, OK, dragging or the mouse wheel can close it.
        /// </summary>
        private void OnTextboxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                string sInfo = "";
                TextBox txt = (sender as TextBox);
                InfoHintPopup popup = null;
                int iHOffset = -10;

                switch (txt.Name)
                {
                    case "UserFrom":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoSenderName").ToString();
                        popup = m_InfoUserFrom;
                        break;
                    case "MailFrom":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoSender").ToString();
                        popup = m_InfoMailFrom;
                        break;
                    case "MailSubject":
                        sInfo = TranslationManager.Instance.Translate("mc.UploadInfoMessageSubject").ToString();
                        popup = m_InfoMailSubject;
                        break;
                    // The password box hint depends on whether file encryption or a link password
                    // is chosen.
                    case "MailPassword":
                        if (m_radioEncryptFiles.IsChecked == true)
                        {
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoPassphrase").ToString();
                        }
                        else
                        {
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoPassword").ToString();
                        }
                        popup = m_InfoMailPassword;
                        break;
                }

                if (!string.IsNullOrEmpty(sInfo) && popup != null)
                {
                    _openedInfoPopup = popup;
                    _openedInfoPopup.ShowInfo(sInfo, txt, txt.ActualWidth + 10, iHOffset);
                }
            }
        }

        private void OnTextboxLostFocus(object sender, RoutedEventArgs e)
        {
            if (_openedInfoPopup != null)
            {
                _openedInfoPopup.IsOpen = false;
                _openedInfoPopup = null;
            }
        }

        /// <summary>
        /// A hint appears only while the drop-down is open. Both combo boxes reuse
        /// m_InfoMailSubject, and if the open popup already shows the same text it is not shown
        /// again.
        /// </summary>
        private void OnCmbGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox)
            {
                string sInfo = "";
                ComboBox cmb = (sender as ComboBox);
                if (cmb.IsDropDownOpen == true)
                {
                    InfoHintPopup popup = null;
                    int iHOffset = -10;

                    switch (cmb.Name)
                    {
                        case "m_cmbMailExpiry":
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoExpiry").ToString();
                            popup = m_InfoMailSubject;
                            break;
                        case "m_cmbBackgrounds":
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoBackground").ToString();
                            popup = m_InfoMailSubject;
                            break;
                    }

                    if (!string.IsNullOrEmpty(sInfo) && popup != null)
                    {
                        bool bShow = true;
                        if (_openedInfoPopup != null && _openedInfoPopup.m_InfoHint.InfoHintText.Text == sInfo)
                        {
                            bShow = false;
                        }
                        if (bShow)
                        {
                            _openedInfoPopup = popup;
                            _openedInfoPopup.ShowInfo(sInfo, cmb, cmb.ActualWidth + 10, iHOffset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The hint stays while the drop-down is open, because the focus then moves into its items.
        /// </summary>
        private void OnCmbLostFocus(object sender, RoutedEventArgs e)
        {
            bool bClose = true;
            if (sender is ComboBox)
            {
                if ((sender as ComboBox).IsDropDownOpen == true)
                {
                    bClose = false;
                }
            }
            if (bClose && _openedInfoPopup != null)
            {
                _openedInfoPopup.IsOpen = false;
                _openedInfoPopup = null;
            }
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            // Anchors the hint to the right of the sender name box.
            if (sender is InfoHintPopup)
            {
                ((InfoHintPopup)sender).ShowInfo("Enter your name here", this.UserFrom, this.UserFrom.ActualWidth + 10, 0);
            }
        }

        /// <summary>
        /// Forwards the main view's beta check.
        /// </summary>
        private bool IsBeta()
        {
            if (MainView.VersionIsBeta())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A wheel turn closes the field hint. When the scrollbar is hidden the event is marked
        /// handled, so the options cannot be scrolled past the layout set by CheckLogin.
        /// </summary>
        private void OnOptionsScrollerPreviewMouseWeel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is ScrollViewer)
            {
                if (!e.Handled)
                {
                    if (_openedInfoPopup != null)
                    {
                        _openedInfoPopup.IsOpen = false;
                        _openedInfoPopup = null;
                    }

                    if (m_OptionsScroller.VerticalScrollBarVisibility != ScrollBarVisibility.Visible)
                    {
                        e.Handled = true;
                    }
                    _dSkipScrolling = true;
                }
            }
        }

        /// <summary>
        /// Scrolls to the extended options and clears the flag set by the mouse wheel.
        /// </summary>
        private void ScrollToExtendedSettings(object sender, RoutedEventArgs e)
        {
            m_OptionsScroller.ScrollToEnd();
            _dSkipScrolling = false;
        }

        /// <summary>
        /// Scrolls back to the top and clears the wheel flag.
        /// </summary>
        private void ScrollToTop(object sender, RoutedEventArgs e)
        {
            m_OptionsScroller.ScrollToTop();
            _dSkipScrolling = false;
        }

        /// <summary>
        /// Encryption rules out preview: a checked preview moves to view and download, preview is
        /// disabled, and the access labels switch to their encrypted wording. Choosing either
        /// protection option puts the focus in the password box.
        /// </summary>
        private void OnMailSecurityItemClicked(object sender, RoutedEventArgs e)
        {
            CheckMailPasswordVisibility();

            string sViewDl = string.Format(TranslationManager.Instance.Translate("mc.SendAccessFull").ToString());
            string sViewDlFew = string.Format(TranslationManager.Instance.Translate("mc.SendAccessLimitedDownloads").ToString());

            if (m_radioEncryptFiles.IsChecked == true)
            {
                if (m_radioPreviewOnly.IsChecked == true)
                {
                    m_radioViewAndDownload.IsChecked = true;
                }
                m_radioPreviewOnly.IsEnabled = false;

                // when encrypted, no preview allowed
                sViewDl = string.Format(TranslationManager.Instance.Translate("mc.SendDownloadEncrypted").ToString());
                sViewDlFew = string.Format(TranslationManager.Instance.Translate("mc.SendAccessLimitedDownloadOnly").ToString());
            }
            else
            {
                m_radioPreviewOnly.IsEnabled = true;
            }
            m_txtViewAndDownload.Content = sViewDl;
            m_txtViewAndLimitedDownloads.Content = sViewDlFew;

            if (((m_radioEncryptFiles.IsChecked == true) || (m_radioPasswordProtectedLink.IsChecked == true)))
            {
                SetFocusToMailPassword();
            }
        }

        /// <summary>
        /// A Tag of 1, set by OnMailPasswordLostFocus, makes the next call return after clearing
        /// it, so the click that removed the focus does not reopen the box at once.
        /// </summary>
        private void SetFocusToMailPassword()
        {
            if (MailPassword.Tag != null)
            {
                if (MailPassword.Tag is int && (int)MailPassword.Tag == 1)
                {
                    MailPassword.Tag = null;
                    return;
                }
            }

            // Moves the box bounds into the scroller's coordinates; if they miss its visible area,
            // the options scroll to the end, where the box sits.
            Rect rctPwd = MailPassword.TransformToAncestor(m_OptionsScroller).TransformBounds(new Rect(0.0, 0.0, MailPassword.ActualWidth, MailPassword.ActualHeight));
            Rect rctScroll = new Rect(new System.Windows.Point(0.0, 0.0), m_OptionsScroller.RenderSize);

            if (!rctScroll.IntersectsWith(rctPwd))
            {
                m_OptionsScroller.ScrollToEnd();
            }
            m_stkMailPassword.Visibility = Visibility.Visible;
            MailPassword.Visibility = Visibility.Visible;
            m_txtMailPassword.Visibility = Visibility.Visible;
            m_stkMailPasswordHidden.Visibility = Visibility.Collapsed;
            MailPassword.Focus();
        }

        /// <summary>
        /// The password row is hidden for per-recipient links. The label names a passphrase for
        /// encryption and a password otherwise. The hidden summary shows one bullet per character,
        /// so only the length is visible.
        /// </summary>
        private void CheckMailPasswordVisibility()
        {
            // show mail password when link is limited
            Visibility vivible = Visibility.Visible;
            if (m_radioLinkPerReceiver.IsChecked == true)
            {
                vivible = Visibility.Collapsed;
            }

            // text depends on button state
            string sPwd = "";
            if (m_radioEncryptFiles.IsChecked == true)
            {
                sPwd = TranslationManager.Instance.Translate("mc.MailPassphrase").ToString();
            }
            else
            {
                sPwd = TranslationManager.Instance.Translate("mc.MailPassword").ToString();
            }

            m_stkMailPassword.Visibility = vivible;
            m_txtMailPassword.Text = sPwd;
            m_txtMailPasswordHidden.Text = sPwd + "  ";
            m_txtMailPasswordBullets.Text = "";
            for (int i = 0; i < MailPassword.Text.Length; i++)
            {
                m_txtMailPasswordBullets.Text += "•";
            }
        }

        /// <summary>
        /// Switches to the editing view. After a failed OK the matching error is shown while the
        /// box is still empty and the flag is cleared; otherwise the hint is shown next to the
        /// checked protection radio. The Tag is cleared in every case.
        /// </summary>
        private void OnMailPasswordGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                m_stkMailPasswordHidden.Visibility = Visibility.Collapsed;
                m_txtMailPassword.Visibility = Visibility.Visible;
                MailPassword.Visibility = Visibility.Visible;

                RadioButton radio = null;
                if (_OKMessageRequired)
                {
                    if (string.IsNullOrEmpty(MailPassword.Text))
                    {
                        if (m_radioPasswordProtectedLink.IsChecked == true)
                        {
                            m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.ErrorNoMailPassword").ToString(), (FrameworkElement)this.m_txtMailPassword,
                                m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                        }
                        else
                           if (m_radioEncryptFiles.IsChecked == true)
                        {
                            m_Message.ShowMessage(TranslationManager.Instance.Translate("mc.ErrorNoMailPassphrase").ToString(), (FrameworkElement)this.m_txtMailPassword,
                                m_txtMailPassword.ActualWidth, -m_txtMailPassword.ActualHeight / 2.0, MessageHint.eDialogType.eHint);
                        }
                    }
                    _OKMessageRequired = false;
                }
                else
                {
                    if (m_radioEncryptFiles.IsChecked == true)
                    {
                        radio = m_radioEncryptFiles;
                    }
                    else
                    if (m_radioPasswordProtectedLink.IsChecked == true)
                    {
                        radio = m_radioPasswordProtectedLink;
                    }
                }

                if (radio != null)
                {
                    string sInfo = "";
                    InfoHintPopup popup = null;
                    int iVOffset = -10;

                    switch (radio.Name)
                    {
                        case "m_radioPasswordProtectedLink":
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoPassword").ToString();
                            popup = m_InfoMailPassword;
                            break;
                        case "m_radioEncryptFiles":
                            sInfo = TranslationManager.Instance.Translate("mc.UploadInfoPassphrase").ToString();
                            popup = m_InfoMailPassword;
                            break;
                    }

                    if (!string.IsNullOrEmpty(sInfo) && popup != null)
                    {
                        bool bShow = true;
                        if (_openedInfoPopup != null && _openedInfoPopup.m_InfoHint.InfoHintText.Text ==  sInfo)
                        {
                            bShow = false;
                        }
                        if (bShow)
                        {
                            _openedInfoPopup = popup;
                            _openedInfoPopup.ShowInfo(sInfo, radio, radio.ActualWidth + 10, iVOffset);
                        }
                    }
                }
            }
            MailPassword.Tag = null;
        }

        /// <summary>
        /// Switches back to the bullet summary and closes the hint. When the mouse is over the
        /// label or over the checked protection radio, the Tag becomes 1, so a following
        /// SetFocusToMailPassword call, for example from clicking that radio, returns without
        /// reopening the editor.
        /// </summary>
        private void OnMailPasswordLostFocus(object sender, RoutedEventArgs e)
        {
            if(sender is TextBox)
            {
                string sPwd = "";
                if (m_radioEncryptFiles.IsChecked == true)
                {
                    sPwd = TranslationManager.Instance.Translate("mc.MailPassphrase").ToString();
                }
                else
                {
                    sPwd = TranslationManager.Instance.Translate("mc.MailPassword").ToString();
                }

                m_txtMailPasswordHidden.Text = sPwd + "  ";
                m_txtMailPasswordBullets.Text = "";
                for (int i = 0; i < MailPassword.Text.Length; i++)
                {
                    m_txtMailPasswordBullets.Text += "•";
                }
                m_stkMailPasswordHidden.Visibility = Visibility.Visible;
                m_txtMailPassword.Visibility = Visibility.Collapsed;
                MailPassword.Visibility = Visibility.Collapsed;

                if (_openedInfoPopup != null)
                {
                    _openedInfoPopup.IsOpen = false;
                    _openedInfoPopup = null;
                }

                MailPassword.Tag = null;
                if(m_txtMailPassword.IsMouseOver)
                {
                    MailPassword.Tag = 1;
                }
                else
                if ((m_radioEncryptFiles.IsMouseOver) && (m_radioEncryptFiles.IsChecked == true))
                {
                    MailPassword.Tag = 1;
                }
                else
                if ((m_radioPasswordProtectedLink.IsMouseOver) && (m_radioPasswordProtectedLink.IsChecked == true))
                {
                    MailPassword.Tag = 1;
                }
            }
        }

        /// <summary>
        /// Clicking the hidden summary reopens the editor only while a protection option is
        /// checked.
        /// </summary>
        private void OnHiddenPasswordMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((m_radioEncryptFiles.IsChecked == true) || (m_radioPasswordProtectedLink.IsChecked == true))
            {
                SetFocusToMailPassword();
            }
        }

#endregion Events
    }
}
