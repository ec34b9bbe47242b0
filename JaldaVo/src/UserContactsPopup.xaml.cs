/*
 * Autocompletes mail addresses typed into a text box through a popup list. The constructor hooks
 * the text box's key, text and focus events. Each text change reparses the text into the address
 * list, takes the part of the address before the caret as the search term, and searches the local
 * contacts plus, when a user token exists, the transfer object's asynchronous autocomplete query.
 * The merged matches become selectable items that replace the address under the caret. Escape,
 * focus loss or a 250 ms mouse-position timer close the popup, and DoClose writes the normalized
 * list back and runs the registered callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives; // for class Popup
using System.Windows.Input;

namespace JaldaVo
{
	/// <summary>
	/// Interaction logic for UserContactsPopup.xaml
	/// </summary>
	public partial class UserContactsPopup : Popup
	{
		/// <summary>
		/// Term of the latest search. SearchContacts skips work when the term is unchanged, and
		/// after its await it drops results whose term is no longer the latest. It is reset to
		/// empty when nothing is found, so the same term can be searched again.
		/// </summary>
		private string _sLastSearched = "";
		/// <summary>
		/// Characters trimmed from the end of a search term or address string.
		/// </summary>
		private char[] _acSeparators = new char[] { ';', ' ', ',', '\r', '\n' };
		/// <summary>
		/// Parsed form of the text box text. Its positions (_nFromPos) are indices into the current
		/// text, so UpdateMailAdressList must run after every text change before positions are
		/// looked up.
		/// </summary>
		InputMailAdressList _adresses = new InputMailAdressList();
		public delegate void DoCloseCallback();
		/// <summary>
		/// Assigned on a worker thread by InitReceivers and null until that finishes, which is why
		/// SelectListItem and SearchContacts test it for null.
		/// </summary>
		ContactsList _contacts = null;
		TextBox _referringTextBox = null;
		double _dPlacementOffsH = 0;
		double _dPlacementOffsV = 0;
		/// <summary>
		/// Started when SearchContacts opens the popup and stopped in DoClose. Each tick asks
		/// CanClose whether the mouse has left the area around the text box.
		/// </summary>
		System.Windows.Forms.Timer _timerTestClose = new System.Windows.Forms.Timer();
		/// <summary>
		/// Mouse position recorded by CanClose. (0,0) means not yet recorded; until the mouse moves
		/// away from the recorded point, CanClose refuses to close.
		/// </summary>
		Point _ptInitialMousePos = new Point(0, 0);
		/// <summary>
		/// Highlighted list item, or null. The key handlers only act on the list for Up, Down and
		/// Return when this is set.
		/// </summary>
		ContactListItem _SelectedListItem = null;

		/// <summary>
		/// Caret position of the last search. OnPreviewKeyDown puts the caret back here on Up or
		/// Down, so list navigation does not move the caret.
		/// </summary>
		int _nLastEditPos = 0;
		/// <summary>
		/// True while ReplaceMailAddress rewrites the text, so OnTextChanged ignores the text
		/// changes it causes.
		/// </summary>
		bool _bIgnoreTextChange = false;
		/// <summary>
		/// Token from MCLogHelper, passed to the autocomplete query.
		/// </summary>
		private string _sUserToken = "";
		/// <summary>
		/// Non-null only while a user token exists. It decides whether remote autocomplete runs and
		/// limits which items show a delete option.
		/// </summary>
		private MCMailTransfer _trans = null;

		/// <summary>
		/// Run by DoClose after the text is written back, but only while a text box is still
		/// attached.
		/// </summary>
		public DoCloseCallback m_pDoCloseCallback = null;

		/// <summary>
		/// When true, CanClose and OnLostFocus write trace lines.
		/// </summary>
		public bool _bDoTrace = false;

		/// <summary>
		/// Set after keyboard navigation so that the next MouseEnter on an item does not move the
		/// selection. That MouseEnter clears it again.
		/// </summary>
		public bool _bIgnoreMouseEnter = false;
		/// <summary>
		/// Set when choosing a contact completes a single valid address, or when Return is pressed
		/// with the popup closed. TextBoxOpened resets it, and MoveFocusOnClose reports it.
		/// </summary>
		private bool _bMoveFocusOnClose = false;

		/// <summary>
		/// Stores the placement offsets and hooks the text box events only when a text box is
		/// given. Every exception is swallowed, so a failure can leave the object partly set up.
		/// </summary>
		public UserContactsPopup(TextBox referringTextBox, double dPlacementOffsH = 0, double dPlacementOffsV = 0)
		{
			try
			{
				_dPlacementOffsH = dPlacementOffsH;
				_dPlacementOffsV = dPlacementOffsV;

				// Must run before anything touches the named list, scroller or grid elements.
				InitializeComponent();

				if (referringTextBox != null)
				{
					_referringTextBox = referringTextBox;
					// Both key phases are used. PreviewKeyDown stops caret movement and edits the
					// text on Return. KeyUp moves the list selection and accepts items.
					_referringTextBox.KeyUp += OnKeyUp;
					_referringTextBox.PreviewKeyDown += OnPreviewKeyDown;
					_referringTextBox.TextChanged += OnTextChanged;
					_referringTextBox.LostFocus += OnLostFocus;
					// The close-test timer is only wired up when there is a text box to measure
					// the mouse against.
					_timerTestClose.Tick += timerTestClose_Tick;
					_timerTestClose.Interval = 250;
				}

				// The contact list is built off the UI thread. _contacts becomes non-null only
				// when the work is done.
				System.ComponentModel.BackgroundWorker init = new System.ComponentModel.BackgroundWorker();
				init.DoWork += new System.ComponentModel.DoWorkEventHandler(InitReceivers);
				init.RunWorkerAsync();

				// Fetches the token now, so remote autocomplete is available from the first
				// search.
				LogonOrOff();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Is called when popup is opended. Initializes popup state.
		/// </summary>
		public void TextBoxOpened()
		{
			// Resets per-session state when the outer popup opens.
			_bMoveFocusOnClose = false;
			// Reparses the whole text, with -1 as the edit position.
			_adresses.UpdateMailAdressList(_referringTextBox.Text, -1);
			if (_adresses.Count() > 0)
			{
				// Examines the last address to decide whether the caret starts a new entry.
				InputMailAdress adress = _adresses.GetAdressAt(_adresses.Count() - 1);
				if (adress != null)
				{
					// Taken before the text is rewritten. It decides whether the caret goes to the
					// end.
					InputMailAdress invalidMailAdress = _adresses.GetFirstInvalidAdr();
					// After a valid last address, trailing separators are trimmed and "; \n" is
					// appended. For example, "a, " becomes "a; \n". Assigning Text raises
					// TextChanged, so OnTextChanged reparses the list.
					if (adress._bIsValid)
					{
						_referringTextBox.Text = _adresses.TrimEndChar(_referringTextBox.Text, _acSeparators);
						_referringTextBox.Text += "; \n";
						if (invalidMailAdress == null)
						{
							// The caret goes to the end only when no address is invalid. Otherwise
							// the invalid address is selected below.
							_referringTextBox.SelectionStart = _referringTextBox.Text.Length;
							_referringTextBox.SelectionLength = 0;
							_referringTextBox.CaretIndex = _referringTextBox.SelectionStart;
						}
					}

					// An invalid address, if one exists, is selected so the user can correct it
					// first.
					adress = _adresses.GetFirstInvalidAdr();
					if (adress != null)
					{
						_referringTextBox.SelectionStart = adress._nFromPos;
						_referringTextBox.SelectionLength = adress._sMailAdress.Length;
						_referringTextBox.CaretIndex = _referringTextBox.SelectionStart;
					}
				}
			}
			// Clears the mouse reference, so CanClose records a new starting position.
			_ptInitialMousePos = new Point(0, 0);
		}

		/// <summary>
		/// Sets close callback
		/// </summary>
		/// <param name="pCallback"></param>
		public void SetCloseCallback(DoCloseCallback pCallback)
		{
			m_pDoCloseCallback = pCallback;
		}

		/// <summary>
		/// Return count of mail adresses
		/// </summary>
		/// <returns></returns>
		public int GetAdressCount()
		{
			// Returns 0 when the list is missing.
			int nRetVal = 0;
			if (_adresses != null)
			{
				nRetVal = _adresses.Count();
			}
			return nRetVal;
		}

		/// <summary>
		/// To be called before reference to this object is released. Sets this object into state of waste for garbage collector.
		/// </summary>
		public void Detach()
		{
			// Unhooks the text box events so the text box no longer calls this popup, clears the
			// items, drops the text box and forces a garbage collection. A second call, or a popup
			// built without a text box, throws on the unhook; the catch absorbs it.
			try
			{
				_referringTextBox.KeyUp -= OnKeyUp;
				_referringTextBox.PreviewKeyDown -= OnPreviewKeyDown;
				_referringTextBox.TextChanged -= OnTextChanged;
				_referringTextBox.LostFocus -= OnLostFocus;
				m_ContactsList.Children.RemoveRange(0, m_ContactsList.Children.Count);
				_referringTextBox = null;
				GC.Collect();
			}
			catch (Exception e)
			{
				// The exception is swallowed; its message is only kept in a local.
				string sError = e.Message;
			}
		}

		/// <summary>
		/// Creating of MailContactReceiver
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void InitReceivers(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Built into a local and then assigned, so _contacts never refers to a partly built
			// list.
			ContactsList contacts = new ContactsList();
			_contacts = contacts;
		}

		/// <summary>
		/// Gets the user token and creates or releases the mail transfer
		/// </summary>
		public void LogonOrOff()
		{
			// An empty token drops the transfer object. A non-empty token keeps any existing one,
			// so repeated logons do not create new ones.
			MCLogHelper helper = new MCLogHelper();
			_sUserToken = helper.GetMCUserToken();
			if (!string.IsNullOrEmpty(_sUserToken))
			{
				if (_trans == null)
				{
					_trans = new MCMailTransfer();
				}
			}
			else
			{
				_trans = null;
			}
		}

		/// <summary>
		/// Adds a list item, used for contacts list or selectable item
		/// </summary>
		/// <param name="sMailContact"></param>
		/// <returns></returns>
		private ContactListItem AddListItem(string sMailContact)
		{
			// Each item gets MouseDown (select, delete or accept) and MouseEnter (hover highlight)
			// and is appended in result order.
			ContactListItem listItem = new ContactListItem(sMailContact);
			listItem.MouseDown += ListItem_MouseDown;
			listItem.MouseEnter += ListItem_MouseEnter;
			m_ContactsList.Children.Add(listItem);
			return listItem;
		}

		/// <summary>
		/// Gets the list item before argument
		/// </summary>
		/// <param name="itemCurrent"></param>
		/// <returns></returns>
		private ContactListItem GetPreviousItem(ContactListItem itemCurrent)
		{
			// Linear scan keeping the previous child. For [A,B,C], B gives A. A, or an item not in
			// the list, gives null.
			ContactListItem item = null;
			ContactListItem itemPrev = null;
			foreach (ContactListItem child in m_ContactsList.Children)
			{
				if (child == itemCurrent)
				{
					item = itemPrev;
					break;
				}
				itemPrev = child;
			}
			return item;
		}

		/// <summary>
		/// Gets the list item after argument
		/// </summary>
		/// <param name="itemCurrent"></param>
		/// <returns></returns>
		private ContactListItem GetNextItem(ContactListItem itemCurrent)
		{
			// Returns the child after the match. For [A,B,C], B gives C. C, or an item not in the
			// list, gives null.
			ContactListItem item = null;
			bool bFound = false;
			foreach (ContactListItem child in m_ContactsList.Children)
			{
				if (bFound)
				{
					item = child;
					break;
				}
				if (child == itemCurrent)
				{
					bFound = true;
				}
			}
			return item;
		}

		/// <summary>
		/// Sets selction state of a given list item
		/// </summary>
		/// <param name="item"></param>
		private void SelectListItem(ContactListItem item)
		{
			// Only one item is highlighted at a time; the previous one is always deselected first.
			if (_SelectedListItem != null)
			{
				_SelectedListItem.DeselectItem();
			}

			if (item != null)
			{
				// With no transfer object every item can be deleted. Otherwise only items that map
				// to a local contact address can be, so remote-only suggestions get no delete
				// option.
				bool bCanDelete = ((_trans != null) ? false : true);
				if (!bCanDelete)
				{
					string sMailContact = item.GetMailContact();
					string sMailAdress = "";
					if ((_contacts != null) && _contacts.GetMailAdrFromContact(sMailContact, out sMailAdress))
					{
						bCanDelete = true;
					}
				}
				item.SelectItem(bCanDelete);
			}
			// A null item clears the selection.
			_SelectedListItem = item;
		}


		/// <summary>
		/// Scrolls at most one line per call, toward an item that is hidden or barely visible.
		/// </summary>
		private void EnsureVisibleListItem(ContactListItem item)
		{
			if (item == null)
			{
				return;
			}

			// Item bounds in scroller coordinates, intersected with the scroller's visible area.
			Rect rect = item.TransformToAncestor(m_ContactListScroller).TransformBounds(new Rect(new Point(0, 0), item.RenderSize));
			Rect result = Rect.Intersect(new Rect(new Point(0, 0), m_ContactListScroller.RenderSize), rect);

			// Item fully outside the view: scroll up when its top is above the viewport, otherwise
			// scroll down.
			if (result == Rect.Empty)
			{
				string sScrollDirection = "LineUp";
				if (rect.Top < 0)
				{
					sScrollDirection = "LineDown";
				}
				Trace.WriteLine(string.Format("UserContactsPopup EnsureVisibleListItem - Rect.Top={0}, ScrollDirection={1}", rect.Top, sScrollDirection));
				if (rect.Top < 0)
				{
					m_ContactListScroller.LineUp();
				}
				else
				{
					m_ContactListScroller.LineDown();
				}
			}
			else
			{
				// Item partly visible with under 21 px showing: scroll one line the same way.
				if (result.Height < 21)
				{
					string sScrollDirection = "LineUp";
					if (rect.Top < 0)
					{
						sScrollDirection = "LineDown";
					}
					Trace.WriteLine(string.Format("UserContactsPopup EnsureVisibleListItem result not empty, Result.Top={0}, Result.Height={1}, Rect.Top={2}, Rect.Height={3}, ScrollDirection={4}", result.Top, result.Height, rect.Top, rect.Height, sScrollDirection));
					if (rect.Top < 0)
					{
						m_ContactListScroller.LineUp();
					}
					else
					{
						m_ContactListScroller.LineDown();
					}
				}
			}
		}

		/// <summary>
		/// Event handler for mouse click on contact list item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListItem_MouseDown(object sender, RoutedEventArgs e)
		{
			// Mouse click on a list item.
			FrameworkElement element = sender as FrameworkElement;
			if (element is ContactListItem)
			{
				ContactListItem item = element as ContactListItem;
				SelectListItem(item);
				_SelectedListItem = item;
				// A click on the image named "Del" deletes the contact. Any other click accepts
				// the item as the address under the caret.
				if (e.OriginalSource is Image)
				{
					if ((e.OriginalSource as Image).Name == "Del")
					{
						DeleteListItem(item);
						return;
					}
				}
				else
				{
					ReplaceMailAddress(_SelectedListItem.GetMailContact());

					// When the text now holds exactly one address and it is valid, entry is
					// complete: close the popup and ask the caller to move focus.
					if ((_adresses.Count() == 1) && (HasInvalidMailAdress() == false))
					{
						_bMoveFocusOnClose = true;
						DoClose();
					}
				}
			}
		}

		/// <summary>
		/// Deletes one item from m_ContactsList
		/// </summary>
		/// <param name="item"></param>
		private void DeleteListItem(ContactListItem item)
		{
			// Removes the contact from the contact store and then from the list. Failures, such as
			// _contacts still being null, are swallowed.
			try
			{
				string sMailContact = item.GetMailContact();
				_contacts.DeleteContact(sMailContact);
				m_ContactsList.Children.Remove(item);
			}
			catch (Exception e)
			{
				string sError = e.Message;
			}
		}

		/// <summary>
		/// Event handler for mouse entering contact list item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void ListItem_MouseEnter(object sender, RoutedEventArgs e)
		{
			// Hover selects the item unless keyboard navigation has just armed _bIgnoreMouseEnter,
			// which this event then consumes.
			FrameworkElement element = sender as FrameworkElement;
			if (element is ContactListItem)
			{
				if (_bIgnoreMouseEnter == false)
				{
					ContactListItem item = element as ContactListItem;
					SelectListItem(item);
				}
				else
				{
					_bIgnoreMouseEnter = false;
				}
			}
		}

		/// <summary>
		/// Event handler for losing focus of textbox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnLostFocus(object sender, RoutedEventArgs e)
		{
			// Losing focus closes only when the mouse is outside the area, so clicking into the
			// list does not close the popup.
			if (_bDoTrace)
				Trace.WriteLine(string.Format("UserContactsPopup OnLostFocus"));

			if (CanClose())
			{
				DoClose();
			}
		}

		/// <summary>
		/// Checks if mouse is outside a border around textbox and contact list
		/// </summary>
		/// <returns></returns>
		public bool CanClose()
		{
			// Returns true (may close) only when the mouse is outside an enlarged box around the
			// text box and not over the open list. With no text box, closing is always allowed.
			if (_referringTextBox == null)
			{
				return true;
			}
			bool isOutside = false;
			string sTrace = "";
			Thickness marginBorderOutside = _referringTextBox.Margin;
			// Mouse position relative to the text box's top-left corner.
			Point pt = Mouse.GetPosition(_referringTextBox);

			// eliminate first call at app startup
			if ((_ptInitialMousePos.X == 0) && (_ptInitialMousePos.Y == 0))
			{
				// The first call only records the position and refuses to close.
				_ptInitialMousePos = pt;
				return false;
			}
			else
			{
				// If the mouse has not moved since it was recorded, there is no evidence the user
				// left.
				if (pt == _ptInitialMousePos) // still there, no outside mouse 
				{
					return false;
				}
			}

			// Thickness is a struct, so enlarging this copy of the margin leaves the text box
			// unchanged.
			PointsToPixConverter ptp = new PointsToPixConverter();
			// Near the top (pt.Y < 100) the right margin grows by a fixed 100 px; elsewhere it
			// grows by 20 points converted to pixels. If that conversion gave 27 px on a 300 px
			// wide box with a zero margin, pt.X = 330 would count as outside.
			if (pt.Y < 100)
			{
				// eliminate some outside mouse screen to move to the popup list
				marginBorderOutside.Right = marginBorderOutside.Right + 100;
			}
			else
			{
				marginBorderOutside.Right = marginBorderOutside.Right + ptp.PointsToPixels(20, PointsToPixConverter.LengthDirection.Horizontal);
			}
			// Left gains 150 points and top and bottom 20 points each, all converted to pixels.
			marginBorderOutside.Left = marginBorderOutside.Left + ptp.PointsToPixels(150, PointsToPixConverter.LengthDirection.Horizontal);
			marginBorderOutside.Top = marginBorderOutside.Top + ptp.PointsToPixels(20, PointsToPixConverter.LengthDirection.Vertical);
			marginBorderOutside.Bottom = marginBorderOutside.Bottom + ptp.PointsToPixels(20, PointsToPixConverter.LengthDirection.Vertical);

			if ((pt.X < (0 - marginBorderOutside.Left))
				|| (pt.Y < (0 - marginBorderOutside.Top))
				|| (pt.X > _referringTextBox.ActualWidth + marginBorderOutside.Right)
				|| (pt.Y > _referringTextBox.ActualHeight + marginBorderOutside.Bottom))
			{
				isOutside = true;
				// Even outside the box, a mouse over the visible list keeps the popup open. The
				// tolerance is 10 px to the right (20 px when the vertical scrollbar shows) and 5
				// px below.
				if (IsOpen)
				{
					// hm, may be mouse is outside borders but the popup list is open, so may be user 
					// is selecting an item from popup list
					if (m_ContactsList.Visibility == System.Windows.Visibility.Visible)
					{
						Point pt2 = Mouse.GetPosition(m_ContactsList);
						double dCorrectionPx = 10.0;
						if (m_ContactListScroller.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
						{
							dCorrectionPx += 10.0; // Scrollbar width
						}
						if ((pt2.X >= 0) && (pt2.Y >= 0) && (pt2.X <= (m_ContactsList.ActualWidth + dCorrectionPx)) && (pt2.Y <= (m_ContactsList.ActualHeight + 5)))
						{
							if (_bDoTrace)
								sTrace = string.Format("UserContactsPopup Mouse on open selection list pt2.X={0}, pt2.Y={1}", pt2.X, pt2.Y);

							isOutside = false;
						}
					}
				}
				if (_bDoTrace)
					sTrace = string.Format("UserContactsPopup CanClose close by position pt.X={0}, pt.Y={1}", pt.X, pt.Y);
			}
			else
			{
				if (_bDoTrace)
				{
					string sSelected = (_SelectedListItem != null) ? "true" : "false";
					string sVisible = (m_ContactsList.Visibility == System.Windows.Visibility.Visible) ? "Visible" : "not visible";
					string sIsOpen = (IsOpen) ? "true" : "false";

					sTrace = string.Format("UserContacts CanClose false pt.X={0}, pt.Y={1}, SelectedListItem={2}, ContactListCount={3}, ContactListVisible={4}, IsOpen={5}", pt.X, pt.Y, sSelected, m_ContactsList.Children.Count, sVisible, sIsOpen);
				}
				isOutside = false;
			}

			// The trace message is built in the branches above and written once here.
			if ((string.IsNullOrEmpty(sTrace) == false) && _bDoTrace)
			{
				Trace.WriteLine(sTrace);
			}
			return isOutside;
		}

		/// <summary>
		/// Closes the popup list and writes the normalized address list to the text box
		/// </summary>
		public void DoClose()
		{
			// The timer is stopped first so a tick cannot call DoClose again while it runs.
			_timerTestClose.Stop();

			// close popoup list
			if (IsOpen == true)
			{
				IsOpen = false;
			}

			// replace address list with adress list from text box
			if (_referringTextBox != null)
			{
				// The text box gets the normalized address string without its trailing separators.
				string sAdr = _adresses.GetNormalizedAddressString();
				sAdr = _adresses.TrimEndChar(sAdr, _acSeparators);
				_referringTextBox.Text = sAdr;

				if (m_pDoCloseCallback != null)
				{
					// The callback runs only while a text box is attached. The registered callback
					// closes the outer text box popup once this list is closed.
					m_pDoCloseCallback();
				}
			}
		}

		/// <summary>
		/// Parses mail adresses for invalid adr.
		/// </summary>
		/// <returns></returns>
		public bool HasInvalidMailAdress()
		{
			// Reflects the last parse, not any text typed since.
			if (_adresses.GetFirstInvalidAdr() != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets selection marker to the first invalid mail adress.
		/// </summary>
		public void SetMarkerToInvalidMailAdress()
		{
			// Selects the first invalid address without moving the caret separately. Nothing
			// changes when every address is valid.
			InputMailAdress invalidMailAdress = _adresses.GetFirstInvalidAdr();
			if (invalidMailAdress != null)
			{
				_referringTextBox.SelectionStart = invalidMailAdress._nFromPos;
				_referringTextBox.SelectionLength = invalidMailAdress._sMailAdress.Length;
			}
		}

		/// <summary>
		/// Event handler for close test timer
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void timerTestClose_Tick(object sender, EventArgs e)
		{
			// Periodic close check while the popup is open.
			if (CanClose() == true)
			{
				DoClose();
			}
		}

		/// <summary>
		/// Event handler for keys, KeyDown isn't enough, but KeyUp for intercept/inhibit enter, up and down
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// While the list has a selected item, Up and Down are swallowed and the caret is put
			// back, so the text box does not change lines. OnKeyUp then moves the selection.
			if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
			{
				if (m_ContactsList.Children.Count > 0 && _SelectedListItem != null)
				{
					_referringTextBox.CaretIndex = _nLastEditPos;
					e.Handled = true;
				}
			}
			else if (e.Key == System.Windows.Input.Key.Return)
			{
				if ((m_ContactsList.Children.Count < 1) && (_SelectedListItem == null))
				{
					// Return in an empty box just closes.
					if (_referringTextBox.Text.Length == 0)
					{
						e.Handled = true;
						DoClose();
					}
					else
					{
						// Address containing the character before the caret.
						InputMailAdress adressFromPos = _adresses.GetMailAdrFromPos(_referringTextBox.SelectionStart - 1);
						// Caret at the very end after a newline: Return adds no blank line, and
						// closes when the address at the caret is valid.
						if ((_referringTextBox.SelectionStart == _referringTextBox.Text.Length) && (_referringTextBox.Text.Length > 0))
						{
							if (_referringTextBox.Text[_referringTextBox.Text.Length - 1] == '\n')
							{
								e.Handled = true;
								if ((adressFromPos != null) && adressFromPos._bIsValid)
								{
									DoClose();
									return;
								}
							}
						}

						// A valid address at the caret. Return either completes the line or moves
						// the caret past the address.
						if ((adressFromPos != null) && adressFromPos._bIsValid)
						{
							// Caret at or past the address end. If the address does not end in
							// '\n', one is inserted there and the selection length is kept. For
							// example, an address at 0 with length 7 and the caret at 7 gets "\n"
							// at index 7, and the caret moves to 8.
							if (_referringTextBox.SelectionStart >= (adressFromPos._nFromPos + adressFromPos._sMailAdress.Length))
							{
								int nBackupLenSelection = _referringTextBox.SelectionLength;
								if (adressFromPos._sMailAdress[adressFromPos._sMailAdress.Length - 1] != '\n')
								{
									string sLeadPart = _referringTextBox.Text.Substring(0, adressFromPos._nFromPos + adressFromPos._sMailAdress.Length);
									string sNeutral = "\n";
									string sTrailPart = _referringTextBox.Text.Substring(adressFromPos._nFromPos + adressFromPos._sMailAdress.Length);
									_referringTextBox.Text = sLeadPart + sNeutral + sTrailPart;
									_referringTextBox.SelectionStart = sLeadPart.Length + sNeutral.Length;
									_referringTextBox.SelectionLength = nBackupLenSelection;
									e.Handled = true;
								}
								else
								{
									string sLeadPart = _referringTextBox.Text.Substring(0, adressFromPos._nFromPos + adressFromPos._sMailAdress.Length);
									string sTrailPart = "";

									InputMailAdress nextMailAdr = _adresses.GetNextAdrFromPos(_referringTextBox.SelectionStart - 1);
									if (nextMailAdr != null)
									{
										sTrailPart = _referringTextBox.Text.Substring(nextMailAdr._nFromPos);
										if ((nBackupLenSelection > 0) && (nextMailAdr._nFromPos == _referringTextBox.SelectionStart))
										{
											sTrailPart = _referringTextBox.Text.Substring(nextMailAdr._nFromPos + nextMailAdr._sMailAdress.Length);
										}
									}
									_referringTextBox.Text = sLeadPart + sTrailPart;
									_referringTextBox.SelectionStart = _referringTextBox.Text.Length;
									_referringTextBox.SelectionLength = 0;
									_referringTextBox.CaretIndex = _referringTextBox.SelectionStart;

									e.Handled = true;
								}
							}
							else
							{
								// Caret inside the address: move it to the address end first.
								int nPosBackup = _referringTextBox.SelectionStart;
								_referringTextBox.SelectionStart = adressFromPos._nFromPos + adressFromPos._sMailAdress.Length;
								_referringTextBox.SelectionLength = 0;
								_referringTextBox.CaretIndex = adressFromPos._nFromPos + adressFromPos._sMailAdress.Length;

								#region Check if [backspace] at the beginning of the next mail adress has inserted a '\n'

								// No trailing newline yet: the key is not marked handled, so the
								// text box itself inserts the newline at the address end.
								if (adressFromPos._sMailAdress[adressFromPos._sMailAdress.Length - 1] != '\n')
								{
									e.Handled = false;
									return;
								}

								// The next valid address starts one past the old caret. A double
								// newline there swallows the key; otherwise a newline is inserted
								// before that address.
								InputMailAdress nextMailAdr = _adresses.GetNextAdrFromPos(_referringTextBox.SelectionStart - 1);
								if ((nextMailAdr != null) && nextMailAdr._bIsValid && (nextMailAdr._nFromPos == (nPosBackup + 1)))
								{
									if ((_referringTextBox.Text[nPosBackup] == '\n') && (_referringTextBox.Text[nPosBackup - 1] == '\n'))
									{
										e.Handled = true;
										return;
									}

									int nSelectionStart = nextMailAdr._nFromPos;
									string sLeadPart = _referringTextBox.Text.Substring(0, nextMailAdr._nFromPos);
									string sNeutral = "\n";
									string sTrailPart = _referringTextBox.Text.Substring(nextMailAdr._nFromPos);
									_referringTextBox.Text = sLeadPart + sNeutral + sTrailPart;
									_referringTextBox.SelectionStart = nSelectionStart;
									_referringTextBox.SelectionLength = 0;
									_referringTextBox.CaretIndex = nSelectionStart;
								}
								#endregion


								e.Handled = true;
							}
						}
						else
						{
							// An invalid address at the caret. Return deletes it if exactly it is
							// selected, and otherwise selects it (only if it lies within the
							// text).
							if ((adressFromPos != null) && (adressFromPos._bIsValid == false))
							{
								if ((_referringTextBox.SelectionStart == adressFromPos._nFromPos) && (_referringTextBox.SelectionLength == adressFromPos._sMailAdress.Length))
								{
									string sLeadPart = _referringTextBox.Text.Substring(0, adressFromPos._nFromPos);
									string sTrailPart = _referringTextBox.Text.Substring(adressFromPos._nFromPos + adressFromPos._sMailAdress.Length);
									_referringTextBox.Text = sLeadPart + sTrailPart;
								}
								else
								{
									if ((adressFromPos._nFromPos + adressFromPos._sMailAdress.Length) <= _referringTextBox.Text.Length)
									{
										_referringTextBox.Select(adressFromPos._nFromPos, adressFromPos._sMailAdress.Length);
									}
								}
								e.Handled = true;
							}
							else
							{
								// No address at the caret but a selection exists: Return deletes
								// the selected text.
								if ((adressFromPos == null) && (_referringTextBox.SelectionLength > 0))
								{
									string sLeadPart = _referringTextBox.Text.Substring(0, _referringTextBox.SelectionStart);
									string sTrailPart = _referringTextBox.Text.Substring(_referringTextBox.SelectionStart + _referringTextBox.SelectionLength);
									_referringTextBox.Text = sLeadPart + sTrailPart;
									e.Handled = true;
								}
							}
						}
					}
				} // enter in contacts
			}
		}

		/// <summary>
		/// Event handler for keys, KeyDown isn't enough, but KeyUp for intercept/inhibit enter
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Escape first empties a showing list; only when no list was showing does it close.
			// The first press hides suggestions and the second press closes.
			if (e.Key == System.Windows.Input.Key.Escape)
			{
				bool bNotYet = (IsOpen && (m_ContactsList.Visibility == System.Windows.Visibility.Visible) && (m_ContactsList.Children.Count > 0));
				SearchContacts("", -1); // void list
				if (bNotYet == false)
				{
					DoClose();
				}
			}
			else if (e.Key == System.Windows.Input.Key.Return)
			{
				if (m_ContactsList.Children.Count > 0)
				{
					if (_SelectedListItem != null)
					{
						ReplaceMailAddress(_SelectedListItem.GetMailContact());

						if ((_adresses.Count() == 1) && (HasInvalidMailAdress() == false))
						{
							_bMoveFocusOnClose = true;
							DoClose();
						}
					}
					e.Handled = true;
				}
				else
				{
					if (IsOpen == false)
					{
						_bMoveFocusOnClose = true;
					}
				}
			}
			else if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
			{
				if (m_ContactsList.Children.Count > 0 && _SelectedListItem != null)
				{
					ContactListItem nextItem = null;
					if (e.Key == System.Windows.Input.Key.Up)
					{
						nextItem = GetPreviousItem(_SelectedListItem);
					}
					else
					{
						nextItem = GetNextItem(_SelectedListItem);
					}

					if (nextItem != null)
					{
						SelectListItem(nextItem);
						// Keeps the item under a resting pointer from taking the selection back.
						_bIgnoreMouseEnter = true; // don't select under mouse pointer
						EnsureVisibleListItem(nextItem);
						e.Handled = true;
					}
				}
			}
		}

		/// <summary>
		/// Event handler for textbox text change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// Skips changes made by ReplaceMailAddress.
			if (_bIgnoreTextChange)
			{
				return;
			}

			// Looked up before the list is reparsed, so positions still refer to the previous
			// parse.
			InputMailAdress adress = _adresses.GetMailAdrFromPos(_referringTextBox.SelectionStart);
			// Backspace or Delete held: the character before the caret decides which address was
			// edited.
			if (Keyboard.IsKeyDown(System.Windows.Input.Key.Back) || Keyboard.IsKeyDown(System.Windows.Input.Key.Delete))
			{
				adress = _adresses.GetMailAdrFromPos(_referringTextBox.SelectionStart - 1);
				// Deletion at or past the first _nLen characters of the old address: reparse, then
				// compare the old and new forms of that address.
				if ((adress != null) && (_referringTextBox.SelectionStart >= (adress._nFromPos + adress._nLen)))
				{
					// selection is in an address
					_adresses.UpdateMailAdressList(_referringTextBox.Text, _referringTextBox.SelectionStart - 1);
					// now seletion may be at a end of a longer address and we have removed one char

					InputMailAdress checkAdress = _adresses.GetMailAdrFromPos(_referringTextBox.SelectionStart - 1);
					if (checkAdress != null)
					{
						// The new form keeps the old first _nLen characters but is shorter. If it
						// is exactly _nLen long and the caret is not at the end, the address is
						// removed through ReplaceMailAddress (only while suggestions are shown).
						// If it is one character longer, it is selected.
						if ((adress._sMailAdress.Substring(0, adress._nLen) == checkAdress._sMailAdress.Substring(0, adress._nLen)) && (checkAdress._sMailAdress.Length < adress._sMailAdress.Length))
						{
							if ((checkAdress._sMailAdress.Length == checkAdress._nLen) && (_referringTextBox.SelectionStart < _referringTextBox.Text.Length))
							{
								ReplaceMailAddress("");
							}
							if (checkAdress._sMailAdress.Length == checkAdress._nLen + 1)
							{
								_referringTextBox.SelectionStart = checkAdress._nFromPos;
								_referringTextBox.SelectionLength = checkAdress._sMailAdress.Length;
							}
						}
					}

					// search after modifivied by [Backspace] or [Delete]
					SearchContacts(_referringTextBox.Text, _referringTextBox.SelectionStart);
					return;
				}
			}

			// Normal typing: reparse around the caret and search with the current caret position.
			_adresses.UpdateMailAdressList(_referringTextBox.Text, _referringTextBox.SelectionStart - 1);

			string sSearch = _referringTextBox.Text;
			SearchContacts(sSearch, _referringTextBox.SelectionStart);
		}

		/// <summary>
		/// Makes search, set found contacts to contact list, adapts look of popup and contact list.
		/// </summary>
		/// <param name="sContacts"></param>
		/// <param name="nCurrentPos"></param>
		private async void SearchContacts(string sContacts, int nCurrentPos)
		{
			// controll vertical popup position
			if (IsOpen == false)
			{
				// First open: anchor to the text box, apply the offsets and start the close-test
				// timer.
				PlacementTarget = _referringTextBox;
				HorizontalOffset = _dPlacementOffsH;
				VerticalOffset = _dPlacementOffsV;

				IsOpen = true;
				_timerTestClose.Start();
			}

			// adapt vertical popup position to current line
			double dPlacementOffsV = _dPlacementOffsV - _referringTextBox.ActualHeight;
			// add line pixels
			Rect rect = _referringTextBox.GetRectFromCharacterIndex(((nCurrentPos > -1) ? nCurrentPos : 0));
			// Moves the popup down to the caret's line: (line index + 1) × line height, capped at
			// the box height. With offset 4, box height 60, line index 1 and line height 16: 4 −
			// 60 + 32 = −24.
			double dLinePx = ((_referringTextBox.GetLineIndexFromCharacterIndex(((nCurrentPos > -1) ? nCurrentPos : 0))) + 1) * rect.Height;
			dLinePx = Math.Min(dLinePx, _referringTextBox.ActualHeight);
			dPlacementOffsV = dPlacementOffsV + dLinePx;
			VerticalOffset = dPlacementOffsV;

			string sSearch = "";
			List<string> lstFoundContacts = null;
			try
			{
				// The term comes from the address containing the character before the caret.
				InputMailAdress adress = _adresses.GetMailAdrFromPos(nCurrentPos - 1);
				if (adress != null)
				{
					int nSelectionStart = nCurrentPos - 1;
					// Only when that character lies within the first _nLen characters. The term is
					// the address text up to the caret. For example, an address at 10 with the
					// caret at 13 gives its first 3 characters, minus trailing separators.
					if ((nSelectionStart >= adress._nFromPos) && (nSelectionStart < (adress._nFromPos + adress._nLen)))
					{
						int nLen = nSelectionStart - adress._nFromPos + 1;
						sSearch = adress._sMailAdress.Substring(0, nLen);
						sSearch = _adresses.TrimEndChar(sSearch, _acSeparators);
					}
				}

				// remember last edit pos for up and down key pressed
				_nLastEditPos = nCurrentPos;

				// search contacts
				if (sSearch == _sLastSearched)
				{
					// An unchanged term leaves the current list as it is. _nLastEditPos has
					// already been updated.
					return;
				}
				// Stored before the await, so a later keystroke overwrites it and the check below
				// can discard this call's results.
				_sLastSearched = sSearch;

				if (sSearch.Length > 0)
				{
					if (_contacts != null)
					{
						lstFoundContacts = _contacts.FindContacts(sSearch);
					}

					if (_trans != null)
					{
						// The await hands the UI thread back, so other keystrokes can start newer
						// searches meanwhile.
						List<string> lstOnlineContacts = await _trans.GetContactAutocomplete(_sUserToken, sSearch);
						if (sSearch != _sLastSearched)
						{
							return;
						}
						// With no local results, the remote list is used as it is.
						if (lstFoundContacts == null)
						{
							lstFoundContacts = lstOnlineContacts;
						}
						else
						{
							if ((lstOnlineContacts != null) && (lstOnlineContacts.Count > 0))
							{
								// Merge ignoring case. A remote entry is skipped when it equals a
								// local name or that name's mapped address. The merged list is
								// sorted only if something was added.
								HashSet<string> hashFoundContacts = new HashSet<string>();
								bool bAdded = false;
								foreach (string sContact in lstFoundContacts)
								{
									hashFoundContacts.Add(sContact.ToLower());
									string sMailAdress = "";
									if (_contacts.GetMailAdrFromContact(sContact, out sMailAdress))
									{
										hashFoundContacts.Add(sMailAdress.ToLower());
									}
								}
								foreach (string sContact in lstOnlineContacts)
								{
									if (hashFoundContacts.Contains(sContact.ToLower()) == false)
									{
										lstFoundContacts.Add(sContact);
										bAdded = true;
									}
								}
								if (bAdded)
								{
									lstFoundContacts.Sort();
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Errors are swallowed, and the view below shows whatever was collected.
				string sError = e.Message;
			}

			// adapt view
			if ((lstFoundContacts != null) && (lstFoundContacts.Count > 0))
			{
				// Clears the highlight, then rebuilds the hidden list and highlights the first
				// result, so Return accepts it directly.
				SelectListItem(null);

				ContactListItem firstListItem = null;
				m_ContactsList.Visibility = System.Windows.Visibility.Hidden;

				m_ContactsList.Children.Clear();
				foreach (string mailAdress in lstFoundContacts)
				{
					ContactListItem listItem = AddListItem(mailAdress);
					if (firstListItem == null)
					{
						firstListItem = listItem;
					}
				}
				SelectListItem(firstListItem);
				m_Grid.Visibility = System.Windows.Visibility.Visible;
				m_ContactsList.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				// No results: hide everything, return focus to the text box and forget the last
				// term.
				m_Grid.Visibility = System.Windows.Visibility.Collapsed;
				m_ContactsList.Visibility = System.Windows.Visibility.Collapsed;
				SelectListItem(null);
				m_ContactsList.Children.Clear();

				_referringTextBox.Focus();
				_sLastSearched = "";
			}
		}

		/// <summary>
		/// Replaces the current mail address part of textbox.text, prepares list for new contact search. Prepares text box to receive next mail adress.
		/// </summary>
		/// <param name="sMailContact"></param>
		public void ReplaceMailAddress(string sMailContact)
		{
			// Does nothing unless suggestions are shown.
			if (m_ContactsList.Children.Count < 1)
			{
				return;
			}

			// prepared text for text area, insert comma if there will be an address
			_bIgnoreTextChange = true;
			// _bIgnoreTextChange was set before this, so the text assignment below does not
			// trigger a search.
			try
			{
				string sTotalAdr = _referringTextBox.Text;

				// prepared text for text area, insert comma if there will be an address
				string sAdr = sTotalAdr;

				int nCaretIndex = _referringTextBox.CaretIndex;

				// find the position of current address
				string sCurrentAdr = "";
				// The address containing the character before the caret is the one replaced. When
				// there is none, nPos stays −1, the text is kept and only the list is cleared.
				InputMailAdress inputAdr = _adresses.GetMailAdrFromPos(nCaretIndex - 1);
				int nPos = -1;
				if (inputAdr != null)
				{
					nPos = inputAdr._nFromPos;
					sCurrentAdr = inputAdr._sMailAdress;
				}
				// trim mail adress list and add selected contact
				if ((nPos < sTotalAdr.Length) && (nPos >= 0))
				{
					sAdr = sTotalAdr.Substring(0, nPos);
					sAdr = sAdr + sMailContact;
					if (sMailContact.Length > 0)
					{
						sAdr = sAdr + "; ";
						if (_referringTextBox.AcceptsReturn)
						{
							sAdr = sAdr + "\n";
						}
					}
					int nEndOfOldCurrentAddress = nPos + sCurrentAdr.Length;
					if (nEndOfOldCurrentAddress < sTotalAdr.Length)
					{
						sAdr += sTotalAdr.Substring(nEndOfOldCurrentAddress);
					}

					_referringTextBox.Text = sAdr;
					// Caret to the end, and the box is scrolled so the caret is visible.
					_referringTextBox.CaretIndex = _referringTextBox.Text.Length;

					int nCursorPosition = Math.Min(_referringTextBox.CaretIndex, _referringTextBox.Text.Length);
					nCursorPosition = Math.Max(nCursorPosition, 0);
					Rect rect2 = _referringTextBox.GetRectFromCharacterIndex(nCursorPosition);
					double nCursorX = rect2.Right;
					_referringTextBox.ScrollToHorizontalOffset(nCursorX);

					// adjust parsed adress list to removed block and one new character
					_adresses.UpdateMailAdressList(sAdr, sAdr.Length - 1);
				}

				// An empty text with position −1 gives an empty search term.
				SearchContacts("", -1); // void list
			}
			catch (Exception e)
			{
				string sError = e.Message;
			}
			// Reset after the catch, so an exception cannot leave text changes ignored.
			_bIgnoreTextChange = false;
		}
		/// <summary>
		/// Tells the caller whether focus should move on after closing.
		/// </summary>
		public bool MoveFocusOnClose()
		{
			return _bMoveFocusOnClose;
		}
	}
}
