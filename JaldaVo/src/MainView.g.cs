#pragma warning disable 1591

namespace JaldaVo {
    
    
    /// <summary>
    /// MainView
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated Code")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812", Justification="Generated Code")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1813", Justification="Generated Code")]
    public partial class MainView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 19 "..\..\..\MainView.xaml"
        internal HwndExtensions.Adorner.HwndAdornerManager hwnManager;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid MainFrame;
        
        #line default
        #line hidden
        
        
        #line 24 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border MainFrame_Toolbar;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\..\MainView.xaml"
        internal BizzySpinner Spinner;
        
        #line default
        #line hidden
        
        
        #line 52 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Menu MainMenu;
        
        #line default
        #line hidden
        
        
        #line 53 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuFile;
        
        #line default
        #line hidden
        
        
        #line 54 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuEdit;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuGeo;
        
        #line default
        #line hidden
        
        
        #line 56 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuShare;
        
        #line default
        #line hidden
        
        
        #line 57 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuView;
        
        #line default
        #line hidden
        
        
        #line 58 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuPage;
        
        #line default
        #line hidden
        
        
        #line 59 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuImage;
        
        #line default
        #line hidden
        
        
        #line 60 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuTextprocessing;
        
        #line default
        #line hidden
        
        
        #line 61 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuPublish;
        
        #line default
        #line hidden
        
        
        #line 62 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuSettings;
        
        #line default
        #line hidden
        
        
        #line 63 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.MenuItem MenuHelp;
        
        #line default
        #line hidden
        
        internal System.Windows.Controls.TextBlock versionTxt;
        
        
        #line 118 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.StackPanel ShopPanel;
        
        #line default
        #line hidden
        
        
        #line 122 "..\..\..\MainView.xaml"
        internal TopMenuButtons ImportBtn;
        
        #line default
        #line hidden
        
        
        #line 131 "..\..\..\MainView.xaml"
        internal TopMenuButtons New;
        
        #line default
        #line hidden
        
        
        #line 132 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup NewPopup;
        
        #line default
        #line hidden
        
        
        #line 134 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border NewClient;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_NewFolder;
        
        #line default
        #line hidden
        
        
        #line 137 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_NewWebGallery;
        
        #line default
        #line hidden
        
        
        #line 138 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_Cards;
        
        #line default
        #line hidden
        
        
        #line 139 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_NewPrintCollage;
        
        #line default
        #line hidden
        
        
        #line 140 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button NewFilterPreset;
        
        #line default
        #line hidden
        
        
        #line 141 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_NewKeyword;
        
        #line default
        #line hidden
        
        
        #line 142 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_NewDescriptor;
        
        #line default
        #line hidden
        
        
        #line 143 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button New_DescriptorPreset;
        
        #line default
        #line hidden
        
        
        #line 146 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border NewWatermarkSeparator;
        
        #line default
        #line hidden
        
        
        #line 147 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button NewWatermark;
        
        #line default
        #line hidden
        
        
        #line 151 "..\..\..\MainView.xaml"
        internal TopMenuButtons NewPage;
        
        #line default
        #line hidden
        
        
        #line 152 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup NewPagePopup;
        
        #line default
        #line hidden
        
        
        #line 154 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button NewWebProject;
        
        #line default
        #line hidden
        
        
        #line 155 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button NewWebPage;
        
        #line default
        #line hidden
        
        
        #line 156 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button NewLayoutTemplate;
        
        #line default
        #line hidden
        
        
        #line 157 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button NewWebGalleryFromPE;
        
        #line default
        #line hidden
        
        
        #line 161 "..\..\..\MainView.xaml"
        internal TopMenuButtons NewCollage;
        
        #line default
        #line hidden
        
        
        #line 162 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup NewCollagePopup;
        
        #line default
        #line hidden
        
        
        #line 166 "..\..\..\MainView.xaml"
        internal TopMenuButtons AddToPage;
        
        #line default
        #line hidden
        
        
        #line 167 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup AddToPagePopup;
        
        #line default
        #line hidden
        
        
        #line 171 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button AddToPage_HTML;
        
        #line default
        #line hidden
        
        
        #line 175 "..\..\..\MainView.xaml"
        internal TopMenuButtons Filter;
        
        #line default
        #line hidden
        
        
        #line 176 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup FilterPopup;
        
        #line default
        #line hidden
        
        
        #line 177 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterBorder;
        
        #line default
        #line hidden
        
        
        #line 178 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterClient;
        
        #line default
        #line hidden
        
        
        #line 179 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup PopupInner;
        
        #line default
        #line hidden
        
        
        #line 180 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterWindowHost;
        
        #line default
        #line hidden
        
        
        #line 185 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.StackPanel NewWatermarkFilter;
        
        #line default
        #line hidden
        
        
        #line 186 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border m_FilterSepLine;
        
        #line default
        #line hidden
        
        
        #line 187 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Image m_FilterWatermarkIcon;
        
        #line default
        #line hidden
        
        
        #line 188 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock m_txtWMSep;
        
        #line default
        #line hidden
        
        
        #line 189 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock m_txtWM;
        
        #line default
        #line hidden
        
        
        #line 193 "..\..\..\MainView.xaml"
        internal TopMenuButtons Share;
        
        #line default
        #line hidden
        
        
        #line 194 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup SharePopup;
        
        #line default
        #line hidden
        
        
        #line 210 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock m_txtMCEmail;
        
        #line default
        #line hidden
        
        
        #line 254 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button Share_NewWebGallery;
        
        #line default
        #line hidden
        
        
        #line 265 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button ShareFlickr;
        
        #line default
        #line hidden
        
        
        #line 269 "..\..\..\MainView.xaml"
        internal TopMenuButtons Print;
        
        #line default
        #line hidden
        
        
        #line 272 "..\..\..\MainView.xaml"
        internal TopMenuButtons PrintCollage;
        
        #line default
        #line hidden
        
        
        #line 275 "..\..\..\MainView.xaml"
        internal TopMenuButtons Publish;
        
        #line default
        #line hidden
        
        
        #line 276 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup PublishPopup;
        
        #line default
        #line hidden
        
        
        #line 282 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button PublishOpenLocal;
        
        #line default
        #line hidden
        
        
        #line 283 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button PublishTransfer;
        
        #line default
        #line hidden
        
        
        #line 284 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button PublishOpenWWW;
        
        #line default
        #line hidden
        
        
        #line 286 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border Toolbar_Sep;
        
        #line default
        #line hidden
        
        
        #line 287 "..\..\..\MainView.xaml"
        internal TopMenuButtons ThumbNails;
        
        #line default
        #line hidden
        
        
        #line 288 "..\..\..\MainView.xaml"
        internal TopMenuButtons DetailView;
        
        #line default
        #line hidden
        
        
        #line 289 "..\..\..\MainView.xaml"
        internal TopMenuButtons GeoExplore;
        
        #line default
        #line hidden
        
        
        #line 293 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.StackPanel RoomSwitcher;
        
        #line default
        #line hidden
        
        
        #line 294 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton IA;
        
        #line default
        #line hidden
        
        
        #line 299 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Line PhotoToggle;
        
        #line default
        #line hidden
        
        
        #line 301 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton Web;
        
        #line default
        #line hidden
        
        
        #line 306 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Line WebToggle;
        
        #line default
        #line hidden
        
        
        #line 308 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton Collagen;
        
        #line default
        #line hidden
        
        
        #line 313 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Line CollagenToggle;
        
        #line default
        #line hidden
        
        
        #line 330 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ProgressBar IndexerProgress;
        
        #line default
        #line hidden
        
        
        #line 331 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border ProcessorUsageBack;
        
        #line default
        #line hidden
        
        
        #line 333 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Image ProcessorUsageImg;
        
        #line default
        #line hidden
        
        
        #line 335 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button Delete;
        
        #line default
        #line hidden
        
        
        #line 339 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button IndexerBtn;
        
        #line default
        #line hidden
        
        
        #line 344 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid MiddlePart;
        
        #line default
        #line hidden
        
        
        #line 368 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ColumnDefinition RightColumn;
        
        #line default
        #line hidden
        
        
        #line 376 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Polygon LeftOff;
        
        #line default
        #line hidden
        
        
        #line 377 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Polygon LeftOn;
        
        #line default
        #line hidden
        
        
        #line 378 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border LeftTabs;
        
        #line default
        #line hidden
        
        
        #line 379 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabControl LeftTab;
        
        #line default
        #line hidden
        
        
        #line 382 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem OrgTab;
        
        #line default
        #line hidden
        
        
        #line 388 "..\..\..\MainView.xaml"
        internal ToolbarButton IA_AlbumUp;
        
        #line default
        #line hidden
        
        
        #line 389 "..\..\..\MainView.xaml"
        internal ToolbarButton NewFolder;
        
        #line default
        #line hidden
        
        
        #line 390 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton IAFlatMode;
        
        #line default
        #line hidden
        
        
        #line 391 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton m_FolderInfoButton;
        
        #line default
        #line hidden
        
        
        #line 392 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup FolderInfoPopup;
        
        #line default
        #line hidden
        
        
        #line 393 "..\..\..\MainView.xaml"
        internal IAFolderInfo m_FolderInfo;
        
        #line default
        #line hidden
        
        
        #line 399 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border TreeView;
        
        #line default
        #line hidden
        
        
        #line 407 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem TimeTab;
        
        #line default
        #line hidden
        
        
        #line 408 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border TimeView;
        
        #line default
        #line hidden
        
        
        #line 413 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem IAFilterTab;
        
        #line default
        #line hidden
        
        
        #line 415 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterIAViewHost;
        
        #line default
        #line hidden
        
        
        #line 417 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem WebTab;
        
        #line default
        #line hidden
        
        
        #line 419 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border WebViewHost;
        
        #line default
        #line hidden
        
        
        #line 421 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem WebLayout;
        
        #line default
        #line hidden
        
        
        #line 423 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border WebLayoutViewHost;
        
        #line default
        #line hidden
        
        
        #line 425 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem PrintPrjTab;
        
        #line default
        #line hidden
        
        
        #line 427 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border CollagenViewHost;
        
        #line default
        #line hidden
        
        
        #line 432 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid MiddleGrid;
        
        #line default
        #line hidden
        
        
        #line 439 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RowDefinition InfoS;
        
        #line default
        #line hidden
        
        
        #line 440 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RowDefinition ProgressP;
        
        #line default
        #line hidden
        
        
        #line 441 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RowDefinition CropContent;
        
        #line default
        #line hidden
        
        
        #line 442 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RowDefinition Content;
        
        #line default
        #line hidden
        
        
        #line 443 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ColumnDefinition InfoW;
        
        #line default
        #line hidden
        
        
        #line 445 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border ToolbarImageArchive;
        
        #line default
        #line hidden
        
        
        #line 450 "..\..\..\MainView.xaml"
        internal MyCustomPanel wrapPanel;
        
        #line default
        #line hidden
        
        
        #line 452 "..\..\..\MainView.xaml"
        internal ToolbarButton IA_Undo;
        
        #line default
        #line hidden
        
        
        #line 453 "..\..\..\MainView.xaml"
        internal ToolbarButton IA_Redo;
        
        #line default
        #line hidden
        
        
        #line 484 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton IA_SORT;
        
        #line default
        #line hidden
        
        
        #line 485 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock SortWhat;
        
        #line default
        #line hidden
        
        
        #line 486 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup SortPopup;
        
        #line default
        #line hidden
        
        
        #line 589 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button UpBtn;
        
        #line default
        #line hidden
        
        
        #line 596 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button DnBtn;
        
        #line default
        #line hidden
        
        
        #line 636 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border SaveOrderSeparator;
        
        #line default
        #line hidden
        
        
        #line 638 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button SaveOrderSave;
        
        #line default
        #line hidden
        
        
        #line 641 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button SaveOrderRestore;
        
        #line default
        #line hidden
        
        
        #line 650 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ComboBox comboRecentImageFolders;
        
        #line default
        #line hidden
        
        
        #line 661 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.StackPanel Searching;
        
        #line default
        #line hidden
        
        
        #line 671 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border SearchPanel;
        
        #line default
        #line hidden
        
        
        #line 672 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button DoSearch;
        
        #line default
        #line hidden
        
        
        #line 675 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Menu SearchSelector;
        
        #line default
        #line hidden
        
        
        #line 689 "..\..\..\MainView.xaml"
        internal WPFAutoCompleteTextbox.AutoCompleteTextBox QuickSearch;
        
        #line default
        #line hidden
        
        
        #line 696 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton SearchVars;
        
        #line default
        #line hidden
        
        
        #line 697 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup IASettings;
        
        #line default
        #line hidden
        
        
        #line 699 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border mask;
        
        #line default
        #line hidden
        
        
        #line 700 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock HeaderSetting;
        
        #line default
        #line hidden
        
        
        #line 704 "..\..\..\MainView.xaml"
        internal SelectVars SelectVarsTree;
        
        #line default
        #line hidden
        
        
        #line 709 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border Enhance;
        
        #line default
        #line hidden
        
        
        #line 710 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBox SearchEnhance;
        
        #line default
        #line hidden
        
        
        #line 722 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton SearchVars2;
        
        #line default
        #line hidden
        
        
        #line 723 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup IASettings2;
        
        #line default
        #line hidden
        
        
        #line 725 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border mask2;
        
        #line default
        #line hidden
        
        
        #line 726 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock HeaderSetting2;
        
        #line default
        #line hidden
        
        
        #line 730 "..\..\..\MainView.xaml"
        internal SelectVars SelectVarsTree2;
        
        #line default
        #line hidden
        
        
        #line 733 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button ClearQuickSearch;
        
        #line default
        #line hidden
        
        
        #line 737 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border ToolbarPageEditor;
        
        #line default
        #line hidden
        
        
        #line 738 "..\..\..\MainView.xaml"
        internal ToolbarButton PE_Undo;
        
        #line default
        #line hidden
        
        
        #line 739 "..\..\..\MainView.xaml"
        internal ToolbarButton PE_Redo;
        
        #line default
        #line hidden
        
        
        #line 749 "..\..\..\MainView.xaml"
        internal ToolbarButton PE_Save;
        
        #line default
        #line hidden
        
        
        #line 758 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ComboBox comboRecentPages;
        
        #line default
        #line hidden
        
        
        #line 779 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ComboBox comboSwitchRoom;
        
        #line default
        #line hidden
        
        
        #line 789 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border sep_PageAlignment;
        
        #line default
        #line hidden
        
        
        #line 790 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton PE_AlignHorizontal;
        
        #line default
        #line hidden
        
        
        #line 792 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup PageAlignHPopup;
        
        #line default
        #line hidden
        
        
        #line 816 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton PE_AlignVertical;
        
        #line default
        #line hidden
        
        
        #line 818 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup PageAlignVPopup;
        
        #line default
        #line hidden
        
        
        #line 840 "..\..\..\MainView.xaml"
        internal ToolbarButton PE_RolloverMode;
        
        #line default
        #line hidden
        
        
        #line 842 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border sep_ElementAlignment;
        
        #line default
        #line hidden
        
        
        #line 843 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton PE_AlignElements;
        
        #line default
        #line hidden
        
        
        #line 872 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button DoSearchPE;
        
        #line default
        #line hidden
        
        
        #line 875 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBox QuickSearchPE;
        
        #line default
        #line hidden
        
        
        #line 878 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button ClearQuickSearchPE;
        
        #line default
        #line hidden
        
        
        #line 881 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border TextEditToolbar;
        
        #line default
        #line hidden
        
        
        #line 882 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextCopyStyle;
        
        #line default
        #line hidden
        
        
        #line 890 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ComboBox comboTextFont;
        
        #line default
        #line hidden
        
        
        #line 899 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ComboBox comboTextSize;
        
        #line default
        #line hidden
        
        
        #line 903 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button TextColor;
        
        #line default
        #line hidden
        
        
        #line 909 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextBold;
        
        #line default
        #line hidden
        
        
        #line 911 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextItalic;
        
        #line default
        #line hidden
        
        
        #line 913 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextUnderline;
        
        #line default
        #line hidden
        
        
        #line 916 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextAlignLeft;
        
        #line default
        #line hidden
        
        
        #line 918 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextAlignCenter;
        
        #line default
        #line hidden
        
        
        #line 920 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextAlignRight;
        
        #line default
        #line hidden
        
        
        #line 922 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextAlignBlock;
        
        #line default
        #line hidden
        
        
        #line 927 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextNumbering;
        
        #line default
        #line hidden
        
        
        #line 929 "..\..\..\MainView.xaml"
        internal ToolbarButton TextSpellcheck;
        
        #line default
        #line hidden
        
        
        #line 932 "..\..\..\MainView.xaml"
        internal ToolbarButton TextSearch;
        
        #line default
        #line hidden
        
        
        #line 939 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextLink;
        
        #line default
        #line hidden
        
        
        #line 944 "..\..\..\MainView.xaml"
        internal ToolbarButton TextDescriptor;
        
        #line default
        #line hidden
        
        
        #line 950 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton TextLanguage;
        
        #line default
        #line hidden
        
        
        #line 951 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup LanguagePopup;
        
        #line default
        #line hidden
        
        
        #line 1010 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid FilteredArchiveBar;
        
        #line default
        #line hidden
        
        
        #line 1019 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ColumnDefinition m_gridTxtFilteredIAResults;
        
        #line default
        #line hidden
        
        
        #line 1022 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.StackPanel m_stkFilteredIA;
        
        #line default
        #line hidden
        
        
        #line 1025 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button m_btnFilteredIAExit;
        
        #line default
        #line hidden
        
        
        #line 1029 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button m_btnFilteredIASettings;
        
        #line default
        #line hidden
        
        
        #line 1032 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button m_btnFilteredIAClose;
        
        #line default
        #line hidden
        
        
        #line 1060 "..\..\..\MainView.xaml"
        internal InfoWnd Info;
        
        #line default
        #line hidden
        
        
        #line 1063 "..\..\..\MainView.xaml"
        internal ProgressPanel ProgressBar;
        
        #line default
        #line hidden
        
        
        #line 1066 "..\..\..\MainView.xaml"
        internal ZoomPanAndCrop.CropDialog CropDlg;
        
        #line default
        #line hidden
        
        
        #line 1070 "..\..\..\MainView.xaml"
        internal RawSettingsCtrl.RawSettingsDial rawDlg;
        
        #line default
        #line hidden
        
        
        #line 1079 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border ThumbsViewHost;
        
        #line default
        #line hidden
        
        
        #line 1081 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border GeoViewHost;
        
        #line default
        #line hidden
        
        
        #line 1087 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border ThumbsViewElements;
        
        #line default
        #line hidden
        
        
        #line 1090 "..\..\..\MainView.xaml"
        internal ControlBarOnBottom BottomBar;
        
        #line default
        #line hidden
        
        
        #line 1095 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid RightSizeSlider;
        
        #line default
        #line hidden
        
        
        #line 1096 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Line line;
        
        #line default
        #line hidden
        
        
        #line 1100 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ColumnDefinition GridKeyword;
        
        #line default
        #line hidden
        
        
        #line 1101 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ColumnDefinition GridKeywordTab;
        
        #line default
        #line hidden
        
        
        #line 1107 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabControl RightTabs;
        
        #line default
        #line hidden
        
        
        #line 1110 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem EnhanceTab;
        
        #line default
        #line hidden
        
        
        #line 1112 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterViewHost;
        
        #line default
        #line hidden
        
        
        #line 1114 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton ShowFiltersOnRight;
        
        #line default
        #line hidden
        
        
        #line 1118 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem MetaTab;
        
        #line default
        #line hidden
        
        
        #line 1120 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border Descr_Header;
        
        #line default
        #line hidden
        
        
        #line 1125 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock Descriptors_Header;
        
        #line default
        #line hidden
        
        
        #line 1129 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.WrapPanel Descr_ItemsPanel;
        
        #line default
        #line hidden
        
        
        #line 1136 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton m_btnLock;
        
        #line default
        #line hidden
        
        
        #line 1137 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnPrev;
        
        #line default
        #line hidden
        
        
        #line 1138 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnNext;
        
        #line default
        #line hidden
        
        
        #line 1140 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnNew;
        
        #line default
        #line hidden
        
        
        #line 1142 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnDelete;
        
        #line default
        #line hidden
        
        
        #line 1144 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border sep_DesctiptorsGroup;
        
        #line default
        #line hidden
        
        
        #line 1145 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnNewGroup;
        
        #line default
        #line hidden
        
        
        #line 1147 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnEditGroup;
        
        #line default
        #line hidden
        
        
        #line 1149 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnDeleteGroup;
        
        #line default
        #line hidden
        
        
        #line 1151 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border sep_DesctiptorsTemplates;
        
        #line default
        #line hidden
        
        
        #line 1152 "..\..\..\MainView.xaml"
        internal ToolbarButton m_btnTemplate;
        
        #line default
        #line hidden
        
        
        #line 1155 "..\..\..\MainView.xaml"
        internal ToolbarToggleButton m_btnFolderDefaults;
        
        #line default
        #line hidden
        
        
        #line 1161 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border MetaViewHost;
        
        #line default
        #line hidden
        
        
        #line 1164 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem KeywordsTab;
        
        #line default
        #line hidden
        
        
        #line 1166 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.ColumnDefinition SpaceKWTab;
        
        #line default
        #line hidden
        
        
        #line 1173 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock KeywordsText;
        
        #line default
        #line hidden
        
        
        #line 1175 "..\..\..\MainView.xaml"
        internal SLToggleButton Anker;
        
        #line default
        #line hidden
        
        
        #line 1178 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.WrapPanel Keywords_ItemsPanel;
        
        #line default
        #line hidden
        
        
        #line 1192 "..\..\..\MainView.xaml"
        internal ToolbarButton tags_m_btnNewTag;
        
        #line default
        #line hidden
        
        
        #line 1193 "..\..\..\MainView.xaml"
        internal ToolbarButton tags_m_btnDelete;
        
        #line default
        #line hidden
        
        
        #line 1194 "..\..\..\MainView.xaml"
        internal ToolbarButton tags_m_btnNewFolder;
        
        #line default
        #line hidden
        
        
        #line 1195 "..\..\..\MainView.xaml"
        internal ToolbarButton tags_m_btnUncheckAll;
        
        #line default
        #line hidden
        
        
        #line 1196 "..\..\..\MainView.xaml"
        internal ToolbarButton tags_m_btnViewMode;
        
        #line default
        #line hidden
        
        
        #line 1206 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border TagsProperties;
        
        #line default
        #line hidden
        
        
        #line 1212 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RadioButton TagScopeAll;
        
        #line default
        #line hidden
        
        
        #line 1217 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RadioButton TagScopeCurrent;
        
        #line default
        #line hidden
        
        
        #line 1222 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RadioButton TagOperatorAnd;
        
        #line default
        #line hidden
        
        
        #line 1227 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.RadioButton TagOperatorOr;
        
        #line default
        #line hidden
        
        
        #line 1234 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid TagsStartSearch;
        
        #line default
        #line hidden
        
        
        #line 1240 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button TagsPropertiesMinMax;
        
        #line default
        #line hidden
        
        
        #line 1241 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Polygon TagsPropertiesMinMaxArrow;
        
        #line default
        #line hidden
        
        
        #line 1243 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid TagsListTitleBar;
        
        #line default
        #line hidden
        
        
        #line 1247 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBlock TagsListTitle;
        
        #line default
        #line hidden
        
        
        #line 1250 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border TagsListFilterPanel;
        
        #line default
        #line hidden
        
        
        #line 1251 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TextBox TagsListFilter;
        
        #line default
        #line hidden
        
        
        #line 1252 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Button ClearTagsListFilter;
        
        #line default
        #line hidden
        
        
        #line 1258 "..\..\..\MainView.xaml"
        internal ToolbarButton TagListDoSearch;
        
        #line default
        #line hidden
        
        
        #line 1266 "..\..\..\MainView.xaml"
        internal ToolbarButton TagListDoFilter;
        
        #line default
        #line hidden
        
        
        #line 1272 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border TagsViewHost;
        
        #line default
        #line hidden
        
        
        #line 1289 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem ObjectTree;
        
        #line default
        #line hidden
        
        
        #line 1291 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border ObjectTreeHost;
        
        #line default
        #line hidden
        
        
        #line 1294 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabItem MCSynchTab;
        
        #line default
        #line hidden
        
        
        #line 1296 "..\..\..\MainView.xaml"
        internal MediaCenterSync MCSynchr;
        
        #line default
        #line hidden
        
        
        #line 1300 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.GridSplitter KeyWordsSplitter;
        
        #line default
        #line hidden
        
        
        #line 1302 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border KeyWordsBorder;
        
        #line default
        #line hidden
        
        
        #line 1305 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.TabControl KeyWordTabHolder;
        
        #line default
        #line hidden
        
        
        #line 1309 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border RigtOnOffBar;
        
        #line default
        #line hidden
        
        
        #line 1310 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Polygon RightOn;
        
        #line default
        #line hidden
        
        
        #line 1312 "..\..\..\MainView.xaml"
        internal System.Windows.Shapes.Polygon RightOff;
        
        #line default
        #line hidden
        
        
        #line 1317 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup FilterPopupRight;
        
        #line default
        #line hidden
        
        
        #line 1318 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterBorderRight;
        
        #line default
        #line hidden
        
        
        #line 1319 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterClientRight;
        
        #line default
        #line hidden
        
        
        #line 1320 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Primitives.Popup PopupInnerRight;
        
        #line default
        #line hidden
        
        
        #line 1321 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Border FilterWindowHostRight;
        
        #line default
        #line hidden
        
        
        #line 1330 "..\..\..\MainView.xaml"
        internal System.Windows.Controls.Grid Dialogues;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/JaldaVo;component/mainview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\MainView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated Code")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((JaldaVo.MainView)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.CtlrOnSizeChanged);
            ((JaldaVo.MainView)(target)).IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.VisibilityChanged);
            return;
            case 2:
            
            #line 19 "..\..\..\MainView.xaml"
            this.hwnManager = ((HwndExtensions.Adorner.HwndAdornerManager)(target));
            
            #line default
            #line hidden
            return;
            case 3:
            this.MainFrame = ((System.Windows.Controls.Grid)(target));
            
            #line 21 "..\..\..\MainView.xaml"
            this.MainFrame.SizeChanged += new System.Windows.SizeChangedEventHandler(this.MainSizeChanged);
            
            #line default
            #line hidden
            return;
            case 4:
            this.MainFrame_Toolbar = ((System.Windows.Controls.Border)(target));
            return;
            case 5:
            this.Spinner = ((BizzySpinner)(target));
            return;
            case 6:
            this.MainMenu = ((System.Windows.Controls.Menu)(target));
            
            #line 52 "..\..\..\MainView.xaml"
            this.MainMenu.MouseLeave += new System.Windows.Input.MouseEventHandler(this.Menu_MouseLeave_1);
            
            #line default
            #line hidden
            return;
            case 7:
            this.MenuFile = ((System.Windows.Controls.MenuItem)(target));
            
            #line 53 "..\..\..\MainView.xaml"
            this.MenuFile.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 53 "..\..\..\MainView.xaml"
            this.MenuFile.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 8:
            this.MenuEdit = ((System.Windows.Controls.MenuItem)(target));
            
            #line 54 "..\..\..\MainView.xaml"
            this.MenuEdit.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 54 "..\..\..\MainView.xaml"
            this.MenuEdit.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 9:
            this.MenuGeo = ((System.Windows.Controls.MenuItem)(target));
            
            #line 55 "..\..\..\MainView.xaml"
            this.MenuGeo.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 55 "..\..\..\MainView.xaml"
            this.MenuGeo.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 10:
            this.MenuShare = ((System.Windows.Controls.MenuItem)(target));
            
            #line 56 "..\..\..\MainView.xaml"
            this.MenuShare.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 56 "..\..\..\MainView.xaml"
            this.MenuShare.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 11:
            this.MenuView = ((System.Windows.Controls.MenuItem)(target));
            
            #line 57 "..\..\..\MainView.xaml"
            this.MenuView.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 57 "..\..\..\MainView.xaml"
            this.MenuView.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 12:
            this.MenuPage = ((System.Windows.Controls.MenuItem)(target));
            
            #line 58 "..\..\..\MainView.xaml"
            this.MenuPage.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 58 "..\..\..\MainView.xaml"
            this.MenuPage.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 13:
            this.MenuImage = ((System.Windows.Controls.MenuItem)(target));
            
            #line 59 "..\..\..\MainView.xaml"
            this.MenuImage.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 59 "..\..\..\MainView.xaml"
            this.MenuImage.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 14:
            this.MenuTextprocessing = ((System.Windows.Controls.MenuItem)(target));
            
            #line 60 "..\..\..\MainView.xaml"
            this.MenuTextprocessing.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 60 "..\..\..\MainView.xaml"
            this.MenuTextprocessing.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 15:
            this.MenuPublish = ((System.Windows.Controls.MenuItem)(target));
            
            #line 61 "..\..\..\MainView.xaml"
            this.MenuPublish.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 61 "..\..\..\MainView.xaml"
            this.MenuPublish.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 16:
            this.MenuSettings = ((System.Windows.Controls.MenuItem)(target));
            
            #line 62 "..\..\..\MainView.xaml"
            this.MenuSettings.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 62 "..\..\..\MainView.xaml"
            this.MenuSettings.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 17:
            this.MenuHelp = ((System.Windows.Controls.MenuItem)(target));
            
            #line 63 "..\..\..\MainView.xaml"
            this.MenuHelp.Click += new System.Windows.RoutedEventHandler(this.Menu_Click);
            
            #line default
            #line hidden
            
            #line 63 "..\..\..\MainView.xaml"
            this.MenuHelp.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Menu_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 18:
            
            #line 69 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.hotKeys_Pressed);
            
            #line default
            #line hidden
            return;
            case 19:
            this.versionTxt = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 20:
            this.ShopPanel = ((System.Windows.Controls.StackPanel)(target));
            
            #line 118 "..\..\..\MainView.xaml"
            this.ShopPanel.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 21:
            this.ImportBtn = ((TopMenuButtons)(target));
            return;
            case 22:
            this.New = ((TopMenuButtons)(target));
            return;
            case 23:
            this.NewPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 132 "..\..\..\MainView.xaml"
            this.NewPopup.GotFocus += new System.Windows.RoutedEventHandler(this.NewPopup_GotFocus);
            
            #line default
            #line hidden
            return;
            case 24:
            this.NewClient = ((System.Windows.Controls.Border)(target));
            return;
            case 25:
            this.New_NewFolder = ((System.Windows.Controls.Button)(target));
            
            #line 136 "..\..\..\MainView.xaml"
            this.New_NewFolder.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 26:
            this.New_NewWebGallery = ((System.Windows.Controls.Button)(target));
            
            #line 137 "..\..\..\MainView.xaml"
            this.New_NewWebGallery.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            
            #line 137 "..\..\..\MainView.xaml"
            this.New_NewWebGallery.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.EnshureThumbsOrDetailView);
            
            #line default
            #line hidden
            return;
            case 27:
            this.New_Cards = ((System.Windows.Controls.Button)(target));
            
            #line 138 "..\..\..\MainView.xaml"
            this.New_Cards.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 28:
            this.New_NewPrintCollage = ((System.Windows.Controls.Button)(target));
            
            #line 139 "..\..\..\MainView.xaml"
            this.New_NewPrintCollage.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 29:
            this.NewFilterPreset = ((System.Windows.Controls.Button)(target));
            
            #line 140 "..\..\..\MainView.xaml"
            this.NewFilterPreset.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 30:
            this.New_NewKeyword = ((System.Windows.Controls.Button)(target));
            
            #line 141 "..\..\..\MainView.xaml"
            this.New_NewKeyword.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 31:
            this.New_NewDescriptor = ((System.Windows.Controls.Button)(target));
            
            #line 142 "..\..\..\MainView.xaml"
            this.New_NewDescriptor.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 32:
            this.New_DescriptorPreset = ((System.Windows.Controls.Button)(target));
            
            #line 143 "..\..\..\MainView.xaml"
            this.New_DescriptorPreset.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 33:
            this.NewWatermarkSeparator = ((System.Windows.Controls.Border)(target));
            return;
            case 34:
            this.NewWatermark = ((System.Windows.Controls.Button)(target));
            
            #line 147 "..\..\..\MainView.xaml"
            this.NewWatermark.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 35:
            this.NewPage = ((TopMenuButtons)(target));
            return;
            case 36:
            this.NewPagePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 37:
            this.NewWebProject = ((System.Windows.Controls.Button)(target));
            
            #line 154 "..\..\..\MainView.xaml"
            this.NewWebProject.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 38:
            this.NewWebPage = ((System.Windows.Controls.Button)(target));
            
            #line 155 "..\..\..\MainView.xaml"
            this.NewWebPage.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 39:
            this.NewLayoutTemplate = ((System.Windows.Controls.Button)(target));
            
            #line 156 "..\..\..\MainView.xaml"
            this.NewLayoutTemplate.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 40:
            this.NewWebGalleryFromPE = ((System.Windows.Controls.Button)(target));
            
            #line 157 "..\..\..\MainView.xaml"
            this.NewWebGalleryFromPE.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            
            #line 157 "..\..\..\MainView.xaml"
            this.NewWebGalleryFromPE.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.EnshureThumbsOrDetailView);
            
            #line default
            #line hidden
            return;
            case 41:
            this.NewCollage = ((TopMenuButtons)(target));
            return;
            case 42:
            this.NewCollagePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 43:
            
            #line 169 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 44:
            
            #line 170 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 45:
            this.AddToPage = ((TopMenuButtons)(target));
            return;
            case 46:
            this.AddToPagePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 47:
            
            #line 173 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 48:
            
            #line 174 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 49:
            this.AddToPage_HTML = ((System.Windows.Controls.Button)(target));
            
            #line 171 "..\..\..\MainView.xaml"
            this.AddToPage_HTML.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 50:
            
            #line 172 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 51:
            this.Filter = ((TopMenuButtons)(target));
            return;
            case 52:
            this.FilterPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 53:
            this.FilterBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 54:
            this.FilterClient = ((System.Windows.Controls.Border)(target));
            return;
            case 55:
            this.PopupInner = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 56:
            this.FilterWindowHost = ((System.Windows.Controls.Border)(target));
            return;
            case 57:
            
            #line 183 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.Border_MouseMove_1);
            
            #line default
            #line hidden
            return;
            case 58:
            this.NewWatermarkFilter = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 59:
            this.m_FilterSepLine = ((System.Windows.Controls.Border)(target));
            return;
            case 60:
            
            #line 189 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 61:
            this.m_FilterWatermarkIcon = ((System.Windows.Controls.Image)(target));
            return;
            case 62:
            this.m_txtWMSep = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 63:
            this.m_txtWM = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 64:
            this.Share = ((TopMenuButtons)(target));
            return;
            case 65:
            this.SharePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 194 "..\..\..\MainView.xaml"
            this.SharePopup.GotFocus += new System.Windows.RoutedEventHandler(this.NewPopup_GotFocus);
            
            #line default
            #line hidden
            return;
            case 66:
            
            #line 213 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 67:
            this.m_txtMCEmail = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 68:
            
            #line 251 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 69:
            
            #line 252 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 70:
            
            #line 253 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 71:
            this.Share_NewWebGallery = ((System.Windows.Controls.Button)(target));
            
            #line 254 "..\..\..\MainView.xaml"
            this.Share_NewWebGallery.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 72:
            
            #line 261 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 73:
            
            #line 264 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 74:
            this.ShareFlickr = ((System.Windows.Controls.Button)(target));
            
            #line 265 "..\..\..\MainView.xaml"
            this.ShareFlickr.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 75:
            this.Print = ((TopMenuButtons)(target));
            return;
            case 76:
            this.PrintCollage = ((TopMenuButtons)(target));
            return;
            case 77:
            this.Publish = ((TopMenuButtons)(target));
            return;
            case 78:
            this.PublishPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 79:
            
            #line 281 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 80:
            this.PublishOpenLocal = ((System.Windows.Controls.Button)(target));
            
            #line 282 "..\..\..\MainView.xaml"
            this.PublishOpenLocal.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 81:
            this.PublishTransfer = ((System.Windows.Controls.Button)(target));
            
            #line 283 "..\..\..\MainView.xaml"
            this.PublishTransfer.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 82:
            this.PublishOpenWWW = ((System.Windows.Controls.Button)(target));
            
            #line 284 "..\..\..\MainView.xaml"
            this.PublishOpenWWW.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 83:
            this.Toolbar_Sep = ((System.Windows.Controls.Border)(target));
            return;
            case 84:
            this.ThumbNails = ((TopMenuButtons)(target));
            return;
            case 85:
            this.DetailView = ((TopMenuButtons)(target));
            return;
            case 86:
            this.GeoExplore = ((TopMenuButtons)(target));
            return;
            case 87:
            this.RoomSwitcher = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 88:
            this.IA = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 294 "..\..\..\MainView.xaml"
            this.IA.Click += new System.Windows.RoutedEventHandler(this.IA_Click);
            
            #line default
            #line hidden
            return;
            case 89:
            this.PhotoToggle = ((System.Windows.Shapes.Line)(target));
            return;
            case 90:
            this.Web = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 301 "..\..\..\MainView.xaml"
            this.Web.Click += new System.Windows.RoutedEventHandler(this.Web_Click);
            
            #line default
            #line hidden
            return;
            case 91:
            this.WebToggle = ((System.Windows.Shapes.Line)(target));
            return;
            case 92:
            this.Collagen = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 308 "..\..\..\MainView.xaml"
            this.Collagen.Checked += new System.Windows.RoutedEventHandler(this.Collagen_Checked);
            
            #line default
            #line hidden
            return;
            case 93:
            this.CollagenToggle = ((System.Windows.Shapes.Line)(target));
            return;
            case 94:
            this.IndexerProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 95:
            this.ProcessorUsageBack = ((System.Windows.Controls.Border)(target));
            return;
            case 96:
            this.ProcessorUsageImg = ((System.Windows.Controls.Image)(target));
            return;
            case 97:
            this.Delete = ((System.Windows.Controls.Button)(target));
            
            #line 335 "..\..\..\MainView.xaml"
            this.Delete.Click += new System.Windows.RoutedEventHandler(this.Delete_Click);
            
            #line default
            #line hidden
            
            #line 338 "..\..\..\MainView.xaml"
            this.Delete.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Delete_RightButtonDown);
            
            #line default
            #line hidden
            
            #line 338 "..\..\..\MainView.xaml"
            this.Delete.Drop += new System.Windows.DragEventHandler(this.Delete_Drop);
            
            #line default
            #line hidden
            
            #line 338 "..\..\..\MainView.xaml"
            this.Delete.DragEnter += new System.Windows.DragEventHandler(this.Delete_DragEnter);
            
            #line default
            #line hidden
            
            #line 338 "..\..\..\MainView.xaml"
            this.Delete.DragOver += new System.Windows.DragEventHandler(this.Delete_DragOver);
            
            #line default
            #line hidden
            return;
            case 98:
            this.IndexerBtn = ((System.Windows.Controls.Button)(target));
            
            #line 339 "..\..\..\MainView.xaml"
            this.IndexerBtn.Click += new System.Windows.RoutedEventHandler(this.IndexerBtn_Click);
            
            #line default
            #line hidden
            return;
            case 99:
            this.MiddlePart = ((System.Windows.Controls.Grid)(target));
            
            #line 344 "..\..\..\MainView.xaml"
            this.MiddlePart.Initialized += new System.EventHandler(this.MiddlePartInitialized);
            
            #line default
            #line hidden
            return;
            case 100:
            this.RightColumn = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 101:
            
            #line 373 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 102:
            this.LeftOff = ((System.Windows.Shapes.Polygon)(target));
            return;
            case 103:
            this.LeftOn = ((System.Windows.Shapes.Polygon)(target));
            return;
            case 104:
            this.LeftTabs = ((System.Windows.Controls.Border)(target));
            return;
            case 105:
            this.LeftTab = ((System.Windows.Controls.TabControl)(target));
            return;
            case 106:
            this.OrgTab = ((System.Windows.Controls.TabItem)(target));
            
            #line 382 "..\..\..\MainView.xaml"
            this.OrgTab.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.OrgTab_VisibleChanged);
            
            #line default
            #line hidden
            return;
            case 107:
            this.IA_AlbumUp = ((ToolbarButton)(target));
            return;
            case 108:
            this.NewFolder = ((ToolbarButton)(target));
            return;
            case 109:
            this.IAFlatMode = ((ToolbarToggleButton)(target));
            return;
            case 110:
            this.m_FolderInfoButton = ((ToolbarToggleButton)(target));
            return;
            case 111:
            this.FolderInfoPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 392 "..\..\..\MainView.xaml"
            this.FolderInfoPopup.Opened += new System.EventHandler(this.FolderInfoPopupOpened);
            
            #line default
            #line hidden
            return;
            case 112:
            this.m_FolderInfo = ((IAFolderInfo)(target));
            return;
            case 113:
            this.TreeView = ((System.Windows.Controls.Border)(target));
            
            #line 399 "..\..\..\MainView.xaml"
            this.TreeView.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            
            #line 399 "..\..\..\MainView.xaml"
            this.TreeView.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.View_VisibleChanged);
            
            #line default
            #line hidden
            return;
            case 114:
            this.TimeTab = ((System.Windows.Controls.TabItem)(target));
            
            #line 407 "..\..\..\MainView.xaml"
            this.TimeTab.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.OnSelectedTimeLine));
            
            #line default
            #line hidden
            
            #line 407 "..\..\..\MainView.xaml"
            this.TimeTab.AddHandler(System.Windows.Controls.Primitives.Selector.UnselectedEvent, new System.Windows.RoutedEventHandler(this.OnUnSelectedTimeLine));
            
            #line default
            #line hidden
            return;
            case 115:
            this.TimeView = ((System.Windows.Controls.Border)(target));
            
            #line 408 "..\..\..\MainView.xaml"
            this.TimeView.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            
            #line 408 "..\..\..\MainView.xaml"
            this.TimeView.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.View_VisibleChanged);
            
            #line default
            #line hidden
            return;
            case 116:
            this.IAFilterTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 117:
            this.FilterIAViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 415 "..\..\..\MainView.xaml"
            this.FilterIAViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 118:
            this.WebTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 119:
            this.WebViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 419 "..\..\..\MainView.xaml"
            this.WebViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 120:
            this.WebLayout = ((System.Windows.Controls.TabItem)(target));
            return;
            case 121:
            this.WebLayoutViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 423 "..\..\..\MainView.xaml"
            this.WebLayoutViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 122:
            this.PrintPrjTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 123:
            this.CollagenViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 427 "..\..\..\MainView.xaml"
            this.CollagenViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 124:
            
            #line 431 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.GridSplitter)(target)).DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.SizeDragLeftCompleted);
            
            #line default
            #line hidden
            return;
            case 125:
            this.MiddleGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 126:
            this.InfoS = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 127:
            this.ProgressP = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 128:
            this.CropContent = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 129:
            this.Content = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 130:
            this.InfoW = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 131:
            this.ToolbarImageArchive = ((System.Windows.Controls.Border)(target));
            return;
            case 132:
            this.wrapPanel = ((MyCustomPanel)(target));
            return;
            case 133:
            
            #line 461 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.Border_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 134:
            this.IA_Undo = ((ToolbarButton)(target));
            return;
            case 135:
            this.IA_Redo = ((ToolbarButton)(target));
            return;
            case 136:
            
            #line 498 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SelectClkM);
            
            #line default
            #line hidden
            return;
            case 137:
            
            #line 499 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SelectClkM);
            
            #line default
            #line hidden
            return;
            case 138:
            
            #line 500 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SelectClkM);
            
            #line default
            #line hidden
            return;
            case 139:
            this.IA_SORT = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 140:
            this.SortWhat = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 141:
            this.SortPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 142:
            
            #line 563 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 143:
            this.UpBtn = ((System.Windows.Controls.Button)(target));
            
            #line 589 "..\..\..\MainView.xaml"
            this.UpBtn.Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 144:
            this.DnBtn = ((System.Windows.Controls.Button)(target));
            
            #line 596 "..\..\..\MainView.xaml"
            this.DnBtn.Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 145:
            
            #line 606 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 146:
            
            #line 613 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 147:
            
            #line 619 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 148:
            
            #line 622 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 149:
            
            #line 572 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 150:
            
            #line 578 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 151:
            
            #line 625 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 152:
            
            #line 628 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 153:
            
            #line 636 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortButtonPressed);
            
            #line default
            #line hidden
            return;
            case 154:
            
            #line 647 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SortForDescritpors);
            
            #line default
            #line hidden
            return;
            case 155:
            this.SaveOrderSeparator = ((System.Windows.Controls.Border)(target));
            return;
            case 156:
            this.SaveOrderSave = ((System.Windows.Controls.Button)(target));
            
            #line 637 "..\..\..\MainView.xaml"
            this.SaveOrderSave.Click += new System.Windows.RoutedEventHandler(this.SaveOrder);
            
            #line default
            #line hidden
            return;
            case 157:
            this.SaveOrderRestore = ((System.Windows.Controls.Button)(target));
            
            #line 640 "..\..\..\MainView.xaml"
            this.SaveOrderRestore.Click += new System.Windows.RoutedEventHandler(this.RestoreOrder);
            
            #line default
            #line hidden
            return;
            case 158:
            this.comboRecentImageFolders = ((System.Windows.Controls.ComboBox)(target));
            
            #line 650 "..\..\..\MainView.xaml"
            this.comboRecentImageFolders.DropDownOpened += new System.EventHandler(this.comboRecentImageFolders_DropDownOpened);
            
            #line default
            #line hidden
            
            #line 650 "..\..\..\MainView.xaml"
            this.comboRecentImageFolders.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboRecentImageFolders_SelectionChanged);
            
            #line default
            #line hidden
            
            #line 656 "..\..\..\MainView.xaml"
            this.comboRecentImageFolders.MouseEnter += new System.Windows.Input.MouseEventHandler(this.comboRecentImageFolders_MouseEnter);
            
            #line default
            #line hidden
            
            #line 658 "..\..\..\MainView.xaml"
            this.comboRecentImageFolders.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.comboRecentImageFolders_MouseDown);
            
            #line default
            #line hidden
            return;
            case 159:
            this.Searching = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 160:
            this.SearchPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 161:
            this.DoSearch = ((System.Windows.Controls.Button)(target));
            
            #line 673 "..\..\..\MainView.xaml"
            this.DoSearch.Click += new System.Windows.RoutedEventHandler(this.DoSearch_Click);
            
            #line default
            #line hidden
            return;
            case 162:
            this.SearchSelector = ((System.Windows.Controls.Menu)(target));
            return;
            case 163:
            
            #line 680 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 164:
            
            #line 681 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 165:
            this.QuickSearch = ((WPFAutoCompleteTextbox.AutoCompleteTextBox)(target));
            return;
            case 166:
            this.SearchVars = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 167:
            this.IASettings = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 697 "..\..\..\MainView.xaml"
            this.IASettings.Opened += new System.EventHandler(this.PopupOpened);
            
            #line default
            #line hidden
            
            #line 697 "..\..\..\MainView.xaml"
            this.IASettings.Closed += new System.EventHandler(this.CloseSelectVars);
            
            #line default
            #line hidden
            return;
            case 168:
            this.mask = ((System.Windows.Controls.Border)(target));
            return;
            case 169:
            this.HeaderSetting = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 170:
            
            #line 702 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnPopupCloseClick);
            
            #line default
            #line hidden
            return;
            case 171:
            this.SelectVarsTree = ((SelectVars)(target));
            return;
            case 172:
            this.Enhance = ((System.Windows.Controls.Border)(target));
            return;
            case 173:
            this.SearchEnhance = ((System.Windows.Controls.TextBox)(target));
            
            #line 709 "..\..\..\MainView.xaml"
            this.SearchEnhance.KeyUp += new System.Windows.Input.KeyEventHandler(this.EnhanceSearch_KeyUp);
            
            #line default
            #line hidden
            return;
            case 174:
            this.SearchVars2 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 175:
            this.IASettings2 = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 723 "..\..\..\MainView.xaml"
            this.IASettings2.Opened += new System.EventHandler(this.PopupOpened);
            
            #line default
            #line hidden
            
            #line 723 "..\..\..\MainView.xaml"
            this.IASettings2.Closed += new System.EventHandler(this.CloseSelectVars);
            
            #line default
            #line hidden
            return;
            case 176:
            this.mask2 = ((System.Windows.Controls.Border)(target));
            return;
            case 177:
            this.HeaderSetting2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 178:
            
            #line 728 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnPopupCloseClick);
            
            #line default
            #line hidden
            return;
            case 179:
            this.SelectVarsTree2 = ((SelectVars)(target));
            return;
            case 180:
            this.ClearQuickSearch = ((System.Windows.Controls.Button)(target));
            
            #line 733 "..\..\..\MainView.xaml"
            this.ClearQuickSearch.Click += new System.Windows.RoutedEventHandler(this.QuickSearch_Clear);
            
            #line default
            #line hidden
            return;
            case 181:
            this.ToolbarPageEditor = ((System.Windows.Controls.Border)(target));
            return;
            case 182:
            
            #line 741 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseEnter += new System.Windows.Input.MouseEventHandler(this.Border_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 183:
            this.PE_Undo = ((ToolbarButton)(target));
            return;
            case 184:
            this.PE_Redo = ((ToolbarButton)(target));
            return;
            case 185:
            
            #line 776 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SelectClkM);
            
            #line default
            #line hidden
            return;
            case 186:
            
            #line 777 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SelectClkM);
            
            #line default
            #line hidden
            return;
            case 187:
            
            #line 778 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SelectClkM);
            
            #line default
            #line hidden
            return;
            case 188:
            this.PE_Save = ((ToolbarButton)(target));
            return;
            case 189:
            this.comboRecentPages = ((System.Windows.Controls.ComboBox)(target));
            
            #line 760 "..\..\..\MainView.xaml"
            this.comboRecentPages.DropDownOpened += new System.EventHandler(this.comboRecentPages_DropDownOpened);
            
            #line default
            #line hidden
            
            #line 760 "..\..\..\MainView.xaml"
            this.comboRecentPages.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboRecentPages_SelectionChanged);
            
            #line default
            #line hidden
            
            #line 766 "..\..\..\MainView.xaml"
            this.comboRecentPages.MouseEnter += new System.Windows.Input.MouseEventHandler(this.comboRecentPages_MouseEnter);
            
            #line default
            #line hidden
            
            #line 768 "..\..\..\MainView.xaml"
            this.comboRecentPages.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.comboRecentPages_MouseDown);
            
            #line default
            #line hidden
            return;
            case 190:
            this.comboSwitchRoom = ((System.Windows.Controls.ComboBox)(target));
            
            #line 779 "..\..\..\MainView.xaml"
            this.comboSwitchRoom.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboSwitchRoom_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 191:
            this.sep_PageAlignment = ((System.Windows.Controls.Border)(target));
            return;
            case 192:
            this.PE_AlignHorizontal = ((ToolbarToggleButton)(target));
            return;
            case 193:
            this.PageAlignHPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 194:
            
            #line 805 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.Border_MouseMove_1);
            
            #line default
            #line hidden
            return;
            case 195:
            
            #line 808 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PageAlignment_Click);
            
            #line default
            #line hidden
            return;
            case 196:
            
            #line 810 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PageAlignment_Click);
            
            #line default
            #line hidden
            return;
            case 197:
            
            #line 811 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PageAlignment_Click);
            
            #line default
            #line hidden
            return;
            case 198:
            this.PE_AlignVertical = ((ToolbarToggleButton)(target));
            return;
            case 199:
            this.PageAlignVPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 200:
            
            #line 831 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.Border_MouseMove_1);
            
            #line default
            #line hidden
            return;
            case 201:
            
            #line 834 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PageAlignment_Click);
            
            #line default
            #line hidden
            return;
            case 202:
            
            #line 836 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PageAlignment_Click);
            
            #line default
            #line hidden
            return;
            case 203:
            
            #line 837 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PageAlignment_Click);
            
            #line default
            #line hidden
            return;
            case 204:
            this.PE_RolloverMode = ((ToolbarButton)(target));
            return;
            case 205:
            this.sep_ElementAlignment = ((System.Windows.Controls.Border)(target));
            return;
            case 206:
            this.PE_AlignElements = ((ToolbarToggleButton)(target));
            return;
            case 207:
            
            #line 861 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.Border_MouseMove_1);
            
            #line default
            #line hidden
            return;
            case 208:
            
            #line 864 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 209:
            
            #line 865 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 210:
            
            #line 866 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 211:
            
            #line 867 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 212:
            
            #line 868 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 213:
            
            #line 869 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 214:
            
            #line 870 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 215:
            
            #line 871 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AlignElements_Click);
            
            #line default
            #line hidden
            return;
            case 216:
            this.DoSearchPE = ((System.Windows.Controls.Button)(target));
            
            #line 872 "..\..\..\MainView.xaml"
            this.DoSearchPE.Click += new System.Windows.RoutedEventHandler(this.DoSearch_Click);
            
            #line default
            #line hidden
            return;
            case 217:
            
            #line 874 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DoSearchMenu_Click);
            
            #line default
            #line hidden
            return;
            case 218:
            
            #line 875 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DoSearchMenu_Click);
            
            #line default
            #line hidden
            return;
            case 219:
            this.QuickSearchPE = ((System.Windows.Controls.TextBox)(target));
            
            #line 877 "..\..\..\MainView.xaml"
            this.QuickSearchPE.KeyUp += new System.Windows.Input.KeyEventHandler(this.QuickSearch_KeyUp);
            
            #line default
            #line hidden
            return;
            case 220:
            this.ClearQuickSearchPE = ((System.Windows.Controls.Button)(target));
            
            #line 878 "..\..\..\MainView.xaml"
            this.ClearQuickSearchPE.Click += new System.Windows.RoutedEventHandler(this.QuickSearch_Clear);
            
            #line default
            #line hidden
            return;
            case 221:
            this.TextEditToolbar = ((System.Windows.Controls.Border)(target));
            return;
            case 222:
            this.TextCopyStyle = ((ToolbarToggleButton)(target));
            return;
            case 223:
            this.comboTextFont = ((System.Windows.Controls.ComboBox)(target));
            
            #line 894 "..\..\..\MainView.xaml"
            this.comboTextFont.DropDownOpened += new System.EventHandler(this.comboTextFont_DropDownOpened);
            
            #line default
            #line hidden
            
            #line 894 "..\..\..\MainView.xaml"
            this.comboTextFont.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboTextFont_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 224:
            this.comboTextSize = ((System.Windows.Controls.ComboBox)(target));
            
            #line 902 "..\..\..\MainView.xaml"
            this.comboTextSize.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboTextSize_SelectionChanged);
            
            #line default
            #line hidden
            
            #line 902 "..\..\..\MainView.xaml"
            this.comboTextSize.KeyUp += new System.Windows.Input.KeyEventHandler(this.comboTextSize_KeyUp);
            
            #line default
            #line hidden
            return;
            case 225:
            this.TextColor = ((System.Windows.Controls.Button)(target));
            
            #line 904 "..\..\..\MainView.xaml"
            this.TextColor.Click += new System.Windows.RoutedEventHandler(this.TextColor_Click);
            
            #line default
            #line hidden
            return;
            case 226:
            this.TextBold = ((ToolbarToggleButton)(target));
            return;
            case 227:
            this.TextItalic = ((ToolbarToggleButton)(target));
            return;
            case 228:
            this.TextUnderline = ((ToolbarToggleButton)(target));
            return;
            case 229:
            this.TextAlignLeft = ((ToolbarToggleButton)(target));
            return;
            case 230:
            this.TextAlignCenter = ((ToolbarToggleButton)(target));
            return;
            case 231:
            this.TextAlignRight = ((ToolbarToggleButton)(target));
            return;
            case 232:
            this.TextAlignBlock = ((ToolbarToggleButton)(target));
            return;
            case 233:
            this.TextNumbering = ((ToolbarToggleButton)(target));
            return;
            case 234:
            this.TextSpellcheck = ((ToolbarButton)(target));
            return;
            case 235:
            this.TextSearch = ((ToolbarButton)(target));
            return;
            case 236:
            
            #line 934 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DoSearchMenu_Click);
            
            #line default
            #line hidden
            return;
            case 237:
            
            #line 935 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DoSearchMenu_Click);
            
            #line default
            #line hidden
            return;
            case 238:
            this.TextLink = ((ToolbarToggleButton)(target));
            return;
            case 239:
            this.TextDescriptor = ((ToolbarButton)(target));
            return;
            case 240:
            this.TextLanguage = ((ToolbarToggleButton)(target));
            return;
            case 241:
            this.LanguagePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 242:
            
            #line 955 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.Border_MouseMove_1);
            
            #line default
            #line hidden
            return;
            case 243:
            
            #line 957 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TextLanguage_Click);
            
            #line default
            #line hidden
            return;
            case 244:
            
            #line 959 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TextLanguage_Click);
            
            #line default
            #line hidden
            return;
            case 245:
            
            #line 960 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TextLanguage_Click);
            
            #line default
            #line hidden
            return;
            case 246:
            
            #line 961 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TextLanguage_Click);
            
            #line default
            #line hidden
            return;
            case 247:
            
            #line 962 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TextLanguage_Click);
            
            #line default
            #line hidden
            return;
            case 248:
            
            #line 963 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TextLanguage_Click);
            
            #line default
            #line hidden
            return;
            case 249:
            this.FilteredArchiveBar = ((System.Windows.Controls.Grid)(target));
            
            #line 1012 "..\..\..\MainView.xaml"
            this.FilteredArchiveBar.SizeChanged += new System.Windows.SizeChangedEventHandler(this.FilteredArchiveBar_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 250:
            this.m_gridTxtFilteredIAResults = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 251:
            this.m_stkFilteredIA = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 252:
            this.m_btnFilteredIAExit = ((System.Windows.Controls.Button)(target));
            
            #line 1025 "..\..\..\MainView.xaml"
            this.m_btnFilteredIAExit.Click += new System.Windows.RoutedEventHandler(this.OnDiscardFilteredIA);
            
            #line default
            #line hidden
            return;
            case 253:
            this.m_btnFilteredIASettings = ((System.Windows.Controls.Button)(target));
            
            #line 1029 "..\..\..\MainView.xaml"
            this.m_btnFilteredIASettings.Click += new System.Windows.RoutedEventHandler(this.PerformCommand);
            
            #line default
            #line hidden
            return;
            case 254:
            this.m_btnFilteredIAClose = ((System.Windows.Controls.Button)(target));
            
            #line 1032 "..\..\..\MainView.xaml"
            this.m_btnFilteredIAClose.Click += new System.Windows.RoutedEventHandler(this.OnDiscardFilteredIA);
            
            #line default
            #line hidden
            return;
            case 255:
            this.Info = ((InfoWnd)(target));
            return;
            case 256:
            this.ProgressBar = ((ProgressPanel)(target));
            return;
            case 257:
            this.CropDlg = ((ZoomPanAndCrop.CropDialog)(target));
            return;
            case 258:
            this.rawDlg = ((RawSettingsCtrl.RawSettingsDial)(target));
            return;
            case 259:
            this.ThumbsViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 1079 "..\..\..\MainView.xaml"
            this.ThumbsViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.ThumbsViewHost_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 260:
            this.GeoViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 1081 "..\..\..\MainView.xaml"
            this.GeoViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.GeoViewHost_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 261:
            this.ThumbsViewElements = ((System.Windows.Controls.Border)(target));
            return;
            case 262:
            this.BottomBar = ((ControlBarOnBottom)(target));
            return;
            case 263:
            this.RightSizeSlider = ((System.Windows.Controls.Grid)(target));
            return;
            case 264:
            this.line = ((System.Windows.Shapes.Line)(target));
            return;
            case 265:
            this.GridKeyword = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 266:
            this.GridKeywordTab = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 267:
            this.RightTabs = ((System.Windows.Controls.TabControl)(target));
            
            #line 1107 "..\..\..\MainView.xaml"
            this.RightTabs.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RightTabs_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 268:
            this.EnhanceTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 269:
            this.FilterViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 1112 "..\..\..\MainView.xaml"
            this.FilterViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 270:
            this.ShowFiltersOnRight = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 271:
            this.MetaTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 272:
            this.Descr_Header = ((System.Windows.Controls.Border)(target));
            return;
            case 273:
            this.Descriptors_Header = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 274:
            this.Descr_ItemsPanel = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 275:
            this.m_btnLock = ((ToolbarToggleButton)(target));
            return;
            case 276:
            this.m_btnPrev = ((ToolbarButton)(target));
            return;
            case 277:
            this.m_btnNext = ((ToolbarButton)(target));
            return;
            case 278:
            this.m_btnNew = ((ToolbarButton)(target));
            return;
            case 279:
            this.m_btnDelete = ((ToolbarButton)(target));
            return;
            case 280:
            this.sep_DesctiptorsGroup = ((System.Windows.Controls.Border)(target));
            return;
            case 281:
            this.m_btnNewGroup = ((ToolbarButton)(target));
            return;
            case 282:
            this.m_btnEditGroup = ((ToolbarButton)(target));
            return;
            case 283:
            this.m_btnDeleteGroup = ((ToolbarButton)(target));
            return;
            case 284:
            this.sep_DesctiptorsTemplates = ((System.Windows.Controls.Border)(target));
            return;
            case 285:
            this.m_btnTemplate = ((ToolbarButton)(target));
            return;
            case 286:
            this.m_btnFolderDefaults = ((ToolbarToggleButton)(target));
            return;
            case 287:
            this.MetaViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 1164 "..\..\..\MainView.xaml"
            this.MetaViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.View_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 288:
            this.KeywordsTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 289:
            this.SpaceKWTab = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 290:
            this.KeywordsText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 291:
            this.Anker = ((SLToggleButton)(target));
            return;
            case 292:
            this.Keywords_ItemsPanel = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 293:
            this.tags_m_btnNewTag = ((ToolbarButton)(target));
            return;
            case 294:
            this.tags_m_btnDelete = ((ToolbarButton)(target));
            return;
            case 295:
            this.tags_m_btnNewFolder = ((ToolbarButton)(target));
            return;
            case 296:
            this.tags_m_btnUncheckAll = ((ToolbarButton)(target));
            return;
            case 297:
            this.tags_m_btnViewMode = ((ToolbarButton)(target));
            return;
            case 298:
            this.TagsProperties = ((System.Windows.Controls.Border)(target));
            return;
            case 299:
            this.TagScopeAll = ((System.Windows.Controls.RadioButton)(target));
            
            #line 1213 "..\..\..\MainView.xaml"
            this.TagScopeAll.Click += new System.Windows.RoutedEventHandler(this.TagScope_Click);
            
            #line default
            #line hidden
            return;
            case 300:
            this.TagScopeCurrent = ((System.Windows.Controls.RadioButton)(target));
            
            #line 1218 "..\..\..\MainView.xaml"
            this.TagScopeCurrent.Click += new System.Windows.RoutedEventHandler(this.TagScope_Click);
            
            #line default
            #line hidden
            return;
            case 301:
            this.TagOperatorAnd = ((System.Windows.Controls.RadioButton)(target));
            
            #line 1223 "..\..\..\MainView.xaml"
            this.TagOperatorAnd.Click += new System.Windows.RoutedEventHandler(this.TagOperator_Click);
            
            #line default
            #line hidden
            return;
            case 302:
            this.TagOperatorOr = ((System.Windows.Controls.RadioButton)(target));
            
            #line 1228 "..\..\..\MainView.xaml"
            this.TagOperatorOr.Click += new System.Windows.RoutedEventHandler(this.TagOperator_Click);
            
            #line default
            #line hidden
            return;
            case 303:
            this.TagsStartSearch = ((System.Windows.Controls.Grid)(target));
            
            #line 1234 "..\..\..\MainView.xaml"
            this.TagsStartSearch.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.TagsListTitleBar_IsVisibleChanged);
            
            #line default
            #line hidden
            return;
            case 304:
            
            #line 1237 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TagSearch_Click);
            
            #line default
            #line hidden
            return;
            case 305:
            this.TagsPropertiesMinMax = ((System.Windows.Controls.Button)(target));
            
            #line 1240 "..\..\..\MainView.xaml"
            this.TagsPropertiesMinMax.Click += new System.Windows.RoutedEventHandler(this.TagsPropertiesMinMax_Click);
            
            #line default
            #line hidden
            return;
            case 306:
            this.TagsPropertiesMinMaxArrow = ((System.Windows.Shapes.Polygon)(target));
            return;
            case 307:
            this.TagsListTitleBar = ((System.Windows.Controls.Grid)(target));
            
            #line 1243 "..\..\..\MainView.xaml"
            this.TagsListTitleBar.SizeChanged += new System.Windows.SizeChangedEventHandler(this.TagsListTitleBar_SizeChanged);
            
            #line default
            #line hidden
            
            #line 1244 "..\..\..\MainView.xaml"
            this.TagsListTitleBar.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.TagsListTitleBar_IsVisibleChanged);
            
            #line default
            #line hidden
            return;
            case 308:
            this.TagsListTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 309:
            this.TagsListFilterPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 310:
            this.TagsListFilter = ((System.Windows.Controls.TextBox)(target));
            
            #line 1251 "..\..\..\MainView.xaml"
            this.TagsListFilter.KeyUp += new System.Windows.Input.KeyEventHandler(this.TagsListFilter_KeyUp);
            
            #line default
            #line hidden
            return;
            case 311:
            this.ClearTagsListFilter = ((System.Windows.Controls.Button)(target));
            
            #line 1252 "..\..\..\MainView.xaml"
            this.ClearTagsListFilter.Click += new System.Windows.RoutedEventHandler(this.TagListDoClear_Click);
            
            #line default
            #line hidden
            return;
            case 312:
            this.TagListDoSearch = ((ToolbarButton)(target));
            return;
            case 313:
            this.TagListDoFilter = ((ToolbarButton)(target));
            return;
            case 314:
            this.TagsViewHost = ((System.Windows.Controls.Border)(target));
            
            #line 1273 "..\..\..\MainView.xaml"
            this.TagsViewHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.TreeView_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 315:
            this.ObjectTree = ((System.Windows.Controls.TabItem)(target));
            return;
            case 316:
            this.ObjectTreeHost = ((System.Windows.Controls.Border)(target));
            return;
            case 317:
            this.MCSynchTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 318:
            this.MCSynchr = ((MediaCenterSync)(target));
            return;
            case 319:
            this.KeyWordsSplitter = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 320:
            this.KeyWordsBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 321:
            this.KeyWordTabHolder = ((System.Windows.Controls.TabControl)(target));
            
            #line 1305 "..\..\..\MainView.xaml"
            this.KeyWordTabHolder.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RightTabs_SelectionChanged);
            
            #line default
            #line hidden
            
            #line 1305 "..\..\..\MainView.xaml"
            this.KeyWordTabHolder.SizeChanged += new System.Windows.SizeChangedEventHandler(this.KeyWordTabHolder_SizeChanged);
            
            #line default
            #line hidden
            return;
            case 322:
            this.RigtOnOffBar = ((System.Windows.Controls.Border)(target));
            
            #line 1311 "..\..\..\MainView.xaml"
            this.RigtOnOffBar.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.RightBar_MouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 323:
            this.RightOn = ((System.Windows.Shapes.Polygon)(target));
            return;
            case 324:
            this.RightOff = ((System.Windows.Shapes.Polygon)(target));
            return;
            case 325:
            this.FilterPopupRight = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 1317 "..\..\..\MainView.xaml"
            this.FilterPopupRight.Opened += new System.EventHandler(this.FilterPopupRight_Opened);
            
            #line default
            #line hidden
            return;
            case 326:
            this.FilterBorderRight = ((System.Windows.Controls.Border)(target));
            return;
            case 327:
            this.FilterClientRight = ((System.Windows.Controls.Border)(target));
            return;
            case 328:
            this.PopupInnerRight = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 329:
            this.FilterWindowHostRight = ((System.Windows.Controls.Border)(target));
            return;
            case 330:
            
            #line 1326 "..\..\..\MainView.xaml"
            ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.Border_MouseMove_1);
            
            #line default
            #line hidden
            return;
            case 331:
            this.Dialogues = ((System.Windows.Controls.Grid)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
