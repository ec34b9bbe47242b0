/*
 * Shows the welcome screen for one of three areas chosen by the type string: "PhotoPage",
 * "PrintPage" or, for any other value, the image archive. The constructor narrows what is offered
 * in stages. It hides the grids of the other areas, drops features not allowed on the SE version,
 * sets a product-specific background, and finally disables buttons whose permission letter is
 * missing. Each stage only hides or disables, so no later stage re-enables what an earlier one
 * turned off. Most button handlers close through CloseDialog, which also records the
 * don't-show-again choice, and then forward a "Welcome" action to _MainV.actH.Perform.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldaVo
{
    public partial class WelcomeWindow : Window
    {
        /// <summary>
        /// Owner view that receives every action and holds the _WelcomeDialog reference cleared on
        /// close.
        /// </summary>
        MainView _MainV;
        /// <summary>
        /// Area key; the constructor always replaces this default with its argument, and
        /// CloseDialog appends it to the don't-show-again key.
        /// </summary>
        string _Type = "ImageArchive";
        /// <summary>
        /// Window hosting the main view, or null when the view's Parent is not a Window.
        /// </summary>
        Window _Parent;

        /// <summary>
        /// permissions must not be null, since every permission check calls IndexOf on it.
        /// </summary>
        public WelcomeWindow(MainView mv, string type, string permissions)
        {
            InitializeComponent();
            _MainV = mv;
            _Type = type;
            _Parent = mv.Parent as Window;

            SLAction mySLAction = new SLAction();
            // The SE flag is read once and used both for the feature checks and for choosing the
            // Classic background.
            bool isSE = mySLAction.GetBoolValue(SLRoutedEventCommands.IsSEVersion, 0);
            // Each case collapses, disables and zeroes the height of the two grids that don't
            // belong to the chosen area, so only one grid stays visible and takes space.
            switch (_Type)
            {
                case "PhotoPage":
                    gridImageArchive.Visibility = Visibility.Collapsed; gridImageArchive.IsEnabled = false; gridImageArchive.Height = 0;
                    gridPrintPageEditor.Visibility = Visibility.Collapsed; gridPrintPageEditor.IsEnabled = false; gridPrintPageEditor.Height = 0;
                    break;
                case "PrintPage":
                    gridImageArchive.Visibility = Visibility.Collapsed; gridImageArchive.IsEnabled = false; gridImageArchive.Height = 0;
                    gridPageEditor.Visibility = Visibility.Collapsed; gridPageEditor.IsEnabled = false; gridPageEditor.Height = 0;
                    break;
                // Any unrecognised type lands here and shows the image archive grid; only this
                // branch applies the SE feature checks.
                default:
                    gridPageEditor.Visibility = Visibility.Collapsed; gridPageEditor.IsEnabled = false; gridPageEditor.Height = 0;
                    gridPrintPageEditor.Visibility = Visibility.Collapsed; gridPrintPageEditor.IsEnabled = false; gridPrintPageEditor.Height = 0;
                    if (isSE)
                    {
                        // Any exception from the feature queries is swallowed, keeping whatever
                        // was already changed, and the window still opens.
                        try
                        {
                            // With feature 0 off, the web gallery entry is hidden but keeps its
                            // slot, so mail and cards are moved up to rows 0 and 1 to close the
                            // gap.
                            bool hasImport = mySLAction.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 0);
                            if (!hasImport)
                            {
                                btnWebgallery.IsEnabled = false;
                                stkWebgallery.Visibility = Visibility.Hidden;
                                Grid.SetRow(stkMail, 0);
                                Grid.SetRow(stkCards, 1);
                            }
                            // With feature 7 off, the cards entry is hidden and disabled.
                            bool hasCards = mySLAction.GetBoolValue(SLRoutedEventCommands.IsAllowedFeature, 7);
                            if (!hasCards)
                            {
                                btnCards.IsEnabled = false;
                                stkCards.Visibility = Visibility.Hidden;
                            }
                        }
                        catch (Exception) { }
                    }
                    break;
            }

            ImageBrush ib = null;

            switch (MainView.GetProduct())
            {
                // Basic has no cards: the button is collapsed and disabled here, and Cards_Click
                // also refuses the action for Basic.
                case MainView.Product.StudioLinePhotoBasic:
                    ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Basic.png")));
                    btnCards.IsEnabled = false;
                    btnCards.Visibility = Visibility.Collapsed;
                    break;
                case MainView.Product.StudioLinePhotoClassic:
                    // Classic chooses between the normal and SE images using the flag read above.
                    if (!isSE)
                        ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Classic.png")));
                    else
                        ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-ClassicSE.png")));
                    break;
                case MainView.Product.StudioLinePhotoPro:
                    ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Pro.png")));
                    break;
                case MainView.Product.StudioLineWeb:
                    ib = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/Welcome-Web.png")));
                    break;
                default: break;
            }
            // Same brush setup as the demo window: applied only when a product matched,
            // top-aligned, scaled uniformly, untiled.
            if (ib != null)
            {
                ib.AlignmentY = AlignmentY.Top;
                ib.Stretch = Stretch.Uniform;
                ib.TileMode = TileMode.None;
                gridDialog.Background = ib;
            }
            // Dragging anywhere on the background moves the window.
            gridDialog.MouseLeftButtonDown += new MouseButtonEventHandler(gridDialog_MouseLeftButtonDown);

            // Each absent permission letter disables its buttons, and letters are matched
            // case-sensitively. For example, "LDS" keeps import enabled but, lacking F, disables
            // editing; lacking P and X, it also disables print, both mail buttons, cards and
            // export.
            if (permissions.IndexOf('L') < 0)
                btnImport.IsEnabled = false;
            // Editing needs both D and F; if either is missing, editing is disabled.
            if (permissions.IndexOf('D') < 0)
                btnEditImages.IsEnabled = false;
            if (permissions.IndexOf('F') < 0)
                btnEditImages.IsEnabled = false;

            if (permissions.IndexOf('S') < 0)
            {
                btnWebgallery.IsEnabled = false;
                btnGenerateHTML.IsEnabled = false;
                btnTransferFiles.IsEnabled = false;
            }
            if (permissions.IndexOf('P') < 0)
            {
                btnPrint.IsEnabled = false;
                // Only in the print-page area does a missing P also turn off the second mail
                // button and export.
                if (_Type == "PrintPage")
                {
                    btnMailImages2.IsEnabled = false;
                    btnExport.IsEnabled = false;
                }
            }
            // A missing X disables these in every area, so on PrintPage the second mail button and
            // export need both P and X.
            if (permissions.IndexOf('X') < 0)
            {
                btnMailImages.IsEnabled = false;
                btnMailImages2.IsEnabled = false;
                btnCards.IsEnabled = false;
                btnExport.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shared close path: closes the window, clears the owner's _WelcomeDialog so it no longer
        /// points at a closed window, then stores the choice if the box is ticked.
        /// </summary>
        private void CloseDialog()
        {
            Close();
            _MainV._WelcomeDialog = null;
            // IsChecked is a nullable bool, so an indeterminate box counts as unticked; the key is
            // the area appended to a prefix, e.g. "WelcomeWindowPrintPage".
            if (DontShowAgain.IsChecked == true)
                _MainV.actH.Perform("DontShowAgain", "WelcomeWindow" + _Type);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing with this button sends no action apart from the optional don't-show-again
            // one.
            CloseDialog();
        }

        private void gridDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            e.Handled = true;
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "Import");
        }

        private void Webgallery_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "Webgallery");
        }

        private void EditImages_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "EditImages");
        }

        private void MailImages_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "MailImages");
        }

        private void Slideshow_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "Slideshow");
        }

        private void Cards_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            // Repeats the Basic restriction from the constructor, so the Cards action is never
            // sent for Basic even if this handler runs.
            if (MainView.GetProduct() != MainView.Product.StudioLinePhotoBasic)
                _MainV.actH.Perform("Welcome", "Cards");
        }

        private void EditText_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other actions, this one leaves the welcome window open.
            _MainV.actH.Perform("Welcome", "EditText");
        }

        private void TransferFiles_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "TransferFiles");
        }

        private void GenerateHTML_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "GenerateHTML");
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "Print");
        }

        private void ExportPrintPage_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "ExportCollage");
        }

        private void GotoImageArchive_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "GotoImageArchive");
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Unlike in the demo window, Help and Manual close this window before their action
            // runs.
            CloseDialog();
            _MainV.actH.Perform("Welcome", "Help");
        }

        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            _MainV.actH.Perform("Welcome", "Manual");
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
