/*
 * Stores per-user settings as attributes of elements in one XML file. The static helpers also
 * layer a registry value on top of that file. UserSettings resolves the file path once into a
 * static field on first construction, creating the folder and an empty root element if needed.
 * Each instance then loads its own XmlDocument and addresses nodes below a key derived from the
 * section name. SLSetting treats one section node as a bag of attributes, SLSettingsList narrows
 * that to one selected list item identified by an attribute, and DialogSettings stores dialog
 * sizes through UserSettings. StaticSettings reads through SLRegistry first and falls back to the
 * XML section, writes go to both, and XML changes are saved at once or, with bSaveNow false, by
 * the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Windows;

namespace JaldaVo
{   // Use the current user's section in the windows registry to manage settings of Studio ist
    // The xml settings files are still in use as long all object and application people work.

    public static class StaticSettings //  of object and application people
    {
        /// <summary>
        /// Returns the SLRegistry value only when it comes back as a string. Null or any other type
        /// makes it read the same attribute from the XML section named sSubkey, which yields
        /// sDefaultValue when the attribute is absent.
        /// </summary>
        public static string GetCurrentUserString(string sSubkey, string sAttrib, string sDefaultValue = "")
        {
            string sReturn = sDefaultValue;
            SLRegistry registry = new SLRegistry();
            object oValue = registry.GetCurrentUserValue(sSubkey, sAttrib, (object)null);
            // A non-string value stored under this name, such as an int written by
            // WriteCurrentUserInt, is not converted; it falls through to the XML file.
            if (oValue != null && oValue.GetType() == typeof(string))
            {
                sReturn = oValue.ToString();
            }
            else
            {
                SLSetting setting = new SLSetting(sSubkey);
                sReturn = setting.GetString(sAttrib, sDefaultValue);
            }
            return sReturn;
        }

        /// <summary>
        /// Uses the same fallback as the string version, but only a boxed int counts as a registry
        /// hit. An exception from the registry read is swallowed and leaves bRead false, so the XML
        /// file is consulted instead.
        /// </summary>
        public static int GetCurrentUserInt(string sSubkey, string sAttrib, int nDefaultValue = 0)
        {                            
            SLRegistry registry = new SLRegistry();
            int nValue = nDefaultValue;
            bool bRead = false;                        
            try
            {
                object oValue = registry.GetCurrentUserValue(sSubkey, sAttrib, (object)null);
                if (oValue != null && oValue.GetType() == typeof(int))
                {
                    nValue = Convert.ToInt32(oValue);
                    bRead = true;
                }
            }
            catch (Exception)
            {
            }
            if(bRead == false)
            {
                SLSetting setting = new SLSetting(sSubkey);
                nValue = setting.GetInt(sAttrib, nDefaultValue);
            }
            return nValue;
        }

        /// <summary>
        /// Writes the value to both stores, registry first. The fresh SLSetting's Set saves the XML
        /// file immediately.
        /// </summary>
        public static void WriteCurrentUserString(string sSubkey, string sAttrib, string sValue)
        {           
            SLRegistry registry = new SLRegistry();
            registry.SetCurrentUserValue(sSubkey, sAttrib, sValue);
            SLSetting setting = new SLSetting(sSubkey);
            setting.Set( sAttrib, sValue);
        }

        public static void WriteCurrentUserInt(string sSubkey, string sAttrib, int nValue)
        {
            SLRegistry registry = new SLRegistry();
            registry.SetCurrentUserValue(sSubkey, sAttrib, nValue);
            SLSetting setting = new SLSetting(sSubkey);
            setting.Set(sAttrib, nValue);
        }
    } // end static class StaticSettings

    /// <summary>
    /// Wraps one loaded XmlDocument. Paths given to the public methods are relative to _sKey, which
    /// sits directly under the root element, so node "Size" in section "Dlg" means
    /// Settings/Dlg/Size.
    /// </summary>
    class UserSettings
    {   // The xml settings files are still in use as long all object and application people work.

        /// <summary>
        /// Only the first construction, or one after the path lookup threw, resolves the file.
        /// GetBaseKey is virtual and runs here before any derived constructor body. For the first
        /// instance the document was already loaded by InitSettings, so OpenSettings does not
        /// reload it; later instances each load their own copy.
        /// </summary>
        public UserSettings(string sKey)
        {
            if (_sSettingsPath.Length == 0)
            {
                InitSettings();
            }
            _sKey = GetBaseKey(sKey);
            OpenSettings();
        }

        /// <summary>
        /// Changes marked by WriteSettings(false) are saved only here, when the garbage collector
        /// finalizes the object, so the moment of that save is not deterministic.
        /// </summary>
        ~UserSettings()
        {
            if (_bSave) WriteSettings();
        }

        /// <summary>
        /// This name serves as the root element, the file name Settings.xml and the first step of
        /// the absolute XPaths built in RemoveElement, GetAttributeOf, GetElementList and
        /// FindListItem.
        /// </summary>
        protected string GetRootName()
        {
            return "Settings";
        }

        /// <summary>
        /// Example: "/Dlg/Print/" becomes "Dlg/Print/", and "" or "/" becomes "Common/". The
        /// trailing slash lets callers concatenate _sKey and a node path directly.
        /// </summary>
        protected virtual string GetBaseKey(string sKey)
        {
            sKey = sKey.Trim('/');
            if (string.IsNullOrEmpty(sKey))
            {
                sKey = "Common";
            }            
            return sKey + "/";
        }

        protected string GetSettingsPath()
        {
            string sUserConfigPath = MainView.GetMainView().DataPath;
            // Trimming and re-adding one backslash makes the folder end in exactly one separator,
            // whether or not DataPath had a trailing one.
            sUserConfigPath = sUserConfigPath.TrimEnd('\\');
            sUserConfigPath += @"\";

            string sSLUserName = MainView.GetMainView().actH.GetStringParam(SLRoutedEventCommands.GetSLUserName, false, 0, 0.0, "", null);
            string sDomainUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            string sLogin = System.Environment.UserName;

            string sSettingsPath = "";
            if(!string.IsNullOrEmpty(sSLUserName))
            {   // first choice is user from settings file slw.xml inside currently loaded  iak file
                string sSettingsPathSL = sUserConfigPath + @"ui\Standard\" + sSLUserName + @"\";
                if (File.Exists(sSettingsPathSL + GetRootName() + ".xml"))
                {   // found in the user folder
                    sSettingsPath = sSettingsPathSL;                                       
                }                
            }
            if (sSettingsPath.Length == 0)
            {   // second choice is the domain username
                string sSettingsPathDom = sUserConfigPath + @"ui\" + sDomainUserName + @"\";
                if (File.Exists(sSettingsPathDom + GetRootName() + ".xml"))
                {   // found in the user folder
                    sSettingsPath = sSettingsPathDom;
                }
            }
            if (sSettingsPath.Length == 0)
            {   // third choice is the system user login name running the process
                string sSettingsPathSys = sUserConfigPath + @"ui\Standard\" + sLogin + @"\";
                if (File.Exists(sSettingsPathSys + GetRootName() + ".xml"))
                {   // found in the user folder
                    sSettingsPath = sSettingsPathSys;
                }
            }
            // no suitable settings file found. Create an appropriate path
            if (sSettingsPath.Length == 0)
            {                
                if (!string.IsNullOrEmpty(sSLUserName))
                {   // first choice is user from settings file slw.xml inside currently loaded  iak file
                    sSettingsPath = sUserConfigPath + @"ui\Standard\" + sSLUserName + @"\";
                }
                else
                {               
                    if (MainView.GetProduct() == MainView.Product.StudioLinePhotoPro)
                    {   // second choice is the domain username also for Studio star not Admin and Object (which also use a iak file)
                        sSettingsPath = sUserConfigPath + @"ui\" + sDomainUserName + @"\";                       
                    }
                    else
                    {   // third choice is the system user login name running the process
                        sSettingsPath = sUserConfigPath + @"ui\Standard\" + sLogin + @"\";
                    }
                }
            }
            // Directory.CreateDirectory creates every missing level and does nothing when the
            // folder already exists.
            Directory.CreateDirectory(sSettingsPath);
            sSettingsPath = sSettingsPath + @"\" + GetRootName() + ".xml";
            return sSettingsPath;
        }

       /// <summary>
       /// Creates the file with an empty &lt;Settings&gt; root when it is missing (tab-indented, no
       /// XML declaration), then loads and saves it. Exceptions are swallowed. If the path lookup
       /// itself throws, _sSettingsPath stays empty and the next constructor tries again.
       /// </summary>
       private void InitSettings()
        {
            try
            {
                _sSettingsPath = GetSettingsPath();
                if (!File.Exists(_sSettingsPath))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = ("\t");
                    settings.OmitXmlDeclaration = true;
                    XmlWriter writer = XmlWriter.Create(_sSettingsPath, settings);
                    string sRootName = GetRootName();
                    sRootName = sRootName.Trim(new char[] { '/' });
                    writer.WriteStartElement(sRootName);
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                }
                OpenSettings();
                WriteSettings();
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }

        /// <summary>
        /// Loads only when this instance has no document yet. _Document is assigned before Load, so
        /// after a failed load it remains a new empty document rather than null, and later calls do
        /// not retry. CreateXpath then fails on the missing DocumentElement and returns null.
        /// </summary>
        private void OpenSettings()
        {
            if (null == _Document)
            {
                try
                {
                    _Document = new XmlDocument();
                    StreamReader reader = new StreamReader(_sSettingsPath);
                    _Document.Load(_sSettingsPath);
                    reader.Close();
                    reader.Dispose();
                    _bSave = false;
                }
                catch (Exception e)
                {
                    string s = e.Message;
                }
            }
        }

        /// <summary>
        /// Static, so the path resolved by the first instance is shared by every later instance and
        /// every derived class for the rest of the process.
        /// </summary>
        private static string _sSettingsPath = "";
        private XmlDocument _Document = null;
        private string _sKey = "";
        /// <summary>
        /// Set by WriteSettings(false) and cleared by each immediate save; the finalizer saves
        /// while it is true.
        /// </summary>
        private bool _bSave = false;

        /// <summary>
        /// With bSaveNow false nothing is written now and the flag defers the save to the
        /// finalizer. Several deferred writes followed by one call with true give a single file
        /// write, as SaveDialogSize does.
        /// </summary>
        public void WriteSettings(bool bSaveNow = true)
        {
            try
            {
                if (_Document != null)
                {
                    if (bSaveNow == true)
                    {
                        _Document.Save(_sSettingsPath);
                        _bSave = false;
                    }
                    else
                    {   // later when finalizer is called
                        _bSave = true;
                    }
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }

        /// <summary>
        /// Walks the path one segment at a time from the root element, reusing the first existing
        /// child of each name and appending a new element otherwise. Example: with _sKey "Dlg/" and
        /// "/Print/", the path becomes "Dlg/Print" and Settings/Dlg and Settings/Dlg/Print are
        /// created as needed. New nodes exist only in memory until a later save. Returns null for
        /// an empty path or when a segment is not a valid XPath step, since SelectSingleNode then
        /// throws.
        /// </summary>
        public XmlNode CreateXpath(string sXPath)
        {
            sXPath = sXPath.Trim(new char[] { '/' });
            sXPath = _sKey + sXPath;
            // The second trim drops the trailing slash of _sKey when sXPath is empty, so "Common/"
            // becomes "Common".
            sXPath = sXPath.Trim(new char[] { '/' });

            if (string.IsNullOrEmpty(sXPath)) return null;
            string[] aNodes;
            XmlNode treeNode = null;
            try
            {
                XmlNode parentNode = _Document.DocumentElement;
                treeNode = parentNode;

                aNodes = sXPath.Split('/');
                foreach (string sNode in aNodes)
                {
                    // The segment is evaluated as a relative XPath, so only direct children of
                    // parentNode are matched.
                    treeNode = parentNode.SelectSingleNode(sNode);
                    if (treeNode == null)
                    {
                        XmlNode newNode = _Document.CreateNode(XmlNodeType.Element, sNode, "");
                        treeNode = parentNode.AppendChild(newNode);
                    }
                    parentNode = treeNode;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return treeNode;
        }

        /// <summary>
        /// Builds an absolute XPath from the root name, removes the first matching element with its
        /// subtree, and saves according to bSaveNow. Returns false for an empty name, no match or
        /// an exception, and the file is not touched then.
        /// </summary>
        public bool RemoveElement(string sNode, bool bSaveNow = true)
        {
            bool bRemoved = false;
            try
            {
                sNode = sNode.Trim(new char[] { '/' });
                if (string.IsNullOrEmpty(sNode)) return false;
                string sXPath = GetRootName() + "/" + _sKey + sNode;
                sXPath = sXPath.Trim(new char[] { '/' });
                XmlNode xmlNode = _Document.SelectSingleNode(sXPath);
                if (xmlNode != null)
                {
                    XmlNode parentNode = xmlNode.ParentNode;
                    if (parentNode != null)
                    {
                        XmlNode childNode = parentNode.RemoveChild(xmlNode);
                        if (childNode != null)
                        {
                            bRemoved = true;
                            WriteSettings(bSaveNow);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return bRemoved;
        }

        /// <summary>
        /// Unlike GetAttributeOf, this creates any missing elements on the node path before
        /// writing. An empty sNode addresses the section node itself, as DialogSettings uses.
        /// </summary>
        public void WriteAttribute(string sNode, string sAttribute, string sValue, bool bSaveNow = true)
        {
            try
            {
                sNode = sNode.Trim(new char[] { '/' });
                if (string.IsNullOrEmpty(_sKey + sNode)) return;
                XmlNode xmlNode = CreateXpath(sNode);
                WriteAttribute(xmlNode, sAttribute, sValue, bSaveNow);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }

        /// <summary>
        /// Has three modes: a null sAttribute clears every attribute of the node, a null sValue
        /// removes just that attribute, and otherwise the value is set. The save follows according
        /// to bSaveNow, even when nothing changed.
        /// </summary>
        public void WriteAttribute(XmlNode node, string sAttribute, string sValue, bool bSaveNow = true)
        {
            if (node == null) return;                        
            try
            {
                XmlElement nodeElement = node as XmlElement;

                // if sAttribute is null no further value is written. if sValue is null attribute is removed.
                if(sAttribute == null)
                    nodeElement.RemoveAllAttributes(); // no new settings; remove all
                else
                {
                    if (sValue == null)
                        nodeElement.RemoveAttribute(sAttribute); // remove the specified attribute
                    else
                        nodeElement.SetAttribute(sAttribute, sValue);
                }
                WriteSettings(bSaveNow);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }

        /// <summary>
        /// Read-only counterpart of WriteAttribute: the XPath is absolute from the root and nothing
        /// is created, so reading a never-written section leaves the document unchanged.
        /// </summary>
        public string GetAttributeOf(string sNode, string sAttribute, string sDefaultValue = "") 
        {   // read the node directly; no writing and creation of nodes
            string sValue = sDefaultValue;
            sNode = sNode.Trim(new char[] { '/' });
            try
            {
                string sXPath = GetRootName() + "/" + _sKey + sNode;
                sXPath = sXPath.Trim(new char[] { '/' });
                XmlNode xmlNode = _Document.SelectSingleNode(sXPath);
                sValue = GetAttribute(xmlNode, sAttribute, sDefaultValue);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return sValue;
        }

        /// <summary>
        /// The default is used only when the node is null or lacks the attribute, so an empty
        /// stored value is returned as "" rather than the default.
        /// </summary>
        protected string GetAttribute(XmlNode node, string sAttribute, string sDefaultValue = "")
        {
            string sValue = sDefaultValue;
            if (node != null)
            {
                XmlElement nodeElement = node as XmlElement;
                if (nodeElement.HasAttribute(sAttribute))
                    sValue = nodeElement.GetAttribute(sAttribute);
            }
            return sValue;
        }        

        // public methods to enumerate elements of a list
        public List<string> GetElementList(string sNode, string sAttrib = "")
        {
            // Resolves the list node absolutely from the root. A failed lookup leaves xmlNode
            // null, and the overload below then returns an empty list.
            XmlNode xmlNode = null;
            try
            {
                string sXPath = GetRootName() + "/" + _sKey + sNode;
                sXPath = sXPath.Trim(new char[] { '/' });
                xmlNode = _Document.SelectSingleNode(sXPath);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return GetElementList(xmlNode, sAttrib);
        }

        /// <summary>
        /// With sAttrib set, returns that attribute's value from each child that has it, in
        /// document order. Without sAttrib, returns each child's name.
        /// </summary>
        public List<string> GetElementList(XmlNode node, string sAttrib = "")
        {
            List<string> elements = new List<string>();
            try
            {
                if (node != null)
                {
                    if (node.HasChildNodes)
                    {
                        for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
                        {
                            if (!string.IsNullOrEmpty(sAttrib))
                            {
                                XmlElement ListItemElemen = childNode as XmlElement;
                                if (ListItemElemen.HasAttribute(sAttrib))
                                {
                                    elements.Add(ListItemElemen.GetAttribute(sAttrib));
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(childNode.Name))
                                {
                                    elements.Add(childNode.Name);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return elements;
        }

        /// <summary>
        /// Maps each child's sAttribKey value to the sAttribData attributes in the given order,
        /// using "" for missing ones. Example: children &lt;i id="a" w="5"/&gt; and &lt;i
        /// id="b"/&gt; with sAttribData {"w","h"} give a→["5",""] and b→["",""]. Children without
        /// the key attribute are skipped.
        /// </summary>
        public Dictionary<string, List<string>> GetElementList(XmlNode node, string sAttribKey, string[] sAttribData)
        {
            Dictionary<string, List<string>> listOfKeyValues = new Dictionary<string, List<string>>();
            try
            {
                if (node != null)
                {
                    if (node.HasChildNodes)
                    {
                        for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(sAttribKey))
                                {
                                    XmlElement ListItemElemen = childNode as XmlElement;
                                    if (ListItemElemen.HasAttribute(sAttribKey))
                                    {
                                        string key = ListItemElemen.GetAttribute(sAttribKey);
                                        List<string> listOfValues = new List<string>();
                                        foreach (string sValueKey in sAttribData)
                                        {
                                            string sValue = "";
                                            if (ListItemElemen.HasAttribute(sValueKey))
                                            {
                                                sValue = ListItemElemen.GetAttribute(sValueKey);
                                            }
                                            // may be empty
                                            listOfValues.Add(sValue);
                                        }
                                        // Dictionary.Add throws for a key already present, and the
                                        // per-child catch swallows it, so the first item with a
                                        // key wins and later duplicates are ignored. Keys compare
                                        // case-sensitively here, so ids differing only in case
                                        // both appear.
                                        listOfKeyValues.Add(key, listOfValues);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return listOfKeyValues;
        }

        // public methods to manage list elements and there attributes like [Colormanagement device: Attribute="HP Scitex 8600 Series"]

        public XmlNode WriteListItem(string sListNode, string sElementName, string sIdentAttrib, string sIdentValue, bool bReplaceExistingsValue = true, bool bValueIgnoringCase = true, bool bSaveNow = true)
        {   // common using create xpath when needed
            XmlNode xmlNode = null;
            try
            {   // create the list even if it doesn't exist
                sListNode = sListNode.Trim(new char[] { '/' });
                sElementName = sElementName.Trim(new char[] { '/' });
                // The list path may be empty only when _sKey is not, letting the section node
                // itself hold the items. Element name, identifying attribute and value must all be
                // non-empty, or null is returned.
                if (string.IsNullOrEmpty(_sKey + sListNode) || string.IsNullOrEmpty(sElementName) || string.IsNullOrEmpty(sIdentAttrib) || string.IsNullOrEmpty(sIdentValue)) return null;
                XmlNode xmlListNode = CreateXpath(sListNode); // create the list when it doesn't exist
                xmlNode = WriteListItem(xmlListNode, sElementName, sIdentAttrib, sIdentValue, bReplaceExistingsValue, bValueIgnoringCase, bSaveNow);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return xmlNode;
        }

        /// <summary>
        /// With bReplaceExistingsValue true, a matching item (compared per bValueIgnoringCase) is
        /// replaced by a brand new element. Its other attributes are dropped and only the
        /// identifying one remains, taking the casing of sIdentValue. Otherwise, or without a
        /// match, the element is appended, which allows duplicate ids when replacement is off.
        /// </summary>
        protected XmlNode WriteListItem(XmlNode listNode, string sElementName, string sIdentAttrib, string sIdentValue, bool bReplaceExistingsValue = true, bool bValueIgnoringCase = true, bool bSaveNow = true)
        {
            if (listNode == null) return null;
            XmlNode xmlNode = null;
            try
            {
                XmlNode xmlFoundNode = null;
                if (bReplaceExistingsValue)
                    xmlFoundNode = FindListItem(listNode, sElementName, sIdentAttrib, sIdentValue, bValueIgnoringCase);
                XmlNode newNode = _Document.CreateNode(XmlNodeType.Element, sElementName, "");

                if (xmlFoundNode == null)
                    xmlNode = listNode.AppendChild(newNode);
                else
                {
                    listNode.ReplaceChild(newNode, xmlFoundNode);
                    xmlNode = newNode;
                }
                XmlElement listItem = xmlNode as XmlElement;
                listItem.SetAttribute(sIdentAttrib, sIdentValue);
                WriteSettings(bSaveNow);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return xmlNode;
        }

        /// <summary>
        /// Performs the same lookup, with the list node resolved absolutely from the root; a
        /// missing list gives null.
        /// </summary>
        protected XmlNode FindListItem(string sListNode, string sElementName, string sIdentAttrib, string sIdentValue, bool bValueIgnoringCase)
        {
            XmlNode xmlNode = null;
            try
            {
                string sXPath = GetRootName() + "/" + _sKey + sListNode;
                sXPath = sXPath.Trim(new char[] { '/' });
                XmlNode listNode = _Document.SelectSingleNode(sXPath);
                xmlNode = FindListItem(listNode, sElementName, sIdentAttrib, sIdentValue, bValueIgnoringCase);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return xmlNode;
        }

        /// <summary>
        /// Returns the first child whose name equals sElementName exactly and whose sIdentAttrib
        /// matches via String.Compare, which uses the current culture and ignores case when
        /// bIgnoringCase is true. Example: with case ignored, "ABC" finds an item stored as "abc".
        /// </summary>
        protected XmlNode FindListItem(XmlNode parentNode, string sElementName, string sIdentAttrib, string sIdentValue, bool bIgnoringCase)
        {
            XmlNode xmlNode = null;
            try
            {
                if (parentNode != null)
                {
                    if (parentNode.HasChildNodes)
                    {
                        for (XmlNode childNode = parentNode.FirstChild; childNode != null; childNode = childNode.NextSibling)
                        {
                            if (!string.IsNullOrEmpty(childNode.Name))
                            {
                                if (childNode.Name == sElementName) // An item in the list
                                {
                                    XmlElement ListItemElemen = childNode as XmlElement;
                                    if (ListItemElemen.HasAttribute(sIdentAttrib))
                                    {
                                        int nCompare = String.Compare(ListItemElemen.GetAttribute(sIdentAttrib), sIdentValue, bIgnoringCase);
                                        if (nCompare == 0)
                                        {
                                            xmlNode = childNode;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return xmlNode;
        }

    } // end class UserSettings

    /// <summary>
    /// Binds to the section node Settings/&lt;section&gt; and reads and writes its attributes
    /// through GetCurrentNode, which derived classes can redirect to another node.
    /// </summary>
    class SLSetting : UserSettings
    {   // settings of a section stored as attributes of one node
        protected XmlNode _settingsNode;

        public SLSetting(string sSection) : base(sSection)
        {
            // An empty path resolves to the node of _sKey itself, created in memory if missing.
            // With _sKey "", as SLSettingsList allows, this returns null.
            _settingsNode = CreateXpath("");
        }

        ~SLSetting()
        {
        }

        protected virtual XmlNode GetCurrentNode()
        {
            return _settingsNode;
        }

        public void Set(string sAttribute, string sValue, bool bSaveNow = true)
        {
            WriteAttribute(GetCurrentNode(), sAttribute, sValue, bSaveNow);
        }

        /// <summary>
        /// Booleans are stored as the lowercase strings "true" and "false".
        /// </summary>
        public void Set(string sAttribute, bool bValue, bool bSaveNow = true)
        {
            if (bValue)
            {
                Set(sAttribute, "true", bSaveNow);
                return;
            }
            Set(sAttribute, "false", bSaveNow);
        }

        public void Set(string sAttribute, int nValue, bool bSaveNow = true)
        {
            try
            {
                string sValue = Convert.ToString(nValue);
                Set(sAttribute, sValue, bSaveNow);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }

        /// <summary>
        /// Flushes changes deferred by Set calls made with bSaveNow false.
        /// </summary>
        public void Write()
        {
            WriteSettings(true);
        }

        /// <summary>
        /// Detaches the section node with all its attributes and children and saves at once.
        /// Returns false when there is no node or it is already detached, as on a second call.
        /// </summary>
        public bool Remove()
        {
            if (_settingsNode == null || _settingsNode.ParentNode == null) return false;
            _settingsNode.ParentNode.RemoveChild(_settingsNode);
            WriteSettings(true);
            return true;
        }

        public string GetString(string sAttribute, string sDefaultValue = "")
        {
            return GetAttribute(GetCurrentNode(), sAttribute, sDefaultValue);
        }

        /// <summary>
        /// Only the exact text "true" reads as true; "True" or "1" give false even when bDefault is
        /// true, because the default applies only when the attribute is absent.
        /// </summary>
        public bool GetBool(string sAttribute, bool bDefault = false)
        {
            string sValue = GetString(sAttribute, bDefault ? "true" : "false");
            return sValue == "true";
        }

        /// <summary>
        /// A missing attribute makes the default's own text get parsed back. An empty or
        /// non-numeric stored value makes Convert.ToInt32 throw, so nDefault is returned; for
        /// example "12px" gives nDefault.
        /// </summary>
        public int GetInt(string sAttribute, int nDefault = 0)
        {
            int nValue = nDefault;
            try
            {
                string sValue = GetString(sAttribute, Convert.ToString(nDefault));
                nValue = Convert.ToInt32(sValue);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            return nValue;
        }
    } // end class SLSetting

    /// <summary>
    /// Selects one list item under Settings/&lt;section&gt;/&lt;list&gt; and reuses SLSetting's Set
    /// and Get methods on it, because GetCurrentNode returns the selected item. Until Select or
    /// CreateListElement succeeds, reads give defaults and writes change nothing.
    /// </summary>
    class SLSettingsList : SLSetting
    {   // settings stored as attributes of the items of a list; an item is identified by an attribute
        private XmlNode _listNode;
        private XmlNode _listItemNode;
        private string _sListElementName = "i";
        private string _sIdentAttrib = "id";
        private string _sLastListItem = "";

        public SLSettingsList(string sSection, string sListName, string sIdentAttrib = "id", string sListElementName = "i") : base(sSection)
        {
            _sIdentAttrib = sIdentAttrib;
            _sListElementName = sListElementName;
            // The list path is created in memory now but reaches the file only with the next save.
            _listNode = CreateXpath(sListName);
        }

        ~SLSettingsList()
        {
        }

        protected override XmlNode GetCurrentNode()
        {
            return _listItemNode;
        }

        /// <summary>
        /// Unlike the base version, an empty section maps to "", so the list can sit directly under
        /// the root. This runs from the UserSettings constructor, before this class's constructor
        /// body.
        /// </summary>
        protected override string GetBaseKey(string sKey)
        {
            sKey = sKey.Trim('/');
            string sBaseKey = sKey;
            if (!string.IsNullOrEmpty(sBaseKey))
            {
                sBaseKey += "/";
            }
            return sBaseKey;
        }

        /// <summary>
        /// The lookup ignores case. On no match the selection becomes null, so subsequent Set calls
        /// change nothing and Get calls return defaults.
        /// </summary>
        public bool Select(string sIdentValue)
        {
            _sLastListItem = sIdentValue;
            _listItemNode = FindListItem(_listNode, _sListElementName, _sIdentAttrib, sIdentValue, true);
            return _listItemNode != null;
        }

        /// <summary>
        /// An existing item with the same id, in any case, is replaced by a fresh element carrying
        /// only the id, so that item's stored attributes are lost. The file is saved at once.
        /// </summary>
        public void CreateListElement(string sIdentValue)
        {
            _sLastListItem = sIdentValue;
            _listItemNode = WriteListItem(_listNode, _sListElementName, _sIdentAttrib, sIdentValue, true, true, true);
        }

        /// <summary>
        /// Clears the selection before searching, so the current item is deselected even when
        /// nothing matches. A successful removal is saved immediately.
        /// </summary>
        public bool RemoveListElement(string sIdentValue)
        {
            bool bRemoved = false;
            _sLastListItem = null;
            _listItemNode = null;
            XmlNode xmlNode = FindListItem(_listNode, _sListElementName, _sIdentAttrib, sIdentValue, true);
            if (xmlNode != null)
            {
                try
                {
                    if (_listNode.RemoveChild(xmlNode) != null)
                    {
                        bRemoved = true;
                        Write();
                    }
                }
                catch (Exception e)
                {
                    string s = e.Message;
                }
            }
            return bRemoved;
        }

        /// <summary>
        /// Returns the identifying values of the items in document order.
        /// </summary>
        public List<string> GetList()
        {
            return GetElementList(_listNode, _sIdentAttrib);
        }

        public Dictionary<string, List<string>> GetList(string[] sAttributes)
        {
            return GetElementList(_listNode, _sIdentAttrib, sAttributes);
        }
    } // end class SLSettingsList

    /// <summary>
    /// Sizes are stored as XSize and YSize attributes on a node named after the dialog directly
    /// under the root, or under "Common" for an empty name.
    /// </summary>
    class DialogSettings
    {
        /// <summary>
        /// Convert.ToInt32 rounds half to even, so 640.5 becomes 640 and 641.5 becomes 642. Values
        /// outside 1..29999 are not stored, and NaN or very large doubles throw and are ignored.
        /// </summary>
        public static void SaveDialogSize(string sDlgName, double dWidth, double dHeight)
        {                    
            try
            {
                int iWidth = Convert.ToInt32(dWidth);
                int iHeight = Convert.ToInt32(dHeight);
                if(iWidth > 0 && iWidth < 30000 && iHeight > 0 && iHeight < 30000)
                {
                    UserSettings settings = new UserSettings(sDlgName);
                    // YSize is only marked for saving; the XSize call then saves the file, so both
                    // values reach the file in one save.
                    settings.WriteAttribute("", "YSize", iHeight.ToString(), false);
                    settings.WriteAttribute("", "XSize", iWidth.ToString(), true); // save for next run
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The incoming values act as defaults. When no size is stored, the rounded defaults are
        /// parsed back, so 800.6 returns as 801. A result outside (0, 30000) for either side leaves
        /// both incoming values untouched.
        /// </summary>
        public static void GetDialogSize(string sDlgName, ref double dWidth, ref double dHeight)
        {
            try
            {
                int iDefaultWidth = Convert.ToInt32(dWidth);
                int iDefaultHeight = Convert.ToInt32(dHeight);

                string sWidth = iDefaultWidth.ToString();
                string sHeight = iDefaultHeight.ToString();

                UserSettings settings = new UserSettings(sDlgName);
                sWidth = settings.GetAttributeOf("", "XSize", sWidth);
                sHeight = settings.GetAttributeOf("", "YSize", sHeight);
                
                double dNewWidth = Convert.ToDouble(sWidth);
                double dNewHeight = Convert.ToDouble(sHeight);
                if(dNewWidth > 0 && dNewHeight > 0 && dNewWidth < 30000 && dNewHeight < 30000)                                    
                {
                    dWidth = dNewWidth;
                    dHeight = dNewHeight;
                }                
            }
            catch
            {                
            }
        }
    } // end class DialogSettings
}
