/*
 * Turns a press-and-move on the button into a bubbling BeginDrag routed event. The press records
 * the start point. A move beyond the system drag distance, with the left button still down, raises
 * the event once. Releasing the button cancels it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace JaldaVo
{
    /// <summary>
    /// A ToolbarButton that raises BeginDrag when the mouse is dragged off it with the left button down.
    /// </summary>
    public class DraggableToolbarButton : ToolbarButton
    {
        /// <summary>
        /// Bubbles, so a parent toolbar or window can handle BeginDrag from any button inside it.
        /// </summary>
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
            // The live button state is checked too, as a release elsewhere leaves _bDown set.
            if (!_bDown || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector diff = e.GetPosition(this) - _downPos;
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // Cleared first, so one press raises BeginDrag only once.
                _bDown = false;
                RaiseEvent(new RoutedEventArgs(BeginDragEvent, this));
            }
        }
    }
}
