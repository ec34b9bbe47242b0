/*
 * Manages the crop dialog, which can sit inside this view (CropDlg) or be undocked into its own
 * Window (winCrop, which hosts the clone dockCrop). Showing the docked dialog changes grid row and
 * column sizes, hides the bottom bar and right panel, and signals the action handler. Closing it
 * reverses these steps. UndockIt clones CropDlg into a new window and collapses the docked copy.
 * The winCrop_Closed handler sets both window fields back to null, and the null check on dockCrop
 * is what limits the view to a single undocked window at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;
using System.Windows.Controls.Primitives;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Parameters are sent to every crop surface that exists: the docked dialog always, the
        /// undocked clone and the preview window only when they are open.
        /// </summary>
        public void SetFilterParam(int nImageID, string strFileName, string FilterParam, string strFilter)
        {
            CropDlg.SetCropParam(nImageID, strFileName, FilterParam);
            if (dockCrop != null)
                dockCrop.SetCropParam(nImageID, strFileName, FilterParam);
            if (wndPreview != null)
                wndPreview.SetFilterParam(nImageID, strFileName, FilterParam, strFilter);
        }

        public void SetNameAndSize(int nImageID, string Name, int sizeX, int sizeY)
        {
            CropDlg.SetNameAndSize(Name, sizeX, sizeY);
            if (dockCrop != null)
                dockCrop.SetNameAndSize(Name, sizeX, sizeY);
        }

        /// <summary>
        /// Hidden counts as visible here; only Collapsed means the dialog is off.
        /// </summary>
        public bool IsCropDialogVisible()
        {
            if (((UIElement)CropDlg).Visibility != Visibility.Collapsed)
                return true;
            return false;
        }

        public void ShowCropDialog()
        {
            // Acts as a toggle. When collapsed, the crop row takes the star space and content
            // shrinks to 120; otherwise the previous layout comes back.
            if (((UIElement)CropDlg).Visibility == Visibility.Collapsed)
            {
                ((UIElement)CropDlg).Visibility = Visibility.Visible;
                CropContent.Height = new GridLength(1, GridUnitType.Star);
                Content.Height = new GridLength(120);
                MiddlePart.ColumnDefinitions[5].Width = new GridLength(0);
                // Saves the current right-pane width for the active room before column 5 is set to
                // zero, so that the width can be restored later.
                RoomsRightWidth[(int)_CurrentRoom] = rightWidth = RightTabs.ActualWidth + KeyWordsBorder.ActualWidth;
                RightOff.Visibility = Visibility.Visible;
                RightOn.Visibility = Visibility.Hidden;
                BottomBar.Visibility = Visibility.Collapsed;
                actH.Perform("GetCropData", null);
                actH.Perform("CropDialogVisible", "False");
                // Forces a layout pass so the new row sizes are in effect before the horizontal
                // view is requested.
                this.UpdateLayout();
                actH.Perform("ShowHorizontalIA", null);
                CropDlg.StartDispatcherTimer();
            }
            else
            {
                ((UIElement)CropDlg).Visibility = Visibility.Collapsed;
                CropContent.Height = new GridLength(0, GridUnitType.Star);
                Content.Height = new GridLength(1, GridUnitType.Star);
                ToggleRightBar();
                BottomBar.Visibility = Visibility.Visible;
                this.UpdateLayout();
                actH.Perform("CropDialogVisible", "False");
                actH.Perform("ShowVerticalIA", null);
                CropDlg.StopDispatcherTimer();
            }
        }

        /// <summary>
        /// Event entry point: an open undocked window is closed first, and the docked dialog is
        /// then shown only if it is collapsed, so this never toggles it off.
        /// </summary>
        private void ShowCropDialog(object s, EventArgs e)
        {
            if (dockCrop != null)
                winCrop.Close();
            if (((UIElement)CropDlg).Visibility == Visibility.Collapsed)
                ShowCropDialog();
        }

        /// <summary>
        /// Does nothing when the dialog is already collapsed; otherwise it mirrors the closing
        /// branch of ShowCropDialog and stops the dialog's timer.
        /// </summary>
        public void CloseCropDialog(object s, EventArgs e)
        {
            if (((UIElement)CropDlg).Visibility != Visibility.Collapsed)
            {
                ((UIElement)CropDlg).Visibility = Visibility.Collapsed;
                CropContent.Height = new GridLength(0, GridUnitType.Star);
                Content.Height = new GridLength(1, GridUnitType.Star);
                ToggleRightBar();
                BottomBar.Visibility = Visibility.Visible;
                this.UpdateLayout();
                actH.Perform("ShowVerticalIA", null);
                CropDlg.StopDispatcherTimer();
                actH.Perform("CropDialogVisible", "True");
            }
        }

        public void HideCropDialog()
        {
            CloseCropDialog(null, EventArgs.Empty);
        }

        private void CropDialog_CloseCropPressed(object sender, EventArgs e)
        {
            CloseCropDialog(sender, e);
        }

        /// <summary>
        /// Returns early while an undocked window exists, so only one such window is ever open.
        /// </summary>
        public void UndockIt(object sender, EventArgs e)
        {
            if (dockCrop != null)
                return;

            winCrop = new Window();
            SetParentMainWindowHandle(winCrop);
            winCrop.Closed += winCrop_Closed;
            // The undocked copy is a clone with its own handlers; closing or re-docking it is
            // routed back to this view.
            dockCrop = CropDlg.Clone();
            Color bkColor = Color.FromArgb(255, 0, 0, 0);
            dockCrop.CloseCropPressed += WinCrop_CloseCropPressed;
            dockCrop.Callgallery += CropDlg_Callgallery;
            dockCrop.AskSL4Image += dockCrop_AskSL4Image;
            dockCrop.CallHelp += CropDlg_CallHelp;
            dockCrop.Logging += dockCrop_Logging;
            dockCrop.UndockCropPressed += CloseDlgAndOpenCrop;
            dockCrop.SetCulture(_cultureName);
            winCrop.Content = dockCrop;
            winCrop.Title = TranslationManager.Instance.Translate("CropToolHeadLine").ToString();
            winCrop.Background = new SolidColorBrush(bkColor);
            dockCrop.SetWindowMode(true);
            winCrop.Show();
            // The docked dialog is collapsed after the new window is shown; the visibility check
            // below repeats that step if it is still not collapsed.
            CloseCropDialog(sender, e);
            dockCrop.Refresh();
            if (((UIElement)CropDlg).Visibility != Visibility.Collapsed)
                HideCropDialog();
        }

        void dockCrop_Logging(object sender, EventArgs e)
        {
            TraceLog.Log(sender as string,this);
        }

        void dockCrop_AskSL4Image(object sender, EventArgs e)
        {
            // The sender's text is passed on as the argument of LoadOriginal.
            actH.Perform("LoadOriginal",sender.ToString());
        }


        private void WinCrop_CloseCropPressed(object sender, EventArgs e)
        {
            winCrop.Close();
        }

        public void CloseDlgAndOpenCrop(object sender, EventArgs e)
        {
            winCrop.Close();
            ShowCropDialog(sender,e);
        }

        /// <summary>
        /// Clearing both fields lets UndockIt create a new window the next time.
        /// </summary>
        void winCrop_Closed(object sender, EventArgs e)
        {
            winCrop = null;
            dockCrop = null;
        }
    }
}
