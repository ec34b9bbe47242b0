/*
 * Shows a WPF text-entry window and validates what the user types. The constructor installs the
 * resx translation provider, fills in the localized title and prompt, the starting text and an
 * optional length limit, and stores a validation callback. Callers may set allowed characters,
 * disallowed characters and an empty-text message through properties before the user presses OK.
 * OnOkClicked checks for empty text first, then the characters, then the callback, and shows any
 * message through SLMsgBox. It then either sets DialogResult and closes the window, or puts focus
 * back on the edit box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TranslationByMarkupExtension;
using System.Reflection;

namespace JaldaVo
{
    /// <summary>
    /// EnterText.xaml の相互作用ロジック
    /// </summary>
    public partial class EnterText : Window
    {
        /// <summary>
        /// Characters the entry may contain. When this is non-empty it takes precedence, and the
        /// disallowed set is not checked.
        /// </summary>
        private string m_strAllowedChars;
        private string m_strDisallowedChars;
        /// <summary>
        /// Resource key shown when OK is pressed with empty text. If it is null or empty, empty
        /// text closes the window with a false result instead.
        /// </summary>
        private string m_strLocMsgIfEmpty;
        private EnterTextValidationCallback m_vCallback;
        /// <summary>
        /// One parameter object is reused for every OK press, so its fields are reset before each
        /// callback call.
        /// </summary>
        private EnterTextValidationCallbackParms m_vCallbackParms = new EnterTextValidationCallbackParms();
        public EnterText(string strLocTitle, string strLocText, string strEdit, int nEditMaxLength, EnterTextValidationCallback vCallback)
        {
            // This replaces the provider on the shared TranslationManager singleton, so every
            // later Translate call uses these resources, not only this window's.
            TranslationByMarkupExtension.TranslationManager.Instance.TranslationProvider = new ResxTranslationProvider("JaldaVo.Resources.Resources", Assembly.GetExecutingAssembly());
            InitializeComponent();
            EnterTextTitle = (TranslationManager.Instance.Translate(strLocTitle)).ToString();
            EnterTextText = (TranslationManager.Instance.Translate(strLocText)).ToString();
            EnterTextEdit = (TranslationManager.Instance.Translate(strLocText)).ToString();
            EnterTextEdit = strEdit;
            // A negative value such as -1 leaves the box's MaxLength unchanged. Passing 0 sets it
            // to 0, which WPF treats as no limit.
            if (nEditMaxLength > -1)
                EnterTextMaxLength = nEditMaxLength;
            m_Edit.Focus();
            m_vCallback = vCallback;
        }

        public string EnterTextTitle
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }

        public string EnterTextText
        {
            get
            {
                return this.m_Text.Text;
            }
            set
            {
                this.m_Text.Text = value;
            }
        }

        public string EnterTextEdit
        {
            get
            {
                return this.m_Edit.Text;
            }
            set
            {
                this.m_Edit.Text = value.ToString();
            }
        }

        public int EnterTextMaxLength
        {
            get
            {
                return this.m_Edit.MaxLength;
            }
            set
            {
                this.m_Edit.MaxLength = value;
            }
        }

        public string EnterTextDisallowedChars
        {
            get
            {
                return this.m_strDisallowedChars;
            }
            set
            {
                this.m_strDisallowedChars = value;
            }
        }

        public string EnterTextAllowedChars
        {
            get
            {
                return this.m_strAllowedChars;
            }
            set
            {
                this.m_strAllowedChars = value;
            }
        }

        public string EnterTextLocMsgIfEmpty
        {
            get
            {
                return this.m_strLocMsgIfEmpty;
            }
            set
            {
                this.m_strLocMsgIfEmpty = value;
            }
        }

        /// <summary>
        /// Validation runs in order: empty check, then characters, then the callback. bOk decides
        /// whether the window closes, and bDialogOk decides the DialogResult it closes with.
        /// </summary>
        private void OnOkClicked(Object sender,
                        RoutedEventArgs e)
        {
            bool bOk = true;
            bool bDialogOk = true;
            // Empty text never produces a true result. With no empty message, bOk stays true, so
            // the callback still runs and the window can close with false.
            if (EnterTextEdit.Length < 1)
            {
                bDialogOk = false;
                if ((m_strLocMsgIfEmpty != null)&&(m_strLocMsgIfEmpty.Length > 0))
                {
                    string strMsg = (TranslationManager.Instance.Translate(m_strLocMsgIfEmpty)).ToString();
                    SLMsgBox.Show(strMsg, "", 0, null);
                    bOk = false;
                }
            }
            else
            {
                String strTest = EnterTextEdit;
                // Example: with the allowed set "abc" and input "abx", the loop stops at i=2,
                // selects the 'x' and lists the allowed characters.
                if ((m_strAllowedChars != null) && (m_strAllowedChars.Length > 0))
                {
                    for (int i = 0; i < strTest.Length; i++)
                    {
                        char c = strTest[i];
                        int nIndex = m_strAllowedChars.IndexOf(c);
                        if (nIndex < 0)
                        {
                            m_Edit.Select(i, 1);
                            SLMsgBox.Show((TranslationManager.Instance.Translate("EnterText.AllowedChars"))?.ToString() + "\n" + m_strAllowedChars, "", 0, null);
                            bDialogOk = false;
                            bOk = false;
                            break;
                        }
                    }
                }
                else if ((m_strDisallowedChars != null) && (m_strDisallowedChars.Length > 0))
                {
                    // IndexOfAny finds the first offending character, so only that one is
                    // selected.
                    int nIndex = strTest.IndexOfAny(m_strDisallowedChars.ToCharArray());
                    if (nIndex > -1)
                    {
                        m_Edit.Select(nIndex, 1);
                        SLMsgBox.Show((TranslationManager.Instance.Translate("EnterText.DisallowedChars"))?.ToString()  + "\n" + m_strDisallowedChars, "", 0, null);
                        bDialogOk = false;
                        bOk = false;
                    }
                }
            }
            // The callback runs only after the built-in checks pass. It reports rejection by
            // clearing bOk and may supply a message to show.
            if (bOk && (m_vCallback != null))
            {
                m_vCallbackParms.bOk = true;
                m_vCallbackParms.sMessageValidationFailed = "";
                m_vCallbackParms.sEnteredText = EnterTextEdit;
                m_vCallback?.Invoke(m_vCallbackParms);
                bOk = m_vCallbackParms.bOk;
                if (!bOk && !string.IsNullOrEmpty(m_vCallbackParms.sMessageValidationFailed))
                {
                    SLMsgBox.Show(m_vCallbackParms.sMessageValidationFailed, "", 0, null);
                }
            }
            // On failure the window stays open and focus returns to the edit box so the user can
            // correct the text.
            if (bOk)
            {
                DialogResult = new System.Nullable<bool>(bDialogOk);
                Close();
            }
            else
            {
                m_Edit.Focus();
            }
        }
    }
}
