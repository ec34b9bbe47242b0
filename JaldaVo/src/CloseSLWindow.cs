/*
 * Lets the user drag a window with the mouse. The button handlers track the pointer as Left/Top
 * plus its position inside the window, and they shift the window by each delta. A separate
 * mouse-down handler hands left-button drags to DragMove.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for CloseSLWindow.xaml
    /// </summary>
    public partial class CloseSLWindow : Window
    {
        private readonly TranslateTransform transform = new TranslateTransform();
        private Point anchorPoint;
        private Point currentPoint;
        /// <summary>
        /// Set between left button down and up; MouseMove moves the window only while it is true.
        /// </summary>
        private bool isInDrag;

        public CloseSLWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Anchor is taken in the window's own Left/Top coordinate space, so each move shifts the
        /// window by the pointer's delta.
        /// </summary>
        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isInDrag = true;
            Point startPosition = e.GetPosition(this);
            anchorPoint = new Point(Left + startPosition.X, Top + startPosition.Y);
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (isInDrag)
            {
                // Example: the anchor X is 110 and Left is 100. The pointer is now 15 inside, so
                // the current X is 115 and Left becomes 105. The anchor then advances, so the next
                // move applies only the new delta.
                Point position = e.GetPosition(this);
                currentPoint = new Point(Left + position.X, Top + position.Y);
                Left = Left + currentPoint.X - anchorPoint.X;
                Top = Top + currentPoint.Y - anchorPoint.Y;
                anchorPoint = currentPoint;
            }
        }

        private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isInDrag = false;
        }

        /// <summary>
        /// DragMove runs its own move loop until the button is released; only left-button presses
        /// start it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }

        }
    }
}
