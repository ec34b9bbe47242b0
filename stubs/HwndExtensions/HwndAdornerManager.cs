// Stands in for HwndExtensions' Adorner.HwndAdornerManager: the decorator that holds the page
// content; it adds no behaviour of its own here.
using System.Windows.Controls;

namespace HwndExtensions.Adorner
{
    public class HwndAdornerManager : Decorator
    {
    }
}
