/*
 * Popup that shows a hint or dialog message through its m_MessageHint content, placed at an offset
 * from a target element; GetDlgResult hands back the result that content holds.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Forms;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MessageHintPopup.xaml
    /// </summary>
    public partial class MessageHintPopup : System.Windows.Controls.Primitives.Popup
    {
        public MessageHintPopup()
        {
            InitializeComponent();
        }

        public void ShowMessage(string sMsgText, System.Windows.UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset,
                                MessageHint.eDialogType eDlgType = MessageHint.eDialogType.eHint)
        {
            this.m_MessageHint.SetMessage(this, sMsgText, eDlgType);
            // Plain hints close when the user clicks elsewhere, while every other dialog type
            // keeps the popup open.
            if (eDlgType == MessageHint.eDialogType.eHint)
            {
                this.StaysOpen = false;
            }
            else
            {
                this.StaysOpen = true;
            }
            // Queued, so it runs after the offsets below are set and the popup is opened; it then
            // lifts the popup by half the content height, e.g. offset 200 with height 60 gives
            // 170, centring it on the requested point.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (SendOrPostCallback)delegate
            {
                double dCenterV = this.m_MessageHint.ActualHeight / 2;
                this.VerticalOffset -= dCenterV;

            }, null);
            this.PlacementTarget = placementtarget;
            this.HorizontalOffset = dPlacementHOffs;
            this.VerticalOffset = dPlacementVOffset;
            this.IsOpen = true;
        }

        public MessageBoxResult GetDlgResult()
        {
            return this.m_MessageHint.GetDlgResult();
        }

    }
}
