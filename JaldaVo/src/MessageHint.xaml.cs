/*
 * A UserControl that works as a small message dialog inside a Popup or a Window. SetMessage sets
 * the text, picks the buttons and their translated captions, and resets the result. Each button
 * records a MessageBoxResult and closes the host passed as parent. Callers read the outcome with
 * GetDlgResult, which stays None if the host closes without a button click.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MessageHint.xaml
    /// </summary>
    public partial class MessageHint : UserControl
    {
        /// <summary>
        /// The host that CloseDlg closes. Only Popup and Window are handled; for null or any other
        /// type the buttons record a result but close nothing.
        /// </summary>
        private UIElement _parent = null;
        private MessageBoxResult _mResult;
        private eDialogType _m_DlgType = eDialogType.eHint  ;

        /// <summary>
        /// eHint shows text only. The other two values show the same button pair with different
        /// captions and results.
        /// </summary>
        public enum eDialogType
        {
            eHint = -1,
            eOKCancel = 1,
            eYesNo = 4
        }
        public MessageHint()
        {
            InitializeComponent();
            // The buttons stay hidden until SetMessage picks a type that has buttons.
            this.m_OkCancel.Visibility = Visibility.Collapsed;
            _mResult = MessageBoxResult.None;
            _parent = null;
        }

        public void SetMessage(UIElement parent, String sMessage, eDialogType eDlgType)
        {
            this._parent = parent;
            this.InfoHintText.Text = sMessage;
            this._m_DlgType = eDlgType;

            // Visible is the default here. It is hidden again for eHint and for any value outside
            // the three named types.
            this.m_OkCancel.Visibility = Visibility.Visible;
            if (eDlgType == eDialogType.eHint)
            {
                this.m_OkCancel.Visibility = Visibility.Collapsed;
            }
            else if (eDlgType == eDialogType.eOKCancel)
            {
                this.m_btnOk.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("OK").ToString();
                this.m_btnCancel.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Cancel").ToString();
            }
            else if (eDlgType == eDialogType.eYesNo)
            {
                this.m_btnOk.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Yes").ToString();
                this.m_btnCancel.Content = TranslationByMarkupExtension.TranslationManager.Instance.Translate("No").ToString();
            }
            else
            {
                this.m_OkCancel.Visibility = Visibility.Collapsed;
            }
            // Clears any answer left from an earlier use of the same control.
            this._mResult = MessageBoxResult.None;
        }

        /// <summary>
        /// The first button reports OK, or Yes when the type is eYesNo.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            this._mResult = MessageBoxResult.OK;
            if (this._m_DlgType == eDialogType.eYesNo)
            {
                this._mResult = MessageBoxResult.Yes;
            }
            this.CloseDlg();
        }

        /// <summary>
        /// The second button reports Cancel, or No when the type is eYesNo.
        /// </summary>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            this._mResult = MessageBoxResult.Cancel;
            if (this._m_DlgType == eDialogType.eYesNo)
            {
                this._mResult = MessageBoxResult.No;
            }
            this.CloseDlg();
        }
        /// <summary>
        /// A Popup host is hidden by clearing IsOpen, while a Window host is closed.
        /// </summary>
        private void CloseDlg()
        {
            if (this._parent != null)
            { 
                if (this._parent is Popup)
                {
                    (this._parent as Popup).IsOpen = false;
                }
                else if (this._parent is Window)
                {
                    (this._parent as Window).Close();
                }
            }
        }
        public MessageBoxResult GetDlgResult()
        {
            return this._mResult;
        }
    }
}
