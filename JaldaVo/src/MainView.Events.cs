/*
 * Keeps the hosted child views in step with the main view's layout. Size changes and splitter
 * drags call RefreshWindow on each client that has been created. For Border-hosted
 * ControlSLTreeHost views, the border's position relative to this view and its size are passed to
 * the host through SetSize whenever the border is visible and resizes or becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    public partial class MainView : UserControl
    {

        /// <summary>
        /// A size change of the control refreshes only the thumbnail and tree views; RefreshClients
        /// covers all of them.
        /// </summary>
        private void CtlrOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (slThumbsViewControl != null)
                slThumbsViewControl.RefreshWindow();
            if (slTreeControl != null)
                slTreeControl.RefreshWindow();

        }

        /// <summary>
        /// Every client is null-checked, so views that were never created are skipped.
        /// </summary>
        public void RefreshClients()
        {
            if (slThumbsViewControl != null)
                slThumbsViewControl.RefreshWindow();
            if (slTreeControl != null)
                slTreeControl.RefreshWindow();
            if (slMetaViewControl != null)
                slMetaViewControl.RefreshWindow();
            if (slFilterViewControl != null)
                slFilterViewControl.RefreshWindow();
            if (slTagsViewControl != null)
                slTagsViewControl.RefreshWindow();
            if (slTimeLineTreeControl != null)
                slTimeLineTreeControl.RefreshWindow();
            if (slFilterWindowControl != null)
                slFilterWindowControl.RefreshWindow();
            if (slWebViewControl != null)
                slWebViewControl.RefreshWindow();
            if (slWebLayoutViewControl != null)
                slWebLayoutViewControl.RefreshWindow();
            if (slCollagenViewControl != null)
                slCollagenViewControl.RefreshWindow();
            if (slGeoViewControl != null)
                slGeoViewControl.RefreshWindow();
            if (slObjectViewControl != null)
                slObjectViewControl.RefreshWindow();
            if (slFilteredIAViewControl != null)
                slFilteredIAViewControl.RefreshWindow();
        }

        private void LayoutUpdated(object sender, EventArgs e)
        {
        }

        private void SizeDragLeftCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // After the left splitter drag ends, the clients are refreshed first and then the GUI.
            RefreshClients();
            RefreshGUI();
        }

        /// <summary>
        /// Returns true for any visible border, even one that holds no ControlSLTreeHost; the
        /// position is the border's top-left corner in this view's coordinates.
        /// </summary>
        bool RefreshView(Border bdr)
        {
            if (bdr.IsVisible)
            {

                ControlSLTreeHost hst = bdr.Child as ControlSLTreeHost;
                Point p = bdr.TransformToAncestor((System.Windows.Media.Visual)this)
                        .Transform(new Point(0, 0));
                if (hst != null)
                {
                    hst.SetSize(p.X, p.Y, bdr.ActualWidth, bdr.ActualHeight);
                }
                return true;
            }
            return false;
        }

        private void View_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border brd = sender as Border;
            // The event is marked handled only when the border is visible and its host has been
            // resized.
            if (RefreshView(brd))
            {
                e.Handled = true;
            }


        }

        private void View_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Border brd = sender as Border;
            // Same sizing as RefreshView, applied when a border becomes visible; hiding a border
            // does not change the host.
            if (brd.IsVisible)
            {

                ControlSLTreeHost hst = brd.Child as ControlSLTreeHost;
                Point p = brd.TransformToAncestor((System.Windows.Media.Visual)this)
                        .Transform(new Point(0, 0));
                if (hst != null)
                {
                    hst.SetSize(p.X, p.Y, brd.ActualWidth, brd.ActualHeight);
                }
            }


        }

        private void MiddlePartInitialized(object sender, EventArgs e)
        {

        }

    }
}
