using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Toolbar button showing NormalImage, and FocusImage while the mouse is over it; Content, when
    /// set, is shown on top. Event names the host command the button stands for.
    /// </summary>
    public class ToolbarButton : Button
    {
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ToolbarButton), new UIPropertyMetadata(null, null));

        public static readonly DependencyProperty FocusImageProperty =
            DependencyProperty.Register("FocusImage", typeof(ImageSource), typeof(ToolbarButton), new UIPropertyMetadata(null, null));

        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register("Event", typeof(string), typeof(ToolbarButton), new UIPropertyMetadata(""));

        private static ResourceDictionary _styles;

        /// <summary>
        /// The toolbar button styles of ToolbarButtonStyles.xaml, loaded once.
        /// </summary>
        internal static Style GetStyle(string key)
        {
            if (_styles == null)
                _styles = new ResourceDictionary { Source = new Uri("/JaldaVo;component/src/ToolbarButtonStyles.xaml", UriKind.Relative) };
            return (Style)_styles[key];
        }

        public ToolbarButton()
        {
            Style = GetStyle("ToolbarButtonStyle");
        }

        public ImageSource NormalImage
        {
            get => (ImageSource)GetValue(NormalImageProperty);
            set => SetValue(NormalImageProperty, value);
        }

        public ImageSource FocusImage
        {
            get => (ImageSource)GetValue(FocusImageProperty);
            set => SetValue(FocusImageProperty, value);
        }

        public string Event
        {
            get => (string)GetValue(EventProperty);
            set => SetValue(EventProperty, value);
        }
    }
}
