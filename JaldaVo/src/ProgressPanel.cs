/*
 * Lays out a cancel button on the right, a description on the left and the bar filling the rest.
 * It keeps a cancel flag that the button sets and that running code polls through IsCanceled.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    /// <summary>
    /// Progress line of the main view: bar, description and a cancel button that marks the
    /// running job canceled.
    /// </summary>
    public class ProgressPanel : UserControl
    {
        /// <summary>
        /// The value is a percentage from 0 to 100.
        /// </summary>
        public ProgressBar ProgBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 12 };
        public TextBlock Describe = new TextBlock { Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
        public Button CancelBtn = new Button { Content = "X", Margin = new Thickness(5, 0, 0, 0) };
        private bool _bCanceled;

        public ProgressPanel()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(CancelBtn, Dock.Right);
            DockPanel.SetDock(Describe, Dock.Left);
            panel.Children.Add(CancelBtn);
            panel.Children.Add(Describe);
            // A DockPanel lets its last child fill the space that remains, so the bar must be
            // added last.
            panel.Children.Add(ProgBar);
            // The panel never clears the flag itself, so the owner must call SetCanceled(false)
            // before each job.
            CancelBtn.Click += (s, e) => SetCanceled(true);
            Content = panel;
        }

        public bool IsCanceled()
        {
            return _bCanceled;
        }

        public void SetCanceled(bool bCanceled)
        {
            _bCanceled = bCanceled;
        }
    }
}
