using MahApps.Metro.Controls;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SimpleProgBar.xaml
    /// </summary>
    public partial class SimpleProgBar :Window
    {
        /// <summary>
        /// Created in code and added to ProgressPanel in the constructor; callers set its range and
        /// value directly.
        /// </summary>
        public System.Windows.Controls.ProgressBar Bar= new System.Windows.Controls.ProgressBar();
        public string InfoTxt { set => Text1.Text = value; }
        public string ProgressTxt { set => Text2.Text = value; }
        public SimpleProgBar()
        {
            InitializeComponent();
            Bar.Width = 200.0f;
            Bar.Height = 15.0f;
            ProgressPanel.Children.Add(Bar);

            // The window can be dragged by pressing the left button anywhere in it.
            this.MouseDown += delegate
            {
                if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    this.DragMove();
            };
        }
    }
}
