using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives; // for class Popup
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// A popup with its own larger edit box laid over a text box of a dialog. The text is taken
    /// over on opening and written back on closing.
    /// </summary>
    public class TextboxPopup : Popup
    {
        protected TextBox m_textbox = null;
        protected TextBox _referringTextBox = null;

        private Border _border = null;
        private InfoHintPopup _infoHint = null;
        private double _dAdditionalW = 0;
        private double _dAdditionalH = 0;

        public TextboxPopup(TextBox referringTextBox, double dPlacementOffsH = 0, double dPlacementOffsV = 0,
            double dAdditionalW = 0, double dAdditionalH = 0)
        {
            _referringTextBox = referringTextBox;
            _dAdditionalW = dAdditionalW;
            _dAdditionalH = dAdditionalH;

            PlacementTarget = referringTextBox;
            HorizontalOffset = dPlacementOffsH;
            VerticalOffset = dPlacementOffsV;
            StaysOpen = true;

            m_textbox = new TextBox();
            m_textbox.AcceptsReturn = true;
            m_textbox.TextWrapping = TextWrapping.Wrap;
            m_textbox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            m_textbox.LostFocus += OnTextboxLostFocus;

            _border = new Border();
            _border.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
            _border.BorderThickness = new Thickness(1);
            _border.Child = m_textbox;
            Child = _border;
        }

        /// <summary>
        /// Opens the popup over the referring text box with a copy of its text and the caret at
        /// the end. When it is open already, the edited text stays.
        /// </summary>
        public virtual void OpenTextboxPopup()
        {
            if (!IsOpen)
            {
                m_textbox.Text = _referringTextBox.Text;
            }
            m_textbox.Width = _referringTextBox.ActualWidth + _dAdditionalW;
            m_textbox.Height = _referringTextBox.ActualHeight + _dAdditionalH;
            m_textbox.FontSize = _referringTextBox.FontSize;
            IsOpen = true;
            m_textbox.Focus();
            m_textbox.CaretIndex = m_textbox.Text.Length;
        }

        /// <summary>
        /// Writes the edited text back and closes the popup and its hint.
        /// </summary>
        public void CloseTextboxPopup()
        {
            if (_infoHint != null)
            {
                _infoHint.IsOpen = false;
            }
            if (IsOpen)
            {
                _referringTextBox.Text = m_textbox.Text;
                IsOpen = false;
            }
        }

        /// <summary>
        /// Asked when the edit box loses the focus; the popup closes when this is true.
        /// </summary>
        protected virtual bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Shows the hint beside the edit box; an empty text only closes it.
        /// </summary>
        public void ShowInfoHint(string sInfo)
        {
            if (_infoHint == null)
            {
                _infoHint = new InfoHintPopup();
            }
            // ShowInfo toggles, so an open hint is closed first
            _infoHint.IsOpen = false;
            if (!string.IsNullOrEmpty(sInfo))
            {
                _infoHint.ShowInfo(sInfo, m_textbox, m_textbox.ActualWidth + 10, -10);
            }
        }

        public void SetTextboxHeight(double dHeight)
        {
            m_textbox.Height = dHeight;
        }

        public void SetTextboxMargin(Thickness margin)
        {
            m_textbox.Margin = margin;
        }

        public void SetBgColor(byte a, byte r, byte g, byte b)
        {
            _border.Background = new SolidColorBrush(Color.FromArgb(a, r, g, b));
        }

        public TextBox GetTextBox()
        {
            return m_textbox;
        }

        private void OnTextboxLostFocus(object sender, RoutedEventArgs e)
        {
            if (IsOpen && CanClose())
            {
                CloseTextboxPopup();
            }
        }
    }
}
