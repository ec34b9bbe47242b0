// Stands in for MahApps.SimpleChildWindow's ChildWindow: a plain ContentControl.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class ChildWindow : ContentControl
    {
    }
}
