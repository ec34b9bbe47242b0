/*
 * Overrides the default style key so WPF looks for a theme style that targets this type instead of
 * ChildWindow's.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace JaldaVo
{
    public class SLResizableChildWindow : ChildWindow
    {
        static SLResizableChildWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SLResizableChildWindow), new FrameworkPropertyMetadata(typeof(SLResizableChildWindow)));
        }
    }
}
