/*
 * A window whose constructor only calls InitializeComponent, which builds the window from its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace JaldaVo
{
    /// <summary>
    /// Interaktionslogik für WatermarkHost.xaml
    /// </summary>
    public partial class Watermarkhost : Window
    {
        public Watermarkhost()
        {
            this.InitializeComponent();
        }
    }
}
