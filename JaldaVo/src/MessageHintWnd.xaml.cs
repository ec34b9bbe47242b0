/*
 * Shows a message in a modal window placed at an offset from a target element, and returns the
 * MessageBoxResult that m_MessageHint reports once the window closes.
 */
using JaldaVo.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;

namespace JaldaVo
{
    /// <summary>
    /// hints and human interaction, shown as a dialog window
    /// </summary>
    public partial class MessageHintWnd : Window
    {
        public MessageHintWnd()
        {
            InitializeComponent();
        }

        public MessageBoxResult ShowMessage(string sMsgText, System.Windows.UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset,
                                MessageHint.eDialogType eDlgType = MessageHint.eDialogType.eHint)
        {
            this.m_MessageHint.SetMessage(this, sMsgText, eDlgType);

            // Queued, so it runs once ShowDialog's message loop starts, after Left and Top are set
            // below; it raises the window by half the content height less the caption height, e.g.
            // height 100 and caption 23 raise it by 27, and shifts it right by one border width.
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Send,
                (SendOrPostCallback)delegate
                {
                    double dMoveUp = this.m_MessageHint.ActualHeight / 2;
                    dMoveUp -= SystemParameters.WindowCaptionHeight;
                    this.Top -= dMoveUp;
                    this.Left += SystemParameters.BorderWidth;

                }, null);

            // The target's screen position in pixels goes through PixelsToPoints before the
            // caller's offsets are added.
            Point v2 = placementtarget.PointToScreen(new Point(0, 0));
            PointsToPixConverter conv = new PointsToPixConverter();
            double horiz = conv.PixelsToPoints((int)v2.X, PointsToPixConverter.LengthDirection.Horizontal);      // An Double typed Point has a x and a y coordinate
            double vert = conv.PixelsToPoints((int)v2.Y, PointsToPixConverter.LengthDirection.Vertical);
            horiz += dPlacementHOffs;
            vert += dPlacementVOffset;
            // This works for the dialog version
            this.Left = horiz;
            this.Top = vert;

            try
            {
                this.ShowDialog();
            }
            catch (Exception)
            {
                
            }
            return this.m_MessageHint.GetDlgResult();
        }
    }
}
