/*
 * A UserControl with five flag images for en, de, es, fr and it, in which the current language's
 * flag shows its "-active" picture. Clicking a flag goes through OnLanguageSelected, which reads
 * the code from the image's Tag and calls SetLanguage. When the language actually changes, it
 * raises LanguageSelectionPopup.LanguageSelectedEvent and closes the popup registered through
 * SetPopupToClose.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;



namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for LanguageSelection.xaml
    /// </summary>
    public partial class LanguageSelection : UserControl
    {
        /// <summary>
        /// Stays "en" until SetLanguage accepts another code. GetSelectedLanguage returns it.
        /// </summary>
        private string m_Language = "en";
        private LanguageSelectionPopup _closePopup = null;
        public LanguageSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the popup that closes after a selection. Without it, a selection still raises the
        /// event but closes nothing.
        /// </summary>
        public void SetPopupToClose(LanguageSelectionPopup popup)
        {
            this._closePopup = popup;
        }

        /// <summary>
        /// An exact, case-sensitive match against five lowercase codes, so "DE" and "en-US" are
        /// rejected.
        /// </summary>
        private bool IsValidLanguage(string sLang)
        {
            bool bRes = false;
            if (sLang == "de" || sLang == "en" ||
                sLang == "es" || sLang == "fr" || sLang == "it")
            {
                bRes = true;
            }
            return bRes;
        }
        /// <summary>
        /// Returns false and changes nothing for null, empty or unsupported codes. On success it
        /// first resets all five flags to their plain images and then switches only the chosen one
        /// to "-active", so exactly one flag is highlighted.
        /// </summary>
        public bool SetLanguage(string sLang)
        {
            if (string.IsNullOrEmpty(sLang))
            {
                return false;
            }
            bool bRes = IsValidLanguage(sLang);
            if (bRes)
            {
                m_Language = sLang;
                m_EN.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/en.png"));
                m_DE.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/de.png"));
                m_ES.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/es.png"));
                m_FR.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/fr.png"));
                m_IT.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/it.png"));
                switch (sLang)
                {
                    case "en":
                        m_EN.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/en-active.png"));
                        break;
                    case "de":
                        m_DE.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/de-active.png"));
                        break;
                    case "es":
                        m_ES.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/es-active.png"));
                        break;
                    case "fr":
                        m_FR.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/fr-active.png"));
                        break;
                    case "it":
                        m_IT.Source = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/MCEmail/Flags/it-active.png"));
                        break;
                }
            }
        
            return bRes;
        }

        public string GetSelectedLanguage()
        {
            return m_Language;
        }



        /// <summary>
        /// Raises the event from this control. It is registered as bubbling, so handlers up the
        /// tree run before the popup is closed.
        /// </summary>
        private void RaiseLanguageSelectedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(LanguageSelectionPopup.LanguageSelectedEvent);
            RaiseEvent(newEventArgs);
            if (this._closePopup != null)
            {
                this._closePopup.IsOpen = false; 
            }
        }

        public void OnLanguageSelected(object sender, RoutedEventArgs e)
        {
            // Only Image senders are handled, and their Tag is expected to carry the language
            // code.
            if (sender is Image)
            {
                string sOldLang = this.m_Language;
                if (this.SetLanguage((sender as Image).Tag.ToString()))
                {
                    // Clicking the flag that is already selected neither raises the event nor
                    // closes the popup.
                    if (this.m_Language != sOldLang)
                        RaiseLanguageSelectedEvent();
                }
            }
        }

    }
}
