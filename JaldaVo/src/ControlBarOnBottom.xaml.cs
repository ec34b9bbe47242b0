/*
 * Implements a bottom toolbar for an image browser. Button clicks go out as named string commands
 * through actH.Perform, and the control reads thumbnail count, selection count and user flags back
 * through actH getters to decide which buttons are shown and enabled. DisplayMode and TimeLineMode
 * switch whole button groups on and off. A settings popup loads its values with "GetSettingsInfo"
 * when it opens and copies Settings into SettingsSave so Cancel can restore them. Each edit is
 * then rebuilt into an XML attribute string and sent with "SetSettingsInfo". While the size text
 * box has focus, a three-second DispatcherTimer copies its text into the slider.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;


using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml;
using System.Net.Http;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    public partial class ControlBarOnBottom : UserControl
    {
        public enum Display { ImageArchive, DetailView };
        /// <summary>
        /// Created before InitializeComponent so that it is already non-null when any handler
        /// raised while the XAML loads calls Perform.
        /// </summary>
        public SLAction actH;

        /// <summary>
        /// Raised by OnCropClicked with EventArgs.Empty; the crop button sends no actH command of
        /// its own, so the subscriber handles cropping.
        /// </summary>
        public event EventHandler ShowCropPressed;
        /// <summary>
        /// Set from outside the control. PopupOpened reads it right after performing
        /// "GetCurrentDirName", so it holds whatever value has been assigned by the time that call
        /// returns.
        /// </summary>
        public string CurrentDirName { get; set; }
        /// <summary>
        /// Makes the first UpdateButtons call the only one that reads user flags and collapses
        /// buttons; flags that change later are not picked up.
        /// </summary>
        bool _bUserInitialized = false;

        #region User Flags
        /// <summary>
        /// Cached on the first UpdateButtons call from GetUserFlags with arguments 5, 3 and 4
        /// respectively, then reused for every later enable decision.
        /// </summary>
        private bool _bDeleteAllowed;
        private bool _bDescriptorsAllowed;
        private bool _bFiltersAllowed;

        #endregion
        public ControlBarOnBottom()
        {
            actH = new SLAction(this);
            InitializeComponent();

            // The popup binds to the current Settings object; OnCancel replaces that object and
            // therefore sets this again.
            IASettings.DataContext = Settings;

            // Ticks every three seconds, but only between SizeValue gaining focus (Start) and
            // losing it (Stop).
            dispatcherTimer.Tick += new EventHandler(Update_Settings_onTimer);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            // Set default values.
            System.Windows.DpiScale dpiInfo = VisualTreeHelper.GetDpi(this);
            slider.Maximum = 900.0 * dpiInfo.DpiScaleY;
            slider.Minimum = 70.0 * dpiInfo.DpiScaleY;
            slider.SmallChange = 10.0 * dpiInfo.DpiScaleY;
            slider.LargeChange = 30.0 * dpiInfo.DpiScaleY;
        }

        /// <summary>
        /// Refreshes button visibility and enabled state from the host. Call it whenever the
        /// thumbnail set or the selection changes, because every enable decision is recomputed from
        /// fresh counts.
        /// </summary>
        public void UpdateButtons()
        {
            int count = actH.GetIntValue(SLRoutedEventCommands.GetThumbnailsCount, 0);

            if (!_bUserInitialized)
            {
                _bUserInitialized = true;

                _bDeleteAllowed = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 5);
                _bDescriptorsAllowed = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 3);
                _bFiltersAllowed = actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, 4);

                // Visibility is changed only here and only to Collapsed, so a denied feature stays
                // hidden for the control's lifetime.
                if (!_bDeleteAllowed)
                {
                    DeleteBtn.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (!_bDescriptorsAllowed)
                {
                    RatingControl.Visibility = System.Windows.Visibility.Collapsed;
                    RatingControl_Separator.Visibility = System.Windows.Visibility.Collapsed;
                    Markers.Visibility = System.Windows.Visibility.Collapsed;
                    // The marker separator sits beside both groups, so it is collapsed only when
                    // the descriptor controls and the delete button are both hidden.
                    if (!_bDeleteAllowed)
                    {
                        Markers_Separator.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                if (!_bFiltersAllowed)
                {
                    rotLeft.Visibility = System.Windows.Visibility.Collapsed;
                    rotRight.Visibility = System.Windows.Visibility.Collapsed;
                    rotMirror.Visibility = System.Windows.Visibility.Collapsed;
                    Rotate_Separator.Visibility = System.Windows.Visibility.Collapsed;
                    RedEye.Visibility = System.Windows.Visibility.Collapsed;
                    Crop.Visibility = System.Windows.Visibility.Collapsed;
                    Crop_Separator.Visibility = System.Windows.Visibility.Collapsed;

                }
            }

            // Set on every call, independent of counts, so markers stay usable even when no
            // thumbnails are shown.
            Markers.IsEnabled = _bDescriptorsAllowed;

            // With no thumbnails everything is disabled. Detail view buttons are switched back on
            // when a filtered display is active, so a filter that matches zero images still leaves
            // detail view reachable.
            if (count < 1)
            {
                DetailViewBtns.IsEnabled = false;
                ImageViewer.IsEnabled = false;
                SlideShow.IsEnabled = false;

                rotLeft.IsEnabled = false;
                rotRight.IsEnabled = false;
                rotMirror.IsEnabled = false;
                RatingControl.IsEnabled = false;
                Crop.IsEnabled = false;
                RedEye.IsEnabled = false;
                DeleteBtn.IsEnabled = false;

                bool bFilteredImages = actH.GetBoolValue(SLRoutedEventCommands.IsFilteredImagesDisplay, 0);
                if (bFilteredImages == true)
                {
                    DetailViewBtns.IsEnabled = true;
                }
            }
            else
            {
                DetailViewBtns.IsEnabled = true;
                ImageViewer.IsEnabled = true;
                SlideShow.IsEnabled = true;

                // Editing buttons need both a selection and their own user flag; with thumbnails
                // but nothing selected they are all disabled.
                int selcount = actH.GetIntValue(SLRoutedEventCommands.GetSelectionCount, 0);
                if (selcount > 0)
                {
                    rotLeft.IsEnabled = _bFiltersAllowed;
                    rotRight.IsEnabled = _bFiltersAllowed;
                    rotMirror.IsEnabled = _bFiltersAllowed;
                    RatingControl.IsEnabled = _bDescriptorsAllowed;
                    Crop.IsEnabled = _bFiltersAllowed;
                    RedEye.IsEnabled = _bFiltersAllowed;
                    DeleteBtn.IsEnabled = _bDeleteAllowed;
                }
                else
                {
                    rotLeft.IsEnabled = false;
                    rotRight.IsEnabled = false;
                    rotMirror.IsEnabled = false;
                    RatingControl.IsEnabled = false;
                    Crop.IsEnabled = false;
                    RedEye.IsEnabled = false;
                    DeleteBtn.IsEnabled = false;
                }

                // Reached only when at least one thumbnail exists, including a selection count of
                // 0, so the rating menu can reflect an empty selection.
                RatingControl.UpdateMenu(selcount);
            }
        }

        private Display _DisplayMode;
        /// <summary>
        /// The setter applies visibility for the requested mode first and stores the value last.
        /// The getter returns the last mode set, even if TimeLineMode has since hidden parts of the
        /// bar.
        /// </summary>
        public Display DisplayMode
        {
            set
            {
                // Markers and rating controls appear in both modes only when the product check
                // passes; otherwise they are collapsed regardless of mode.
                Visibility MarkerVisibility = MainView.IsMinProduct(MainView.Product.StudioLinePhotoClassic) ? Visibility.Visible : Visibility.Collapsed;
                switch (value)
                {
                    case Display.ImageArchive:
                        DetailViewBtns.Visibility = System.Windows.Visibility.Visible;
                        Descriptors.Visibility = System.Windows.Visibility.Visible;

                        Markers.Visibility = MarkerVisibility;
                        RatingControl_Separator.Visibility = MarkerVisibility;
                        RatingControl.Visibility = MarkerVisibility;

                        ThumbsizeSlider.Visibility = System.Windows.Visibility.Visible;
                        DetailViewCtrl.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case Display.DetailView:
                        DetailViewBtns.Visibility = System.Windows.Visibility.Visible;
                        Descriptors.Visibility = System.Windows.Visibility.Collapsed;
                        Markers.Visibility = MarkerVisibility;
                        RatingControl_Separator.Visibility = MarkerVisibility;
                        RatingControl.Visibility = MarkerVisibility;

                        // In detail view the thumbnail-size slider is collapsed, which also stops
                        // slider_ValueChanged from sending commands because it checks IsVisible.
                        ThumbsizeSlider.Visibility = System.Windows.Visibility.Collapsed;
                        DetailViewCtrl.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                _DisplayMode = value;
            }

            get
            {
                return _DisplayMode;
            }
        }

        /// <summary>
        /// Write-only. The four accepted values are listed below, and any other value leaves the
        /// bar unchanged. Values 0 and 1 hide the buttons and collapse the slider without touching
        /// DisplayMode; -1 and 2 show the buttons and force ImageArchive mode.
        /// </summary>
        public int TimeLineMode
        {
            set
            {
                switch (value)
                {
                    // full screen time line -1
                    // normal time line       0
                    // expanded time line     1
                    // hidden time line       2

                    case -1:
                        Buttons.Visibility = Visibility.Visible;
                        DisplayMode = Display.ImageArchive;
                        break;

                    case 0:
                    case 1:
                        // Hidden keeps the buttons' layout space, unlike the Collapsed used for
                        // the slider.
                        Buttons.Visibility = Visibility.Hidden;
                        ThumbsizeSlider.Visibility = Visibility.Collapsed;
                        break;

                    case 2:
                        Buttons.Visibility = Visibility.Visible;
                        DisplayMode = Display.ImageArchive;
                        break;

                }
            }
        }
        /// <summary>
        /// Re-runs the DisplayMode setter with the stored mode, which re-evaluates the product
        /// check and restores visibility that TimeLineMode 0 or 1 changed.
        /// </summary>
        public void UpdateDisplayMode()
        {
            DisplayMode = _DisplayMode;
        }

        public enum DetailMode { Before, Split, Edited };
        /// <summary>
        /// Makes the three toggle buttons act as one exclusive choice. Callers can use it to sync
        /// the UI without sending a command; an unknown value changes nothing.
        /// </summary>
        public void SetDetailMode(DetailMode mode)
        {
            switch (mode)
            {
                case DetailMode.Before:
                    DetailViewBefore.IsChecked = true;
                    DetailViewSplit.IsChecked = false;
                    DetailViewEdited.IsChecked = false;
                    break;
                case DetailMode.Split:
                    DetailViewBefore.IsChecked = false;
                    DetailViewSplit.IsChecked = true;
                    DetailViewEdited.IsChecked = false;
                    break;
                case DetailMode.Edited:
                    DetailViewBefore.IsChecked = false;
                    DetailViewSplit.IsChecked = false;
                    DetailViewEdited.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        public enum DetailLayout { Left, Bottom, Right };
        /// <summary>
        /// Same exclusive-toggle logic as SetDetailMode, applied to the thumbnail list position
        /// buttons.
        /// </summary>
        public void SetDetailLayout(DetailLayout thumbs)
        {
            switch (thumbs)
            {
                case DetailLayout.Left:
                    DetailViewListLeft.IsChecked = true;
                    DetailViewListBottom.IsChecked = false;
                    DetailViewListRight.IsChecked = false;
                    break;
                case DetailLayout.Bottom:
                    DetailViewListLeft.IsChecked = false;
                    DetailViewListBottom.IsChecked = true;
                    DetailViewListRight.IsChecked = false;
                    break;
                case DetailLayout.Right:
                    DetailViewListLeft.IsChecked = false;
                    DetailViewListBottom.IsChecked = false;
                    DetailViewListRight.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the new thumbnail size only while AllowNotify is true and the slider is visible,
        /// so code can set slider.Value without echoing a command back.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (AllowNotify)
            {
                if (ThumbsizeSlider.IsVisible)
                {
                    actH.Perform("ThumbsSlider", e.NewValue.ToString());
                }
            }
        }
        private void OnCropClicked(object sender, RoutedEventArgs e)
        {
            if (this.ShowCropPressed != null)
            {
                ShowCropPressed(this, EventArgs.Empty);
            }
        }
        private void RotateRight(object sender, RoutedEventArgs e)
        {
            actH.Perform("RotateRight", null);
        }
        private void RotateLeft(object sender, RoutedEventArgs e)
        {
            actH.Perform("RotateLeft", null);
        }

        private void FlipHorizontal(object sender, RoutedEventArgs e)
        {
            actH.Perform("FlipHorizontal", null);
        }

        private void Redeye(object sender, RoutedEventArgs e)
        {
            actH.Perform("Redeye", null);
        }

        private void HideShowDescriptions(object sender, RoutedEventArgs e)
        {
            actH.Perform("ToggleDescriptorsVisible", null);
        }

        private void RatingModified(object sender, MouseButtonEventArgs e)
        {
            actH.Perform("RatingChanged", RatingControl.Stars.ToString());
        }

        private string CalcElementPointString(object s)
        {
            Button button = s as Button;
            System.Windows.Point l = button.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Point p = this.PointFromScreen(l);
            l = button.PointToScreen(new System.Windows.Point(button.ActualWidth, button.ActualHeight));
            System.Windows.Point p2 = this.PointFromScreen(l);
            return "@" + p.X.ToString(CultureInfo.InvariantCulture) + "," +
                                    p.Y.ToString(CultureInfo.InvariantCulture) + "," + p2.X.ToString(CultureInfo.InvariantCulture) + "," + p2.Y.ToString(CultureInfo.InvariantCulture);
        }

        private void ShowMarkerMenu(object sender, RoutedEventArgs e)
        {
            System.Windows.Point l = (sender as Button).PointToScreen(new System.Windows.Point(0, 0));
            actH.Perform("ShowMarkerMenu", "@" +
                l.X.ToString(CultureInfo.InvariantCulture) + "," +
                l.Y.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Same screen-position format as ShowMarkerMenu, sent with the filter menu command.
        /// </summary>
        private void ShowFilterMenu(object sender, RoutedEventArgs e)
        {
            System.Windows.Point l = (sender as Button).PointToScreen(new System.Windows.Point(0, 0));
            actH.Perform("ShowFilterMenu", "@" +
                l.X.ToString(CultureInfo.InvariantCulture) + "," +
                l.Y.ToString(CultureInfo.InvariantCulture));
        }

        private void ShowImageViewer(object sender, RoutedEventArgs e)
        {
            actH.Perform("ImagePreview", null);
        }

        private void ShowSlideShow(object sender, RoutedEventArgs e)
        {
            // Starts the slideshow through the "Welcome" command with "Slideshow" as its argument,
            // not through a command of its own.
            actH.Perform("Welcome", "Slideshow");
        }

        private void DeleteSelection(object sender, RoutedEventArgs e)
        {
            Mailing wnd = new Mailing();
            actH.Perform("DeleteSelectedImages", null);
        }

        /// <summary>
        /// Each detail handler sends the command first, then updates the toggles locally so the
        /// checked state matches the mode just requested.
        /// </summary>
        private void DetailViewMode_Before(object sender, RoutedEventArgs e)
        {
            actH.Perform("DetailViewMode", "Before");
            SetDetailMode(DetailMode.Before);
        }
        private void DetailViewMode_Split(object sender, RoutedEventArgs e)
        {
            actH.Perform("DetailViewMode", "Split");
            SetDetailMode(DetailMode.Split);
        }
        private void DetailViewMode_Edited(object sender, RoutedEventArgs e)
        {
            actH.Perform("DetailViewMode", "Edited");
            SetDetailMode(DetailMode.Edited);
        }
        private void DetailViewList_Left(object sender, RoutedEventArgs e)
        {
            actH.Perform("DetailViewLayout", "Left");
            SetDetailLayout(DetailLayout.Left);
        }
        private void DetailViewList_Bottom(object sender, RoutedEventArgs e)
        {
            actH.Perform("DetailViewLayout", "Bottom");
            SetDetailLayout(DetailLayout.Bottom);
        }
        private void DetailViewList_Right(object sender, RoutedEventArgs e)
        {
            actH.Perform("DetailViewLayout", "Right");
            SetDetailLayout(DetailLayout.Right);
        }

        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Public switch read only by slider_ValueChanged; OnValueChanged sends "ThumbsSlider"
        /// without checking it.
        /// </summary>
        public bool AllowNotify = true;

        /// <summary>
        /// Settings is the live object bound to the popup. SettingsSave is the copy taken when the
        /// popup opens and restored by OnCancel.
        /// </summary>
        public IASettingsData Settings = new IASettingsData();
        public IASettingsData SettingsStart = new IASettingsData();
        public IASettingsData SettingsSave = new IASettingsData();
        /// <summary>
        /// Rebuilds the complete settings message from the popup controls and Settings and sends it
        /// as one XML string. It is called after every edit, so the host always receives full
        /// state, not a delta.
        /// </summary>
        private void UpdateSettings(bool fromOK = false)
        {
            // HACK: Method being called before UI fully initialized to 
            // update settings. 
            if (deltaX == null || deltaY == null || Titles == null)
            {
                // The named popup controls are null until InitializeComponent has created them;
                // returning here avoids sending a message built from missing values.
                return;
            }

            // Any exception while building or sending is swallowed, in which case no
            // "SetSettingsInfo" command goes out for that edit.
            try
            {
                XmlDocument settingsXml = new XmlDocument();
                settingsXml.LoadXml("<?xml version=\"1.0\"?><?xml-stylesheet type='text/xml' href='dom.xsl'?><Setting></Setting>");
                settingsXml.DocumentElement.SetAttribute("DeltaX", deltaX.Value.ToString());
                settingsXml.DocumentElement.SetAttribute("DeltaY", deltaY.Value.ToString());

                // Only add attribute when its valid 
                System.Windows.Media.Color c = Settings.ColourSet;
                // A colour with alpha 0 omits all four background attributes, so the message then
                // carries no background colour at all.
                if (c.A != 0)
                {
                    settingsXml.DocumentElement.SetAttribute("Background-red", Settings.ColourSet.R.ToString());
                    settingsXml.DocumentElement.SetAttribute("Background-green", Settings.ColourSet.G.ToString());
                    settingsXml.DocumentElement.SetAttribute("Background-blue", Settings.ColourSet.B.ToString());
                    settingsXml.DocumentElement.SetAttribute("Background-alpha", Settings.ColourSet.A.ToString());
                }

                settingsXml.DocumentElement.SetAttribute("Titles", Titles.IsChecked.ToString());
                // AllSubDirs is written only on the OK path with Take4all checked; live updates
                // from individual edits never include it.
                if (Take4all.IsChecked == true && fromOK == true)
                {
                    settingsXml.DocumentElement.SetAttribute("AllSubDirs", "True");
                }


                settingsXml.DocumentElement.SetAttribute("ThumbSize", SliderSize.Value.ToString());

                settingsXml.DocumentElement.SetAttribute("FontFace", Settings.fontName);
                // fontSize is stored in tenths, so a 12-point choice is sent as "120".
                settingsXml.DocumentElement.SetAttribute("FontSize", Settings.fontSize.ToString());
                // Only add attribute when its valid 
                c = Settings.ColourFontSet;
                if (c.A != 0)
                {
                    settingsXml.DocumentElement.SetAttribute("FontColor-red", Settings.ColourFontSet.R.ToString());
                    settingsXml.DocumentElement.SetAttribute("FontColor-green", Settings.ColourFontSet.G.ToString());
                    settingsXml.DocumentElement.SetAttribute("FontColor-blue", Settings.ColourFontSet.B.ToString());
                    settingsXml.DocumentElement.SetAttribute("FontColor-alpha", Settings.ColourFontSet.A.ToString());
                }
                // The message is the XML document's serialized text, including the declaration and
                // the stylesheet processing instruction.
                actH.Perform("SetSettingsInfo", settingsXml.InnerXml);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles the size slider in the popup. It sends the thumbnail size directly, with no
        /// AllowNotify or visibility check, then sends the full settings message.
        /// </summary>
        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            actH.Perform("ThumbsSlider", e.NewValue.ToString());
            UpdateSettings();
        }
        /// <summary>
        /// Copies an object by binary-serializing it to memory and deserializing it back, so T and
        /// everything it references must be marked serializable. The stream position is reset to 0
        /// so deserialization reads from the start.
        /// </summary>
        public static T DeepClone<T>(T from)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, from);
                memoryStream.Position = 0;
                return (T)binaryFormatter.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Prepares the popup on each opening. It requests settings from the host first, then
        /// copies Settings into the controls, fills the header and finally takes the SettingsSave
        /// snapshot that Cancel restores.
        /// </summary>
        private void PopupOpened(object sender, EventArgs e)
        {
            FontSelector.ItemsSource = Fonts.SystemFontFamilies;

            // A directory ID set through ShowIASettings is sent once as text and then reset to -1,
            // so later openings request settings with an empty name.
            string name = "";
            if (Settings.m_nInitFromDir > -1)
            {
                name = Settings.m_nInitFromDir.ToString();
            }
            Settings.m_nInitFromDir = -1;
            actH.Perform("GetSettingsInfo", name);

            // Selects the font whose Source matches the stored font name; if none matches, the
            // selector keeps its previous selection.
            foreach (System.Windows.Media.FontFamily font in Fonts.SystemFontFamilies)
            {
                if (font.Source == Settings.fontName)
                {
                    FontSelector.SelectedValue = font;
                }
            }

            FontSelector.Items.SortDescriptions.Add(new SortDescription("Source", ListSortDirection.Ascending));

            // Converts tenths back to points for display; for example, 120 shows as "12", and
            // integer division drops any remainder.
            comboTextSize.Text = (Settings.fontSize / 10).ToString();

            SliderSize.Value = Settings.ThumbSize;
            deltaX.Value = Settings.DeltaX;
            deltaY.Value = Settings.DeltaY;
            Titles.IsChecked = Settings.ShowDescritorsName;
            // Keeps the background colour as it was on opening so OnCancel can put it back.
            Settings.InitCol = Settings.ColourSet;
            FontColor.Background = new SolidColorBrush(Settings.ColourFontSet);

            string myName = "";
            actH.Perform("GetCurrentDirName", null);
            myName = CurrentDirName;

            if (!string.IsNullOrWhiteSpace(myName))
            {
                // Long names keep only their tail behind "..."; for a 40-character name,
                // Substring(12, 27) keeps indexes 12 through 38.
                if (myName.Length > 28)
                {
                    string part = myName.Substring(myName.Length - 28, 27);
                    myName = "..." + part;
                }

                // The translated "se.header" string is used as a format pattern, with the
                // directory name as argument {0}.
                HeaderSetting.Text = string.Format(TranslationManager.Instance.Translate("se.header").ToString(), myName);
            }
            // Take4all starts unchecked on every opening, so applying to subdirectories must be
            // chosen each time.
            Take4all.IsChecked = false;
            SettingsSave = Settings.Clone() as IASettingsData;
        }

        /// <summary>
        /// Walks up the logical Parent chain from the clicked element and closes the first Popup it
        /// finds; if there is none, nothing happens.
        /// </summary>
        private void OnPopupCloseClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement popupControl = sender as FrameworkElement;
            while (popupControl != null)
            {
                popupControl = popupControl.Parent as FrameworkElement;

                if (popupControl is Popup)
                {
                    (popupControl as Popup).IsOpen = false;
                    break;
                }
            }
        }

        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateSettings();
        }
        /// <summary>
        /// The clicked swatch's own background brush supplies the colour, so each colour button's
        /// Background must be a SolidColorBrush.
        /// </summary>
        private void ClourBtnClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.SolidColorBrush x = (sender as Button).Background as System.Windows.Media.SolidColorBrush;
            Settings.ColourSet = x.Color;
            UpdateSettings();
        }

        private void OnTitlesClicked(object sender, RoutedEventArgs e)
        {
            UpdateSettings();
        }

        /// <summary>
        /// Passes true so that AllSubDirs can be included, then closes the popup the button sits
        /// in.
        /// </summary>
        private void OnOK(object sender, RoutedEventArgs e)
        {
            UpdateSettings(true);
            OnPopupCloseClick(sender, e);
        }
        /// <summary>
        /// Puts the controls and colour back to their values from opening, replaces Settings with a
        /// copy of the snapshot and sends that state again before closing.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.deltaX.Value = Settings.DeltaX;
            this.deltaY.Value = Settings.DeltaY;
            Settings.ColourSet = Settings.InitCol;
            Titles.IsChecked = Settings.ShowDescritorsName;
            // The field is replaced rather than edited, so the DataContext set in the constructor
            // is pointed at the new object as well.
            Settings = SettingsSave.Clone() as IASettingsData;
            IASettings.DataContext = Settings;
            UpdateSettings();

            OnPopupCloseClick(sender, e);
        }

        /// <summary>
        /// Stores the directory ID for the next PopupOpened to send, then checks the DBSettings
        /// toggle.
        /// </summary>
        public void ShowIASettings(int nInitialDirID = -1)
        {
            Settings.m_nInitFromDir = nInitialDirID;
            DBSettings.IsChecked = true;
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void SelectAll_Text(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        // Select all text in a TextBox when user tabs to it.
        private void SelectAll_Text(object sender, RoutedEventArgs e)
        {
            // Uses OriginalSource, so it acts on the TextBox that actually received focus even
            // when the event bubbles from a container.
            TextBox cBox = e.OriginalSource as TextBox;
            if (cBox != null)
            {
                Keyboard.Focus(cBox);
                cBox.SelectAll();
            }
        }

        // Selects all text on a triple click and focuses the TextBox on the first click.
        private void TextBox_SelectivlyIgnoreMousButton(object sender, MouseButtonEventArgs e)
        {
            // A triple click selects everything. Otherwise, the first click on an unfocused
            // TextBox only focuses it and is marked handled, so default mouse handling does not
            // place the caret and undo the select-all done on focus.
            if (e.ClickCount == 3)
            {
                ((System.Windows.Controls.TextBox)sender).SelectAll();
                return;
            }
            DependencyObject dep = e.OriginalSource as UIElement;
            while ((dep != null) && !(dep is System.Windows.Controls.TextBox))
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            if (dep != null && dep is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)dep;
                if (!tb.IsKeyboardFocusWithin)
                {
                    tb.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Parses SizeValue as Int16; for example, "250" sets the slider to 250, and the slider
        /// keeps the value within its minimum and maximum. Non-numeric text, or values outside
        /// Int16 range, throw and are ignored, leaving the slider unchanged.
        /// </summary>
        private void Update_Settings_onTimer(object sender, EventArgs e)
        {
            try
            {
                slider.Value = Convert.ToInt16(SizeValue.Text);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the text, then starts polling so typed sizes reach the slider every three
        /// seconds until focus leaves.
        /// </summary>
        private void SizeValue_GotFokus(object sender, RoutedEventArgs e)
        {
            SelectAll_Text(sender, e);
            dispatcherTimer.Start();
        }

        private void SizeValue_LostFocus(object sender, RoutedEventArgs e)
        {
            dispatcherTimer.Stop();
        }

        private void PreformDebugCrash(object sender, RoutedEventArgs e)
        {
            actH.Perform("DebugOrWait", null);
        }
        /// <summary>
        /// A selection change that adds no item, such as clearing the selection, is ignored.
        /// Otherwise the item's text is stored in tenths, so "14" becomes 140.
        /// </summary>
        private void comboTextSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            String strS = (e.AddedItems[0] as ComboBoxItem).Content.ToString();
            Settings.fontSize = Convert.ToInt16(strS) * 10;
            UpdateSettings();
        }
        private void comboTextSize_KeyUp(object sender, KeyEventArgs e)
        {

        }
        /// <summary>
        /// Besides storing the font colour, shows the chosen brush on the FontColor toggle and
        /// unchecks it.
        /// </summary>
        private void ClourFontBtnClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.SolidColorBrush x = (sender as Button).Background as System.Windows.Media.SolidColorBrush;
            Settings.ColourFontSet = x.Color;
            FontColor.Background = x;
            FontColor.IsChecked = false;
            UpdateSettings();
        }

        /// <summary>
        /// Takes the first added item as a FontFamily and stores its Source, the same string
        /// PopupOpened compares against when it reselects the font.
        /// </summary>
        private void Font_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Media.FontFamily font = (System.Windows.Media.FontFamily)e.AddedItems[0];

            Settings.fontName = font.Source;
            UpdateSettings();
        }
    }
}
