/*
 * Loads the window's XAML layout on construction and provides the Yes, No and title mouse-down
 * handlers that the markup wires.
 */
using System.Windows;
using System.Windows.Input;

namespace JaldaVo {
  public partial class AskForProxies {

    public AskForProxies() {
      InitializeComponent();
    }

    private void NoClicked(object sender, RoutedEventArgs e) {

    }

    private void YesClicked(object sender, RoutedEventArgs e) {
      
    }

    private void title_MouseLeftDown(object sender, MouseButtonEventArgs e) {
      
    }
  }
}
