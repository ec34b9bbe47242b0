/*
 * Serialises parameters as key=value;\r\n text for notifications and shows a selectable list of
 * filter presets. SLParams writes and reads that text format, wrapping string values in quotes;
 * its W variants hand the work to an SLAction instead. FilterPresetListItem is one row holding a
 * filter ID as its Name, a shown preset name and a filters string, and it marks selection by
 * having a non-null Background. FilterPresets fills the list through its public methods and keeps
 * at most one row highlighted. It reports clicks, button presses and drops to its SLAction through
 * Perform, with parameters built by SLParams.SetParm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldaVo
{
    using System.IO;
    using System.Windows.Media.Imaging;

    public class SLParams
    {
        /// <summary>
        /// Appends szParm=value;\r\n to strOutParm, quoting the value when bStringParm is true,
        /// after first cutting out any existing entry for the same key, so a changed key moves to
        /// the end. For example, with "A=1;\r\nB=2;\r\n", SetParm("A", "5", ref s, false) finds
        /// "A=" at 0 and its terminator ending at 6. It keeps "B=2;\r\n" and appends "A=5;\r\n". An
        /// empty key leaves the string untouched; a null value is written as empty.
        /// </summary>
        public static void SetParm(string szParm, string szValue, ref string strOutParm, bool bStringParm)
        {
            if (string.IsNullOrEmpty(szParm))
            {
                return;
            }
            string str = szParm + "=";
            if (bStringParm)
            {
                str = str + "\"";
            }
            string str2 = string.IsNullOrEmpty(szValue) ? "" : szValue;
            // Backslashes are doubled, so C:\dir is stored as C:\\dir; the Get methods in this
            // class return the stored text without undoing this.
            str2 = str2.Replace(@"\", @"\\");
            string str3 = ";\r\n";
            if (bStringParm)
            {
                str3 = "\"" + str3;
            }
            int startIndex = strOutParm.IndexOf(str);
            if (startIndex > -1)
            {
                // The end is searched from the key onward using the same terminator the new entry
                // gets, so for string parameters the closing quote must come right before ;\r\n.
                int iEoP = strOutParm.IndexOf(str3, startIndex);
                iEoP += str3.Length;
                iEoP = Math.Max(iEoP, startIndex + str.Length);     // avoid an exception in string.Substring
                string strBefore = "";
                string strAfter = "";
                if(startIndex > 0)
                {
                    strBefore = strOutParm.Substring(0, startIndex);
                }
                if(strOutParm.Length > iEoP)
                {
                    strAfter = strOutParm.Substring(iEoP);
                }
                strOutParm = strBefore + strAfter;
            }
            string str6 = str + str2 + str3;
            strOutParm = strOutParm + str6;
        }

        /// <summary>
        /// Written unquoted, which is the form GetInt and GetLong read back.
        /// </summary>
        public static void SetInt(string szParm, int nValue, ref string strOutParm)
        {
            string strValue = "";
            strValue = string.Format("{0}", nValue);
            SetParm(szParm, strValue, ref strOutParm, false);
        }

        public static void SetLong(string szParm, long nValue, ref string strOutParm)
        {
            string strValue = "";
            strValue = string.Format("{0}", nValue);
            SetParm(szParm, strValue, ref strOutParm, false);
        }

        /// <summary>
        /// Unicode
        /// </summary>
        public static string GetStringW(string sAllParams, string sParam, SLAction actH = null)
        {
            string strValue = "";
            // Empty input or an empty key returns an empty string before any SLAction is created;
            // otherwise a default SLAction is made when none is passed and the lookup is delegated
            // to it.
            if (string.IsNullOrEmpty(sAllParams) || string.IsNullOrEmpty(sParam))
            {
                return strValue;
            }
            if (actH == null)
            {
                actH = new SLAction();
            }
            strValue = actH.GetStringParam(SLRoutedEventCommands.GetSLParameterW, false, 0, 0, sParam, sAllParams);
            return strValue;
        }

        /// <summary>
        /// Passes the parameter string, key and new value to the action through an SLGetInfo, then
        /// reads the updated string back from m_sParam, the field that carried the key in. Unlike
        /// GetStringW, empty inputs are not checked here.
        /// </summary>
        public static void SetStringW(ref string sAllParams, string sParam, string sValue, SLAction actH = null)
        {
            SLGetInfo getInfo = new SLGetInfo();
            getInfo.m_sParam = sParam;
            getInfo.m_object = sAllParams;
            getInfo.m_object2 = sValue;
            if (actH == null)
            {
                actH = new SLAction();
            }
            SLCommandArgs act = new SLCommandArgs(SLRoutedEventCommands.SetSLParameterW, getInfo, null);
            actH.DoAction(act);
            sAllParams = getInfo.m_sParam;
        }

        /// <summary>
        /// Reads a quoted value as written by SetParm with bStringParm true: the text between key="
        /// and the next "\;\r\n. For Name="abc";\r\n it returns abc. A missing key, a missing
        /// terminator or an empty value returns sDefault.
        /// </summary>
        public static string GetString(string sAllParams, string sParam, string sDefault = "")
        {
            string strValue = sDefault;
            if (string.IsNullOrEmpty(sParam))
            {
                return strValue;
            }
            sParam += "=\"";
            string str2 = "\";\r\n";
            int iBoV = sAllParams.IndexOf(sParam);
            if (iBoV > -1)
            {
                iBoV += sParam.Length;
                int iEoV = sAllParams.IndexOf(str2, iBoV);
                if (iEoV > iBoV)
                {
                    strValue = sAllParams.Substring(iBoV, (iEoV - iBoV));
                }
            }
            return strValue;
        }

        /// <summary>
        /// Reads an unquoted number the same way. Text that Convert.ToInt32 rejects or that
        /// overflows an int is swallowed and nDefault is returned, so Count=42;\r\n gives 42 but
        /// Count=x;\r\n gives the default.
        /// </summary>
        public static int GetInt(string sAllParams, string sParam, int nDefault = 0)
        {
            int nValue = nDefault;
            if (string.IsNullOrEmpty(sParam))
            {
                return nValue;
            }
            sParam += "=";
            string str2 = ";\r\n";
            int iBoV = sAllParams.IndexOf(sParam);
            if (iBoV > -1)
            {
                iBoV += sParam.Length;
                int iEoV = sAllParams.IndexOf(str2, iBoV);
                if (iEoV > iBoV)
                {
                    string strValue = sAllParams.Substring(iBoV, (iEoV - iBoV));
                    try
                    {
                        nValue = Convert.ToInt32(strValue);
                    } catch { }
                }
            }
            return nValue;
        }
        /// <summary>
        /// Same lookup as GetInt but parsed to a 64-bit value, so numbers beyond int range such as
        /// 5000000000 are kept rather than replaced by the default.
        /// </summary>
        public static long GetLong(string sAllParams, string sParam, long nDefault = 0)
        {
            long nValue = nDefault;
            if (string.IsNullOrEmpty(sParam))
            {
                return nValue;
            }
            sParam += "=";
            string str2 = ";\r\n";
            int iBoV = sAllParams.IndexOf(sParam);
            if (iBoV > -1)
            {
                iBoV += sParam.Length;
                int iEoV = sAllParams.IndexOf(str2, iBoV);
                if (iEoV > iBoV)
                {
                    string strValue = sAllParams.Substring(iBoV, (iEoV - iBoV));
                    try
                    {
                        nValue = Convert.ToInt64(strValue);
                    }
                    catch { }
                }
            }
            return nValue;
        }
    };

    /// <summary>
    /// One row of the preset list: the filter ID lives in the element's Name, the shown preset name
    /// in the TextBlock and the filters text in m_sFilters. The name and filters are what
    /// FilterPresets sends in its notifications, and the ID is what it looks rows up by.
    /// </summary>
    public class FilterPresetListItem : StackPanel
    {
        private TextBlock m_txt;
        private string m_sFilters;

        public FilterPresetListItem(string sFilterID, string sPresetName, string sFilters, Style style)
        {
            m_sFilters = sFilters;
            // Name is the lookup key for FindPresetListItem; any exception thrown while building
            // the row is swallowed in AddFilterPreset, which then leaves the row out.
            Name = sFilterID;
            Orientation = Orientation.Horizontal;
            VerticalAlignment = VerticalAlignment.Top;
            // A null Background means not selected; IsSelected and the selection logic in
            // FilterPresets depend on this.
            Background = null;
            m_txt = new TextBlock();
            m_txt.Text = sPresetName;
            m_txt.Style = style;
            m_txt.Margin = new Thickness(8, 1, 0, 1);
            Children.Add(m_txt);
        }
        public void SelectItem()
        {
            // Any non-null brush counts as selected.
            Background = new SolidColorBrush(Color.FromRgb(97, 97, 97));
        }
        public void DelesectItem()
        {
            Background = null;
        }
        public bool IsSelected()
        {
            return Background != null;
        }
        public string GetFilterID()
        {
            // A null Name is normalised to empty so callers can compare IDs with ==.
            string strName = Name;
            if(string.IsNullOrEmpty(strName))
            {
                strName = "";
            }
            return strName;
        }

        public string GetPresetName()
        {
            string sName = m_txt.Text;
            if (string.IsNullOrEmpty(sName))
            {
                sName = "";
            }
            return sName;
        }

        /// <summary>
        /// Changes the shown name and filters but neither the ID nor the selection state.
        /// </summary>
        public void SetItemData(string sPresetName, string sFilters)
        {
            m_txt.Text = sPresetName;
            m_sFilters = sFilters;
        }
        public string GetFilters()
        {
            string strFilters = m_sFilters;
            if (strFilters == null)
            {
                strFilters = "";
            }
            return strFilters;
        }
    }

    public partial class FilterPresets : UserControl
    {
        /// <summary>
        /// Receives every notification this control raises through Perform; it is built with this
        /// control in the constructor.
        /// </summary>
        public SLAction actH;

        /// <summary>
        /// Copy button images. All three stay null if loading fails, and SetCopyButtonPressed then
        /// does nothing.
        /// </summary>
        private BitmapImage _CopyBtnImageNormal;
        private BitmapImage _CopyBtnImageFoc;
        private BitmapImage _CopyBtnImagePressed;

        public FilterPresets()
        {
            InitializeComponent();
            actH = new SLAction(this);
            m_btnCopy.ToolTip = SLLocalizer.GetLocalized("FILTER_PRESET_COPY");
            m_btnNew.ToolTip = SLLocalizer.GetLocalized("FILTER_PRESET_NEW");
            m_btnDelete.ToolTip = SLLocalizer.GetLocalized("FILTER_PRESET_DELETE");
            m_btnSavePreset.ToolTip = SLLocalizer.GetLocalized("FILTER_PRESET_SAVE");
            // Image load errors are swallowed so the control still builds without these images.
            try
            {
                _CopyBtnImageNormal = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Tabs/Predefined/CopyBtn.png"));
                _CopyBtnImageFoc = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Tabs/Predefined/CopyBtnFoc.png"));
                _CopyBtnImagePressed = new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Tabs/Predefined/CopyBtnPressed.png"));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sizes the control and its inner grid to the same values.
        /// </summary>
        public void SetSizeGrid(int cx, int cy)
        {
            Width = cx;
            Height = cy;
            m_Grid.Width = Width;
            m_Grid.Height = Height;
        }

        /// <summary>
        /// Linear scan returning the first row whose ID matches, or null. With duplicate IDs, only
        /// the first is found, edited or deleted.
        /// </summary>
        private FilterPresetListItem FindPresetListItem(string strFilterID)
        {
            FilterPresetListItem targetItem = null;
            int iCount = m_PresetList.Children.Count;
            for(int i = 0; i < iCount;i++)
            {
                UIElement uielemt = m_PresetList.Children[i];
                if(uielemt is FilterPresetListItem)
                {
                    FilterPresetListItem candidate = (FilterPresetListItem)uielemt;
                    if(candidate.GetFilterID() == strFilterID)
                    {
                        targetItem = candidate;
                        break;
                    }
                }
            }
            return targetItem;
        }

        /// <summary>
        /// Returns the first row with a non-null Background, or null when nothing is selected.
        /// </summary>
        private FilterPresetListItem GetSelectedItem()
        {
            FilterPresetListItem select = null;
            int iCount = m_PresetList.Children.Count;
            for (int i = 0; i < iCount; i++)
            {
                UIElement uielemt = m_PresetList.Children[i];
                if (uielemt is FilterPresetListItem)
                {
                    FilterPresetListItem item = (FilterPresetListItem)uielemt;
                    if (item.IsSelected())
                    {
                        select = item;
                        break;
                    }
                }
            }
            return select;
        }

        /// <summary>
        /// Hooked to MouseUp in AddFilterPreset. Selecting with notify true raises
        /// OnFilterPresetSelected, but clicking the already selected row raises nothing, because
        /// SelectListItem returns early for it.
        /// </summary>
        private void ListItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fwelem = sender as FrameworkElement;
            if (fwelem is FilterPresetListItem)
            {
                FilterPresetListItem item = (FilterPresetListItem)fwelem;
                SelectListItem(item, true);
            }
        }

        /// <summary>
        /// Right-click selects the row, raising OnFilterPresetSelected if the selection changed,
        /// and then always raises OnFilterPresetRSelected with the same name and filters. A change
        /// of selection therefore sends both notifications.
        /// </summary>
        private void ListItem_RClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement fwelem = sender as FrameworkElement;
            if (fwelem is FilterPresetListItem)
            {
                FilterPresetListItem item = (FilterPresetListItem)fwelem;
                SelectListItem(item, true);
                string strOutParams = "";
                SLParams.SetParm("FilterPresetName", item.GetPresetName(), ref strOutParams, true);
                SLParams.SetParm("FilterPresetFilters", item.GetFilters(), ref strOutParams, true);
                actH.Perform("OnFilterPresetRSelected", strOutParams);
            }
        }

        public void ClearFilterPresetList()
        {
            m_PresetList.Children.Clear();
        }

        /// <summary>
        /// Rows are added unselected, with their click handlers wired here; the style comes from
        /// this control's resources and is null if the key is missing.
        /// </summary>
        public void AddFilterPreset(string sFilterID, string sPresetName, string sFilters)
        {
            try
            {
                Style style = this.Resources["SLTextBlockStyle"] as Style;
                FilterPresetListItem item = new FilterPresetListItem(sFilterID, sPresetName, sFilters, style);
                item.MouseUp += ListItem_Click;
                item.MouseRightButtonUp += ListItem_RClick;
                m_PresetList.Children.Add(item);
            }
            catch(Exception) { }
        }
        /// <summary>
        /// Programmatic selection: no notification is sent, and an unknown ID changes nothing.
        /// </summary>
        public void SelectFilterPreset(string strFilterID)
        {
            FilterPresetListItem item = FindPresetListItem(strFilterID);
            if(item != null)
            {
                SelectListItem(item);
            }
        }
        /// <summary>
        /// Clears every row's highlight and then highlights item, so at most one row is selected. A
        /// null or already selected item returns early with no notification.
        /// </summary>
        private void SelectListItem(FilterPresetListItem item, bool bNotify = false)
        {
            if (item != null && !item.IsSelected())
            {
                int iCount = m_PresetList.Children.Count;
                for (int i = 0; i < iCount; i++)
                {
                    UIElement uielemt = m_PresetList.Children[i];
                    if (uielemt is FilterPresetListItem)
                    {
                        FilterPresetListItem tarItem = (FilterPresetListItem)uielemt;
                        tarItem.DelesectItem();
                    }
                }
                item.SelectItem();
                if (bNotify)
                {
                    // Parameters become FilterPresetName="...";\r\nFilterPresetFilters="...";\r\n
                    // in that order.
                    string strOutParams = "";
                    SLParams.SetParm("FilterPresetName", item.GetPresetName(), ref strOutParams, true);
                    SLParams.SetParm("FilterPresetFilters", item.GetFilters(), ref strOutParams, true);
                    actH.Perform("OnFilterPresetSelected", strOutParams);
                }
            }
        }
        public void SetItemData(string strFilterID, string sPresetName, string sFilters)
        {
            FilterPresetListItem item = FindPresetListItem(strFilterID);
            if(item != null)
            {
                item.SetItemData(sPresetName, sFilters);
            }
        }

        /// <summary>
        /// Removes the row; if it was the selected one, no row stays selected.
        /// </summary>
        public void DeleteFilterPreset(string strFilterID)
        {
            FilterPresetListItem item = FindPresetListItem(strFilterID);
            if (item != null)
            {
                m_PresetList.Children.Remove(item);
            }
        }
        /// <summary>
        /// Pressed uses the pressed image for both the normal and the focus state, so the button
        /// looks held whether or not it has focus.
        /// </summary>
        public void SetCopyButtonPressed(bool bPressed)
        {
            if(_CopyBtnImageNormal == null || _CopyBtnImageFoc == null || _CopyBtnImagePressed == null)
            {
                return;
            }
            if (bPressed)
            {
                m_btnCopy.NormalImage = _CopyBtnImagePressed;
                m_btnCopy.FocusImage = _CopyBtnImagePressed;
            }
            else
            {
                m_btnCopy.NormalImage = _CopyBtnImageNormal;
                m_btnCopy.FocusImage = _CopyBtnImageFoc;
            }
        }

        /// <summary>
        /// Does nothing when no row is selected; otherwise sends the selected row's name and
        /// filters.
        /// </summary>
        private void OnCopyClicked(object sender, RoutedEventArgs e)
        {
            FilterPresetListItem selItem = GetSelectedItem();
            if (selItem != null)
            {
                string strOutParams = "";
                SLParams.SetParm("FilterPresetName", selItem.GetPresetName(), ref strOutParams, true);
                SLParams.SetParm("FilterPresetFilters", selItem.GetFilters(), ref strOutParams, true);
                actH.Perform("OnCopyClicked", strOutParams);
            }
        }
        /// <summary>
        /// Raises OnCopyBeginDrag with no parameters, and only when the sender is a
        /// DraggableToolbarButton.
        /// </summary>
        private void OnCopyButtonBeginDrag(object sender, RoutedEventArgs e)
        {
            if(sender is DraggableToolbarButton)
            {
                actH.Perform("OnCopyBeginDrag", "");
            }
        }

        /// <summary>
        /// Enter runs the same checks as DragOver, so the allowed effect is set from the first
        /// moment of the drag.
        /// </summary>
        private void OnListDragEnter(object sender, DragEventArgs e)
        {
            OnListDragOver(sender, e);
        }
        private void OnListDragOver(object sender, DragEventArgs e)
        {
            try
            {

                // The effect starts at None so anything not matching is refused. Copy is allowed
                // only when the custom format holds a MemoryStream whose text contains the
                // filter-chain marker.
                e.Effects = DragDropEffects.None;
                if (e.Data.GetDataPresent("ZendeNiaAnimFilterChainText"))
                {
                    object o = e.Data.GetData("ZendeNiaAnimFilterChainText");
                    if (o is MemoryStream)
                    {
                        string s = new StreamReader(o as MemoryStream).ReadToEnd();
                        if (!string.IsNullOrEmpty(s) && s.IndexOf("##ZendeNia_DND_FILTERCHAIN") > -1)
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                    }
                }
                // Marking the event handled keeps the effect set here from being changed by later
                // handlers on the route; an exception before this point leaves it unhandled.
                e.Handled = true;
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Repeats the DragOver checks and passes the full dropped text, marker included, to
        /// OnDrop. Failures are swallowed, so a drop that does not match is ignored.
        /// </summary>
        private void OnListDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent("ZendeNiaAnimFilterChainText"))
                {
                    object o = e.Data.GetData("ZendeNiaAnimFilterChainText");
                    if (o is MemoryStream)
                    {
                        string s = new StreamReader(o as MemoryStream).ReadToEnd();
                        if (!string.IsNullOrEmpty(s) && s.IndexOf("##ZendeNia_DND_FILTERCHAIN") > -1)
                        {
                            actH.Perform("OnDrop", s);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public void SetSaveButtonState(bool bEnabled)
        {
            m_btnSavePreset.IsEnabled = bEnabled;
        }

        /// <summary>
        /// Sends OnNewClicked with no parameters, whether or not a row is selected.
        /// </summary>
        private void OnNewClicked(object sender, RoutedEventArgs e)
        {
            actH.Perform("OnNewClicked", "");
        }

        /// <summary>
        /// Like copy, this needs a selected row; it sends the row's current name and filters, which
        /// SetItemData may have changed since the row was added.
        /// </summary>
        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            FilterPresetListItem selItem = GetSelectedItem();
            if (selItem != null)
            {
                string strOutParams = "";
                SLParams.SetParm("FilterPresetName", selItem.GetPresetName(), ref strOutParams, true);
                SLParams.SetParm("FilterPresetFilters", selItem.GetFilters(), ref strOutParams, true);
                actH.Perform("OnSave", strOutParams);
            }
        }
        /// <summary>
        /// Unlike the other notifications, the parameter here is the bare preset name, not
        /// key=value text.
        /// </summary>
        private void OnDeleteClicked(object sender, RoutedEventArgs e)
        {
            FilterPresetListItem selItem = GetSelectedItem();
            if (selItem != null)
            {
                actH.Perform("OnDeleteClicked", selItem.GetPresetName());
            }
        }
    }
}
