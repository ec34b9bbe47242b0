/*
 * Upgrade prompt window whose close button counts down before it can be used, while all keyboard
 * input is swallowed. The constructor sets the countdown from the image count, Window_Loaded
 * starts a one-second timer, and each tick shows the remaining count. When the count reaches 0,
 * the button reads "Close" and is enabled. FileName picks a random localized slide path and
 * records the language that Rectangle_MouseDown later puts into the upgrade page address.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for UpgradPage.xaml
    /// </summary>
    public partial class UpgradPage : Window
    {
        int TicksCalled = 0;

        private System.Windows.Forms.Timer timerIn = new System.Windows.Forms.Timer();
        private string _Lang = "en";
        private MainView _MainV;

        public UpgradPage (long Images, MainView MainV)
        {
            InitializeComponent();

            _MainV = MainV;
            timerIn.Tick += new System.EventHandler(timerIn_Tick);
            timerIn.Interval = 1000;

            // One second per thousand images, capped at 20: 7500 images gives 7, 50000 gives 20,
            // and fewer than 1000 gives 0, which enables the button on the first tick.
            TicksCalled = Math.Min((int)(Images/1000), 20);
        }

        public string FileName
        {
            get
            {
                Random Rand = new Random();
                // Next's upper bound is exclusive, so the slide number is 1 to 4.
                int iValue = Rand.Next(1, 5);
                var cultureInfo = TranslationByMarkupExtension.TranslationManager.Instance.CurrentLanguage;
                // _Lang stays "en" until this getter runs, and Rectangle_MouseDown uses the last
                // value stored here.
                _Lang = cultureInfo.TwoLetterISOLanguageName;
                return "Images\\Slides\\" + _Lang + "\\Slide" + iValue.ToString() + ".jpg";
            }
            set
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timerIn.Start();
        }

        private void UpgradPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Uri web = new Uri("http://www.photo-suite.example");
            }
        }

        /// <summary>
        /// Example: starting at 2, the button shows 2, then 1, then "Close" on the third tick.
        /// </summary>
        private void timerIn_Tick(object sender, EventArgs e)
        {
            CloseButton.Content = TicksCalled.ToString();

            if (TicksCalled == 0)
            {
                CloseButton.Content = "Close";
                CloseButton.IsEnabled = true;
                timerIn.Stop();
            }
            
            TicksCalled--;
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // swallow all keys
            e.Handled = true;
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
        }

        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sb will open webpage in default browser
            System.Diagnostics.Process.Start("http://www.photo-suite.example/?URL=basic_upgrade_" + _Lang.ToLower());
        }
    }
}
