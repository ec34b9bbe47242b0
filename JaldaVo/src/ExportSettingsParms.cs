/*
 * Holds one set of image output options, such as format, JPEG quality, size box, EXIF, alpha, XMP
 * sidecar, exclusion and watermark values. The constructor fills in the defaults, and
 * CopyExportSettings overwrites every value from another instance. The nested
 * ResolutionComboboxItem pairs each preset resolution kind with a pixel value and a localized
 * label. Of its properties, only sCustomVal raises PropertyChanged, so a bound view refreshes for
 * that one alone.
 */
using System;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.ComponentModel;
using MediaToolkit.Model;
using System.Drawing.Imaging;

namespace JaldaVo
{
    public class ExportSettingsParms
    {
        public string sImageType { get; set; }
        public bool bUseMaxSize { get; set; }
        public bool bExportOriginal { get; set; }
        public bool bWithFilters { get; set; }
        public int nJPGQuality { get; set; }
        public bool bWithExif { get; set; }
        public bool bWithAlphaChannel { get; set; }
        public int nSizeX { get; set; }
        public int nSizeY { get; set; }
        public string sFileName { get; set; }
        public string sWatermarkFilter { get; set; }
        public int nExcludeType { get; set; }
        public string sExcludeGroups { get; set; }
        public string sExcludeVars { get; set; }
        public int nWithXmpSideCar { get; set; }
        public int nWithXmpSideCarOrig { get; set; }
        public bool bOrigUpdateExif { get; set; }
        /// <summary>
        /// Backing value for ExportSettingsType; the constructor sets it to "Export", so it is
        /// never null unless a copy brings one in.
        /// </summary>
        private string sExportSettingsType { get; set; }
        public string ExportSettingsType
        {
            get => sExportSettingsType;
            // Null, empty or whitespace-only values are ignored and the previous type is kept, so
            // assigning "" or "  " leaves "Export" in place.
            set
            {
                if (!String.IsNullOrEmpty(value) && !String.IsNullOrWhiteSpace(value))
                    sExportSettingsType = value;
            }
        }
        /// <summary>
        /// Starts as an empty string, not null; the property passes values through without any
        /// check.
        /// </summary>
        private String sSettingsNeedSave = "";

        public string SettingsNeedSave 
        { 
            get => sSettingsNeedSave; 
            set => sSettingsNeedSave = value; 
        }
        public string sExportImageList { get; set; }

        /// <summary>
        /// The defaults are a JPG at quality 90 inside a 1600 by 1600 box, with filters, EXIF and
        /// alpha on. The sidecar and exclusion codes are 0, and every string starts empty so that
        /// readers need no null checks.
        /// </summary>
        public ExportSettingsParms()
        {
            sExportSettingsType = "Export";
            sSettingsNeedSave = "";
            sImageType = "jpg";
            bUseMaxSize = false;
            bExportOriginal = false;
            bWithFilters = true;
            nJPGQuality = 90;
            bWithExif = true;
            bWithAlphaChannel = true;
            nSizeX = 1600;
            nSizeY = 1600;
            sFileName = "";
            sWatermarkFilter = "";
            nExcludeType = 0;
            sExcludeGroups = "";
            sExcludeVars = "";
            nWithXmpSideCar = 0;
            nWithXmpSideCarOrig = 0;
            bOrigUpdateExif = false;
            sExportImageList = "";
        }
        /// <summary>
        /// Copies all values one by one, writing the private type field directly rather than
        /// through the guarded setter. A null parms throws before anything is copied.
        /// </summary>
        public void CopyExportSettings(ExportSettingsParms parms)
        {
            sExportSettingsType = parms.sExportSettingsType;
            sSettingsNeedSave = parms.sSettingsNeedSave;
            sImageType = parms.sImageType;
            bUseMaxSize = parms.bUseMaxSize;
            bExportOriginal = parms.bExportOriginal;
            bWithFilters = parms.bWithFilters;
            nJPGQuality = parms.nJPGQuality;
            bWithExif = parms.bWithExif;
            bWithAlphaChannel = parms.bWithAlphaChannel;
            nSizeX = parms.nSizeX;
            nSizeY = parms.nSizeY;
            sFileName = parms.sFileName;
            sWatermarkFilter = parms.sWatermarkFilter;
            nExcludeType = parms.nExcludeType;
            sExcludeGroups = parms.sExcludeGroups;
            sExcludeVars = parms.sExcludeVars;
            nWithXmpSideCar = parms.nWithXmpSideCar;
            nWithXmpSideCarOrig = parms.nWithXmpSideCarOrig;
            bOrigUpdateExif = parms.bOrigUpdateExif;
            sExportImageList= parms.sExportImageList;
        }

        /// <summary>
        /// One entry of a resolution picker: the enum kind, the pixel value that goes with it, the
        /// text shown and, for the custom entry only, an editable value.
        /// </summary>
        public class ResolutionComboboxItem : INotifyPropertyChanged
        {
            private string _sCustomVal;

            public enum ResolutionType { ResolutionTypeThumbnail, ResoutionType800, ResoutionType1024, ResolutionType1600, ResolutionType2048, ResolutionType4000, ResolutionTypeOrigSize, ResolutionTypeEnterCustom }
            public ResolutionType m_nResolutionType { get; set; }
            public int m_nResolution { get; set; }
            public string sContent { get; set; }
            public bool Visible { get; set; }
            public string sCustomVal
            {
                get => _sCustomVal;
                set => SetField("sCustomVal", ref _sCustomVal, value);
            }
            /// <summary>
            /// The preset labels replace "%d" in the localized max-size text with the pixel count.
            /// They then append the localized megapixel text, with two leading spaces and its "%s"
            /// filled in. For example, ResoutionType1024 gives the max-size text with "1024",
            /// followed by the megapixel text with "0.75".
            /// </summary>
            public ResolutionComboboxItem(ResolutionType type, int nCustomResolution = -1)
            {
                m_nResolutionType = type;
                string sMaxSize = SLLocalizer.GetLocalized("MCEMAIL_MAX_SIZE");
                string sMPxl = "  " + SLLocalizer.GetLocalized("MCEMAIL_MEGAPIXELS");
                switch (type)
                {
                    case ResolutionType.ResolutionTypeThumbnail:
                        m_nResolution = 160;
                        sContent = SLLocalizer.GetLocalized("THUMBNAILS");
                        break;
                    case ResolutionType.ResoutionType800:
                        m_nResolution = 800;
                        sContent = sMaxSize.Replace("%d", "800  ") + sMPxl.Replace("%s", "0.5");
                        break;
                    case ResolutionType.ResoutionType1024:
                        m_nResolution = 1024;
                        sContent = sMaxSize.Replace("%d", "1024") + sMPxl.Replace("%s", "0.75");
                        break;
                    case ResolutionType.ResolutionType1600:
                        m_nResolution = 1600; //1.600
                        sContent = sMaxSize.Replace("%d", "1600") + sMPxl.Replace("%s", "2");
                        break;
                    case ResolutionType.ResolutionType2048:
                        m_nResolution = 2048;
                        sContent = sMaxSize.Replace("%d", "2048") + sMPxl.Replace("%s", "3");
                        break;
                    case ResolutionType.ResolutionType4000:
                        m_nResolution = 4000;
                        sContent = sMaxSize.Replace("%d", "4000") + sMPxl.Replace("%s", "12");
                        break;
                    // The original-size entry uses 5000 as its resolution value, the same number
                    // the custom entry starts with.
                    case ResolutionType.ResolutionTypeOrigSize:
                        m_nResolution = 5000;
                        sContent = SLLocalizer.GetLocalized("COMMON_ORIGINAL_SIZE");
                        break;
                    // Any enum value not listed above also lands here. Only this branch sets
                    // Visible to true and gives sCustomVal a value ("5000"); the other entries
                    // keep Visible false and sCustomVal null.
                    case ResolutionType.ResolutionTypeEnterCustom:
                    default:
                        m_nResolution = 5000;
                        sContent = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mcExport_UserDefined").ToString();
                        // Raises PropertyChanged during construction, but no handler can be
                        // attached yet, so only the stored value matters here.
                        sCustomVal = m_nResolution.ToString();
                        Visible = true;
                        break;
                }
            }
            /// <summary>
            /// Uses object.Equals to compare the values, so assigning equal text again changes
            /// nothing and raises no event.
            /// </summary>
            protected void SetField<T>(string propertyName, ref T backingField, T value)
            {
                if (Equals(backingField, value)) return;
                backingField = value; OnPropertyChanged(propertyName);
            }
            /// <summary>
            /// The null-conditional call means raising the event with no subscribers is a no-op
            /// rather than an exception.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged; private void OnPropertyChanged(string propertyname) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
    }
}
