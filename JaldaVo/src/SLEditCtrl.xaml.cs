/*
 * Wraps a text box and reports every text change to an SLAction built for this control. It also
 * offers setters for size, text, focus, selection and a multi-line mode. The box starts
 * single-line, with hidden scroll bars and vertically centred text.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo {
	public partial class SLEditCtrl : UserControl {
		/// <summary>
		/// Built around this control in the constructor; it receives "OnTextChanged" with the
		/// current text.
		/// </summary>
		public SLAction actH;

		public SLEditCtrl() {
			InitializeComponent();
			actH = new SLAction(this);
			m_EditText.AcceptsReturn = false;
			m_EditText.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			m_EditText.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			m_EditText.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
		}

		/// <summary>
		/// Control, grid and text box all get the same size, so the box fills the whole control.
		/// </summary>
		public void SetSizeGrid(int cx, int cy) {
			Width = cx;
			Height = cy;
			m_Grid.Width = Width;
			m_Grid.Height = Height;
			m_EditText.Width = m_Grid.Width;
			m_EditText.Height = m_Grid.Height;
		}

		public void SetText(string strText) {
			m_EditText.Text = strText;
		}

		public void SetEditFocussed() {
			m_EditText.Focus();
		}

		/// <summary>
		/// Enables Enter for new lines and automatic scroll bars, and aligns the text to the top
		/// with a small padding.
		/// </summary>
		public void SetEditMultiLine() {
			m_EditText.AcceptsReturn = true;
			m_EditText.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			m_EditText.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			m_EditText.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
			m_EditText.Padding = new Thickness(2, 2, 0, 0);
		}

		/// <summary>
		/// A negative start or length is ignored; there is no upper-bound check here.
		/// </summary>
		public void SetSel(int nStartChar, int nLength) {
			if (nStartChar >= 0 && nLength >= 0) {
				m_EditText.Select(nStartChar, nLength);
			}
		}

		public void SelectAll() {
			m_EditText.SelectAll();
		}

		/// <summary>
		/// Null text is passed to the action as an empty string.
		/// </summary>
		private void OnTextChanged(object sender, TextChangedEventArgs e) {
			string strText = (string.IsNullOrEmpty(m_EditText.Text) ? "" : m_EditText.Text);
			actH.Perform("OnTextChanged", strText);
		}
	}
}
