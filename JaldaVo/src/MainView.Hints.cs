/*
 * Forwards hint text and styling to the Info panel, and drives a single ProgressBar panel. A hint
 * may call back into the view: CallFromInfo treats the sender as a command name for actH.
 * HintInfoText restores the normal gray styling that HintHiliteOn replaces with red. The progress
 * calls share one panel, so index arguments are not used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace JaldaVo
{
    public partial class MainView : UserControl
    {
        public void ShowHint(bool bShow)
        {
            Info.Show(bShow);
        }

        public void CallFromInfo(object Sender, EventArgs ev)
        {
            // The sender is expected to be the command string itself.
            actH.Perform((Sender as string), null);
        }

        public void HintHiliteOn()
        {
            // Highlighting uses red tones and hides the more-help link; HintInfoText resets both.
            Info.InfoText.Background = new SolidColorBrush(Color.FromRgb(120, 20, 20));
            Info.Scroller.Background = new SolidColorBrush(Color.FromRgb(125, 20, 20));
            Info.InfoText.Foreground = new SolidColorBrush(Color.FromRgb(240, 240, 240));
            Info.MoreHelp.Visibility = Visibility.Collapsed;
            Info.IsHilighted = true;

        }

        public bool IsHintHilite()
        {
            return Info.IsHilighted;
        }

        public void HintInfoText(string Header, string szText, bool ShowGetNeverShowAgain, string Help, int Go, string GoBtnText)
        {
            Info.InfoW = InfoW;
            Info.rtfText = szText;
            Info.Help = Help;
            Info.ShowNeverShowAgain = ShowGetNeverShowAgain;
            Info.Header = Header;


            Info.InfoText.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            Info.InfoText.Foreground = new SolidColorBrush(Color.FromRgb(40, 40, 40));
            Info.Scroller.Background = new SolidColorBrush(Color.FromRgb(188, 188, 188));
            Info.IsHilighted = false;
            Info.MoreHelp.Visibility = Visibility.Visible;
            // The Go button is shown only for a positive Go value, but its caption is set in every
            // case.
            if (Go > 0)
            {
                Info.GoBtn.Visibility = Visibility.Visible;
            }
            else
            {
                Info.GoBtn.Visibility = Visibility.Collapsed;

            }

            Info.GoBtn.Content = GoBtnText;

            // The check keeps repeated calls from attaching CallFromInfo more than once.
            if (!Info.IsRegistered_CallStudioLine())
                Info.CallStudioLine += CallFromInfo;
        }

        /// <summary>
        /// Idx is not used. The return value is false once the user has cancelled, so callers can
        /// stop their work.
        /// </summary>
        public bool UpdateProgBarsPanel(int Idx, string Text, int Value, bool bAllowCancel = true)
        {
            ProgressBar.ProgBar.Value = Value;
            ProgressBar.Describe.Text = Text;

            Visibility visibility = bAllowCancel ? Visibility.Visible : Visibility.Collapsed;
            ProgressBar.CancelBtn.Visibility = visibility;
            return !ProgressBar.IsCanceled();
        }

        public int AddProgBarPanel(bool bAllowCancel = true)
        {
            // The cancel flag is cleared before the panel is shown, so a cancel from an earlier
            // run does not end the new one. The return value is always 0.
            ProgressBar.SetCanceled(false);
            ProgressBar.ProgBar.Value = 0;
            ProgressBar.Describe.Text = "";
            ProgressBar.Visibility = Visibility.Visible;
            Visibility visibility = bAllowCancel ? Visibility.Visible : Visibility.Collapsed;
            ProgressBar.CancelBtn.Visibility = visibility;
            return 0;
        }

        public int CloseProgBarPanel(int idx)
        {
            ProgressBar.Visibility = Visibility.Collapsed;
            return 0;
        }

    }
}
