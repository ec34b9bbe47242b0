/*
 * Lets a Popup be dragged with the left mouse button. Pressing the button records the cursor's
 * screen position and captures the mouse on the popup's child. Each move while the button is held
 * shifts HorizontalOffset and VerticalOffset by the screen-space difference, then stores the new
 * position. Releasing the button ends the drag and releases capture.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace JaldaVo
{
    public class MouseDragPopupBehavior : Behavior<System.Windows.Controls.Primitives.Popup>
    {
        private bool mouseDown;
        private Point oldMousePosition;

        protected override void OnAttached()
        {
            base.AssociatedObject.MouseLeftButtonDown += (s, e) =>
            {
                mouseDown = true;
                // Screen coordinates are used because the popup moves under the cursor, so
                // positions relative to the popup would shift with it.
                oldMousePosition = base.AssociatedObject.PointToScreen(e.GetPosition(base.AssociatedObject));
                // Capture keeps move and button-up events arriving even when the cursor leaves the
                // popup.
                base.AssociatedObject.Child.CaptureMouse();
            };

            base.AssociatedObject.MouseMove += (s, e) =>
            {
                if (!mouseDown)
                    return;

                Point newMousePosition = base.AssociatedObject.PointToScreen(e.GetPosition(base.AssociatedObject));
                Vector offset = newMousePosition - oldMousePosition;
                oldMousePosition = newMousePosition;

                base.AssociatedObject.HorizontalOffset += offset.X;
                base.AssociatedObject.VerticalOffset += offset.Y;
            };

            base.AssociatedObject.MouseLeftButtonUp += (s, e) =>
            {
                mouseDown = false;
                base.AssociatedObject.Child.ReleaseMouseCapture();
            };
        }
    }
}
