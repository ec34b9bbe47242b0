/*
 * A WPF export dialog that edits a shared SLExportCallbackData object and reports each user action
 * to a host through a delegate that takes an action code and an Int64 value. The constructor
 * localizes labels and fills the combo boxes. DlgLoaded records the full window size and calls
 * InitSettings, which copies the data object into the controls while m_bIsInInit is raised.
 * Handlers then react to edits: SettingsChanged switches the preset label to user-defined, and the
 * handler either calls ButtonClicked at once or schedules a preview update through UpdateIn and
 * the timer. ButtonClicked copies every control back into the data object before invoking the
 * callback, so the host reads current values and can write results back, such as m_bCanClose,
 * m_strPath or m_strCurPreset. m_bIsInInit and m_bLockUpdates damp the handlers that fire while
 * the code itself is setting controls.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Specialized;

using MahApps.Metro.Controls;
using TranslationByMarkupExtension;


namespace JaldaVo
{
	/// <summary>
	/// Interaktionslogik für SLExport.xaml
	/// </summary>
    public partial class SLExport : MetroWindow
   	{ 
		// Fields
        public delegate void SLExportCallback( Int32 nAction, Int64 pData );
        /// <summary>
        /// Host callback. ButtonClicked invokes it only when it is non-null and m_pCallbackData is
        /// non-zero, so the host must set both before any action reaches it. The first argument is
        /// an SLExportAction cast to int.
        /// </summary>
        public SLExportCallback m_pExportCallback = null;
		/// <summary>
		/// State shared with the host. UpdateCallbackData overwrites most fields from the controls
		/// before each callback, and the host's changes are read back after the call returns.
		/// </summary>
		public SLExportCallbackData m_CallbackData = null;
        /// <summary>
        /// One-shot debounce timer. UpdateIn stops and restarts it, and the tick stops it before
        /// sending eUpdatePreviewSettings, so several edits inside one interval produce a single
        /// preview update.
        /// </summary>
        System.Windows.Forms.Timer timerUpdate = null;
        /// <summary>
        /// Value handed back unchanged as the callback's second argument. While it is zero,
        /// ButtonClicked sends nothing to the host.
        /// </summary>
        public Int64 m_pCallbackData = 0;
        /// <summary>
        /// Raised while the code changes the size, measure or preset controls, so that the handlers
        /// those changes trigger neither pick default sizes, rewrite the width and height, nor load
        /// presets.
        /// </summary>
        public bool m_bLockUpdates = false;
        /// <summary>
        /// True during the constructor and InitSettings. While it is set, SettingsChanged does
        /// nothing and OnSelchangeFilename returns at once, so loading stored values does not mark
        /// the preset as user-defined.
        /// </summary>
        public bool m_bIsInInit = false;
        /// <summary>
        /// Set when the user toggles crop-to-aspect. While it is set, choosing a size preset from
        /// the list leaves crop unchanged instead of switching it off. InitSettings resets it.
        /// </summary>
        public bool m_bCropChanged = false;
        /// <summary>
        /// Full window size captured in DlgLoaded. Every later resize is computed from these
        /// values, so they must be read before any shrinking.
        /// </summary>
        double m_DlgWidth = 0;
        double m_DlgHeight = 0;
        /// <summary>
        /// Width of the metadata panel at load, subtracted from the window width while originals
        /// are exported.
        /// </summary>
        double m_ShowMetadataWidth = 0;
        /// <summary>
        /// Extra shrink applied when exporting originals. For example, a 900 x 700 window with a
        /// 300-wide metadata panel becomes 900-300-25 = 575 wide and 700-55 = 645 high.
        /// </summary>
        const int _nAdditionalDlgShrinkW = 25;
        const int _nAdditionalDlgShrinkV = 55;

        /// <summary>
        /// Export formats. The type combo offers eight labels, and GetImageTypeAsEnum maps no label
        /// to Sli, Rtf or Txt, so those values have no combo index (GetIndexFromImageFormat returns
        /// -1).
        /// </summary>
        public enum ExportImageType
        {
            Tiff = 0,
            Jpg = 1,
            Gif = 2,
            Png = 3,
            Bmp = 4,
            Sli = 5,
            Rtf = 6,
            Txt = 7,
            Jpeg2000 = 8,
			Ras = 9,
			Pnm = 10
        };

        /// <summary>
        /// Size choices stored as the Tag of each size combo item. GetIndexFromImageSize searches
        /// by tag, so the display order comes from FillSizeComboBox, not from these numbers. The
        /// two negative values are group headers that OnImageSizeSelected redirects away from.
        /// </summary>
        public enum ExportImageSize
        {
            ListSepScreenFormats = -2,
            ListSepPrintFormats = -1,
            PixelOrigSize = 0,
            Custom = 1,
            Pixel4000x3000 = 2,
            Pixel2000x1500 = 3,
            Pixel1600x1200 = 4,
            Pixel1024x768 = 5,
            Pixel800x600 = 6,
            Pixel640x480 = 7,
            Pixel200x200 = 8,
            PixelPALVideo = 9,
            PixelNTSCVideo = 10,
            Print35MMSlide = 11,
            Print9x13cm = 12,
            Print10x15cm = 13,
            Print13x18cm = 14,
            Print35x5inch = 15,
            Print4x6inch = 16,
            Print5x7Inch = 17,
            Print8x10Inch = 18
        };

        /// <summary>
        /// Unit of m_dMaxHorizontal and m_dMaxVertical. The measure combo lists Pixels, Cm, Inch in
        /// that order, so the combo index differs from the enum value for Cm and Inch. InitSettings
        /// maps between the two explicitly.
        /// </summary>
        public enum ExportImageMeasure
        {
            Pixels = 0,
            Inch = 1,
            Cm = 2
        };

        /// <summary>
        /// Action codes passed to the host as int. The host interprets the numbers, so renumbering
        /// them changes what the host receives.
        /// </summary>
        public enum SLExportAction
        {
            eOKClicked = 0,
            eCancelClicked = 1,
            eBrowsePathClicked = 2,
            eSelchangeFilename = 3,
            eQualityChanged = 4,
            eCropSettingsChanged = 5,
            eBackGroundColorChanged = 6,
            eSharpenChanged = 7,
            eTextfilterChanged = 8,
            eWatermarkChanged = 9,
            eDescriptorsChanged = 10,
            eLoadSettings = 11,
            eSaveSettings = 12,
            eDeleteSettings = 13,
            eOpenPreview = 14,
            eOpenPreviewWithSettings = 15,
            eUpdatePreviewSettings = 16,
            eOpenContextHelp = 17,
            eClosePreviewAndSettingsDlgs = 18
        };

        /// <summary>
        /// Settings record exchanged with the host. Fields read from controls are refreshed by
        /// UpdateCallbackData. The lists, the XMP permission, the image count and the CD flag are
        /// read only when the dialog loads or rebuilds its combos.
        /// </summary>
        public class SLExportCallbackData
        {
            public Int64 m_pClass;

            /// <summary>
            /// UpdateCallbackData resets this to true before every callback. The host must set it
            /// to false during eOKClicked to keep the dialog open.
            /// </summary>
            public Boolean m_bCanClose;

            /// <summary>
            /// When false, the XMP checkboxes and radios are hidden (Hidden keeps their layout
            /// space), and InitSettings shows the XMP checkboxes unchecked.
            /// </summary>
            public Boolean m_bAllowedFeatureXMP;

            public Boolean m_bMinVersionClassic;

            /// <summary>
            /// With fewer than two images, the keep-sort-order checkbox is hidden and the dialog is
            /// 20 units shorter.
            /// </summary>
            public int m_nSelectedImagesCount;

            /// <summary>
            /// When true, DlgLoaded hides the path row and moves the file name into column 0.
            /// </summary>
            public Boolean m_bExportToCD;

            /// <summary>
            /// Preset names loaded into the preset combo by InitSettings.
            /// </summary>
            public StringCollection m_lstExportSettings;

            /// <summary>
            /// Rebuilt by UpdateCallbackData: the current path first, when it names an existing
            /// directory, then every other combo entry that differs from it ignoring case.
            /// </summary>
            public StringCollection m_lstRecentPaths;

            /// <summary>
            /// Loaded into the file name combo by InitSettings, and reloaded after the host handles
            /// the clear-recent entry.
            /// </summary>
            public StringCollection m_lstRecentFileNames;

            /// <summary>
            /// Empty or equal to the localized user-defined label when no named preset is active.
            /// Otherwise save is disabled and delete is enabled.
            /// </summary>
            public String m_strCurPreset;

            public String m_strPath;

            public String m_strFilename;

            public int m_nJPGQuality;

            public Boolean m_bExportOriginal;

            public Boolean m_bOrigUpdateExif;

            /// <summary>
            /// Sidecar mode for original exports: 0 when the checkbox is off, 2 when it is on with
            /// the if-no-embed radio selected, and 1 when it is on with that radio not selected.
            /// </summary>
            public int m_nOrigWithXMPSidecar;

            /// <summary>
            /// True when the size combo sits on PixelOrigSize. The stored width and height are kept
            /// but are not shown as a preset.
            /// </summary>
            public Boolean m_bOriginalSize;

            /// <summary>
            /// Maximum width and height in the unit of m_eExportImageMeasure. For example, 10 and
            /// 15 with Cm match the Print10x15cm preset.
            /// </summary>
            public double m_dMaxHorizontal;

            public double m_dMaxVertical;

            public ExportImageMeasure m_eExportImageMeasure;

            public Boolean m_bAdjustOrientation;
            
            public Boolean m_bCropToAspect;

            public Boolean m_bWithFilters;

            public Boolean m_bIsWithMetadata;

            public Boolean m_bExcludeGeoInfo;

            public Boolean m_bExcludeContactInfo;

            /// <summary>
            /// Sidecar mode for rendered exports, with the same 0/1/2 encoding as
            /// m_nOrigWithXMPSidecar.
            /// </summary>
            public int m_nWithXMPSidecar;

            /// <summary>
            /// Stored as the inverse of the colorize-transparent-areas checkbox.
            /// </summary>
            public Boolean m_bIsWithAlphaChannel;

            public Boolean m_bIsWithSharpen;

            public Boolean m_bIsWithTextFilter;

            public Boolean m_bIsWithWatermark;

            public Boolean m_bWithSound;

            /// <summary>
            /// Tag of the DPI combo: 0 takes the resolution from the image, 100 to 1200 are fixed
            /// values, and -1 is the calculate-best entry.
            /// </summary>
            public int m_nDPI;

            public ExportImageType m_eExportImageType;

            /// <summary>
            /// Sets the fields that Init leaves alone (lists, path, file name, count, CD and
            /// permission flags), then calls Init for the export options.
            /// </summary>
            public SLExportCallbackData()
            {
                m_pClass = 0;

                m_bCanClose = true;

                m_lstExportSettings = new System.Collections.Specialized.StringCollection();
                m_lstRecentPaths = new System.Collections.Specialized.StringCollection();
                m_lstRecentFileNames = new System.Collections.Specialized.StringCollection();

                m_nSelectedImagesCount = 0;
                m_bExportToCD = false;
                m_strPath = "";
                m_strFilename = "";
                m_bAllowedFeatureXMP = true;
                m_bMinVersionClassic = true;
                Init();
            }

            /// <summary>
            /// Resets only the export options, leaving the history lists, path, file name, image
            /// count and permission flags as they are. The defaults give JPG at quality 90 with a
            /// 2000 x 1600 pixel limit, which matches no preset, so GetImageSizeIndex selects
            /// Custom for them.
            /// </summary>
            public void Init()
            {
                m_strCurPreset = "";
                m_nJPGQuality = 90;
                m_bExportOriginal = false;
                m_bOrigUpdateExif = false;
                m_bOriginalSize = false;
                m_nOrigWithXMPSidecar = 0;
                m_dMaxHorizontal = 2000;
                m_dMaxVertical = 1600;
                m_eExportImageMeasure = ExportImageMeasure.Pixels;
                m_bAdjustOrientation = true;
                m_bCropToAspect = false;
                m_bWithFilters = true;
                m_bIsWithMetadata = true;
                m_bExcludeGeoInfo = true;
                m_bExcludeContactInfo = true;
                m_nWithXMPSidecar = 0;
                m_bIsWithAlphaChannel = true;
                m_bIsWithSharpen = false;
                m_bIsWithTextFilter = false;
                m_bIsWithWatermark = false;
                m_bWithSound = true;
                m_nDPI = 0;
                m_eExportImageType = ExportImageType.Jpg;
                m_eExportImageMeasure = ExportImageMeasure.Pixels;
            }
        };

        #region Constructor

        public SLExport()
		{
			// Must run first, because every control field used below is assigned by the generated
			// component code.
			InitializeComponent();
			m_CallbackData = new SLExportCallbackData();
            // A WinForms timer raises Tick through the message loop of the thread that created it,
            // so the preview callback runs on the UI thread. The 100 ms interval is replaced by
            // each UpdateIn call.
            timerUpdate = new System.Windows.Forms.Timer();
            timerUpdate.Tick += new EventHandler(timerUpdate_Tick);
            timerUpdate.Interval = 100;

            this.Loaded += new RoutedEventHandler( DlgLoaded );
            this.KeyUp += new KeyEventHandler( OnDlgKeyUp );

			// localized strings
            m_bIsInInit = true;
            
		    // m_bIsInInit, raised just above, stays set through the Fill* calls below, so
		    // selection events fired while the combos are filled do not mark the preset as
		    // user-defined.
		    this.Title = SLLocalizer.GetLocalized("SAVEPIX_HEAD");

            m_txtExportSettings.Text = SLLocalizer.GetLocalized("SAVEPIX_IMAGEEXPORT_HEAD");
            m_txtExportOriginal.Content = SLLocalizer.GetLocalized("SAVEPIX_EXPORTORIG");
			m_txtRenderImages.Content = SLLocalizer.GetLocalized("SAVEPIX_EXPORTRENDER");
			m_txtOrigCreateXMP.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_WITH_XMPSIDECAR");
			m_txtOrigCreateXMPSidecarAlways.Content = SLLocalizer.GetLocalized("COMMON_ALWAYS");
			m_txtOrigCreateXMPIfNoEmbed.Text = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_XMPSIDECAR_IF_NO_EMBED");
            m_txtUpdateExif.Text = SLLocalizer.GetLocalized("SAVEPIX_ORIG_UPDATE_EXIF");
            m_txtSavedPresets.Text = SLLocalizer.GetLocalized("SAVEPIX_PROFILES"); 
            m_txtImageFormat.Text = TranslationManager.Instance.Translate("mcExport_ImageFormat").ToString();
            // For the "es" language, the format label comes from SLLocalizer instead of the
            // translation manager.
            if (TranslationManager.Instance.CurrentLanguage.ToString() == "es")
            {
                m_txtImageFormat.Text = SLLocalizer.GetLocalized("SAVEPIX_FORMAT");
            }
            m_txtImageQuality.Text = TranslationManager.Instance.Translate("mcExport_Quality").ToString();
            m_txtApplyImageTools.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_APPLY_FILTERS");
            m_txtColorizeTransparentAreas.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_COLORIZE_BACKGROUND_OLDSTYLE");
            m_txtSharpen.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_INCREASE_SHARPNESS");
            m_txtTextfilter.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_OVERLAY_TEXT");
            m_txtWatermark.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_WATERMARK");
            m_txtWithSound.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_WITH_SOUND"); 

            // Expansion flag for the extended size settings: 0 collapsed, 1 expanded. Several
            // methods cast this Tag straight to int, so it must hold a boxed int.
            m_ImageSizeSettings.Tag = 0;

            // Fills the type, size, measure and DPI combos and sets their tags. InitSettings and
            // the lookup helpers depend on the item order and tags set here.
            FillTypeComboBox();
            FillSizeComboBox();
            FillMeasurecomboBox();
            FillDPIComboBox();

            m_txtMaxImageSize.Text = SLLocalizer.GetLocalized("SAVEPIX_PICTURESIZE");
            m_txtAdjustOrientation.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_ADJUST_ORIENTATION");
            m_txtCropToAspect.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_CUT_TO_ASPECT");

            m_txtMetaData.Text = SLLocalizer.GetLocalized("SAVEPIX_METADATA");
            m_txtDescriptors.Text = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_DESCRIPTORS");
            m_txtExcludeGeoInfo.Text = SLLocalizer.GetLocalized("SAVEPIX_EXCLUDE_GEOINFO");
            m_txtExcludeContactInfo.Text = SLLocalizer.GetLocalized("SAVEPIX_EXCLUDE_CONTACTINFO");
            m_txtCreateXMP.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_WITH_XMPSIDECAR");
            m_txtCreateXMPSidecarAlways.Content = SLLocalizer.GetLocalized("COMMON_ALWAYS");
			m_txtCreateXMPIfNoEmbed.Text = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_XMPSIDECAR_IF_NO_EMBED");
            m_txtOrigKeepSortOrder.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_RETAIN_SORTORDER_SHORT");

            m_txtFilePath.Text = SLLocalizer.GetLocalized("EXPORT_PATH");
            m_txtFileName.Text = SLLocalizer.GetLocalized("SAVEPIX_FILENAME");

            m_txtExportOriginal.ToolTip = SLLocalizer.GetLocalized("EXPORT_TOOLTIP_EXPORTORIGINAL");
            m_txtUpdateExif.ToolTip = SLLocalizer.GetLocalized("EXPORT_ORIG_UPDATE_EXIF_INFO");
            m_btnSaveSettings.ToolTip = SLLocalizer.GetLocalized("SAVEPIX_SAVEPRESET");
            m_btnDeleteSettings.ToolTip = SLLocalizer.GetLocalized("SAVEPIX_DELETE_PROFILE"); 
            
            m_btnPreview.ToolTip = SLLocalizer.GetLocalized("EXPORT_TOOLTIP_PREVIEW");
            m_chkAdjustOrientation.ToolTip = SLLocalizer.GetLocalized("EXPORT_TOOLTIP_ORIENTATION");
            m_cmbDPI.ToolTip = SLLocalizer.GetLocalized("EXPORT_TOOLTIP_SELECTDPI");
            // Each of these tooltips joins two localized strings with a line break or a slash.
            m_CropSettings.ToolTip = SLLocalizer.GetLocalized("EXPORT_IMAGE_CUT_TO_ASPECT") + "\n" + SLLocalizer.GetLocalized("EXPORT_PREVIEW_TITLE");
            m_ColorizeTransparentSettings.ToolTip = SLLocalizer.GetLocalized("EXPORT_IMAGE_COLORIZE_BACKGROUND_OLDSTYLE") + "\n" + SLLocalizer.GetLocalized("EXPORT_PREVIEW_TITLE");
            m_Sharpen.ToolTip = SLLocalizer.GetLocalized("EXPORT_IMAGE_INCREASE_SHARPNESS") + "\n" + SLLocalizer.GetLocalized("EXPORT_PREVIEW_TITLE");
            m_Descriptors.ToolTip = SLLocalizer.GetLocalized("SAVEPIX_METADATA") + "/" + SLLocalizer.GetLocalized("SAVEPIX_DETAILSETTINGS");

            m_cmbFileType.ToolTip = SLLocalizer.GetLocalized("EXPORT_TOOLTIP_SELECTFORMAT");
            m_btnBrowsePath.ToolTip = SLLocalizer.GetLocalized("COMMON_BROWSE"); 

            m_bIsInInit = false;
		}

        #endregion


        #region Event handler

        /// <summary>
        /// Runs on the Loaded event, when layout has measured the metadata panel, so ActualWidth
        /// holds a real width. The sizes recorded here feed every later resize.
        /// </summary>
        private void DlgLoaded(object sender, RoutedEventArgs e)
        {
            m_ShowMetadataWidth = m_stkMetadata.ActualWidth;

            m_DlgWidth = this.Width;
            m_DlgHeight = this.Height;

            // Export to CD needs no target folder, so the path label and path row are collapsed.
            if (m_CallbackData.m_bExportToCD)
            {
                m_txtFilePath.Visibility = Visibility.Collapsed;
                m_stkPath.Visibility = Visibility.Collapsed;
                Grid.SetColumn(m_stkFileName, 0);
            }

            // InitSettings runs after the size capture because its final resize subtracts from
            // m_DlgWidth and m_DlgHeight.
            InitSettings();
            this.Activate();
        }

        /// <summary>
        /// Copies m_CallbackData into every control and rebuilds the preset, path and file name
        /// lists from the data's collections. Setting these controls fires their handlers, and
        /// m_bIsInInit keeps those handlers from marking the preset as changed or scheduling
        /// preview updates.
        /// </summary>
        public void InitSettings()
        {
            m_bIsInInit = true;

            // Checking a radio fires OnExportOriginal or OnExportRendered, which resize the
            // window. The resize at the end of this method then sets the final size, including the
            // keep-order adjustment.
            if (m_CallbackData.m_bExportOriginal)
                m_radioExportOriginal.IsChecked = true;
            else
                m_radioRenderImages.IsChecked = true;

			m_chkUpdateExif.IsChecked = m_CallbackData.m_bOrigUpdateExif;
			// The XMP checkbox is checked only when a sidecar mode is stored and the feature is
			// allowed. The radios are first shown or collapsed by mode, then hidden when the
			// feature is not allowed.
			m_chkOrigCreateXMP.IsChecked = ((m_CallbackData.m_nOrigWithXMPSidecar > 0) && m_CallbackData.m_bAllowedFeatureXMP);
			m_radioOrigCreateXMPIfNoEmbed.IsChecked = m_CallbackData.m_nOrigWithXMPSidecar == 2;
			m_radioOrigCreateXMPAlways.Visibility = (m_CallbackData.m_nOrigWithXMPSidecar > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			m_radioOrigCreateXMPIfNoEmbed.Visibility = (m_CallbackData.m_nOrigWithXMPSidecar > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			if (m_CallbackData.m_bAllowedFeatureXMP == false)
			{
				m_chkOrigCreateXMP.Visibility = Visibility.Hidden;
				m_radioOrigCreateXMPAlways.Visibility = Visibility.Hidden;
				m_radioOrigCreateXMPIfNoEmbed.Visibility = Visibility.Hidden;
			}

			m_chkDescriptors.IsChecked = m_CallbackData.m_bIsWithMetadata;
            m_chkExcludeGeoInfo.IsChecked = m_CallbackData.m_bExcludeGeoInfo;
            m_chkExcludeContactInfo.IsChecked = m_CallbackData.m_bExcludeContactInfo;
			m_chkCreateXMP.IsChecked = ((m_CallbackData.m_nWithXMPSidecar > 0) && m_CallbackData.m_bAllowedFeatureXMP);
			m_radioCreateXMPIfNoEmbed.IsChecked = m_CallbackData.m_nWithXMPSidecar == 2;
			m_radioCreateXMPAlways.Visibility = (m_CallbackData.m_nWithXMPSidecar > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			m_radioCreateXMPIfNoEmbed.Visibility = (m_CallbackData.m_nWithXMPSidecar > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			if (m_CallbackData.m_bAllowedFeatureXMP == false)
			{
				m_chkCreateXMP.Visibility = Visibility.Hidden;
				m_radioCreateXMPAlways.Visibility = Visibility.Hidden;
				m_radioCreateXMPIfNoEmbed.Visibility = Visibility.Hidden;
			}

            // A type with no combo label leaves the combo at -1. UpdateCallbackData then finds the
            // combo text empty and stores Jpg.
            m_cmbFileType.SelectedIndex = GetIndexFromImageFormat(m_CallbackData.m_eExportImageType);
            m_JpgQuality.Value = m_CallbackData.m_nJPGQuality;

            // Derives the size entry from the stored values; for example, 1024 x 768 in pixels
            // selects Pixel1024x768. The resulting OnImageSizeSelected writes the same values back
            // and schedules no update while m_bIsInInit is set.
            m_cmbImgSize.SelectedIndex = GetImageSizeIndex();

            m_chkAdjustOrientation.IsChecked = (m_CallbackData.m_bAdjustOrientation);
            m_chkCropToAspect.IsChecked = m_CallbackData.m_bCropToAspect;
            m_chkApplyImageTools.IsChecked = m_CallbackData.m_bWithFilters;

            // The checkbox means colorize transparent areas, so it is the inverse of keeping the
            // alpha channel.
            m_chkColorizeTransparentAreas.IsChecked = !m_CallbackData.m_bIsWithAlphaChannel;
            m_chkSharpen.IsChecked = m_CallbackData.m_bIsWithSharpen;
            m_chkTextfilter.IsChecked = m_CallbackData.m_bIsWithTextFilter;
            m_chkWatermark.IsChecked = m_CallbackData.m_bIsWithWatermark;
            m_chkWithSound.IsChecked = m_CallbackData.m_bWithSound;
            
            // Maps the measure enum to the combo order Pixels, Cm, Inch. The selection handler
            // then finds the measure equal to the stored one, so it does not replace the size with
            // a group default.
            m_cmbMeasure.SelectedIndex = (m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Inch) ? 2 : ((m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Cm) ? 1 : 0);
            m_EditWidth.Value = Convert.ToDecimal(m_CallbackData.m_dMaxHorizontal);
            m_EditHeight.Value = Convert.ToDecimal(m_CallbackData.m_dMaxVertical);

            // DpiSelection falls back to index 0 (from image) for a value not in the list, for
            // example 150.
            m_cmbDPI.SelectedIndex = DpiSelection(m_CallbackData.m_nDPI); 

            m_cmbPresets.Items.Clear();
            for (int x = 0; x < m_CallbackData.m_lstExportSettings.Count; x++)
                m_cmbPresets.Items.Add(m_CallbackData.m_lstExportSettings[x]);

            // A named preset disables save and enables delete. An empty name or the user-defined
            // label does the reverse.
            if (!String.IsNullOrEmpty(m_CallbackData.m_strCurPreset) && (m_CallbackData.m_strCurPreset != SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED")) )
            {
                m_cmbPresets.Text = m_CallbackData.m_strCurPreset;
                m_btnSaveSettings.IsEnabled = false;
                m_btnDeleteSettings.IsEnabled = true;
            }
            else
            {
                m_cmbPresets.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED");
                m_btnSaveSettings.IsEnabled = true;
                m_btnDeleteSettings.IsEnabled = false;
            }

            m_cmbPath.Items.Clear();
            for (int x = 0; x < m_CallbackData.m_lstRecentPaths.Count; x++)
                m_cmbPath.Items.Add(m_CallbackData.m_lstRecentPaths[x]);

            // An empty stored path takes the first recent path. A stored path found in the list is
            // selected, and otherwise it is shown as typed text.
            if (m_CallbackData.m_lstRecentPaths.Count > 0)
            {
                if (String.IsNullOrEmpty(m_CallbackData.m_strPath))
                {
                    m_CallbackData.m_strPath = m_CallbackData.m_lstRecentPaths[0];
                    m_cmbPath.SelectedIndex = 0;
                }
                else
                {
                    if (m_cmbPath.Items.Contains(m_CallbackData.m_strPath))
                        m_cmbPath.SelectedItem = m_CallbackData.m_strPath;
                    else
                        m_cmbPath.Text = m_CallbackData.m_strPath;
                }
            }

            m_cmbFilename.Items.Clear();
            for (int x = 0; x < m_CallbackData.m_lstRecentFileNames.Count; x++)
                m_cmbFilename.Items.Add(m_CallbackData.m_lstRecentFileNames[x]);

            // Same rule as for paths: an empty stored name takes the first recent name, a listed
            // one is selected, and otherwise it becomes the combo text.
            if (m_CallbackData.m_lstRecentFileNames.Count > 0)
            {
                if (String.IsNullOrEmpty(m_CallbackData.m_strFilename))
                {
                    m_CallbackData.m_strFilename = m_CallbackData.m_lstRecentFileNames[0];
                    m_cmbFilename.SelectedIndex = 0;
                }       
                else
                {
                    if (m_cmbFilename.Items.Contains(m_CallbackData.m_strFilename))
                        m_cmbFilename.SelectedItem = m_CallbackData.m_strFilename;
                    else
                        m_cmbFilename.Text = m_CallbackData.m_strFilename;
                }
            }

            // Keeping the sort order only matters for several images. With more, the checkbox
            // follows whether the file name starts with the localized number placeholder, ignoring
            // case.
            if (m_CallbackData.m_nSelectedImagesCount < 2)
            {
                m_chkKeepIASortOrder.Visibility = Visibility.Hidden;
            }
            else
            {
                String sNumberVariable = SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_NUMBER");
                if (m_CallbackData.m_strFilename.ToLower().StartsWith(sNumberVariable.ToLower()))
                {
                    m_chkKeepIASortOrder.IsChecked = true;
                }
                else
                {
                    m_chkKeepIASortOrder.IsChecked = false;
                }
            }

            // The "*" file name gets an explanatory tooltip, and any other name clears it.
            if (m_CallbackData.m_strFilename == "*")
            {
                m_cmbFilename.ToolTip = SLLocalizer.GetLocalized("EXPORT_TOOLTIP_FILENAME");
            }
            else
            {
                m_cmbFilename.ToolTip = null;
            }

            // Passing false keeps the stored XMP sidecar mode and applies only the visibility
            // rules. Its SettingsChanged call has no effect while m_bIsInInit is set.
            SetDescriptorInfo(m_CallbackData.m_bIsWithMetadata, m_CallbackData.m_bExcludeGeoInfo, m_CallbackData.m_bExcludeContactInfo, m_CallbackData.m_nWithXMPSidecar, false);

            // A hidden keep-order checkbox frees 20 units of height. With a 700-high loaded window
            // and a single image, rendered export gives 680 and original export gives 700-55-20 =
            // 625.
            int nKeepOrderHeight = (m_chkKeepIASortOrder.Visibility == Visibility.Visible) ? 0 : 20;

			if (m_radioExportOriginal.IsChecked.HasValue && (bool)m_radioExportOriginal.IsChecked)
			{
				this.Width = m_DlgWidth - m_ShowMetadataWidth - _nAdditionalDlgShrinkW;
				this.Height = m_DlgHeight - _nAdditionalDlgShrinkV - nKeepOrderHeight;
			}
			else
			{
				this.Width = m_DlgWidth;
				this.Height = m_DlgHeight - nKeepOrderHeight;
			}

            // Fresh values start with no user crop change, so the next size preset picked from the
            // list may switch crop off again.
            m_bCropChanged = false;

            // Focusing OK lets Enter go to OnKeyUp's OK branch.
            m_btnOK.Focus();
            Keyboard.Focus(m_btnOK);
            m_bIsInInit = false;
        }

        /// <summary>
        /// Called by most edit handlers. It shows the user-defined label and enables save, because
        /// the controls no longer match a stored preset. It does nothing during initialization or
        /// before the data object exists.
        /// </summary>
        void SettingsChanged()
        {  
            if ( m_bIsInInit == false && m_CallbackData != null)
            {
                m_cmbPresets.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED");
                m_btnSaveSettings.IsEnabled = true;
            }
        }

        /// <summary>
        /// Stopping first makes the timer one-shot. The callback goes through ButtonClicked, so the
        /// host sees the current control values.
        /// </summary>
        void timerUpdate_Tick(object sender, EventArgs e)
        {
            timerUpdate.Stop();
            if ( m_CallbackData != null )
                ButtonClicked( SLExportAction.eUpdatePreviewSettings );
        }

        /// <summary>
        /// Debounced preview update: each call restarts the countdown, so only the last call in a
        /// burst fires. ms is raised to at least 1 because a WinForms timer rejects intervals below
        /// 1; UpdateIn(0) waits 1 ms.
        /// </summary>
        public void UpdateIn(int ms)
        {
            if (m_CallbackData != null)
            {
                SettingsChanged();

                timerUpdate.Stop();
                ms = Math.Max(ms, 1);
                timerUpdate.Interval = ms;
                timerUpdate.Start();
            }
        }

        /// <summary>
        /// The labels double as identifiers: GetImageTypeAsEnum parses them back, so each label
        /// must match one of its cases. Index 0 (JPG) is the initial selection.
        /// </summary>
        void FillTypeComboBox()
        {
            m_cmbFileType.Items.Clear();
            m_cmbFileType.Items.Add(GetComboBoxType("JPG"));
            m_cmbFileType.Items.Add(GetComboBoxType("TIF"));
            m_cmbFileType.Items.Add(GetComboBoxType("GIF"));
            m_cmbFileType.Items.Add(GetComboBoxType("PNG"));
            m_cmbFileType.Items.Add(GetComboBoxType("BMP"));
            m_cmbFileType.Items.Add(GetComboBoxType("JPG2000"));
            m_cmbFileType.Items.Add(GetComboBoxType("RAS"));
            m_cmbFileType.Items.Add(GetComboBoxType("PNM"));
            m_cmbFileType.SelectedIndex = 0;
        }

        /// <summary>
        /// Creates an untagged item with plain text. Callers that need a value set Tag afterwards.
        /// </summary>
        ComboBoxItem GetComboBoxType( string sImageType )
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = sImageType;

            return item;
        }

        /// <summary>
        /// The entries appear in this order, with the two header entries placed before the screen
        /// and print groups. Each item's Tag carries its enum value.
        /// </summary>
        void FillSizeComboBox()
        {
            m_cmbImgSize.Items.Clear();

            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.PixelOrigSize));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Custom));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.ListSepScreenFormats));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel4000x3000));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel2000x1500));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel1600x1200));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel1024x768));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel800x600));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel640x480));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Pixel200x200));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.PixelPALVideo));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.PixelNTSCVideo));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.ListSepPrintFormats));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print35MMSlide));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print9x13cm));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print10x15cm));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print13x18cm));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print35x5inch));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print4x6inch));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print5x7Inch));
            m_cmbImgSize.Items.Add(GetComboBoxExportSizeItem(ExportImageSize.Print8x10Inch));
        }

        void FillMeasurecomboBox()
        {
            m_cmbMeasure.Items.Clear();

            m_cmbMeasure.Items.Add(GetComboBoxType(SLLocalizer.GetLocalized("COMMON_PIXELS")));
            m_cmbMeasure.Items.Add(GetComboBoxType(SLLocalizer.GetLocalized("COMMON_CENTIMETERS")));
            m_cmbMeasure.Items.Add(GetComboBoxType(SLLocalizer.GetLocalized("COMMON_INCHES")));

            // Tags are assigned by position, so reordering the items requires the same change here
            // and in the index mapping in InitSettings.
            for (int x = 0; x < m_cmbMeasure.Items.Count; x++)
            {
                ComboBoxItem cItem = m_cmbMeasure.Items[x] as ComboBoxItem;
                if (x == 0)
                {
                    cItem.Tag = ExportImageMeasure.Pixels;
                }
                else if (x == 1)
                {
                    cItem.Tag = ExportImageMeasure.Cm;
                }
                else if (x == 2)
                {
                    cItem.Tag = ExportImageMeasure.Inch;
                }
            }
        }

        void FillDPIComboBox()
        {
            m_cmbDPI.Items.Clear();

            m_cmbDPI.Items.Add(GetComboBoxType(SLLocalizer.GetLocalized("EXPORT_IMAGE_FROM_IMAGE")));
            m_cmbDPI.Items.Add(GetComboBoxType("100"));
            m_cmbDPI.Items.Add(GetComboBoxType("200"));
            m_cmbDPI.Items.Add(GetComboBoxType("300"));
            m_cmbDPI.Items.Add(GetComboBoxType("600"));
            m_cmbDPI.Items.Add(GetComboBoxType("1200"));
            m_cmbDPI.Items.Add(GetComboBoxType(SLLocalizer.GetLocalized("EXPORT_IMAGE_CALCULATE_BEST")));

            // Tags are assigned by position, from 0 (from image) through 1200 to -1 for the
            // calculate-best entry. DpiSelection and UpdateCallbackData read these tags.
            for (int x = 0; x < m_cmbDPI.Items.Count; x++)
            {
                ComboBoxItem cItem = m_cmbDPI.Items[x] as ComboBoxItem;
                if (x == 0)
                {
                    cItem.Tag = (int)0;
                }
                else if (x == 1)
                {
                    cItem.Tag = (int)100;
                }
                else if (x == 2)
                {
                    cItem.Tag = (int)200;
                }
                else if (x == 3)
                {
                    cItem.Tag = (int)300;
                }
                else if (x == 4)
                {
                    cItem.Tag = (int)600;
                }
                else if (x == 5)
                {
                    cItem.Tag = (int)1200;
                }
                else if (x == 6)
                {
                    cItem.Tag = (int)-1;
                }
                else
                {
                    cItem.Tag = (int)0;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first item whose int tag equals nDPI, or 0 (from image) when
        /// none matches.
        /// </summary>
        int DpiSelection(int nDPI)
        {
            int iSelect = 0;

            for (int i = 0; i < m_cmbDPI.Items.Count; i++)
            {
                if (m_cmbDPI.Items[i] is ComboBoxItem)
                {
                    ComboBoxItem cItem = m_cmbDPI.Items[i] as ComboBoxItem;
                    if (cItem.Tag != null)
                    {
                        if ((int)cItem.Tag == nDPI)
                        {
                            iSelect = i;
                            break;
                        }
                    }
                }
            }

            return iSelect;
        }

        /// <summary>
        /// Returns the selected item's Tag when it is a boxed int, and nDefault when there is no
        /// combo, no ComboBoxItem selected, no tag, or a tag of another type.
        /// </summary>
        int GetComboBoxSelectedItemTag(ComboBox cmbBox, int nDefault)
        {
            if (cmbBox == null)
                return nDefault;

            if (!(cmbBox.SelectedItem is ComboBoxItem))
                return nDefault;

            ComboBoxItem cItem = cmbBox.SelectedItem as ComboBoxItem;

            if (cItem.Tag == null)
                return nDefault;

            int iReturn = nDefault;
            if (cItem.Tag is int)
                iReturn = (int)cItem.Tag;

            return iReturn;
        }

        /// <summary>
        /// Builds a size entry tagged with its enum. The original size, custom and the two group
        /// headers stay flush, while the presets get a 15-unit left margin so they appear indented
        /// under their header.
        /// </summary>
        ComboBoxItem GetComboBoxExportSizeItem(ExportImageSize eExportSize)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Tag = eExportSize;

            String sHeader = "";
            bool bAdjustMargin = true;
            
            switch (eExportSize)
            {
                case ExportImageSize.PixelOrigSize:
                    sHeader = SLLocalizer.GetLocalized("MIS_ORIGSIZE");
                    bAdjustMargin = false;
                    break;
                case ExportImageSize.Custom:
                    sHeader = SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED");
                    bAdjustMargin = false;
                    break;
                case ExportImageSize.ListSepScreenFormats:
                    sHeader = SLLocalizer.GetLocalized("EXPORT_IMAGE_SCREEN_SIZES");
                    bAdjustMargin = false;
                    break;
                case ExportImageSize.Pixel4000x3000:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY4C");
                    break;
                case ExportImageSize.Pixel2000x1500:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY4B");
                    break;
                case ExportImageSize.Pixel1600x1200:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY4A");
                    break;
                case ExportImageSize.Pixel1024x768:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY4");
                    break;
                case ExportImageSize.Pixel800x600:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY3");
                    break;
                case ExportImageSize.Pixel640x480:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY2");
                    break;
                case ExportImageSize.Pixel200x200:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY1");
                    break;
                case ExportImageSize.PixelPALVideo:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY5");
                    break;
                case ExportImageSize.PixelNTSCVideo:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_ENTRY6");
                    break;
                case ExportImageSize.ListSepPrintFormats:
                    sHeader = SLLocalizer.GetLocalized("EXPORT_IMAGE_PRINT_SIZES");
                    bAdjustMargin = false;
                    break;
                case ExportImageSize.Print35MMSlide:
                    sHeader = SLLocalizer.GetLocalized("PRINT_35mm_SLIDE");
                    break;
                case ExportImageSize.Print9x13cm:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE1");
                    break;
                case ExportImageSize.Print10x15cm:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE2");
                    break;
                case ExportImageSize.Print13x18cm:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE3");
                    break;
                case ExportImageSize.Print35x5inch:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE4");
                    break;
                case ExportImageSize.Print4x6inch:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE5");
                    break;
                case ExportImageSize.Print5x7Inch:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE6");
                    break;
                case ExportImageSize.Print8x10Inch:
                    sHeader = SLLocalizer.GetLocalized("MIS_SIZEMENU_PRINTSIZE7");
                    break;
            }

            item.Content = sHeader;

            if (bAdjustMargin)
                item.Margin = new Thickness(15, 0, 0, 0);

            return item;
        }

        /// <summary>
        /// Copies every control into m_CallbackData. ButtonClicked calls it before each callback,
        /// and so do OkClicked and OnClickDescriptors. A checkbox in the indeterminate (null) state
        /// falls back to the value given in each line; adjust-orientation falls back to true, most
        /// others to false.
        /// </summary>
        void UpdateCallbackData()
        {
            m_CallbackData.m_bCanClose = true;
            m_CallbackData.m_bExportOriginal = m_radioExportOriginal.IsChecked.HasValue ? m_radioExportOriginal.IsChecked.Value : false;
            m_CallbackData.m_bOrigUpdateExif = m_chkUpdateExif.IsChecked.HasValue ? m_chkUpdateExif.IsChecked.Value : false ;
            // Sidecar mode encoding: checkbox off gives 0; checkbox on with the if-no-embed radio
            // gives 2; checkbox on without it gives 1.
            m_CallbackData.m_nOrigWithXMPSidecar = m_chkOrigCreateXMP.IsChecked.HasValue && m_chkOrigCreateXMP.IsChecked.Value ? (m_radioOrigCreateXMPIfNoEmbed.IsChecked.HasValue && m_radioOrigCreateXMPIfNoEmbed.IsChecked.Value ? 2 : 1) : 0;
            // Parses the displayed label, for example "TIF" becomes Tiff. An empty label gives
            // Jpg.
            m_CallbackData.m_eExportImageType = !String.IsNullOrEmpty(m_cmbFileType.Text) ? GetImageTypeAsEnum(m_cmbFileType.Text) : ExportImageType.Jpg;
            m_CallbackData.m_nJPGQuality = Convert.ToInt32(m_JpgQuality.Value);
            // Original size is derived from the combo position, not from the width and height
            // values.
            m_CallbackData.m_bOriginalSize = m_cmbImgSize.SelectedIndex == GetIndexFromImageSize(ExportImageSize.PixelOrigSize);
            m_CallbackData.m_dMaxHorizontal = Convert.ToDouble(m_EditWidth.Value);
            m_CallbackData.m_dMaxVertical = Convert.ToDouble(m_EditHeight.Value);
            // Keeps the measure already stored when the selected item's tag is not a boxed int.
            // OnImageSizeSelected and OnMeasureSelectionChanged also write the measure directly.
            m_CallbackData.m_eExportImageMeasure = (ExportImageMeasure)GetComboBoxSelectedItemTag(m_cmbMeasure, (int)m_CallbackData.m_eExportImageMeasure);
            m_CallbackData.m_bAdjustOrientation = m_chkAdjustOrientation.IsChecked.HasValue ? m_chkAdjustOrientation.IsChecked.Value : true;
            m_CallbackData.m_bCropToAspect = m_chkCropToAspect.IsChecked.HasValue ? m_chkCropToAspect.IsChecked.Value : false;
            m_CallbackData.m_bWithFilters = m_chkApplyImageTools.IsChecked.HasValue ? m_chkApplyImageTools.IsChecked.Value : false;
            m_CallbackData.m_bIsWithAlphaChannel = (m_chkColorizeTransparentAreas.IsChecked.HasValue && m_chkColorizeTransparentAreas.IsChecked.Value) ? false : true;

            m_CallbackData.m_bIsWithSharpen = m_chkSharpen.IsChecked.HasValue ? m_chkSharpen.IsChecked.Value : false;
            m_CallbackData.m_bIsWithTextFilter = m_chkTextfilter.IsChecked.HasValue ? m_chkTextfilter.IsChecked.Value : false;
            m_CallbackData.m_bIsWithWatermark = m_chkWatermark.IsChecked.HasValue ? m_chkWatermark.IsChecked.Value : false;
            m_CallbackData.m_bWithSound = m_chkWithSound.IsChecked.HasValue ? m_chkWithSound.IsChecked.Value : false;

            m_CallbackData.m_nDPI = GetComboBoxSelectedItemTag(m_cmbDPI, m_CallbackData.m_nDPI);
            m_CallbackData.m_bIsWithMetadata = m_chkDescriptors.IsChecked.HasValue ? m_chkDescriptors.IsChecked.Value : false;
            m_CallbackData.m_bExcludeGeoInfo = m_chkExcludeGeoInfo.IsChecked.HasValue ? m_chkExcludeGeoInfo.IsChecked.Value : false;
            m_CallbackData.m_bExcludeContactInfo = m_chkExcludeContactInfo.IsChecked.HasValue ? m_chkExcludeContactInfo.IsChecked.Value : false;
            m_CallbackData.m_nWithXMPSidecar = m_chkCreateXMP.IsChecked.HasValue && m_chkCreateXMP.IsChecked.Value ? (m_radioCreateXMPIfNoEmbed.IsChecked.HasValue && m_radioCreateXMPIfNoEmbed.IsChecked.Value ? 2 : 1) : 0;
            // Only a selected string item counts as a preset name. Otherwise the name stored is
            // empty, which InitSettings treats as user-defined.
            m_CallbackData.m_strCurPreset = ((m_cmbPresets.SelectedItem != null) && (m_cmbPresets.SelectedItem is string)) ? m_cmbPresets.SelectedItem as string : "";

            m_CallbackData.m_strPath = String.IsNullOrEmpty(m_cmbPath.Text) ? "" : m_cmbPath.Text;
            // One or more trailing backslashes are removed, so a folder typed with a final
            // backslash is stored and compared without it.
            m_CallbackData.m_strPath = m_CallbackData.m_strPath.TrimEnd(new char [] {'\\'} );
            // Rebuilds the history: the current path goes first when it is a non-empty existing
            // directory, then the combo entries that differ from it ignoring case.
            m_CallbackData.m_lstRecentPaths.Clear();
            if (!String.IsNullOrEmpty(m_CallbackData.m_strPath) && Directory.Exists(m_CallbackData.m_strPath))
                m_CallbackData.m_lstRecentPaths.Add(m_CallbackData.m_strPath);

            for (int x = 0; x < m_cmbPath.Items.Count; x++)
            {
                String sItem = m_cmbPath.Items[x].ToString();
                if (String.Compare(sItem, m_CallbackData.m_strPath, true) != 0)
                    m_CallbackData.m_lstRecentPaths.Add(sItem);
            }

            m_CallbackData.m_strFilename = String.IsNullOrEmpty(m_cmbFilename.Text) ? "" : m_cmbFilename.Text;
        }

        /// <summary>
        /// Commits the dialog. The timer is stopped so no preview update fires during or after
        /// closing. The file name and path are checked before the host is told.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // update callback data with current settings
            timerUpdate.Stop();
            UpdateCallbackData();

            if (m_CallbackData != null)
            {
                if (String.IsNullOrEmpty(m_CallbackData.m_strFilename))
                {
                    // missing file name
                    SLMsgBox.ShowModal(this, SLLocalizer.GetLocalized("EXPL_ENTERNAME"), this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Sets the file name to the "*" pattern and returns without closing, so the
                    // user can edit and click OK again.
                    m_cmbFilename.Text = "*";
                    return;
                }

                if (String.IsNullOrEmpty(m_CallbackData.m_strPath))
                {
                    // missing path
                    SLMsgBox.ShowModal(this, SLLocalizer.GetLocalized("EXPORT_ENTER_PATH"), this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Routes straight into the browse flow (host action eBrowsePathClicked). The
                    // dialog stays open, and OK must be clicked again.
                    OnBrowsePath(sender, e);
                    return;
                }
            }

            // The window is made invisible by zero size and opacity while the host performs the
            // export. The old values are kept so they can be restored.
            double fWidth = Width;
            double fHeight = Height;
            double fOpacity = Opacity;
            Width = 0;
            Height = 0;
            Opacity = 0;

            // ButtonClicked runs UpdateCallbackData again, which resets m_bCanClose to true first,
            // so only a false set by the host during this call keeps the dialog open.
            ButtonClicked(SLExportAction.eOKClicked);

            if (m_CallbackData.m_bCanClose == false)
            {
                Width = fWidth;
                Height = fHeight;
                Opacity = fOpacity;
            }
            else
            {
                // Setting DialogResult ends a modal ShowDialog with true, and the window closes.
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// The timer is stopped first so a pending preview update cannot reach the host after
        /// cancel. The host is told before the window closes.
        /// </summary>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            timerUpdate.Stop();
            ButtonClicked(SLExportAction.eCancelClicked);
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Central path to the host: refreshes the data from the controls, then invokes the
        /// callback when both the delegate and m_pCallbackData are set. Without them, the data is
        /// still refreshed but no action is sent.
        /// </summary>
        void ButtonClicked(SLExportAction eAction)
        {
            UpdateCallbackData();

            if (m_pExportCallback != null && m_pCallbackData != 0)
                m_pExportCallback((int)eAction, m_pCallbackData);
        }

        private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Enter on a focused OK or Cancel button sends the action directly. Unlike OkClicked and
        /// CancelClicked, this path runs no file name or path check and neither sets DialogResult
        /// nor closes the window.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (m_btnOK.IsFocused)
                {
                    ButtonClicked(SLExportAction.eOKClicked);
                }
                else if (m_btnCancel.IsFocused)
                {
                    ButtonClicked(SLExportAction.eCancelClicked);
                }
            }
        }

        /// <summary>
        /// F1 anywhere in the window requests context help from the host. Handled stops the key
        /// from being processed further.
        /// </summary>
        private void OnDlgKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                ButtonClicked(SLExportAction.eOpenContextHelp);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The host shows the folder picker and writes the chosen folder into m_strPath. When it
        /// changed, the previous entry is removed from the list ignoring case, and the new one is
        /// inserted at the top and selected. For example, a list of [A, B] showing A becomes [C, B]
        /// after choosing C.
        /// </summary>
        private void OnBrowsePath(object sender, RoutedEventArgs e)
        {
            String sOldPath = String.IsNullOrEmpty(m_cmbPath.Text) ? "" : m_cmbPath.Text;
            ButtonClicked(SLExportAction.eBrowsePathClicked);

            // check history
            if (!String.IsNullOrEmpty(m_CallbackData.m_strPath) && m_CallbackData.m_strPath != sOldPath)
            {
                for (int x = 0; x < m_cmbPath.Items.Count; x++)
                {
                    if (String.Compare(m_cmbPath.Items[x].ToString(), sOldPath, true) == 0)
                    {
                        m_cmbPath.Items.RemoveAt(x);
                        break;
                    }
                }

                m_cmbPath.Items.Insert(0, m_CallbackData.m_strPath);
                m_cmbPath.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Applies the same resize rule as InitSettings, without the keep-order adjustment.
        /// Switching to originals also asks the host to close its preview and settings dialogs.
        /// </summary>
        private void OnExportOriginal(object sender, RoutedEventArgs e)
        {
			if (m_radioExportOriginal.IsChecked.HasValue && (bool)m_radioExportOriginal.IsChecked)
			{
				this.Width = m_DlgWidth - m_ShowMetadataWidth - _nAdditionalDlgShrinkW;
				this.Height = m_DlgHeight - _nAdditionalDlgShrinkV;
			}
			else
			{
				this.Width = m_DlgWidth;
				this.Height = m_DlgHeight;
			}

            if (m_CallbackData != null)
            {
                if (m_radioExportOriginal.IsChecked.HasValue && (bool)m_radioExportOriginal.IsChecked)
                    ButtonClicked(SLExportAction.eClosePreviewAndSettingsDlgs);
            }
        }

        /// <summary>
        /// Same resize rule as OnExportOriginal, without notifying the host.
        /// </summary>
        private void OnExportRendered(object sender, RoutedEventArgs e)
        {
			if (m_radioExportOriginal.IsChecked.HasValue && (bool)m_radioExportOriginal.IsChecked)
			{
				this.Width = m_DlgWidth - m_ShowMetadataWidth - _nAdditionalDlgShrinkW;
				this.Height = m_DlgHeight - _nAdditionalDlgShrinkV;
			}
			else
			{
				this.Width = m_DlgWidth;
				this.Height = m_DlgHeight;
			}
        }

		/// <summary>
		/// The original-export sidecar radios are shown only while both the update-EXIF and
		/// create-XMP checkboxes are checked. When they change from not visible to visible, a
		/// default radio is checked based on the EXIF checkbox. The null checks cover calls made
		/// while the XAML is still loading, before the controls and the data object exist.
		/// </summary>
		private void OnCheckBoxOrigExifXMP(object sender, RoutedEventArgs e)
		{
			if (m_chkUpdateExif != null && m_chkOrigCreateXMP != null && m_radioOrigCreateXMPAlways != null && m_radioOrigCreateXMPAlways != null && m_CallbackData != null)
			{
				Visibility nPostVisibility = m_radioOrigCreateXMPAlways.Visibility;
				Visibility nSetVisibility = Visibility.Visible;
				if (!m_chkUpdateExif.IsChecked.HasValue || m_chkUpdateExif.IsChecked.Value == false)
				{
					nSetVisibility = Visibility.Collapsed;
				}
				if (!m_chkOrigCreateXMP.IsChecked.HasValue || m_chkOrigCreateXMP.IsChecked.Value == false)
				{
					nSetVisibility = Visibility.Collapsed;
				}
				m_radioOrigCreateXMPAlways.Visibility = nSetVisibility;
				m_radioOrigCreateXMPIfNoEmbed.Visibility = nSetVisibility;
				if (nSetVisibility == Visibility.Visible && nPostVisibility != Visibility.Visible)
				{
					if (m_chkUpdateExif.IsChecked.HasValue && m_chkUpdateExif.IsChecked.Value)
					{
						m_radioOrigCreateXMPIfNoEmbed.IsChecked = true;
					}
					else
					{
						m_radioOrigCreateXMPAlways.IsChecked = true;
					}
				}
			}
		}

		/// <summary>
		/// Tracks the chosen file name. Entries containing the localized variable placeholder and
		/// the clear-recent entry act as commands: they go to the host as eSelchangeFilename, and
		/// the host may rewrite m_strFilename and m_lstRecentFileNames. Afterwards the keep-order
		/// checkbox is synced with the resulting name.
		/// </summary>
		private void OnSelchangeFilename(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (m_bIsInInit)
                return;

            // update callback data with current settings
            int nIndex = m_cmbFilename.SelectedIndex;

            if (nIndex > -1)
            {                
                String sItem = m_cmbFilename.Items[nIndex].ToString();
                if (sItem.IndexOf( SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_VARIABLE"), System.StringComparison.InvariantCulture ) > -1 ||
                    (String.Compare(sItem, SLLocalizer.GetLocalized("TBC_CLEARMOSTRECENT"), true) == 0))
                {
                    String sOld = m_CallbackData.m_strFilename;
                    m_CallbackData.m_strFilename = sItem;
                    m_cmbFilename.Text = sItem;
                    // Defaults the final selection to the previous name's entry, so if the host
                    // leaves the name unchanged the old entry is reselected.
                    int nItemPlacing = m_cmbFilename.Items.IndexOf(sOld);

                    ButtonClicked(SLExportAction.eSelchangeFilename);

                    if (String.Compare(sItem, SLLocalizer.GetLocalized("TBC_CLEARMOSTRECENT"), true) == 0)
                    {
                        // After clearing, the host supplies the remaining recent names; the list
                        // is reloaded and its first entry (if any) becomes the selection.
                        m_cmbFilename.Items.Clear();
                        for (int x = 0; x < m_CallbackData.m_lstRecentFileNames.Count; x++)
                            m_cmbFilename.Items.Add(m_CallbackData.m_lstRecentFileNames[x]);

                        nItemPlacing = m_CallbackData.m_lstRecentFileNames.Count > 0 ? 0 : -1;
                    }
                    else if (!String.IsNullOrEmpty(m_CallbackData.m_strFilename) && m_CallbackData.m_strFilename != sOld)
                    {
                        int nIndexOld = m_cmbFilename.Items.IndexOf(m_CallbackData.m_strFilename);
                        int nIndexClear = m_cmbFilename.Items.IndexOf(SLLocalizer.GetLocalized("TBC_CLEARMOSTRECENT"));

                        // A new name from the host that is not yet listed is inserted just before
                        // the clear-recent entry when that entry exists, which keeps it at the end
                        // of the list.
                        if (nIndexOld < 0)
                        {
                            if (nIndexClear > -1)
                            {
                                m_cmbFilename.Items.Insert(nIndexClear, m_CallbackData.m_strFilename);
                                nItemPlacing = nIndexClear;
                            }
                            else
                                nItemPlacing = m_cmbFilename.Items.Add(m_CallbackData.m_strFilename);
                        }
                        else
                            nItemPlacing = m_cmbFilename.Items.Add(m_CallbackData.m_strFilename);
                    }
                    else
                        m_cmbFilename.Text = sOld;

                    // Takes the final name from the chosen entry when nItemPlacing is a valid
                    // index. For example, -1 keeps the previous name.
                    m_CallbackData.m_strFilename = (nItemPlacing > -1 && nItemPlacing < m_cmbFilename.Items.Count) ? m_cmbFilename.Items[nItemPlacing].ToString() : sOld;
                    m_cmbFilename.SelectedIndex = nItemPlacing;
                }
                else
                    m_CallbackData.m_strFilename = sItem;
            }
            else
            {
                // No list selection, so the typed text is the file name.
                m_CallbackData.m_strFilename = m_cmbFilename.Text;
            }

            String sNumberVariable = SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_NUMBER");
            if (m_CallbackData.m_strFilename.ToLower().StartsWith(sNumberVariable.ToLower()))
            {
                m_chkKeepIASortOrder.IsChecked = true;
            }
            else
            {
                m_chkKeepIASortOrder.IsChecked = false;
            }
        }

        /// <summary>
        /// Picks up typed file names that match no list entry, and syncs the keep-order checkbox
        /// with whether the name starts with the number placeholder.
        /// </summary>
        private void OnKeyFilename(object sender, KeyEventArgs e)
        {
            if (m_CallbackData != null)
            { 
                if (m_cmbFilename.Text != m_CallbackData.m_strFilename && m_cmbFilename.SelectedIndex == -1)
                {
                    m_CallbackData.m_strFilename = m_cmbFilename.Text;
                    
                    String sNumberVariable = SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_NUMBER");
                    if (m_CallbackData.m_strFilename.ToLower().StartsWith(sNumberVariable.ToLower()))
                    {
                        m_chkKeepIASortOrder.IsChecked = true;
                    }
                    else
                    {
                        m_chkKeepIASortOrder.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive label parse. "TIF"/"TIFF" become Tiff and "JPG2000"/"JPEG2000" become
        /// Jpeg2000, and any unrecognized label gives Jpg.
        /// </summary>
        public ExportImageType GetImageTypeAsEnum(String sImageType)
        {
            ExportImageType type = ExportImageType.Jpg;
            switch (sImageType.ToLower())
            {
                case "tif":
                case "tiff":
                    type = ExportImageType.Tiff;
                    break;
                case "jpg":
                    type = ExportImageType.Jpg;        
                    break;
                case "gif":
                    type = ExportImageType.Gif;        
                    break;
                case "png":
                    type = ExportImageType.Png;        
                    break;
                case "bmp":
                    type = ExportImageType.Bmp;        
                    break;
                case "jpeg2000":
                case "jpg2000":
                    type = ExportImageType.Jpeg2000;        
                    break;
                case "ras":
                    type = ExportImageType.Ras;        
                    break;
                case "pnm":
                    type = ExportImageType.Pnm;        
                    break;
            }

            return type;
        }

        /// <summary>
        /// Reverse lookup: parses each combo label and returns the first index whose type equals
        /// eType, or -1 when none does or the combo does not exist yet.
        /// </summary>
        int GetIndexFromImageFormat(ExportImageType eType)
        {
            if (m_cmbFileType == null)
                return -1;

            int iIndex = -1;

            // image format
            for (int x = 0; x < m_cmbFileType.Items.Count; x++)
            {
                String sText = ((ComboBoxItem)m_cmbFileType.Items[x]).Content.ToString();
                if (GetImageTypeAsEnum(sText) == eType)
                {
                    iIndex = x;
                    break;
                }
            }

            return iIndex;
        }

        /// <summary>
        /// Maps the stored dimensions back to a size entry by exact comparison within the current
        /// measure. For example, 10 x 15 in Cm gives Print10x15cm, while 15 x 10 gives Custom
        /// because width and height are matched in order. Original size takes precedence over any
        /// dimensions.
        /// </summary>
        int GetImageSizeIndex()
        {
            ExportImageSize eExportImageSize = ExportImageSize.Custom;

            if (m_CallbackData.m_bOriginalSize)
                eExportImageSize = ExportImageSize.PixelOrigSize;
            else
            {
                if (m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Pixels)
                {
                    if (m_CallbackData.m_dMaxHorizontal == 4000 && m_CallbackData.m_dMaxVertical == 3000)
                        eExportImageSize = ExportImageSize.Pixel4000x3000;
                    else if (m_CallbackData.m_dMaxHorizontal == 2000 && m_CallbackData.m_dMaxVertical == 1500)
                        eExportImageSize = ExportImageSize.Pixel2000x1500;
                    else if (m_CallbackData.m_dMaxHorizontal == 1600 && m_CallbackData.m_dMaxVertical == 1200)
                        eExportImageSize = ExportImageSize.Pixel1600x1200;
                    else if (m_CallbackData.m_dMaxHorizontal == 1024 && m_CallbackData.m_dMaxVertical == 768)
                        eExportImageSize = ExportImageSize.Pixel1024x768;
                    else if (m_CallbackData.m_dMaxHorizontal == 800 && m_CallbackData.m_dMaxVertical == 600)
                        eExportImageSize = ExportImageSize.Pixel800x600;
                    else if (m_CallbackData.m_dMaxHorizontal == 640 && m_CallbackData.m_dMaxVertical == 480)
                        eExportImageSize = ExportImageSize.Pixel640x480;
                    else if (m_CallbackData.m_dMaxHorizontal == 200 && m_CallbackData.m_dMaxVertical == 200)
                        eExportImageSize = ExportImageSize.Pixel200x200;
                    else if (m_CallbackData.m_dMaxHorizontal == 704 && m_CallbackData.m_dMaxVertical == 576)
                        eExportImageSize = ExportImageSize.PixelPALVideo;
                    else if (m_CallbackData.m_dMaxHorizontal == 704 && m_CallbackData.m_dMaxVertical == 480)
                        eExportImageSize = ExportImageSize.PixelNTSCVideo;
                }
                else if (m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Cm)
                {
                    // Exact double comparison works here because OnImageSizeSelected stores these
                    // same literals (2.4 and 3.6).
                    if (m_CallbackData.m_dMaxHorizontal == 2.4 && m_CallbackData.m_dMaxVertical == 3.6)
                        eExportImageSize = ExportImageSize.Print35MMSlide;
                    else if (m_CallbackData.m_dMaxHorizontal == 9 && m_CallbackData.m_dMaxVertical == 13)
                        eExportImageSize = ExportImageSize.Print9x13cm;
                    else if (m_CallbackData.m_dMaxHorizontal == 10 && m_CallbackData.m_dMaxVertical == 15)
                        eExportImageSize = ExportImageSize.Print10x15cm;
                    else if (m_CallbackData.m_dMaxHorizontal == 13 && m_CallbackData.m_dMaxVertical == 18)
                        eExportImageSize = ExportImageSize.Print13x18cm;
                }
                else if (m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Inch)
                {
                    if (m_CallbackData.m_dMaxHorizontal == 3.5 && m_CallbackData.m_dMaxVertical == 5)
                        eExportImageSize = ExportImageSize.Print35x5inch;
                    else if (m_CallbackData.m_dMaxHorizontal == 4 && m_CallbackData.m_dMaxVertical == 6)
                        eExportImageSize = ExportImageSize.Print4x6inch;
                    else if (m_CallbackData.m_dMaxHorizontal == 5 && m_CallbackData.m_dMaxVertical == 7)
                        eExportImageSize = ExportImageSize.Print5x7Inch;
                    else if (m_CallbackData.m_dMaxHorizontal == 8 && m_CallbackData.m_dMaxVertical == 10)
                            eExportImageSize = ExportImageSize.Print8x10Inch;
                }
            }

            return GetIndexFromImageSize(eExportImageSize);
        }

        /// <summary>
        /// Finds a size entry by its enum tag, not by position. Returns -1 when no item carries
        /// that tag.
        /// </summary>
        int GetIndexFromImageSize(ExportImageSize eSize)
        {
            int iIndex = -1;

            for (int x = 0; x < m_cmbImgSize.Items.Count; x++)
            {
                if (m_cmbImgSize.Items[x] is ComboBoxItem)
                {
                    ComboBoxItem cItem = m_cmbImgSize.Items[x] as ComboBoxItem;
                    if (cItem.Tag != null)
                    {
                        if (eSize == (ExportImageSize)cItem.Tag)
                        {
                            iIndex = x;
                            break;
                        }
                    }
                }
            }

            return iIndex;
        }

        /// <summary>
        /// Adjusts some drop-downs as they open, identified by control name. The measure and preset
        /// popups are limited to the combo's MaxWidth when it is finite. The size, type and measure
        /// items get font size 11.
        /// </summary>
        private void OnCmbDropdownOpened(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox ccContainer = sender as ComboBox;         

                if (ccContainer.Name == "m_cmbMeasure" || ccContainer.Name == "m_cmbPresets")
                {
                    Grid greed = UIChildFinder.RecursiveFindChildByName<Grid>(ccContainer, "DropDown");
                    if ((greed != null) && (!Double.IsInfinity(ccContainer.MaxWidth)) && (!Double.IsNaN(ccContainer.MaxWidth)))
                    {
                        greed.MaxWidth = ccContainer.MaxWidth;
                    }
                } 
                if (ccContainer.Name == "m_cmbImgSize" || ccContainer.Name == "m_cmbFileType" || ccContainer.Name == "m_cmbMeasure")
                {
                    foreach (Object item in ccContainer.Items)
                    {
                        if (item is ComboBoxItem)
                        {
                            (item as ComboBoxItem).FontSize = 11;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Quality settings apply only to JPG and JPEG 2000, so the quality label and slider are
        /// collapsed for every other format.
        /// </summary>
        private void OnImageFormatSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SettingsChanged();

            string sType = "";
            if (m_cmbFileType.SelectedIndex > -1)
                sType = ((ComboBoxItem)m_cmbFileType.Items[m_cmbFileType.SelectedIndex]).Content.ToString();

            ExportImageType eType = !String.IsNullOrEmpty(sType) ? GetImageTypeAsEnum(sType) : ExportImageType.Jpg;

            switch (eType)  
            {
                case ExportImageType.Jpg:
                case ExportImageType.Jpeg2000:
                    m_txtImageQuality.Visibility = System.Windows.Visibility.Visible;
                    m_JpgQuality.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    m_txtImageQuality.Visibility = System.Windows.Visibility.Collapsed;
                    m_JpgQuality.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Applies a size choice to the data object and syncs the measure, the width and height,
        /// and the visible panels. Picking a group header selects that group's first preset (1600 x
        /// 1200 or 9 x 13 cm). That selection re-enters this handler with a real entry, so the
        /// header pass returns.
        /// </summary>
        private void OnImageSizeSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (m_cmbImgSize.SelectedIndex < 0 || m_CallbackData == null)
                return;

            ComboBoxItem cItem = null;
            if (m_cmbImgSize.SelectedItem is ComboBoxItem)
                cItem = m_cmbImgSize.SelectedItem as ComboBoxItem;

            if (cItem == null)
                return;

            SettingsChanged();

            ExportImageSize eSize = ExportImageSize.Custom;
            if (cItem.Tag != null)
            {
                if (cItem.Tag is ExportImageSize)
                    eSize = (ExportImageSize)cItem.Tag;
            }

            if (eSize == ExportImageSize.ListSepScreenFormats)
            {
                m_cmbImgSize.SelectedIndex = GetIndexFromImageSize(ExportImageSize.Pixel1600x1200);
                return;
            }
            if (eSize == ExportImageSize.ListSepPrintFormats)
            {
                m_cmbImgSize.SelectedIndex = GetIndexFromImageSize(ExportImageSize.Print9x13cm);
                return;
            }

            // Locked while the measure combo and the width and height edits are set below, so
            // their handlers neither pick a default size nor copy values back.
            m_bLockUpdates = true;

            // Compared below to decide whether the measure combo has to follow the new preset.
            ExportImageMeasure eOldMeasure = m_CallbackData.m_eExportImageMeasure;

            // Custom leaves the dimensions and the measure as they are, and original size keeps
            // the dimensions while forcing pixels.
            m_CallbackData.m_bOriginalSize = false;
            switch (eSize)
            {
                case ExportImageSize.PixelOrigSize:
                    m_CallbackData.m_bOriginalSize = true;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel4000x3000:
                    m_CallbackData.m_dMaxHorizontal = 4000;
                    m_CallbackData.m_dMaxVertical = 3000;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel2000x1500:
                    m_CallbackData.m_dMaxHorizontal = 2000;
                    m_CallbackData.m_dMaxVertical = 1500;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel1600x1200:
                    m_CallbackData.m_dMaxHorizontal = 1600;
                    m_CallbackData.m_dMaxVertical = 1200;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel1024x768:
                    m_CallbackData.m_dMaxHorizontal = 1024;
                    m_CallbackData.m_dMaxVertical = 768;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel800x600:
                    m_CallbackData.m_dMaxHorizontal = 800;
                    m_CallbackData.m_dMaxVertical = 600;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel640x480:
                    m_CallbackData.m_dMaxHorizontal = 640;
                    m_CallbackData.m_dMaxVertical = 480;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Pixel200x200:
                    m_CallbackData.m_dMaxHorizontal = 200;
                    m_CallbackData.m_dMaxVertical = 200;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.PixelPALVideo:
                    m_CallbackData.m_dMaxHorizontal = 704;
                    m_CallbackData.m_dMaxVertical = 576;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.PixelNTSCVideo:
                    m_CallbackData.m_dMaxHorizontal = 704;
                    m_CallbackData.m_dMaxVertical = 480;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Pixels;
                    break;
                case ExportImageSize.Print35MMSlide:
                    m_CallbackData.m_dMaxHorizontal = 2.4;
                    m_CallbackData.m_dMaxVertical = 3.6;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Cm;
                    break;
                case ExportImageSize.Print9x13cm:
                    m_CallbackData.m_dMaxHorizontal = 9;
                    m_CallbackData.m_dMaxVertical = 13;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Cm;
                    break;
                case ExportImageSize.Print10x15cm:
                    m_CallbackData.m_dMaxHorizontal = 10;
                    m_CallbackData.m_dMaxVertical = 15;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Cm;
                    break;
                case ExportImageSize.Print13x18cm:
                    m_CallbackData.m_dMaxHorizontal = 13;
                    m_CallbackData.m_dMaxVertical = 18;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Cm;
                    break;
                case ExportImageSize.Print35x5inch:
                    m_CallbackData.m_dMaxHorizontal = 3.5;
                    m_CallbackData.m_dMaxVertical = 5;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Inch;
                    break;
                case ExportImageSize.Print4x6inch:
                    m_CallbackData.m_dMaxHorizontal = 4;
                    m_CallbackData.m_dMaxVertical = 6;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Inch;
                    break;
                case ExportImageSize.Print5x7Inch:
                    m_CallbackData.m_dMaxHorizontal = 5;
                    m_CallbackData.m_dMaxVertical = 7;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Inch;
                    break;
                case ExportImageSize.Print8x10Inch:
                    m_CallbackData.m_dMaxHorizontal = 8;
                    m_CallbackData.m_dMaxVertical = 10;
                    m_CallbackData.m_eExportImageMeasure = ExportImageMeasure.Inch;
                    break;
            }

            // if triggerd from combobox -> auto correct image config
            if ( m_cmbImgSize.IsDropDownOpen == true )
            {
                m_ImageSizeSettings.Tag = (eSize == ExportImageSize.Custom) ? 1 : 0;

                // if user selects a preset with orientation. So switch back to adjust orientation if selected
                if (eSize != ExportImageSize.Custom)
                {
                    m_CallbackData.m_bAdjustOrientation = true;
                    m_chkAdjustOrientation.IsChecked = true;

                    // if crop is not changed by user -> switch off crop-to aspect
                    if (m_bCropChanged == false)
                    {
                        m_CallbackData.m_bCropToAspect = false;
                        m_chkCropToAspect.IsChecked = false;
                    }
                }
            }

            // Selects the measure entry whose tag matches the new unit. Its handler then sees the
            // unit already stored, and the lock, so it does not choose another size.
            if (m_CallbackData.m_eExportImageMeasure != eOldMeasure)
            {
                for (int x = 0; x < m_cmbMeasure.Items.Count; x++)
                {
                    ComboBoxItem cItem2 = m_cmbMeasure.Items[x] as ComboBoxItem;
                    int nIndex = cItem2 != null ? ((int)((ExportImageMeasure)(cItem2.Tag))) : 0;
                    if (nIndex == ((int)m_CallbackData.m_eExportImageMeasure) )
                    {
                        m_cmbMeasure.SelectedIndex = x;
                        break;
                    }
                }
            }

            // The edits show the preset's values. Their change handler sees m_bLockUpdates and
            // neither reselects a size nor schedules an update.
            m_EditWidth.Value = Convert.ToDecimal(m_CallbackData.m_dMaxHorizontal);
            m_EditHeight.Value = Convert.ToDecimal(m_CallbackData.m_dMaxVertical);

            CheckVisibilityExtendedExportSettings();

            m_bLockUpdates = false;

            // One delayed preview update after a user size change. None is scheduled during
            // initialization.
            if (!m_bIsInInit)
                UpdateIn(100);
        }

        /// <summary>
        /// Sets the spin increment for the unit: 1 for pixels, 0.1 for cm and inch. When the user
        /// changes the unit (not while locked), a default preset of that unit is selected: Pixels
        /// gives 1600 x 1200, Inch gives 3.5 x 5, Cm gives 9 x 13. The measure is stored before the
        /// size is selected, so OnImageSizeSelected sees no unit change.
        /// </summary>
        private void OnMeasureSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // update callback data with current settings
            SettingsChanged();

            decimal fIncrement = decimal.One;
            ComboBoxItem cItem = m_cmbMeasure.SelectedItem as ComboBoxItem;
            // With no selected item the cast yields 0, which is Pixels.
            ExportImageMeasure eNewMeasure = cItem != null ? ((ExportImageMeasure)(cItem.Tag)) : 0;

            if (eNewMeasure == ExportImageMeasure.Cm || eNewMeasure == ExportImageMeasure.Inch)
            {
                fIncrement = Convert.ToDecimal(0.1);
            }

            if (m_EditWidth.Increment != fIncrement)
            {
                m_EditWidth.Increment = fIncrement;
                m_EditHeight.Increment = fIncrement;
            }

            if (m_CallbackData == null)
                return;

            if (eNewMeasure != m_CallbackData.m_eExportImageMeasure)
            {
                if (!m_bLockUpdates)
                {
                    ExportImageSize eSize = ExportImageSize.Custom;

                    m_CallbackData.m_eExportImageMeasure = eNewMeasure;

                    switch (eNewMeasure)
                    {
                        case ExportImageMeasure.Pixels:
                            eSize = ExportImageSize.Pixel1600x1200;
                            break;
                        case ExportImageMeasure.Inch:
                            eSize = ExportImageSize.Print35x5inch;
                            break;
                        case ExportImageMeasure.Cm:
                            eSize = ExportImageSize.Print9x13cm;
                            break;
                    }

                    m_cmbImgSize.SelectedIndex = GetIndexFromImageSize(eSize);
                }
            }
        }

        /// <summary>
        /// Stores the orientation flag and sends it to the host as a crop settings change.
        /// </summary>
        private void OnAdjustOrientation(object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                SettingsChanged();

                m_CallbackData.m_bAdjustOrientation = (m_chkAdjustOrientation.IsChecked.HasValue && m_chkAdjustOrientation.IsChecked.Value) ? true : false;
                ButtonClicked(SLExportAction.eCropSettingsChanged);
            }
        }

        /// <summary>
        /// Besides notifying the host, this records that the user touched crop, which stops the
        /// next preset choice from switching crop off.
        /// </summary>
        private void OnCropToAspect(object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                SettingsChanged();

                m_CallbackData.m_bCropToAspect = (m_chkCropToAspect.IsChecked.HasValue && m_chkCropToAspect.IsChecked.Value) ? true : false;
                m_bCropChanged = true;
                ButtonClicked(SLExportAction.eCropSettingsChanged);
            }
        }

        /// <summary>
        /// Toggles the expansion flag between 0 and 1 and lets
        /// CheckVisibilityExtendedExportSettings show or hide the panels.
        /// </summary>
        private void OnImageSizeSettingsClicked(object sender, MouseButtonEventArgs e)
        {
            // check tag
            if ((int)m_ImageSizeSettings.Tag == 0)
                m_ImageSizeSettings.Tag = 1;
            else
                m_ImageSizeSettings.Tag = 0;

            CheckVisibilityExtendedExportSettings();
        }

        /// <summary>
        /// Reacts to typed width and height. When they differ from the data, no size or measure
        /// drop-down is open, and no lock is set, they are stored and the matching size entry is
        /// selected; for example, 800 and 600 in pixels select Pixel800x600, and any other pair
        /// selects Custom. A preview update is scheduled unless updates are locked.
        /// </summary>
        private void OnWidthHeightValueChanged(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData == null)
                return;

            SettingsChanged();
            if ((m_EditWidth.Value != Convert.ToDecimal(m_CallbackData.m_dMaxHorizontal)) ||
                (m_EditHeight.Value != Convert.ToDecimal(m_CallbackData.m_dMaxVertical)))
            {
                if (m_cmbImgSize.IsDropDownOpen == false &&
                    m_cmbMeasure.IsDropDownOpen == false)
                {
                    if (!m_bLockUpdates)
                    {
                        m_CallbackData.m_dMaxHorizontal = Convert.ToDouble(m_EditWidth.Value);
                        m_CallbackData.m_dMaxVertical = Convert.ToDouble(m_EditHeight.Value);

                        int nIndex = GetImageSizeIndex();
                        if (nIndex != m_cmbImgSize.SelectedIndex)
                            m_cmbImgSize.SelectedIndex = nIndex;
                    }
                }
 
                if ( ! m_bLockUpdates )
                    UpdateIn(100);
            }
        }

        /// <summary>
        /// Sets panel visibility from the size entry. Original size shows no extra settings. Custom
        /// shows width, height, orientation and crop, plus DPI for cm or inch. A preset shows the
        /// expander, shows width and height when expanded, and shows DPI for cm or inch.
        /// </summary>
        private void CheckVisibilityExtendedExportSettings()
        {
            ComboBoxItem cItem = null;
            if (m_cmbImgSize.SelectedItem is ComboBoxItem)
                cItem = m_cmbImgSize.SelectedItem as ComboBoxItem;

            if (cItem == null)
                return;

            ExportImageSize eSize = ExportImageSize.Custom;
            if (cItem.Tag != null)
            {
                if (cItem.Tag is ExportImageSize)
                    eSize = (ExportImageSize)cItem.Tag;
            }
  
 
            Visibility vCustomSettings = System.Windows.Visibility.Hidden;
            Visibility vWidthHeight = System.Windows.Visibility.Collapsed;
            Visibility vAdjustOrientation = System.Windows.Visibility.Collapsed;
            Visibility vDPI = System.Windows.Visibility.Collapsed;

            if ( eSize == ExportImageSize.PixelOrigSize)
            {
                m_ImageSizeSettings.Tag = 0;
            }
            else if (eSize == ExportImageSize.Custom)
            {
                m_ImageSizeSettings.Tag = 1;

                vWidthHeight = System.Windows.Visibility.Visible;

                vAdjustOrientation = System.Windows.Visibility.Visible;
                vDPI = (m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Pixels) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            else
            {
                vCustomSettings = System.Windows.Visibility.Visible;

                if ((int)m_ImageSizeSettings.Tag == 1)
                {
                    vWidthHeight = System.Windows.Visibility.Visible;
                    vAdjustOrientation = System.Windows.Visibility.Visible;
                }

                // For presets, orientation and crop stay visible even when collapsed if
                // orientation is off or crop is on, so a non-default state is not hidden.
                if (m_CallbackData.m_bAdjustOrientation == false)
                    vAdjustOrientation = System.Windows.Visibility.Visible;
                else
                {
                    if (m_CallbackData.m_bCropToAspect)
                        vAdjustOrientation = System.Windows.Visibility.Visible;
                }

                vDPI = (m_CallbackData.m_eExportImageMeasure == ExportImageMeasure.Pixels) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
          

            m_stkWidthHeightMeasure.Visibility = vWidthHeight;

            m_chkAdjustOrientation.Visibility = vAdjustOrientation;
            m_stkCropToAspect.Visibility = vAdjustOrientation;

            m_stkDPI.Visibility = vDPI;

            m_bdrCustomSettings.Visibility = vCustomSettings;

            // The expander background is transparent (alpha 0) while collapsed and opaque grey
            // while expanded, with a tooltip to match.
            if (vCustomSettings == Visibility.Visible)
            {
                if ((int)m_ImageSizeSettings.Tag == 0)
                {
                    m_bdrCustomSettings.Background = new SolidColorBrush(Color.FromArgb(0, 98, 98, 98));
                    m_bdrCustomSettings.ToolTip = TranslationManager.Instance.Translate("Tab.Keywords.EnhancedShow").ToString();
                }
                else
                {
                    m_bdrCustomSettings.Background = new SolidColorBrush(Color.FromArgb(255, 98, 98, 98));
                    m_bdrCustomSettings.ToolTip = TranslationManager.Instance.Translate("Tab.Keywords.EnhancedHide").ToString();
                }
            }
        }

        /// <summary>
        /// Notifies the host only when the slider's integer value differs from the stored quality.
        /// ButtonClicked then stores the new value, so repeated events with the same value send
        /// nothing more.
        /// </summary>
        private void OnQualityChanged(object sender, RoutedEventArgs e)
        {
            SettingsChanged();

            // update callback data with current settings
            if (m_CallbackData != null)
            {
                if (Convert.ToInt32(m_JpgQuality.Value) != m_CallbackData.m_nJPGQuality)
                {
                    ButtonClicked(SLExportAction.eQualityChanged);
                }
            }
        }

        /// <summary>
        /// Asks the host to open the preview together with its settings.
        /// </summary>
        private void OnCropSettings(object sender, MouseButtonEventArgs e)
        {
            // update callback data with current settings
            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eOpenPreviewWithSettings);
            }
        }

        /// <summary>
        /// Any option bound here schedules a debounced preview update. UpdateIn also marks the
        /// preset as user-defined.
        /// </summary>
        private void OnUpdateOption(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                UpdateIn(100);
            }
        }

        private void OnPreviewClicked(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eOpenPreview);
            }
        }

        private void OnBackgroundColor(object sender, RoutedEventArgs e)
        {
            SettingsChanged();

            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eBackGroundColorChanged);
            }
        }

        /// <summary>
        /// The preset is marked user-defined only when the event comes from a CheckBox and the
        /// value actually changed. Other senders just notify the host.
        /// </summary>
        private void OnSharpen(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                Boolean bNewValue = (m_chkSharpen.IsChecked.HasValue && m_chkSharpen.IsChecked.Value) ? true : false; 
                if ((sender is CheckBox) && (m_CallbackData.m_bIsWithSharpen != bNewValue))
                {
                    SettingsChanged();
                }

                ButtonClicked(SLExportAction.eSharpenChanged);
            }
        }

        /// <summary>
        /// Lets the host set the overlay text. A non-empty text checks the checkbox and rebuilds
        /// the tooltip from the preview title, the label and the text. An empty text unchecks it
        /// and leaves the previous tooltip.
        /// </summary>
        public void SetTextFilter(String sTextFilter)
        {
            if (m_CallbackData != null)
            {
                m_CallbackData.m_bIsWithTextFilter = (String.IsNullOrEmpty(sTextFilter) ? false : true);
                m_chkTextfilter.IsChecked = m_CallbackData.m_bIsWithTextFilter;

                if (!String.IsNullOrEmpty(sTextFilter))
                {
                    String sTxtOverlay = SLLocalizer.GetLocalized("EXPORT_IMAGE_OVERLAY_TEXT").Trim() + SLLocalizer.GetLocalized("COMMON_COLON_BLANK"); ;
                    m_Textfilter.ToolTip = SLLocalizer.GetLocalized("EXPORT_PREVIEW_TITLE") + "\n" +   sTxtOverlay + "\n" + sTextFilter;
                }
            }
        }

        /// <summary>
        /// Marks the preset as changed and sends the text-filter toggle to the host.
        /// </summary>
        private void OnTextfilter(object sender, RoutedEventArgs e)
        {
            SettingsChanged();

            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eTextfilterChanged);
            }
        }

        /// <summary>
        /// Same pattern as SetTextFilter for the watermark: an empty text unchecks the checkbox,
        /// and a non-empty one checks it and sets the tooltip.
        /// </summary>
        public void SetWatermark(String sWatermark)
        {
            if (m_CallbackData != null)
            {
                m_CallbackData.m_bIsWithWatermark = (String.IsNullOrEmpty(sWatermark) ? false : true);
                m_chkWatermark.IsChecked = m_CallbackData.m_bIsWithWatermark;

                if (!String.IsNullOrEmpty(sWatermark))
                {
                    String sTxtWatermark = SLLocalizer.GetLocalized("EXPORT_IMAGE_WATERMARK") + SLLocalizer.GetLocalized("COMMON_COLON_BLANK"); ;
                    m_Watermark.ToolTip = SLLocalizer.GetLocalized("EXPORT_PREVIEW_TITLE") + "\n" + sTxtWatermark + sWatermark;
                }
            }
        }

        private void OnWatermark(object sender, RoutedEventArgs e)
        {
            SettingsChanged();

            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eWatermarkChanged);
            }
        }

        /// <summary>
        /// Stores the metadata options and applies their visibility rules. nXMPSidecar is stored
        /// only when bUpdatedSavedXMPInfo is true, so InitSettings can reuse this without changing
        /// the mode. The geo, contact and XMP controls collapse when metadata is off or XMP is not
        /// allowed, and the radios also collapse while the mode is 0.
        /// </summary>
        public void SetDescriptorInfo(Boolean bWithMetaData, Boolean bExcludeGeoInfo, Boolean bExcludeContactInfo, int nXMPSidecar, Boolean bUpdatedSavedXMPInfo)
        {
            if (m_CallbackData != null)
            {
                SettingsChanged();

                m_CallbackData.m_bIsWithMetadata = bWithMetaData;
                m_CallbackData.m_bExcludeGeoInfo = bExcludeGeoInfo;
                m_CallbackData.m_bExcludeContactInfo = bExcludeContactInfo;
				if (bUpdatedSavedXMPInfo)
				{
					m_CallbackData.m_nWithXMPSidecar = nXMPSidecar;
				}
				
				Visibility nVisibility = Visibility.Visible;
                Visibility nVisibilityXMPColl = Visibility.Visible;
                Visibility nVisibilityXMPRad = Visibility.Visible;
                if (m_CallbackData.m_bAllowedFeatureXMP == false)
                {
                    m_chkCreateXMP.Visibility = Visibility.Hidden;
                }

                if (m_CallbackData.m_bIsWithMetadata == false || m_CallbackData.m_bAllowedFeatureXMP == false)
                {
                    nVisibility = System.Windows.Visibility.Collapsed;
                    nVisibilityXMPColl = System.Windows.Visibility.Collapsed;
                    nVisibilityXMPRad = System.Windows.Visibility.Collapsed;
                }
				else
                {
                    if (m_CallbackData.m_nWithXMPSidecar == 0)
                        nVisibilityXMPRad = System.Windows.Visibility.Collapsed;
                }

				m_chkDescriptors.IsChecked = m_CallbackData.m_bIsWithMetadata;
                m_chkExcludeGeoInfo.IsChecked = m_CallbackData.m_bExcludeGeoInfo;
                m_chkExcludeContactInfo.IsChecked = m_CallbackData.m_bExcludeContactInfo;
				// Checked for any non-zero mode. When XMP is not allowed, this checkbox has
				// already been collapsed above.
				m_chkCreateXMP.IsChecked = (m_CallbackData.m_nWithXMPSidecar > 0);
				// The radios are set only while visible: mode 2 selects if-no-embed, and any other
				// mode selects always.
				if (nVisibilityXMPRad == System.Windows.Visibility.Visible)
				{
					m_radioCreateXMPIfNoEmbed.IsChecked = m_CallbackData.m_nWithXMPSidecar == 2;
					if (m_CallbackData.m_nWithXMPSidecar == 2)
					{
						m_radioCreateXMPAlways.IsChecked = false;
						m_radioCreateXMPIfNoEmbed.IsChecked = true;
					}
					else
					{
						m_radioCreateXMPAlways.IsChecked = true;
						m_radioCreateXMPIfNoEmbed.IsChecked = false;
					}
				}

				m_chkExcludeGeoInfo.Visibility = nVisibility;
                m_chkExcludeContactInfo.Visibility = nVisibility;
				m_chkCreateXMP.Visibility = nVisibilityXMPColl;
				m_radioCreateXMPAlways.Visibility = nVisibilityXMPRad;
				m_radioCreateXMPIfNoEmbed.Visibility = nVisibilityXMPRad;
			}
		}

        /// <summary>
        /// Reads all controls into the data, then reapplies the metadata rules with the XMP mode
        /// taken from the checkboxes.
        /// </summary>
        private void OnClickDescriptors(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                SettingsChanged();

                UpdateCallbackData();
                SetDescriptorInfo(m_CallbackData.m_bIsWithMetadata, m_CallbackData.m_bExcludeGeoInfo, m_CallbackData.m_bExcludeContactInfo, m_CallbackData.m_nWithXMPSidecar, true);

            }
        }

        /// <summary>
        /// Sends a metadata settings change to the host.
        /// </summary>
        private void OnDescriptors(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eDescriptorsChanged);
            }
        }

        /// <summary>
        /// The rendered-export sidecar radios are visible only while the XMP checkbox is checked;
        /// an unchecked or indeterminate checkbox collapses them.
        /// </summary>
        private void OnCheckBoxCreateXMP(object sender, RoutedEventArgs e)
        {
			if (m_CallbackData != null)
			{
				SettingsChanged();
				Visibility nVisibility = Visibility.Visible;
				if (m_chkCreateXMP.IsChecked.HasValue)
				{
					if (m_chkCreateXMP.IsChecked.Value)
					{
						nVisibility = Visibility.Visible;
					}
					else
					{
						nVisibility = Visibility.Collapsed;
					}
				}
				else
				{
					nVisibility = Visibility.Collapsed;
				}
				m_radioCreateXMPAlways.Visibility = nVisibility;
				m_radioCreateXMPIfNoEmbed.Visibility = nVisibility;
			}
        }

        /// <summary>
        /// Checking keep-sort-order when the name has no leading number placeholder rewrites the
        /// file name. For example, "*" becomes the localized placeholder followed by "_%%Name%%",
        /// and a plain name such as "Holiday_" without "%%" becomes "Holiday". Unchecking resets
        /// the name to "*" only if it still equals that generated default.
        /// </summary>
        private void OnKeepIASortOrder(object sender, RoutedEventArgs e)
        {
            if (m_chkKeepIASortOrder.IsChecked.HasValue ? m_chkKeepIASortOrder.IsChecked.Value : false)
            {
                if (!HasSortName())
                {
                    // update variable
                    String sVar = m_cmbFilename.Text;
                    String sDefault = SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_NUMBER") + "_%%Name%%";

                    if (sVar.IndexOf("%%") < 0 && sVar != "*")
                    {
                        sVar = sVar.TrimEnd( new char [] {'_'} );
                        sDefault = sVar;
                    }
                    m_CallbackData.m_strFilename = sDefault;
                    m_cmbFilename.Text = sDefault;
                }
            }
            else
            {
                // reset
                String sDef = SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_NUMBER") + "_%%Name%%";
                if (m_cmbFilename.Text == sDef)
                {
                    m_CallbackData.m_strFilename = "*";
                    m_cmbFilename.Text = "*";
                }
            }
        }

        /// <summary>
        /// True when the file name contains the localized number placeholder, or "{number}", and no
        /// "%%" appears before it. For example, "{number}_%%Name%%" gives true, while
        /// "%%Name%%_{number}" gives false.
        /// </summary>
        private Boolean HasSortName()
        {
            if (m_CallbackData == null)
                return false;

            Boolean bReturn = false;

            String sVar = m_cmbFilename.Text;
            // When the text differs from the stored name and an entry is selected, the selected
            // entry is tested instead of the typed text.
            if (sVar != m_CallbackData.m_strFilename && m_cmbFilename.SelectedIndex > -1)
                sVar = m_cmbFilename.SelectedValue.ToString();

            int nIndex = sVar.IndexOf(SLLocalizer.GetLocalized("EXPORT_PLACEHOLDER_NUMBER"));
            if (nIndex < 0)
                nIndex = sVar.IndexOf("{number}");



            if (nIndex > -1)
            {
                bReturn = true;

                int nVar = sVar.IndexOf("%%");
				if (nVar > -1 && nVar < nIndex)
				{
					bReturn = false;
				}
			}

			return bReturn;
        }

        /// <summary>
        /// Asks the host to load the chosen preset. ButtonClicked first stores the selected item as
        /// m_strCurPreset. Selections made during initialization or under m_bLockUpdates are
        /// ignored.
        /// </summary>
        private void OnPresetsSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (m_CallbackData != null && !m_bIsInInit && !m_bLockUpdates)
            {
                ButtonClicked(SLExportAction.eLoadSettings);
            }
        }

        /// <summary>
        /// After the host saves, a named m_strCurPreset is moved to the top of the list (any
        /// existing entry equal ignoring case is removed first), shown, and gets save disabled and
        /// delete enabled. The lock keeps these list edits from triggering a preset load.
        /// </summary>
        private void OnSaveSettingsClicked(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                ButtonClicked(SLExportAction.eSaveSettings);
                m_bLockUpdates = true;

                if (!String.IsNullOrEmpty(m_CallbackData.m_strCurPreset) && (m_CallbackData.m_strCurPreset != SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED") ))
                {
                    for (int x = 0; x < m_cmbPresets.Items.Count; x++)
                    {
                        String sIndexOld = m_cmbPresets.Items[x].ToString();
                        if (String.Compare(m_CallbackData.m_strCurPreset, sIndexOld, true) == 0)
                        {
                            m_cmbPresets.Items.RemoveAt(x);
                            break;
                        }
                    }

                    m_cmbPresets.Items.Insert(0, m_CallbackData.m_strCurPreset);
                    m_cmbPresets.Text = m_CallbackData.m_strCurPreset;
                    m_btnSaveSettings.IsEnabled = false;
                    m_btnDeleteSettings.IsEnabled = true;
                }
                else
                {
                    m_cmbPresets.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED");
                    m_btnSaveSettings.IsEnabled = true;
                    m_btnDeleteSettings.IsEnabled = false;
                }
                m_bLockUpdates = false;
            }
        }

        /// <summary>
        /// Only a named preset can be deleted. The host signals success by leaving m_strCurPreset
        /// empty, after which the entry is removed under the lock and the label returns to
        /// user-defined.
        /// </summary>
        private void OnDeleteSettingsClicked(object sender, RoutedEventArgs e)
        {
            if (m_CallbackData != null)
            {
                if (!String.IsNullOrEmpty(m_cmbPresets.Text) && (m_cmbPresets.Text != SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED")))
                {
                    String sPreset = m_cmbPresets.Text;
                    ButtonClicked(SLExportAction.eDeleteSettings);

                    if (String.IsNullOrEmpty(m_CallbackData.m_strCurPreset))
                    {
                        m_bLockUpdates = true;

                        int nIndex = m_cmbPresets.Items.IndexOf(sPreset);
                        if (nIndex > -1)
                            m_cmbPresets.Items.RemoveAt(nIndex);
                        
                        m_bLockUpdates = false;

                        m_cmbPresets.Text = SLLocalizer.GetLocalized("EXPORT_IMAGE_USER_DEFINED");
                        m_btnSaveSettings.IsEnabled = true;
                        m_btnDeleteSettings.IsEnabled = false;
                    }
                }
            }
        }

        #endregion
    }
}
