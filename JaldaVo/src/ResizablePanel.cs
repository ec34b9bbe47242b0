/*
 * Adds an invisible 10×10 Thumb, kept above every other child, in the lower right corner. Dragging
 * it sets the panel's Width and Height, each held between its Min and Max.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JaldaVo
{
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
                // Starts from ActualWidth, so resizing also works while Width is automatic. For
                // example, 300 + 50 with MaxWidth 320 gives 320.
                Width = Math.Min(MaxWidth, Math.Max(MinWidth, ActualWidth + e.HorizontalChange));
                Height = Math.Min(MaxHeight, Math.Max(MinHeight, ActualHeight + e.VerticalChange));
            };
            Children.Add(grip);
        }
    }
}
