/*
 * Runs the shell of the main WPF user control. The constructor hooks process-wide and Windows
 * Forms exception handlers, sets up timers, a catch-all command binding and the translation
 * provider. The Loaded handler then wires crop and raw dialog events and applies the side-bar
 * width and visibility stored for the current room. Most button, hotkey and dialog input is passed
 * on to actH.Perform as a command string, and the control mainly reflects state back into the
 * toolbars, the folder and page combo boxes and the room switcher. Side-bar state is kept per room
 * in 200-slot arrays, and closing writes config and selected view settings to the registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Threading;
using System.Linq;
using TranslationByMarkupExtension;
using System.Reflection;
using System.Windows.Forms.Integration;

namespace JaldaVo
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : System.Windows.Controls.UserControl
	{															
		/// <summary>
		/// Native handle fields for the hosted views; each starts at zero.
		/// </summary>
		private nint _AlbumTree			= 0;
		private nint _ThumbsView			= 0;
		private nint _MetaView			= 0;
		private nint _FilterView			= 0;		
        private nint _FilterWindow		= 0;
        private nint _FilterWindowRight	= 0;
        private nint _TagsView			= 0;
        private nint _TimeLineTree		= 0;
        private nint _WebView			= 0;
        private nint _GeoViewHandle		= 0;
        private nint _WebLayoutView		= 0;
        private nint _CollagenView       = 0;

		/// <summary>
		/// These are Windows Forms timers, so their Tick handlers run on the thread that pumps
		/// messages rather than on a pool thread.
		/// </summary>
		private System.Windows.Forms.Timer timerSearch   = new System.Windows.Forms.Timer();
		private System.Windows.Forms.Timer timerBasic    = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer timerInfoDisplay = new System.Windows.Forms.Timer();

		private string lastSearchString = "";
		/// <summary>
		/// The three right-pane values are written to the registry on closing, and only when they
		/// are not blank, so an empty value never overwrites a stored one.
		/// </summary>
		private string _LastRightPanePhoto = "";
		private string _LastRightPaneWeb = "";
		private string _LastRightPaneCollage = "";

		public string InstalledFontNames = "";

		private TextEditorToolbar _TextEdit = new TextEditorToolbar();

		public string MostRecentDirs		= "-1";
		public string MostRecentPages		= "-1";
		public string ProfileWebAddress		= "";

		private CropContainerWnd cropwnd = new CropContainerWnd();


		/// <summary>
		/// Both the exception hooks and the Windows Forms exception mode are set before
		/// InitializeComponent, so failures while the XAML tree is built already reach the
		/// handlers.
		/// </summary>
		public MainView()
        {
            // Every room slot starts with both side bars on; room values cast to int must stay
            // below 200 or the indexing throws.
            for (int i = 0; i < 200; i++) RoomsLeftBarOnOff[i] = RoomsRightBarOnOff[i] = true;

            // make sure we catch all exceptions, even those from the UI thread
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException2);
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Form1_UIThreadException);
			try
			{
				// Windows Forms only accepts this mode before its first window exists, so a
				// failure here is swallowed and the default mode stays in effect.
				System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
			}
			catch (Exception)
			{
			}

			// force popup listboxes to open below their comboboxes
            _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            // Reads the private static field behind SystemParameters.MenuDropAlignment once;
            // EnsureStandardPopupAlignment uses it to force left-aligned drop-downs.
            EnsureStandardPopupAlignment();

            // initialize the translation manager
            TranslationManager.Instance.TranslationProvider = new ResxTranslationProvider("JaldaVo.Resources.Resources", Assembly.GetExecutingAssembly());

            // Intervals are in milliseconds: search fires after 3 seconds, the basic timer every
            // 60 seconds, and the tag-list filter after 1 second.
            timerSearch.Tick     += new EventHandler(timerSearch_Tick);
            timerSearch.Interval = 3000;
			timerBasic.Tick      += new EventHandler(timerBasic_Tick);
			timerBasic.Interval  = 60000;
            timerTagListFilter.Tick += new EventHandler(timerTagListFilter_Tick);
            timerTagListFilter.Interval = 1000;
            timerInfoDisplay.Tick += new EventHandler(FolderInfoDisplay_Tick);
			timerInfoDisplay.Interval += 300;

            InitializeComponent();


            // Binding NotACommand lets any element that uses that command reach OnCommand, with
            // its CommandParameter string naming the action to perform.
            CommandBinding cb = new CommandBinding(ApplicationCommands.NotACommand);
            cb.Executed += new ExecutedRoutedEventHandler(OnCommand);
            // CanExecute is always true, so elements routed through this binding are never
            // disabled by the command system; EnableElement is the way to disable them.
            cb.CanExecute += new CanExecuteRoutedEventHandler(cbCommand_CanExecute);
            this.CommandBindings.Add(cb);
            // DataContext is the control itself, so XAML bindings without an explicit source
            // resolve against its own properties.
            this.DataContext  = this;

			// actH is the dispatcher that most commands, clicks and dialog callbacks below hand
			// their string actions to.
			actH = new SLAction(this);
			TraceLog.Log("UI: MainView", this);

            // the database
            ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source= J:\StudioLine\DataBase\StudioLine3.mdb;Jet OLEDB:Database Locking Mode=0;Locale Identifier=1033";
            // Both connection strings name the same Jet data source.
            ImgVarsConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source= J:\StudioLine\DataBase\StudioLine3.mdb;Jet OLEDB:Database Locking Mode=0;Locale Identifier=1033";

            // The indexer reports progress through this control's IndexerProgress and keeps the
            // control as its parent.
            ixr.IndexerProgress = this.IndexerProgress;
            ixr.Parent = this;

            // InstalledFontNames is cleared before FillFontList runs, with Arial passed as the
            // font to use by default.
            InstalledFontNames = "";
            FillFontList(ref comboTextFont, "Arial");

 			// The remaining setup is deferred to Loaded, when the named dialogs in the tree can be
 			// wired.
 			this.Loaded += new System.Windows.RoutedEventHandler(MainViewLoadet);

			BottomBar.ShowCropPressed += new EventHandler(ShowCropDialog);

            _mc = this;
        }

        /// <summary>
        /// Wires crop and raw dialog events, calls ReadConfig, then applies the current room's
        /// stored widths to grid columns 1 and 5 (left and right bars).
        /// </summary>
        public void MainViewLoadet(object sender, System.Windows.RoutedEventArgs e)
        {
            CropDlg.CloseCropPressed += new EventHandler(CropDialog_CloseCropPressed);
            CropDlg.Callgallery += new EventHandler(CropDlg_Callgallery);
            CropDlg.UndockCropPressed += new EventHandler(UndockIt);
            CropDlg.AskSL4Image += new EventHandler(dockCrop_AskSL4Image);
            CropDlg.CallHelp += new EventHandler(CropDlg_CallHelp);
            CropDlg.Logging += new EventHandler(dockCrop_Logging);
            rawDlg.CloseRawPressed += new EventHandler(RawDlg_CloseRawPressed);
            ReadConfig();

            QuickSearch.FillAutoCompleteList += QuickSearch_FillAutoCompleteList;

            MiddlePart.ColumnDefinitions[1].Width = new GridLength(RoomsLeftWidth[((int)_CurrentRoom)]);
            MiddlePart.ColumnDefinitions[5].Width = new GridLength(RoomsRightWidth[((int)_CurrentRoom)]);

            // A bar is toggled only when its stored per-room state differs from what is shown, so
            // loading never flips a bar that is already right.
            if (RoomsRightBarOnOff[((int)_CurrentRoom)] != IsRightBarVisible()) ToggleRightBar();
            if (RoomsLeftBarOnOff[((int)_CurrentRoom)] != IsLeftBarVisible()) ToggleLeftBar();
            _mc = this;
        }

        /// <summary>
        /// Adds one auto-complete entry per string the indexer returns for the typed text; the
        /// event args must be a FillAutoComleteEvent.
        /// </summary>
        void QuickSearch_FillAutoCompleteList(object sender, EventArgs e)
        {
            var evnt = e as WPFAutoCompleteTextbox.FillAutoComleteEvent;
            var text = evnt.Text;

            foreach(var s in ixr.GetAutoCompList(text))
                QuickSearch.AddItem(new WPFAutoCompleteTextbox.AutoCompleteEntry(s));
        }

		/// <summary>
		/// The three view hotkeys go through GetMainView() and call the same click handlers the
		/// toolbar buttons use, with fresh empty RoutedEventArgs.
		/// </summary>
		public void hotKeysMiniatur_Pressed( object sender, EventArgs e)
	    {
			GetMainView().ThumbNails_Click( sender, new RoutedEventArgs());
	    }

		public void hotKeysDetail_Pressed( object sender, EventArgs e)
		{
			GetMainView().DetailView_Click( sender, new RoutedEventArgs());
		}

		public void hotKeysGeo_Pressed( object sender, EventArgs e)
		{
			GetMainView().GeoExplore_Click(sender,new RoutedEventArgs());
		}

		public void hotKeys_Pressed( object sender, EventArgs e)
		{
			// Opens the upgrade page modally with the value 5000, owned by the main frame window
			// so it centres on it.
			UpgradPage win = new UpgradPage(5000,this);
			MainView.SetParentMainWindowHandle(win);
			win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			win.ShowDialog();
		}

		/// <summary>
		/// The crop dialog passes its payload string as the sender; a non-string sender arrives as
		/// null.
		/// </summary>
		void CropDlg_CallHelp(object sender, EventArgs e)
		{
			string hugo = (sender as string);
            actH.Perform("Help", hugo);
		}

		void CropDlg_Callgallery(object sender, EventArgs e)
		{
			string hugo = (sender as string);
			actH.Perform("SetCropData", hugo);
		}

		/// <summary>
		/// Sets the closing flag first, then closes the browser window if it is shown, writes the
		/// config and stops the search timer and crop dispatcher timer before saving view settings.
		/// </summary>
		public void StudioLineClosing()
		{
			_StudioLineClosing = true;
			if(mcBrowserWnd!=null && mcBrowserWnd.IsVisible) mcBrowserWnd.Close();
            WriteConfig();
            timerSearch.Stop();
			CropDlg.StopDispatcherTimer();
			SLRegistry Reg = new SLRegistry();
			if(!string.IsNullOrWhiteSpace(_LastRightPanePhoto))
				Reg.SetCurrentUserValue("View", "RightPanePhoto", _LastRightPanePhoto);
			if(!string.IsNullOrWhiteSpace(_LastRightPaneWeb))
				Reg.SetCurrentUserValue("View", "RightPaneWeb", _LastRightPaneWeb);
			if(!string.IsNullOrWhiteSpace(_LastRightPaneCollage))
				Reg.SetCurrentUserValue("View", "RightPaneCollage", _LastRightPaneCollage);
			// Stores 1 when the tags properties panel is Visible and 0 for Hidden or Collapsed.
			Reg.SetCurrentUserValue("Tags", "PropertiesExpanded",(TagsProperties.Visibility!=Visibility.Visible)?0:1);
		}

		private void OnCommand(object sender, ExecutedRoutedEventArgs e)
		{
            // The command parameter's string form is the action name; no extra argument is passed.
            actH.Perform(e.Parameter.ToString(), null);
		}

		private void cbCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

        private void ThumbsViewHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void GeoViewHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void TreeView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// The import toggle button is reset to unchecked right after the action, so it acts as a
        /// push button.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("ImportClicked", null);
            (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Looks up a named button and makes its click run CommandText; names that are missing or
        /// not buttons are ignored. Calling it twice for one element adds the Click handler twice.
        /// </summary>
        public void SetElementCommand(string ElementName, string CommandText)
		{
			try
			{
				var fe = this.FindName(ElementName) as System.Windows.Controls.Primitives.ButtonBase;
				if(fe != null)
				{
					fe.CommandParameter = CommandText;
					fe.Click += new System.Windows.RoutedEventHandler(CommandElementClick);
				}
			}
			catch(Exception e)
			{
				SLMsgBox.Show(string.Format("Exception occoured:{0}\nElement:{1}\n{2}\nin SetElementCommand", e.Message, ElementName, CommandText));
			}
		}

        /// <summary>
        /// Enables or disables a named button; names that are missing or not buttons are ignored,
        /// and lookup errors are shown in a message box.
        /// </summary>
        public void EnableElement(string ElementName, bool bEnable)
        {
            try
            {
                var fe = this.FindName(ElementName) as System.Windows.Controls.Primitives.ButtonBase;
                if (fe != null)
                {
                    fe.IsEnabled = bEnable;
                }
            }
            catch (Exception e)
            {
                SLMsgBox.Show(string.Format("Exception occoured:{0}\nElement:{1}\n{2}\nin EnableElement", e.Message, ElementName, bEnable));
            }
        }

        /// <summary>
        /// Clear and refresh both update the bottom bar and tell an open preview window to check
        /// the selection with false, while CheckNewSelection passes true.
        /// </summary>
        public void OnClearDisplay()
        {
            BottomBar.UpdateButtons();
            if (wndPreview != null) wndPreview.CheckNewSelection(false);
        }

        public void OnRefreshDisplay()
        {
            BottomBar.UpdateButtons();
            if (wndPreview != null) wndPreview.CheckNewSelection(false);
        }

        public void OnSelectionChanged()
        {
            BottomBar.UpdateButtons();
        }

        public void CheckNewSelection()
        {
            BottomBar.UpdateButtons();
            if (wndPreview != null) wndPreview.CheckNewSelection(true);
        }
        
        /// <summary>
        /// Rebuilds the folder combo box with two items: DirID -411 holds the grid with path and
        /// count texts and is the one selected, while -412 holds the plain shortened path text.
        /// </summary>
        public void UI_SetCurrentFolderInfo(string strPath,string strAdd, int NumberOfItems, int NumberOfSelectedItems,bool HasParent,bool IsInSearch)
		{
			try
			{
                char sep = '\\';
                // A path that contains newlines is shortened at newline breaks instead of at
                // backslashes.
                if (strPath.Contains('\n')) sep = '\n';
				// The path is shortened with an ellipsis to fit the combo width, and strAdd is
				// appended after a space.
				string item = string.Format("{0} {1}", TextUtils.ShortenWithEllipsisAsPath(strPath, Convert.ToInt32(comboRecentImageFolders.Width), comboRecentImageFolders.FontSize, sep), strAdd);

                try
                {
                    if (comboRecentImageFolders.Items.Count > 0) comboRecentImageFolders.Items.Clear();
                }
                catch (Exception)
                {
                }

                SelectionBoxItem entry3 = new SelectionBoxItem();
                // FindResource gives a new FolderStuffGrid on every call (not shared). Its first
                // child is the path text and its second is the count text, so the child order in
                // XAML must stay as it is.
                System.Windows.Controls.Grid DetailGrid   = this.FindResource("FolderStuffGrid") as System.Windows.Controls.Grid;
                DetailGrid.Visibility = Visibility.Visible;
                TextBlock txt = DetailGrid.Children[0] as TextBlock;
                txt.Text = item;
                TextBlock txt1 = DetailGrid.Children[1] as TextBlock;
                // A negative item count means unknown: the count text is dimmed to 40% opacity and
                // formatted with 0 selected of "?".
                if (NumberOfItems >= 0)
                {
                    txt1.Opacity = 1.0;
                    txt1.Text = string.Format(GetLocString("Room.SelectedImages"), NumberOfSelectedItems, NumberOfItems);
                }
                else 
                {
                    txt1.Opacity = 0.4;
                    txt1.Text = string.Format(GetLocString("Room.SelectedImages"), 0, "?");
                }

                // The path text gets the width left after the count text and 15 units of padding;
                // for example a 400 wide combo with a 120 wide count text gives 265.
                txt.Width = comboRecentImageFolders.Width - TextUtils.MeasureString(txt1.Text, comboRecentImageFolders.FontSize) - 15.0;

                entry3.Content = DetailGrid;
                entry3.DirID   = -411;

                comboRecentImageFolders.Items.Add(entry3);

				SelectionBoxItem entry2 = new SelectionBoxItem();
                entry2.Content   = item;
                entry2.DirID    = -412;
                comboRecentImageFolders.Items.Add(entry2);

                // Selecting index 0 shows the grid item, and the tooltip shows the full path with
                // newlines turned back into backslashes.
                comboRecentImageFolders.SelectedIndex = 0;
                comboRecentImageFolders.ToolTip = strPath.Replace('\n','\\');
            }
            catch (Exception)
			{
            }

            // Any failure while building the combo is swallowed, and these button states are still
            // updated.
            IA_AlbumUp.IsEnabled = ( HasParent);
			bool bAllowModifyTheOrder = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 1);
            // Save and restore of the order are shown only outside a search and when user flag 1
            // allows changing the order.
            if (IsInSearch || !bAllowModifyTheOrder)
            {
                SaveOrderSeparator.Visibility = Visibility.Collapsed;
                SaveOrderSave     .Visibility = Visibility.Collapsed;
                SaveOrderRestore  .Visibility = Visibility.Collapsed;
            }
            else
            {
                SaveOrderSeparator.Visibility = Visibility.Visible;
                SaveOrderSave     .Visibility = Visibility.Visible;
                SaveOrderRestore  .Visibility = Visibility.Visible;
            }
		}

		/// <summary>
		/// Fills the page combo the same way as the folder combo, but both items carry the same
		/// plain shortened text, and then refreshes the room switcher.
		/// </summary>
		public void UI_SetCurrentPageInfo(string strPage, bool bHasLocalLayout, bool bShowLayoutTemplate)
		{
			string item = TextUtils.ShortenWithEllipsisAsPath(strPage, Convert.ToInt32(comboRecentPages.Width), comboRecentPages.FontSize, '\\');
            try
            {
                try
                {
                    if (comboRecentPages.Items.Count > 0) comboRecentPages.Items.Clear();
                }
                catch (Exception)
                {
                }
                SelectionBoxItem entry1 = new SelectionBoxItem();
                entry1.Content = item;
                entry1.DirID    = -411;
                comboRecentPages.Items.Add(entry1);
                
                SelectionBoxItem entry2 = new SelectionBoxItem();
                entry2.Content  = item;
                entry2.DirID    = -412;
                comboRecentPages.Items.Add(entry2);

                comboRecentPages.SelectedIndex = 0;
                comboRecentPages.ToolTip = strPage;
            }
			catch(Exception)
			{
			}
            UpdateRoomDropdown(bHasLocalLayout, bShowLayoutTemplate);
		}

		/// <summary>
		/// Each axis value 0, 1 or 2 picks a normal and a focus image from the packed resources;
		/// other values leave the current images unchanged.
		/// </summary>
		public void SetPageAlignment(int nAlignH, int nAlignV)
		{
			try
			{
				switch( nAlignH)
				{
				case 0:
                    PE_AlignHorizontal.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-links.png"));
                    PE_AlignHorizontal.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-links_color.png"));
                    break;
				case 1:
                    PE_AlignHorizontal.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-mitte.png"));
                    PE_AlignHorizontal.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-mitte_v_color.png"));
                    break;
				case 2:
                    PE_AlignHorizontal.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-rechts.png"));
                    PE_AlignHorizontal.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-rechts_color.png"));
                    break;
				}
			}
			catch
			{
			}
			// The vertical switch has its own try, so a failed horizontal image load does not stop
			// the vertical update.
			try
			{
				switch( nAlignV)
				{
				case 0:
                    PE_AlignVertical.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-oben.png"));
                    PE_AlignVertical.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-oben_color.png"));
                    break;
				case 1:
                    PE_AlignVertical.NormalImage        = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-mitte_h.png"));
                    PE_AlignVertical.FocusImage         = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-mitte_h_color.png"));
                    break;
				case 2:
                    PE_AlignVertical.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-unten.png"));
                    PE_AlignVertical.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_layout-unten_color.png"));
                    break;
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Gallery shows the alignment and rollover buttons only for the web product; design and
		/// layout template always show them; print collage shows only element alignment and hides
		/// the text link; any other room hides the whole toolbar.
		/// </summary>
		protected void UpdatePageEditorToolbar()
		{
			switch(_CurrentRoom)
			{
			case StudioLineRoom.Gallery:
				ToolbarPageEditor.Visibility = Visibility.Visible;
                if (GetProduct() == Product.StudioLineWeb)
                {
                    PE_AlignHorizontal.Visibility = Visibility.Visible;
                    PE_AlignVertical.Visibility = Visibility.Visible;
                    PE_RolloverMode.Visibility = Visibility.Visible;
                    PE_AlignElements.Visibility = Visibility.Visible;
                }
                else
                {
                    PE_AlignHorizontal.Visibility = Visibility.Collapsed;
                    PE_AlignVertical.Visibility = Visibility.Collapsed;
                    PE_RolloverMode.Visibility = Visibility.Collapsed;
                    PE_AlignElements.Visibility = Visibility.Collapsed;
                }
                TextLink.Visibility = Visibility.Visible;
				break;
			case StudioLineRoom.Design:
            case StudioLineRoom.LayoutTemplate:
				ToolbarPageEditor.Visibility = Visibility.Visible;
				PE_AlignHorizontal.Visibility = Visibility.Visible;
				PE_AlignVertical.Visibility   = Visibility.Visible;
				PE_RolloverMode.Visibility    = Visibility.Visible;
				PE_AlignElements.Visibility   = Visibility.Visible;
                TextLink.Visibility = Visibility.Visible;
				break;
			case StudioLineRoom.PrintCollage:
				ToolbarPageEditor.Visibility  = Visibility.Visible;
				PE_AlignHorizontal.Visibility = Visibility.Collapsed;
				PE_AlignVertical.Visibility   = Visibility.Collapsed;
				PE_RolloverMode.Visibility    = Visibility.Collapsed;
				PE_AlignElements.Visibility   = Visibility.Visible;
                TextLink.Visibility = Visibility.Collapsed;
				break;
			default:
				ToolbarPageEditor.Visibility = Visibility.Collapsed;
				break;
			}

			// IsVisible, unlike Visibility, is false when an ancestor such as the toolbar is not
			// shown, so in the default case both separators collapse too.
			if(PE_AlignHorizontal.IsVisible || PE_AlignVertical.IsVisible || PE_RolloverMode.IsVisible)
				sep_PageAlignment.Visibility = Visibility.Visible;
			else
				sep_PageAlignment.Visibility = Visibility.Collapsed;

			if(PE_AlignElements.IsVisible)
				sep_ElementAlignment.Visibility = Visibility.Visible;
			else
				sep_ElementAlignment.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Only the web product shows the room switcher, and the list is rebuilt on each call with
		/// DirID 0 for page editor, 1 for layout and 2 for layout template.
		/// </summary>
		protected void UpdateRoomDropdown(bool bHasLocalLayout, bool bShowLayoutTemplate)
		{
			if(GetProduct()==Product.StudioLineWeb)
			{
				try
				{
					if(comboSwitchRoom.Items.Count>0) comboSwitchRoom.Items.Clear();
				}
				catch
				{
				}
				// The two flags are kept so later code can rebuild the same list.
				_RoomHasLocalLayout = bHasLocalLayout;
				_RoomShowLayoutTemplate = bShowLayoutTemplate;

				if( Room == StudioLineRoom.Gallery || Room == StudioLineRoom.Design || 
											 Room == StudioLineRoom.LayoutTemplate )
				{
                    // just always add the Page Editor as it can't be totally switched off 
					SelectionBoxItem item = new SelectionBoxItem();
					item.Content = TranslationManager.Instance.Translate("Room.PageEditor").ToString();
					item.DirID    = (long) 0;
					comboSwitchRoom.Items.Add(item);
					if(Room == StudioLineRoom.Gallery)
						comboSwitchRoom.SelectedIndex = comboSwitchRoom.Items.Count - 1;
				}
                // always add the layout if empty layout is in the background
                if (bHasLocalLayout ||  Room == StudioLineRoom.Design) 
                {
                    SelectionBoxItem item = new SelectionBoxItem();
                    item.Content = TranslationManager.Instance.Translate("Room.Layout").ToString();
                    item.DirID = (long)1;
                    comboSwitchRoom.Items.Add(item);
                    if (Room == StudioLineRoom.Design)
                        comboSwitchRoom.SelectedIndex = comboSwitchRoom.Items.Count - 1;
                }
                // Example: in Gallery with a local layout and no template, the list holds page
                // editor (selected) and layout, so two items make the switcher visible.
                if ((bShowLayoutTemplate && Room == StudioLineRoom.Gallery) || Room == StudioLineRoom.LayoutTemplate)
				{
					SelectionBoxItem item = new SelectionBoxItem();
					item.Content = TranslationManager.Instance.Translate("Room.LayoutTemplate").ToString();
					item.DirID    = (long) 2;
					comboSwitchRoom.Items.Add(item);
					if(Room == StudioLineRoom.LayoutTemplate)
						comboSwitchRoom.SelectedIndex = comboSwitchRoom.Items.Count - 1;
				}
				// A single entry leaves nothing to switch to, so the combo only appears with two
				// or more items.
				if(comboSwitchRoom.Items.Count>1)
					comboSwitchRoom.Visibility   = Visibility.Visible;
				else
					comboSwitchRoom.Visibility   = Visibility.Collapsed;
			}
			else
			{
				comboSwitchRoom.Visibility   = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Owns a window by the native main frame handle, falling back to the process main window
		/// handle when that handle is zero.
		/// </summary>
		public static void SetParentMainWindowHandle(Window w)
		{
			System.Windows.Interop.WindowInteropHelper wndOwner = new System.Windows.Interop.WindowInteropHelper(w);
			wndOwner.Owner = StudioLineMainFrame;
			if(wndOwner.Owner == IntPtr.Zero)
				wndOwner.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
		}

		/// <summary>
		/// Owns a window by the WPF window that contains this control.
		/// </summary>
		public void SetParentMainWindow(Window w)
		{
			w.Owner = Window.GetWindow(this);
		}


		/// <summary>
		/// Appends one block per call to a log file named after the current day, with application
		/// data, the exception chain and stack, and every loaded module with its version and memory
		/// size.
		/// </summary>
		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			
			Exception ex = (Exception) e.ExceptionObject;
			
			System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetEntryAssembly();
			Process p = Process.GetCurrentProcess();
			using (StreamWriter sw = new StreamWriter(string.Format("D:\\StudioLine3\\Log\\{0}.log",DateTime.Now.ToString("yyyy-MM-dd")), true))
			{
				sw.WriteLine("==============================================================================");
				sw.WriteLine(myAssembly.FullName);
				sw.WriteLine("------------------------------------------------------------------------------");
				sw.WriteLine("Application Information");
				sw.WriteLine("------------------------------------------------------------------------------");
				sw.WriteLine("Time         : " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
				sw.WriteLine("Program      : " + myAssembly.Location);
				sw.WriteLine("User         : " + Environment.UserName);
				sw.WriteLine("Computer     : " + Environment.MachineName);
				sw.WriteLine("OS           : " + Environment.OSVersion.ToString());
				sw.WriteLine("Culture      : " + System.Globalization.CultureInfo.CurrentCulture.Name);
				sw.WriteLine("Processors   : " + Environment.ProcessorCount);
				sw.WriteLine("Working Set  : " + Environment.WorkingSet.ToString());
				sw.WriteLine("Framework    : " + Environment.Version.ToString());
				sw.WriteLine("Run Time     : " + (DateTime.Now - Process.GetCurrentProcess().StartTime).ToString());
				sw.WriteLine("------------------------------------------------------------------------------");
				sw.WriteLine("Exception Information");
				sw.WriteLine("------------------------------------------------------------------------------");
				sw.WriteLine("Source       : " + ex.Source.ToString().Trim());
				sw.WriteLine("Method       : " + ex.TargetSite.Name.ToString());
				sw.WriteLine("Type         : " + ex.GetType().ToString());
				sw.WriteLine("Error        : " + GetExceptionStack(ex));
				sw.WriteLine("Stack Trace  : " + ex.StackTrace.ToString().Trim());
				sw.WriteLine("------------------------------------------------------------------------------");
				sw.WriteLine("Loaded Modules");
				sw.WriteLine("------------------------------------------------------------------------------");
				// A module whose file cannot be read gets a short line instead, and any other
				// error for a module is skipped so the rest are still written.
				foreach (ProcessModule pm in p.Modules)
				{
					try
					{
						sw.WriteLine(pm.FileName + " | " + pm.FileVersionInfo.FileVersion + " | " + pm.ModuleMemorySize.ToString());
					}
					catch (FileNotFoundException)
					{
						sw.WriteLine("File Not Found: " + pm.ToString());
					}
					catch (Exception) {}

				}
				sw.WriteLine("==============================================================================");
				sw.Flush();
			}
		}

		/// <summary>
		/// Joins the message of the exception and every inner exception, outermost first, one per
		/// line.
		/// </summary>
		static string GetExceptionStack(Exception e)
		{
			StringBuilder s = new StringBuilder();
			s.Append(e.Message);
			while(e.InnerException != null)
			{
				e = e.InnerException;
				s.Append(Environment.NewLine);
				s.Append(e.Message);
			}

			return s.ToString();
		}

		/// <summary>
		/// If the error dialog itself fails, a fallback box is shown and the application exits in
		/// finally, even when that fallback also fails.
		/// </summary>
		private static void Form1_UIThreadException(object sender, ThreadExceptionEventArgs t)
		{
            var result = System.Windows.Forms.DialogResult.Cancel;
			try
			{
				result = ShowThreadExceptionDialog("Windows Forms Error", t.Exception);
			}
			catch
			{
				try
				{
					MessageBox.Show("Fatal Windows Forms Error",
						"Fatal Windows Forms Error", MessageBoxButton.OK,MessageBoxImage.Error);
				}
				finally
				{
					System.Windows.Forms.Application.Exit();
				}
			}

			// Exits the program when the user clicks Abort.
			if (result == System.Windows.Forms.DialogResult.Abort)
				System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Shows the exception message in a box unless HResult equals the one value excluded here;
		/// if showing fails, the application exits.
		/// </summary>
		static void CurrentDomain_UnhandledException2(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				Exception ex = (Exception)e.ExceptionObject;
				string errorMsg = "An application error occurred. Please contact the adminstrator with the following information:\n\n";

				if (ex.HResult != -2146233029)
					MessageBox.Show(errorMsg + ex.Message, "Fatal Non-UI Error", MessageBoxButton.OK, MessageBoxImage.Error);

			}
			catch (Exception)
			{
				try
				{
				}
				finally
				{
					System.Windows.Forms.Application.Exit();
				}
			}
		}

		/// <summary>
		/// Builds the message from the exception message and stack trace and shows it with only an
		/// OK button.
		/// </summary>
		private static System.Windows.Forms.DialogResult ShowThreadExceptionDialog(string title, Exception e)
		{
			string errorMsg = "An application error occurred. Please contact the adminstrator with the following information:\n\n";
			errorMsg = errorMsg + e.Message + "\n\nStack Trace:\n" + e.StackTrace;
			return (System.Windows.Forms.DialogResult)MessageBox.Show(errorMsg, title, MessageBoxButton.OK, MessageBoxImage.Error);
		}
		private static FieldInfo _menuDropAlignmentField;
		/// <summary>
		/// Re-applies the popup alignment whenever it is called for a changed system parameter.
		/// </summary>
		private static void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			EnsureStandardPopupAlignment();
		}

		/// <summary>
		/// Writes false into the private field only when the system reports the other alignment and
		/// the reflection lookup succeeded, so drop-downs open at their left edge.
		/// </summary>
		private static void EnsureStandardPopupAlignment()
		{
			if (SystemParameters.MenuDropAlignment && (_menuDropAlignmentField != null))
			{
				_menuDropAlignmentField.SetValue(null, false);
			}
		}


		System.Windows.Forms.Timer timerTagListFilter = new System.Windows.Forms.Timer();

        /// <summary>
        /// Per-room side-bar state indexed by (int)_CurrentRoom; the constructor sets both on-off
        /// arrays to true, while the width arrays start at 0.
        /// </summary>
        private bool[] RoomsRightBarOnOff    = new bool[200];
        private bool[] RoomsLeftBarOnOff     = new bool[200];
        private double[] RoomsLeftWidth      = new double[200];
        private double[] RoomsRightWidth     = new double[200];

        /// <summary>
        /// Defaults of 320 for each bar; hiding the left bar overwrites leftWidth with its last
        /// shown width.
        /// </summary>
        private double leftWidth              = 320;
        private double rightWidth             = 320;
        public Indexer ixr                   = new Indexer();
        /// <summary>
        /// Three column widths, each starting at zero.
        /// </summary>
        private GridLength[] rColWidths = new GridLength[3] { new GridLength(0), new GridLength(0), new GridLength(0) };
        private string _separator = "";
        private string _filter = "";
        protected string _sTagsListTitle = "";

		/// <summary>
		/// A left bar with an actual width above zero counts as shown: hiding stores that width for
		/// the current room and sets the column to 0, showing restores the stored room width.
		/// </summary>
		public void ToggleLeftBar()
		{
			if (LeftTabs.ActualWidth > 0)
			{
				MiddlePart.ColumnDefinitions[1].Width = new GridLength(0);
                RoomsLeftWidth[((int)_CurrentRoom)] = LeftTabs.ActualWidth;
                leftWidth = LeftTabs.ActualWidth;
                LeftOff.Visibility = Visibility.Visible;
                LeftOn.Visibility = Visibility.Hidden;
            }
			else
			{
				MiddlePart.ColumnDefinitions[1].Width = new GridLength(RoomsLeftWidth[((int)_CurrentRoom)]);
                LeftOff.Visibility = Visibility.Hidden;
                LeftOn.Visibility = Visibility.Visible;
            }
            // Each toggle saves both bars' widths and visibility for the current room right away.
            WriteConfigAttributes((int)_CurrentRoom, RoomsLeftWidth[((int)_CurrentRoom)], RoomsRightWidth[((int)_CurrentRoom)], IsLeftBarVisible(), IsRightBarVisible());
		}

 
	}
}
