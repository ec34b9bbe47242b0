// Stands in for Xceed.Wpf.Toolkit's MessageBox: Show hands on to the WPF message box.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }
    }
}
