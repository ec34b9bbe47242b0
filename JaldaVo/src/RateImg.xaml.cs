/*
 * Five-checkbox star rating control that shows a stored rating (Stars, 0 to 5), previews a hovered
 * rating, and offers Remove and Toggle menu items. A click or menu choice updates Stars. It then
 * raises Rating_Changed when something subscribed to it; otherwise it sends a "RateImg" or
 * "ToggleRating" action through SLAction with the star count, plus the image ID when ImageID is
 * set. Changing Stars through its setter redraws the boxes and recomputes which menu items are
 * enabled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using JaldaVo;
using System.Windows.Media.Animation;

namespace JaldaVo
{
    /// <summary>
    /// User control for rating
    /// </summary>
     public partial class RateImg : UserControl
    {
        public event EventHandler Rating_Changed;

        public static readonly DependencyProperty StarsProperty =
            DependencyProperty.Register("Stars", typeof(int), typeof(RateImg),
                new FrameworkPropertyMetadata()
            );

        /// <summary>
        /// Bindings and styles write the dependency property directly and skip this CLR wrapper,
        /// which is why Rating_Loaded adds its own change listener.
        /// </summary>
        public int Stars
        {
            get { return (int)GetValue(RateImg.StarsProperty); }
            set
            {
                SetValue(RateImg.StarsProperty, value);
                HandleStars();

                int nSelCount = 1;
                // Only a control with no image ID and no Rating_Changed subscriber asks SLAction
                // for the selection count; every other case is treated as one item.
                if ((_imageID == -1) && (Rating_Changed == null))
                {
                    nSelCount = actH.GetIntValue(SLRoutedEventCommands.GetSelectionCount);
                }

                UpdateMenu (nSelCount);
            }
        }

        /// <summary>
        /// -1 means no checkbox is hovered; 1 to 5 is the hovered star and takes precedence over
        /// Stars in HandleStars.
        /// </summary>
        private int MouseOverStars = -1;
        /// <summary>
        /// -1 means the control is tied to no image, so its actions carry only the star count.
        /// </summary>
        private int _imageID = -1;
        private SLAction actH;

        public RateImg()
        {
            InitializeComponent();
            try
            {
                this.Loaded += new RoutedEventHandler(Rating_Loaded);
                actH = new SLAction(this);
            }
            catch (Exception exp)
            {

            }
        }

        public int ImageID
        {
            get
            {
                return _imageID;
            }
            set
            {
                _imageID = value;
            }
        }

        /// <summary>
        /// Draws the initial state and registers a value-changed listener so Stars changes made
        /// outside the CLR setter still redraw the boxes; that path does not refresh the menu.
        /// </summary>
        void Rating_Loaded(object sender, RoutedEventArgs e)
        {
            HandleStars();

            DependencyPropertyDescriptor prop = DependencyPropertyDescriptor.FromProperty(
                RateImg.StarsProperty, typeof(RateImg));
            if (prop != null)
                prop.AddValueChanged(this, (a, b)=> HandleStars());
        }

        /// <summary>
        /// With one item in scope, Remove needs a rating above 0, and Toggle also needs a rating
        /// other than 3, since 3 maps to itself. Example: Stars 3 enables Remove only, and Stars 0
        /// disables both. With several items selected, both stay enabled whatever this control
        /// shows.
        /// </summary>
        public void UpdateMenu (int nSelCount)
        {
            if ((_imageID > -1) || (Rating_Changed != null) || (nSelCount == 1))
            {
                if (Stars == 0)
                {
                    this.Rating_Remove.IsEnabled = false;
                    this.Rating_Toggle.IsEnabled = false;
                }
                else
                {
                    this.Rating_Remove.IsEnabled = true;
                    if (Stars == 3)
                    {
                        this.Rating_Toggle.IsEnabled = false;
                    }
                    else
                    {
                        this.Rating_Toggle.IsEnabled = true;
                    }
                }
            }
            else
            {
                this.Rating_Remove.IsEnabled = true;
                this.Rating_Toggle.IsEnabled = true;
            }
        }

        /// <summary>
        /// Checks every box up to the hovered star, or up to Stars when nothing is hovered.
        /// Example: Stars 2 with no hover checks r1 and r2; hovering r4 checks r1 to r4 until
        /// StarMouseOut resets MouseOverStars.
        /// </summary>
        void HandleStars()
        {
            if (MouseOverStars < 0)
            {
                this.r1.IsChecked = (Stars >= 1 ? true : false);
                this.r2.IsChecked = (Stars >= 2 ? true : false);
                this.r3.IsChecked = (Stars >= 3 ? true : false);
                this.r4.IsChecked = (Stars >= 4 ? true : false);
                this.r5.IsChecked = (Stars >= 5 ? true : false);
            }
            else
            {
                this.r1.IsChecked = (MouseOverStars >= 1 ? true : false);
                this.r2.IsChecked = (MouseOverStars >= 2 ? true : false);
                this.r3.IsChecked = (MouseOverStars >= 3 ? true : false);
                this.r4.IsChecked = (MouseOverStars >= 4 ? true : false);
                this.r5.IsChecked = (MouseOverStars >= 5 ? true : false);
            }
        }

        /// <summary>
        /// Maps the clicked checkbox name to a count; a sender with another name leaves Stars
        /// unchanged. With Stars 4 and ImageID 17, the action parameter is "4, 17".
        /// </summary>
        void StarClicked(object sender, RoutedEventArgs e)
        {
            switch ((sender as CheckBox).Name)
            {
                case "r1": Stars = 1; break;
                case "r2": Stars = 2; break;
                case "r3": Stars = 3; break;
                case "r4": Stars = 4; break;
                case "r5": Stars = 5; break;
            }

            if (Rating_Changed == null)
            {
                if (ImageID > -1)
                {
                    actH.Perform("RateImg", Stars + ", " + ImageID);
                }
                else
                {
                    actH.Perform("RateImg", Stars.ToString());
                }
            }
            else
            {
                Rating_Changed(this, EventArgs.Empty);
            }
        }

        void StarMouseIn(object sender, RoutedEventArgs e)
        {
            switch ((sender as CheckBox).Name)
            {
                case "r1": MouseOverStars = 1; break;
                case "r2": MouseOverStars = 2; break;
                case "r3": MouseOverStars = 3; break;
                case "r4": MouseOverStars = 4; break;
                case "r5": MouseOverStars = 5; break;
            }

            HandleStars();
        }

        void StarMouseOut(object sender, RoutedEventArgs e)
        {
            MouseOverStars = -1;
            HandleStars();
        }

        /// <summary>
        /// Driven by the menu item's CommandParameter; unknown tags do nothing.
        /// </summary>
        private void SelectClkM (object sender, RoutedEventArgs e)
        {
            string strTag = (sender as MenuItem).CommandParameter.ToString();
            switch (strTag)
            {
                case "RemoveRating":
                    {
                        Stars = 0;
                        if (Rating_Changed == null)
                        {
                            if (ImageID > -1)
                            {
                                this.actH.Perform("RateImg", Stars.ToString() + ", " + ImageID.ToString());
                            }
                            else
                            {
                                this.actH.Perform("RateImg", Stars.ToString());
                            }
                        }
                        else
                        {
                            Rating_Changed(this, EventArgs.Empty);
                        }
                        break;
                    }
                case "ToggleRating":
                    {
                        // Mirrors the rating around 3: 1 and 5 swap, and 2 and 4 swap. 0, 3 and
                        // any value outside 0 to 5 stay as they are, because nStars starts as
                        // Stars.
                        int nStars = Stars;
                        switch (this.Stars)
                        {
                            case 1: 
                                nStars = 5; break;
                            case 2: 
                                nStars = 4; break;
                            case 0: 
                            case 3: 
                                nStars = Stars; break;
                            case 4: 
                                nStars = 2; break;
                            case 5: 
                                nStars = 1; break;
                        }

                        Stars = nStars;
                        if (Rating_Changed == null)
                        {
                            if (ImageID > -1)
                            {
                                this.actH.Perform("RateImg", Stars.ToString() + ", " + ImageID.ToString());
                            }
                            else
                            {
                                // Without an image ID, the toggle is sent as a "ToggleRating"
                                // action with an empty parameter instead of the new count.
                                this.actH.Perform("ToggleRating", "");
                            }
                        }
                        else
                        {
                            Rating_Changed(this, EventArgs.Empty);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
