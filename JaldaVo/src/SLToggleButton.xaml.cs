/*
 * A ToggleButton that carries six image properties for its XAML template to choose from by state:
 * normal, focused, pressed, focused while pressed, disabled and checked. The focused, focused
 * pressed and checked getters fall back to a base image when their own value is unset. XAML and
 * template bindings read and write the dependency properties directly, so these fallbacks apply
 * only to code that uses the C# properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SLToggleButton.xaml
    /// </summary>
    public partial class SLToggleButton : ToggleButton
    {
        /// <summary>
        /// Every image property defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(SLToggleButton), new UIPropertyMetadata(null, null));

        public static readonly DependencyProperty FocusImageProperty =
            DependencyProperty.Register("FocusImage", typeof(ImageSource), typeof(SLToggleButton), new UIPropertyMetadata(null, null));


        public static readonly DependencyProperty NormalImagePressedProperty =
            DependencyProperty.Register("NormalImagePressed", typeof(ImageSource), typeof(SLToggleButton), new UIPropertyMetadata(null, null));

        public static readonly DependencyProperty FocusImagePressedProperty =
            DependencyProperty.Register("FocusImagePressed", typeof(ImageSource), typeof(SLToggleButton), new UIPropertyMetadata(null, null));


        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.Register("DisabledImage", typeof(ImageSource), typeof(SLToggleButton), new UIPropertyMetadata(null, null));

        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register("CheckedImage", typeof(ImageSource), typeof(SLToggleButton), new UIPropertyMetadata(null, null));

        /// <summary>
        /// Setting this also overwrites NormalImagePressed, so in code the pressed image must be
        /// assigned after the normal one or it is lost.
        /// </summary>
        public ImageSource NormalImage
        {
            get => (ImageSource)GetValue(NormalImageProperty);
            set
            {
                SetValue(NormalImageProperty, value);
                NormalImagePressed = value;
            }
        }

        public ImageSource FocusImage
        {
            // Returns FocusImage when set, otherwise NormalImage.
            get => (ImageSource)GetValue(FocusImageProperty) != null ? (ImageSource)GetValue(FocusImageProperty) : (ImageSource)GetValue(NormalImageProperty);
            set => SetValue(FocusImageProperty, value);
        }

        public ImageSource NormalImagePressed
        {
            get => (ImageSource)GetValue(NormalImagePressedProperty);
            set => SetValue(NormalImagePressedProperty, value);
        }

        public ImageSource FocusImagePressed
        {
            // Falls back to NormalImagePressed rather than FocusImage when no focused pressed
            // image is set.
            get => (ImageSource)GetValue(FocusImagePressedProperty) != null ? (ImageSource)GetValue(FocusImagePressedProperty) : (ImageSource)GetValue(NormalImagePressedProperty);
            set => SetValue(FocusImagePressedProperty, value);
        }

        public ImageSource DisabledImage
        {
            get => (ImageSource)GetValue(DisabledImageProperty);
            set => SetValue(DisabledImageProperty, value);
        }

        public ImageSource CheckedImage
        {
            // An unset checked image shows NormalImage, not the pressed one.
            get => GetValue(CheckedImageProperty) != null ? (ImageSource)GetValue(CheckedImageProperty) : (ImageSource)GetValue(NormalImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public SLToggleButton() => InitializeComponent();
    }
}
