/*
 * Keeps the main view's panels and text toolbar in step with state passed in from outside, and
 * turns user clicks into named string commands sent through actH.Perform. UpdateTextEditorToolbar
 * parses font XML into _TextEdit and copies its fields onto the combo boxes and toggle buttons.
 * The Text* click handlers then read _TextEdit and send commands such as "Bold=TRUE" or
 * "Alignment=LEFT". The font list is filled from the newline-separated InstalledFontNames, which
 * is requested through "GetInstalledFontNames" when it is blank. The product section keeps a
 * static tier and version string: SetProduct sets them and shows or hides feature controls,
 * IsMinProduct ranks tiers, and GetVersion and VersionIsBeta split the dotted version text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Xml;
using System.Windows.Markup;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Maps the numeric codes onto BottomBar's enums. For example, (1, 2) gives the Split
        /// detail mode and the Right layout. The two switches are independent: a code outside 0–2
        /// leaves that one setting unchanged, while the other code is still applied.
        /// </summary>
        public void UpdateDetailViewMode(int nViewMode, int nScreenLayout)
        {
            switch (nViewMode)
            {
                case 0:
                    BottomBar.SetDetailMode(ControlBarOnBottom.DetailMode.Before);
                    break;

                case 1:
                    BottomBar.SetDetailMode(ControlBarOnBottom.DetailMode.Split);
                    break;

                case 2:
                    BottomBar.SetDetailMode(ControlBarOnBottom.DetailMode.Edited);
                    break;
            }
            switch (nScreenLayout)
            {
                case 0:
                    BottomBar.SetDetailLayout(ControlBarOnBottom.DetailLayout.Bottom);
                    break;

                case 1:
                    BottomBar.SetDetailLayout(ControlBarOnBottom.DetailLayout.Left);
                    break;

                case 2:
                    BottomBar.SetDetailLayout(ControlBarOnBottom.DetailLayout.Right);
                    break;
            }
        }

        /// <summary>
        /// The mode number is passed through without any range check here.
        /// </summary>
        public void UpdateTimeLineViewMode(int nViewMode)
        {
                BottomBar.TimeLineMode = nViewMode;
        }

        /// <summary>
        /// Only the first character of sBaseDir picks the scope button, and the match is
        /// case-sensitive: "A…" checks TagScopeAll, "C…" checks TagScopeCurrent. Any other letter,
        /// a null or a blank string leaves both scope buttons as they were. The operator button is
        /// set on every call, whatever sBaseDir holds.
        /// </summary>
        public void UpdateKeywordPane(string sBaseDir, bool bOperatorAND)
        {
            if (!string.IsNullOrWhiteSpace(sBaseDir))
            {
                switch (sBaseDir[0])
                {
                    case 'A':
                        TagScopeAll.IsChecked = true;
                        break;

                    case 'C':
                        TagScopeCurrent.IsChecked = true;
                        break;

                }
            }
            if (bOperatorAND)
            {
                TagOperatorAnd.IsChecked = true;
            }
            else
            {
                TagOperatorOr.IsChecked = true;
            }
        }

        /// <summary>
        /// The full title is always stored in _sTagsListTitle, even when the title bar is hidden;
        /// only the label update is skipped. The label shows the text before the first backslash
        /// and the tooltip shows the whole string. For example, "Places\Europe" gives the label
        /// "Places". A title that starts with a backslash gives an empty label, and a null title
        /// throws at IndexOf when the bar is visible.
        /// </summary>
        public void UpdateKeywordListTitle(string sTitle)
        {
            _sTagsListTitle = sTitle;
            if (TagsListTitleBar.IsVisible)
            {
                if (_sTagsListTitle.IndexOf('\\') < 0)
                {
                    TagsListTitle.Text = _sTagsListTitle;
                }
                else
                {
                    TagsListTitle.Text = _sTagsListTitle.Substring(0, _sTagsListTitle.IndexOf('\\'));
                }
                TagsListTitle.ToolTip = _sTagsListTitle;
            }
        }

        public void UpdateKeywordFilter(string sSearch)
        {
            TagsListFilter.Text = sSearch;
        }

        /// <summary>
        /// The value after "Operator=" is the clicked button's CommandParameter as set in markup. A
        /// sender that is not a ButtonBase makes ctrl null and the interpolation throws.
        /// </summary>
        private void TagOperator_Click(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as ButtonBase;
            actH.Perform("TagProperties", $"Operator={ctrl.CommandParameter}");
        }

        /// <summary>
        /// Same pattern as TagOperator_Click, with the "Scope=" key.
        /// </summary>
        private void TagScope_Click(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as ButtonBase;
            actH.Perform("TagProperties", $"Scope={ctrl.CommandParameter}");
        }

        private void TagSearch_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TagProperties", $"DoSearch");
        }

        /// <summary>
        /// Anything other than Visible, including Hidden, counts as closed, so the click shows the
        /// panel. A visible panel is collapsed.
        /// </summary>
        private void TagsPropertiesMinMax_Click(object sender, RoutedEventArgs e)
        {
            ShowTagsProperties(TagsProperties.Visibility != System.Windows.Visibility.Visible);
        }

        /// <summary>
        /// Besides switching the panel's visibility, this redraws the arrow as a closed triangle in
        /// a 10×8 box; the last point repeats the first to close the outline. When the panel is
        /// shown, the apex (5,1) is at the top. When it is collapsed, the apex (5,8) is at the
        /// bottom. The tooltip text comes from the translation key that matches the next action,
        /// hide or show.
        /// </summary>
        public void ShowTagsProperties(bool bVisible)
        {
            if (bVisible)
            {
                TagsProperties.Visibility = System.Windows.Visibility.Visible;
                // A new PointCollection is built and assigned on each call, so the arrow's Points
                // are replaced as a whole.
                var points = new PointCollection();
                points.Add(new Point(0, 8));
                points.Add(new Point(5, 1));
                points.Add(new Point(10, 8));
                points.Add(new Point(0, 8));
                TagsPropertiesMinMaxArrow.Points = points;
                TagsPropertiesMinMax.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Tab.Keywords.EnhancedHide").ToString();
            }
            else
            {
                TagsProperties.Visibility = System.Windows.Visibility.Collapsed;
                var points = new PointCollection();
                points.Add(new Point(0, 1));
                points.Add(new Point(5, 8));
                points.Add(new Point(10, 1));
                points.Add(new Point(0, 1));
                TagsPropertiesMinMaxArrow.Points = points;
                TagsPropertiesMinMax.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Tab.Keywords.EnhancedShow").ToString();
            }
        }

        /// <summary>
        /// Formats the toolbar color as decimal "R/G/B"; alpha is left out. For example, opaque
        /// blue gives "0/0/255". When ColorIsValid is false, "*" is appended ("0/0/255*"), but the
        /// components are still taken from _TextEdit.Color.
        /// </summary>
        public string GetTextEditorToolbarColor()
        {
            string sRGB = $"{_TextEdit.Color.R}/{_TextEdit.Color.G}/{_TextEdit.Color.B}";
            if (!_TextEdit.ColorIsValid)
            {
                sRGB = sRGB + "*";
            }
            return sRGB;
        }

        /// <summary>
        /// Two flags drive the enable pass at the end. bTextLike is set only when the toolbar is
        /// visible and xmlFont is non-empty. bHasStyles also needs editor="true" on the root
        /// element. So a hidden toolbar or an empty xmlFont disables every text control. In copy
        /// mode the XML is only checked for the editor flag; _TextEdit and the control values keep
        /// their previous state.
        /// </summary>
        public void UpdateTextEditorToolbar(string xmlFont, bool bIsFontPropertyCopyMode)
        {
            bool bTextLike = false;
            bool bHasStyles = false;
            if ((TextEditToolbar.IsVisible) && (!string.IsNullOrEmpty(xmlFont)))
            {
                bTextLike = true;
                // With XmlResolver null on both the reader and the document, DOCTYPE or entity
                // references inside the string are not fetched. Malformed XML throws XmlException
                // out of this method before the enable pass runs.
                XmlTextReader _xmlReader = new XmlTextReader(new StringReader(xmlFont));
                _xmlReader.XmlResolver = null;
                XmlDocument fontXml = new XmlDocument();
                fontXml.XmlResolver = null;
                fontXml.Load(_xmlReader);
                // GetAttribute returns an empty string when the attribute is absent. The
                // comparison is case-sensitive, so "True" does not count.
                if (fontXml.DocumentElement.GetAttribute("editor") == "true")
                {
                    bHasStyles = true;
                }
                if (!bIsFontPropertyCopyMode)
                {
                    // SetFont loads the parsed values into _TextEdit; every control update below
                    // reads them back from there.
                    _TextEdit.SetFont(fontXml);

                    // A font that is not in the list yet is appended, followed by a "-FONT-"
                    // entry, and then the newly appended font is selected.
                    int _index = FindFontInList(_TextEdit.Name);
                    if (_index < 0)
                    {
                        // AddFontToList returns -1 for a blank name, so an empty _TextEdit.Name
                        // clears the selection instead of selecting a row.
                        _index = AddFontToList(ref comboTextFont, _TextEdit.Name);
                        AddFontToList(ref comboTextFont, "-FONT-");
                        comboTextFont.SelectedIndex = _index;
                    }
                    else
                    {
                        comboTextFont.SelectedIndex = _index;
                    }

                    // The matching preset size is selected before Text is written. Writing Text
                    // afterwards makes the box show the exact size even when no preset matched and
                    // the selection was cleared to -1.
                    comboTextSize_UpdateSelection();

                    comboTextSize.Text = _TextEdit.Size.ToString();

                    // When ColorIsValid is false, the swatch shows a diagonal gradient from
                    // top-left to bottom-right (yellow, red, blue, lime green) instead of a solid
                    // color.
                    if (_TextEdit.ColorIsValid == true)
                    {
                        TextColor.Background = new SolidColorBrush(_TextEdit.Color);
                    }
                    else
                    {
                        LinearGradientBrush gradientBrush = new LinearGradientBrush();
                        gradientBrush.StartPoint = new System.Windows.Point(0, 0);
                        gradientBrush.EndPoint = new System.Windows.Point(1, 1);

                        gradientBrush.GradientStops.Add(new GradientStop(Colors.Yellow, 0.0));
                        gradientBrush.GradientStops.Add(new GradientStop(Colors.Red, 0.25));
                        gradientBrush.GradientStops.Add(new GradientStop(Colors.Blue, 0.75));
                        gradientBrush.GradientStops.Add(new GradientStop(Colors.LimeGreen, 1.0));

                        TextColor.Background = gradientBrush;
                    }

                    TextBold.IsChecked = _TextEdit.Bold;
                    TextItalic.IsChecked = _TextEdit.Italic;
                    TextUnderline.IsChecked = _TextEdit.Underline;
                    // Any numbering type other than None shows as checked. TextNumbering_Click
                    // only treats Bullets as on, so clicking while another type is active sends
                    // "Numbering=BULLETS".
                    TextNumbering.IsChecked = (_TextEdit.Numbering != TextEditorToolbar.NumberingType.None);
                    // At most one alignment button ends up checked; an Alignment value outside the
                    // four leaves all of them unchecked.
                    TextAlignLeft.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Left);
                    TextAlignCenter.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Center);
                    TextAlignRight.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Right);
                    TextAlignBlock.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Block);

                    // A disabled link collapses the button. IsChecked is only refreshed in the
                    // enabled branch, so a hidden button keeps its last checked state.
                    if (_TextEdit.LinkIsDisabled == true)
                    {
                        TextLink.IsEnabled = false;
                        TextLink.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TextLink.IsEnabled = true;
                        TextLink.Visibility = Visibility.Visible;
                        TextLink.IsChecked = _TextEdit.Link;
                    }

                    // A valid language sets a matching tooltip and a grey/colour image pair; a key
                    // outside the listed six falls to the "Language.Unknown" tooltip. An invalid
                    // language uses the "Language.Multiple" tooltip with the same X images. New
                    // BitmapImage objects are created from pack URIs on every call.
                    if (_TextEdit.LanguageIsValid == true)
                    {
                        switch (_TextEdit.Language)
                        {
                            case TextEditorToolbar.LanguageKey.DE:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.DE").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-DE-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-DE.png", UriKind.Absolute));
                                break;

                            case TextEditorToolbar.LanguageKey.EN:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.EN").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-EN-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-EN.png", UriKind.Absolute));
                                break;

                            case TextEditorToolbar.LanguageKey.ES:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.ES").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-ES-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-ES.png", UriKind.Absolute));
                                break;

                            case TextEditorToolbar.LanguageKey.FR:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.FR").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-FR-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-FR.png", UriKind.Absolute));
                                break;

                            case TextEditorToolbar.LanguageKey.IT:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.IT").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-IT-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-IT.png", UriKind.Absolute));
                                break;

                            case TextEditorToolbar.LanguageKey.US:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.US").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-US-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-US.png", UriKind.Absolute));
                                break;

                            default:
                                TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.Unknown").ToString();
                                TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-X-grey.png", UriKind.Absolute));
                                TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-X.png", UriKind.Absolute));
                                break;
                        }
                    }
                    else
                    {
                        TextLanguage.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Language.Multiple").ToString();
                        TextLanguage.NormalImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-X-grey.png", UriKind.Absolute));
                        TextLanguage.FocusImage = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/TextEditor/Language-X.png", UriKind.Absolute));
                    }
                }
            }

            // Copy style stays enabled while copy mode is active, even when the current XML has no
            // editor styles, so the button can still be unchecked to send StopTextCopyStyle.
            TextCopyStyle.IsEnabled = bHasStyles || bIsFontPropertyCopyMode;


            comboTextFont.IsEnabled = bTextLike;
            comboTextSize.IsEnabled = bTextLike;
            // Turning off text search stops the editable size box from auto-completing typed
            // digits against the preset items, for example "1" being completed to "10".
            comboTextSize.IsTextSearchEnabled = false;
            TextColor.IsEnabled = bTextLike;
            TextBold.IsEnabled = bTextLike;
            TextItalic.IsEnabled = bTextLike;
            TextUnderline.IsEnabled = bTextLike;
            TextAlignLeft.IsEnabled = bTextLike;
            TextAlignCenter.IsEnabled = bTextLike;
            TextAlignRight.IsEnabled = bTextLike;
            TextAlignBlock.IsEnabled = bTextLike;
            // Numbering and descriptor insertion need editor styles (bHasStyles); the other text
            // controls only need bTextLike.
            TextNumbering.IsEnabled = bHasStyles;
            TextSpellcheck.IsEnabled = bTextLike;
            TextDescriptor.IsEnabled = bHasStyles;
            TextLanguage.IsEnabled = bTextLike;
        }

        /// <summary>
        /// When InstalledFontNames is blank, the names are requested through actH, and the property
        /// is read again right after. If it is still blank, the list stays empty. The list is
        /// always cleared first, which also removes any "-FONT-" entries that
        /// UpdateTextEditorToolbar appended. Blank lines are skipped. An exact, case-sensitive
        /// match to sSelectedFont is selected; with duplicate names the last one wins, and a name
        /// not in the list leaves nothing selected.
        /// </summary>
        public void FillFontList(ref ComboBox fontList, string sSelectedFont)
        {
            if (string.IsNullOrWhiteSpace(InstalledFontNames))
            {
                actH.Perform("GetInstalledFontNames", null);
            }

            fontList.SelectedIndex = -1;
            if (fontList.Items.Count > 0)
            {
                fontList.Items.Clear();
            }

            if (!string.IsNullOrWhiteSpace(InstalledFontNames))
            {
                string[] parts = InstalledFontNames.Split('\n');
                foreach (var name in parts)
                {
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        int nIndex = AddFontToList(ref fontList, name);
                        if (name == sSelectedFont)
                        {
                            fontList.SelectedIndex = nIndex;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the new item's index, or -1 for a null or blank name. Each name is wrapped in a
        /// ComboBoxItem capped at 180×28. If building that item throws, the raw string is added
        /// instead.
        /// </summary>
        private int AddFontToList(ref ComboBox fontList, string strFont)
        {
            int nIndex = -1;
            if ((!string.IsNullOrEmpty(strFont)) && (!string.IsNullOrWhiteSpace(strFont)))
            {
                try
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = strFont;
                    item.MaxWidth = 180;
                    item.MaxHeight = 28;
                    nIndex = fontList.Items.Add(item);
                }
                catch
                {
                    nIndex = fontList.Items.Add(strFont);
                }
            }
            return(nIndex);
        }
        /// <summary>
        /// Linear search over comboTextFont's items only. It compares each item's Content text
        /// exactly and returns the first match's index, or -1 when there is none. Every item is
        /// read as a ComboBoxItem.
        /// </summary>
        private int FindFontInList(string strFont)
        {
            int nFound = -1;
            int nIndex = 0;
            foreach (var font in comboTextFont.Items)
            {
                if ((font as ComboBoxItem).Content.ToString() == strFont)
                {
                    nFound = nIndex;
                    break;
                }
                nIndex++;
            }
            return (nFound);
        }
        /// <summary>
        /// The list is rebuilt each time the drop-down opens, so it reflects the current
        /// InstalledFontNames and preselects _TextEdit.Name.
        /// </summary>
        private void comboTextFont_DropDownOpened(object sender, EventArgs e)
        {
            FillFontList(ref comboTextFont, _TextEdit.Name);
        }
        /// <summary>
        /// The handler reacts only while the drop-down is open and the toolbar is visible.
        /// Selections made by UpdateTextEditorToolbar while the list is closed are therefore
        /// ignored. During FillFontList, which runs while the list is open, the selected name
        /// equals _TextEdit.Name, so the comparison below sends nothing.
        /// </summary>
        private void comboTextFont_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if ((TextEditToolbar.IsVisible == true) && (comboTextFont.IsDropDownOpen == true))
            {
                if (comboTextFont.SelectedItem != null)
                {
                    string newName = Convert.ToString((comboTextFont.SelectedItem as ComboBoxItem).Content);
                    if (newName != _TextEdit.Name)
                    {
                        // _TextEdit.Name is updated before the command is sent, so a repeated
                        // event for the same name sends no second command.
                        _TextEdit.Name = newName;
                        actH.Perform("TextEditorClicked", "Name=" + newName);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the font handler, this sends a command for every selection, even when the size is
        /// unchanged.
        /// </summary>
        private void comboTextSize_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if ((TextEditToolbar.IsVisible == true) && (comboTextSize.IsDropDownOpen == true))
            {
                if (comboTextSize.SelectedItem != null)
                {
                    // ToString on a ComboBoxItem gives "System.Windows.Controls.ComboBoxItem: 12".
                    // Cutting after the colon leaves " 12", and Convert.ToInt32 accepts the
                    // surrounding whitespace and returns 12. Content that is not a whole number
                    // throws FormatException.
                    string newSize = comboTextSize.SelectedItem.ToString();
                    int nPos = newSize.IndexOf(':');
                    if (nPos >= 0)
                    {
                        newSize = newSize.Substring(nPos + 1);
                    }
                    _TextEdit.Size = Convert.ToInt32(newSize);
                    actH.Perform("TextEditorClicked", "Size=" + _TextEdit.Size.ToString());
                }
            }
        }
        /// <summary>
        /// Runs only when Return is pressed. A number that parses directly is used as is; "-14"
        /// becomes 14 through the sign flip below. Otherwise only the digit characters are kept:
        /// "12pt" becomes 12 and "-5x" becomes 5. Text with no digits, such as "abc", keeps the
        /// current size and puts it back into the box. A digit run too long for int makes the
        /// second Convert.ToInt32 throw out of this handler. Zero is accepted as a size.
        /// </summary>
        private void comboTextSize_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((TextEditToolbar.IsVisible == true) && (e.Key == System.Windows.Input.Key.Return))
            {
                int newSize = _TextEdit.Size;
                try
                {
                    newSize = Convert.ToInt32(comboTextSize.Text);
                }
                catch
                {
                    string digits = "";
                    foreach (char c in comboTextSize.Text.ToCharArray())
                    {
                        if ((c >= '0') && (c <= '9'))
                        {
                            digits += c.ToString();
                        }
                    }
                    if (digits.Length > 0)
                    {
                        newSize = Convert.ToInt32(digits);
                    }
                    else
                    {
                        digits = $"{newSize}";
                    }
                    comboTextSize.Text = digits;
                }
                if (newSize < 0)
                {
                    newSize = newSize * (-1);
                }
                // The selection update, the text normalisation and the command happen only when
                // the size actually changed. If it did not, a directly parsed "-12" with a current
                // size of 12 stays in the box as typed.
                if (_TextEdit.Size != newSize)
                {
                    _TextEdit.Size = newSize;
                    comboTextSize_UpdateSelection();
                    comboTextSize.Text = $"{_TextEdit.Size}";
                    actH.Perform("TextEditorClicked", "Size=" + $"{_TextEdit.Size}");
                }
            }
        }
        /// <summary>
        /// Selects the preset whose Content text equals the current size, or clears the selection
        /// to -1 when none matches. The foreach casts every item to ComboBoxItem.
        /// </summary>
        private void comboTextSize_UpdateSelection()
        {
            foreach (ComboBoxItem item in comboTextSize.Items)
            {
                if (item.Content.ToString() == _TextEdit.Size.ToString())
                {
                    comboTextSize.SelectedItem = item;
                    return;
                }
            }
            comboTextSize.SelectedIndex = -1;
        }
        /// <summary>
        /// Sends the current toolbar color, for example "Color=0/0/255", with the "*" suffix when
        /// the color is not valid.
        /// </summary>
        private void TextColor_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Color=" + GetTextEditorToolbarColor());
        }
        /// <summary>
        /// The value sent is the inverse of _TextEdit.Bold, not the button's new IsChecked. The
        /// button's own state is not read here.
        /// </summary>
        private void TextBold_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", _TextEdit.Bold ? "Bold=FALSE" : "Bold=TRUE");
        }
        private void TextItalic_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", _TextEdit.Italic ? "Italic=FALSE" : "Italic=TRUE");
        }
        private void TextUnderline_Click(object sender, RoutedEventArgs e)
        {
            // The command key here is "Underlined", not "Underline".
            actH.Perform("TextEditorClicked", _TextEdit.Underline ? "Underlined=FALSE" : "Underlined=TRUE");
        }
        /// <summary>
        /// Only Bullets counts as on: Bullets sends NONE, and every other type, including None,
        /// sends BULLETS.
        /// </summary>
        private void TextNumbering_Click(object sender, RoutedEventArgs e)
        {
            if (_TextEdit.Numbering == TextEditorToolbar.NumberingType.Bullets)
            {
                actH.Perform("TextEditorClicked", "Numbering=NONE");
            }
            else
            {
                actH.Perform("TextEditorClicked", "Numbering=BULLETS");
            }
        }
        /// <summary>
        /// After the command, IsChecked is set from _TextEdit.Alignment, overriding the toggle the
        /// click just applied. The button then shows whatever alignment _TextEdit holds at that
        /// moment.
        /// </summary>
        private void TextAlignLeft_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Alignment=LEFT");
            TextAlignLeft.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Left);
        }

        private void TextAlignCenter_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Alignment=CENTER");
            TextAlignCenter.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Center);
        }
        private void TextAlignRight_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Alignment=RIGHT");
            TextAlignRight.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Right);
        }
        private void TextAlignBlock_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Alignment=BLOCK");
            TextAlignBlock.IsChecked = (_TextEdit.Alignment == TextEditorToolbar.AlignmentType.Block);
        }
        /// <summary>
        /// "Link" carries no value. The checked state is then set from _TextEdit.Link rather than
        /// left as the click toggled it.
        /// </summary>
        private void TextLink_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Link");
            TextLink.IsChecked = _TextEdit.Link;
        }
        private void TextDescriptor_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "InsertDescriptor");
        }
        private void TextSpellcheck_Click(object sender, RoutedEventArgs e)
        {
            actH.Perform("TextEditorClicked", "Spellcheck");
        }
        /// <summary>
        /// The language code is the clicked button's CommandParameter. TextLanguage is unchecked
        /// afterwards so it does not stay pressed after a choice.
        /// </summary>
        private void TextLanguage_Click(object sender, RoutedEventArgs e)
        {
            ButtonBase ctrl = sender as ButtonBase;
            actH.Perform("TextEditorClicked", $"Language={ctrl.CommandParameter}");
            TextLanguage.IsChecked = false;
        }
        /// <summary>
        /// IsChecked has already been flipped by the click when this runs: checked sends Begin,
        /// unchecked sends Stop.
        /// </summary>
        private void TextCopyStyle_Click(object sender, RoutedEventArgs e)
        {
            if (TextCopyStyle.IsChecked == true)
            {
                actH.Perform("TextEditorClicked", "BeginTextCopyStyle");
            }
            else
            {
                actH.Perform("TextEditorClicked", "StopTextCopyStyle");
            }
        }

        /// <summary>
        /// PageRolloverMode is flipped first, so the command always carries the new state.
        /// </summary>
        private void RolloverMode_Click(object sender, RoutedEventArgs e)
        {
            PageRolloverMode = !PageRolloverMode;
            if (PageRolloverMode)
            {
                actH.Perform("SetRolloverMode", "ON");
            }
            else
            {
                actH.Perform("SetRolloverMode", "OFF");
            }
        }

        /// <summary>
        /// The command value is the button's CommandParameter text; a null parameter throws at
        /// ToString. The alignment toggle is reset so it does not stay pressed.
        /// </summary>
        private void AlignElements_Click(object sender, RoutedEventArgs e)
        {
            ButtonBase ctrl = sender as ButtonBase;
            actH.Perform("AlignPageElements", ctrl.CommandParameter.ToString());
            PE_AlignElements.IsChecked = false;
        }

        /// <summary>
        /// Both the horizontal and the vertical toggles are cleared, whichever one was used.
        /// </summary>
        private void PageAlignment_Click(object sender, RoutedEventArgs e)
        {
            ButtonBase ctrl = sender as ButtonBase;
            actH.Perform("AlignPage", ctrl.CommandParameter.ToString());
            PE_AlignHorizontal.IsChecked = false;
            PE_AlignVertical.IsChecked = false;
        }

        #region Product variations

        /// <summary>
        /// The short code picks the tier, and any code not listed becomes Unknown. Only "PB" starts
        /// timerBasic. An empty ver keeps the stored version, and a null ver throws at Length.
        /// BottomBar is refreshed last, after all visibility changes.
        /// </summary>
        public void SetProduct(string Prod, string ver)
        {
            switch (Prod)
            {
                case "PB":
                    sm_Product = Product.StudioLinePhotoBasic;
                    timerBasic.Start();
                    break;
                case "PC":
                    sm_Product = Product.StudioLinePhotoClassic;
                    break;
                case "PP":
                    sm_Product = Product.StudioLinePhotoPro;
                    break;
                case "W":
                    sm_Product = Product.StudioLineWeb;
                    break;
                default:
                    sm_Product = Product.Unknown;
                    break;
            }
            if (ver.Length > 0)
            {
                sm_Version = ver;
            }
            // Tiers from Classic up get per-feature visibility from actH. Lower or Unknown tiers
            // get the fixed reduced set in the else branch.
            if (IsMinProduct(Product.StudioLinePhotoClassic))
            {
                // Each flag is read from actH by its numeric id and controls only the elements
                // under its own if.
                bool bAllowFeature_Web = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 0);
                bool bAllowFeature_Collagen = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 7);
                bool bAllowFeature_DetailView = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 3);
                bool bAllowFeature_Edit = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 2);
                bool bAllowFeature_DescriptorGroups = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 14);
                bool bAllowFeature_DescriptorTemplates = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 15);
                bool bAllowFeature_FolderDefaults = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 16);
                bool bAllowFeature_Watermarks = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 18);

                bool geotag_feature = true;

                if (bAllowFeature_Web == true)
                {
                    Web.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Web.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (bAllowFeature_Collagen == true)
                {
                    Collagen.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Collagen.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (bAllowFeature_DetailView == true)
                {
                    DetailView.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    DetailView.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (bAllowFeature_Edit == true)
                {
                    TimeTab.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    TimeTab.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (bAllowFeature_DescriptorGroups == true)
                {
                    sep_DesctiptorsGroup.Visibility = System.Windows.Visibility.Visible;
                    m_btnNewGroup.Visibility = System.Windows.Visibility.Visible;
                    m_btnEditGroup.Visibility = System.Windows.Visibility.Visible;
                    m_btnDeleteGroup.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    sep_DesctiptorsGroup.Visibility = System.Windows.Visibility.Collapsed;
                    m_btnNewGroup.Visibility = System.Windows.Visibility.Collapsed;
                    m_btnEditGroup.Visibility = System.Windows.Visibility.Collapsed;
                    m_btnDeleteGroup.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (bAllowFeature_DescriptorTemplates == true)
                {
                    sep_DesctiptorsTemplates.Visibility = System.Windows.Visibility.Visible;
                    m_btnTemplate.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    sep_DesctiptorsTemplates.Visibility = System.Windows.Visibility.Collapsed;
                    m_btnTemplate.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (bAllowFeature_FolderDefaults == true)
                {
                    m_btnFolderDefaults.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_btnFolderDefaults.Visibility = System.Windows.Visibility.Collapsed;
                }

                New_NewWebGallery.Visibility = bAllowFeature_Web == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (bAllowFeature_Watermarks == true)
                {
                    NewWatermarkSeparator.Visibility = System.Windows.Visibility.Visible;
                    NewWatermark.Visibility = System.Windows.Visibility.Visible;
                    NewWatermarkFilter.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    NewWatermarkSeparator.Visibility = System.Windows.Visibility.Collapsed;
                    NewWatermark.Visibility = System.Windows.Visibility.Collapsed;
                    NewWatermarkFilter.Visibility = System.Windows.Visibility.Collapsed;
                }
                Share_NewWebGallery.Visibility = bAllowFeature_Web == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                if (geotag_feature == false)
                {
                    MenuGeo.Visibility = System.Windows.Visibility.Collapsed;
                    GeoExplore.Visibility = System.Windows.Visibility.Collapsed;
                }

                bool bFeature_Flickr = actH.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 24);
                if (bFeature_Flickr == true)
                {
                    ShareFlickr.Visibility = System.Windows.Visibility.Collapsed;
                }

                // The shop panel follows the IsSEVersion query here; in the reduced branch it is
                // always shown.
                if (actH.GetBoolValue(SLRoutedEventCommands.IsSEVersion, 0) == true)
                {
                    ShopPanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ShopPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                // Only the top tier shows these three items. Other tiers in this branch leave
                // their visibility as it already was.
                if (IsMinProduct(Product.StudioLineWeb))
                {
                    NewWebProject.Visibility = System.Windows.Visibility.Visible;
                    NewWebPage.Visibility = System.Windows.Visibility.Visible;
                    NewLayoutTemplate.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                // This fixed set covers the reduced tiers. Web, New_NewWebGallery,
                // Share_NewWebGallery and the geo items are not touched here.
                Collagen.Visibility = System.Windows.Visibility.Collapsed;
                DetailView.Visibility = System.Windows.Visibility.Collapsed;
                TimeTab.Visibility = System.Windows.Visibility.Collapsed;
                sep_DesctiptorsGroup.Visibility = System.Windows.Visibility.Collapsed;
                m_btnNewGroup.Visibility = System.Windows.Visibility.Collapsed;
                m_btnEditGroup.Visibility = System.Windows.Visibility.Collapsed;
                m_btnDeleteGroup.Visibility = System.Windows.Visibility.Collapsed;
                sep_DesctiptorsTemplates.Visibility = System.Windows.Visibility.Collapsed;
                m_btnTemplate.Visibility = System.Windows.Visibility.Collapsed;
                m_btnFolderDefaults.Visibility = System.Windows.Visibility.Collapsed;
                NewWatermarkSeparator.Visibility = System.Windows.Visibility.Collapsed;
                NewWatermark.Visibility = System.Windows.Visibility.Collapsed;
                NewWatermarkFilter.Visibility = System.Windows.Visibility.Collapsed;

                NewWebProject.Visibility = System.Windows.Visibility.Collapsed;
                NewWebPage.Visibility = System.Windows.Visibility.Collapsed;
                NewLayoutTemplate.Visibility = System.Windows.Visibility.Collapsed;

                ShopPanel.Visibility = System.Windows.Visibility.Visible;

                MenuShare.Visibility = System.Windows.Visibility.Collapsed;
                ShareFlickr.Visibility = System.Windows.Visibility.Collapsed;
            }
            m_txtMCEmail.Text = "MediaCenter.ONE";

            BottomBar.UpdateDisplayMode();
        }
        /// <summary>
        /// The tier is static, so every MainView instance shares it.
        /// </summary>
        public static Product GetProduct()
        {
            return (sm_Product);
        }
        /// <summary>
        /// Treats the four tiers in the order the cases list them. A request is met when the
        /// current tier is the same one or a later one. For example, a current third tier passes a
        /// request for the second but fails one for the fourth. Any other requested value returns
        /// false, and a current Unknown tier fails every request.
        /// </summary>
        public static bool IsMinProduct(Product RequiredProduct)
        {
            switch (RequiredProduct)
            {
                case Product.StudioLinePhotoBasic:
                    if ((sm_Product == Product.StudioLinePhotoBasic) ||
                        (sm_Product == Product.StudioLinePhotoClassic) ||
                        (sm_Product == Product.StudioLinePhotoPro) ||
                        (sm_Product == Product.StudioLineWeb))
                    {
                        return (true);
                    }
                    break;

                case Product.StudioLinePhotoClassic:
                    if ((sm_Product == Product.StudioLinePhotoClassic) ||
                        (sm_Product == Product.StudioLinePhotoPro) ||
                        (sm_Product == Product.StudioLineWeb))
                    {
                        return (true);
                    }
                    break;

                case Product.StudioLinePhotoPro:
                    if ((sm_Product == Product.StudioLinePhotoPro) ||
                        (sm_Product == Product.StudioLineWeb))
                    {
                        return (true);
                    }
                    break;

                case Product.StudioLineWeb:
                    if (sm_Product == Product.StudioLineWeb)
                    {
                        return (true);
                    }
                    break;
            }
            return (false);
        }
        public static string GetVersion(bool bWithBuild = false)
        {
            if ((bWithBuild == false) && (VersionIsBeta() == false))
            {
                int nDote = sm_Version.IndexOf('.');
                if (nDote > 0)
                {
                    nDote = sm_Version.IndexOf('.', nDote + 1);
                    if (nDote > 0)
                    {
                        return (sm_Version.Substring(0, nDote));
                    }
                }
            }
            return sm_Version;
        }
        public static bool VersionIsBeta()
        {
            int nDote = sm_Version.IndexOf('.');
            if (nDote > 0)
            {
                nDote = sm_Version.IndexOf('.', nDote + 1);
                if (nDote > 0)
                {
                    nDote = sm_Version.IndexOf('.', nDote + 1);
                    if (nDote > 0)
                    {
                        return (Convert.ToInt32(sm_Version.Substring(nDote + 1)) != 0);
                    }
                }
            }
            return (false);
        }
        /// <summary>
        /// Stores the values in static fields without checking them, so any year, month or day is
        /// accepted as given.
        /// </summary>
        public void SetKeys(string sKeys, int nDemoYear, int nDemoMonth, int nDemoDay)
        {
            sm_Keys = sKeys;
            sm_DemoVear = nDemoYear;
            sm_DemoMonth = nDemoMonth;
            sm_DemoDay = nDemoDay;
        }
        #endregion
    }
}
