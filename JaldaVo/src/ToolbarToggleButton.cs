/*
 * Toggle button for the toolbar that takes its style from the dictionary shared with ToolbarButton
 * and carries its own Event string.
 */
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// Toolbar toggle button: the image properties of SLToggleButton, shown by ToolbarButtonStyles.xaml.
    /// </summary>
    public class ToolbarToggleButton : SLToggleButton
    {
        /// <summary>
        /// Registered on this type because it does not derive from ToolbarButton; an unset Event
        /// reads as an empty string.
        /// </summary>
        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register("Event", typeof(string), typeof(ToolbarToggleButton), new UIPropertyMetadata(""));

        public ToolbarToggleButton()
        {
            // The first toolbar button of either kind loads the shared dictionary.
            Style = ToolbarButton.GetStyle("ToolbarToggleButtonStyle");
        }

        public string Event
        {
            get => (string)GetValue(EventProperty);
            set => SetValue(EventProperty, value);
        }
    }
}
