/*
 * Loads the window's XAML-defined layout on construction; there is no other logic.
 */
using System.Windows;

namespace JaldaVo {
  public partial class ButtonStorageWnd {
    public ButtonStorageWnd() {
      InitializeComponent();
    }
  }
}
