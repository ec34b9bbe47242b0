using System;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// A window shown while a list is still being filled; its owner closes it through CloseWindow
    /// once the list is visible, from whatever thread it runs on.
    /// </summary>
    public class AnimationWindow : Window
    {
        public void CloseWindow()
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
