/*
 * Hint panel that shows an RTF or plain-text message, places itself in a host Grid and reports
 * user actions to the host through its event. Each raise passes a command string as the sender,
 * such as "HintClose", "NeverShowHintAgain", "ShowHintAgain", "HintHelp" or "HintBtnPressed". The
 * panel normally sits in row 3, column 0 with the InfoW column at zero width. When its text area
 * grows past 260 units tall it moves to column 1, spans seven rows and opens InfoW to 300,
 * becoming a side panel. Hiding it or loading new text returns it to the row layout.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.IO;


namespace JaldaVo
{
    public partial class InfoWnd : UserControl
    {
        private Int32 MaxInfoHeight = 47;
        private String _HelpString = "";

        public Grid MiddleGrid;
        /// <summary>
        /// Host grid column opened to 300 for the side-panel layout and set to 0 whenever the panel
        /// hides or returns to row layout.
        /// </summary>
        public ColumnDefinition InfoW;
        /// <summary>
        /// The sender of each raise is a string naming the action, not this control; listeners tell
        /// actions apart by that string.
        /// </summary>
        public event EventHandler CallStudioLine;

        public bool IsHilighted { get; set; }
        public String Identifier { get; set; }

        /// <summary>
        /// Set while ShowNeverShowAgain resets the checkbox, so the Checked and Unchecked handlers
        /// do not report that programmatic change to the host.
        /// </summary>
        bool _bIgnoreShowAgainChecked;
        public String Header
        {
            set
            {
                HeaderCtr.Text = value;
            }
        }
        /// <summary>
        /// Always unchecks the checkbox, then shows or collapses it.
        /// </summary>
        public bool ShowNeverShowAgain
        {
            set
            {
                _bIgnoreShowAgainChecked = true;
                DoShowAgain.IsChecked = false;
                if (value)
                {
                    DoShowAgain.Visibility = Visibility.Visible;
                }
                else
                {
                    DoShowAgain.Visibility = Visibility.Collapsed;
                }
                _bIgnoreShowAgainChecked = false;
            }
        }
        public String Help
        {
            set
            {
                _HelpString = value;
            }
        }
        /// <summary>
        /// Hiding returns the panel to row 3 and collapses InfoW. Showing with Identifier
        /// "Indexing" raises "HintClose" before the panel becomes visible.
        /// </summary>
        public void Show(bool bShow)
        {
            if (bShow == false)
            {
                Grid.SetColumn(this, 0);
                Grid.SetRow(this, 3);
                Grid.SetRowSpan(this, 1);
                
                if (InfoW != null)
                {
                    InfoW.Width = new GridLength(0);
                }

                this.Visibility = Visibility.Collapsed;
            }
            else
            {
               
                if (Identifier != null &&
                    Identifier == "Indexing")
                {
                    if (CallStudioLine != null)
                    {
                        CallStudioLine("HintClose", EventArgs.Empty);
                    }
                }
           
                this.Visibility = Visibility.Visible;
            }
        }
        private bool IsRTFtext(String text)
        {
            return text.StartsWith(@"\rtf");
        }

        /// <summary>
        /// Null or empty text is ignored. Text starting with {\rtf1 is loaded as RTF and reloaded
        /// as plain text if RTF parsing throws; any other text becomes a single-paragraph
        /// FlowDocument. Afterwards the panel returns to the row layout.
        /// </summary>
        public String rtfText { 
            get
            {
                return (""); 
            }
            set
            {
                String	s_Text = value;

                if (String.IsNullOrEmpty(s_Text))
                {
                    return;
                }
                // Selecting all first makes Selection.Load replace the whole document rather than
                // insert at the caret.
                InfoText.SelectAll();
                if (s_Text.StartsWith(@"{\rtf1"))
                {
                    MemoryStream RtfByteStream = new System.IO.MemoryStream(System.Text.Encoding.Default.GetBytes(s_Text));
                    try
                    {
                        InfoText.Selection.Load(RtfByteStream, DataFormats.Rtf);
                    }
                    catch (Exception)
                    {
                        InfoText.Selection.Load(RtfByteStream, DataFormats.Text);
                    }
                }
                else
                {
                    FlowDocument flow = new FlowDocument();
                    Run myRun = new Run(s_Text);
                    Paragraph myPara = new Paragraph();
                    myPara.Inlines.Add(myRun);
                    flow.Blocks.Add(myPara);
                    InfoText.Document = flow;
                }
                Grid.SetColumn(this, 0);
                Grid.SetRow(this, 3);
                Grid.SetRowSpan(this, 1);

                if (InfoW != null)
                {
                    InfoW.Width = new GridLength(0);
                }
        }
    }
    public InfoWnd()
        {
            InitializeComponent();
        }
        public bool IsRegistered_CallStudioLine()
        {
            if (CallStudioLine != null)
                return true;

            return (false);
        }
        /// <summary>
        /// Switches to the side-panel layout when the text area exceeds 260 units, unless the panel
        /// is collapsed. The right margin is 0 in side mode and 5 otherwise; MaxHeight is then
        /// lifted so the text is no longer clipped.
        /// </summary>
        private void OnInfoTextSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (InfoHeight.ActualHeight > 260)
            {
                if (this.Visibility != Visibility.Collapsed)
                {
                    Grid.SetColumn(this, 1);
                    Grid.SetRow(this, 0);
                    Grid.SetRowSpan(this, 7);
                    InfoW.Width = new GridLength(300);
                    InfoText.Margin = new Thickness(5, 3, 0, 5);
                }
            }
            else
            {
                InfoText.Margin = new Thickness(5, 3, 5, 5);
            }
            InfoHeight.MaxHeight = 9999;
        }

        /// <summary>
        /// Lifts the height cap so the whole hint text shows.
        /// </summary>
        private void ShowAllHint(object sender, RoutedEventArgs e)
        {
            InfoHeight.MaxHeight = 9999;
        }
        /// <summary>
        /// Collapses the panel without notifying the host, unlike the other buttons.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            if (InfoW != null)
            {
                InfoW.Width = new GridLength(0);
            }
        }
        private void CallDontShowAgianChecked(object sender, RoutedEventArgs e)
        {
            // Forwards a user check as "NeverShowHintAgain"; programmatic changes are suppressed
            // by the flag.
            if ((CallStudioLine != null) && (_bIgnoreShowAgainChecked == false))
            {
                CallStudioLine("NeverShowHintAgain", EventArgs.Empty);
            }
        }
        private void CallDontShowAgianUnChecked(object sender, RoutedEventArgs e)
        {
            if ((CallStudioLine != null) && (_bIgnoreShowAgainChecked == false))
            {
                CallStudioLine("ShowHintAgain", EventArgs.Empty);
            }
        }

        private void OnShowMoreHelp(object sender, RoutedEventArgs e)
        {
            if (CallStudioLine != null)
            {
                CallStudioLine("HintHelp", EventArgs.Empty);
            }
        }

        /// <summary>
        /// Also covers hiding caused by an ancestor, which Show and OnCloseClick do not see.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == false && InfoW != null)
            {
                InfoW.Width = new GridLength(0);
            }
        }

        private void OnGoClicked(object sender, RoutedEventArgs e)
        {
            if (CallStudioLine != null)
            {
                CallStudioLine("HintBtnPressed", EventArgs.Empty);
            }
        }
    }
}
