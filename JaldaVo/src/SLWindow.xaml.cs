/*
 * A UserControl drawn as an in-app child window: a caption bar and a content host sit inside Wnd,
 * which is placed on a Canvas. ShowControl adds the control to the main frame. When a "Dialogues"
 * grid exists, it wraps the control in a new DialogSpace that is also tracked in a static list;
 * otherwise it adds the control to "ChildWindowsSpace". DestroyWnd undoes whichever path was
 * taken. Mouse handlers drag Wnd by changing its Canvas offsets, and the size handlers and
 * CheckMaxDlgWidth keep Wnd inside the main view by capping MaxWidth and Width. Style must be set
 * before ShowControl, because the style is applied only there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SLWindow.xaml
    /// </summary>
    public partial class SLWindow : UserControl
    {
        /// <summary>
        /// Bit flags combined with |, so Toolwindow | CloseBtn (33) both shows the close button and
        /// shrinks the header. ShowControl tests only the Toolwindow and CloseBtn bits.
        /// </summary>
        public enum WindowStyle { Normal = 0, Toolwindow = 1, MinimizeableBtn = 16, CloseBtn = 32 }



        private FrameworkElement _MainFrame = null;
        private bool _cancelBtn = false;
        private bool _MinimzeBtn = false;
        private bool _MaximizeWindowrizeBtn = false;
        private bool _IsModal = false;
        public double Top { set => Canvas.SetTop(Wnd, value); }
        public double Left { set => Canvas.SetLeft(Wnd, value); }
        private StudioLineMainFrame windowIn;

        /// <summary>
        /// Shared by every instance: holds each DialogSpace created by ShowControl until DestroyWnd
        /// removes it.
        /// </summary>
        private static List<FrameworkElement> windows = new List<FrameworkElement>();

        public static void PositionChanged()
        {
        }

        public WindowStyle Style { get => _style; set => _style = value; }
        /// <summary>
        /// Replaces CRLF first and then bare LF, so "a\r\nb" becomes "a b" with a single space;
        /// null and empty text pass through unchanged.
        /// </summary>
        public string Caption { set { if (!string.IsNullOrEmpty(value)) { value = value.Replace("\r\n", " "); value = value.Replace("\n", " "); } CaptionCtr.Text = value; } }
        public UIElement Content { set => Inhalt.Child = value; }
        public bool HasCancelBtn { get => _cancelBtn; set => _cancelBtn = value; }
        public bool HasMinimizeBtn { get => _MinimzeBtn; set => _MinimzeBtn = value; }
        public int Height { set => Wnd.Height = value; }
        public int Width { set => Wnd.Width = value; }
        public bool HasMaximizeWindorizeBtn { get => _MaximizeWindowrizeBtn; set => _MaximizeWindowrizeBtn = value; }

        /// <summary>
        /// Depth-first search of the visual tree that descends only into children that are not T. A
        /// T child whose name does not match is skipped along with its subtree. With an empty name,
        /// the first T found is returned; null means nothing matched or parent was null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (!(child is T))
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    if (!(child is FrameworkElement frameworkElement && frameworkElement.Name == childName))
                        continue;
                    foundChild = (T)child;
                    break;
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        public SLWindow() => InitializeComponent();

        public void Update()
        {
        }
        /// <summary>
        /// -1 means not yet captured. CheckMaxDlgWidth records Wnd's original MaxWidth here on its
        /// first run, and the drag handlers restore it as the upper bound.
        /// </summary>
        private double _dDefaultMaxWidth = -1;

        public bool ShowControl(FrameworkElement MainFrame)
        {
            if ((_style & WindowStyle.CloseBtn) == WindowStyle.CloseBtn)
            {
                CloseBtn.Visibility = Visibility.Visible;
            }

            if ((_style & WindowStyle.Toolwindow) == WindowStyle.Toolwindow)
            {
                Style s = FindResource("SLTextBlockStyle") as Style;
                CaptionCtr.Style = s;
                HeaderHeight.Height = new GridLength(20);
            }

            _MainFrame = MainFrame;
            bool bRet = true;

            // The cast requires the named element to be a Grid. A match creates a new DialogSpace
            // on each call, and setting _wnds selects the Dialogues path for MarkWindowArea,
            // SetModalDialog and DestroyWnd.
            Grid d = (Grid)MainFrame.FindName("Dialogues");
            if (d != null)
            {
                _wnds = new DialogSpace();
                windows.Add(_wnds);
                d.Children.Add(_wnds);
                Grid childSpace = (Grid)_wnds.FindName("ChildWindowsSpace");
                childSpace.Children.Add(this);
            }
            else
            {
                Grid inSpace = (Grid)MainFrame.FindName("ChildWindowsSpace");
                if (inSpace != null)
                {
                    inSpace.Children.Add(this);
                }
                else
                {
                    // When neither grid is found, the control is added nowhere and false is
                    // returned.
                    bRet = false;
                }
            }


            return bRet;
        }

        public void MarkWindowArea(string Text)
        {
            // Depends on _wnds, so this works only after ShowControl has taken the Dialogues path.
            Border winBorder = (Border)_wnds.FindName("ChildWindowsBorder");
            winBorder.BorderThickness = new Thickness(2.0);
            winBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x4B, 0));
            TextBlock debugText = (TextBlock)_wnds.FindName("DebugText");
            debugText.Text = Text;
        }

        private bool isInDrag;
        public void SetModalDialog(bool bSet)
        {
            // An alpha of 6 gives a barely visible tint while modal; alpha 0 makes the same brush
            // fully transparent.
            SolidColorBrush color = new SolidColorBrush(Color.FromArgb(6, 20, 20, 20));
            if (!bSet)
            {
                color = new SolidColorBrush(Color.FromArgb(0, 20, 20, 20));
            }

            if (_wnds != null)
            {
                Border winBorder = (Border)_wnds.FindName("ChildWindowsBorder");
                if (winBorder != null)
                {
                    winBorder.Background = color;
                }
            }

            _IsModal = bSet;
        }

        public void SetMainFrame(FrameworkElement mainFrame) => _MainFrame = mainFrame;

        public void Attatch(UIElement cont) => Inhalt.Child = cont;
        private Point anchorPoint;
        private Point currentPoint;

        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement uiElement = sender as FrameworkElement;
            // Cache the mouse cursor location
            anchorPoint = e.GetPosition(null);
            // Capture future mouse events
            uiElement.CaptureMouse();
            isInDrag = true;
            e.Handled = true;

            // Restores the default width limit, so a cap applied near the main view's edge does
            // not hold during the drag.
            if (_dDefaultMaxWidth > 0)
            {
                Wnd.MaxWidth = _dDefaultMaxWidth;
            }
        }
        TranslateTransform transform = new TranslateTransform();
        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (isInDrag == true)
            {
                // Calculate how much the mouse cursor has moved during the drag operation

                currentPoint = e.GetPosition(null);
                // The delta is taken per event because the anchor moves to the current point each
                // time, and the transform is used only to hold it.
                transform.X = currentPoint.X - anchorPoint.X;
                transform.Y = currentPoint.Y - anchorPoint.Y;

                anchorPoint = currentPoint;

                double left = Canvas.GetLeft(Wnd);
                double up = Canvas.GetTop(Wnd);
                // Each axis moves only when Wnd stays strictly inside the control; otherwise it
                // stays put without snapping to the edge. For example, at left 10 with width 200
                // inside 500, a delta of +250 ends at 460 and is applied, but +300 reaches 510 and
                // is dropped.
                if (left + transform.X > 0 && left + transform.X + Wnd.ActualWidth < ActualWidth)
                {
                    Canvas.SetLeft(Wnd, left + transform.X);
                }

                if (up + transform.Y > 0 && up + transform.Y + Wnd.ActualHeight < ActualHeight)
                {
                    Canvas.SetTop(Wnd, up + transform.Y);
                }
            }
        }

        private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isInDrag == true)
            {
                (sender as FrameworkElement).ReleaseMouseCapture();
                isInDrag = false;
                e.Handled = true;

                // Trims Width to the limit in force during the drag, then resets the limit. A
                // window left of the canvas is then pulled back and re-capped.
                if (_dDefaultMaxWidth > 0 && Wnd.MaxWidth > 0)
                {
                    if (Wnd.Width > Wnd.MaxWidth)
                    {
                        Wnd.Width = Wnd.MaxWidth;
                    }
                    Wnd.MaxWidth = _dDefaultMaxWidth;
                    if (Canvas.GetLeft(Wnd) < 0)
                    {
                        CheckMaxDlgWidth();
                    }
                }
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) => DestroyWnd();
        public void DestroyWnd()
        {
            // A non-null _wnds means the Dialogues path was used, so the whole DialogSpace is
            // removed from that grid and from the shared list. Otherwise only this control leaves
            // ChildWindowsSpace.
            if (_wnds != null)
            {
                Grid d = (Grid)_MainFrame.FindName("Dialogues");
                if (d != null)
                {
                    d.Children.Remove(_wnds);
                }

                windows.Remove(_wnds);
                _wnds = null;
            }
            else if (_MainFrame != null)
            {
                Grid inSpace = (Grid)_MainFrame.FindName("ChildWindowsSpace");
                if (inSpace != null)
                {
                    inSpace.Children.Remove(this);
                }
            }

        }

        private FrameworkElement _wnds = null;

        private void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private WindowStyle _style = WindowStyle.Normal;


        /// <summary>
        /// Runs when the host control resizes. Overflow past the right or bottom edge moves Wnd
        /// back so its edge meets the new size; a width of 300 with Wnd at 150 and 200 wide gives
        /// left 100. The negative checks use the offsets read before those moves.
        /// </summary>
        private void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dx = Canvas.GetLeft(Wnd);
            double dy = Canvas.GetTop(Wnd);
            if (dx + Wnd.ActualWidth > e.NewSize.Width)
            {
                Canvas.SetLeft(Wnd, e.NewSize.Width - Wnd.ActualWidth);
            }
            if (dy + Wnd.ActualHeight > e.NewSize.Height)
            {
                Canvas.SetTop(Wnd, e.NewSize.Height - Wnd.ActualHeight);
            }
            if (dx < 0)
            {
                Canvas.SetLeft(Wnd, 1);
            }
            if (dy < 0)
            {
                Canvas.SetTop(Wnd, 1);
            }

            CheckMaxDlgWidth();
        }

        private void OnWndResized(object sender, SizeChangedEventArgs e)
        {
            CheckMaxDlgWidth();
        }
        private void CheckMaxDlgWidth()
        {
            // Needs a main frame that is a MainView and a loaded Wnd, since both are measured in
            // screen coordinates.
            if (_MainFrame == null || !Wnd.IsLoaded)
            {
                return;
            }
            MainView main = _MainFrame as MainView;

            if (_dDefaultMaxWidth == -1)
            {
                _dDefaultMaxWidth = Wnd.MaxWidth;
            }

            PointsToPixConverter conv = new PointsToPixConverter();
            // Screen coordinates are divided by the converter's pixels per point, floored at 1, so
            // they compare with main.Width.
            double dPix = Math.Max(conv.PointsToPixels(1.0, PointsToPixConverter.LengthDirection.Horizontal), 1.0);

            System.Windows.Point point = Wnd.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Point point2 = main.PointToScreen(new System.Windows.Point(0, 0));

            double left = point.X / dPix;
            double MainViewLeft = point2.X / dPix;
            double MainViewRight = point2.X / dPix + main.Width;

            double dwidth;

            if (left < MainViewLeft)
            {
                double ldelta = MainViewLeft - left;
                // When Wnd starts left of the main view, it moves to left 0 and sheds the overhang
                // from its width, but only if more than 1 unit would remain.
                if (Wnd.Width - ldelta > 1)
                {
                    left += ldelta;
                    Canvas.SetLeft(Wnd, 0);
                    Wnd.Width -= ldelta;
                }
            }
            // Caps MaxWidth at the space up to the main view's right edge, but never above the
            // recorded default. With the main view at 100 and 800 wide, and Wnd at 600 with a
            // default of 1000, MaxWidth becomes 300.
            dwidth = MainViewRight - left;
            dwidth = Math.Min(dwidth, _dDefaultMaxWidth);
            if (Wnd.MaxWidth != dwidth && dwidth > 0.1)
            {
                Wnd.MaxWidth = dwidth;
            }
            if (Wnd.Width > Wnd.MaxWidth)
            {
                Wnd.Width = Wnd.MaxWidth;
            }
        }

        private void OnWndMouseMove(object sender, MouseEventArgs e)
        {
            if (_MainFrame != null)
            {
                double left = Canvas.GetLeft(Wnd);

                if (left < 0)
                {
                    CheckMaxDlgWidth();
                    return;
                }

                MainView main = _MainFrame as MainView;
                // The 0.2 tolerance ignores rounding. At left 700 and width 200 inside a width of
                // 800, Wnd shrinks to 100.
                if (left + Wnd.Width > main.Width + 0.2)
                {
                    double dwidth = main.Width - left;
                    Wnd.Width = dwidth;
                }
            }
        }
    }
}
