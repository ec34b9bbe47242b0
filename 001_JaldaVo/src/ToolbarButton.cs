using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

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

    /// <summary>
    /// A ToolbarButton that raises BeginDrag when the mouse is dragged off it with the left button down.
    /// </summary>
    public class DraggableToolbarButton : ToolbarButton
    {
        public static readonly RoutedEvent BeginDragEvent = EventManager.RegisterRoutedEvent("BeginDrag",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DraggableToolbarButton));

        private Point _downPos;
        private bool _bDown;

        public event RoutedEventHandler BeginDrag
        {
            add { AddHandler(BeginDragEvent, value); }
            remove { RemoveHandler(BeginDragEvent, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _downPos = e.GetPosition(this);
            _bDown = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _bDown = false;
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (!_bDown || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector diff = e.GetPosition(this) - _downPos;
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                _bDown = false;
                RaiseEvent(new RoutedEventArgs(BeginDragEvent, this));
            }
        }
    }

    /// <summary>
    /// Toolbar toggle button: the image properties of SLToggleButton, shown by ToolbarButtonStyles.xaml.
    /// </summary>
    public class ToolbarToggleButton : SLToggleButton
    {
        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register("Event", typeof(string), typeof(ToolbarToggleButton), new UIPropertyMetadata(""));

        public ToolbarToggleButton()
        {
            Style = ToolbarButton.GetStyle("ToolbarToggleButtonStyle");
        }

        public string Event
        {
            get => (string)GetValue(EventProperty);
            set => SetValue(EventProperty, value);
        }
    }

    /// <summary>
    /// A ToolbarToggleButton that stays pressed while checked (one of a group of view choices).
    /// </summary>
    public class ToolbarPressedButton : ToolbarToggleButton
    {
    }

    /// <summary>
    /// The room/menu buttons of the top bar.
    /// </summary>
    public class TopMenuButtons : ToggleButton
    {
    }

    /// <summary>
    /// Busy indicator: a ring that turns while Spin is true, SpinRate + 1 turns a second.
    /// </summary>
    public class BizzySpinner : UserControl
    {
        private RotateTransform _rotate = new RotateTransform();
        private bool _bSpin;
        private int _nSpinRate;

        public BizzySpinner()
        {
            Width = 16;
            Height = 16;
            Content = new Ellipse
            {
                Stroke = Brushes.LightGray,
                StrokeThickness = 3,
                StrokeDashArray = new DoubleCollection { 2, 1 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = _rotate
            };
        }

        public bool Spin
        {
            get => _bSpin;
            set
            {
                _bSpin = value;
                Animate();
            }
        }

        public int SpinRate
        {
            get => _nSpinRate;
            set
            {
                _nSpinRate = Math.Max(0, value);
                Animate();
            }
        }

        private void Animate()
        {
            if (!_bSpin)
            {
                _rotate.BeginAnimation(RotateTransform.AngleProperty, null);
                return;
            }
            DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.0 / (_nSpinRate + 1))));
            turn.RepeatBehavior = RepeatBehavior.Forever;
            _rotate.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }

    /// <summary>
    /// Root panel of SLWindow; a grip in its lower right corner resizes it.
    /// </summary>
    public class ResizablePanel : Grid
    {
        public ResizablePanel()
        {
            Thumb grip = new Thumb
            {
                Width = 10,
                Height = 10,
                Opacity = 0,
                Cursor = Cursors.SizeNWSE,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            Panel.SetZIndex(grip, int.MaxValue);
            grip.DragDelta += (s, e) =>
            {
                Width = Math.Min(MaxWidth, Math.Max(MinWidth, ActualWidth + e.HorizontalChange));
                Height = Math.Min(MaxHeight, Math.Max(MinHeight, ActualHeight + e.VerticalChange));
            };
            Children.Add(grip);
        }
    }

    /// <summary>
    /// Progress line of the main view: bar, description and a cancel button that marks the
    /// running job canceled.
    /// </summary>
    public class ProgressPanel : UserControl
    {
        public ProgressBar ProgBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 12 };
        public TextBlock Describe = new TextBlock { Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
        public Button CancelBtn = new Button { Content = "X", Margin = new Thickness(5, 0, 0, 0) };
        private bool _bCanceled;

        public ProgressPanel()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(CancelBtn, Dock.Right);
            DockPanel.SetDock(Describe, Dock.Left);
            panel.Children.Add(CancelBtn);
            panel.Children.Add(Describe);
            panel.Children.Add(ProgBar);
            CancelBtn.Click += (s, e) => SetCanceled(true);
            Content = panel;
        }

        public bool IsCanceled()
        {
            return _bCanceled;
        }

        public void SetCanceled(bool bCanceled)
        {
            _bCanceled = bCanceled;
        }
    }
}
