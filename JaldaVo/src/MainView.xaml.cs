using BjSTools;
using BjSTools.Media.FFmpeg;
using HwndExtensions;
using HwndExtensions.Adorner;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using MarkupConverter;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using RawSettingsCtrl;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Media;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Xml;
using WPFAutoCompleteTextbox;
using WPFPdfViewer;
using Size = System.Windows.Size;
using System.Net.Sockets;
using JaldaVo;

namespace JaldaVo {
public partial class MainView : UserControl, IComponentConnector {

	/// <summary>
	/// Returns whatever instance is currently held in the static _mc field.
	/// </summary>
	public static MainView GetMainView() {
		return _mc;
	}

	private void BindKeyCommand() {
	}
	/// <summary>
	/// Each read builds a new converter and turns 13 pixels, measured vertically, into points;
	/// Twelve and Twentyeight do the same for 12 and 28 pixels.
	/// </summary>
	public double Thirteen {
		get {
			PointsToPixConverter pPPx = new PointsToPixConverter();
			return pPPx.PixelsToPoints(13, PointsToPixConverter.LengthDirection.Vertical);
		}
	}
	public double Twelve {
		get {
			PointsToPixConverter pPPx = new PointsToPixConverter();
			return pPPx.PixelsToPoints(12, PointsToPixConverter.LengthDirection.Vertical);
		}
	}
	public double Twentyeight {
		get {
			PointsToPixConverter pPPx = new PointsToPixConverter();
			return pPPx.PixelsToPoints(28, PointsToPixConverter.LengthDirection.Vertical);
		}
	}
   
	public SLAction rawDlgAction {
		get { return rawDlg.actH; }
	}
	public void UpdatePositions() {
		SLWindow.PositionChanged();
	}
	public ShowPicture wndPreview;
	public ShowPicture wndPreviewClosed;
	public VideoFrameSelect wndVideoFrameSelect;
	public VideoCutter wndViedoCutter;
	const int WM_MOVING = 0x0216;
	const int WM_SIZE = 0x0005;
	const int WM_SIZING = 0x0214;

	/// <summary>
	/// Setting the handle also attaches HwndMessageHook to that window's HwndSource, but only when
	/// WPF has a source for the handle.
	/// </summary>
	public static nint MainFrameHandle {
		get {
			return _MainFrameHandle;
		}
		set {
			_MainFrameHandle = value;
			HwndSource source = HwndSource.FromHwnd(_MainFrameHandle);
			if (source != null) source.AddHook(HwndMessageHook);
		}
	}

	/// <summary>
	/// Returns zero and never sets bHandled for any message, including the three named ones, so
	/// every message goes on to normal processing.
	/// </summary>
	private static nint HwndMessageHook(
		nint hWnd, int msg, nint wParam, nint lParam, ref bool bHandled)
	{
		switch(msg) {
		case WM_SIZE:
			break;
		case WM_SIZING:
			break;
		case WM_MOVING: 
			break;
		default:
			break;
		}

		return IntPtr.Zero;
	}
	public bool bMouseInMenu;
	public bool MouseOverImagePreview {
		get {
			// With no preview window open the mouse cannot be over it, so false is returned.
			if (wndPreview == null) return false; 
			return wndPreview.IsMouseOver;
		}
	}
	public double ScaleFactor {
		get {
			// Horizontal DPI scale of this control, for example 1.5 when the display runs at 144
			// DPI.
			var m = VisualTreeHelper.GetDpi(this);
			return m.DpiScaleX;
		}

	}

	
	// white listening Rooms
	private bool IsRoom(int rm) {
		// Casting an int to an enum never throws, so rm is cast before the range check; rooms 0 to
		// 3 and PrintCollage are the only ones accepted.
		StudioLineRoom eRoom = (StudioLineRoom)rm;
		return (rm >= 0 && rm <= 3) || eRoom == StudioLineRoom.PrintCollage;
	}
	private ControlSLTreeHost slTreeControl;
	private ControlSLTreeHost slThumbsViewControl;
	private ControlSLTreeHost slMetaViewControl;
	private ControlSLTreeHost slFilterViewControl;
	private ControlSLTreeHost slTagsViewControl;
	private ControlSLTreeHost slTimeLineTreeControl;
	private ControlSLTreeHost slFilterWindowControl;
	private ControlSLTreeHost slFilterWindowControlRight;
	private ControlSLTreeHost slWebViewControl;
	private ControlSLTreeHost slWebLayoutViewControl;
	private ControlSLTreeHost slCollagenViewControl;
	private ControlSLTreeHost slGeoViewControl;
	private ControlSLTreeHost slObjectViewControl;
	private ControlSLTreeHost slFilteredIAViewControl;

	/// <summary>
	/// Any exception here, such as a missing file, missing attribute or unparsable Room, is logged
	/// and the whole file is rebuilt by WriteConfig from the in-memory arrays, which this method
	/// does not update.
	/// </summary>
	public void WriteConfigAttributes(int room, double nleftWidth, double nRigtWidth, bool LeftOn, bool RightOn) {

		try {
			string name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			System.IO.Directory.CreateDirectory(_DataPath + "\\ui\\" + name + "\\");
			XmlDocument doc = new XmlDocument();
			doc.Load(_DataPath + "\\ui\\" + name + "\\uiConfig.xml");
			foreach(XmlNode node in doc.SelectNodes("root/Left")) {
				if(Convert.ToInt32(node.Attributes["Room"].Value) == room) {
					node.Attributes["Length"].Value = nleftWidth.ToString();
					// Room 0 is always stored with its bars on, whatever LeftOn or RightOn say.
					if(room == 0)
						node.Attributes["On"].Value = "True";
					else
						node.Attributes["On"].Value = LeftOn.ToString();
				}
			}
			foreach(XmlNode node in doc.SelectNodes("root/Right")) {
				if(Convert.ToInt32(node.Attributes["Room"].Value) == room) {
					node.Attributes["Length"].Value = nRigtWidth.ToString();
					if(room == 0)
						node.Attributes["On"].Value = "True";
					else
						node.Attributes["On"].Value = RightOn.ToString(); 
				}
			}
			doc.Save(_DataPath + "\\ui\\" + name + "\\uiConfig.xml");
		} catch(Exception e1) {
			TraceLog.Log("WriteConfigAttributes: " + e1.Message, this);
			WriteConfig();
		}
	}

	public void WriteConfig() {
		try {
			string name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

			// The current room's visibility is captured first so the file reflects what is on
			// screen now.
			RoomsRightBarOnOff[(int)_CurrentRoom] = IsRightBarVisible();
			RoomsLeftBarOnOff[(int)_CurrentRoom] = IsLeftBarVisible();

			// Widths are only refreshed while a bar is visible, so a hidden bar keeps its last
			// width for when it is shown again.
			if (RoomsLeftBarOnOff[(int)_CurrentRoom])
				RoomsLeftWidth[(int)_CurrentRoom] = LeftTabs.ActualWidth;
	
			if (RoomsRightBarOnOff[(int)_CurrentRoom])
				RoomsRightWidth[(int)_CurrentRoom] = RightTabs.ActualWidth;
			
			System.IO.Directory.CreateDirectory(_DataPath + "\\ui\\" + name + "\\");

			XmlWriter writer = null;
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = ("\t");
			settings.OmitXmlDeclaration = true;

			// XmlWriter.Create replaces any existing file; the output is tab-indented with no XML
			// declaration.
			writer = XmlWriter.Create(_DataPath + "\\ui\\" + name + "\\uiConfig.xml", settings);

			writer.WriteStartElement("root");

			// Rooms are scanned up to 199, matching the 200 entries ReadConfig resets on failure;
			// IsRoom decides which get Left and Right nodes.
			for (int i = 0; i < 200; i++) {
				if (IsRoom(i)) {
					writer.WriteStartElement("Left");
					writer.WriteAttributeString("Room", i.ToString());
					writer.WriteAttributeString("Length", RoomsLeftWidth[i].ToString());
					// Only the left bar of room 0 is forced on here; the right bar is written as
					// stored, unlike WriteConfigAttributes, which forces both.
					if (i == 0) 
						writer.WriteAttributeString("On", "True"); 
					else
						writer.WriteAttributeString("On", RoomsLeftBarOnOff[i].ToString());
					
					writer.WriteEndElement();

					writer.WriteStartElement("Right");
					writer.WriteAttributeString("Room", i.ToString());
					writer.WriteAttributeString("Length", RoomsRightWidth[i].ToString());
					writer.WriteAttributeString("On", RoomsRightBarOnOff[i].ToString());
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
			writer.Flush();
			writer.Dispose();

		} catch (Exception e1) {
			TraceLog.Log("Writing Positions: " + e1.Message, this);
		}
	}

	public void ReadConfig() {
		try {
			int room;
			string name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			XmlDocument doc = new XmlDocument();
			doc.Load(_DataPath + "\\ui\\" + name + "\\uiConfig.xml");
			foreach(XmlNode node in doc.DocumentElement.SelectNodes("Left")) {
				// The Room attribute is used directly as an array index, so a number outside the
				// arrays throws and lands in the catch below.
				room = Convert.ToInt32(node.Attributes["Room"].Value);
				RoomsLeftWidth[room] = Convert.ToDouble(node.Attributes["Length"].Value);
				RoomsLeftBarOnOff[room] = Convert.ToBoolean(node.Attributes["On"].Value);
			}
			foreach(XmlNode node in doc.DocumentElement.SelectNodes("Right")) {
				room = Convert.ToInt32(node.Attributes["Room"].Value);
				RoomsRightWidth[room] = Convert.ToDouble(node.Attributes["Length"].Value);
				RoomsRightBarOnOff[room] = Convert.ToBoolean(node.Attributes["On"].Value);
			}
		} catch(Exception e1) {
			TraceLog.Log("ReadConfig: " + e1.Message, this);
			// On failure every width becomes 320, while on/off flags and any widths already read
			// from earlier nodes stay in the arrays until overwritten here.
			for (int i = 0; i < 200; i++) {
				RoomsRightWidth[i] = 320;
				RoomsLeftWidth[i] = 320;
			}
		}
	}

	public WelcomeWindow _WelcomeDialog;
	private string _CurrentSelection;
	private string _ImgVarsDB;
	private string _ImgDB;
	private string _DataPath;
	private int _RatingVarID = 0;
	protected bool _bKeywordTabInitialized = false;
	private MenuItem CheckedItem;


	private bool _MenuClosed;
	public bool ProfileBrowseLocal = false;
	public bool ProfileBrowseWWW = false;
	private Window winCrop;
	private DragEventArgs _lstDnDEvent = null;
	private ZoomPanAndCrop.CropDialog dockCrop;
	private int _ProcessorUsage = 0;
	private StudioLineRoom _CurrentRoom;
	

	public void Started() {
	}
	public static bool IsStudioLineClosing() {
		return _StudioLineClosing;
	}

	public static nint StudioLineMainFrame {
		get {
			return _StudioLineMainFrame;
		}
		set {
			_StudioLineMainFrame = value;
		}
	}
	public System.Drawing.Bitmap CropImage {
		set {
			// The image goes to CropDlg and, once it exists, to the docked crop dialog too.
			CropDlg.theImage = value;
			if (dockCrop != null) {
				dockCrop.theImage = value;
			}
		}
	}

	private bool _RoomHasLocalLayout = false;
	private bool _RoomShowLayoutTemplate = false;
	private bool _PageIsInRolloverMode = false;
	public ControlBarOnBottom BottomBarVar { 
		get {
			return BottomBar;
		}
	}

	/// <summary>
	/// called if some Images are indexed or images are imported
	/// </summary>
	public void VariablesModified() {
		ixr.SomeIndexingToDo();
	}

	public bool IsIndexerRunning() {
		return ixr.IsIndexerRunning(1000);	// wait up to one second until Indexer has been exited
	}

	public void StopIndexingAndDelete() {
		// After this ixr is null, so VariablesModified and IsIndexerRunning need a new indexer
		// assigned before they are called again.
		ixr.StopIndexer(true);
		ixr = null;
	}

	public string ConvertHtmlToRtf(string sHTML)
	{
		MarkupConverter.MarkupConverter converter = new MarkupConverter.MarkupConverter(); 
		return converter.ConvertHtmlToRtf(sHTML);
	}

	public void SetUICulture(string culture)
	{
		// An unknown culture name throws here, before the stored name or the dialogs change.
		TranslationByMarkupExtension.TranslationManager.Instance.CurrentLanguage = new System.Globalization.CultureInfo(culture);
		// GetUICulture reads this static name; SetTranslationCulture changes the language without
		// updating it.
		MainView._cultureName = culture;

		// set for Cropping Dialog
		CropDlg.SetCulture(culture);

		// Raw Engine
		rawDlg.SetCulture(culture);

	}

	public static void SetTranslationCulture(string sCulture)
	{
		TranslationByMarkupExtension.TranslationManager.Instance.CurrentLanguage = new System.Globalization.CultureInfo(sCulture);
	}

	public static string GetUICulture() {
		return MainView._cultureName;
	}


	public string GetLocString(string str)
	{
		return TranslationByMarkupExtension.TranslationManager.Instance.Translate(str).ToString();
	}

	private SystemHotkey hotKeys;
	private SystemHotkey hotKeysMiniatur;
	private SystemHotkey hotKeysDetail;
	private SystemHotkey hotKeysGeo;

	public DragEventArgs lastDnDArgs {
		get {
			return _lstDnDEvent;
		}
		set {
			// Reading value.Data means a null assignment throws before _lstDnDEvent changes.
			dta = value.Data;
		   _lstDnDEvent = value;
		}
	}


	private bool _RoomSwitchDisabled = false;
	public bool RoomSwitchDisabled { get { return _RoomSwitchDisabled; }
		set
		{
			_RoomSwitchDisabled = value;
			// RoomSwitcher is enabled exactly when switching is not disabled.
			if (_RoomSwitchDisabled)
				RoomSwitcher.IsEnabled = false;
			else
				RoomSwitcher.IsEnabled = true;
		}
	}

	private bool _commandsDisabled = false;
	public bool CommandsDisabled
	{
		get { return _commandsDisabled; }
		set
		{
			_commandsDisabled = value;
			// Disabling this control in WPF also disables every element inside it.
			if (_commandsDisabled)
				this.IsEnabled = false;
			else
				this.IsEnabled = true;
		}
	}

	public IDataObject dta {
		 get; set;
	}

	private nint _FilteredIAView;
	private nint _ObjectTreeView;
	private bool _bInIAFilterMode = false;

	public bool MenuClosed { 
		set {
			_MenuClosed = value;
			// Write-only: closing the menu unchecks the last checked item, if one is recorded.
			if (value && CheckedItem != null)
			{
				CheckedItem.IsChecked = false;
			}
		}
	}

	public void DescriptorsDlgName(string str){
		// A non-empty name shows a 22-unit header with the localized prefix and checks the
		// folder-defaults button; null or empty collapses the header and unchecks it.
		if (!string.IsNullOrEmpty(str)){
			Descr_Header.Height = 22;
			Descriptors_Header.Text = GetLocString("Descriptors.FolderInfo") + " " + str;
			m_btnFolderDefaults.IsChecked = true;
		}
		else{
			Descr_Header.Height = 0;
			Descriptors_Header.Text = "";
			m_btnFolderDefaults.IsChecked = false;
		}
	}

	public void SortCriteriaString (string str){
		SortWhat.Text = str;
	}

	public bool ImageArciveFlatMode
	{
		// IsChecked is nullable, so reading Value throws if the checkbox is ever in the
		// indeterminate state.
		get { return IAFlatMode.IsChecked.Value; }
		set { IAFlatMode.IsChecked = value; }
	}

	public void SelectTimeLineTab()
	{
		TimeTab.IsSelected = true;
	}

	public bool IsTimeLineSelected()
	{
		return TimeTab.IsSelected;
	}
	public void SelectOrgTab() {
		OrgTab.IsSelected = true;
	}

	public HostWindow thumbs = null;
	public SLAction actH;

	private string _DirString;
	private string _LastEnhanced;
	private VariablesWnd wnd;
	private int _VarID;
	private SlideShowController _SlideShowController;
	private MCBrowserWnd mcBrowserWnd;


	public int GetToolbarHeight(bool bIncludeBottomBar = false) {
		// Each visible bar's height is rounded separately with Convert.ToInt32, which rounds
		// halves to even: 30 plus 28.5 gives 30 + 28 = 58.
		int iToolbarHeight = Convert.ToInt32(MainFrame_Toolbar.ActualHeight);
		if (ToolbarImageArchive.IsVisible)
			iToolbarHeight += Convert.ToInt32(ToolbarImageArchive.ActualHeight);
		if (ToolbarPageEditor.IsVisible)
			iToolbarHeight += Convert.ToInt32(ToolbarPageEditor.ActualHeight);
		if (FilteredArchiveBar.IsVisible)
			iToolbarHeight += Convert.ToInt32(FilteredArchiveBar.ActualHeight);
		if(bIncludeBottomBar && BottomBar.IsVisible)
			iToolbarHeight += Convert.ToInt32(BottomBar.ActualHeight);

		return iToolbarHeight;
	}

	public int ProcessorUsage {
		get {
			return _ProcessorUsage;
		}
		set {
			// The same lock guards the tooltip setter, so the usage value and tooltip change one
			// at a time.
			lock (wmLocker) {
				// WorkingState is reset when usage rises from 50 or less to above 50, and set when
				// it falls back to 50 or less; staying on one side leaves it untouched.
				if (_ProcessorUsage <= 50) { // set to working
					if (value > 50) {
						WorkingState.Reset();
					}
				}
				else {
					if (value <= 50) {
						WorkingState.Set();
					}
				}
				if (value > 0) {
					// Values over 100 are clamped; for 80 with a 60-unit background the bar is 48
					// high and SpinRate is 80 / 40 = 2, integer division, so anything under 40
					// gives 0.
					_ProcessorUsage = Math.Min(value, 100);
					ProcessorUsageImg.Height = ProcessorUsageBack.ActualHeight * _ProcessorUsage / 100;
					ProcessorUsageImg.Visibility = Visibility.Visible;
					Spinner.Visibility = Visibility.Visible;
					Spinner.SpinRate = _ProcessorUsage / 40;
					Spinner.Spin = true;
				}
				else {
					// Zero or negative usage hides the bar and spinner and clears the tooltip as
					// well.
					_ProcessorUsage = 0;
					ProcessorUsageImg.Height = 0;
					ProcessorUsageImg.Visibility = Visibility.Hidden;
					ProcessorUsageBack.ToolTip = null;
					Spinner.Visibility = Visibility.Hidden;
					Spinner.Spin = false;
				}
			}
		}
	}
	public string ProcessorUsageTooltip {
		get {
			if (ProcessorUsageBack.ToolTip == null)
				return "";
			return ProcessorUsageBack.ToolTip.ToString();
		}
		set {
			lock (wmLocker) {
				// The tooltip is kept only while usage is above zero and the text is not blank;
				// otherwise it is cleared.
				if (_ProcessorUsage > 0 && !string.IsNullOrWhiteSpace(value)) {
					ProcessorUsageBack.ToolTip = value;
					return;
				}
				ProcessorUsageBack.ToolTip = null;
			}
		}
	}

}
}
