/*
 * Drives a watermark editor panel. It keeps a list of toggle buttons, one per text or image
 * object, in step with a native image container reached through WaterSignImageContainerHost. It
 * edits the selected object through the ConfigData XML provider, which is bound to the panel's
 * controls. A selection, whether from a list click or from the container, goes through SelectItem,
 * which loads the object's XML into ConfigData; control edits go back through UpdateElements,
 * which writes ConfigData out again and pushes the node to the container. Named settings and
 * presets are handled through SLAction commands and a preset XML file, the enabled save button
 * acts as the unsaved-changes flag, and two lists of image paths decide which files OK or Cancel
 * deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using System.Xml;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Interop;


using JaldaVo.Resources;
using Xceed.Wpf.Toolkit;
using Color = System.Windows.Media.Color;


namespace JaldaVo
{
    public partial class WaterMark : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Command channel to the host: requests such as selecting, saving or deleting settings,
        /// deleting files and image navigation go through Perform with a command name and a string
        /// argument.
        /// </summary>
        public SLAction actH;
        /// <summary>
        /// Serialized XML of the object being edited, set through XMLObject; UpdateDS and
        /// SelectItem check it for null or empty before parsing it into ConfigData.
        /// </summary>
        private string _xml;

        
        /// <summary>
        /// Native handle given through WaterSignImageDsp; it is stored before the host control is
        /// built from it.
        /// </summary>
        private IntPtr _WaterSignImageDsp;
        /// <summary>
        /// Host for the native image container; created in the constructor and placed in
        /// WaterSignDspl, it receives the object edits made here, such as attribute changes, node
        /// updates, removals and inserts.
        /// </summary>
        private WaterSignImageContainerHost _wsImageContainerHost;
        // hosting
        private ControlSLTreeHost slWaterSignImageDspControl;

        /// <summary>
        /// True while SelectItem runs; the font, alignment and color handlers check it so values
        /// written into controls during a selection are not sent back to the container.
        /// </summary>
        private bool m_bIsInSelect;
        /// <summary>
        /// Set when the settings combo shows the new-file placeholder; SaveSettings then skips the
        /// confirmation for changed settings, and OnSettingsLoaded clears it before saving into an
        /// existing setting.
        /// </summary>
        private bool m_bEditOnly;

        private const string MessageBoxStyleKey = "messageBoxStyle";
        
        private IntPtr HWND_TOP = IntPtr.Zero;

        /// <summary>
        /// Filled by the host during the SelectDesktopOrArchiveImage command; OnAddImageClicked
        /// resets it to empty first, so an empty value afterwards leads to the file dialog, while
        /// "Canceled" and "Delayed" add nothing.
        /// </summary>
        public string strFileOpen = "";

        /// <summary>
        /// Setting the handle builds a ControlSLTreeHost sized to WaterSignDspl's current
        /// ActualWidth and ActualHeight, which WPF reports as 0 before layout. An exception from
        /// that constructor is swallowed, so the new handle is kept but the host control built from
        /// the earlier handle stays in place.
        /// </summary>
        public IntPtr WaterSignImageDsp
        {
            set {
                _WaterSignImageDsp = value;
                try
                {
                    slWaterSignImageDspControl = new ControlSLTreeHost(_WaterSignImageDsp, WaterSignDspl.ActualWidth, WaterSignDspl.ActualHeight, null);
                }
                catch (Exception) { }
            }
        }


        /// <summary>
        /// Sets the translation provider before InitializeComponent so translations requested by
        /// the markup can resolve. It then caches localized label strings, disables the four
        /// navigation buttons until EnablePrevNext runs, creates the container host, fills the font
        /// and size combos, and wires the two 350 ms timers, which are started elsewhere.
        /// </summary>
        public WaterMark()
        {
            TranslationByMarkupExtension.TranslationManager.Instance.TranslationProvider = new TranslationByMarkupExtension.ResxTranslationProvider("JaldaVo.Resources.Resources", System.Reflection.Assembly.GetExecutingAssembly());

            InitializeComponent();
            // These localized strings replace the English defaults in the field initializers;
            // Translate is given resource keys, not display text.
            m_LocColon = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.Colon").ToString();
            m_LocOpacity = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.Opacity").ToString();
            m_LocCorners = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.RoundCorners").ToString();
            m_LocMargin = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.Margin").ToString();
            m_LocBorderSize = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.BorderSize").ToString();

            m_btnOrigSize.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.ToggleDisplay").ToString() + " / " + TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.Zoom").ToString();

            m_btnPrev.IsEnabled = false;
            m_btnNext.IsEnabled = false;
            m_btnFirst.IsEnabled = false;
            m_btnLast.IsEnabled = false;

          
            m_btnDeleteSettings.ToolTip = (SLLocalizer.GetLocalized("SAVEPIX_EXPORT_DELETESETTINGS_TOOLTIP"));
            m_btnFirst.ToolTip = (SLLocalizer.GetLocalized("EXPORT_PREVIEW_FIRSTPIC_INFO"));
            m_btnPrev.ToolTip = (SLLocalizer.GetLocalized("EXPORT_PREVIEW_PREVIOUS_INFO"));
            m_btnNext.ToolTip = (SLLocalizer.GetLocalized("EXPORT_PREVIEW_FORWARD_INFO"));
            m_btnLast.ToolTip = (SLLocalizer.GetLocalized("EXPORT_PREVIEW_LASTPIC_INFO"));

            actH = new SLAction(this);

            // The host is created with this control as its owner and becomes WaterSignDspl's
            // child, so _wsImageContainerHost exists before any public method that uses it can be
            // called.
            _wsImageContainerHost = new WaterSignImageContainerHost(this);
            WaterSignDspl.Child = _wsImageContainerHost;

            // Lists every installed font family by name; Arial becomes the selected item and the
            // combo's own display font only when it is installed, otherwise nothing is selected.
            foreach (System.Drawing.FontFamily oneFont in System.Drawing.FontFamily.Families)
            {
                m_cmbFonts.Items.Add(oneFont.Name);
                if (oneFont.Name == "Arial")
                {
                    m_cmbFonts.SelectedItem = "Arial";
                    m_cmbFonts.FontFamily = new System.Windows.Media.FontFamily("Arial");
                }
            }
           
            // Fixed size choices stored as strings, so the combo's items are text, not numbers.
            m_cmbFontSize.Items.Add("8");
            m_cmbFontSize.Items.Add("9");
            m_cmbFontSize.Items.Add("10");
            m_cmbFontSize.Items.Add("11");
            m_cmbFontSize.Items.Add("12");
            m_cmbFontSize.Items.Add("14");
            m_cmbFontSize.Items.Add("16");
            m_cmbFontSize.Items.Add("18");
            m_cmbFontSize.Items.Add("20");
            m_cmbFontSize.Items.Add("22");
            m_cmbFontSize.Items.Add("24");
            m_cmbFontSize.Items.Add("26");
            m_cmbFontSize.Items.Add("28");
            m_cmbFontSize.Items.Add("36");
            m_cmbFontSize.Items.Add("48");
            m_cmbFontSize.Items.Add("72");



            // Both timers are Windows Forms timers, so Tick is raised on the UI thread; each tick
            // handler stops its own timer, which makes every Start a single delayed call.
            _timerSettingsLoaded.Tick += new EventHandler(timerSettingsLoaded_Tick);
            _timerSettingsLoaded.Interval = 350;

            _timerNewWatermark.Tick += new System.EventHandler(timerNewWatermark_Tick);
            _timerNewWatermark.Interval = 350;
        }


        /// <summary>
        /// Takes a directory and appends WatermarkSettings.xml directly, so the value needs its
        /// trailing separator: "Presets\" gives "Presets\WatermarkSettings.xml". The getter returns
        /// the full file path, not the directory that was set.
        /// </summary>
        public string IniFilePath
        {
            get { return _ConfigFile; }
            set
            {
                _ConfigFile = value + "WatermarkSettings.xml";

                // A fresh document replaces the earlier one before the load; if loading fails it
                // stays empty, and the error only goes to the trace output.
                SelectionList.Document = new System.Xml.XmlDocument();
                try
                {
                    
                    SelectionList.Document.Load(_ConfigFile);
                    // Preset names are translated only in memory, so the list shows localized
                    // names while the file keeps its keys; SelectPreset reads the file itself and
                    // so compares the untranslated names.
                    foreach (XmlNode node in SelectionList.Document.DocumentElement.SelectNodes("Text/Object"))
                    {
                        node.Attributes["Name"].Value = TranslationByMarkupExtension.TranslationManager.Instance.TryToTranslate(node.Attributes["Name"].Value).ToString();
                    }
                    foreach (XmlNode node in SelectionList.Document.DocumentElement.SelectNodes("Img/Object"))
                    {
                        node.Attributes["Name"].Value = TranslationByMarkupExtension.TranslationManager.Instance.TryToTranslate(node.Attributes["Name"].Value).ToString();
                    }

                    // Setting the preset list's DataContext to this document is what the XPath
                    // bindings in SelectItem read from.
                    m_StandardSettings.DataContext = SelectionList.Document;
                }
                catch (System.Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }
        }

        public string m_strXMLWorkDir
        {
            get;
            set;
        }

        /// <summary>
        /// The enabled save button stands for unsaved changes: only then does the user get a Yes/No
        /// prompt, and No keeps the panel open by returning false. Without changes, true is
        /// returned with no prompt.
        /// </summary>
        public bool CanClose
        {
            get {
                if (m_btnSaveSettings.IsEnabled)
                {
                    string strText = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.ShureToLoose").ToString();
                    string strCaption = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.WatermarkSettings").ToString();

                    if (SLMsgBox.ShowModal(this, strText, strCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private bool _SettingsOnly = false;
        /// <summary>
        /// Only false has a visible effect, collapsing the sample row to height 0; setting true
        /// later stores the flag but does not restore the row.
        /// </summary>
        public bool SettingsOnly
        {
            get { return _SettingsOnly; }
            set 
            {
                _SettingsOnly = value;

                if (value == false)
                {
                    SampleGridHeight.Height = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// Index of the selected object in the list, -1 for none; SelectItem, drag reordering and
        /// delete update it, and it is the index passed to SetElementAttrib and RemoveObject.
        /// </summary>
        private int m_nSelectedItem = -1;
        
        public int SelectedIndex
        {
             get
             {
                 return m_nSelectedItem;
             }
        }

        /// <summary>
        /// Stores the new XML without parsing it; SelectItem and UpdateDS load it into ConfigData
        /// when they need it.
        /// </summary>
        public  string XMLObject 
        {
            get { return _xml; }
            set 
            {
                try
                {
                    if (_xml != value)
                    {
                        _xml = value;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Rebuilds ConfigData's document from _xml and refreshes the provider, so the bound
        /// controls show the stored object; with null or empty _xml nothing changes.
        /// </summary>
        public void UpdateDS()
        {
            if (!String.IsNullOrEmpty(_xml))
            {
                TextReader readString = new StringReader(_xml);
                ConfigData.Document = new XmlDocument();
                ConfigData.Document.Load(readString);
                ConfigData.Refresh();
            }
        }

        /// <summary>
        /// Returns the id attribute of the document's first child, which is the Object element when
        /// the XML had no declaration before it; an empty string when no document is loaded.
        /// </summary>
        public string GetCurrentName()
        {
            if (ConfigData.Document == null)
            {
                return "";
            }
            return ConfigData.Document.FirstChild.Attributes["id"].Value;
        }

        /// <summary>
        /// Parses the string and reads id from its root Object element; returns null for null or
        /// empty input and also for a parse error, a root with another name or a missing id, all
        /// through the catch.
        /// </summary>
        public string GetCurrentID(string xmlString)
        {
            if (String.IsNullOrEmpty(xmlString))
            {
                return null;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlString);
                return xmlDoc.SelectNodes("Object").Item(0).Attributes["id"].Value;
            }
            catch (Exception)
            {
                
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when every attribute of XML1's root Object has the same value in XML2's root
        /// Object, and 1 otherwise; attributes found only in XML2 are not checked. Empty input, a
        /// parse error or an attribute missing from XML2 gives 1. Example: &lt;Object a="1"/&gt;
        /// against &lt;Object a="1" b="2"/&gt; gives 0, while the reverse gives 1 because b is
        /// missing from the second.
        /// </summary>
        public int CompareNodes(string XML1, string XML2)
        {
            if (String.IsNullOrEmpty(XML1))
            {
                return 1;
            }
            if (String.IsNullOrEmpty(XML2))
            {
                return 1;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XML1);
                XmlNodeList itemNode = xmlDoc.SelectNodes("Object");

                XmlDocument xmlDoc2 = new XmlDocument();
                xmlDoc2.LoadXml(XML2);
                XmlNodeList item2Node = xmlDoc2.SelectNodes("Object");

                // SelectNodes("Object") on a document matches only the root element, so the loop
                // runs once, or not at all when XML1's root has another name, in which case 0 is
                // returned.
                for (int i = 0; i < itemNode.Count; i++)
                {
                    XmlAttributeCollection nodeAttrs1 = itemNode.Item(i).Attributes; 
                    XmlAttributeCollection nodeAttrs2 = item2Node.Item(i).Attributes; 
                    foreach (XmlAttribute  nodeAttr in nodeAttrs1)
                    {
                        string sAtt = nodeAttr.Name;
                        string value = nodeAttr.Value;
                        if ((nodeAttrs2.GetNamedItem(sAtt) as XmlAttribute).Value != nodeAttr.Value)
                        {
                            return 1;
                        }
                    }
                }
                return 0;
            }
            catch(Exception)
            {
                return 1;
            }
        }


        /// <summary>
        /// Which branch of the preset file is in use, "Text" or "Img"; SelectItem sets it from the
        /// object type, and SelectPreset and OnSavePreset index the root element with it.
        /// </summary>
        private string _TextOrImg = "Text";

        [DllImport("user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
           int x, int y, int cx, int cy, int  flags);


        /// <summary>
        /// Replaced through IniFilePath by the preset file path; SelectPreset and OnSavePreset load
        /// the file named here.
        /// </summary>
        private string _ConfigFile = "D:\\StudioLine2607\\Watermark2\\Config.xml";

        /// <summary>
        /// Filled by the host during the SelectVariable command and read by EnterAnyVariable right
        /// after that command returns.
        /// </summary>
        public string Variable
        {
            get;
            set;
        }

        /// <summary>
        /// Variable is read after Perform returns, so the value the host stores there during the
        /// command is what gets inserted at the caret position of m_Textbox.
        /// </summary>
        private void EnterAnyVariable(System.Object sender, System.EventArgs e)
        {
            actH.Perform("SelectVariable", null);
            m_Textbox.Text = m_Textbox.Text.Insert(m_Textbox.CaretIndex, this.Variable);
        }

        private string m_LocColon = ":";
        private string m_LocOpacity = "Opacity";
        private string m_LocCorners = "Round corners";
        private string m_LocMargin = "Margin";
        private string m_LocBorderSize = "Border Size";

        /// <summary>
        /// Caches of the description TextBlocks and the list ToggleButtons, filled by AddListItem
        /// and looked up with strings built the same way as the element Names set there.
        /// </summary>
        private LabelsCache Lables = new LabelsCache();
        private LabelsCache NodeElements = new LabelsCache();
        // The two data providers are resources in watermark.xaml, which get no field, so they are looked up by key.
        private XmlDataProvider ConfigData => (XmlDataProvider)m_DlgGrid.Resources["ConfigData"];
        private XmlDataProvider SelectionList => (XmlDataProvider)m_StandardSettings.Resources["SelectionList"];
 
        /// <summary>
        /// Image paths that OK deletes: sources of images removed in this session.
        /// NewObjectInserted takes a path back out if that image is added again.
        /// </summary>
        private Collection<string> m_lstDeleteOnOk = new Collection<string>();
        /// <summary>
        /// Image paths that Cancel deletes: sources of images added in this session. A successful
        /// save or OK clears it, so those files stay.
        /// </summary>
        private Collection<string> m_lstDeleteOnCancel = new Collection<string>();
        /// <summary>
        /// Holds the last SLTextFilter stream parsed by SetXMLStream.
        /// </summary>
        private XmlDocument CurrentDoc = new XmlDocument();
        private XmlDocument SettingsDoc = new XmlDocument();

        private System.Windows.Forms.Timer _timerSettingsLoaded = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer _timerNewWatermark = new System.Windows.Forms.Timer();

        private System.Windows.Point relativepos = new System.Windows.Point(0, 0);

        /// <summary>
        /// Cleared by SelectItem while it sets the preset list's selection, so
        /// OnTextSettingsChanged does not apply that preset to the object being loaded.
        /// </summary>
        private bool _handleTextSettings = true;

        /// <summary>
        /// Once the dialog has loaded, the container is asked to select its first object, which
        /// starts the first SelectItem pass.
        /// </summary>
        private void OnDialogLoadet(object sender, RoutedEventArgs e)
        {
            _wsImageContainerHost.SelectElement(0);
        }

        /// <summary>
        /// Marking the mouse-down handled stops it from bubbling further up the tree.
        /// </summary>
        private void DoMouseDn(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Gives keyboard focus to the container host; MouseUpObjectsPanel calls it too.
        /// </summary>
        private void MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _wsImageContainerHost.SetFocus();
        }

        /// <summary>
        /// Any key in the save-name box marks the settings as changed by enabling the save button.
        /// </summary>
        private void OnSaveNameChanged(object sender, System.Windows.Input.KeyEventArgs e)
        {
            m_btnSaveSettings.IsEnabled = true;
        }

        /// <summary>
        /// Resets the selected element's font to 16 pt Arial, not bold, italic or underlined, and
        /// writes the listed color, tiling, spacing and shadow values, passing false each time;
        /// UpdateElements then syncs the bound data.
        /// </summary>
        private void SetToDefaultFont(object sender, System.Windows.RoutedEventArgs e)
        {
            string strId = ElementID.Text;
            _wsImageContainerHost.SetElementAttribById(strId, "fsz", "16", false);
            _wsImageContainerHost.SetElementAttribById(strId, "fname", "Arial", false);
            _wsImageContainerHost.SetElementAttribById(strId, "fb", "0", false);
            _wsImageContainerHost.SetElementAttribById(strId, "fi", "0", false);
            _wsImageContainerHost.SetElementAttribById(strId, "fu", "0", false);

            _wsImageContainerHost.SetElementAttribById(strId, "fcol", "#ffffffff", false);

            _wsImageContainerHost.SetElementAttribById(strId, "Tiled", "0", false);
            _wsImageContainerHost.SetElementAttribById(strId, "Spacing", "10", false);
            _wsImageContainerHost.SetElementAttribById(strId, "Shadow", "1", false);
            _wsImageContainerHost.SetElementAttribById(strId, "ShadowColor", "#ff000000", false);
            UpdateElements(sender);
        }

        /// <summary>
        /// Spacing text changes take the same UpdateElements path as the other bound controls.
        /// </summary>
        private void TextInputSpacing(object sender, TextChangedEventArgs e)
        {
            UpdateElements(sender);
        }

        /// <summary>
        /// Applies the chosen preset to the selected object. Each preset attribute other than Type,
        /// Name and Visibility that the object lacks or holds with another value is sent with
        /// false, and the last one is sent again with true, followed by a move to the object's
        /// Orientation with the 2, 2 arguments the alignment handler also uses. When nothing
        /// differs, nothing is sent. The event is marked handled either way.
        /// </summary>
        private void OnTextSettingsChanged(object sender, SelectionChangedEventArgs e)
        {
            string sxe = ElementID.Text;
            if (_handleTextSettings)
            {
                // SelectedItem is an XmlElement because SelectItem binds the list to preset nodes
                // by XPath.
                XmlElement xe = (XmlElement)m_StandardSettings.SelectedItem;
                if (xe != null)
                {
                    string setAttr = null;
                    string setValue = null;
                    foreach (XmlAttribute a in xe.Attributes)
                    {
                        if (a.Name != "Type" && a.Name != "Name"
                            && (ConfigData.Document.DocumentElement.Attributes[a.Name] == null
                                || ConfigData.Document.DocumentElement.Attributes[a.Name].Value != a.Value)
                            && a.Name != "Visibility")
                        {
                            setAttr = a.Name;
                            setValue = a.Value;
                            // have to to this here as far as StudioLine does not send same value oof setAttr head to this dialog on same value
                            _wsImageContainerHost.SetElementAttribById(sxe, setAttr, setValue, false);
                        }
                    }
                    if (setAttr != null)
                    {
                    
                        _wsImageContainerHost.SetElementAttribById(sxe, setAttr, setValue, true);
                        _wsImageContainerHost.MoveObjectToPos(sxe, ConfigData.Document.DocumentElement.Attributes["Orientation"].Value.ToString(), 2, 2);
                    }

                }
            }
                e.Handled = true;
        }

        /// <summary>
        /// Finds the first preset in the current branch of the preset file that matches the object.
        /// Only attributes the object also has are compared, ignoring case, and Type and Name are
        /// skipped. Presets named ws.CustomSettings never match but still count, so cnt stays equal
        /// to each preset's position in the bound list. With no match, index 0 is chosen. Example:
        /// an object with Opacity="80" against [custom, Opacity="50", Opacity="80"] selects index
        /// 2.
        /// </summary>
        private void SelectPreset()
        {
            XmlDocument presetDoc = new XmlDocument() ;
            // Reading the file rather than SelectionList's document means the Name comparison sees
            // the untranslated keys.
            presetDoc.Load(_ConfigFile);
            int cnt = 0;
            foreach (XmlNode xe in presetDoc.DocumentElement[_TextOrImg].ChildNodes)
            {
                bool bIsIdentical = true;
                if (xe.Attributes["Name"].Value != "ws.CustomSettings")
                {
                    foreach (XmlAttribute a in xe.Attributes)
                    {
                        if (ConfigData.Document.DocumentElement.Attributes[a.Name] != null)
                        {
                            if (a.Name != "Type" && a.Name != "Name"
                            && ConfigData.Document.DocumentElement.Attributes[a.Name].Value.ToUpper() != a.Value.ToUpper())
                            {
                                bIsIdentical = false;
                            }
                        }
                    }
                    if (bIsIdentical)
                    {
                        m_StandardSettings.SelectedIndex = cnt;
                        return;
                    }
                }
                cnt++;
            }
            m_StandardSettings.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects the clicked entry by matching Tag ids and passes the child's panel position to
        /// SelectItem; every other toggle button is unchecked. The position counts all panel
        /// children, including a drag marker if one is present.
        /// </summary>
        private void wmListItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement item = sender as FrameworkElement;
            int i = 0;
            string id = item.Tag as string;
            foreach (FrameworkElement elem in m_lstWMObjects.Children)
            {
                if (elem.Tag != null && elem.Tag.ToString() == id)
                {
                    SelectItem(i, true);
                }
                else
                {
                    if (elem is ToggleButton)
                        (elem as ToggleButton).IsChecked = false;
                }
                i += 1;
            }
        }

        /// <summary>
        /// set XMLObject attribute
        /// </summary>
        /// <param name="strXMLObjectNode"></param>
        /// <param name="strAttrib"></param>
        /// <param name="Value"></param>
        /// <returns>full xmlObjectNode</returns>

        string SetXMLAttrib(string strXMLObjectNode, string strAttrib, string Value)
        {
            string strRet = "";
            try
            {
                if (strXMLObjectNode != "")
                {
                    TextReader XMLText = new StringReader(strXMLObjectNode);
                    XmlTextReader XR = new XmlTextReader(XMLText);
                    XR.XmlResolver = null;
                    XR.Read();
                }
            }
            catch { };
            return strRet;
        }
  
        /// <summary>
        /// get XMLObject attribute
        /// </summary>
        /// <param name="strXMLObjectNode"></param>
        /// <param name="strAttrib"></param>
        /// <returns>attribute value as string</returns>

        private string GetXMLAttrib(string strXMLObjectNode, string strAttrib)
        {
            // Reads one attribute of the first element in the string. Text before the first
            // "<Object", such as an XML declaration, is cut off, the reader reads one node, and
            // GetAttribute returns the value, or null when that attribute is absent. Null or empty
            // input, or a parse error, gives an empty string. Example: "<?xml
            // version="1.0"?><Object id="a" Type="Text"/>" with "Type" gives "Text".
            string strRet = "";
            try
            {
                if (strXMLObjectNode != null && strXMLObjectNode != "")
                {
                    int nFirstObjectPos = strXMLObjectNode.IndexOf("<Object");
                    if (!String.IsNullOrEmpty(strXMLObjectNode) )
                        strXMLObjectNode = strXMLObjectNode.Substring(Math.Max(0, nFirstObjectPos));
                        TextReader XMLText = new StringReader(strXMLObjectNode);
                        XmlTextReader XR = new XmlTextReader(XMLText);
                        // With no resolver set, the reader does not try to load external resources
                        // named in the text.
                        XR.XmlResolver = null;
                        XR.Read();
                        strRet = XR.GetAttribute(strAttrib);
                }
            }
            catch {};
            return strRet;
        }


        /// <summary>
        /// get the List Item index in the sub List
        /// </summary>
        /// <param name="listItem"></param>
        /// <returns>index as item</returns>

        private int GetListItemIndex(StackPanel listItem)
        {
            // Returns the panel position of the given StackPanel, or -1 when it is null or is not
            // a direct child of m_lstWMObjects.
            if (listItem == null)
            {
                return -1;
            }
            int nRetIndex = -1;

            for (int i = 0; i < m_lstWMObjects.Children.Count; i++)
            {
                UIElement objElement = m_lstWMObjects.Children[i];
                if (objElement is StackPanel)
                {
                    if (objElement == listItem)
                    {
                        nRetIndex = i;
                        break;
                    }
                }
            }
            return nRetIndex;
        }


        /// <summary>
        /// get the List Item index
        /// </summary>
        /// <param name="nSearchIndex"></param>
        /// <returns>listItem as object</returns>

        private StackPanel GetListItem(int nSearchIndex)
        {

            // Returns the panel child at that index only if it is a StackPanel; an index at or
            // past the end, or a child of another type, gives null.
            StackPanel listItemRet = null;

            if (nSearchIndex >= m_lstWMObjects.Children.Count)
            {
                return listItemRet;
            }

            UIElement objElement = m_lstWMObjects.Children[nSearchIndex];
            if (objElement is StackPanel)
            {
                listItemRet = objElement as StackPanel;
            }

            return listItemRet;
        }

        /// <summary>
        /// Looks in that entry's children for the nested StackPanel tagged "DATA", the tag
        /// AddListItem gives each entry's row; null when none is found.
        /// </summary>
        private StackPanel FindListItemSubItem(int nSearchIndex)
        {
            StackPanel listItem = GetListItem(nSearchIndex);
            if (listItem == null) return listItem;
            StackPanel subItemRet = null;


            for (int i = 0; i < listItem.Children.Count; i++)
            {
                UIElement objElement = listItem.Children[i];
                if (objElement is StackPanel)
                {
                    StackPanel item = objElement as StackPanel;
                    string tag = System.Convert.ToString(item.Tag);
                    if (tag == "DATA")
                    {
                        subItemRet = objElement as StackPanel;
                        break;
                    }
                }
            }
            return subItemRet;
        }

        /// <summary>
        /// Returns the first Label inside that DATA row, or null.
        /// </summary>
        private Label GetListItemLabel(int nSearchIndex)
        {
            StackPanel subItem = FindListItemSubItem(nSearchIndex);
            
            if (subItem == null) return null;

            Label labelRet = null;
            for (int i = 0; i < subItem.Children.Count; i++)
            {
                UIElement objElement = subItem.Children[i];
                if (objElement is Label)
                {
                    labelRet = objElement as Label;
                    break;
                }
            }
            return labelRet;
        }

        /// <summary>
        /// Loads an object into the editing controls. A non-negative index becomes the selection;
        /// with bSelectExternal, XMLObject is cleared and the container is asked to select that
        /// element, so the XML read below is whatever XMLObject holds after that call. The XML goes
        /// into ConfigData, and its type decides which panels show and which preset branch the
        /// preset list binds to. m_bIsInSelect and _handleTextSettings keep these control updates
        /// from being sent back.
        /// </summary>
        public void SelectItem(int nIndex, bool bSelectExternal)
        {
            m_bIsInSelect = true;
            if (nIndex > -1)
            {
                m_nSelectedItem = nIndex;
                if (bSelectExternal)
                {
                    XMLObject = "";
                    _wsImageContainerHost.SelectElement(nIndex);
                }
            }

            // A parse failure leaves ConfigData with the new empty document, and the catch lets
            // the panel switch below still run.
            try
            {
                if (XMLObject != null)
                {
                    TextReader readString = new StringReader(XMLObject);
                    ConfigData.Document = new XmlDocument();
                    ConfigData.Document.Load(readString);
                    ConfigData.Refresh();
                }
            }
            catch(Exception) {}

            _handleTextSettings = false;
            // Type and id come from the raw string; GetXMLAttrib returns an empty string for null
            // or empty XML, which leads to the "" case.
            string strType = GetXMLAttrib(XMLObject, "Type");

            ElementID.Text = GetXMLAttrib(XMLObject, "id");
            if (m_nSelectedItem > -1)
            {
                switch (strType)
                {
                    case "Image":
                        {
                            TextSettings.Visibility = System.Windows.Visibility.Collapsed;
                            TextSize.Visibility = System.Windows.Visibility.Collapsed;
                            ImageSettings.Visibility = System.Windows.Visibility.Visible;
                            ImageSize.Visibility = System.Windows.Visibility.Visible;
                            Transparency.Visibility = System.Windows.Visibility.Visible;
                            StrokePanel.Visibility = System.Windows.Visibility.Collapsed;
                            _TextOrImg = "Img";
                            bottomPanel.IsEnabled = true;
                            string objPath = GetXMLAttrib(XMLObject, "src");
                             
                            // The preset list is rebound to the Img presets of whatever document
                            // is in its DataContext, the one IniFilePath or OnSavePreset set;
                            // SelectPreset then picks an entry by the same order.
                            m_StandardSettings.SetBinding(ItemsControl.ItemsSourceProperty, new Binding
                            {
                                Source = m_StandardSettings.DataContext,
                                XPath = "/SLFilter/Img/Object",
                            });

                            SelectPreset();
                            SettingSelector.IsEnabled = true;
                        }
                        break;
                    case "Text":
                        {
                            TextSettings.Visibility = System.Windows.Visibility.Visible;
                            TextSize.Visibility = System.Windows.Visibility.Visible;
                            ImageSettings.Visibility = System.Windows.Visibility.Collapsed;
                            ImageSize.Visibility = System.Windows.Visibility.Collapsed;
                            Transparency.Visibility = System.Windows.Visibility.Visible;
                            StrokePanel.Visibility = System.Windows.Visibility.Visible;
                            bottomPanel.IsEnabled = true;
                            _TextOrImg = "Text";
                            m_StandardSettings.SetBinding(ItemsControl.ItemsSourceProperty, new Binding
                            {
                                Source = m_StandardSettings.DataContext,
                                XPath = "/SLFilter/Text/Object",
                            });
                            SelectPreset();
                            SettingSelector.IsEnabled = true;
                        }
                        break;
                    // No type means no usable object: the bottom panel and the preset selector are
                    // disabled and the selection index goes back to -1.
                    case "":
                        bottomPanel.IsEnabled = false;
                        ImageSettings.Visibility = System.Windows.Visibility.Visible;
                        ImageSize.Visibility = System.Windows.Visibility.Visible;
                        TextSettings.Visibility = System.Windows.Visibility.Collapsed;
                        TextSize.Visibility = System.Windows.Visibility.Collapsed;
                        StrokePanel.Visibility = System.Windows.Visibility.Collapsed;
                        m_nSelectedItem = -1;
                        SettingSelector.IsEnabled = false;
                        break;
                    default:
                        break;
                }
            }

            _handleTextSettings = true;
            // The button whose Tag equals the id is checked and the others unchecked, keeping the
            // list in step with the selection.
            EnsureSelected(GetXMLAttrib(XMLObject, "id"));
            m_bIsInSelect = false;
        }

        public  IntPtr GetImageContainer()
        {
            
            return _wsImageContainerHost.m_pContainer ;
       }


        /// <summary>
        /// Deletes and disposes the native container only while its pointer is non-zero.
        /// </summary>
        public void DeleteImageContainer()
        {
            if (_wsImageContainerHost.m_pContainer != IntPtr.Zero)
            {
                _wsImageContainerHost.DeleteImageContainer();
                _wsImageContainerHost.Dispose();
            }
        }

        /// <summary>
        /// The list is emptied before the container reads the file, so no entries from the previous
        /// configuration remain.
        /// </summary>
        public void LoadConfigFile(string FileName)
        {
            m_lstWMObjects.Children.Clear();
            _wsImageContainerHost.ReadConfig(FileName);
        }

        /// <summary>
        /// Hands the image file to the container, then scrolls the host into view and brings its
        /// window to the top; the return value is always true.
        /// </summary>
        public bool UseImage(string File)
        {
            _wsImageContainerHost.UseImage(File);
            _wsImageContainerHost.BringIntoView();
            _wsImageContainerHost.BringClientToTop();
            return true;
        }

        /// <summary>
        /// Resets the list, the selection index and both element caches together, so a rebuild from
        /// a new stream starts from nothing.
        /// </summary>
        public void ClearList()
        {
            m_lstWMObjects.Children.Clear();
            m_nSelectedItem = -1;
            NodeElements.Clear();
            Lables.Clear();
        }

        /// <summary>
        /// Rebuilds the list from an SLTextFilter stream. Anything after the closing tag is cut
        /// off, each Object child gets an entry, and the last object with a non-zero Selected value
        /// is selected without asking the container. The settings combo then moves to the setting
        /// named by the work directory, and the save button is disabled because freshly loaded data
        /// has no unsaved changes.
        /// </summary>
        public void SetXMLStream(string strXmlStream)
        {
            ClearList();
            try
            {
                // 15 is the length of "</SLTextFilter>", so xEnd points just past the closing tag.
                // When the tag is missing, xEnd is 14; for a longer stream the cut makes LoadXml
                // throw and the catch leaves the list empty.
                int xEnd = strXmlStream.IndexOf("</SLTextFilter>") + 15;

                if (xEnd < strXmlStream.Length)
                    strXmlStream = strXmlStream.Substring(0, xEnd);

                CurrentDoc.LoadXml(strXmlStream);
                XmlNodeList itemNode = CurrentDoc.SelectSingleNode("SLTextFilter").SelectNodes("Object");
                int nSelected = -1;
                for (int i = 0; i < itemNode.Count ; i++)
                {
                    XmlNode objNode = itemNode.Item(i);
                    XmlAttributeCollection attrList = objNode.Attributes;
                    string id = attrList["id"].Value;
                    AddListItem(objNode);
                    
                    try
                    {
                        // A missing, empty or non-numeric Selected value is ignored; the inner
                        // catch covers Convert.ToInt32 so one bad value does not stop the loop.
                        var selectedAttr = attrList["Selected"];
                        if (selectedAttr != null && selectedAttr.Value.Length > 0)
                        {
                            if (System.Convert.ToInt32(selectedAttr.Value) != 0)
                            {
                                nSelected = i;
                            }
                        }
                    }
                    catch { }
                }
                if (nSelected > -1)
                {
                    SelectItem(nSelected, false);
                }
                // The selection changes only when the combo shows a different name than the work
                // directory's last folder, and only if that name is in the combo.
                string szTst1 = (string)m_cmbSettings.SelectedItem;
                string szSet = GetCurrentSettingName();
                if(szSet != szTst1)
                {
                    int index = m_cmbSettings.Items.IndexOf(szSet);
                    if(index > -1)
                    {
                        m_cmbSettings.SelectedIndex = index;
                    }
                }
            }
            catch (Exception) { }
            // Reached even after an exception, so loading a stream always ends with the settings
            // marked unchanged.
            m_btnSaveSettings.IsEnabled = false;
        }

        /// <summary>
        /// Adds a list entry for an object the container created. For an image with a source, the
        /// path is added once to the Cancel-delete list and taken off the OK-delete list, so an
        /// image removed and added again in one session is not deleted on OK. Errors are caught and
        /// discarded.
        /// </summary>
        public void NewObjectInserted(string strXMLNode, int nIndex)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strXMLNode);

                AddListItem(xmlDoc.FirstChild);

                if (GetXMLAttrib(strXMLNode, "Type") == "Image")
                {
                    string src = GetXMLAttrib(strXMLNode, "src");
                    if (src.Length > 0)
                    {
                        if (m_lstDeleteOnCancel.IndexOf(src) < 0)
                        {
                            m_lstDeleteOnCancel.Add(src);
                        }
                        if (m_lstDeleteOnOk.IndexOf(src) > -1)
                        {
                            m_lstDeleteOnOk.Remove(src);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                string strErrMsg = ex.Message;
            }
        }

     /// <summary>
        /// Remove a Object from my obect list
        /// </summary>
  
     public void ObjectRemoved(int nIndex, string strXmlNode)
       {
            // Drops the entry and its description label for a removed object. A removed image's
            // source joins the OK-delete list once, so the file is deleted only when the dialog is
            // confirmed.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strXmlNode);
                
                XmlNode theNode = xmlDoc.FirstChild;
                // The id is mapped the way AddListItem built the button Name; WPF rejects a Name
                // that is not a valid identifier, such as one holding '-', ' ', '.', '/' or '\\'.
                string strElId = theNode.Attributes["id"].Value.Replace('-', '_').Replace(' ', '_').Replace('.', '_').Replace('/', '_').Replace('\\', '_');
                ToggleButton el = NodeElements[strElId] as ToggleButton;
                if (el != null)
                {
                    m_lstWMObjects.Children.Remove(el);
                }
                
                NodeElements.Remove(strElId);

                // The label key uses only the '-' and ' ' replacements, the same two AddListItem
                // applies to label names.
                string strLblId = "Descr_" + theNode.Attributes["id"].Value.Replace('-', '_').Replace(' ', '_');
                Lables.Remove(strLblId);
                if (GetXMLAttrib(strXmlNode, "Type") == "Image")
                {
                    string src = GetXMLAttrib(strXmlNode, "src");
                    if (src.Length > 0)
                    {
                        if (m_lstDeleteOnOk.IndexOf(src) < 0)
                        {
                            m_lstDeleteOnOk.Add(src);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string strErrMsg = ex.Message;
            }
        }

        /// <summary>
        /// Writes the id of the current XMLObject into the Label of the entry at nIndex; when no
        /// such Label is found, nothing changes.
        /// </summary>
        public void ObjectRenamed(int nIndex)
        {
            try
            {
                Label testLabelCtrl = GetListItemLabel(nIndex);
                if (testLabelCtrl != null)
                {
                    var name = GetXMLAttrib(XMLObject, "id");
                    testLabelCtrl.Content = name;
                }
            }
            catch { };
        }


        /// <summary>
        /// Scans back from the end for the last '\\', '/' or ':'. Everything up to and including it
        /// becomes dir and the rest becomes name. Example: "pics/logo.png" gives "pics/" and
        /// "logo.png"; a path with no separator gives an empty dir and the whole path as name.
        /// </summary>
        private static void SplitPath(string path, out string dir, out string name)
        {
            int n = path.Length;
            for (; n > 0; n--) {
                char c = path[n - 1];
                if (c == '\\' || c == '/' || c == ':') break;
            }
            dir = path.Substring(0, n);
            name = path.Substring(n);
        }

        // create a line in ListBox
        private void AddListItem(XmlNode node)
        {
            // Builds one list entry: a ToggleButton tagged with the object id whose content is a
            // horizontal DATA row holding an eye toggle, a type icon and a description, which is
            // the text for Text objects and the file name for images. The button and the
            // description are also stored in the two caches, and the handlers for selection, drag
            // reordering and the eye toggle are attached.
            ToggleButton elementButton = new ToggleButton();
            elementButton.Tag = node.Attributes["id"].Value;
            elementButton.Style = this.Resources["ObjectSelector"] as Style;

            elementButton.Click += new RoutedEventHandler(wmListItem_Click);
            elementButton.MouseMove += wmListItem_MouseMove;
            elementButton.PreviewMouseLeftButtonDown += wmListItem_PreviewMouseLeftButtonDown;
            elementButton.PreviewMouseMove += wmListItem_PreviewMouseMove;
            elementButton.PreviewMouseLeftButtonUp += wmListItem_PreviewMouseLeftButtonUp;
            // The id becomes the Name with '-', ' ', '.', '/' and '\\' replaced by '_', because
            // WPF accepts only valid identifiers as Names; ObjectRemoved builds the same string to
            // find the button again.
            elementButton.Name = node.Attributes["id"].Value.Replace('-', '_').Replace(' ', '_').Replace('.', '_').Replace('/', '_').Replace('\\', '_');
            elementButton.AllowDrop = true;

            StackPanel field = new StackPanel();
            NodeElements.Add(elementButton);
            field.Orientation = System.Windows.Controls.Orientation.Horizontal;
            field.Height = 25;
            field.Tag = "DATA";

            #region eye Button

            ToggleButton eyeBtn = new ToggleButton();
            eyeBtn.Tag = node.Attributes["id"].Value;
            // The EYEBTN_ prefix is how MouseIsOnEyeButton recognizes the eye toggle inside the
            // row.
            eyeBtn.Name = "EYEBTN_" + elementButton.Name;
            eyeBtn.Style = this.Resources["EyeBtnStyle"] as Style;
            eyeBtn.IsChecked = false;

            // A checked eye means hidden: Visibility "0" in the node checks it, matching the
            // values the mouse-up handler writes when the eye is toggled.
            if (node.Attributes["Visibility"] != null && node.Attributes["Visibility"].Value == "0")
            {
                eyeBtn.IsChecked = true;
            }

            field.Children.Add(eyeBtn);
            #endregion

            TextBlock lblDescription = new TextBlock();

            InitIconDragDrop(lblDescription);

            lblDescription.Style = this.Resources["ElementDescription"] as Style;
            Image icon = new Image();
           
            string src = "";
            
            // Only Text and Image get an icon and a description; any other type leaves the icon
            // empty and the description blank.
            switch (node.Attributes["Type"].Value)
            {
                case "Text":
                    icon.Source = new BitmapImage(new Uri(@"pack://application:,,,/JaldaVo;component/Images/WatermarkImages/Icon_text.png", UriKind.Absolute));
                    src = node.Attributes["txt"].Value;
                    break;
                case "Image":
                    icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/JaldaVo;component/Images/WatermarkImages/Icon_bild.png", UriKind.Absolute));
                    String path = node.Attributes["src"].Value;
                    SplitPath(path, out string _s, out string _f);
                    src = _f;
                    break;
            }


            icon.Stretch = System.Windows.Media.Stretch.None;
            icon.Margin = new Thickness(14, 0, 0, 0);

            field.Children.Add(icon);

            lblDescription.Text = src;
            field.Children.Add(lblDescription);
            elementButton.Content = field;

            // The label name replaces only '-' and ' ', and ObjectRemoved builds its key with the
            // same two replacements.
            lblDescription.Name = "Descr_" + node.Attributes["id"].Value.Replace('-', '_').Replace(' ', '_');
            Lables.Add(lblDescription);
            
            m_lstWMObjects.Children.Add(elementButton);
 
        }

        /// <summary>
        /// Checks the toggle button whose Tag equals the id and unchecks every other toggle button;
        /// non-toggle children are left alone.
        /// </summary>
        private void EnsureSelected(string id)
        {
            int i = 0;
            foreach (FrameworkElement element in m_lstWMObjects.Children)
            {
                if (element.Tag != null && element.Tag.ToString() == id)
                {
                    if (element is ToggleButton )
                        (element as ToggleButton).IsChecked = true;
                }
                else
                {
                    if (element is ToggleButton)
                        (element as ToggleButton).IsChecked = false;
                }
                i+=1;
            }
        }

        /// <summary>
        /// These OnUpdateElements overloads let controls with different event argument types share
        /// the UpdateElements path.
        /// </summary>
        private void OnUpdateElements(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateElements(sender);
        }

        /// <summary>
        /// Re-raises the move on the object panel, shows the pointer position in CursorInfo and
        /// marks the event handled.
        /// </summary>
        private void wmListItem_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            m_lstWMObjects.RaiseEvent(e);
            Point currentPos = e.GetPosition(this);
            CursorInfo.Text = String.Format("Cursor te {0}:{1} , {2}", currentPos.X, currentPos.Y, (Mouse.LeftButton == MouseButtonState.Pressed).ToString());
            e.Handled = true;

        }

        /// <summary>
        /// Returns the eye toggle of a list entry when the mouse position in e hits it, found by
        /// the 7-character EYEBTN_ prefix among the row's toggles; null otherwise. Exceptions from
        /// hit testing are swallowed and also give null.
        /// </summary>
        private ToggleButton MouseIsOnEyeButton(ToggleButton btn, MouseButtonEventArgs e)
        {
            ToggleButton retButton = null;
            if (btn== null)
                return retButton; 
            try {
                if (btn.Content is StackPanel)
                {
                    foreach (UIElement elem in ((StackPanel)btn.Content).Children)
                    {
                        if (elem is ToggleButton)
                        {
                            ToggleButton _button = elem as ToggleButton;
                            if (_button.Name.Length > 7 && _button.Name.Substring(0, 7) == "EYEBTN_")
                            {
                                System.Windows.Point htp = e.GetPosition(elem);
                                if (VisualTreeHelper.HitTest(elem, htp) != null)
                                {
                                    retButton = _button;
                                    break;
                                }
                            }
                        }
                    }
                }
             }catch {
                        // coudl come from VisualTreeHelper.HitTest;
                        }
            return retButton;
         }

        private void wmListItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            m_lstWMObjects.RaiseEvent(e);
            e.Handled = true;
        }

        /// <summary>
        /// Mouse position at the press, relative to this control; the move handler measures the
        /// drag distance from it.
        /// </summary>
        Point firstElementClicked;
        /// <summary>
        /// The list button that was pressed; it holds mouse capture until the button-up handler
        /// releases it.
        /// </summary>
        ToggleButton CurrentlyMoved = null;
       
        /// <summary>
        /// Starts a possible drag: it records the button and the press position, selects the entry
        /// through the container, and captures the mouse so move and up events keep reaching this
        /// button outside its bounds. A press on the eye toggle is also re-raised on that toggle.
        /// Marking the preview handled also marks the paired bubbling mouse-down, so the toggle's
        /// own press handling does not run.
        /// </summary>
        private void wmListItem_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CursorInfo.Text = "Mouse Pressed!";
            CurrentlyMoved = (ToggleButton)sender;
            firstElementClicked = e.GetPosition(this);
            SelectItem(m_lstWMObjects.Children.IndexOf((sender as System.Windows.FrameworkElement)), true);
            CurrentlyMoved.CaptureMouse();
            e.Handled = true;
            ToggleButton eyeButton = MouseIsOnEyeButton(CurrentlyMoved, e);
            if (eyeButton != null)
            {
                eyeButton.RaiseEvent(e);
            }
        }

        /// <summary>
        /// isdrag turns true once the pointer has moved more than 6 pixels with the left button
        /// held; MoveBdr is the 2-pixel marker shown at the drop position.
        /// </summary>
        bool isdrag = false;
        UIElement CurrentCapture = null;
        Border MoveBdr = null;
        int nLastIndex;

        /// <summary>
        /// Ends a press. After a drag, when a marker is in the list and an object is loaded, the
        /// object is removed from the container and the list and reinserted at the marker's
        /// position; the marker is then removed. Without a drag, a release on the eye toggle flips
        /// the object's Visibility attribute and marks the settings as changed.
        /// </summary>
        private void wmListItem_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (CurrentlyMoved == null)
                return;
            CurrentlyMoved.ReleaseMouseCapture();
            e.Handled = true;
            if (isdrag)
            {
                isdrag = false;
                ToggleButton btnItem = CurrentlyMoved;
                // NotyfyControl stays false across the removal and reinsert and is set back to
                // true only after the marker is gone.
                _wsImageContainerHost.NotyfyControl = false;
                int nNewIndex = m_lstWMObjects.Children.IndexOf(MoveBdr);
                if ( nNewIndex > -1 && !String.IsNullOrEmpty(XMLObject))
                {
                    m_lstWMObjects.Children.Remove(CurrentlyMoved);
                    _wsImageContainerHost.RemoveObject(m_nSelectedItem, false);
                    // Any declaration before the Object element is dropped, so InsertObjectAtIndex
                    // gets the bare node.
                    int nFirstObjectPos = XMLObject.IndexOf("<Object");
                    if (!String.IsNullOrEmpty(XMLObject))
                        XMLObject = XMLObject.Substring(Math.Max(0, nFirstObjectPos));

                    // The marker index is read again because removing the button ahead of it
                    // shifts it down. Example: button at 1 and marker at 4; after the removal the
                    // marker is at 3, so the button goes to 3, just above the marker.
                    nNewIndex = m_lstWMObjects.Children.IndexOf(MoveBdr);
                    _wsImageContainerHost.InsertObjectAtIndex(nNewIndex, XMLObject);
                    m_lstWMObjects.Children.Insert(nNewIndex, btnItem);
                    m_nSelectedItem = nNewIndex;
                }

                if (MoveBdr != null)
                {
                    m_lstWMObjects.Children.Remove(MoveBdr);
                }
                _wsImageContainerHost.NotyfyControl = true;
            }
            else
            {
                ToggleButton eyeButton = MouseIsOnEyeButton(CurrentlyMoved, e);

                if (eyeButton != null)
                {
                    // Checked means hidden: unchecking sends Visibility "1" and checking sends
                    // "0", both with true.
                    if (eyeButton.IsChecked == true)
                    {
                        eyeButton.IsChecked = false;
                        _wsImageContainerHost.SetElementAttribById(eyeButton.Tag.ToString(), "Visibility", "1", true);
                    }
                    else
                    {
                        eyeButton.IsChecked = true;
                        _wsImageContainerHost.SetElementAttribById(eyeButton.Tag.ToString(), "Visibility", "0", true);
                    }
                    m_btnSaveSettings.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// A 2-pixel black bar that marks where a dragged entry will land.
        /// </summary>
        private Border CreateMover()
        {
            return new Border() { Background = new SolidColorBrush(Color.FromRgb(0, 0, 0)), Height = 2 };
        }

        /// <summary>
        /// Updates the cursor text and, for list buttons only, tracks a drag. Once the pointer is
        /// more than 6 pixels from the press on either axis with the left button held, isdrag stays
        /// set until the release. While dragging, the old marker is removed, every panel child is
        /// hit-tested at the pointer, and a new marker goes before the hit child, or after it when
        /// the pointer is more than 20 pixels down inside it.
        /// </summary>
        private void wmListItem_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point currentPos = e.GetPosition(this);
            CursorInfo.Text = String.Format("Cursor {0}:{1} , {2}", currentPos.X, currentPos.Y, (Mouse.LeftButton == MouseButtonState.Pressed).ToString());

            if (sender.GetType() != typeof(System.Windows.Controls.Primitives.ToggleButton))
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Example: pressed at (10, 40), a move to (12, 48) is 8 pixels on Y, so the drag
                // starts.
                if (Math.Abs(currentPos.X - firstElementClicked.X) > 6 || Math.Abs(currentPos.Y - firstElementClicked.Y) > 6)
                {
                    isdrag = true;
                }
            }
            if (isdrag && e.LeftButton == MouseButtonState.Pressed )
            {
              
                CursorInfo.Text = String.Format("Cursor {0}:{0} in drag", currentPos.X, currentPos.Y);
                currentPos = e.GetPosition(this);
                // Mover is placed at the left of its canvas, 10 pixels above the pointer.
                Canvas.SetLeft(Mover, 0);
                Canvas.SetTop(Mover, currentPos.Y - 10);

                int iNewIndex = -1;
                if (MoveBdr != null)
                {
                    m_lstWMObjects.Children.Remove(MoveBdr);
                }
                foreach (UIElement elem in m_lstWMObjects.Children)
                {
                    System.Windows.Point htp = e.GetPosition(elem);
                    if (VisualTreeHelper.HitTest(elem, htp) != null)
                    {
                        iNewIndex = m_lstWMObjects.Children.IndexOf(elem);
                        if (e.GetPosition(elem).Y > 20 )
                            iNewIndex += 1;
                    }
                }
                // No marker is placed at the selected entry's own index, nor when no child was
                // hit.
                if (m_nSelectedItem != iNewIndex && iNewIndex > -1)
                {
                    m_lstWMObjects.Children.Insert(iNewIndex, MoveBdr = CreateMover());
                    
                }
            }
        }

       
        private void MouseMoverObjectsPanel(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Releases the panel's capture and then focuses the container host through MouseDown.
        /// </summary>
        private void MouseUpObjectsPanel(object sender, MouseButtonEventArgs e)
        {
            m_lstWMObjects.ReleaseMouseCapture();
            MouseDown(sender,  e);

        }

        /// <summary>
        /// A left press captures the mouse for the panel; MouseUpObjectsPanel releases it again.
        /// </summary>
        private void MouseLBtnDownObjects(object sender, MouseButtonEventArgs e)
        {
            m_lstWMObjects.CaptureMouse();

        }
        #region Dialog buttons


        /// <summary>
        /// Switches the container between original size and scaled display. The tooltip shows the
        /// Scale text while checked and the Zoom text while unchecked, which is also the text the
        /// constructor starts with.
        /// </summary>
        private void OnToggleOrigSize(object sender,RoutedEventArgs e)
        {
           bool? use = m_btnOrigSize.IsChecked;
            _wsImageContainerHost.ShowOrigSize(use.Value);
            if (use.Value)
            {
                m_btnOrigSize.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.ToggleDisplay").ToString() + " / " + TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.Scale").ToString(); 
            }
            else
            {
                m_btnOrigSize.ToolTip = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.ToggleDisplay").ToString() + " / " + TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.Zoom").ToString(); 
            }
        }

        private void zoomPlus_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sends the chosen font name to the selected object unless SelectItem is loading values or
        /// nothing is selected; a null selection throws into the empty catch.
        /// </summary>
        private void OnTextFontChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                string strValue = "fname";
                
                string fontName = (string)m_cmbFonts.SelectedItem;
                if (fontName.Length > 0 && m_bIsInSelect == false && m_nSelectedItem > -1)
                {
                    _wsImageContainerHost.SetElementAttrib(m_nSelectedItem, strValue, fontName, true);
                }
            }
            catch { };

        }
        #endregion
        #region Position
        /// <summary>
        /// set alignment and apply to measure
        /// </summary>
        /// <param name="sender"></param>

      private void OnAlignmentSelected(Object sender, RoutedEventArgs e)
        {
            // For an alignment control, stores the new Orientation on the selected object with
            // false and moves it to that alignment in the container, using the same 2, 2 arguments
            // as the preset handler; ignored while SelectItem runs or with no selection.
            if (sender is AligmentControl)
            {
                AligmentControl _sender = sender as AligmentControl;
                string strValue = "Orientation";
                string newAlignment = _sender.Alignment;
                if (newAlignment != null && newAlignment.Length > 0 && m_bIsInSelect == false && m_nSelectedItem > -1)
                {
                    _wsImageContainerHost.SetElementAttrib(m_nSelectedItem, strValue, newAlignment, false);
                    string strid = GetXMLAttrib(XMLObject,"id");
                    _wsImageContainerHost.MoveObjectToPos(strid, newAlignment, 2, 2);
                }

            }
        }

      private void OnPositionSelected(Object sender, RoutedEventArgs e)
      {
          if (sender is AligmentControl)
          {
              AligmentControl _sender = sender as AligmentControl;
              var posStr = (_sender as AligmentControl).Alignment;
              if (posStr != null && posStr.Length > 0 )
              {
                  if (m_bIsInSelect == false && m_nSelectedItem > -1)
                  {
                  }
              }
          }
      }

        #endregion
        #region Text-/ImageSize

            /// <summary>
            /// Adapter so TextChanged can use the routed-event version below.
            /// </summary>
            private void OnWMObjectSizeChanged(object sender, TextChangedEventArgs e)
            {
                RoutedEventArgs testVar = e;
                OnWMObjectSizeChanged(sender, testVar);
            }
            /// <summary>
            /// For the m_ObjectSize box, turns the percent text into a factor and moves the size
            /// slider to it, clamped to the slider's range. When clamping changed the value, the
            /// box is rewritten in percent. Example: with a slider maximum of 2, typing 250 gives
            /// 2.5, which is clamped to 2, and the box then shows 200.
            /// </summary>
            private void OnWMObjectSizeChanged(object sender, RoutedEventArgs e)
        {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    if (tb.Name == "m_ObjectSize")
                    {
                        double val = ConvertPercentToDoubleString(tb.Text);

                        // The slider value is rounded to 2 places like the converted text, so the
                        // slider is not moved when both agree at that precision.
                        double valSlider = Math.Round(m_SliderSize.Value, 2);

                        if (val != valSlider)
                        {
                            double _origVal = val;
                            _origVal = Math.Min(_origVal, m_SliderSize.Maximum);
                            _origVal = Math.Max(_origVal, m_SliderSize.Minimum);
                            m_SliderSize.Value = _origVal;
                            if (_origVal != val)
                            {
                                tb.Text = (_origVal * 100).ToString();
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Turns text such as "85 %" into a factor: '%' and spaces are removed, the number is
        /// rounded to a whole percent and divided by 100, then rounded to 2 places. Example: "85 %"
        /// gives 0.85 and "150" gives 1.5. Null gives 0; text that does not parse, including an
        /// empty box, gives 1.
        /// </summary>
        private double ConvertPercentToDoubleString(string strValue)
        {
            if (strValue == null )
            {
                return 0;
            }
            double dRet = 0;
            try
            {
                strValue = strValue.Replace("%","");
                strValue = strValue.Replace(" ", "");
                strValue.Trim();
                dRet = Math.Round(Math.Round(System.Convert.ToDouble(strValue )) / 100, 2);
            }
            catch {
                // if strValue is empty and user clear the box we do expect last
                dRet = 1;
            };
            return dRet;
        }

        #endregion

        /// <summary>
        /// Pushes control edits to the container. ConfigData is refreshed and written to a string;
        /// when that differs from XMLObject, the save button is enabled if the attributes differ,
        /// XMLObject takes the new XML, and if the node text changed, the Object part goes to
        /// UpdateNode and the matching preset is selected again. The entry's description is then
        /// updated from txt or src. Nothing happens without an element id, and all errors are
        /// swallowed.
        /// </summary>
        private void UpdateElements(object sender)
        {
            try
            {
                if (!String.IsNullOrEmpty(ElementID.Text))
                {
                    TextWriter writeString = new StringWriter(new StringBuilder());
                    ConfigData.Refresh();
                    ConfigData.Document.Save(writeString);
                    string newXmlObject = writeString.ToString();
                    if (String.IsNullOrEmpty(newXmlObject))
                    {
                        return;
                    }

                    // Identical XML means the edit changed nothing, so there is no update, no
                    // preset search and no label change.
                    if (newXmlObject == XMLObject) return;

                    bool bChanged = true;
                    int iIndex = -1;
                    if (!String.IsNullOrEmpty(newXmlObject))
                    {
                        iIndex = newXmlObject.IndexOf("<Object");
                        if (iIndex > -1 && XMLObject != null)
                        {
                            string sOldXmlObject = XMLObject;
                            string ssNewXmlObject = newXmlObject.Substring(iIndex);
                            // Both strings are cut at their last "/>" and trailing whitespace is
                            // trimmed, so only the element head with its attributes is compared,
                            // not the closing part.
                            int iEnd = ssNewXmlObject.LastIndexOf("/>");
                            int iOldEnd = sOldXmlObject.LastIndexOf("/>");
                            if (iEnd > 0 && iOldEnd > 0)
                            {
                                ssNewXmlObject = ssNewXmlObject.Substring(0, iEnd);
                                sOldXmlObject = sOldXmlObject.Substring(0, iOldEnd);
                                ssNewXmlObject = ssNewXmlObject.TrimEnd();
                                sOldXmlObject = sOldXmlObject.TrimEnd();
                                iEnd = ssNewXmlObject.Length;
                                iOldEnd = sOldXmlObject.Length;
                            }
                            // Different lengths count as a change; equal lengths are compared
                            // character by character. bChanged stays true when no "<Object" was
                            // found or XMLObject is null.
                            if (iEnd != iOldEnd)
                            {
                                bChanged = true;
                            }
                            else
                            {
                                bChanged = false;
                                for (int iPos = 0; iPos < ssNewXmlObject.Length; iPos++)
                                {
                                    char c1 = ssNewXmlObject[iPos];
                                    char c2 = XMLObject[iPos];
                                    if (c1 != c2)
                                    {
                                        bChanged = true;
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }
                    // This method only switches the save button on, never off; CompareNodes
                    // reports no change when the attribute values match even if the text differs.
                    if (m_btnSaveSettings.IsEnabled == false && XMLObject != null && CompareNodes(XMLObject, newXmlObject) != 0)
                        m_btnSaveSettings.IsEnabled = true;
                    XMLObject = newXmlObject;
                    if (bChanged && !String.IsNullOrEmpty(XMLObject))
                    {
                        // Math.Max keeps the whole string when no "<Object" was found (iIndex -1);
                        // otherwise any declaration before the element is dropped.
                        _wsImageContainerHost.UpdateNode(ElementID.Text, XMLObject.Substring(Math.Max(0, iIndex)));

                        SelectPreset();
                    }

                    // For images the label shows the full src here, while AddListItem shows only
                    // the file name from SplitPath.
                    TextBlock changedLabel = (TextBlock)Lables["Descr_" + ElementID.Text.Replace(' ', '_')];
                    XmlNode theNode = ConfigData.Document.GetElementsByTagName("Object")[0];
                    if (theNode.Attributes["Type"].Value == "Text")
                    {
                        changedLabel.Text = theNode.Attributes["txt"].Value;
                    }
                    else
                    {
                        changedLabel.Text = theNode.Attributes["src"].Value;
                    }
                }
            }catch (Exception ) {}

        }

        private void OnUpdateElements(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateElements(sender);
        }


        private void OnUpdateElements(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateElements(sender);
        }
        
        /// <summary>
        /// Runs UpdateElements for any color change, then handles fully transparent picks for the
        /// two background colors. When the picked value has 9 characters and alpha "00", is not all
        /// zero, and the stored value is exactly "#00000000", the picked color gets alpha "40" for
        /// the background or "80" for its border. That value is written with true after
        /// UpdateElements. Example: picking "#00FF0000" for the background over "#00000000" stores
        /// "#40FF0000".
        /// </summary>
        private void OnUpdateElements(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            // do not overwrite "#00" from StudioLine so only use new old value if there is a new one
            string strSetValue = "";
            string strOldValue = "";
            bool bDoSet = false;
            if (sender is ColorCanvas)
            {
                ColorCanvas _sender = sender as ColorCanvas;
                if (_sender.Name != null )
                {
                    string strSpecialPrefix  = "#40";
                    switch (_sender.Name)
                    {
                    case "BackgroundCol":
                        strSetValue = "Background-Color";
                        break;
                    case "BackgroundBorderCol":
                        strSetValue = "Background-Border-Color";
                        strSpecialPrefix = "#80";
                        break;
                    default:
                        break;
                    }

                    if (strSetValue.Length > 0 && _sender.HexadecimalString != null && _sender.HexadecimalString.Length == 9 
                        && _sender.HexadecimalString != "#00000000" && _sender.HexadecimalString.Substring(0,3) == "#00")
                    {
                        strOldValue = GetXMLAttrib(this.XMLObject, strSetValue);
                        if(strOldValue == "#00000000")
                        {
                            if(m_bIsInSelect == false && m_nSelectedItem > -1)
                            {
                                strOldValue = strSpecialPrefix + _sender.HexadecimalString.Substring(3);
                                bDoSet =true;
                            }
                        }
                    }
                        
                }
            }
           
            UpdateElements(sender);
            // The adjusted value is sent after UpdateElements, so it is the last write for that
            // attribute.
            if (bDoSet)
            {
                _wsImageContainerHost.SetElementAttrib(m_nSelectedItem, strSetValue, strOldValue, true);
            }
        }
        private void m_cmbFontSize_ManipulationCompleted(System.Object sender, ManipulationCompletedEventArgs e)
        {
            UpdateElements(sender);
        }

        /// <summary>
        /// Font-size changes from the combo also reach the object through UpdateElements.
        /// </summary>
        private void m_cmbFontSize_SourceUpdated(System.Object sender, DataTransferEventArgs e)
        {
            UpdateElements(sender);
        }


        private void OnUpdateElements(object sender, DataTransferEventArgs e)
        {
            UpdateElements(sender);
        }

        private void InitIconDragDrop(UIElement element)
        {
        }

        /// <summary>
        /// Stores the screen cursor position at the press on the popup's move area and stops the
        /// event there.
        /// </summary>
        private void Popup_MouseDown4Move(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            firstClickPoint = System.Windows.Forms.Cursor.Position;
            e.Handled = true;
        }
        private System.Drawing.Point firstClickPoint;
        private System.Drawing.Point lastClickPoint;
        private System.Drawing.Point initialPosOfPopup;




        /// <summary>
        /// Maps a point from the main window's content into m_DlgGrid coordinates and hit-tests the
        /// grid there. It returns a one-element sequence holding the hit element, which is null
        /// when the hit visual is not a UIElement, or null when the main window has no visual
        /// content or nothing is hit.
        /// </summary>
        public  IEnumerable<UIElement> FindGraphicsInHostCoordinates(Point intersectingPoint)
        {
            Visual visual = Application.Current.MainWindow.Content as Visual;
            if (visual == null)
            {
                return null;
            }
            intersectingPoint = visual.TransformToVisual(m_DlgGrid).Transform(intersectingPoint);
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(m_DlgGrid, intersectingPoint);
            if (hitTestResult == null)
            {
                return null;
            }

            return (new[] {hitTestResult.VisualHit as UIElement});
        }

        #region PopupSizeing

            /// <summary>
            /// Saves the selected object's look as a new preset. The preset file is loaded again, a
            /// new Object with Type "Settings" and the typed name gets the current attributes that
            /// are not excluded below, and it is appended under the Text or Img branch chosen by
            /// _TextOrImg. The file is saved, the preset list switches to the saved document and
            /// the popup holding the sender closes. If the file cannot be loaded, the error is
            /// traced and nothing is saved.
            /// </summary>
            private void OnSavePreset(System.Object sender, System.Windows.RoutedEventArgs e)
            {
                ConfigData.Refresh();
                string Directory = "Object";
                XmlDocument output = new XmlDocument();
                try
                {
                    output.Load(_ConfigFile);
                }
                catch (Exception ex) { Trace.WriteLine(ex.Message); return; };

                

                XmlElement newPreset = output.CreateElement(Directory);
                XmlNode y = output.CreateNode(XmlNodeType.Attribute, "Type", "");
                y.Value = "Settings";
                newPreset.Attributes.SetNamedItem(y);
                y = output.CreateNode(XmlNodeType.Attribute, "Name", "");
                y.Value = SaveAsName.Text;
                newPreset.Attributes.SetNamedItem(y);
                // The excluded names cover id, type, text, font name, position, size, scaling,
                // selection, angle, orientation, tiling, spacing and source, so the preset keeps
                // only the remaining attributes of the object.
                foreach (XmlAttribute a in ConfigData.Document.DocumentElement.Attributes)
                {
                    if (a.Name != "Type"
                         && a.Name != "fszOrig"
                         && a.Name != "txt" && a.Name != "fname" && a.Name != "fcalcs" && a.Name != "txtlines" && a.Name != "fszOrig="
                         && a.Name != "id" 
                         && a.Name != "X" && a.Name != "Y" && a.Name != "pX" && a.Name != "pY" && a.Name != "Width" && a.Name != "Height"
                         && a.Name != "CalcW" && a.Name != "CalcH" && a.Name != "ScaleFactor" && a.Name != "ScaleP" && a.Name != "Selected" && a.Name != "Angle="
                         && a.Name != "Orientation" && a.Name != "Tiled" && a.Name != "Angle" && a.Name != "Spacing" && a.Name != "Source" && a.Name != "Src" && a.Name != "src"
                         )
                    {
                        XmlNode n = output.CreateNode(XmlNodeType.Attribute, a.Name, a.NamespaceURI);
                        n.Value = a.Value;
                        newPreset.Attributes.SetNamedItem(n);
                    }
                }

                output.DocumentElement[_TextOrImg].AppendChild(newPreset);
                output.Save(_ConfigFile);
                foreach (XmlNode node in SelectionList.Document.DocumentElement.SelectNodes("Text/Object"))
                {
                    node.Attributes["Name"].Value = TranslationByMarkupExtension.TranslationManager.Instance.TryToTranslate(node.Attributes["Name"].Value).ToString();
                }
                foreach (XmlNode node in SelectionList.Document.DocumentElement.SelectNodes("Img/Object"))
                {
                    node.Attributes["Name"].Value = TranslationByMarkupExtension.TranslationManager.Instance.TryToTranslate(node.Attributes["Name"].Value).ToString();
                }

                // Pointing the preset list at the saved document makes the new preset appear in
                // it.
                m_StandardSettings.DataContext = output;
                this.OnPopupCloseClick(sender, e);
            }

            private void OnTextSaveChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
            {
                SaveButton.IsEnabled = true;
            }

            /// <summary>
            /// Walks up the logical parents from the sender to the first Popup and closes it; a
            /// sender outside any Popup changes nothing.
            /// </summary>
            private void OnPopupCloseClick(System.Object sender, System.Windows.RoutedEventArgs e)
            {
                FrameworkElement _pFm = sender as FrameworkElement;
                while ( _pFm != null )
                {
                    _pFm = _pFm.Parent as FrameworkElement;
                    if (_pFm is Popup)
                    {
                        (_pFm as Popup).IsOpen = false;
                        break;
                    }
                }
            }

            /// <summary>
            /// Focus in the name box opens the settings popup and keeps it open while typing.
            /// </summary>
            private void OnTextboxGotKeyboardFocus(object sender, RoutedEventArgs e)
            {
                m_SettingsPopup.IsOpen = true;
                m_SettingsPopup.StaysOpen = true;
            }
            /// <summary>
            /// On losing focus, the popup may close on outside clicks again unless HoldClose is
            /// checked.
            /// </summary>
            private void OnTextboxLostKeyboardFocus(object sender, RoutedEventArgs e)
            {
                if (HoldClose.IsChecked == false)
                    this.m_SettingsPopup.StaysOpen = false;
            }

            private void StayOpenClose(System.Object sender, System.Windows.RoutedEventArgs e)
            {
            }
            /// <summary>
            /// Same parent walk as OnPopupCloseClick, but it sets the popup's StaysOpen to the
            /// check box state; the sender is cast to CheckBox, so another sender type throws.
            /// </summary>
            private void StayOrCloseMenu(System.Object sender, System.Windows.RoutedEventArgs e)
            {
                FrameworkElement _pFm = sender as FrameworkElement;
                bool set = ((CheckBox)sender).IsChecked == true;
                while ( _pFm != null )
                {
                    _pFm = _pFm.Parent as FrameworkElement;
                    if (_pFm is Popup)
                    {
                        (_pFm as Popup).StaysOpen = set;
                        break;
                     }
                }
            }
        #endregion

        /// <summary>
        /// The current setting's name is the last folder of m_strXMLWorkDir: trailing backslashes
        /// are removed and the text after the last one left is returned. Example: "Root\Sets\Mine\"
        /// gives "Mine". With no backslash after the first character, the result is empty.
        /// </summary>
        private string GetCurrentSettingName()
        {
            string ret="";
            string file = m_strXMLWorkDir;
            file = file.TrimEnd('\\');
            int i = file.LastIndexOf('\\');
            if (i > 0)
            {
                ret = file.Substring(i + 1);
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the settings combo from a native string of names separated by CRLF; empty lines
        /// and names already listed are skipped. If the current setting's name is found (ignoring
        /// case), it is selected unless strParms contains ";SkipSelection;"; otherwise the combo
        /// shows the new-file placeholder. Showing the placeholder sets edit-only mode, and on the
        /// first fill of an empty combo the hint timer starts when names exist.
        /// </summary>
        public void FillSettingsList(IntPtr pSettings, string strParms)
        {
            bool skip = true;
            try
            {
                // skip is true only when the combo had no text and no items before this call, so
                // the hint appears on the first fill and not on later refreshes.
                skip = (String.IsNullOrEmpty(m_cmbSettings.Text) && m_cmbSettings.Items.Count == 0);
                m_cmbSettings.Items.Clear();
            }
            catch (Exception e)
            {
                string sStr = e.Message;
            }
            // PtrToStringAuto reads a null-terminated string in the platform default character
            // set, which is Unicode on Windows.
            string strList = Marshal.PtrToStringAuto(pSettings);
            string szItem = "";
            string _SzCurSettings = GetCurrentSettingName();
            int nCurSettingIndex = -1;
            while (strList.Length > 0)
            {
                // Example: "A\r\n\r\nB" yields "A", then an empty item that is skipped, then "B"
                // as the last piece with no CRLF after it.
                int i = strList.IndexOf("\r\n");
                if (i == 0)
                {
                    szItem = "";
                    strList = strList.Substring(i + 2);
                }
                else if (i > 0)
                {
                    szItem = strList.Substring(0, i);
                    strList = strList.Substring(i + 2);
                }
                else
                {
                    szItem = strList;
                    strList = "";
                }
                if (szItem.Length > 0)
                {
                    int index = -1;
                    if (m_cmbSettings.Items.IndexOf(szItem) < 0)
                    {
                        index = m_cmbSettings.Items.Add(szItem);
                    }
                    if (String.Compare(szItem, _SzCurSettings, true) == 0)
                    {
                        nCurSettingIndex = index;
                    }
                }
            }
            if (nCurSettingIndex != -1)
            {
                if (strParms.IndexOf(";SkipSelection;") < 0)
                {
                    m_cmbSettings.SelectedIndex = nCurSettingIndex ;
                }
            }
            else
            {
                m_cmbSettings.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString();
            }
            // Edit-only mode is set whenever the combo ends up showing the placeholder text.
            if (String.Compare(m_cmbSettings.Text, TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString() ) == 0)
            {
                m_bEditOnly = true;
                if (skip && m_cmbSettings.Items.Count > 0)
                {
                    _timerNewWatermark.Start();
                }
            }
        }

        /// <summary>
        /// Handles a change of the chosen setting. With unsaved changes and a selected entry, the
        /// placeholder name asks whether to drop the changes and on No restores the placeholder,
        /// while a real name saves them first; with unsaved changes and no selection it stops.
        /// Then, if the chosen name differs from the current one, the host loads it, the first
        /// object is selected, ConfigData is reloaded, XMLObject is cleared and the settings-loaded
        /// timer starts.
        /// </summary>
        private void OnSettingsLoaded(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (m_btnSaveSettings.IsEnabled)
            {
                if (m_cmbSettings.SelectedIndex != -1)
                {
                    // new Name
                    if (String.Compare(m_cmbSettings.Text, TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString()) == 0)
                    {
                        string strText = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.SettingIsChanged").ToString(); 
                        string strCaption = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.WatermarkSettings").ToString();

                        if (SLMsgBox.ShowModal(this, strText, strCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        {
                            m_cmbSettings.Focus();
                            this.m_cmbSettings.IsDropDownOpen = false;
                            this.m_cmbSettings.SelectedItem = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString();
                            m_cmbSettings.SelectedValue = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString();
                            m_cmbSettings.SelectedIndex = -1;
                            return;
                        }
                    }
                    else
                    {
                        m_bEditOnly = false;
                        SaveSettings(false);
                    }
                }
                else
                {
                    return;
                }
            }
            m_btnSaveSettings.IsEnabled = false;
            string strCurSetting = GetCurrentSettingName();
            string strNewSetting = (string)m_cmbSettings.SelectedItem;
            if (strNewSetting != null &&  strNewSetting.Length > 0 && strNewSetting != strCurSetting)
            {
                actH.Perform("SelectWatermarkSetting", strNewSetting);
                SelectItem(0, true);
                UpdateDS();
                XMLObject = null;
                // 350 ms later the tick disables the save button again, clearing any change flag
                // raised while the new setting was applied.
                _timerSettingsLoaded.Start();
            }
        }

        private void timerSettingsLoaded_Tick(object sender, EventArgs e)
        {
            _timerSettingsLoaded.Stop();
            m_btnSaveSettings.IsEnabled = false;
        }

        /// <summary>
        /// Shows the hint asking for a new name or a saved setting at offsets ActualWidth − 2 and
        /// −ActualHeight / 2 from the settings combo; for a 120 by 22 combo that is (118, −11).
        /// </summary>
        private void timerNewWatermark_Tick(object sender, EventArgs e)
        {
            _timerNewWatermark.Stop();
            string szMsg = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.EnterNewOrSelectSavedSettings").ToString();
            FrameworkElement caller = m_cmbSettings;
            m_Info.ShowInfo(szMsg, caller, caller.ActualWidth - 2, -caller.ActualHeight / 2);
        }


        private void OnSaveSettingsClicked(object sender, RoutedEventArgs e)
        {
            SaveSettings(false);
        }

        /// <summary>
        /// After confirmation, switches the host to a neighbouring setting, the one before or else
        /// the one after, and then deletes the chosen one. Example: with three settings and the
        /// first selected, the second is loaded; with a single setting the index clamps back to 0,
        /// so no switch happens before the delete.
        /// </summary>
        private void OnDeleteSettingsClicked(object sender, RoutedEventArgs e)
        {
            string strCurSetting = (string)m_cmbSettings.SelectedItem;

            string strText = String.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.DeleteSettingsWarning").ToString(), strCurSetting);
            string strCaption = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.WatermarkSettings").ToString();

            if (SLMsgBox.ShowModal(this, strText, strCaption, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            int nCurSettingIndex = m_cmbSettings.SelectedIndex;
            int nNewIndex = nCurSettingIndex - 1;
            if (nNewIndex < 0)
            {
                nNewIndex = nCurSettingIndex + 1;
                if (nNewIndex > m_cmbSettings.Items.Count - 1)
                {
                    nNewIndex = m_cmbSettings.Items.Count - 1;
                }
            }
            if (nNewIndex > -1 && nNewIndex != nCurSettingIndex && nNewIndex < m_cmbSettings.Items.Count)
            {
                string strNewSetting = (string)m_cmbSettings.Items[nNewIndex];
                actH.Perform("SelectWatermarkSetting", strNewSetting);
            }

            actH.Perform("DeleteWatermarkSettings", strCurSetting);
        }

        /// <summary>
        /// Saves the settings under the name in the combo. The placeholder name opens the warning
        /// popup and returns false. A different name (ignoring case) refreshes the list without
        /// selecting and asks before overwriting an existing setting, returning false on Cancel.
        /// With unsaved changes outside edit-only mode, No returns true without saving. After the
        /// save, a save under a new name selects the new current setting if it is listed and
        /// deletes the session's added files from the old folder, while a save under the same name
        /// deletes the removed files.
        /// </summary>
        public bool SaveSettings(bool bNewSetting)
        {
            string strCurSetting = GetCurrentSettingName();
            // Captured before the save command runs; for a save under a new name the added-file
            // names are joined to this captured path.
            string strCurSettingsPath = m_strXMLWorkDir;
            string strNewSetting = m_cmbSettings.Text;

            if (String.Compare(m_cmbSettings.Text, TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString()) == 0)
            {
                m_cmbSettings.Focus();
                WarningMessage.IsOpen = true;
                return false;
            }
            if (String.Compare(strNewSetting, strCurSetting, true) != 0)
            {
                actH.Perform("RefreshSettingsList", ";SkipSelection;");
                m_cmbSettings.SelectedIndex = -1;
                if (m_cmbSettings.Items.IndexOf(strNewSetting) > -1)
                {
                    string strText = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.SettingsAlreadyExists").ToString(), strNewSetting);
                    string strCaption = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.WatermarkSettings").ToString();
                    if (SLMsgBox.ShowModal(this, strText, strCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                    {

                        return false;
                    }
                }
            }
            if (m_btnSaveSettings.IsEnabled && !m_bEditOnly)
            {
                string strText = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.SettingsChanged").ToString(), strNewSetting);
                string strCaption = TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.WatermarkSettings").ToString();
                if (SLMsgBox.ShowModal(this, strText, strCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return true;
                }
            }
            if (String.IsNullOrEmpty(strCurSetting))
            {
                SLMsgBox.ShowModal(this, "Need a Name", "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // With bNewSetting the host creates the setting first, then the name is added to the
            // combo and selected.
            if (bNewSetting)
            {
                actH.Perform("NewWatermarkSetting", strNewSetting );
                int nIndex = m_cmbSettings.Items.Add(strNewSetting);
                m_cmbSettings.SelectedIndex = nIndex;
            }

            m_btnSaveSettings.IsEnabled = false;
            actH.Perform("SaveWatermarkSettings", strNewSetting);
            if (!bNewSetting)
            {
                if (String.Compare(strNewSetting, strCurSetting, true) != 0)
                {
                    int index = m_cmbSettings.Items.IndexOf(GetCurrentSettingName());
                    if (index > -1)
                    {
                        m_cmbSettings.SelectedIndex = index;
                        while (m_lstDeleteOnCancel.Count > 0)
                        {
                            strCurSettingsPath = strCurSettingsPath.TrimEnd('\\');

                            // Example: a captured path "Root\Old\" and an entry "logo.png" give
                            // "Root\Old\logo.png" after the trailing backslash is trimmed and one
                            // is added back.
                            string strDeleteFile = strCurSettingsPath + "\\" + m_lstDeleteOnCancel[0];
                            actH.Perform("DeleteFilePath", strDeleteFile);
                            m_lstDeleteOnCancel.RemoveAt(0);
                        }
                        m_lstDeleteOnOk.Clear();

                    }
                }
                else
                {
                    while (m_lstDeleteOnOk.Count > 0)
                    {
                        string strDeleteFile = m_lstDeleteOnOk[0];
                        actH.Perform("DeleteFile", strDeleteFile);
                        m_lstDeleteOnOk.RemoveAt(0);
                    }
                    m_lstDeleteOnCancel.Clear();
                }

            }
            return true;
        }

        /// <summary>
        /// Confirms the dialog: the placeholder name blocks it, a failed SaveSettings stops it,
        /// then the list is cleared, the file lists are handled as described below, and the host is
        /// told about OK.
        /// </summary>
        private void OnOkClicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (String.Compare(m_cmbSettings.Text, TranslationByMarkupExtension.TranslationManager.Instance.Translate("wm.NewFileName").ToString()) == 0)
            {
                m_cmbSettings.Focus();
                WarningMessage.IsOpen = true;
                return;
            }
            if (SaveSettings(false) == false)
            return;
            ClearList();

            // The files removed in this session are deleted only after SaveSettings has succeeded.
            // The files added in this session are kept, so their list is cleared.
            // A save button that is still enabled means the settings were not saved, so the
            // removed files are kept.
            if (m_btnSaveSettings.IsEnabled)
            {
                m_lstDeleteOnOk.Clear();
            }
            while (m_lstDeleteOnOk.Count > 0)
            {
                string strDeleteFile = m_lstDeleteOnOk[0];
                actH.Perform("DeleteFile", strDeleteFile);
                m_lstDeleteOnOk.RemoveAt(0);
            }
            m_lstDeleteOnCancel.Clear();
            actH.Perform("OnOkClicked", "");
        }

        /// <summary>
        /// Discards the session: the list is cleared, the container restores the configuration
        /// stream it saved, the images added in this session are deleted, the removed-file list is
        /// dropped so those files stay, and the host is told about Cancel.
        /// </summary>
        private void OnCancelClicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            ClearList();
            WaterSignImageContainerHost.RestoreSavedXMLConfigStream(_wsImageContainerHost.m_pContainer);

            while (m_lstDeleteOnCancel.Count > 0)
            {
                string strDeleteFile = m_lstDeleteOnCancel[0];
                actH.Perform("DeleteFile", strDeleteFile);
                m_lstDeleteOnCancel.RemoveAt(0);
            }
            m_lstDeleteOnOk.Clear();

            actH.Perform("OnCancelClicked", "");
        }

        /// <summary>
        /// First lets the host pick an image through SelectDesktopOrArchiveImage, which may fill
        /// strFileOpen. An empty result opens a file dialog instead, while "Canceled" and "Delayed"
        /// add nothing. A chosen file is registered with AddFile, created as an Image object and
        /// selected when its index is the last list position; exceptions are swallowed.
        /// </summary>
        private void OnAddImageClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                strFileOpen = "";
                actH.Perform("SelectDesktopOrArchiveImage", null);
                if (String.IsNullOrEmpty(strFileOpen))
                {
                    System.Windows.Forms.OpenFileDialog fileOpen = new System.Windows.Forms.OpenFileDialog();
                    fileOpen.Filter = "Image Files(*.JPG;*.PNG;*.TIF;*.BMP|*.JPG;*.PNG;*.TIF;*.BMP|All files|*.*";
                    if (fileOpen.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string sFileOpen = fileOpen.FileName;
                        actH.Perform("AddFile", sFileOpen);
                        int nIndex = _wsImageContainerHost.NewObject("Image", sFileOpen, "");
                        if (nIndex > -1)
                        {
                            if (nIndex == m_lstWMObjects.Children.Count - 1)
                            {
                                SelectItem(nIndex , true);
                                UpdateDS();
                            }
                        }
                    }
                    fileOpen.Dispose();
                }
                else
                {
                    if (strFileOpen != "Canceled" && strFileOpen != "Delayed")
                    {
                        AddImage(strFileOpen);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Public form of the add path for a file chosen elsewhere: the same AddFile, NewObject and
        /// conditional selection as the dialog branch, ignoring null, empty, "Canceled" and
        /// "Delayed".
        /// </summary>
        public void AddImage(string strFileOpen)
        {
            if (!String.IsNullOrEmpty(strFileOpen))
            {
                if (strFileOpen != "Canceled" && strFileOpen != "Delayed")
                {
                    actH.Perform("AddFile", strFileOpen);
                    int nIndex = _wsImageContainerHost.NewObject("Image", strFileOpen, "");
                    if (nIndex > -1)
                    {
                        if (nIndex == m_lstWMObjects.Children.Count - 1)
                        {
                            SelectItem(nIndex, true);
                            UpdateDS();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Deletes the selected object. Its button is found by the id with spaces replaced and is
        /// collapsed rather than removed, the container removes the object, and the selection moves
        /// to the same index, or to the last panel position when that index is past the end.
        /// </summary>
        private void OnDeleteImageClicked(object sender, RoutedEventArgs e)
        {
            if (NodeElements.Count == 0 || ElementID.Text.Length == 0)
            {
              return;
            }
            ToggleButton theNode = NodeElements[ElementID.Text.Replace(' ', '_')] as ToggleButton;
            int i = m_nSelectedItem;
            if (theNode != null)
            {
                theNode.Visibility = System.Windows.Visibility.Collapsed;
            }
            try
            {
                if (m_nSelectedItem > -1)
                {
                    _wsImageContainerHost.RemoveObject(m_nSelectedItem, true);
                }
            }
            catch { };
            m_nSelectedItem = -1;
            // An index of -1 stays -1 here, and SelectItem does not apply a negative index.
            i = Math.Min(i, m_lstWMObjects.Children.Count - 1);
            SelectItem(i, true);

        }

        private void OnAddTextClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                string text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Text").ToString();
                int nIndex = _wsImageContainerHost.NewObject("Text", "© Copyright", text);
                if (nIndex > -1)
                {
                    if (nIndex == m_lstWMObjects.Children.Count - 1)
                    {
                        SelectItem(nIndex, true);
                    }
                }
            }
            catch { }


        }

        /// <summary>
        /// Each navigation button clears XMLObject before asking the host to move, so the previous
        /// image's object is not taken as the current one.
        /// </summary>
        private void OnFirstImage(object sender, RoutedEventArgs e)
        {
            XMLObject = null;
            this.actH.Perform("FirstImage","");
        }

        private void OnPreviousImage(object sender, RoutedEventArgs e)
        {
            XMLObject = null;
            this.actH.Perform("PrevImage", "");
        }

        private void OnNextImage(object sender, RoutedEventArgs e)
        {
            XMLObject = null;
            this.actH.Perform("NextImage", "");
        }
        private void OnLastImage(object sender, RoutedEventArgs e)
        {
            XMLObject = null;
            this.actH.Perform("LastImage", "");
        }

        /// <summary>
        /// Shows all four navigation buttons; First follows bPrev and Last follows bNext, like
        /// Previous and Next.
        /// </summary>
        public void EnablePrevNext(bool bPrev, bool bNext)
        {
            m_btnFirst.Visibility = Visibility.Visible;
            m_btnPrev.Visibility = Visibility.Visible;
            m_btnNext.Visibility = Visibility.Visible;
            m_btnLast.Visibility = Visibility.Visible;

            m_btnFirst.IsEnabled = bPrev;
            m_btnPrev.IsEnabled = bPrev;
            m_btnNext.IsEnabled = bNext;
            m_btnLast.IsEnabled = bNext;
        }

        /// <summary>
        /// Creates the selection popup on first use and reuses it afterwards, showing it at the
        /// add-image button with offsets 10 and 0 and the action handler.
        /// </summary>
        public void ExplorerSelectionPopup()
        {
        
            if (_ExplorerSelectionPopup == null)
            {
                _ExplorerSelectionPopup = new ExplorerSelection();
            }

             _ExplorerSelectionPopup.ShowSelection(this.m_btnAddImage, 10, 0, this.actH);
        }

        private ExplorerSelection _ExplorerSelectionPopup = null;
    }
}
