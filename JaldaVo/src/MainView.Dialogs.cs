/*
 * Toolbar and panel handlers of the main view. Most of them forward a named command to
 * actH.Perform, sometimes after unchecking the sort toggle. Others keep the enabled state of the
 * undo, redo and save buttons in step with tooltip text. The folder-info popup is driven by mouse
 * capture and a delay timer. Modal dialogs for new folders and keyword renaming are opened here.
 * The filtered-archive bar collapses in stages as it narrows. The last selected right tab is
 * remembered per room, and the tag list and enhance search run their searches through timers or
 * the Enter key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Input;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    public partial class MainView : UserControl
    {
        private void SortForDescritpors(object sender, RoutedEventArgs e)
        {
            // The sort toggle is unchecked before the command runs so that its menu closes.
            IA_SORT.IsChecked=false;
            actH.Perform("SortForDescritpors", null);

        }

        private void SaveOrder(object sender, RoutedEventArgs e)
        {
            IA_SORT.IsChecked=false;
            actH.Perform("SaveOrder", null);

        }

        private void RestoreOrder(object sender, RoutedEventArgs e)
        {
            IA_SORT.IsChecked=false;
            actH.Perform("RestoreOrder", null);

        }

        private void SelectAll(object sender, RoutedEventArgs e)
        {
            actH.Perform("Select", "all");
        }

        /// <summary>
        /// Only buttons that are currently visible are updated. An empty or null tip disables the
        /// button, because there is nothing to undo.
        /// </summary>
        public void SetUndoTip(string Tip)
        {
            if (IA_Undo.IsVisible)
            {
                IA_Undo.ToolTip = Tip;
                if (string.IsNullOrEmpty(Tip))
                    IA_Undo.IsEnabled = false;
                else
                    IA_Undo.IsEnabled = true;

            }
            if (PE_Undo.IsVisible)
            {
                PE_Undo.ToolTip = Tip;
                if (string.IsNullOrEmpty(Tip))
                    PE_Undo.IsEnabled = false;
                else
                    PE_Undo.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same rule as SetUndoTip: a visible redo button is enabled exactly when the tip has text.
        /// </summary>
        public void SetRedoTip(string Tip)
        {
            if (IA_Redo.IsVisible)
            {
                IA_Redo.ToolTip = Tip;
                if (string.IsNullOrEmpty(Tip))
                    IA_Redo.IsEnabled = false;
                else
                    IA_Redo.IsEnabled = true;
            }
            if (PE_Redo.IsVisible)
            {
                PE_Redo.ToolTip = Tip;
                if (string.IsNullOrEmpty(Tip))
                    PE_Redo.IsEnabled = false;
                else
                    PE_Redo.IsEnabled = true;
            }
        }

        public void SetPageModifiedIcon(bool bModified)
        {
            PE_Save.IsEnabled = bModified;
        }

        private void SavePage(object sender, RoutedEventArgs e)
        {
            actH.Perform("SavePage", null);

        }

        private void Undo(object sender, RoutedEventArgs e)
        {
            actH.Perform("Undo", null);

        }

        private void Redo(object sender, RoutedEventArgs e)
        {
            actH.Perform("Redo", null);
        }

        void SortButtonPressed(object sender, RoutedEventArgs e)
        {
            IA_SORT.IsChecked = false;
            // CommandParameter must have the form "direction,argument", for example "up,x", which
            // becomes SortAscending with "x". Any other direction word only unchecks the toggle
            // and marks the event handled.
            string[] s = ((sender as System.Windows.Controls.Primitives.ButtonBase).CommandParameter.ToString().Split(','));
            switch (s[0].ToLower())
            {
                case "up":
                    actH.Perform("SortAscending", s[1]);
                    break;
                case "down":
                    actH.Perform("SortDescending", s[1]);
                    break;
            }
            e.Handled = true;

        }

        void SelectClk(object sender, RoutedEventArgs e)
        {
            ButtonBase b = sender as ButtonBase;
            actH.Perform("Select", b.CommandParameter.ToString());

        }

        void SelectClkM(object sender, RoutedEventArgs e)
        {
            MenuItem m = sender as MenuItem;
            actH.Perform("Select", m.CommandParameter.ToString());

        }

        public void SetFolderInfo(int nDirID, string strAlbum)
        {
            m_FolderInfo.RefreshFolderInfo(nDirID, strAlbum);
        }

        private void FolderInfoClicked(object sender, RoutedEventArgs e)
        {
            // A click pins the popup by setting StaysOpen to true; FolderInfoMouseLeave then
            // leaves it checked.
            FolderInfoPopup.VerticalOffset = 0;
            FolderInfoPopup.HorizontalOffset = 0;
            FolderInfoPopup.StaysOpen = true;
            m_FolderInfoButton.IsChecked = true;
            m_FolderInfo.GetIAFolderInfo(1);
            e.Handled = true;
        }

        private void FolderInfoMouseEnter(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            // The mouse is captured so that move events keep arriving after the pointer leaves the
            // button; FolerInfoMouseMove releases the capture. The popup opens only when
            // timerInfoDisplay fires, which gives a hover delay.
            m_FolderInfoButton.CaptureMouse();
            timerInfoDisplay.Start();
            m_FolderInfo.GetIAFolderInfo(-1);
        }

        void FolderInfoDisplay_Tick(object sender, EventArgs e)
        {
            timerInfoDisplay.Stop();
            m_FolderInfoButton.IsChecked = true;
        }

        void FolerInfoMouseMove(object sender, MouseEventArgs e)
        {
            Point p=e.GetPosition(sender as IInputElement);
            // Capture is released once the pointer leaves the 0..26 square measured from the
            // button's top-left corner.
            if (p.X > 26 || p.Y > 26)
                m_FolderInfoButton.ReleaseMouseCapture();
            if (p.X < 0 || p.Y < 0)
                m_FolderInfoButton.ReleaseMouseCapture();
        }

        private void FolderInfoMouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            // Stopping the timer cancels a pending hover open. An unpinned popup is also
            // unchecked, while a popup pinned by a click stays.
            timerInfoDisplay.Stop();
            if (FolderInfoPopup.StaysOpen == false)
                m_FolderInfoButton.IsChecked = false;
        }

        public NewFolderInfo NewFolderDialog(int nParentID)
        {
            try
            {
                NewFolder newFolderDlg = new NewFolder(this, nParentID);
                SetParentMainWindowHandle(newFolderDlg);
                newFolderDlg.ShowInTaskbar = false;
                newFolderDlg.ShowDialog();
                // After the dialog closes, its FolderInfo is returned; if anything throws, the
                // message is logged and null is returned.
                return newFolderDlg.FolderInfo;
            }
            catch(Exception ex)
            {
                TraceLog.Log(ex.Message, this);
            }
            return null;
        }
        /// <summary>
        /// bHasSelection is both input and output. It is overwritten, and the new name returned,
        /// only when the dialog returns true; a cancel or an exception returns the original keyword
        /// and leaves the flag as it was.
        /// </summary>
        public string RenameKeywordDlg(string sKeyword, bool bIsMarker, long lAppliedImages, ref bool bHasSelection)
        {
            try
            {
                RenameKeywordDlg renameKeywordDlg = new RenameKeywordDlg(sKeyword, bIsMarker, lAppliedImages, bHasSelection);
                SetParentMainWindowHandle(renameKeywordDlg);
                if (renameKeywordDlg.ShowDialog()==true)
                {
                    bHasSelection = renameKeywordDlg.CreateCopy;
                    return renameKeywordDlg.KeywordName;
                }
            }
            catch (Exception ex)
            {
                TraceLog.Log(ex.Message, this);
            }
            return sKeyword;
        }

        private void Publish_MouseEnter(object sender, MouseEventArgs e)
        {
            // The profile fields are reset before the action runs, so values from an earlier hover
            // cannot enable the menu items.
            ProfileWebAddress = "";
            ProfileBrowseLocal = false;
            ProfileBrowseWWW = false;
            actH.Perform("GetPublishProfileInfo",null);
            try
            {
                // Transfer is enabled only for a web address that is not blank after trimming; any
                // exception here disables all three items.
                if (ProfileWebAddress != null && ProfileWebAddress.Trim() != "")
                    PublishTransfer.IsEnabled = true;
                else
                    PublishTransfer.IsEnabled = false;
                PublishOpenLocal.IsEnabled = ProfileBrowseLocal;
                PublishOpenWWW.IsEnabled = ProfileBrowseWWW;
            }
            catch
            {
                PublishTransfer.IsEnabled = false;
                PublishOpenLocal.IsEnabled = false;
                PublishOpenWWW.IsEnabled = false;
            }

        }

        private void IA_UndoRedo_MouseEnter(object sender, MouseEventArgs e)
        {
            actH.Perform("UndRedoInfoOnly",null);
        }

        private void IA_UndoRedo_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            actH.Perform("UndRedoInfoOnly", null);
        }

        private void OnDiscardFilteredIA(object sender, RoutedEventArgs e)
        {
            // Leaves filter mode, then asks for a refresh so the unfiltered view is shown again.
            InIAFilterMode = false;
            actH.Perform("RefreshIA",null);
        }

        void FilteredArchiveBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid barGrid = (sender as Grid);
            if (barGrid != null && barGrid.Visibility == System.Windows.Visibility.Visible)
            {
                double barW = barGrid.ActualWidth;
                double txtW = m_gridTxtFilteredIAResults.MaxWidth;
                double txtActW = m_gridTxtFilteredIAResults.ActualWidth;
                double exitActW = m_btnFilteredIAExit.ActualWidth;
                double scrW = m_btnFilteredIASettings.ActualWidth;
                double stkW = m_stkFilteredIA.ActualWidth;
                // Layout shrinks in stages. For example, with txtW 200 and stkW 150: a bar of 400
                // shows everything. A bar of 300 hides the result text and shows settings and
                // close. Below 200 only close stays. From 400 up to 349 the text stays hidden
                // while exit and settings are shown.
                if (barW < stkW+txtW)
                {
                    m_gridTxtFilteredIAResults.Width = new GridLength(0);
                    if (barW < txtW)
                    {
                        m_btnFilteredIAExit.Visibility = System.Windows.Visibility.Collapsed;
                        m_btnFilteredIASettings.Visibility=System.Windows.Visibility.Collapsed;
                        m_btnFilteredIAClose.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if(barW<2*txtW)
                    {
                        m_btnFilteredIAExit.Visibility = System.Windows.Visibility.Collapsed;
                        m_btnFilteredIASettings.Visibility = System.Windows.Visibility.Visible;
                        m_btnFilteredIAClose.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        m_btnFilteredIAExit.Visibility = System.Windows.Visibility.Visible;
                        m_btnFilteredIASettings.Visibility = System.Windows.Visibility.Visible;
                        m_btnFilteredIAClose.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    m_gridTxtFilteredIAResults.Width = new GridLength(txtW);
                    m_btnFilteredIAExit.Visibility = System.Windows.Visibility.Visible;
                    m_btnFilteredIASettings.Visibility = System.Windows.Visibility.Visible;
                    m_btnFilteredIAClose.Visibility=System.Windows.Visibility.Collapsed;
                }

                Point p = barGrid.TransformToAncestor((Visual)barGrid).Transform(new Point(0, 0));
                Point p1 = m_stkFilteredIA.TransformToAncestor((Visual)barGrid).Transform(new Point(0, 0));
            }

        }

        private void RightTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tab name is remembered only when a value for that room is already stored; an
            // empty value stays empty.
            switch (Room)
            {
                case StudioLineRoom.Archive:
                    if (!string.IsNullOrEmpty(_LastRightPanePhoto))
                    {
                        if (EnhanceTab.IsSelected)
                           _LastRightPanePhoto = "Filters";
                        if (MetaTab.IsSelected)
                           _LastRightPanePhoto = "Descriptors";
                        if (KeywordsTab.IsSelected)
                           _LastRightPanePhoto = "Keywords";
                        if (ObjectTree.IsSelected)
                            _LastRightPanePhoto = "ObjectTree";
                    }
                    break;
                case StudioLineRoom.PrintCollage:
                    if (!string.IsNullOrEmpty(_LastRightPaneCollage))
                    {
                        if (EnhanceTab.IsSelected)
                            _LastRightPaneCollage = "Filters";
                        if (MetaTab.IsSelected)
                            _LastRightPaneCollage = "Descriptors";
                        if (KeywordsTab.IsSelected)
                            _LastRightPaneCollage = "Keywords";
                        if (ObjectTree.IsSelected)
                            _LastRightPaneCollage = "ObjectTree";
                    }
                    break;
                default:
                    // Covers the three room values directly after Archive.
                    if (Room > StudioLineRoom.Archive && Room <= StudioLineRoom.Archive + 3 && !string.IsNullOrEmpty(_LastRightPaneWeb))
                    {
                        if (EnhanceTab.IsSelected)
                            _LastRightPaneWeb = "Filters";
                        if (MetaTab.IsSelected)
                            _LastRightPaneWeb = "Descriptors";
                        if (KeywordsTab.IsSelected)
                            _LastRightPaneWeb = "Keywords";
                        if (ObjectTree.IsSelected)
                            _LastRightPaneWeb = "ObjectTree";
                    }
                    break;
            }
            // The first time the Keywords tab is selected, the stored expanded state is read from
            // the registry, defaulting to 1, and any value above 0 shows the tag properties
            // expanded.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] == KeywordsTab && !_bKeywordTabInitialized)
            {
                SLRegistry Reg = new SLRegistry();
                int iExp = (int)Reg.GetCurrentUserValue("Tags", "PropertiesExpanded", 1);
                ShowTagsProperties(iExp > 0);
                _bKeywordTabInitialized = true;
            }
        }

        public void ShowCropWindow()
        {
            SetParentMainWindowHandle(cropwnd);
            cropwnd.Show();
        }

        private void TagsListTitleBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateKeywordListTitle(_sTagsListTitle);
        }

        private void TagsListTitleBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateKeywordListTitle(_sTagsListTitle);
        }

        private void TagListDoClear_Click(object sender, RoutedEventArgs e)
        {
            TagsListFilter.Text = "";
            ClearTagsListFilter.Visibility = Visibility.Hidden;
            PerformTagListFilter(false);
        }

        private void TagListDoSearch_Click(object sender, RoutedEventArgs e)
        {
            PerformTagListFilter(false);
        }

        private void TagListDoFilter_Click(object sender, RoutedEventArgs e)
        {
            PerformTagListFilter(true);
        }

        private void TagsListFilter_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter searches at once; any other key only shows or hides the clear button according
            // to the text.
            if (e.Key == Key.Return)
                PerformTagListFilter(false);
            else if (string.IsNullOrEmpty(TagsListFilter.Text))
                ClearTagsListFilter.Visibility = Visibility.Hidden;
            else
                ClearTagsListFilter.Visibility = Visibility.Visible;

        }

        private void timerTagListFilter_Tick(object sender, EventArgs e)
        {
            // The timer searches on empty text or on at least three characters that are not all
            // whitespace; for example "ab" waits, while "abc" searches.
            if (TagsListFilter.Text.Length == 0)
                PerformTagListFilter(false);
            else if (TagsListFilter.Text.Length >= 3 && !string.IsNullOrWhiteSpace(TagsListFilter.Text))
                PerformTagListFilter(false);

        }

        private void PerformTagListFilter(bool bFilter)
        {
            // The timer is stopped so that a pending tick does not repeat a search that has just
            // run.
            timerTagListFilter.Stop();
            actH.PerformW(bFilter ? "TagsDialogFilter" : "TagsDialogSearch", TagsListFilter.Text);
        }

        private void FolderInfoPopupOpened(object sender, EventArgs e)
        {
            FolderInfoPopup.HorizontalOffset = 0;
            this.FolderInfoPopup.VerticalOffset = 0;
        }

        private void EnhanceSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                PerformSearch();
            else
            {
                // The latest text is stored on every key, and each keystroke pushes the timed
                // search back until typing pauses.
                _LastEnhanced = SearchEnhance.Text;
                timerSearch.Stop();
                timerSearch.Start();      // Restarts the timer
            }
        }

    }
}
