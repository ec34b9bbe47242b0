/*
 * A Popup that shows a text hint beside a target element. ShowInfo works as a toggle: a call while
 * the hint is open only closes it. Otherwise it sets the text, queues a dispatcher callback,
 * applies placement and opens the popup. The callback then moves the popup up by half the hint's
 * height. Leaving with the mouse closes the hint unless StayOpen was called.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Threading;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for InfoHintPopup.xaml
    /// </summary>
    public partial class InfoHintPopup : Popup
    {

        public InfoHintPopup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets StaysOpen, which the mouse-leave handler checks. No code here sets it back to
        /// false.
        /// </summary>
        public void StayOpen()
        {
            this.StaysOpen = true;
        }
        public void ClosePopup()
        {
            this.IsOpen = false;
        }
        void InfoMouseLeave(object sender, MouseEventArgs e)
        {
            if (!StaysOpen)
            {
                this.IsOpen = false;
            }
        }


        public void ShowInfo(String sMsgText, UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset)
        {
            if (this.IsOpen)
            {
                this.IsOpen = false;
                return;
            }
            this.m_InfoHint.InfoHintText.Text = sMsgText;
            // The callback is queued with BeginInvoke, so it runs only after ShowInfo returns. By
            // then the offset assignment below has run, and the subtraction applies on top of
            // dPlacementVOffset instead of being overwritten by it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback((arg) =>
            {
                try
                {
                    double halfHeight = this.m_InfoHint.ActualHeight / 2;
                    this.VerticalOffset -= halfHeight;
                    // A StaysOpen hint whose content is collapsed is made visible again.
                    if (StaysOpen && this.m_InfoHint.Visibility == Visibility.Collapsed)
                    {
                        this.m_InfoHint.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                    // Any failure while adjusting the hint simply closes it.
                    this.IsOpen = false;
                }
            }), null);


            this.PlacementTarget = placementtarget;
            this.HorizontalOffset = dPlacementHOffs;
            this.VerticalOffset = dPlacementVOffset;
            this.IsOpen = true;
        }



    }
}
