/*
 * Builds a clickable map of a page from XML: ShowPage loads the document into theDoc, places a
 * Rectangle on the WebPage canvas for each TABLE and a Border for each BUTTON at its recorded
 * rectangle, styles DrawPrimitive buttons from their parameter strings, overlays RTF text for Text
 * buttons, and lists the shapes under two tree groups. Each shape keeps its ItemId in its ToolTip.
 * Clicking a shape, or picking a table in the tree, calls ShowInfo, which looks that ItemId back
 * up in theDoc and prints the matching XML. ShowPage must run first, because ShowInfo queries the
 * document it stored. The file also holds the export dialog's settings class and the dialog that
 * fills it from radio buttons.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Ink;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Documents;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for EditButtonStorage.xaml
    /// </summary>
    public partial class EditButtonStorage : UserControl
    {
        /// <summary>
        /// Holds the XML last passed to ShowPage; ShowInfo queries this same document on every
        /// click.
        /// </summary>
        XmlDocument theDoc = new XmlDocument();
        public EditButtonStorage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Turns an ItemId into a lookup name: '~' and '-' first become '_', and then every '_'
        /// becomes 'A', so "a~b-c_d" ends as "aAbAcAd".
        /// </summary>
        string MakeValidName(string input)
        {
            // replace the tilde and the minus sign, then the underscore
            string output = input.Replace('~', '_').Replace('-', '_').Replace('_', 'A');
            // return the translated value
            return output;
        }
        /// <summary>
        /// Quotes a string as an XPath literal for the ItemId queries. Without a single quote it is
        /// wrapped in single quotes, and without a double quote it is wrapped in double quotes.
        /// With both, it is split at each single quote into a concat() call, so a'b"c becomes
        /// concat('a',"'",'b"c'). Null is treated as the empty string.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                value = "";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
        /// <summary>
        /// Depth-first search of the visual tree for the first element of type T whose Name equals
        /// childName, checking each node before its children; returns null when nothing matches.
        /// ShowPage uses it to find a Border named after an ItemId.
        /// </summary>
        public static T FindChild<T>(DependencyObject depObj, string childName) where T : DependencyObject
        {
            if (depObj == null) return null;

            // Is this the type and name we're searching for?
            if (depObj is T && ((FrameworkElement)depObj).Name == childName)
            {
                // Yes... then we're done
                return depObj as T;
            }

            // Still not found... Search in the current node's child nodes (recursively)
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); ++i)
            {
                T child = FindChild<T>(VisualTreeHelper.GetChild(depObj, i), childName);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the part between the first and second '=' of the first entry whose trimmed text
        /// starts with theName, or "" when no entry matches. The match is by prefix, not by exact
        /// key.
        /// </summary>
        private string GetValueFromValArray(string theName, string[] valArray)
        {
            for (int i = 0; i < valArray.Length; i++)
            {
                if (valArray[i].Trim().StartsWith(theName))
                {
                    return valArray[i].Split('=')[1];
                }
            }
            return "";
        }
        /// <summary>
        /// Returns half the absolute difference of two channel values, rounded down by the shift.
        /// Adding it to the smaller value gives the midpoint for the middle gradient stop, so from
        /// 10 and to 15 gives 5 &gt;&gt; 1 = 2.
        /// </summary>
        private byte CalcMidColorValue(byte from, byte to)
        {
            if (from > to)
                return System.Convert.ToByte((from - to) >> 1);
            return System.Convert.ToByte((to - from) >> 1);
        }
        /// <summary>
        /// Returns false before drawing anything when the document has no BUTTON element. Otherwise
        /// it draws all tables and buttons, adds the two tree groups to Elements and returns true.
        /// Malformed XML makes LoadXml throw out of this method.
        /// </summary>
        public bool ShowPage(string xml)
        {
            theDoc.LoadXml(xml);
            XmlNode rootNode = theDoc.DocumentElement;
            // Scroll starts at 10 by 10 and only grows: each shape raises it to at least X + width
            // and Y + height, so a shape at X 100 with width 50 makes it at least 150 wide.
            Scroll.Width = 10;
            Scroll.Height = 10;
            // One counter numbers tables and buttons together, which keeps names unique across
            // both kinds: two tables and one button give Table_0, Table_1 and Object_2.
            int theIndex = 0;
            // add elements to the list panel
            TreeViewItem1 tableElements = new TreeViewItem1()
            {
                Header = "Tables",
            };
            TreeViewItem1 elementElements = new TreeViewItem1()
            {
                Header = "Elements",
            };
            if (rootNode.SelectNodes("descendant::BUTTON").Count == 0)
                return false;
            var tables = rootNode.SelectNodes("descendant::TABLE");
            foreach(XmlNode table in tables)
            {
                XmlNode tableRect = table.SelectSingleNode("descendant::RECT");
                Rect theRect = new Rect(new Point(Convert.ToDouble(tableRect["X"].InnerText), Convert.ToDouble(tableRect["Y"].InnerText)), new Size(Convert.ToDouble(tableRect["SizeX"].InnerText), Convert.ToDouble(tableRect["SizeY"].InnerText)));
                Rectangle data = new Rectangle();
                data.Height = theRect.Height;
                data.Width = theRect.Width;
                Canvas.SetTop(data, theRect.Y);
                Canvas.SetLeft(data, theRect.X);

                Scroll.Width = Math.Max(Scroll.Width, data.Width + theRect.X);
                Scroll.Height = Math.Max(Scroll.Height, data.Height + theRect.Y);
                // The ItemId goes into the ToolTip because ShowInfo later reads it back from the
                // clicked element to find this node again.
                data.ToolTip = table.Attributes["ItemId"].Value;
                data.Name = "Table_" + theIndex.ToString();
                data.MouseDown += aRect_MouseDown;
                WebPage.Children.Add(data);
                tableElements.Items.Add(new TreeViewItem1()
                {
                    Header = table.Attributes["ItemId"].Value,
                    index = theIndex++,
                    ID = data.Name,
                    elem = data,
                    
                });
            }
            foreach (XmlNode button in rootNode.SelectNodes("descendant::BUTTON"))
            {
                // Buttons are placed by their IMAGERECT rather than by a RECT.
                XmlNode buttonRect = button.SelectSingleNode("descendant::IMAGERECT");
                Rect theRect = new Rect(new Point(Convert.ToDouble(buttonRect["X"].InnerText), Convert.ToDouble(buttonRect["Y"].InnerText)), new Size(Convert.ToDouble(buttonRect["SizeX"].InnerText), Convert.ToDouble(buttonRect["SizeY"].InnerText)));
                Border data = new Border();
                data.Height = theRect.Height;
                data.Width = theRect.Width;
                Canvas.SetTop(data, theRect.Y);
                Canvas.SetLeft(data, theRect.X);
                data.MouseDown += aRect_MouseDown;
                // Alpha 0 makes fill and outline fully transparent by default, so only the
                // DrawPrimitive parameters below make a button visible. The Border still takes
                // mouse clicks because its background brush is not null.
                data.Background = new SolidColorBrush(Color.FromArgb(0, 250, 250, 250));
                data.BorderBrush = new SolidColorBrush(Color.FromArgb(0, 250, 250, 250));
                Scroll.Width = Math.Max(Scroll.Width, data.Width + theRect.X);
                Scroll.Height = Math.Max(Scroll.Height, data.Height + theRect.Y);
                data.Name = "Object_" + theIndex.ToString();
                string ItemId = button.Attributes["ItemId"].Value;
                data.ToolTip = ItemId;
                try
                {

                    // When a TABLE shares this button's ItemId, the Border named
                    // MakeValidName(ItemId) is moved to the button's position. Any exception
                    // during this lookup or move is swallowed, and the button is still added.
                    XmlNode table = rootNode.SelectSingleNode(string.Format("descendant::TABLE[@ItemId={0}]", XPathLiteral(data.ToolTip as string)));
                    if (table != null)
                    {
                        Border probe = FindChild<Border>(WebPage, MakeValidName(ItemId));
                        Canvas.SetTop(probe, theRect.Y);
                        Canvas.SetLeft(probe, theRect.X);
                    }
                }
                catch (Exception ex)
                {
                }
                // DrawPrimitive buttons read each Parameter child, whose text is a ';'-separated
                // list of key=value pairs such as "BorderSize=2;RoundCornerSize=4". Keys other
                // than the four handled below are ignored.
                if (button["Type"].InnerText == "DrawPrimitive")
                {
                    foreach (System.Xml.XmlNode node in button["DRAWPRIMITIVE"].ChildNodes)
                    {
                        if (node.Name != "Parameter")
                            continue;
                        string[] paramAndValues = node.InnerText.Split(';');
                        foreach (string paramAndValue in paramAndValues)
                        {
                            string[] value = paramAndValue.Split('=');
                            switch (value[0])
                            {
                                case "FillColor":
                                    // A FillColor of -1, or a Transparency of 255, skips the fill
                                    // and keeps the transparent default. Here continue moves on to
                                    // the next pair in the list.
                                    if (value[1] == "-1")
                                        continue;
                                    if (GetValueFromValArray("Transparency", paramAndValues) == "255")
                                        continue;
                                    // FillColor and FillColorTo are integers whose channels are
                                    // read back through ColorUnion's byte fields.
                                    ColorUnion dwFrom = new ColorUnion();
                                    dwFrom.ColorUnionValue = Convert.ToInt32(value[1]);
                                    ColorUnion dwTo = new ColorUnion();
                                    dwTo.ColorUnionValue = Convert.ToInt32(GetValueFromValArray("FillColorTo", paramAndValues));
                                    ColorUnion dwMid = new ColorUnion();
                                    // The middle stop starts at FillColorTo, and each channel is
                                    // the smaller value plus half the channel difference. For red
                                    // with From 200 and To 100 this gives 100 + 50 = 150.
                                    dwMid.ColorUnionValue = dwMid.ColorUnionValue = Convert.ToInt32(GetValueFromValArray("FillColorTo", paramAndValues));
                                    dwMid.m_ucRed = Convert.ToByte(Math.Min(dwFrom.m_ucRed, dwTo.m_ucRed) + CalcMidColorValue(dwFrom.m_ucRed, dwTo.m_ucRed));
                                    dwMid.m_ucGreen = Convert.ToByte(Math.Min(dwFrom.m_ucGreen, dwTo.m_ucGreen) + CalcMidColorValue(dwFrom.m_ucGreen, dwTo.m_ucGreen));
                                    dwMid.m_ucBlue = Convert.ToByte(Math.Min(dwFrom.m_ucBlue, dwTo.m_ucBlue) + CalcMidColorValue(dwFrom.m_ucBlue, dwTo.m_ucBlue));
                                    // Vertical gradient from FillColor at the top, through the
                                    // computed midpoint, to FillColorTo at the bottom.
                                    LinearGradientBrush aBrush = new LinearGradientBrush();

                                    aBrush.StartPoint = new Point(0.5, 0.0);
                                    aBrush.EndPoint = new Point(0.5, 1.0);

                                    // Stored alpha is inverted, so 255 minus it gives WPF opacity:
                                    // a stored 0 is fully opaque and a stored 255 is fully
                                    // transparent.
                                    aBrush.GradientStops.Add(new GradientStop(Color.FromArgb(Convert.ToByte(255 - dwFrom.m_ucAlpha), dwFrom.m_ucRed, dwFrom.m_ucGreen, dwFrom.m_ucBlue), 0.0));
                                    aBrush.GradientStops.Add(new GradientStop(Color.FromArgb(Convert.ToByte(255 - dwMid.m_ucAlpha), dwMid.m_ucRed, dwMid.m_ucGreen, dwMid.m_ucBlue), 0.5));
                                    aBrush.GradientStops.Add(new GradientStop(Color.FromArgb(Convert.ToByte(255 - dwTo.m_ucAlpha), dwTo.m_ucRed, dwTo.m_ucGreen, dwTo.m_ucBlue), 1.0));


                                    data.Background = aBrush;
                                    break;
                                case "BorderColor":
                                    {
                                        ColorUnion dwStroke = new ColorUnion();
                                        dwStroke.ColorUnionValue = Convert.ToInt32(value[1]);
                                        data.BorderBrush = new SolidColorBrush(Color.FromArgb(Convert.ToByte(255 - dwStroke.m_ucAlpha), dwStroke.m_ucRed, dwStroke.m_ucGreen, dwStroke.m_ucBlue));
                                        break;
                                    }
                                case "BorderSize":
                                    {
                                        // BorderSize sets the same thickness on all four sides;
                                        // RoundCornerSize below rounds all four corners alike.
                                        data.BorderThickness = new Thickness(Convert.ToInt32(value[1]));
                                        break;
                                    }
                                case "RoundCornerSize":
                                    {
                                        data.CornerRadius = new CornerRadius(Convert.ToInt32(value[1]));
                                        break;
                                    }

                                default:

                                    break;
                            }
                        }
                    }
                }

                // The button is added to the canvas and the tree whatever its Type, and before any
                // text box. A Text button's RichTextBox is therefore drawn above it.
                WebPage.Children.Add(data);
                elementElements.Items.Add(new TreeViewItem1()
                {
                    Header = ItemId,
                    index = theIndex++,
                    ID = data.Name,
                    elem = data,
                });

                if (button["Type"].InnerText == "Text")
                {
                    // The RTF in Text is turned into bytes with Encoding.Default and loaded into
                    // the selection. If loading fails, the exception is swallowed and the box is
                    // still placed.
                    string w = button["Text"].InnerText;
                    RichTextBox rtb = new RichTextBox();
                    using (System.IO.MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(w)))
                    {
                        try
                        {
                            rtb.Selection.Load(ms, DataFormats.Rtf);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    rtb.Height = theRect.Height;
                    rtb.Width = theRect.Width;
                    // A transparent background lets the button's fill show through the text.
                    rtb.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                    Canvas.SetTop(rtb, theRect.Y);
                    Canvas.SetLeft(rtb, theRect.X);
                    WebPage.Children.Add(rtb);
                    rtb.ToolTip = button.Attributes["ItemId"].Value;
                }
            }
            this.Elements.Items.Add(tableElements);
            this.Elements.Items.Add(elementElements);
            return true;
        }
        private void aRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowInfo(sender);
        }
        /// <summary>
        /// Fills Inhalt with the XML of the TABLE and of the BUTTON whose ItemId equals the
        /// sender's ToolTip; when both exist, both are shown one after the other. A null sender, as
        /// passed for tree items that are not Rectangles, leaves the text unchanged.
        /// </summary>
        private void ShowInfo(object sender)
        {
            if (sender == null)
                return;
            Inhalt.Text = "";
            XmlNode rootNode = theDoc.DocumentElement;
            var border = sender as FrameworkElement;
            XmlNode table = rootNode.SelectSingleNode(string.Format("descendant::TABLE[@ItemId={0}]", XPathLiteral(border.ToolTip as string)));
            if (table != null)
            {
                Inhalt.Text += "Table Element " + table.Attributes["ItemId"].Value + "\n" + table.InnerXml;
            }
            table = rootNode.SelectSingleNode(string.Format("descendant::BUTTON[@ItemId={0}]", XPathLiteral(border.ToolTip as string)));
            if (table != null)
            {
                Inhalt.Text += "Button Element\n" + table.InnerXml;
            }
        }
        /// <summary>
        /// Same depth-first name search as FindChild, recursing into itself.
        /// </summary>
        public static T FindChildC<T>(DependencyObject depObj, string childName) where T : DependencyObject
        {
            if (depObj == null) return null;

            // Is this the type and name we're searching for?
            if (depObj is T && ((FrameworkElement)depObj).Name == childName)
            {
                // Yes... then we're done
                return depObj as T;
            }

            // Still not found... Search in the current node's child nodes (recursively)
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); ++i)
            {
                T child = FindChildC<T>(VisualTreeHelper.GetChild(depObj, i), childName);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }
        /// <summary>
        /// Tree selection highlights table Rectangles only: the new one gets an opaque red stroke,
        /// and the previous one gets a half-transparent black stroke (alpha 128). Button Borders
        /// are not Rectangles, so rect is null for them and ShowInfo returns at once.
        /// </summary>
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue as TreeViewItem1;

            var id = item.ID;
            var rect = item.elem as Rectangle;
            if (rect != null)
                rect.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            var item1 = e.OldValue as TreeViewItem1;
            if (item1 != null)
            {
                var rect1 = item1.elem as Rectangle;
                if (rect1 != null)
                    rect1.Stroke = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            }
            ShowInfo(rect);
            WebPage.FindName(id);
        }
    }
    /// <summary>
    /// Carries data into and out of ExportDescriptors: the caller fills in the counts and folder
    /// facts, and the dialog writes back the chosen mode, format and separator.
    /// </summary>
    public class ExportDescriptorsSettings
    {
        public string _sVariables { get; set; }
        public string _sLocalizedVariables { get; set; }
        public int _nSelectedImages { get; set; }
        public int _nExportDir { get; set; }
        public int _nExportDirImageCount { get; set; }
        public bool _bExportDirHasSubfolders { get; set; }
        public enum ExportMode
        {
            ExportModeSelectedImages = 0,
            ExportModeCurrentDir,
            ExportModeDirWithSubDirs
        };
        public ExportMode _ExportMode { get; set; }
        public enum ExportTo
        {
            ExportToTSV = 0,
            ExportToCSV,
            ExportToTextList,
            ExportToText,
            ExportToXML
        };
        public ExportTo _ExportTo { get; set; }
        public char _cFieldSep { get; set; }
        public ExportDescriptorsSettings()
        {
            _sVariables = "";
            _sLocalizedVariables = "";
            _nSelectedImages = 0;
            // -1 means there is no folder to export, and the dialog then hides both folder
            // options.
            _nExportDir = -1;
            _nExportDirImageCount = 0;
            _bExportDirHasSubfolders = false;
            _ExportMode = ExportMode.ExportModeCurrentDir;
            _ExportTo = ExportTo.ExportToText;
            // ';' is the default; a space tells the dialog to pick a separator from the current
            // culture instead.
            _cFieldSep = ';';
        }
    };
    public partial class ExportDescriptors : MahApps.Metro.Controls.MetroWindow
    {
        ExportDescriptorsSettings myExportDescriptorsSettings;
        public ExportDescriptorsSettings DlgExportDescriptorSettings
        {
            get { return myExportDescriptorsSettings; }
            set { myExportDescriptorsSettings = value; }
        }
        /// <summary>
        /// A null argument is replaced by default settings. Otherwise the caller's object is kept
        /// and OkClicked writes into it, so the caller reads the results from that same instance.
        /// </summary>
        public ExportDescriptors(ExportDescriptorsSettings exportDescriptorsSettings)
        {
            DlgExportDescriptorSettings = exportDescriptorsSettings != null ? exportDescriptorsSettings : new ExportDescriptorsSettings();

            InitializeComponent();

            Loaded += new RoutedEventHandler(DlgLoaded);

            Title = SLLocalizer.GetLocalized("FI_CTX_USERGROUP_EXPORT");
            m_txtExportWhat.Text = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_EXPORT_WHAT");
            m_txtSelectedImages.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_SELECTED_IMAGES");
            m_txtCurrentFolder.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_CURRENT_FOLDER");
            m_txtFolderWithSub.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_CURRENT_FOLDER_WITH_SUB");
            m_txtExportTo.Text = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_AS");
            m_txtTextListTSV.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_TEXTLIST_TSV");
            m_txtTextListCSV.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_TEXTLIST_CSV");
            m_txtTextlistWithEscapes.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_TEXTLIST_WITH_ESCAPES");
            m_txtTextFileImageGrouped.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_TEXTFILE_IMAGE_GROUPED");
            m_txtXMLFile.Content = SLLocalizer.GetLocalized("EXPORT_DESCRIPTORS_XML");

            // With no selected images but a known folder, the selected-images choice is hidden and
            // the current folder is preselected.
            if (myExportDescriptorsSettings._nSelectedImages < 1 && myExportDescriptorsSettings._nExportDir > -1)
            {
                m_radioExportSelectedImages.IsEnabled = false;
                m_radioExportSelectedImages.IsChecked = false;
                m_radioExportSelectedImages.Visibility = Visibility.Collapsed;
                m_radioExportCurrentFolder.IsChecked = true;
            }
            if (myExportDescriptorsSettings._nExportDir < 0)
            {
                m_radioExportCurrentFolder.IsEnabled = false;
                m_radioExportFolderWithSub.IsEnabled = false;
                m_radioExportCurrentFolder.Visibility = Visibility.Collapsed;
                m_radioExportFolderWithSub.Visibility = Visibility.Collapsed;
            }
            else
            {
                // An empty folder offers only the subfolder option, which is then preselected.
                // Without subfolders, that option is hidden.
                if (myExportDescriptorsSettings._nExportDirImageCount == 0)
                {
                    m_radioExportCurrentFolder.IsEnabled = false;
                    m_radioExportCurrentFolder.Visibility = Visibility.Collapsed;
                    m_radioExportFolderWithSub.IsChecked = true;
                }
                if (!myExportDescriptorsSettings._bExportDirHasSubfolders)
                {
                    m_radioExportFolderWithSub.IsEnabled = false;
                    m_radioExportFolderWithSub.Visibility = Visibility.Collapsed;
                }
            }

            // A space separator becomes a tab, unless the culture's list separator is a single
            // ',', ';' or '|', which is used instead. Any failure keeps the tab.
            if (myExportDescriptorsSettings._cFieldSep == ' ')
            {
                myExportDescriptorsSettings._cFieldSep = '\t';
                try // get system TextInfo.ListSeparator and use it as default
                {
                    string theSep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                    if (theSep.Length == 1)
                        if (theSep == "," || theSep == ";" || theSep == "|")
                            myExportDescriptorsSettings._cFieldSep = theSep[0];
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gives the OK button keyboard focus once the window has loaded.
        /// </summary>
        void DlgLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(m_btnOK);
        }
        private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by its title area; DragMove works only while the left
            // mouse button is down.
            DragMove();
        }
        /// <summary>
        /// Writes the choices back into the settings. If no mode radio is checked, the mode falls
        /// back to selected images; if no format radio is checked, the format falls back to plain
        /// text with a tab.
        /// </summary>
        void OkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            if (m_radioExportSelectedImages.IsChecked == true)
                myExportDescriptorsSettings._ExportMode = ExportDescriptorsSettings.ExportMode.ExportModeSelectedImages;
            else if (m_radioExportCurrentFolder.IsChecked == true)
                myExportDescriptorsSettings._ExportMode = ExportDescriptorsSettings.ExportMode.ExportModeCurrentDir;
            else if (m_radioExportFolderWithSub.IsChecked == true)
                myExportDescriptorsSettings._ExportMode = ExportDescriptorsSettings.ExportMode.ExportModeDirWithSubDirs;
            else
                myExportDescriptorsSettings._ExportMode = ExportDescriptorsSettings.ExportMode.ExportModeSelectedImages;
            if (m_radioExportToTSV.IsChecked == true)
            {
                myExportDescriptorsSettings._ExportTo = ExportDescriptorsSettings.ExportTo.ExportToTSV;
                myExportDescriptorsSettings._cFieldSep = '\t';
            }
            else if (m_radioExportToCSV.IsChecked == true)
            {
                myExportDescriptorsSettings._ExportTo = ExportDescriptorsSettings.ExportTo.ExportToCSV;
                // CSV uses the culture's list separator when it is a single ',', ';', '|' or tab,
                // and ';' otherwise.
                string theSep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                if (theSep.Length == 1 && (theSep == "," || theSep == ";" || theSep == "|" || theSep == "\t"))
                    myExportDescriptorsSettings._cFieldSep = theSep[0];
                else
                    myExportDescriptorsSettings._cFieldSep = ';';
            }
            else if (m_radioExportToTextList.IsChecked == true)
            {
                myExportDescriptorsSettings._ExportTo = ExportDescriptorsSettings.ExportTo.ExportToTextList;
                myExportDescriptorsSettings._cFieldSep = '\t';
            }
            else if (m_radioExportToXML.IsChecked == true)
            {
                // XML leaves _cFieldSep as it was.
                myExportDescriptorsSettings._ExportTo = ExportDescriptorsSettings.ExportTo.ExportToXML;
            }
            else
            {
                myExportDescriptorsSettings._ExportTo = ExportDescriptorsSettings.ExportTo.ExportToText;
                myExportDescriptorsSettings._cFieldSep = '\t';
            }
            Close();
        }
        void CancelClicked(object sender, RoutedEventArgs e)
        {
            // False reports a cancel to a ShowDialog caller, and the settings keep the values they
            // had.
            DialogResult = false;
            Close();
        }
    }

}
