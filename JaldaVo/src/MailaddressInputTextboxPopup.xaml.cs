using System.Windows;
using System.Windows.Controls;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    public class MailaddressInputTextboxPopup : TextboxPopup
    {
        protected UserContactsPopup _internalUserContactsPopup = null;

        public MailaddressInputTextboxPopup(TextBox referringTextBox, double dPlacementOffsH = 0, double dPlacementOffsV = 0,
            double dAdditionalW = 0, double dAdditionalH = 0) : base(referringTextBox, dPlacementOffsH, dPlacementOffsV, dAdditionalW, dAdditionalH)
        {
            // The contacts popup is attached to the inner edit box with a fixed offset, and it
            // calls back here when it closes.
            _internalUserContactsPopup = new UserContactsPopup(m_textbox, -10, 4);
            _internalUserContactsPopup.SetCloseCallback(new UserContactsPopup.DoCloseCallback(DoClose));
        }

        /// <summary>
        /// To be called before reference to this object would be release. Sets this object into state of waste for garbage collector.
        /// </summary>
        public void Detach()
        {
            _internalUserContactsPopup.Detach();
        }

        /// <summary>
        /// Should be initiated at app beginning or by login and logoff on app register
        /// </summary>
        public void LogonOrOff()
        {
            _internalUserContactsPopup.LogonOrOff();
        }

        /// <summary>
        /// Parses mail adresses for invalid adr.
        /// </summary>
        /// <returns></returns>
        public bool HasInvalidMailAdress()
        {
            if (_internalUserContactsPopup != null)
            {
                return _internalUserContactsPopup.HasInvalidMailAdress();
            }

            return false;
        }

        /// <summary>
        /// Opens a popup for mail adress editing at search mode.
        /// </summary>
        public override void OpenTextboxPopup()
        {
            base.OpenTextboxPopup();
            _internalUserContactsPopup.TextBoxOpened();
            Rect rect = GetTextBox().GetRectFromCharacterIndex(0);

            double dHeight = rect.Height;

            // adapt height of popup text box 
            double nMaxHeight = dHeight * 3;
            if (_referringTextBox != null)
            {
                nMaxHeight = _referringTextBox.ActualHeight;
            }

            if (_internalUserContactsPopup.GetAdressCount() > 0)
            {
                // With addresses present the box is six lines high plus 6 px; a single invalid
                // address keeps the height of the original box.
                nMaxHeight = dHeight * 6 + 6;
                if (_internalUserContactsPopup.GetAdressCount() == 1 && _internalUserContactsPopup.HasInvalidMailAdress())
                {
                    nMaxHeight = _referringTextBox.ActualHeight;
                }
            }
            SetTextboxHeight(nMaxHeight);

            ShowInfoHint(TranslationManager.Instance.Translate("mc.UploadInfoReceiver").ToString());

            // set selection to first invalid address in edit text
            _internalUserContactsPopup.SetMarkerToInvalidMailAdress();
        }

        protected override bool CanClose()
        {
            // When the contacts popup says the mouse has left, it is closed too so the normalized
            // text is written back before this popup closes.
            bool bCanClose = _internalUserContactsPopup.CanClose();
            if (bCanClose)
            {
                _internalUserContactsPopup.DoClose();
            }
            return bCanClose;
        }

        /// <summary>
        /// Close method for base class TextboxPopup.
        /// </summary>
        public void DoClose()
        {
            // A first close request shuts only an open suggestion popup; the edit popup closes
            // when no suggestions are showing.
            if (_internalUserContactsPopup.IsOpen)
            {
                _internalUserContactsPopup.DoClose();
            }
            else
            {
                CloseTextboxPopup();
            }
        }

        /// <summary>
        /// Should be called before leaving mail address edit mode. Is true if there is a selection box or enter at address end.
        /// </summary>
        /// <returns></returns>
        public bool MoveFocusOnClose()
        {
            return _internalUserContactsPopup.MoveFocusOnClose();
        }
    }
}
