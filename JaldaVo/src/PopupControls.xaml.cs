/*
 * Popup that hosts a single element passed in at construction, with Show toggling it: the first
 * call opens it and the next call closes it.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for PopupControl.xaml
    /// </summary>
    public partial class PopupControl : Popup
    {
        public PopupControl(UIElement uiContent)
        {
            InitializeComponent();
            m_PopupControl.Children.Add(uiContent);
        }
        public void Show()
        {
            if (this.IsOpen)
            {
                this.IsOpen = false;
            }
            else
            {
                this.IsOpen = true;
            }
        }
    }
}
