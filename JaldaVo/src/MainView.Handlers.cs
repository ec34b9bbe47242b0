/*
 * Handles the main view's side bars, view modes, room switching, recent-item combo boxes, menu and
 * button commands, drag-and-drop on the delete button, and the quick search. Most actions go to
 * actH.Perform as string commands. Some callers set a field before the call and read it back
 * afterwards, so they rely on the handler filling it during the call: MostRecentDirs and
 * MostRecentPages, which hold XML, and lastDnDArgs, which holds the drag effects. _CurrentRoom
 * indexes the per-room arrays RoomsLeftWidth and RoomsRightWidth. rColWidths keeps three column
 * widths while the geo view is open, and CloseGeoExplorer restores them.
 */
using BjSTools;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Xml;
using System.Data;
using System.Text;
using System.Windows.Markup;
using System.IO;
using Tasks = System.Threading.Tasks;
using System.Management;
using System.Windows.Forms.Integration;
using System.Globalization;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Dynamic;

namespace JaldaVo
{
	/// <summary>
	/// Interaktionslogik für MainView.xaml
	/// </summary>
	///
	public partial class MainView : UserControl
	{
		/// <summary>
		/// Stores the border's current width as the right-bar width of the active room. The tab
		/// content is collapsed once the border is 5 px wide or less, so a nearly closed bar shows
		/// no squeezed tabs. For example, a width of 4 collapses the tabs and a width of 6 shows
		/// them.
		/// </summary>
		private void OnRigtTabSizeChanged(object sender, SizeChangedEventArgs e)
		{
			Border bd = (Border)sender;
			RoomsRightWidth[(int)_CurrentRoom] = bd.ActualWidth;
			if (bd.ActualWidth > 5)
			{
				RightTabs.Visibility = Visibility.Visible;
			}
			else
			{
				RightTabs.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// ToggleRightBar keeps RightOn and RightOff in sync, so RightOn being visible is the flag
		/// that the right bar is open.
		/// </summary>
		public bool IsRightBarVisible()
		{
			return RightOn.Visibility == Visibility.Visible;
		}

		public bool IsLeftBarVisible()
		{
			return LeftOn.Visibility == Visibility.Visible;
		}

		/// <summary>
		/// Above 11 px the bar counts as open. Its width is saved for the current room, column 5 is
		/// set to zero width, and RightOff is shown. Otherwise column 5 gets back the width saved
		/// for this room and RightOn is shown. Either way, both widths and both visibility flags of
		/// the current room are then written to the configuration.
		/// </summary>
		public void ToggleRightBar()
		{
			if (RightTabs.ActualWidth > 11)
			{
				MiddlePart.ColumnDefinitions[5].Width = new GridLength(0);
				RoomsRightWidth[(int)_CurrentRoom] = RightTabs.ActualWidth;
				RightOff.Visibility = Visibility.Visible;
				RightOn.Visibility = Visibility.Hidden;
			}
			else
			{
				MiddlePart.ColumnDefinitions[5].Width = new GridLength(RoomsRightWidth[(int)_CurrentRoom]);
				RightOff.Visibility = Visibility.Hidden;
				RightOn.Visibility = Visibility.Visible;
			}
			WriteConfigAttributes((int)_CurrentRoom, RoomsLeftWidth[(int)_CurrentRoom], RoomsRightWidth[(int)_CurrentRoom], IsLeftBarVisible(), IsRightBarVisible());
		}

		/// <summary>
		/// Only marks the control for re-rendering; no layout pass is forced here.
		/// </summary>
		public void RefreshGUI()
		{
			InvalidateVisual();
		}



		private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ToggleLeftBar();		
		}

		private void RightBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ToggleRightBar();
		}

		private void Print_Click(object sender, RoutedEventArgs e)
		{
			actH.Perform("Print");			
			// The Print toggle is unchecked right after the command, so it does not stay pressed.
			Print.IsChecked = false;
		}

		private void PrintCollage_Click(object sender, RoutedEventArgs e)
		{
			actH.Perform("PrintCollage");
		}



		/// <summary>
		/// A click has already toggled IsChecked. If the click turned DetailView off, it is turned
		/// back on, so the view cannot be deselected. The other two view toggles are then cleared,
		/// the thumbnail elements are shown, the bottom bar switches to detail mode, and the crop
		/// and raw dialogs are closed.
		/// </summary>
		private void DetailView_Click(object sender, RoutedEventArgs e)
		{
			if (DetailView.IsChecked != true)  //keep checked always
			{ 
				DetailView.IsChecked = true;
			}
			actH.Perform("DetailViewClicked");
			ThumbNails.IsChecked = false;
			GeoExplore.IsChecked = false;
			ThumbsViewElements.Visibility = Visibility.Visible;
			BottomBar.DisplayMode = ControlBarOnBottom.Display.DetailView;			
			CloseCropDialog(sender, e);
			CloseRawSettings(sender, e);
		}

		/// <summary>
		/// Gallery mode is the thumbnail state: the other two view toggles are cleared and the
		/// bottom bar shows the image-archive controls. This method does not check ThumbNails
		/// itself; callers do that.
		/// </summary>
		public void ViewGalleryMode()
		{
			actH.Perform("ThumbViewClicked");
			DetailView.IsChecked = false;
			GeoExplore.IsChecked = false;
			ThumbsViewElements.Visibility = Visibility.Visible;
			BottomBar.DisplayMode = ControlBarOnBottom.Display.ImageArchive;
		}

		/// <summary>
		/// The crop and raw dialogs close first. ThumbNails is then kept checked even if the click
		/// unchecked it, and gallery mode is applied.
		/// </summary>
		private async void ThumbNails_Click(object sender, RoutedEventArgs e)
		{
			CloseCropDialog(sender, e);
			CloseRawSettings(sender, e);

			if (ThumbNails.IsChecked != true) //keep checked always
			{
				ThumbNails.IsChecked = true;
			}
			ViewGalleryMode();
			
		}


		/// <summary>
		/// Runs at most once every 10 minutes, and never while the upgrade dialog is already open.
		/// It counts the rows of table img. Above 7000 images it shows UpgradPage as a modal dialog
		/// centered on its owner. _upgradCalled is only updated after the dialog was shown, so
		/// below the threshold the count query runs again on every call.
		/// </summary>
		public void CheckForUpgrade()
		{
			if ((DateTime.Now - _upgradCalled).TotalMinutes > 10 && !_upgradeOn)
			{
				ADODB.Connection Cn = new ADODB.Connection();
				Cn.Open(_ConnectionString, "", "", -1);
				object recordsAffected;
				ADODB.Recordset Rs = Cn.Execute(@"SELECT Count(*) as images from img", out recordsAffected, -1);
				long count = System.Convert.ToInt64(Rs.Fields[0].Value);
				Rs.Close();
				Cn.Close();
				if (count > 7000)
				{
					// The flag stays set for as long as ShowDialog blocks, so a second call during
					// that time cannot open another dialog.
					_upgradeOn = true;
					UpgradPage up = new UpgradPage(count, this);
					SetParentMainWindowHandle(up);
					up.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					up.ShowDialog();
					_upgradCalled = DateTime.Now;
					_upgradeOn = false;
				}
			}

		}


		/// <summary>
		/// The timer tick only triggers the throttled upgrade check.
		/// </summary>
		private void timerBasic_Tick(object sender, EventArgs e)
		{
			CheckForUpgrade();
		}



		/// <summary>
		/// A click has already toggled IsChecked. If it turned the button off, the button is
		/// re-checked so the geo view stays selected. If it turned it on, OpenGeoExplorer clears
		/// the other view toggles and hides the thumbnail elements.
		/// </summary>
		private void GeoExplore_Click(object sender, RoutedEventArgs e)
		{
			if (GeoExplore.IsChecked != true) //keep checked always
			{
				GeoExplore.IsChecked = true;
			}
			else
			{
				OpenGeoExplorer();
			}
			CloseCropDialog(sender, e);
			CloseRawSettings(sender, e);
		}

		/// <summary>
		/// Builds a new geo-view host sized to the host's current size and swaps it in for the
		/// thumbnail host. The widths of columns 5, 4 and 6 are saved into rColWidths slots 0, 1
		/// and 2, then set to zero so the map gets the width. CloseGeoExplorer restores them from
		/// the same slots.
		/// </summary>
		private void GeoExplore_Checked(object sender, RoutedEventArgs e)
		{
			actH.Perform("GeoViewShow");
			slGeoViewControl = new ControlSLTreeHost(_GeoViewHandle, GeoViewHost.ActualWidth, GeoViewHost.ActualHeight, null);
			GeoViewHost.Child = slGeoViewControl;
			GeoViewHost.Visibility = Visibility.Visible;
			ThumbsViewHost.Visibility = Visibility.Collapsed;
			rColWidths[0] = MiddlePart.ColumnDefinitions[5].Width;
			rColWidths[1] = MiddlePart.ColumnDefinitions[4].Width;
			rColWidths[2] = MiddlePart.ColumnDefinitions[6].Width;
			MiddlePart.ColumnDefinitions[5].Width = new GridLength(0);
			MiddlePart.ColumnDefinitions[4].Width = new GridLength(0);
			MiddlePart.ColumnDefinitions[6].Width = new GridLength(0);
		}

		private void GeoExplore_Unchecked(object sender, RoutedEventArgs e)
		{
			CloseGeoExplorer();
		}

		public void OpenGeoExplorer()
		{
			GeoExplore.IsChecked = true;
			DetailView.IsChecked = false;
			ThumbNails.IsChecked = false;
			ThumbsViewElements.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Reverses GeoExplore_Checked and relies on it having created slGeoViewControl. The host
		/// is disposed, the handle is cleared, and the three saved column widths go back into
		/// columns 5, 4 and 6.
		/// </summary>
		private void CloseGeoExplorer()
		{
			GeoViewHost.Visibility = Visibility.Collapsed;
			ThumbsViewHost.Visibility = Visibility.Visible;
			actH.Perform("GeoViewClose");
			slGeoViewControl.Dispose();
			slGeoViewControl = null;			
			_GeoViewHandle = IntPtr.Zero;
			MiddlePart.ColumnDefinitions[5].Width = rColWidths[0];
			MiddlePart.ColumnDefinitions[4].Width = rColWidths[1];
			MiddlePart.ColumnDefinitions[6].Width = rColWidths[2];
		}


		private void OrgTab_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{

		}

		/// <summary>
		/// Timeline mode hides the search selector and sets the bottom bar's TimeLineMode to 1.
		/// OnUnSelectedTimeLine sets it back to -1 and shows the selector again.
		/// </summary>
		private void OnSelectedTimeLine(object sender, RoutedEventArgs e)
		{
			SearchSelector.Visibility = Visibility.Hidden;
			CloseCropDialog(sender, e);
			CloseRawSettings(sender, e);
			BottomBar.TimeLineMode = 1;

			actH.Perform("TimeLine", "active");
		}

		private void OnUnSelectedTimeLine(object sender, RoutedEventArgs e)
		{
			SearchSelector.Visibility = Visibility.Visible;
			BottomBar.TimeLineMode = -1;
			actH.Perform("TimeLine", "inactive");
		}

		/// <summary>
		/// The value "-1" is a marker set before the request; the handler is expected to replace it
		/// with XML during the call. If it is still "-1", the combo box is left as it is. An empty
		/// answer becomes an empty root. That root has no Dir table, so the loop throws after the
		/// box was cleared, and the swallowed exception leaves the box empty.
		/// </summary>
		public void FillRecentFolderBox()
		{
			MostRecentDirs = "-1";	//wait
			actH.Perform("GetMostRecentImageArchiveDirs");
			try
			{
				if (MostRecentDirs == "-1") return;
				if (string.IsNullOrEmpty(MostRecentDirs))
				{
					MostRecentDirs = "<root></root>";
				}
				TraceLog.Log("Most Recent Directories", this);
				System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
				byte[] worstEncoding = System.Text.Encoding.ASCII.GetBytes(MostRecentDirs);
				System.String xmlString = utf8.GetString(worstEncoding);
				// DTD processing is off. ReadXml infers a table from the repeated Dir elements,
				// whose Name and id values become columns. For example,
				// <root><Dir><Name>C:\Pics</Name><id>5</id></Dir></root> gives one item with DirID
				// 5.
				XmlTextReader xmlReader = new XmlTextReader(new StringReader(MostRecentDirs));
				xmlReader.DtdProcessing = DtdProcessing.Ignore;
				DataSet xmlDataSet = new DataSet();
				xmlDataSet.ReadXml(xmlReader);

				try
				{
					comboRecentImageFolders.Items.Clear();
				}
				catch (Exception)
				{

				}
				foreach (DataRow dr in xmlDataSet.Tables["Dir"].Rows)
				{
					SelectionBoxItem sbi = new SelectionBoxItem();
					string name = dr[xmlDataSet.Tables["Dir"].Columns["Name"]].ToString();
					// The path is shortened with an ellipsis to fit the combo box's width, taken
					// as a whole number, at its font size.
					sbi.Content = TextUtils.ShortenWithEllipsisAsPath(name, System.Convert.ToInt32(comboRecentImageFolders.Width), comboRecentImageFolders.FontSize);
					sbi.DirID = System.Convert.ToInt64(dr[xmlDataSet.Tables["Dir"].Columns["id"]]);
					comboRecentImageFolders.Items.Add(sbi);
				}
			}
			catch (Exception)
			{}
			TraceLog.Log("Most Recent Directories done", this);
		}

		/// <summary>
		/// Same request-and-parse pattern as FillRecentFolderBox, over Page elements. Design and
		/// SlideShow send the request with no argument, LayoutTemplate sends "Templates" and
		/// PrintCollage sends "PrintPages". For any other room no request is made, MostRecentPages
		/// stays "-1", and the method returns without touching the box.
		/// </summary>
		public void FillRecentPagesBox()
		{
			MostRecentPages = "-1";	
			switch (Room)
			{
				case StudioLineRoom.Design:
				case StudioLineRoom.SlideShow:
					actH.Perform("GetMostRecentPages");
					break;
				case StudioLineRoom.LayoutTemplate:
					actH.Perform("GetMostRecentPages", "Templates");
					break;
				case StudioLineRoom.PrintCollage:
					actH.Perform("GetMostRecentPages", "PrintPages");
					break;
			}

			try
			{
				if (MostRecentPages == "-1") return;
				if (string.IsNullOrEmpty(MostRecentPages))
				{
					MostRecentPages = "<root></root>";
				}
				System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
				byte[] worstEncoding = System.Text.Encoding.ASCII.GetBytes(MostRecentPages);
				System.String xmlString = utf8.GetString(worstEncoding);
				XmlTextReader xmlReader = new XmlTextReader(new StringReader(MostRecentPages));
				xmlReader.DtdProcessing = DtdProcessing.Ignore;
				DataSet xmlDataSet = new DataSet();
				xmlDataSet.ReadXml(xmlReader);

				try
				{
					comboRecentPages.Items.Clear();
				}
				catch (Exception)
				{

				}
				foreach (DataRow dr in xmlDataSet.Tables["Page"].Rows)
				{
					SelectionBoxItem sbi = new SelectionBoxItem();
					string name = dr[xmlDataSet.Tables["Page"].Columns["Name"]].ToString();
					sbi.Content = TextUtils.ShortenWithEllipsisAsPath(name, System.Convert.ToInt32(comboRecentPages.Width), comboRecentPages.FontSize);
					sbi.DirID = System.Convert.ToInt64(dr[xmlDataSet.Tables["Page"].Columns["id"]]);
					comboRecentPages.Items.Add(sbi);
				}
			}
			catch (Exception)
			{ }
		}


		private void comboRecentImageFolders_DropDownOpened(object sender, EventArgs e)
		{
			FillRecentFolderBox();
		}

		private void comboRecentPages_DropDownOpened(object sender, EventArgs e)
		{
			FillRecentPagesBox();
		}

		/// <summary>
		/// Only the first added item is used. Items whose DirID is -100 or lower never trigger
		/// navigation.
		/// </summary>
		private void comboRecentImageFolders_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				SelectionBoxItem sbi = e.AddedItems[0] as SelectionBoxItem;
				if (sbi != null)
				{
					if (sbi.DirID > -100)
					{
						actH.Perform("NavigateToFolder", sbi.DirID.ToString());
					}
				}
			}
		}

		private void comboRecentPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				SelectionBoxItem sbi = e.AddedItems[0] as SelectionBoxItem;
				if (sbi != null)
				{
					if (sbi.DirID > -100)
					{
						actH.Perform("NavigateToPage", sbi.DirID.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Setting IsDropDownOpen to true raises the combo box's DropDownOpened event.
		/// </summary>
		private void comboRecentImageFolders_MouseDown(object sender, MouseButtonEventArgs e)
		{
			comboRecentImageFolders.IsDropDownOpen = true;
		}

		private void comboRecentPages_MouseDown(object sender, MouseButtonEventArgs e)
		{
			comboRecentPages.IsDropDownOpen = true;
		}

		private void comboRecentImageFolders_MouseEnter(object sender, MouseEventArgs e)
		{
		}

		private void comboRecentPages_MouseEnter(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// The list is refilled before it opens. A disabled combo box is still refilled but not
		/// opened.
		/// </summary>
		private void PathPreseter_Click(object sender, RoutedEventArgs e)
		{
			FillRecentFolderBox();
			if (comboRecentImageFolders.IsEnabled)
			{
				comboRecentImageFolders.IsDropDownOpen = true;
			}
		}


		/// <summary>
		/// The item's DirID picks the room: 0 is the web gallery, 1 is Design and 2 is
		/// LayoutTemplate. Any other value is ignored. Re-selecting the current room sends nothing.
		/// Here Room is set before SetRoom is sent; IA_Click and Web_Click send first and set Room
		/// afterwards.
		/// </summary>
		private void comboSwitchRoom_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 0)
				return;

			SelectionBoxItem sbi = e.AddedItems[0] as SelectionBoxItem;
			if (sbi != null)
			{
				long rm = sbi.DirID;
				switch (rm)
				{
					case 0: //Web
						if (Room != StudioLineRoom.Gallery)
						{
							Room = StudioLineRoom.Gallery;
							actH.Perform("SetRoom", "Web");
						}
						break;
					case 1: //Design
						if (Room != StudioLineRoom.Design)
						{
							Room = StudioLineRoom.Design;
							actH.Perform("SetRoom", "Layout");
						}
						break;
					case 2://Template
						if (Room != StudioLineRoom.LayoutTemplate)
						{
							Room = StudioLineRoom.LayoutTemplate;
							actH.Perform("SetRoom", "LayoutTemplate");
						}
						break;
					default: return;
				}
			}
		}

		private string CalcElementPointString(object s)
		{
			CultureInfo neutral = new CultureInfo("en");
			PresentationSource presentationSource = PresentationSource.FromVisual(this as Visual);
			double dpiX = 1, dpiY = 1;
			if (presentationSource != null)
			{
				dpiX = presentationSource.CompositionTarget.TransformToDevice.M11;
				dpiY = presentationSource.CompositionTarget.TransformToDevice.M22;
			}

			MenuItem mi = s as MenuItem;
			Point locationFromScreen_TopLeft = mi.PointToScreen(new Point(0, 0));
			Point pt_TL = this.PointFromScreen(locationFromScreen_TopLeft);
			locationFromScreen_TopLeft = mi.PointToScreen(new Point(mi.ActualWidth, mi.ActualHeight));
			Point pt_BR = this.PointFromScreen(locationFromScreen_TopLeft);
			pt_TL.X *= dpiX;
			pt_TL.Y *= dpiY;
			pt_BR.X *= dpiX;
			pt_BR.Y *= dpiY;
			return "@" + pt_TL.X.ToString(neutral) + "," + pt_TL.Y.ToString(neutral) + "," + pt_BR.X.ToString(neutral) + "," + pt_BR.Y.ToString(neutral);

		}
			/// <summary>
			/// Checks the item, records it as CheckedItem, and sends its parameter with its bounds
			/// attached. bMouseInMenu then makes hovering over other items act like clicks until
			/// the mouse leaves the menu.
			/// </summary>
			private void Menu_Click(object sender, RoutedEventArgs e)
		{
			
			MenuItem m = sender as MenuItem;
			m.IsChecked = true;
			CheckedItem = m;
			actH.Perform("MenuClicked", m.CommandParameter?.ToString() + CalcElementPointString(sender));
			bMouseInMenu = true;
		}

		/// <summary>
		/// Hovering only acts once a menu item was clicked. It then sends the same MenuClicked
		/// command as a click.
		/// </summary>
		private void Menu_MouseEnter(object sender, MouseEventArgs e)
		{
			MenuItem m = sender as MenuItem;
			if (bMouseInMenu)
			{
				CheckedItem = m;
				m.IsChecked = true;
				actH.Perform("MenuClicked", m.CommandParameter?.ToString() + CalcElementPointString(sender));
			}
		}

		private void Menu_MouseLeave_1(object sender, MouseEventArgs e)
		{
			bMouseInMenu = false;
		}
		private void Border_MouseMove_1(object sender, MouseEventArgs e)
		{
		}

		private void Filter_Click(object sender, RoutedEventArgs e)
		{
			EnhanceTab.IsSelected = true;
		}

		/// <summary>
		/// Holding left Ctrl and left Alt opens a scripting window that shares this view's action
		/// handler. Otherwise the recycle bin is requested.
		/// </summary>
		private void Delete_Click(object sender, RoutedEventArgs e)
		{
			if(System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl)&& System.Windows.Input.Keyboard.IsKeyDown(Key.LeftAlt))
			{
				var swin = new ScriptingWindow();
				swin.actH = this.actH;
				swin.Show();
			}
			else
			{ 
				actH.Perform("ShowRecycleBin");
			}
		}



		/// <summary>
		/// The rectangle's top-left corner is the click position relative to the window, not the
		/// button's corner. It is extended by the button's size, scaled by the factors from
		/// PointsToPixConverter, and formatted with invariant culture. A fixed tag is put in front
		/// of it.
		/// </summary>
		private void Delete_RightButtonDown(object sender, MouseButtonEventArgs e)
		{
			Button but = sender as Button;
			PointsToPixConverter ptpc = new PointsToPixConverter();
			double dpiX = ptpc.PointsToPixels(1, PointsToPixConverter.LengthDirection.Horizontal);
			double dpiY = ptpc.PointsToPixels(1, PointsToPixConverter.LengthDirection.Vertical);
			Point p_tl= e.GetPosition(null);
			Point p_br = p_tl;
			p_br.X = p_tl.X + but.ActualWidth;
			p_br.Y = p_tl.Y + but.ActualHeight;
			p_tl.X *= dpiX;
			p_tl.Y *= dpiY;
			p_br.X *= dpiX;
			p_br.Y *= dpiY;
			string strPoints = "@" + p_tl.X.ToString(CultureInfo.InvariantCulture) + "," + p_tl.Y.ToString(CultureInfo.InvariantCulture) + "," + p_br.X.ToString(CultureInfo.InvariantCulture) + "," + p_br.Y.ToString(CultureInfo.InvariantCulture);
			string tag = "bu_tbidb_misc_msk#12" + strPoints;
			actH.Perform("MenuClicked", tag);
		}


		/// <summary>
		/// The args are handed over through lastDnDArgs, and whatever Effects that field holds
		/// after Perform is written back to the event. A drop starts from Move. DragEnter and
		/// DragOver start from None, so the delete target refuses the drag unless the handler
		/// changes the effect.
		/// </summary>
		private void Delete_Drop(object sender, DragEventArgs e)
		{ 
			e.Effects = System.Windows.DragDropEffects.Move;
			lastDnDArgs = e;
			actH.Perform("Drop", "Delete");
			e.Effects = lastDnDArgs.Effects;
		}

		private void Delete_DragEnter(object sender, DragEventArgs e)
		{
			e.Effects = System.Windows.DragDropEffects.None;
			e.Handled = true;
			lastDnDArgs = e;
			actH.Perform("DragEnter", "Delete");
			e.Effects = lastDnDArgs.Effects;
		}

		private void Delete_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = System.Windows.DragDropEffects.None;
			lastDnDArgs = e;
			actH.Perform("DragOver", "Delete");
			e.Effects = lastDnDArgs.Effects;
			e.Handled = true;
		}
		/// <summary>
		/// Sender types are matched exactly, so subclasses not in the list yield no command. Listed
		/// buttons and MenuItem supply CommandParameter. A StackPanel supplies its Tag, but only
		/// when it is a string. A non-blank parameter first unchecks the seven popup toggle buttons
		/// and is then sent as UICommand.
		/// </summary>
		public void PerformCommand(object sender, RoutedEventArgs e)
		{
			string CmdPrm = "";
			if (sender.GetType() == typeof(System.Windows.Controls.Primitives.ButtonBase) ||
				 sender.GetType() == typeof(Button) ||
				 sender.GetType() == typeof(System.Windows.Controls.Primitives.ToggleButton) ||
				 sender.GetType() == typeof(ToolbarButton) ||
				 sender.GetType() == typeof(ToolbarToggleButton))
			{
				CmdPrm = (sender as System.Windows.Controls.Primitives.ButtonBase).CommandParameter.ToString();
			}
			else if (sender.GetType() == typeof(MenuItem))
			{
				CmdPrm = (sender as MenuItem).CommandParameter.ToString();
			}
			else if (sender.GetType() == typeof(StackPanel))
			{
				StackPanel sp = sender as StackPanel;
				if(sp != null)
				{ 
					if (sp.Tag != null)
					{
						if (sp.Tag.GetType() == typeof(string))
						{ 
							CmdPrm = sp.Tag.ToString();
						}
					}
				
				}
			}
			if (!string.IsNullOrWhiteSpace(CmdPrm))
			{
				AddToPage.IsChecked = false;
				Filter.IsChecked = false;
				New.IsChecked = false;
				NewPage.IsChecked = false;
				NewCollage.IsChecked = false;
				Publish.IsChecked = false;
				Share.IsChecked = false;
				actH.Perform("UICommand", CmdPrm);
			}
		}


		/// <summary>
		/// CommandParameter must hold four comma-separated integers. They are passed in order to
		/// Win32p.SendMessage as the window handle, message, wParam and lParam. For example,
		/// "100,200,3,4" sends message 200 to handle 100.
		/// </summary>
		private void CommandElementClick(object sender, RoutedEventArgs e)
		{
			string CmdPrm = "";
			CmdPrm = (sender as System.Windows.Controls.Primitives.ButtonBase).CommandParameter.ToString();
			string[] param = CmdPrm.Split(',');
			Win32p.SendMessage(new IntPtr(Convert.ToInt32(param[0])), Convert.ToUInt32(param[1]), Convert.ToInt32(param[2]), Convert.ToInt32(param[3]));
		}


		/// <summary>
		/// Invokes IndexerBtn through its UI Automation invoke pattern. This raises its Click event
		/// as a user click would, so IndexerBtn_Click starts the index build.
		/// </summary>
		public void StartIndexing()
		{
			var buttonPeer = new ButtonAutomationPeer(IndexerBtn);
			(buttonPeer.GetPattern(PatternInterface.Invoke) as IInvokeProvider).Invoke();
		}
		private void IndexerBtn_Click(object sender, RoutedEventArgs e)
		{
			ixr.PerformBuildIndex();
		}

		private void IA_Click(object sender, RoutedEventArgs e)
		{
			if (Room != StudioLineRoom.ImageBank)
			{
				actH.Perform("SetRoom", "IA");
				Room = StudioLineRoom.ImageBank;
			}
		}

		/// <summary>
		/// The crop and raw dialogs close before anything else. Clicking the room that is already
		/// active does nothing more.
		/// </summary>
		private void Web_Click(object sender, RoutedEventArgs e)
		{
			CloseCropDialog(sender, e);
			CloseRawSettings(sender, e);
			if (Room != StudioLineRoom.Gallery)				
			{
				// An open geo view is closed and its column widths restored before the room
				// changes (unchecking GeoExplore runs CloseGeoExplorer).
				if (GeoViewHost.Visibility == Visibility.Visible)
				{
					ThumbNails.IsChecked = true;
					GeoExplore.IsChecked = false;
				}
				actH.Perform("SetRoom", "Web");
				Room = StudioLineRoom.Gallery;
			}
		}

		/// <summary>
		/// Same steps as Web_Click, for the print collage room.
		/// </summary>
		private void Collagen_Checked(object sender, RoutedEventArgs e)
		{
			CloseCropDialog(sender, e);
			CloseRawSettings(sender, e);
			if (Room != StudioLineRoom.PrintCollage) 
			{
				if (GeoViewHost.Visibility == Visibility.Visible)
				{
					ThumbNails.IsChecked = true;
					GeoExplore.IsChecked = false;
				}
				actH.Perform("SetRoom", "Collagen");
				Room = StudioLineRoom.PrintCollage;
			}
		}

		private void DoSearch_Click(object sender, RoutedEventArgs e)
		{
			PerformSearch();
		}

		private void DoTextSearch_Click(object sender, RoutedEventArgs e)
		{
			actH.Perform("TextEditorClicked", "Search");
		}
		/// <summary>
		/// Only the page-based rooms react, mapping "SearchAndReplace" to the replace editor and
		/// "Search" to the search editor. Other rooms and parameters do nothing.
		/// </summary>
		private void DoSearchMenu_Click(object sender, RoutedEventArgs e)
		{
			MenuItem m = sender as MenuItem;
			switch (Room)
			{
				case StudioLineRoom.Design:
				case StudioLineRoom.SlideShow:
				case StudioLineRoom.LayoutTemplate:
				case StudioLineRoom.PrintCollage:
					switch (m.CommandParameter.ToString())
					{
						case "SearchAndReplace":
							actH.Perform("TextEditorClicked", "Replace");
							break;
						case "Search":
							actH.Perform("TextEditorClicked", "Search");
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Return searches at once. Other keys update the clear button and take the current text.
		/// In the image bank, typing also drops the enhancement text and _LastEnhanced. In page
		/// rooms, empty text returns early without touching lastSearchString. In other rooms the
		/// text taken stays empty.
		/// </summary>
		private void QuickSearch_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				PerformSearch();
			}
			else
			{
				string txt = "";
				switch (Room)
				{
					case StudioLineRoom.ImageBank:
						if (string.IsNullOrEmpty(QuickSearch.Text))
						{
							ClearQuickSearch.Visibility = Visibility.Hidden;
						}
						else
						{
							ClearQuickSearch.Visibility = Visibility.Visible;
							txt = QuickSearch.Text;
							SearchEnhance.Text = "";
							_LastEnhanced = null;
						}
						break;
					case StudioLineRoom.LayoutTemplate:
					case StudioLineRoom.SlideShow:
					case StudioLineRoom.Design:
						if (string.IsNullOrEmpty(QuickSearchPE.Text))
						{
							ClearQuickSearchPE.Visibility = Visibility.Hidden;
							return;
						}
						else
						{
							ClearQuickSearchPE.Visibility = Visibility.Visible;
							txt = QuickSearchPE.Text;
						}
						break;
				}
				// Stopping and starting the timer resets its interval, so the search only fires
				// after a pause in typing, and only when the text has changed.
				if (lastSearchString != txt)
				{
					lastSearchString = txt;
					timerSearch.Stop();
					timerSearch.Start();
				}
			}
		}

		private void QuickSearch_Clear(object sender, RoutedEventArgs e)
		{
			switch (Room)
			{
				case StudioLineRoom.ImageBank:
					if (!string.IsNullOrEmpty(QuickSearch.Text))
					{
						QuickSearch.Text = "";
						SearchEnhance.Text = "";
						_LastEnhanced = null;
						ClearQuickSearch.Visibility = Visibility.Hidden;
						PerformSearch();
					}
					break;
				case StudioLineRoom.LayoutTemplate:
				case StudioLineRoom.SlideShow:
				case StudioLineRoom.Design:
					if (!string.IsNullOrEmpty(QuickSearchPE.Text))
					{
						QuickSearchPE.Text = "";
						ClearQuickSearchPE.Visibility = Visibility.Hidden;
					}
					break;
			}
		}

		/// <summary>
		/// Debounced search. Image-bank text shorter than 3 characters is ignored, and page-room
		/// text shorter than 4 characters is ignored. Other rooms go straight to PerformSearch.
		/// </summary>
		private void timerSearch_Tick(object sender, EventArgs e)
		{
			switch (Room)
			{
				case StudioLineRoom.ImageBank:
					if (string.IsNullOrWhiteSpace(QuickSearch.Text) || QuickSearch.Text.Length < 3)
					{
						return;
					}
					break;
				case StudioLineRoom.LayoutTemplate:
				case StudioLineRoom.SlideShow:
				case StudioLineRoom.Design:
					if (string.IsNullOrWhiteSpace(QuickSearchPE.Text) || QuickSearchPE.Text.Length < 4)
					{
						return;
					}
					break;
			}
			PerformSearch();
		}
		/// <summary>
		/// An empty separator argument falls back to a tab.
		/// </summary>
		public string DoQuickSearch(string Text, string Dir, string strResultDBFilePath, string strResultTableName,
													bool OR, string strSeparators = "", string strResultAsImageListSep = "", bool bUseWildCards=true)
		{
			if (string.IsNullOrEmpty(strSeparators))
			{ 
				return ixr.LuceneQuickSearch(Text, Dir, strResultDBFilePath, strResultTableName, OR, "\t", strResultAsImageListSep, bUseWildCards);
			}
			return ixr.LuceneQuickSearch(Text, Dir, strResultDBFilePath, strResultTableName, OR, strSeparators, strResultAsImageListSep, bUseWildCards);
		}
	
		public  string DirString
		{
			get { return _DirString; }
			set { _DirString = value; }
		}

		/// <summary>
		/// Stops any pending debounce. In the image bank, empty text opens the enhanced search
		/// dialog empty. Otherwise the enhancement is appended with " AND ", so "beach" with
		/// "sunset" becomes "beach AND sunset". Text starting with "*" that is longer than one
		/// character goes straight to the enhanced search. All other text runs PreSearchExact on a
		/// worker with a progress title. If that run returns true, the found IDs are opened in the
		/// dialog; if not, the text is cleared. Page rooms open the page search dialog.
		/// </summary>
		private void PerformSearch()
		{

			timerSearch.Stop();
			switch (Room)
			{
				case StudioLineRoom.ImageBank:
					if (string.IsNullOrEmpty(QuickSearch.Text))
					{
						actH.Perform("EnhancedSearchDialog", "");
					}
					else
					{
						string strSearch = QuickSearch.Text.Trim();
						if (!string.IsNullOrWhiteSpace(SearchEnhance.Text))
						{
							strSearch += " AND " + SearchEnhance.Text.Trim();
						}
						QuickSearch.Text = strSearch.Trim();
						if (QuickSearch.Text.Length > 1 && QuickSearch.Text.Substring(0, 1) == "*")
						{
							actH.Perform("DoEnhancedSearch", QuickSearch.Text);
						}
						else
						{
							SearchEnhance.Text = "";
							SLGetInfo loargs = new SLGetInfo();
							loargs.m_sParam = QuickSearch.Text;
							loargs.m_object = DirString;
							loargs.m_object2 = ixr;
							string title = GetLocString("se.SearchHintIA") + " ...";
							if (ShowWorkingThread.RunFuncInThread(new ShowWorkingThreadArgs(PreSearchExact, loargs, title, null, true, 8000)))
							{
								Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
								// The worker has replaced m_sParam with the IDs of the images the
								// pre-search found, separated by ';'.
								string st = (loargs as SLGetInfo).m_sParam;
								actH.Perform("EnhancedSearchDialog", st);
								Enhance.Visibility = System.Windows.Visibility.Visible;
								SearchVars.Visibility = System.Windows.Visibility.Collapsed;
								SearchPanel.CornerRadius = new CornerRadius(10, 2, 2, 10);
								SearchEnhance.Focus();
								Mouse.OverrideCursor = null;
							}
							else
							{
								QuickSearch.Text = ""; //throw empty
							}
						}
					}
					break;
				case StudioLineRoom.LayoutTemplate:
				case StudioLineRoom.SlideShow:
				case StudioLineRoom.Design:
					actH.Perform("PageSearchDialog", QuickSearchPE.Text);
					break;
			}

		}

		/// <summary>
		/// Runs on the worker thread. It reads the query, the directory and the Indexer from the
		/// shared args, and writes the ';'-separated result back into m_sParam. Exceptions are
		/// swallowed, so after a failure m_sParam still holds the query text.
		/// </summary>
		public void PreSearchExact(object args)
		{
			try
			{
				SLGetInfo loargs = args as SLGetInfo;
				string DoIt = loargs.m_sParam;
				string sDir = loargs.m_object as string;
				string strSearchWords = (loargs.m_object2 as Indexer).PreSearchExact(DoIt, sDir, "", "", ";");
				loargs.m_sParam = strSearchWords;
			}
			catch (System.Threading.ThreadAbortException) { }
			catch (Exception ) { }
		}



		/// <summary>
		/// Resets the search state: empties both search boxes and lastSearchString, hides the
		/// enhancement field, and gives the search panel back its fully rounded corners.
		/// </summary>
		public void ClearSearchString()
		{
			lastSearchString = "";
			QuickSearch.Text = "";
			QuickSearchPE.Text = "";
			Enhance.Visibility = System.Windows.Visibility.Collapsed;
			SearchVars.Visibility = System.Windows.Visibility.Visible;
			SearchPanel.CornerRadius = new CornerRadius(10, 10, 10, 10);
		}

		private void NewPopup_GotFocus(object sender, RoutedEventArgs e)
		{

		}


		/// <summary>
		/// Refreshes the thumbnail host only if it exists.
		/// </summary>
		private void MainSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (slThumbsViewControl != null)
			{
				slThumbsViewControl.RefreshWindow();
			}
		}

		/// <summary>
		/// When neither thumbnails nor detail view is checked, as when the geo view is active, this
		/// switches to thumbnails and unchecks the geo toggle.
		/// </summary>
		private void EnshureThumbsOrDetailView(object sender, MouseButtonEventArgs e)
		{
			if (ThumbNails.IsChecked==false && DetailView.IsChecked == false )
			{
				ThumbNails.IsChecked = true;
				GeoExplore.IsChecked = false;
			}

		}
	}
}
