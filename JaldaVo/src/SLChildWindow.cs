/*
 * Declares a MahApps ChildWindow subclass that adds no members of its own.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace JaldaVo
{
    class SLChildWindow : ChildWindow
    {
    }
}
