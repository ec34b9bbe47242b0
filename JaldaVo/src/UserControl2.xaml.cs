using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for UserControl2.xaml
    /// </summary>
    public partial class UserControl2 : UserControl
    {
        public UserControl2()
        {
            // Loads the markup from UserControl2.xaml, which defines no content.
            InitializeComponent();
        }
    }
}
