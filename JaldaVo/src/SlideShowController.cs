/*
 * A slide show control window whose buttons each forward a command to the parent's actH.Perform
 * under the category SlideShow. The constructor starts cursor monitoring, which makes Home visible
 * on mouse movement and hides it after about four idle seconds. Thumb drags move the window.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// Interaktionslogik für SlideShowController.xaml
    /// </summary>
    public partial class SlideShowController : Window
    {
        private MainView _parent = null;

        /// <summary>
        /// Polls the screen cursor position once per second. The timer's Tick runs on the UI
        /// thread, so Home can be changed directly.
        /// </summary>
        private void InitializeCursorMonitoring()
        {
            var currentMousePosition = System.Windows.Forms.Cursor.Position;

            var tick = new System.Windows.Threading.DispatcherTimer();
            int ticker = 0;
            tick.Tick += new EventHandler((a, b) =>
            {
                if (currentMousePosition != System.Windows.Forms.Cursor.Position)
                {
                    Home.Opacity = 1;
                    ticker = 0;
                    currentMousePosition = System.Windows.Forms.Cursor.Position;
                }
                else
                {
                    // Post-increment means the idle ticks compare 0, 1, 2 and then 3, so Home
                    // hides on the fourth still tick. After that the count keeps rising and stays
                    // unequal to 3 until movement resets it.
                    if (ticker++ == 3)
                    {
                        Home.Opacity = 0;
                    }
                }
            });
            tick.Interval = new TimeSpan(0, 0, 0, 1, 0);
            tick.Start();
        }

        /// <summary>
        /// Fades Home from fully opaque to transparent over one second, without reversing.
        /// </summary>
        void StartAnimation()
        {

            System.Windows.Media.Animation.DoubleAnimation fade = new System.Windows.Media.Animation.DoubleAnimation();
            fade.From = 1;
            fade.To = 0;
            fade.Duration = new Duration(TimeSpan.FromSeconds(1));
            fade.AutoReverse = false;
            Home.BeginAnimation(Window.OpacityProperty, fade);
        }

        public SlideShowController(MainView parent) : base()
        {
            InitializeComponent();
            InitializeCursorMonitoring();
            // _parent is set here and is used by every button handler to reach actH.
            _parent = parent;
        }

        private void DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb's change is added to the window position, so the window follows the drag.
            Top += e.VerticalChange;
            Left += e.HorizontalChange;
        }

        private void DragLeave(object sender, DragEventArgs e)
        {
        }

        private void PrevImage(object sender, RoutedEventArgs e)
        {
            _parent.actH.Perform("SlideShow", "Prev");
        }

        private void FirstImage(object sender, RoutedEventArgs e)
        {
            _parent.actH.Perform("SlideShow", "First");
        }

        private void LastImage(object sender, RoutedEventArgs e)
        {
            _parent.actH.Perform("SlideShow", "Last");
        }

        private void NextImage(object sender, RoutedEventArgs e)
        {
            _parent.actH.Perform("SlideShow", "Next");
        }

        private void StartStop(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state is treated like unchecked
            // and sends Stop. The tooltip always describes the next action.
            if (Start.IsChecked == true)
            {
                Start.ToolTip = TranslationManager.Instance.Translate("SLSH_PAUSE_INFO").ToString();
                _parent.actH.Perform("SlideShow", "Start");
            }
            else
            {
                Start.ToolTip = TranslationManager.Instance.Translate("SLSH_PLAY_INFO").ToString();
                _parent.actH.Perform("SlideShow", "Stop");
            }
        }

        private void CloseSlideShow(object sender, RoutedEventArgs e)
        {
            _parent.actH.Perform("SlideShow", "Close");
        }

        private void SettingsClk(object sender, RoutedEventArgs e)
        {
            _parent.actH.Perform("SlideShow", "Settings");
        }
    }
}
