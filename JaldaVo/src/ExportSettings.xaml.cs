/*
 * Edits one set of image export parameters in a WPF control and manages named presets of them that
 * are stored on disk. Initialize copies the caller's parameters into the working copy m_parms,
 * fills the preset, resolution, format and watermark lists, and hands the index of a matching
 * preset to InitFromParms, which pushes the values into the controls. Control handlers write back
 * into m_parms and call UpdateButtons, which shows or hides rows for original or rendered export
 * and decides whether the preset selection still applies. OK copies the working values into the
 * caller's object and closes the host window or popup; Cancel closes without copying. The flags
 * _bInInitialize and _bSelchangeSettings keep handlers from reacting to changes the code makes
 * itself, and the host popup's StaysOpen is forced true while hints or child dialogs are shown,
 * then restored.
 */
using Microsoft.Expression.Media.Effects;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace JaldaVo
{
    /// <summary>
    /// ExportSettings
    /// </summary>
    public partial class ExportSettings : UserControl
    {
        /// <summary>
        /// Working copy that every handler edits. Initialize fills it with CopyExportSettings, so
        /// the caller's object stays unchanged until OK.
        /// </summary>
        public ExportSettingsParms m_parms = new ExportSettingsParms();
        /// <summary>
        /// After Initialize with non-null parms this refers to the caller's own object; OkClicked
        /// copies m_parms into it, so changes reach the caller only on OK.
        /// </summary>
        public ExportSettingsParms m_parmsOrig = new ExportSettingsParms();
        /// <summary>
        /// True while controls are filled or set from m_parms; UpdateButtons and OnSettingsLoaded
        /// return early so programmatic changes are not treated as user edits.
        /// </summary>
        private bool _bInInitialize = false;
        /// <summary>
        /// True while a preset selection is applied by code, so OnSettingsLoaded does not reload
        /// the preset and UpdateButtons leaves the preset controls alone.
        /// </summary>
        private bool _bSelchangeSettings = false;
        /// <summary>
        /// Result flag read by the host. Initialize already sets it true when a parent popup is
        /// given, so closing that popup by any route other than Cancel leaves it true.
        /// </summary>
        public bool _bOk = false;
        private Popup _parentPopup = null;
        private Window _parentWnd = null;
        /// <summary>
        /// StaysOpen value of the host popup captured in Initialize; every place that forces
        /// StaysOpen to true restores this value afterwards.
        /// </summary>
        private bool _bParentPopupStaysOpen = false;
        private enum eMessageTest { eMessageNone, eMessageExistsSettingOverwrite };
        /// <summary>
        /// Pending deferred check. OnEditSettings sets it when a typed name already exists,
        /// timerMessage_Tick acts on it, and InitFromParms and MessageHintPopupClosed reset it.
        /// </summary>
        private eMessageTest _eMessageTest = eMessageTest.eMessageNone;
        /// <summary>
        /// Set during Initialize so the first OnEditSettings call after filling the preset list
        /// does not start a duplicate-name check; OnEditSettings clears it after every call.
        /// </summary>
        private bool _bIgnoreOnEdit = false;
        /// <summary>
        /// Static and public, so it is shared by all instances. It is set true just before this
        /// control closes its host popup after a child dialog, and reset in the constructor and
        /// Initialize.
        /// </summary>
        public static bool _bReOpen = false;
        /// <summary>
        /// Each of these characters is replaced by a space when a preset name is entered in
        /// OnEditSettings.
        /// </summary>
        private const string _sDisallowedChars = "\\/:*?\"<>|@";
        /// <summary>
        /// Result of the feature check in the constructor. When false, the watermark list is never
        /// filled, the filter is cleared and the watermark row stays collapsed.
        /// </summary>
        private bool _bWatermarkAllowed = true;

        /// <summary>
        /// Row heights used by UpdateButtons to collapse rows to zero and restore them. Initialize
        /// overwrites the initial values below with the heights from the layout, so these numbers
        /// apply only until then.
        /// </summary>
        private GridLength gridLenZero = new GridLength(0);
        private GridLength gridLenResolution = new GridLength(65);
        private GridLength gridLenImageFormat = new GridLength(55);
        private GridLength gridLenDescriptors = new GridLength(40);
        private GridLength gridLenDescriptorsOrig = new GridLength(80);
        private GridLength gridLenWatermark = new GridLength(45);
        /// <summary>
        /// Localized label shown for the stored key "LastUsed". The combo box holds the label and
        /// storage holds the key, so code maps between them in both directions.
        /// </summary>
        private string _sLastUsedString = "";
        /// <summary>
        /// Localized label of the built-in default entry, which is filled by LoadDefaultSettings
        /// and never read from storage.
        /// </summary>
        private string _sDefaultSettingsString = "";
        /// <summary>
        /// Label of the first watermark entry, which stands for no watermark; choosing it stores an
        /// empty filter name.
        /// </summary>
        private string _sNoWatermark = "";

        #region Popup infos

        /// <summary>
        /// Hint popup that asks for a preset name; its Closed handler restores the host popup's
        /// StaysOpen.
        /// </summary>
        private MessageHintPopup m_message = new MessageHintPopup();
        /// <summary>
        /// One-shot delay timer for the overwrite question after an existing preset name is typed;
        /// each tick handler stops it first.
        /// </summary>
        private System.Windows.Forms.Timer _timerMessage = new System.Windows.Forms.Timer();
        /// <summary>
        /// Hint shown next to the preset combo box when New is clicked.
        /// </summary>
        private InfoHintPopup m_InfoHint = new InfoHintPopup();

        #endregion


        #region Init functions

        /// <summary>
        /// Sets the localized tooltips and labels, wires the hint and timer events, and reads the
        /// watermark feature flag once per instance.
        /// </summary>
        public ExportSettings()
        {
            this.InitializeComponent();

            m_btnNewSettings.ToolTip = SLLocalizer.GetLocalized("MCEMAIL_NEW_EXPORT_SETTINGS");
            m_btnSaveSettings.ToolTip = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_SAVESETTINGS_TOOLTIP");
            m_btnDeleteSettings.ToolTip = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_DELETESETTINGS_TOOLTIP");
            m_DescriptorSettings.ToolTip = SLLocalizer.GetLocalized("MCEMAIL_EXPORT_DESCRIPTORS_TOOLTIP");
            m_WatermarkSettings.ToolTip = SLLocalizer.GetLocalized("MCEMAIL_EXPORT_WATERMARKSETTINGS_TOOLTIP");
            // These labels must be loaded before Initialize, because Initialize matches stored
            // preset names against them.
            _sLastUsedString = SLLocalizer.GetLocalized("COMMON_LAST_USED");
            _sDefaultSettingsString = SLLocalizer.GetLocalized("COMMON_DEFAULTSETTINGS");
            _sNoWatermark = "... " + SLLocalizer.GetLocalized("EXPORT_IMAGE_NO_WATERMARK");

            m_message.Closed += MessageHintPopupClosed;
            _timerMessage.Tick +=timerMessage_Tick;
            // The overwrite question appears 2500 ms after the name edit, unless another edit or a
            // Save click stops the timer first.
            _timerMessage.Interval = 2500;
            _bIgnoreOnEdit = false;
            _bReOpen = false;

            SLAction slAction = new SLAction();
            // The feature flag is read once here; FillWatermarkSettingsList and UpdateButtons
            // depend on it for the control's whole lifetime.
            _bWatermarkAllowed = slAction.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 18);
        }


        /// <summary>
        /// Some Title Mouse functions
        /// </summary>
        private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the host window by its title. Exceptions from DragMove, which
            // throws when the left button is no longer pressed, are swallowed so they do not leave
            // the handler.
            try
            {
                if (_parentWnd != null)
                {
                    _parentWnd.DragMove();
                }
            }
            catch
            {
            }
        }

		/// <summary>
		/// Initializing the dialog
		/// </summary>
        public void Initialize(ExportSettingsParms parms, Popup parentPopup, Window parentWnd)
        {
            // With null parms the working copy keeps its constructed values, and m_parmsOrig stays
            // a separate object that the caller never sees.
            if (parms != null)
            {
                // Keep the caller's reference for OkClicked and edit only a copy, so Cancel needs
                // no rollback.
                m_parmsOrig = parms;
                m_parms.CopyExportSettings(parms);
            }

            _parentPopup = parentPopup;
            _parentWnd = parentWnd;
            // Remember the popup's StaysOpen so the temporary changes made for hints and child
            // dialogs can be undone.
            if (_parentPopup != null)
            {
                _bParentPopupStaysOpen = _parentPopup.StaysOpen;
                _bOk = true;
            }


            // Both flags are set before the lists are filled, so selection events raised by adding
            // items do not change parameters, buttons or the edit check.
            _bInInitialize = true;
            _bIgnoreOnEdit = true;
            _bReOpen = false;

            #region fill the settings list

            // Sorted preset names as stored; the internal key "LastUsed" is among them if it was
            // ever saved.
            List<string> savedSettings = GetSavedSettings();
            // nLastUsedIndex collects the index of a preset whose stored values equal m_parms, and
            // InitFromParms selects that index.
            int nLastUsedIndex = -1;
            int nIndexLastUsed = -1;
            int nIndexDefaultSettings = -1;

            foreach (string setting in savedSettings)
            {
                string sDisplay = setting;
                // The key "LastUsed" is shown under its localized label; all other names are shown
                // as stored.
                if (setting == "LastUsed")
                {
                    sDisplay = _sLastUsedString;
                }
                int index = m_cmbSettings.Items.Add(sDisplay);
                if (setting == "LastUsed")
                {
                    nIndexLastUsed = index;
                }
                else if (setting == _sDefaultSettingsString)
                {
                    nIndexDefaultSettings = index;
                }

                // Comparing stops at the first match unless that match is the Last Used entry, so
                // a named preset with equal values wins. Example with items "A", "LastUsed", "Z"
                // and m_parms equal to LastUsed and Z: A gives no match, LastUsed sets 1, and Z is
                // still compared because 1 equals nIndexLastUsed, which gives 2.
                if (nLastUsedIndex == -1 || nLastUsedIndex == nIndexLastUsed)
                {
                    if (CompareSettings(m_parms, setting) == true)
                    {
                        nLastUsedIndex = index;
                    }
                }
            }

            // The default entry is appended after the sorted names, not inserted at its sorted
            // place.
            if (nIndexDefaultSettings == -1)
            {
                m_cmbSettings.Items.Add(_sDefaultSettingsString);
            }

            #endregion


            #region fill resolution combobox

            // Eight entries in a fixed order. InitResolutionFromParms relies on these positions: 0
            // to 5 are the fixed sizes, 6 is original size and 7 is the custom entry.
            // OnResolutionSelected reads each fixed size from the item's m_nResolution.
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeThumbnail, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResoutionType800, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResoutionType1024, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionType1600, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionType2048, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionType4000, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeOrigSize, -1));
            resItems.Add(new ExportSettingsParms.ResolutionComboboxItem(ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeEnterCustom, -1));

            // set bindingsource
            m_cmbResolution.ItemsSource = resItems;

            #endregion

            #region fill image format combobox

            // Display names; OnImageFormatSelected and InitFromParms map them to and from
            // lowercase extensions, so the strings must match their switch cases exactly.
            m_cmbImageFormat.Items.Add("JPG");
            m_cmbImageFormat.Items.Add("TIF");
            m_cmbImageFormat.Items.Add("GIF");
            m_cmbImageFormat.Items.Add("PNG");
            m_cmbImageFormat.Items.Add("BMP");
            m_cmbImageFormat.Items.Add("JPG2000");
            m_cmbImageFormat.Items.Add("RAS");
            m_cmbImageFormat.Items.Add("PNM");

            #endregion



            // The watermark list must exist before InitFromParms looks up the current filter in
            // it.
            FillWatermarkSettingsList();

            // Capture the heights set in the layout so UpdateButtons can restore rows after
            // collapsing them to zero.
            gridLenDescriptors = DescriptorsGridRow.Height;
            gridLenDescriptorsOrig = DescriptorsOrigGridRow.Height;
            gridLenResolution = ImageResolutionGridRow.Height;
            gridLenImageFormat = ImageFormatGridRow.Height;
            gridLenWatermark = WatermarkGridRow.Height;

            // Cleared before the call so that InitFromParms, which sets and clears the flag
            // itself, ends with UpdateButtons active; it also gets the index of the matching
            // preset.
            _bInInitialize = false;
            InitFromParms(nLastUsedIndex);
        }
        /// <summary>
        /// Maps m_parms.nSizeX to a resolution item; nSizeY is not looked at. Examples: 1024 gives
        /// 2; 1200 gives 7 with "1200" as custom text; 0 or a negative value gives 3; bUseMaxSize
        /// true gives 6 whatever the size.
        /// </summary>
        private void InitResolutionFromParms()
        {
            int nSel = 3;
            int nVal = m_parms.nSizeX;

            switch (nVal)
            {
                case 160: nSel = 0; break;
                case 800: nSel = 1; break;
                case 1024: nSel = 2; break;
                case 1600: nSel = 3; break;
                case 2048: nSel = 4; break;
                case 4000: nSel = 5; break;

                default:
                    if (m_parms.nSizeX > 0)
                    {
                        nSel = 7;
                        // The custom text is written only if the eighth entry exists and is a
                        // resolution item, so calling this before the list is filled just selects
                        // an index.
                        if (m_cmbResolution.Items.Count > 7 && m_cmbResolution.Items[7] is ExportSettingsParms.ResolutionComboboxItem)
                        {
                            (m_cmbResolution.Items[7] as ExportSettingsParms.ResolutionComboboxItem).sCustomVal = m_parms.nSizeX.ToString();
                        }
                    }
                    else
                    {
                        nSel = 3;
                    }
                    break;
            }

            // Original size takes precedence over any stored pixel size.
            if (m_parms.bUseMaxSize == true)
            {
                nSel = 6;
            }


            // Changing SelectedIndex raises SelectionChanged, and OnResolutionSelected then writes
            // the chosen size back into m_parms.
            m_cmbResolution.SelectedIndex = nSel;
        }


		/// <summary>
		/// Initialize all controls from the parms
		/// </summary>
		private void InitFromParms(int nSelectedSettingsIndex = -1)
        {

            // Each control assignment below can raise its handler; the flag keeps UpdateButtons
            // from running until all controls are set.
            _bInInitialize = true;

            InitResolutionFromParms();
           
            // Only the radio button that matches bExportOriginal is set, and only when it is not
            // already checked.
            if (m_parms.bExportOriginal)
            {
                if (m_ExportOrig.IsChecked == false)
                {
                    m_ExportOrig.IsChecked = true;
                }
            }
            else
            {
                if (m_ExportRender.IsChecked == false)
                {
                    m_ExportRender.IsChecked = true;
                }
            }

            // Quality is clamped to 1..100 and written back before it reaches the spinner; 0
            // becomes 1 and 150 becomes 100.
            m_parms.nJPGQuality = Math.Max(m_parms.nJPGQuality, 1);
            m_parms.nJPGQuality = Math.Min(m_parms.nJPGQuality, 100);
            m_JpgQuality.Value = Convert.ToDecimal(m_parms.nJPGQuality);


            // Lowercase extension to display name: "jp2" becomes "JPG2000", and any unknown value
            // or null falls to "JPG".
            string sType = "JPG";
            switch (m_parms.sImageType)
            {
                case "jpg":
                    sType = "JPG";
                    break;

                case "tif":
                    sType = "TIF";
                    break;

                case "gif":
                    sType = "GIF";
                    break;

                case "png":
                    sType = "PNG";
                    break;

                case "bmp":
                    sType = "BMP";
                    break;

                case "jp2":
                    sType = "JPG2000";
                    break;

                case "ras":
                    sType = "RAS";
                    break;

                case "pnm":
                    sType = "PNM";
                    break;
                default:
                    sType = "JPG";
                    break;
            }

            m_cmbImageFormat.SelectedItem = sType;

            // An empty list, because watermarks are not allowed or none are defined, disables the
            // combo. Original export never shows a watermark, and a filter missing from the list
            // gives index -1, which means no selection.
            if (m_cmbWatermark.Items.Count > 0)
            {
                m_cmbWatermark.IsEnabled = true;
                if (m_parms.bExportOriginal)
                {
                    m_cmbWatermark.SelectedIndex = -1;
                }
                else
                {
                    m_cmbWatermark.SelectedIndex = m_cmbWatermark.Items.IndexOf(m_parms.sWatermarkFilter);
                }
            }
            else
            {
                m_cmbWatermark.IsEnabled = false;
            }

            m_chkExportDescriptors.IsChecked = m_parms.bWithExif;
            m_chkOrigUpdateExif.IsChecked = m_parms.bOrigUpdateExif;
            // Any positive sidecar mode, 1 or 2 as set by OnXmpSidecarClicked, shows as checked.
            if (m_parms.nWithXmpSideCarOrig > 0)
            {
                m_chkCreateXmpSidecar.IsChecked = true;
            }
            else
            {
                m_chkCreateXmpSidecar.IsChecked = false;
            }

            // Any non-empty file name pattern counts as checked, not only the pattern written by
            // OnKeepIASortOrderClicked.
            if (string.IsNullOrEmpty(m_parms.sFileName))
            {
                m_chkKeepIASortOrder.IsChecked = false;
            }
            else
            {
                m_chkKeepIASortOrder.IsChecked = true;
            }

            // Cleared before UpdateButtons so layout and button state are actually refreshed.
            _bInInitialize = false;
            UpdateButtons();

            // Three cases decide the preset controls. With no pending name and a matching preset
            // index, that preset is selected while _bSelchangeSettings is set; a named match locks
            // the combo and enables Delete. With no match and empty combo text, Save is enabled. A
            // pending name typed earlier is put back into the editable text with Save enabled.
            bool bEnableSettingsCombobox = true;
            bool bEnableDeleteButton = false;
            bool bEnableSaveButton = false;

            if (string.IsNullOrEmpty(m_parms.SettingsNeedSave) == true)
            {
                if (nSelectedSettingsIndex > -1)
                {
                    _bSelchangeSettings = true;
                    m_cmbSettings.SelectedIndex = nSelectedSettingsIndex;
                    // Selecting the Last Used entry keeps the defaults: the combo stays editable
                    // and Delete stays disabled.
                    if (m_cmbSettings.SelectedItem != _sLastUsedString)
                    {
                        bEnableSaveButton = false;
                        bEnableDeleteButton = true;
                        bEnableSettingsCombobox = false;
                    }
                    _bSelchangeSettings = false;
                }
                else if (string.IsNullOrEmpty(m_cmbSettings.Text))
                {
                    bEnableSaveButton = true;
                }

                _bIgnoreOnEdit = false;
            }
            else
            {
                m_cmbSettings.Text = m_parms.SettingsNeedSave;
                bEnableSaveButton = true;
            }

            m_cmbSettings.IsEditable = bEnableSettingsCombobox;
            m_btnSaveSettings.IsEnabled = bEnableSaveButton;
            m_btnDeleteSettings.IsEnabled = bEnableDeleteButton;

            // Any overwrite check still waiting is dropped, because the name it referred to may
            // have been replaced.
            _eMessageTest = eMessageTest.eMessageNone;
        }

        /// <summary>
        /// Writes the chosen resolution into m_parms. bUseMaxSize is cleared first, so only the
        /// original-size entry turns it on. Fixed sizes set width and height to the same value, and
        /// the custom entry parses its trimmed text. Marking the event handled stops the routed
        /// SelectionChanged from bubbling to parent controls.
        /// </summary>
        private void OnResolutionSelected(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            m_parms.bUseMaxSize = false;

            if (m_cmbResolution.SelectedItem is ExportSettingsParms.ResolutionComboboxItem)
            {
                ExportSettingsParms.ResolutionComboboxItem resItem = m_cmbResolution.SelectedItem as ExportSettingsParms.ResolutionComboboxItem;
                switch (resItem.m_nResolutionType)
                {
                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeThumbnail:
                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResoutionType800:
                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResoutionType1024:
                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionType1600:
                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionType2048:
                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionType4000:
                        m_parms.nSizeX = resItem.m_nResolution;
                        m_parms.nSizeY = resItem.m_nResolution;
                        break;

                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeOrigSize:
                        m_parms.bUseMaxSize = true;
                        break;

                    case ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeEnterCustom:
                    default:
                        resItem.sCustomVal = resItem.sCustomVal.Trim();
                        if (!string.IsNullOrEmpty(resItem.sCustomVal))
                        {
                            m_parms.nSizeX = int.Parse(resItem.sCustomVal);
                            m_parms.nSizeY = int.Parse(resItem.sCustomVal);
                        }
                        else
                        {
                            // Empty custom text falls back to the current parameters. For example,
                            // with nSizeX 1600 and bUseMaxSize just cleared, entry 3 is selected
                            // again.
                            InitResolutionFromParms();
                        }
                        break;
                }
            }

            UpdateButtons();
        }
        /// <summary>
        /// Commits the custom value when the list closes, because editing the text of an already
        /// selected custom entry does not change the selection and so raises no SelectionChanged.
        /// </summary>
        private void OnResolutionDropDownClosed(object sender, EventArgs e)
        {
            m_parms.bUseMaxSize = false;

            if (m_cmbResolution.SelectedItem is ExportSettingsParms.ResolutionComboboxItem)
            {
                ExportSettingsParms.ResolutionComboboxItem resItem = m_cmbResolution.SelectedItem as ExportSettingsParms.ResolutionComboboxItem;
                if (resItem.m_nResolutionType == ExportSettingsParms.ResolutionComboboxItem.ResolutionType.ResolutionTypeEnterCustom)
                {
                    resItem.sCustomVal = resItem.sCustomVal.Trim();
                    if (!string.IsNullOrEmpty(resItem.sCustomVal))
                    {
                        m_parms.nSizeX = int.Parse(resItem.sCustomVal);
                        m_parms.nSizeY = int.Parse(resItem.sCustomVal);
                    }
                    else
                    {
                        InitResolutionFromParms();
                    }
                }
            }
        }

        /// <summary>
        /// Display name to stored extension, the reverse of the mapping in InitFromParms; a null or
        /// unknown selection stores "jpg".
        /// </summary>
        private void OnImageFormatSelected(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            switch((string)m_cmbImageFormat.SelectedItem)
            {
                case "JPG": m_parms.sImageType = "jpg"; break;
                case "TIF": m_parms.sImageType = "tif"; break;
                case "GIF": m_parms.sImageType = "gif"; break;
                case "PNG": m_parms.sImageType = "png"; break;
                case "BMP": m_parms.sImageType = "bmp"; break;
                case "JPG2000": m_parms.sImageType = "jp2"; break;
                case "RAS": m_parms.sImageType = "ras"; break;
                case "PNM": m_parms.sImageType = "pnm"; break;
                default: m_parms.sImageType = "jpg"; break;
            }
            
            UpdateButtons();
        }

        /// <summary>
        /// Rebuilds the watermark list from the newline-separated names the host returns in
        /// m_EventObject. For example, "A\r\nB\r\n" is trimmed to "A\r\nB", split at '\n' into
        /// "A\r" and "B", and trimmed again, giving the items no-watermark, A and B.
        /// OnWatermarkSettingsClicked calls this again to refresh the list.
        /// </summary>
        private void FillWatermarkSettingsList()
        {
            // Without the feature the filter is cleared so a stored filter name does not remain in
            // the parameters.
            if (!_bWatermarkAllowed)
            {
                m_parms.sWatermarkFilter = "";
                return;
            }

            SLCommandArgs commandArgs = new SLCommandArgs(SLRoutedEventCommands.GetWatermarkSettingsList, "", null);
            SLAction slAction = new SLAction();
            slAction.DoAction(commandArgs);

            string sItems = commandArgs.m_EventObject == null ? "" : (string)commandArgs.m_EventObject;
            sItems = sItems.Trim().Trim('\n').Trim('\r');

            m_cmbWatermark.Items.Clear();
            // The no-watermark entry is added only when at least one name came back, so an empty
            // result leaves the list empty and InitFromParms disables the combo.
            if (!string.IsNullOrEmpty(sItems))
            {
                m_cmbWatermark.Items.Add(_sNoWatermark);
            }

            string[] arrItems = sItems.Split('\n');
            foreach (string watermark in arrItems)
            {
                string sWatermark = watermark.Trim('\r');
                if (!string.IsNullOrEmpty(sWatermark))
                {
                    m_cmbWatermark.Items.Add(sWatermark);
                }
            }
        }
        /// <summary>
        /// Stores the selected filter name, or "" when nothing is selected. Choosing the
        /// no-watermark entry stores "" and clears the selection, so the combo shows no text.
        /// </summary>
        private void OnWatermarkSelected(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            m_parms.sWatermarkFilter = m_cmbWatermark.SelectedItem == null ? "" : (string)m_cmbWatermark.SelectedItem;
            if (m_parms.sWatermarkFilter == _sNoWatermark)
            {
                m_parms.sWatermarkFilter = "";
                m_cmbWatermark.Text = "";
                m_cmbWatermark.SelectedIndex = -1;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Update buttons, if other parms then orig
        /// </summary>
        private void UpdateButtons()
        {
            if (_bInInitialize == true) return;

            // Original export hides every row for rendered output by collapsing its height to zero
            // and shows only the row for updating descriptors in the original.
            if (m_parms.bExportOriginal)
            {
                m_stkResolution.Visibility = System.Windows.Visibility.Collapsed;
                m_stkImageFormat.Visibility = System.Windows.Visibility.Collapsed;
                m_stkDescriptors.Visibility = System.Windows.Visibility.Collapsed;
                DescriptorsBorder.Visibility = System.Windows.Visibility.Collapsed;
                WatermarkBorder.Visibility = System.Windows.Visibility.Collapsed;
                m_stkWatermark.Visibility = System.Windows.Visibility.Collapsed;

                DescriptorsGridRow.Height = gridLenZero;
                ImageResolutionGridRow.Height = gridLenZero;
                ImageFormatGridRow.Height = gridLenZero;
                WatermarkGridRow.Height = gridLenZero;
                DescriptorsOrigGridRow.Height = gridLenDescriptorsOrig;

                // The sidecar caption differs depending on whether descriptors in the original are
                // updated, matching the two values OnXmpSidecarClicked stores.
                if (m_parms.bOrigUpdateExif)
                {
                    m_txtCreateXmpSidecar.Text = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_XMPSIDECAR_AUTOMATIC");
                }
                else
                {
                    m_txtCreateXmpSidecar.Text = SLLocalizer.GetLocalized("SAVEPIX_EXPORT_XMPSIDECAR_ALWAYS");
                }
            }
            else
            {
                m_stkResolution.Visibility = System.Windows.Visibility.Visible;
                m_stkImageFormat.Visibility = System.Windows.Visibility.Visible;
                m_stkDescriptors.Visibility = System.Windows.Visibility.Visible;
                DescriptorsBorder.Visibility = System.Windows.Visibility.Visible;
                // The watermark row appears only when the feature is allowed, even in rendered
                // mode.
                WatermarkBorder.Visibility = _bWatermarkAllowed ? Visibility.Visible : Visibility.Collapsed;
                m_stkWatermark.Visibility = _bWatermarkAllowed ? Visibility.Visible : Visibility.Collapsed;
                  
                DescriptorsGridRow.Height = gridLenDescriptors;
                ImageResolutionGridRow.Height = gridLenResolution;
                ImageFormatGridRow.Height = gridLenImageFormat;
                WatermarkGridRow.Height = _bWatermarkAllowed ? gridLenWatermark : gridLenZero;
                DescriptorsOrigGridRow.Height = gridLenZero;
  
                string sType = (string)m_parms.sImageType;

                // The quality spinner applies only to "jpg" and "jp2"; other formats hide it.
                if (sType == "jpg" || sType == "jp2")
                {
                    m_txtQuality.Visibility = System.Windows.Visibility.Visible;
                    m_JpgQuality.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_txtQuality.Visibility = System.Windows.Visibility.Collapsed;
                    m_JpgQuality.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // Any user edit enables Save and makes the name editable. With a selection, Last Used,
            // Default, or text that differs from the selected item sets bDeleteEnabled, which
            // drops the selection, disables Delete and shows the pending name. A pending name
            // equal to either label shows as empty. Example: if "Web" is selected and the text is
            // "Web", the selection and Delete stay.
            if (_bSelchangeSettings == false)
            {
                m_btnSaveSettings.IsEnabled = true;
                m_cmbSettings.IsEditable = true;

                if (m_cmbSettings.SelectedIndex > -1)
                {
                    string sNeedSave = m_parms.SettingsNeedSave;
                    bool bDeleteEnabled = false;

                    if (m_cmbSettings.SelectedItem == _sLastUsedString && _bSelchangeSettings == false)
                    {
                        bDeleteEnabled = true;
                    }
                    else if (m_cmbSettings.SelectedItem == _sDefaultSettingsString)
                    {
                        bDeleteEnabled = true;
                    }

                    if (m_cmbSettings.SelectedItem != m_cmbSettings.Text)
                    {
                        bDeleteEnabled = true;
                    }


                    if (bDeleteEnabled == true)
                    {
                        m_btnDeleteSettings.IsEnabled = false;
                        m_cmbSettings.SelectedIndex = -1;
                        if (sNeedSave == _sLastUsedString || sNeedSave == _sDefaultSettingsString)
                        {
                            sNeedSave = "";
                        }
                        m_cmbSettings.Text = sNeedSave;
                    }
                    else
                    {
                        m_btnDeleteSettings.IsEnabled = true;
                    }
                }
                else
                {
                    m_btnDeleteSettings.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Popup Close event
        /// </summary>
        private void OnPopupCloseClick(object sender, RoutedEventArgs e)
        {
            if (_parentWnd != null)
            {
                _parentWnd.Close();
                return;
            }

            FrameworkElement parent = sender as FrameworkElement;
            while (parent != null)
            {
                parent = (FrameworkElement)parent.Parent;
                if (parent is Popup)
                {
                    (parent as Popup).IsOpen = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the working values into the caller's object before closing, so the caller sees
        /// every change made in the dialog.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            _bOk = true;
            m_parmsOrig.CopyExportSettings(m_parms);
            OnPopupCloseClick(sender, e);
        }
        /// <summary>
        /// The caller's object is left untouched; only the result flag records the cancel.
        /// </summary>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            _bOk = false;
            OnPopupCloseClick(sender, e);
        }

        /// <summary>
        /// Loads the preset the user picked. Last Used is mapped back to its key, Default is filled
        /// from LoadDefaultSettings, and any other name is read from storage. If the stored preset
        /// is missing, m_parms stays as it was but the controls are still refreshed.
        /// _bSelchangeSettings stays set during the refresh so nested selection events do not load
        /// again.
        /// </summary>
        private void OnSettingsLoaded(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (_bInInitialize == true) return;

            if (_bSelchangeSettings == false)
            {
                bool bLastUsed = false;
                bool bDefaultUsed = false;
                string sSettingsName = (string)m_cmbSettings.SelectedItem;

                _bSelchangeSettings = true;
                if (sSettingsName == _sLastUsedString)
                {
                    sSettingsName = "LastUsed";
                    bLastUsed = true;
                }

                if (string.IsNullOrEmpty(sSettingsName) == false)
                {
                    if (sSettingsName == _sDefaultSettingsString)
                    {
                        bDefaultUsed = true;
                        LoadDefaultSettings(m_parms);
                    }
                    else
                    {
                        LoadSettings(m_parms, sSettingsName);
                    }
                    InitFromParms();
                    // Last Used and Default stay editable and savable under a new name; a named
                    // preset locks the combo and enables Delete.
                    m_btnSaveSettings.IsEnabled = bLastUsed || bDefaultUsed;
                    m_cmbSettings.IsEditable = bLastUsed || bDefaultUsed;
                    m_btnDeleteSettings.IsEnabled = bLastUsed || bDefaultUsed ? false : true;
                }
                _bSelchangeSettings = false;

                m_parms.SettingsNeedSave = "";
                if (bDefaultUsed == true)
                {
                    // Default is not kept as a selection. The re-entry this causes has an empty
                    // name and so loads nothing.
                    m_cmbSettings.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Original or Render settings selectet
        /// </summary>
        private void ExportSettings_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            switch ((string) (sender as ButtonBase).CommandParameter)
            {
                case "ExportOriginal":
                    m_parms.bExportOriginal = true;
                    break;
                case "ExportRender":
                default:
                    m_parms.bExportOriginal = false;
                    break;
            }

            UpdateButtons();
        }

        /// <summary>
        /// Copies the spinner value into the JPG quality. Convert.ToInt32 rounds a decimal to the
        /// nearest integer, with halves going to the even number, so 90.5 becomes 90. The preset
        /// state is refreshed only while a preset is selected.
        /// </summary>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            if (sender is SLDecimalSpinner)
            {
                m_parms.nJPGQuality = Convert.ToInt32(m_JpgQuality.Value);
                if (m_cmbSettings.SelectedIndex > -1)
                    UpdateButtons();
            }
        }

        /// <summary>
        /// Export including descriptors changed
        /// </summary>
        private void OnExportDescriptorsClicked(object sender, RoutedEventArgs e)
        {
            // An indeterminate check box (null) counts as false.
            m_parms.bWithExif = m_chkExportDescriptors.IsChecked == true ? true : false;
            UpdateButtons();
        }

        private void OnUpdateExifClicked(object sender, RoutedEventArgs e)
        {
            m_parms.bOrigUpdateExif = m_chkOrigUpdateExif.IsChecked == true ? true : false;
            UpdateButtons();
        }

        /// <summary>
        /// Checking stores mode 2 when descriptors in the original are updated and 1 otherwise, but
        /// only if the mode is still 0; an existing positive mode is kept. Unchecking stores 0.
        /// </summary>
        private void OnXmpSidecarClicked(object sender, RoutedEventArgs e)
        {
            if (m_chkCreateXmpSidecar.IsChecked == true)
            {
                if (m_parms.nWithXmpSideCarOrig == 0)
                {
                    if (m_parms.bOrigUpdateExif == true)
                    {
                        m_parms.nWithXmpSideCarOrig = 2;
                    }
                    else
                    {
                        m_parms.nWithXmpSideCarOrig = 1;
                    }
                }
            }
            else
            {
                m_parms.nWithXmpSideCarOrig = 0;
            }

            UpdateButtons();
        }
        /// <summary>
        /// Opens the descriptor dialog through the host with m_parms as argument, with the popup
        /// kept open and this control disabled. If the command returns true, the check box is
        /// synced to bWithExif, which the dialog may have changed. The popup is then closed with
        /// _bReOpen set, a flag the host can read.
        /// </summary>
        private void OnDescriptorSettingsClicked(object sender, MouseEventArgs e)
        {
            if (_parentPopup != null && _bParentPopupStaysOpen == false)
            {
                _parentPopup.StaysOpen = true;
            }

            this.IsEnabled = false;
            SLCommandArgs commandArgs = new SLCommandArgs(SLRoutedEventCommands.GetExportDescriptors , m_parms, null);
            SLAction slAction = new SLAction();
            if (slAction.DoAction(commandArgs) == true)
            {
                if (m_parms.bWithExif == true && m_chkExportDescriptors.IsChecked == false)
                {
                    m_chkExportDescriptors.IsChecked = true;
                }
                if (m_parms.bWithExif == false && m_chkExportDescriptors.IsChecked == true)
                {
                    m_chkExportDescriptors.IsChecked = false;
                }
                UpdateButtons();
            }



            this.IsEnabled = true;
            if (_parentWnd != null)
            {
                _parentWnd.Focus();
            }
            if (_parentPopup != null)
            {
                if (_bParentPopupStaysOpen == false)
                {
                    _parentPopup.StaysOpen = _bParentPopupStaysOpen;
                }
                _bReOpen = true;
                _parentPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Keep sort order changed
        /// </summary>
        private void OnKeepIASortOrderClicked(object sender, RoutedEventArgs e)
        {
            // Only the file name pattern changes; UpdateButtons is not called, so the preset state
            // is left as it is.
            if (m_chkKeepIASortOrder.IsChecked == true)
            {
                m_parms.sFileName = "{number} %%Name%%";
            }
            else
            {
                m_parms.sFileName = "";
            }
        }

        /// <summary>
        /// Get current settings for display in other dialogs
        /// </summary>
        public static string GetExportImageSettingsText(ExportSettingsParms parms, ref string sAdditionalExportSettings)
        {
            if (parms == null) return "";
            sAdditionalExportSettings = "";

            string sSizeString = "";
            string sImageType = "";
            string sExif = "";
            string sWatermark = "";
            string sXMP = "";

            // Original export shows the update-descriptors note if it is on; only otherwise does
            // it show the XMP marker.
            if (parms.bExportOriginal)
            {
                sSizeString = SLLocalizer.GetLocalized("SAVEPIX_EXPORTORIG");
                if (parms.bOrigUpdateExif)
                {
                    sExif = " • " + SLLocalizer.GetLocalized("MCEMAIL_EXPORT_UPDATE_DESCRIPTORS");
                }
                else if (parms.nWithXmpSideCarOrig > 0)
                {
                    sXMP = " • " + "XMP";
                }

            }
            else
            {
                if (parms.bUseMaxSize)
                {
                    sSizeString = SLLocalizer.GetLocalized("PRF_IMG_ORIGINAL");
                }
                else
                {
                    // The larger side is shown, so 1600 by 1200 gives "1600 px".
                    int nResolution = Math.Max(parms.nSizeX, parms.nSizeY);
                    sSizeString = string.Format("{0} px", nResolution);
                }

                sImageType = parms.sImageType;
                // Dots are trimmed, so ".png" and "png" give the same result; the format tests
                // below run before the value is uppercased.
                sImageType = sImageType.Trim('.');

                // For jpg, tif and png, bWithExif alone adds the descriptor note; other formats
                // also need a positive nWithXmpSideCar.
                if (sImageType == "jpg" || sImageType == "tif" || sImageType == "png")
                {
                    if (parms.bWithExif == true)
                    {
                        sExif = " • " + SLLocalizer.GetLocalized("MCEMAIL_EXPORT_WITH_DESCRIPTORS");
                    }
                }
                else
                {
                    if (parms.bWithExif == true && parms.nWithXmpSideCar > 0)
                    {
                        sExif = " • " + SLLocalizer.GetLocalized("MCEMAIL_EXPORT_WITH_DESCRIPTORS");
                    }
                }

                // Exclude type 2 with any excluded groups or variables replaces the note with the
                // selected-descriptors text.
                if (sExif.Length > 0 && parms.nExcludeType == 2)
                { //selected excluded descriptors
                    if (parms.sExcludeGroups.Length > 0 || parms.sExcludeVars.Length > 0)
                    {
                        sExif = " • " + SLLocalizer.GetLocalized("MCEMAIL_EXPORT_WITH_SELECTED_DESCRIPTORS");
                    }
                }


                sImageType = sImageType.ToUpper();
                sImageType = " • " + sImageType;


                if (parms.sWatermarkFilter.Length > 0)
                {
                    sWatermark = SLLocalizer.GetLocalized("EXPORT_IMAGE_WATERMARK") + SLLocalizer.GetLocalized("COMMON_COLON_BLANK");
                    sWatermark += parms.sWatermarkFilter;
                }


            }

            string sSettings = sSizeString + sImageType + sExif + sXMP;
            sAdditionalExportSettings = sWatermark;

            return sSettings;
        }

        /// <summary>
        /// Opens the watermark dialog through the host. The owner window's Topmost is cleared for
        /// the duration and restored from the saved value. Afterwards the list is rebuilt and the
        /// filter name returned in m_EventObject is selected; a name not in the list gives index
        /// -1, which means no selection. The popup is then closed with _bReOpen set, as after the
        /// descriptor dialog.
        /// </summary>
        private void OnWatermarkSettingsClicked(object sender, MouseEventArgs e)
        {
            if (_parentPopup != null && _bParentPopupStaysOpen == false)
            {
                _parentPopup.StaysOpen = true;
            }

            bool bSavedTopMost = false;
            if (_parentWnd != null && _parentWnd.Owner != null)
            {
                bSavedTopMost = _parentWnd.Owner.Topmost;
                _parentWnd.Owner.Topmost = false;
            }

            this.IsEnabled = false;
            SLCommandArgs commandArgs = new SLCommandArgs(SLRoutedEventCommands.OpenWatermarkDialog, m_parms, null);
            SLAction slAction = new SLAction();
            slAction.DoAction(commandArgs);
            FillWatermarkSettingsList();
            m_parms.sWatermarkFilter = (string)commandArgs.m_EventObject;
            m_cmbWatermark.SelectedIndex = m_cmbWatermark.Items.IndexOf(m_parms.sWatermarkFilter);
            UpdateButtons();

            this.IsEnabled = true;
            if (_parentWnd != null)
            {
                if (_parentWnd.Owner != null)
                {
                    _parentWnd.Owner.Topmost = bSavedTopMost;
                }
                _parentWnd.Focus();
            }
            if (_parentPopup != null)
            {
                if (_bParentPopupStaysOpen == false)
                {
                    _parentPopup.StaysOpen = _bParentPopupStaysOpen;
                }
                _bReOpen = true;
                _parentPopup.IsOpen = false;
            }


        }

        #endregion

        #region Settings functions

        /// <summary>
        /// Get all settings names and ID's
        /// </summary>
        public List<string> GetSavedSettings()
        {
            SLSettingsList settingsList = new SLSettingsList(m_parms.ExportSettingsType, "ImageSettings", "Name", "i");
            List<string> arrSavedSettings = settingsList.GetList();
            arrSavedSettings.Sort();
            return arrSavedSettings;
        }

        /// <summary>
        /// When the list has no items, a click within the rightmost 30 pixels is swallowed so the
        /// empty drop-down does not open. For a width of 200 this covers positions beyond 170.
        /// </summary>
        private void OnSettingsPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_cmbSettings.HasItems == false)
            {
                double dWidth = m_cmbSettings.ActualWidth;
                double dPos = e.GetPosition(m_cmbSettings).X;

                if (dPos > dWidth - 30)
                {
                    m_cmbSettings.IsDropDownOpen = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Name of settings entered and validated
        /// </summary>
        private void OnEditSettings(object sender, RoutedEventArgs e)
        {
            _timerMessage.Stop();

            m_parms.SettingsNeedSave = m_cmbSettings.Text;
            if (m_parms.SettingsNeedSave.IndexOfAny(_sDisallowedChars.ToCharArray()) > -1)
            {
                for (int n = 0; n < _sDisallowedChars.Length; n++)
                {
                    m_parms.SettingsNeedSave = m_parms.SettingsNeedSave.Replace(_sDisallowedChars[n], ' ');
                }
                m_cmbSettings.Text = m_parms.SettingsNeedSave;
            }
            if (m_parms.SettingsNeedSave != _sLastUsedString && m_cmbSettings.SelectedItem != m_parms.SettingsNeedSave && _bIgnoreOnEdit == false)
            {

                int nSortIndexBefore = -1;
                if (FindSettingsInList(m_parms.SettingsNeedSave, ref nSortIndexBefore) > -1)
                {
                    if (_parentPopup != null && _bParentPopupStaysOpen == false)
                    {
                        _parentPopup.StaysOpen = true;
                    }
                    _eMessageTest = eMessageTest.eMessageExistsSettingOverwrite;
                    _timerMessage.Start();
                }
                else
                {
                    if (m_btnSaveSettings.IsEnabled == false)
                    {
                        UpdateButtons();
                    }
                }
            }
            // Cleared on every call, so only the first edit after Initialize is ignored.
            _bIgnoreOnEdit = false;
        }
        
        /// <summary>
        /// Save button clicked
        /// </summary>
        private void OnSaveSettingsClicked(object sender, RoutedEventArgs e)
        {
            _timerMessage.Stop();

            string sSettingsName = m_cmbSettings.Text == null ? "" : m_cmbSettings.Text;
            if (sSettingsName == _sLastUsedString)
            {
                sSettingsName = "";
            }
            else if (sSettingsName == _sDefaultSettingsString)
            {
                sSettingsName = "";
            }

            string sSettings = sSettingsName;
            sSettings = sSettings.Trim();
            bool bSave = true;
            if (string.IsNullOrEmpty(sSettings))
            {
                bSave = false;
                m_cmbSettings.Text = "";
                m_cmbSettings.IsEditable = true;
                m_cmbSettings.Focus();
                string sMessage = SLLocalizer.GetLocalized("SAVEPIX_EXPORTSETTINGS_ENTERNAME");
                if (_parentPopup != null && _bParentPopupStaysOpen == false)
                {
                    _parentPopup.StaysOpen = true;
                }
                m_message.ShowMessage(sMessage, m_btnSaveSettings, -10, -m_btnSaveSettings.ActualHeight / 2, MessageHint.eDialogType.eHint);
                return;
            }

            if (bSave)
            {
                SaveSettings(m_parms, sSettings);
                int nSelectedIndex = -1;
                int nSortIndexBefore = -1;
                int index = FindSettingsInList(sSettings, ref nSortIndexBefore);
                if (index > -1)
                {
                    m_cmbSettings.Items[index] = sSettings;
                    nSelectedIndex = index;
                }
                else
                {
                    nSortIndexBefore++;
                    m_cmbSettings.Items.Insert(nSortIndexBefore, sSettings);
                    nSelectedIndex = nSortIndexBefore;
                }
                m_cmbSettings.SelectedIndex = nSelectedIndex;
                m_cmbSettings.IsEditable = false;
            }

            m_parms.SettingsNeedSave = "";
        }

        /// <summary>
        /// Restores the popup's own StaysOpen and drops any pending check once the hint closes.
        /// </summary>
        private void MessageHintPopupClosed(object sender, EventArgs e)
        {
            if (_parentPopup != null)
            {
                _parentPopup.StaysOpen = _bParentPopupStaysOpen;
            }

            _eMessageTest = eMessageTest.eMessageNone;
        }

        /// <summary>
        /// Timer Tick Event
        /// settings name exists -> ask whether to overwrite, else propose a new name
        /// </summary>
        private void timerMessage_Tick(object sender, EventArgs e)
        {
            _timerMessage.Stop();

            bool bDontCloseParent = false;

            int nSortIndexBefore = -1;

            if (_eMessageTest == eMessageTest.eMessageExistsSettingOverwrite)
            {

                m_parms.SettingsNeedSave = m_cmbSettings.Text == null ? "" : m_cmbSettings.Text;
                if (FindSettingsInList(m_parms.SettingsNeedSave, ref nSortIndexBefore) > -1)
                {
                    bool bDefault = m_cmbSettings.Text == _sDefaultSettingsString;


                    string sMessage = SLLocalizer.GetLocalized("MI_SAVE_PRESET_OVERWRITE"); ;
                    sMessage = sMessage.Replace("%s", m_parms.SettingsNeedSave);
                    MessageHintWnd messageWindow = new MessageHintWnd();
                    if (bDefault == false && messageWindow.ShowMessage(sMessage, m_btnSaveSettings, -10, -m_btnSaveSettings.ActualHeight / 2, MessageHint.eDialogType.eYesNo) == MessageBoxResult.Yes)
                    {
                        RoutedEventArgs arg = new RoutedEventArgs();
                        arg.RoutedEvent = Button.ClickEvent;
                        m_btnSaveSettings.RaiseEvent(arg);
                    }
                    else
                    {
                        string sNew = m_parms.SettingsNeedSave;
                        int nCount = 0;
                        while (FindSettingsInList(sNew, ref nSortIndexBefore) > -1)
                        {
                            nCount++;
                            sNew = m_parms.SettingsNeedSave + string.Format("({0})", nCount);
                        }


                        m_cmbSettings.SelectedIndex = -1;
                        m_parms.SettingsNeedSave = sNew;
                        m_cmbSettings.Text = sNew;
                    }
                }
            }

            if (bDontCloseParent == false && _parentPopup != null)
            {
                _parentPopup.StaysOpen = _bParentPopupStaysOpen;
            }
        }

        /// <summary>
        /// Find Name of settings in Combobox list
        /// if found the index in list is returned
        /// else -1 is returned and nIndexBefore is the index after which this name is put into list (sorted)
        /// </summary>
        private int FindSettingsInList(string sNameOfSettings, ref int nIndexBefore)
        {
            // Wenn der Name bereits in der Liste existiert, dann benutze direkt den Index in der Liste
            int nIndex = -1;
            for (int n = 0; n < m_cmbSettings.Items.Count; n++)
            {
                string sName = (string)m_cmbSettings.Items[n];

                // nIndexBefore ends at the last item that sorts before the name; the search stops
                // at the first match.
                int nCmp = string.Compare(sName , sNameOfSettings, true);
                if (nCmp == 0)
                {
                    nIndex = n;
                    break;
                }
                if (nCmp < 0)
                {
                    nIndexBefore = n;
                }
            }

            return nIndex;
        }

        /// <summary>
        /// Asks before deleting the selected preset by its displayed name. The list item is removed
        /// only if storage reports success, and the pending name is cleared in every case. The
        /// question window is owned by the host window when there is one, and the popup's StaysOpen
        /// is forced true while it is shown.
        /// </summary>
        private void OnDeleteSettingsClicked(object sender, RoutedEventArgs e)
        {
            int index = m_cmbSettings.SelectedIndex;
            if (index > -1)
            {
                if (_parentPopup != null && _bParentPopupStaysOpen == false)
                {
                    _parentPopup.StaysOpen = true;
                }

                string currentSelection = (string)m_cmbSettings.SelectedItem;

                string sMessage = SLLocalizer.GetLocalized("MI_DELETE_PRESET_ASK");
                sMessage = sMessage.Replace("%s", currentSelection);
                MessageHintWnd messageWindow = new MessageHintWnd();
                if (_parentWnd != null)
                {
                    messageWindow.Owner = Window.GetWindow(_parentWnd);
                }
                if (messageWindow.ShowMessage(sMessage, m_btnDeleteSettings, -30, -m_btnDeleteSettings.ActualHeight / 2, MessageHint.eDialogType.eYesNo) == MessageBoxResult.Yes)
                {
                    SLSettingsList settingsList = new SLSettingsList(m_parms.ExportSettingsType, "ImageSettings", "Name", "i");
                    if (settingsList.RemoveListElement(currentSelection))
                    {
                        m_cmbSettings.Items.RemoveAt(index);
                    }
                    UpdateButtons();
                }

                if (_parentPopup != null && _bParentPopupStaysOpen == false)
                {
                    _parentPopup.StaysOpen = _bParentPopupStaysOpen;
                }

            }
            m_parms.SettingsNeedSave = "";
        }


        /// <summary>
        /// Focuses the name box, shows a hint near its right edge, and lets UpdateButtons make the
        /// name editable and enable Save.
        /// </summary>
        private void OnNewSettingsClicked(object sender, RoutedEventArgs e)
        {
            m_cmbSettings.Focus();
            string sInfo = SLLocalizer.GetLocalized("MCEMAIL_NEW_SETTINGS_NAME");
            m_InfoHint.ShowInfo(sInfo, m_cmbSettings, m_cmbSettings.ActualWidth-20, -m_cmbSettings.ActualHeight/2);
            UpdateButtons();
            m_cmbSettings.Focus();
        }

        /// <summary>
        /// Static, so other code can save without an instance. An empty name or either localized
        /// label is stored under the key "LastUsed". The element is created or reused and all 17
        /// fields are set, then Write persists them. The key names must match those read by
        /// LoadSettings.
        /// </summary>
        public static void SaveSettings(ExportSettingsParms parms, string sSettingsName)
        {
            if (string.IsNullOrEmpty(sSettingsName) || sSettingsName == SLLocalizer.GetLocalized("COMMON_LAST_USED") || sSettingsName == SLLocalizer.GetLocalized("COMMON_DEFAULTSETTINGS"))
            {
                sSettingsName = "LastUsed";
            }

            SLSettingsList settingsList = new SLSettingsList(parms.ExportSettingsType, "ImageSettings", "Name", "i");
            settingsList.CreateListElement(sSettingsName);

            settingsList.Set("Extension", parms.sImageType, false);
            settingsList.Set("UseMaxSize", parms.bUseMaxSize, false);
            settingsList.Set("ExportOrig", parms.bExportOriginal, false);
            settingsList.Set("Filters", parms.bWithFilters, false);
            settingsList.Set("Quality", parms.nJPGQuality, false);
            settingsList.Set("Exif", parms.bWithExif, false);
            settingsList.Set("Alpha", parms.bWithAlphaChannel, false);
            settingsList.Set("SizeX", parms.nSizeX, false);
            settingsList.Set("SizeY", parms.nSizeY, false);
            settingsList.Set("FileName", parms.sFileName, false);
            settingsList.Set("WatermarkFilter", parms.sWatermarkFilter, false);
            settingsList.Set("ExcludeType", parms.nExcludeType, false);
            settingsList.Set("ExcludeGroups", parms.sExcludeGroups, false);
            settingsList.Set("ExcludeVars", parms.sExcludeVars, false);
            settingsList.Set("XMP", parms.nWithXmpSideCar, false);
            settingsList.Set("XMPOrig", parms.nWithXmpSideCarOrig, false);
            settingsList.Set("OrigUpdateExif", parms.bOrigUpdateExif, false);

            settingsList.Write();

            parms.SettingsNeedSave = "";
        }

        /// <summary>
        /// Returns false and leaves parms untouched when no preset of that name exists. Keys
        /// missing from a stored preset fall back to the values given here, which partly differ
        /// from LoadDefaultSettings: FileName is empty instead of the numbered pattern, and
        /// ExcludeType is 0 instead of 2.
        /// </summary>
        public bool LoadSettings(ExportSettingsParms parms, string sSettingsName)
        {
            bool bRetVal = false;
            SLSettingsList settingsList = new SLSettingsList(parms.ExportSettingsType, "ImageSettings", "Name", "i");

            if (settingsList.Select(sSettingsName) == true)
            {

                parms.sImageType = settingsList.GetString("Extension", "jpg");
                parms.bUseMaxSize = settingsList.GetBool("UseMaxSize", false);
                parms.bExportOriginal = settingsList.GetBool("ExportOrig", false);
                parms.bWithFilters = settingsList.GetBool("Filters", true);
                parms.nJPGQuality = settingsList.GetInt("Quality", 90);
                parms.bWithExif = settingsList.GetBool("Exif", true);
                parms.bWithAlphaChannel = settingsList.GetBool("Alpha", true);
                parms.nSizeX = settingsList.GetInt("SizeX", 1600);
                parms.nSizeY = settingsList.GetInt("SizeY", 1600);
                parms.sFileName = settingsList.GetString("FileName", "");
                parms.sWatermarkFilter = settingsList.GetString("WatermarkFilter", "");
                parms.nExcludeType = settingsList.GetInt("ExcludeType", 0);
                parms.sExcludeGroups = settingsList.GetString("ExcludeGroups", "");
                parms.sExcludeVars = settingsList.GetString("ExcludeVars", "");
                parms.nWithXmpSideCar = settingsList.GetInt("XMP", 0);
                parms.nWithXmpSideCarOrig = settingsList.GetInt("XMPOrig", 0);
                parms.bOrigUpdateExif = settingsList.GetBool("OrigUpdateExif", false);

                bRetVal = true;
            }

            return bRetVal;
        }
        /// <summary>
        /// Fixed values for the built-in default entry; they are never read from storage, and
        /// ExportSettingsType and SettingsNeedSave are not changed.
        /// </summary>
        public void LoadDefaultSettings(ExportSettingsParms parms)
        {
            parms.sImageType = "jpg";
            parms.bUseMaxSize = false;
            parms.bExportOriginal = false;
            parms.bWithFilters = true;
            parms.nJPGQuality = 90;
            parms.bWithExif = true;
            parms.bWithAlphaChannel = true;
            parms.nSizeX = 1600;
            parms.nSizeY = 1600;
            parms.sFileName = "{number} %%Name%%";
            parms.sWatermarkFilter = "";
            parms.nExcludeType = 2;
            parms.sExcludeGroups = "-6,-7,-8";
            parms.sExcludeVars = "";
            parms.nWithXmpSideCar = 0;
            parms.nWithXmpSideCarOrig = 0;
            parms.bOrigUpdateExif = false;
        }

        /// <summary>
        /// Loads the named preset into a fresh object of the same settings type, because storage is
        /// keyed by that type. It returns true only if all 17 persisted fields are equal, with
        /// case-sensitive string comparison. A missing preset returns false, and SettingsNeedSave
        /// is not compared.
        /// </summary>
        public bool CompareSettings(ExportSettingsParms parms, string sSettingsName)
        {
            bool bRetVal = false;
            ExportSettingsParms comparedParms = new ExportSettingsParms();
            comparedParms.ExportSettingsType = parms.ExportSettingsType;
            if (LoadSettings(comparedParms, sSettingsName) == true)
            {
                if (parms.sImageType == comparedParms.sImageType &&
                    parms.bUseMaxSize == comparedParms.bUseMaxSize &&
                    parms.bExportOriginal == comparedParms.bExportOriginal &&
                    parms.bWithFilters == comparedParms.bWithFilters &&
                    parms.nJPGQuality == comparedParms.nJPGQuality &&
                    parms.bWithExif == comparedParms.bWithExif &&
                    parms.bWithAlphaChannel == comparedParms.bWithAlphaChannel &&
                    parms.nSizeX == comparedParms.nSizeX &&
                    parms.nSizeY == comparedParms.nSizeY &&
                    parms.sFileName == comparedParms.sFileName &&
                    parms.sWatermarkFilter == comparedParms.sWatermarkFilter &&
                    parms.nExcludeType == comparedParms.nExcludeType &&
                    parms.sExcludeGroups == comparedParms.sExcludeGroups &&
                    parms.sExcludeVars == comparedParms.sExcludeVars &&
                    parms.nWithXmpSideCar == comparedParms.nWithXmpSideCar &&
                    parms.nWithXmpSideCarOrig == comparedParms.nWithXmpSideCarOrig &&
                    parms.bOrigUpdateExif == comparedParms.bOrigUpdateExif)
                {
                    bRetVal = true;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Accepts whole numbers from 1 to 9999. "0", "10000" and "" fail, while int.TryParse also
        /// accepts a leading sign or surrounding spaces, so "+12" passes.
        /// </summary>
        public static bool IsResValid(string str)
        {
            int num;
            return int.TryParse(str, out num) && (1 <= num && num <= 9999);
        }

        /// <summary>
        /// Works out the text that would result from the input and blocks the input when that text
        /// is not a valid size. With a selection, the selection is replaced: "1[2]" plus "5" gives
        /// "15". Without one, the current text is followed by the typed text: "9999" plus "1" gives
        /// "99991", which is rejected.
        /// </summary>
        private void OnPreviewResEditTextInput(object sender, TextCompositionEventArgs e)
        {
            string sText = ((TextBox)sender).Text + e.Text;
            if (sender is TextBox)
            {
                TextBox tbBox = sender as TextBox;
                if (tbBox.SelectionStart > -1 && tbBox.SelectionLength > 0)
                {
                    string front = tbBox.Text.Substring(0, tbBox.SelectionStart);
                    string back = tbBox.Text.Substring(tbBox.SelectionStart + tbBox.SelectionLength);
                    sText = front + e.Text + back;
                }
            }
            e.Handled = !IsResValid(sText);
        }

        #endregion

        /// <summary>
        /// Bound as ItemsSource in Initialize; its order defines the indices used by
        /// InitResolutionFromParms.
        /// </summary>
        public ObservableCollection<ExportSettingsParms.ResolutionComboboxItem> resItems = new ObservableCollection<ExportSettingsParms.ResolutionComboboxItem>();
    }
}
