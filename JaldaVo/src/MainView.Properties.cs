/*
 * Exposes the properties and small methods through which the hosting application configures and
 * drives this WPF control: the active room, database connection strings, the data folder, and
 * native window handles that are embedded into XAML host elements. The Room setter is the central
 * path. It saves the outgoing room's side-bar layout, then sets toggles, menus and tabs for the
 * incoming room. Next it hides features according to user flags queried through actH, reopens the
 * remembered right pane and finally restores the bar widths and on/off state for the new room.
 * Each handle setter wraps a nonzero handle in a ControlSLTreeHost inside a HostWindow and
 * installs it as the Child of the matching host element. The connection-string setters fan one
 * value out to ixr, MediaCenterSync and the variable trees. State is shared through fields such as
 * _CurrentRoom, the per-room layout arrays and the _LastRightPane* strings.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.ServiceModel;
using Microsoft.Win32;
using MahApps.Metro;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using ZoomAndPan;
using System.ServiceModel.Channels;
using BjSTools;
using JaldaVo.StudioLineTableAdapters;
using static JaldaVo.StudioLine;
using System.Windows.Interop;
using HwndExtensions;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Net.Http;
using static System.Net.Mime.MediaTypeNames;
using System.ServiceModel.Configuration;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Dynamic;
using Lucene.Net.Store;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Serialization;

namespace JaldaVo
{
    using RoutedEventHandler = System.Windows.RoutedEventHandler;

    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The flag is stored before the image swap, so it holds the new value even when loading a
        /// pack image throws; such exceptions are swallowed and the button keeps its previous
        /// images.
        /// </summary>
        public bool PageRolloverMode
        {
            get { return _PageIsInRolloverMode; }
            set
            {
                _PageIsInRolloverMode = value;
                try
                {
                    // Active mode uses the active and active-hover images; inactive mode pairs a
                    // grey normal image with a coloured focus image.
                    if (_PageIsInRolloverMode)
                    {
                        PE_RolloverMode.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_rollover_active.png"));
                        PE_RolloverMode.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_rollover_active_hover.png"));
                    }
                    else
                    {
                        PE_RolloverMode.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_rollover_grey.png"));
                        PE_RolloverMode.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/PE TopBar/but_rollover_color.png"));
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Has no backing field; the state is the TextCopyStyle check box itself, so the getter
        /// treats an unset (null) IsChecked as false.
        /// </summary>
        public bool TextEditorCopyMode
        {
            get { return TextCopyStyle.IsChecked == true; }
            set
            {
                // Setting true does nothing while the check box is disabled, and it does not
                // refresh the toolbar here.
                if (value == true)
                {
                    if (TextCopyStyle.IsEnabled)
                    {
                        TextCopyStyle.IsChecked = true;
                    }
                }
                else
                {
                    // Turning the mode off only acts when it is currently on; only then is the
                    // text toolbar refreshed with an empty argument and copy mode false.
                    if (TextCopyStyle.IsChecked == true)
                    {
                        TextCopyStyle.IsChecked = false;
                        UpdateTextEditorToolbar("", false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows "Beta " followed by GetVersion(true) only when VersionIsBeta reports true;
        /// otherwise the version text is cleared.
        /// </summary>
        public void SetVersionInfo()
        {
            versionTxt.Text = VersionIsBeta() ? string.Format("Beta {0}", GetVersion(true)) : "";
        }
      
        /// <summary>
        /// Setting a room runs the whole layout switch, even when the value equals the current
        /// room; only tab selection and closing the preview window are skipped in that case.
        /// </summary>
        public StudioLineRoom Room
        {
            get { return _CurrentRoom; }
            set
            {
                TraceLog.Log(String.Format("UI: Setting Room to {0}]", value), this);
                string sTarget = "Filters";
                // The old room is captured before _CurrentRoom is overwritten, because later steps
                // compare it with the new room to decide whether to change the selected tab and
                // close the preview window.
                StudioLineRoom ssOldRoom = _CurrentRoom;
                StudioLineRoom newRoom = value;
                // The per-room arrays are indexed by the room enum cast to int, so every room
                // value must be a valid index. Widths are recorded only while a bar is visible, so
                // a hidden bar keeps the last width it had when shown.
                RoomsRightBarOnOff[(int)_CurrentRoom] = IsRightBarVisible();
                RoomsLeftBarOnOff[(int)_CurrentRoom] = IsLeftBarVisible();
                if (IsLeftBarVisible()) RoomsLeftWidth[(int)_CurrentRoom] = LeftTabs.ActualWidth;
                if (IsRightBarVisible()) RoomsRightWidth[(int)_CurrentRoom] = RightTabs.ActualWidth;
                // The outgoing room's widths and visibility are written before ReadConfig runs.
                WriteConfigAttributes((int)_CurrentRoom, RoomsLeftWidth[(int)_CurrentRoom], RoomsRightWidth[(int)_CurrentRoom], IsLeftBarVisible(), IsRightBarVisible());
                ReadConfig();
                // Room values with no case leave the panels as they are, and sTarget stays
                // "Filters".
                switch ((int)value)
                {
                    case (int)StudioLineRoom.ImageBank:
                        TraceLog.Log("UI: room imagebank", this);
                        IA.IsChecked = true;
                        Web.IsChecked = false;
                        Collagen.IsChecked = false;
                        PhotoToggle.Visibility = Visibility.Visible;
                        WebToggle.Visibility = Visibility.Collapsed;
                        CollagenToggle.Visibility = Visibility.Collapsed;
                        OrgTab.IsSelected = true;
                        BottomBar.DisplayMode = ControlBarOnBottom.Display.ImageArchive;
                        BottomBar.Visibility = Visibility.Visible;
                        MenuPage.Visibility = Visibility.Collapsed;
                        MenuTextprocessing.Visibility = Visibility.Collapsed;
                        AddToPage.Visibility = Visibility.Collapsed;
                        AddToPage_HTML.Visibility = Visibility.Collapsed;
                        // DetailView, TimeTab and Searching each depend on a separate actH feature
                        // check.
                        if (actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 3))
                            DetailView.Visibility = Visibility.Visible;
                        else
                            DetailView.Visibility = Visibility.Collapsed;
                        WebLayout.Visibility = Visibility.Collapsed;
                        // WebLayout is collapsed in this room, so a selection on it moves to
                        // OrgTab rather than staying on a hidden tab.
                        if (WebLayout.IsSelected) OrgTab.IsSelected = true;
                        if (actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 2))
                            TimeTab.Visibility = Visibility.Visible;
                        else
                        {
                            TimeTab.Visibility = Visibility.Collapsed;
                            if (TimeTab.IsSelected) OrgTab.IsSelected = true;
                        }
                        if (actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 23))
                            Searching.Visibility = Visibility.Visible;
                        else
                            Searching.Visibility = Visibility.Collapsed;

                        TraceLog.Log("UI: room imagebank before get lastpane value", this);
                        // Loads from the registry only when the cached field is blank, so once a
                        // pane has been remembered the in-memory value takes precedence.
                        GetLastPaneValue(ref _LastRightPanePhoto, "RightPanePhoto", "Filters");
                        ObjectTree.Visibility = Visibility.Collapsed;
                        // The object tree is never shown in this room, so a remembered
                        // "ObjectTree" pane falls back to "Filters".
                        if (ObjectTree.IsSelected || (_LastRightPanePhoto == "ObjectTree"))
                            _LastRightPanePhoto = "Filters";
                        // The Keywords tab requires at least the StudioLinePhotoClassic product
                        // level; below that, a remembered Keywords pane falls back to Filters.
                        if (IsMinProduct(Product.StudioLinePhotoClassic))
                            KeywordsTab.Visibility = Visibility.Visible;
                        else
                        {
                            KeywordsTab.Visibility = Visibility.Collapsed;
                            if (KeywordsTab.IsSelected || (_LastRightPanePhoto == "Keywords"))
                                _LastRightPanePhoto = "Filters";
                        }
                        // Makes the thumbnail host a focus scope and focuses its hosted child, so
                        // keyboard input goes to the thumbnails after the switch.
                        FocusManager.SetIsFocusScope(ThumbsViewHost, true);
                        FocusManager.SetFocusedElement(ThumbsViewHost, ThumbsViewHost.Child);
                        sTarget = _LastRightPanePhoto;
                        TraceLog.Log("UI: room imagebank before break", this);
                        break;
                    // The web, layout-template and text-template rooms share one panel setup and
                    // one remembered pane, _LastRightPaneWeb.
                    case (int)StudioLineRoom.WebCreator:
                    case (int)StudioLineRoom.LayoutTemplate:
                    case (int)StudioLineRoom.TextTemplate:
                        IA.IsChecked = false;
                        Web.IsChecked = true;
                        Collagen.IsChecked = false;
                        PhotoToggle.Visibility = Visibility.Collapsed;
                        WebToggle.Visibility = Visibility.Visible;
                        CollagenToggle.Visibility = Visibility.Collapsed;
                        BottomBar.DisplayMode = ControlBarOnBottom.Display.ImageArchive;
                        BottomBar.Visibility = Visibility.Collapsed;
                        // The content tab is chosen only on a real room change, so setting the
                        // same room again keeps the user's current tab. LayoutTemplate opens
                        // WebLayout; the other two rooms open WebTab.
                        if (newRoom != ssOldRoom)
                        {
                            if (value == StudioLineRoom.LayoutTemplate) WebLayout.IsSelected = true;
                            else WebTab.IsSelected = true;
                        }
                        MenuPage.Visibility = Visibility.Visible;
                        MenuTextprocessing.Visibility = Visibility.Visible;
                        // AddToPage items appear only when the product is exactly StudioLineWeb,
                        // while WebLayout and ObjectTree below use the at-least IsMinProduct test.
                        if (GetProduct() == MainView.Product.StudioLineWeb)
                        {
                            AddToPage.Visibility = Visibility.Visible;
                            AddToPage_HTML.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            AddToPage.Visibility = Visibility.Collapsed;
                            AddToPage_HTML.Visibility = Visibility.Collapsed;
                        }
                        DetailView.Visibility = Visibility.Collapsed;
                        // The font combo is filled with the current text font selected, or "Arial"
                        // when the name is blank.
                        FillFontList(ref comboTextFont, String.IsNullOrWhiteSpace(_TextEdit.Name) ? "Arial" : _TextEdit.Name);
                        if (IsMinProduct(Product.StudioLineWeb))
                            WebLayout.Visibility = Visibility.Visible;
                        else
                        {
                            WebLayout.Visibility = Visibility.Collapsed;
                            if (WebLayout.IsSelected) OrgTab.IsSelected = true;
                        }
                        TimeTab.Visibility = Visibility.Collapsed;
                        if (TimeTab.IsSelected) OrgTab.IsSelected = true;
                        GetLastPaneValue(ref _LastRightPaneWeb, "RightPaneWeb", "Filters");
                        if (IsMinProduct(Product.StudioLineWeb))
                            ObjectTree.Visibility = Visibility.Visible;
                        else
                        {
                            ObjectTree.Visibility = Visibility.Collapsed;
                            if (ObjectTree.IsSelected || (_LastRightPaneWeb == "ObjectTree"))
                                _LastRightPaneWeb = "Filters";
                        }
                        KeywordsTab.Visibility = Visibility.Collapsed;
                        if (KeywordsTab.IsSelected || (_LastRightPaneWeb == "Keywords"))
                            _LastRightPaneWeb = "Filters";
                        sTarget = _LastRightPaneWeb;
                        break;
                    // The collage room always selects PrintPrjTab and never offers ObjectTree or
                    // Keywords as the remembered pane.
                    case (int)StudioLineRoom.PrintCollage:
                        IA.IsChecked = false;
                        Web.IsChecked = false;
                        Collagen.IsChecked = true;
                        PhotoToggle.Visibility = Visibility.Collapsed;
                        WebToggle.Visibility = Visibility.Collapsed;
                        CollagenToggle.Visibility = Visibility.Visible;
                        PrintPrjTab.IsSelected = true;
                        BottomBar.Visibility = Visibility.Collapsed;
                        MenuPage.Visibility = Visibility.Visible;
                        MenuTextprocessing.Visibility = Visibility.Visible;
                        AddToPage.Visibility = Visibility.Visible;
                        AddToPage_HTML.Visibility = Visibility.Collapsed;
                        DetailView.Visibility = Visibility.Collapsed;
                        WebLayout.Visibility = Visibility.Collapsed;
                        if (WebLayout.IsSelected) OrgTab.IsSelected = true;
                        TimeTab.Visibility = Visibility.Collapsed;
                        if (TimeTab.IsSelected) OrgTab.IsSelected = true;
                        GetLastPaneValue(ref _LastRightPaneCollage, "RightPaneCollage", "Filters");
                        ObjectTree.Visibility = Visibility.Collapsed;
                        if (ObjectTree.IsSelected || (_LastRightPaneCollage == "ObjectTree"))
                            _LastRightPaneCollage = "Filters";
                        KeywordsTab.Visibility = Visibility.Collapsed;
                        if (KeywordsTab.IsSelected || (_LastRightPaneCollage == "Keywords"))
                            _LastRightPaneCollage = "Filters";
                        sTarget = _LastRightPaneCollage;
                        break;
                }
                // _CurrentRoom changes only after the switch, so code inside the switch that reads
                // it still sees the outgoing room.
                _CurrentRoom = value;

                // ... hide button and menu items if option is not active for user
                bool fbImport = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 1);
                bool fbExport = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 2);
                bool fbLock = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 3);
                bool fbCorrRetouch = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 4);
                bool fbEditPhoto = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 5);
                bool fbPageLayout = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 6);
                bool fbPrint2 = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 7);
                bool fbGeo = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 8);
                bool fbShare = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 9);
                bool fbVariables2 = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 11);
                if (!fbImport)
                {
                    ImportBtn.Visibility = Visibility.Collapsed;
                    NewFolder.Visibility = Visibility.Collapsed;
                    New_NewFolder.Visibility = Visibility.Collapsed;
                }
                // Without the photo-editing flag, Delete stays visible but is disabled.
                if (!fbEditPhoto) Delete.IsEnabled = false;
                if (!fbPageLayout)
                {
                    Web.Visibility = Visibility.Collapsed;
                    New_NewWebGallery.Visibility = Visibility.Collapsed;
                }
                if (!fbPrint2)
                {
                    Collagen.Visibility = Visibility.Collapsed;
                    New_Cards.Visibility = Visibility.Collapsed;
                    New_NewPrintCollage.Visibility = Visibility.Collapsed;                    
                }
                if (!fbCorrRetouch)
                {
                    Filter.Visibility = Visibility.Collapsed;
                    EnhanceTab.Visibility = Visibility.Collapsed;
                    NewFilterPreset.Visibility = Visibility.Collapsed;
                    NewWatermarkSeparator.Visibility = Visibility.Collapsed;
                    NewWatermark.Visibility = Visibility.Collapsed;
                    // Without correction rights the Enhance tab is collapsed, so a Filters target
                    // is redirected to Descriptors.
                    if (sTarget == "Filters") sTarget = "Descriptors";
                }
                if (!fbShare) Share.Visibility = Visibility.Collapsed;
                if (!fbGeo) GeoExplore.Visibility = Visibility.Collapsed;
                // The watermark items are also hidden here, so they disappear when either the
                // export flag or the correction flag is false.
                if (!fbExport)
                {
                    Print.Visibility = Visibility.Collapsed;
                    NewWatermarkSeparator.Visibility = Visibility.Collapsed;
                    NewWatermark.Visibility = Visibility.Collapsed;
                    MenuShare.Visibility = Visibility.Collapsed;
                }
                if (!fbLock)
                {
                    m_btnLock.Visibility = Visibility.Collapsed;
                }
                if (!fbVariables2)
                {
                    New_NewKeyword.Visibility = Visibility.Collapsed;
                    New_NewDescriptor.Visibility = Visibility.Collapsed;
                    m_btnNew.Visibility = Visibility.Collapsed;
                    m_btnDelete.Visibility = Visibility.Collapsed;
                    sep_DesctiptorsGroup.Visibility = Visibility.Collapsed;
                    m_btnNewGroup.Visibility = Visibility.Collapsed;
                    m_btnEditGroup.Visibility = Visibility.Collapsed;
                    m_btnDeleteGroup.Visibility = Visibility.Collapsed;
                    sep_DesctiptorsTemplates.Visibility = Visibility.Collapsed;
                    m_btnTemplate.Visibility = Visibility.Collapsed;
                    m_btnFolderDefaults.Visibility = Visibility.Collapsed;
                    tags_m_btnNewTag.Visibility = Visibility.Collapsed;
                    tags_m_btnDelete.Visibility = Visibility.Collapsed;
                    tags_m_btnNewFolder.Visibility = Visibility.Collapsed;
                }
                // The New button and its separator are hidden only when all five content-creation
                // flags are false; the export, lock, geo and share flags are not considered.
                if (!fbImport && !fbPageLayout && !fbCorrRetouch && !fbPrint2 && !fbVariables2)
                {
                    New.Visibility = Visibility.Collapsed;
                    Toolbar_Sep.Visibility = Visibility.Collapsed;
                }

                // open last visited pane
                switch (sTarget)
                {
                    case "Descriptors": SelectMetaTab(); break;
                    // Passing false means the Filters pane is selected without forcing a collapsed
                    // right bar open.
                    case "Filters": SelectEnhanceTab(false); break;
                    case "Keywords": SelectKeywordsTab(); break;
                    case "ObjectTree": SelectObjectTreeTab(); break;
                }
                TraceLog.Log("UI: room imagebank before UpdatePageEditorToolbar", this);
                UpdatePageEditorToolbar();
                TraceLog.Log("UI: room imagebank before UpdateTextEditorToolbar", this);
                UpdateTextEditorToolbar("", (bool)TextCopyStyle.IsChecked);
                TraceLog.Log("UI: room imagebank before UpdateRoomDropdown", this);
                UpdateRoomDropdown(_RoomHasLocalLayout, _RoomShowLayoutTemplate);
                TraceLog.Log("UI: room imagebank before leave", this);

                SetVersionInfo();

                // close open floating windows
                if ((wndPreview != null) && (ssOldRoom != newRoom))
                {
                    wndPreview.Close();
                }
                // Columns 1 and 5 of MiddlePart receive the incoming room's stored widths, but
                // only while the bar is currently visible. A bar that is toggled on afterwards
                // does not get its width set here.
                if (IsLeftBarVisible())
                {
                    MiddlePart.ColumnDefinitions[1].Width = new GridLength(RoomsLeftWidth[(int)value]);
                }
                if (IsRightBarVisible())
                {
                    MiddlePart.ColumnDefinitions[5].Width = new GridLength(RoomsRightWidth[(int)value]);
                }

                // Each bar is toggled at most once so that its visibility matches the stored
                // state. For example, if the right bar is visible but was stored as off for the
                // new room, ToggleRightBar runs once and hides it.
                if (RoomsRightBarOnOff[(int)value] != IsRightBarVisible()) ToggleRightBar();
                if (RoomsLeftBarOnOff[(int)value] != IsLeftBarVisible()) ToggleLeftBar();

            }
        }

        /// <summary>
        /// Fills the ref field only when it is null or whitespace. The registry value under
        /// "View"/sKey is converted with ToString. A blank result falls back to sDefault, and so
        /// does any exception, including a NullReferenceException when the lookup returns null.
        /// </summary>
        public void GetLastPaneValue(ref string sPaneValue, string sKey, string sDefault)
        {
            if (String.IsNullOrWhiteSpace(sPaneValue))
            {
                try
                {
                    SLRegistry sLRegistry1 = new SLRegistry();
                    sPaneValue = sLRegistry1.GetCurrentUserValue("View", sKey, sDefault).ToString();
                    if (String.IsNullOrWhiteSpace(sPaneValue))
                    {
                        sPaneValue = sDefault;
                    }
                }
                catch (Exception)
                {
                    sPaneValue = sDefault;
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no side effects; nothing in this code reads or writes it.
        /// </summary>
        public int ElementsInView
        {
            get;
            set;
        }

        /// <summary>
        /// The getter reads back from ixr only, while the setter writes the same string to both ixr
        /// and MediaCenterSync.
        /// </summary>
        public String ImgVarsConnectionString
        {
            get { return ixr.ConnectionStringVars; }
            set
            {
                TraceLog.Log("UI: Connectionstring set", this);
                ixr.ConnectionStringVars = value;
                MediaCenterSync.ConnectionStringImgVars = value;
            }
        }

        /// <summary>
        /// Set by the host (SetImgVarsAutoIncrement in the bridge).
        /// </summary>
        public bool ImgVarsAutoIncrement { get; set; }

        /// <summary>
        /// Read-only; returns the live text of the quick-search box.
        /// </summary>
        public String SearchString
        {
            get { return QuickSearch.Text; }
        }

        /// <summary>
        /// The getter casts IsChecked directly, so an unset (null) state would throw. The setter
        /// always selects the Enhance tab and opens a collapsed right bar, even when value is
        /// false.
        /// </summary>
        public bool FilterViewVisible
        {
            get { return (bool)Filter.IsChecked; }
            set { Filter.IsChecked = value; SelectEnhanceTab(true); }
        }

        /// <summary>
        /// Only stores the path; nothing else is updated.
        /// </summary>
        public string ImgVarsDBPath
        {
            get { return _ImgVarsDB; }
            set
            {
                _ImgVarsDB = value;
            }
        }
        /// <summary>
        /// A value ending in "sldd.ini", compared in lower case, has those 8 characters cut off.
        /// For example, "C:\Data\sldd.ini" becomes "C:\Data\" and the index path becomes
        /// "C:\Data\Lucene". A null value throws at ToLower.
        /// </summary>
        public string DataPath
        {
            get { return _DataPath; }
            set
            {
                if (value.ToLower().EndsWith("sldd.ini"))
                    _DataPath = value.Substring(0, value.Length - 8);
                else
                    _DataPath = value;
                // TrimEnd removes any trailing backslashes, so exactly one separator precedes
                // "Lucene".
                string llpath = _DataPath.TrimEnd('\\') + "\\Lucene";
                ixr.IndexerPath = llpath;
                // The player and video components receive the raw value, not the trimmed
                // _DataPath.
                ShowPicture.DataDir = value;
                VideoFrameSelect.DataDir = value;
                VideoCutter.DataDir = value;
                SLApp.SLMediaPlayer.DataDir = value;
            }
        }

        /// <summary>
        /// Delegates directly to ixr's ReBuildIndex.
        /// </summary>
        public void RebuildIndex()
        {
            ixr.ReBuildIndex();
        }

        public void SelectMetaTab()
        {
            // An actual width under 6 is treated as a collapsed right bar, which is opened before
            // the tab is selected.
            if (RightTabs.ActualWidth < 6)
                ToggleRightBar();
            MetaTab.IsSelected = true;
        }

        public void SelectKeywordsTab()
        {
            // On the first call only, reads "Tags"/"PropertiesExpanded" (default 1) and treats any
            // value above 0 as expanded. The cast requires the stored value to be an int.
            if (!_bKeywordTabInitialized)
            {
                SLRegistry slReg = new SLRegistry();
                ShowTagsProperties((int)slReg.GetCurrentUserValue("Tags", "PropertiesExpanded", 1) > 0);
                _bKeywordTabInitialized = true;
            }
            KeywordsTab.IsSelected = true;
        }

        public bool IsEnhanceTabSelected()
        {
            return EnhanceTab.IsSelected;
        }

        /// <summary>
        /// The right bar is opened only when bMakeVisible is true and the bar's width is under 6;
        /// otherwise the tab is selected without changing the bar.
        /// </summary>
        public void SelectEnhanceTab(bool bMakeVisible)
        {
            if (RightTabs.ActualWidth < 6)
                if (bMakeVisible)
                    ToggleRightBar();
            EnhanceTab.IsSelected = true;
        }

        /// <summary>
        /// Selects the tab without checking whether the right bar is open.
        /// </summary>
        public void SelectObjectTreeTab()
        {
            ObjectTree.IsSelected = true;
        }

        /// <summary>
        /// Write-only. The value is stored in _ConnectionString, which the static
        /// ConnectionStringRO also returns, and an OleDb connection is built from it to query the
        /// rating variable ID.
        /// </summary>
        public String ConnectionMDBTablesString
        {
            set
            {
                _ConnectionString = value;
                StudioLine DS = new StudioLine();
                VariablesTableAdapter VariablesAdapter = new VariablesTableAdapter();
                
                VariablesAdapter.Connection = new OleDbConnection(_ConnectionString); 
                try
                {
                    // Convert.ToInt16 throws for values outside the short range. That exception,
                    // and any query failure, is swallowed and leaves _RatingVarID unchanged.
                    _RatingVarID = Convert.ToInt16(VariablesAdapter.GetRatingID());
                }
                catch (Exception)
                {
                }

                // The same string is forwarded to the indexer, the sync component and both
                // variable trees.
                ixr.ConnectionModTableString = value;
                MediaCenterSync.ConnectionStringVariables = value;

                // Give the Variables TreeView the ConnectionString
                SelectVarsTree2.ConnectionString = value;
                SelectVarsTree.ConnectionString = value;
            }
        }

        /// <summary>
        /// Write-only. If the MediaCenterSync assignment throws, the exception is swallowed and ixr
        /// does not receive the value.
        /// </summary>
        public string ConnectionString
        {
            set
            {
                TraceLog.Log("UI: Connectionstring set", this);
                try
                {
                    MediaCenterSync.ConnectionStringImages = value;
                    ixr.ConnectionString = value; // transfer accessable connectionstring
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Static read-only access to the string last set through ConnectionMDBTablesString, not
        /// through ConnectionString.
        /// </summary>
        public static string ConnectionStringRO
        {
            get
            {
                return _ConnectionString;
            }
        }

        /// <summary>
        /// Write-only; only stores the handle.
        /// </summary>
        public IntPtr GeoViewDialogWnd
        {
            set
            {
                _GeoViewHandle = value;
            }
        }

        public bool InIAFilterMode
        {
            get { return _bInIAFilterMode; }
            set
            {
                _bInIAFilterMode = value; 

                // Filter mode replaces the organisation and time tabs with the IA filter tab and
                // hides the search panel.
                if (_bInIAFilterMode)
                {
                    OrgTab.Visibility = Visibility.Collapsed;
                    TimeTab.Visibility = Visibility.Collapsed;
                    IAFilterTab.Visibility = Visibility.Visible;
                    IAFilterTab.IsSelected = true;
                    SearchPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Leaving filter mode gives OrgTab and TimeTab the same visibility as
                    // PhotoToggle, so they return only where PhotoToggle is visible, as in the
                    // image-bank room.
                    OrgTab.Visibility = PhotoToggle.Visibility;
                    TimeTab.Visibility = PhotoToggle.Visibility;
                    IAFilterTab.Visibility = Visibility.Collapsed;
                    OrgTab.IsSelected = true;
                    SearchPanel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Filtered IA Treeview (Filtered IA View)
        /// </summary>
        public IntPtr FilteredIAView
        {
            get { return _FilteredIAView; }
            set
            {
                // A zero handle is ignored and the previous host stays in place. Each nonzero
                // handle builds a new host sized from the host element's current actual size,
                // which is 0 before layout, and replaces the element's Child.
                if (value != IntPtr.Zero)
                {
                    _FilteredIAView = value;
                    slFilteredIAViewControl = new ControlSLTreeHost(_FilteredIAView, FilterIAViewHost.ActualWidth,
                                                                          FilterIAViewHost.ActualHeight, "FilteredIAView");

                    FilterIAViewHost.Child = new HostWindow(slFilteredIAViewControl);
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the ObjectTree (ObjectTree View)
        /// </summary>
        public IntPtr ObjectTreeView
        {
            get { return _ObjectTreeView; }
            set
            {
                // Same pattern as the filtered IA view, for the object tree host.
                if (value != IntPtr.Zero)
                {
                    _ObjectTreeView = value;
                    slObjectViewControl = new ControlSLTreeHost(_ObjectTreeView, ObjectTreeHost.ActualWidth,
                                                                          ObjectTreeHost.ActualHeight, "ObjectTreeView");

                    ObjectTreeHost.Child = new HostWindow(slObjectViewControl);
                }
            }
        }

        public IntPtr FilterView
        {
            get { return _FilterView; }
            set
            {
                // Same pattern, for the filter view host.
                if (value != IntPtr.Zero)
                {
                    _FilterView = value;
                    slFilterViewControl = new ControlSLTreeHost(_FilterView, FilterViewHost.ActualWidth,
                                                                          FilterViewHost.ActualHeight, "FilterView");
                    FilterViewHost.Child = new HostWindow(slFilterViewControl);                    
                }
            }
        }

        public IntPtr FilterWindow
        {
            get { return _FilterWindow; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _FilterWindow = value;
                    // Unlike the tree views, this host is created at a fixed size of 300 by 300.
                    slFilterWindowControl = new ControlSLTreeHost(_FilterWindow, 300.0, 300.0, "FilterWindow");
                    FilterWindowHost.Child = new HostWindow(slFilterWindowControl);

                    // The Windows Forms working area is in physical pixels, while
                    // SystemParameters.WorkArea is in device-independent units. A larger pixel
                    // height therefore means display scaling above 100%, and only then are the
                    // sizes below adjusted.
                    if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height > SystemParameters.WorkArea.Height)
                    { // range of display scaling
                        // Caps the filter border at 66% of the work-area height.
                        if (FilterBorder.Height > SystemParameters.WorkArea.Height * 0.66)
                        { FilterBorder.Height = SystemParameters.WorkArea.Height * 0.66; }

                        PointsToPixConverter converterPP = new PointsToPixConverter();
                        double scale = converterPP.PointsToPixels(1, PointsToPixConverter.LengthDirection.Vertical);
                        double scale2 = scale;
                        // Damps growth above 1 to 80%. For example, scale 1.5 gives scale2 1.4, so
                        // the icon becomes 28 by 21 pixels instead of 20 by 15, converted back to
                        // points.
                        if (scale > 1) scale2 = 1 + (scale - 1) * 0.8;
                        double newIconSize = converterPP.PixelsToPoints((int)(20 * scale2), PointsToPixConverter.LengthDirection.Vertical);
                        m_FilterWatermarkIcon.Width = newIconSize;
                        newIconSize = converterPP.PixelsToPoints((int)(15 * scale2), PointsToPixConverter.LengthDirection.Vertical);
                        m_FilterWatermarkIcon.Height = newIconSize;
                        // Each part is floored separately. At scale 1.5 this gives 7 + 33 + 4 = 44
                        // pixels, and the separator receives any width beyond 5 + icon width + 3,
                        // clamped at 0.
                        int linewidth = Convert.ToInt32((Math.Floor(5 * scale) + Math.Floor(22 * scale) + Math.Floor(3 * scale)));
                        double newW = converterPP.PixelsToPoints(linewidth, PointsToPixConverter.LengthDirection.Vertical);
                        double minWMSepW = 5 + m_FilterWatermarkIcon.Width + 3;
                        double addLeftW = Math.Max(0, newW - minWMSepW);
                        addLeftW = converterPP.PixelsToPoints(Convert.ToInt32(addLeftW), PointsToPixConverter.LengthDirection.Vertical);
                        m_txtWMSep.Width = addLeftW;
                        if (scale > 1)
                        {
                            // Any scale above 1 uses this fixed font size for the watermark text.
                            m_txtWM.FontSize = 11.02;
                        }
                        // Keeps the separator line one physical pixel high.
                        double newLineSize = converterPP.PixelsToPoints(1, PointsToPixConverter.LengthDirection.Vertical);
                        m_FilterSepLine.Height = newLineSize;
                    }         
                }
            }
        }

        public IntPtr FilterWindowRight
        {
            get { return _FilterWindowRight; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _FilterWindowRight = value;
                    // Same setup as FilterWindow, but without the icon and text adjustments, and
                    // the border cap is 60% instead of 66%.
                    slFilterWindowControlRight = new ControlSLTreeHost(_FilterWindowRight, 300.0, 300.0, "FilterEndRight");
                    FilterWindowHostRight.Child = new HostWindow(slFilterWindowControlRight);

                    if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height > SystemParameters.WorkArea.Height) // range of display scaling
                    {
                        if (FilterBorderRight.Height > SystemParameters.WorkArea.Height * 0.6)
                        { FilterBorderRight.Height = SystemParameters.WorkArea.Height * 0.6; }
                    }
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Album Tree (Album View)
        /// </summary>
        public IntPtr AlbumTree
        {
            get { return _AlbumTree; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _AlbumTree = value;
                    // Same handle pattern, sized from the TreeView element and installed into it.
                    slTreeControl = new ControlSLTreeHost(_AlbumTree, TreeView.ActualWidth, TreeView.ActualHeight, "AlbumTree");
                    TreeView.Child = new HostWindow(slTreeControl);
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Timeline Tree (Timeline View)
        /// </summary>
        public IntPtr TimeLineTree
        {
            get { return _TimeLineTree; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _TimeLineTree = value;
                    // The host is sized from TreeView but installed into TimeView.
                    slTimeLineTreeControl = new ControlSLTreeHost(_TimeLineTree, TreeView.ActualWidth, TreeView.ActualHeight, "TimeLine");
                    TimeView.Child = new HostWindow(slTimeLineTreeControl);
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Thumbnail View
        /// </summary>
        public IntPtr ThumbsView
        {
            get { return _ThumbsView; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _ThumbsView = value;
                    slThumbsViewControl = new ControlSLTreeHost(_ThumbsView, ThumbsViewHost.ActualWidth,
                                                                          ThumbsViewHost.ActualHeight, "ThumbsView");
                    // The HostWindow is also kept in the thumbs field, in addition to being set as
                    // the Child.
                    thumbs = new HostWindow(slThumbsViewControl);
                    ThumbsViewHost.Child = thumbs;
                }
            }
        }


        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Meta View
        /// </summary>
        public IntPtr MetaView
        {
            get { return _MetaView; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _MetaView = value;
                    // Same handle pattern, for the meta view host.
                    slMetaViewControl = new ControlSLTreeHost(_MetaView, MetaViewHost.ActualWidth, MetaViewHost.ActualHeight, "MetaView");
                    MetaViewHost.Child = new HostWindow(slMetaViewControl);
                }
            }
        }


        public IntPtr TagsView
        {
            get { return _TagsView; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _TagsView = value;
                    // Same handle pattern, for the tags view host.
                    slTagsViewControl = new ControlSLTreeHost(_TagsView, TagsViewHost.ActualWidth, TagsViewHost.ActualHeight, "TagsView");
                    TagsViewHost.Child = new HostWindow(slTagsViewControl);
                }
            }
        }


        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Web View
        /// </summary>
        public IntPtr WebView
        {
            get { return _WebView; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _WebView = value;
                    // Same handle pattern, for the web view host.
                    slWebViewControl = new ControlSLTreeHost(_WebView, WebViewHost.ActualWidth, WebViewHost.ActualHeight, "WebView");
                    WebViewHost.Child = new HostWindow(slWebViewControl);
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Web Layout View
        /// </summary>
        public IntPtr WebLayoutView
        {
            get { return _WebLayoutView; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _WebLayoutView = value;
                    // Same handle pattern, for the web layout host.
                    slWebLayoutViewControl = new ControlSLTreeHost(_WebLayoutView, WebLayoutViewHost.ActualWidth, WebLayoutViewHost.ActualHeight, "webLayout");
                    WebLayoutViewHost.Child = new HostWindow(slWebLayoutViewControl);
                }
            }
        }

        /// <summary>
        /// With this property the calling application can hand over the window handle
        /// of the Collagen View
        /// </summary>
        public IntPtr CollagenView
        {
            get { return _CollagenView; }
            set
            {
                if (value != IntPtr.Zero)
                {
                    _CollagenView = value;
                    // Same handle pattern; this host is the only one created with a null name.
                    slCollagenViewControl = new ControlSLTreeHost(_CollagenView, CollagenViewHost.ActualWidth, CollagenViewHost.ActualHeight, null);
                    CollagenViewHost.Child = new HostWindow(slCollagenViewControl);
                }
            }
        }


        /// <summary>
        /// With this property, the calling application can determine the parameters of the last run
        /// </summary>
        public String Action
        {
            // Read-only pass-through to the action and parameter recorded by actH.
            get { return actH.Action; }
        }

        public String ActionParam
        {
            get { return actH.ActionParam; }
        }

        /// <summary>
        /// The getter truncates the slider's double value to int.
        /// </summary>
        public int CurrentThumbSize
        {
            get { return (int)BottomBar.slider.Value; }
            set
            {
                // Notifications are suppressed while the slider is moved programmatically, so the
                // host is not told about a change it made itself, and are re-enabled afterwards.
                BottomBar.AllowNotify = false;
                BottomBar.slider.Value = (double)value;
                BottomBar.AllowNotify = true;
            }
        }

        /// <summary>
        /// Pass-through to the star count of the bottom bar's rating control.
        /// </summary>
        public int ImageRating
        {
            get { return BottomBar.RatingControl.Stars; }
            set { BottomBar.RatingControl.Stars = value; }
        }


        /// <summary>
        /// Write-only; only stores the selection string.
        /// </summary>
        public String SelectionChanged
        {
            set
            {
                _CurrentSelection = value;
            }
        }

        /// <summary>
        /// Looks up ElementName in this control's name scope. A missing element, or one that is not
        /// a ButtonBase, is ignored silently; any exception is reported in a message box rather
        /// than rethrown.
        /// </summary>
        public void SetElementToolTip(string ElementName, string Text)
        {
            try
            {
                ButtonBase Elem;

                Elem = this.FindName(ElementName) as ButtonBase;
                if (Elem != null) Elem.ToolTip = Text;
            }
            catch (Exception fe)
            {
                SLMsgBox.Show(
                    string.Format("Exception occoured:{0}\nElement:{1}\n{2}\nin SetElemetToolTip",
                    fe.Message, ElementName, Text
                    ));
                return;
            }
        }
    }


}
