/*
 * A popup whose buttons pick an explorer target; its headings are filled with localized text.
 * ShowSelection works as a toggle. Called while the popup is open, it only closes it. Otherwise it
 * clears the last command, stores the caller's action and opens at the given target and offsets. A
 * button click takes its string CommandParameter as the command and its Tag as an optional id,
 * closes the popup and passes both to the stored action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for ExplorerSelection.xaml
    /// </summary>
    public partial class ExplorerSelection : Popup
    {
        /// <summary>
        /// The last chosen command, or empty when nothing was chosen since the popup opened.
        /// </summary>
        public string ExplorerSelectionCommand { get; set; }
        private SLAction _actHPerformCommand;

        public ExplorerSelection()
        {
            ExplorerSelectionCommand = "";
            InitializeComponent();

            m_txtExplorerDesktop.Text = JaldaVo.SLLocalizer.GetLocalized("EXPL_HEAD_EXPLORER_ROOT");
            m_txtExplorerImageArchive.Text = JaldaVo.SLLocalizer.GetLocalized("EXPL_HEAD_IMAGE");
        }

        public void ShowSelection(UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset, SLAction actPerformCommand)
        {
            // A second call while open just closes the popup, keeping the previously stored
            // action.
            if (IsOpen)
            {
                IsOpen = false;
                return;
            }

            ExplorerSelectionCommand = "";
            _actHPerformCommand = actPerformCommand;

            PlacementTarget = placementtarget;
            HorizontalOffset = dPlacementHOffs;
            VerticalOffset = dPlacementVOffset;
            IsOpen = true;
        }

        /// <summary>
        /// Non-button senders, non-string parameters, empty commands or a missing action only close
        /// the popup. Example: CommandParameter "x" with no string Tag calls Perform("x", null).
        /// </summary>
        private void PerformCommand(object sender, RoutedEventArgs e)
        {
            ExplorerSelectionCommand = "";
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.CommandParameter is string)
                {
                    ExplorerSelectionCommand = btn.CommandParameter.ToString();
                    string sKapitelId = null;
                    if (btn.Tag is string)
                        sKapitelId = btn.Tag as string;

                    if (!string.IsNullOrEmpty(ExplorerSelectionCommand) && _actHPerformCommand != null)
                    {
                        // Closed before Perform, so the callback runs with the popup already
                        // hidden.
                        IsOpen = false;
                        _actHPerformCommand.Perform(ExplorerSelectionCommand, sKapitelId);
                    }

                }
            }
            IsOpen = false;
        }
    }
}
