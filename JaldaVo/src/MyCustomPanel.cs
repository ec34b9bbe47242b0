/*
 * Lays out the first two children either side by side or stacked. Measure picks the mode and
 * stores it in _wrap, and Arrange reads it, so Arrange depends on a preceding Measure. With fewer
 * than two children both passes fall back to the base Panel, and children after the second are
 * never measured or arranged.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    class MyCustomPanel : Panel
    {
        /// <summary>
        /// Carries Measure's side-by-side or stacked decision over to ArrangeOverride.
        /// </summary>
        bool _wrap = false;

        public MyCustomPanel()
        {

        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (this.Children.Count < 2) return base.MeasureOverride(constraint);
            Size desiredSize = new Size();
            this.Children[0].Measure(constraint);
            this.Children[1].Measure(constraint);

            double desiredWidth = this.Children[0].DesiredSize.Width + this.Children[1].DesiredSize.Width;
            // For example, with child widths 120 and 80 and an available width of 250, 200 fits,
            // giving a desired size 200 wide by the taller child's height. With an available width
            // of 150 the panel wraps, giving a width of 120 and the two heights summed.
            if (desiredWidth <= constraint.Width)
            {
                _wrap = false;
                desiredSize.Width = this.Children[0].DesiredSize.Width + this.Children[1].DesiredSize.Width;
                desiredSize.Height = System.Math.Max(this.Children[0].DesiredSize.Height,
                    this.Children[1].DesiredSize.Height);
            }
            else
            {
                _wrap = true;
                desiredSize.Height = this.Children[0].DesiredSize.Height + this.Children[1].DesiredSize.Height;
                desiredSize.Width = System.Math.Max(this.Children[0].DesiredSize.Width,
                    this.Children[1].DesiredSize.Width);
            }
            return desiredSize;
        }


        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.Children.Count < 2) return base.ArrangeOverride(finalSize);
            if (_wrap)
            {
                // When wrapped, the first child spans the full width, and the second starts at the
                // first child's desired height.
                this.Children[0].Arrange(new Rect(0, 0, finalSize.Width, this.Children[0].DesiredSize.Height));
                // The second child is right-aligned below the first. Its height is clamped to at
                // least 1 when the first child uses up the final height.
                this.Children[1].Arrange(new Rect(finalSize.Width - this.Children[1].DesiredSize.Width, this.Children[0].DesiredSize.Height,
                        this.Children[1].DesiredSize.Width, System.Math.Max(1, finalSize.Height - this.Children[0].DesiredSize.Height)));

            }
            else
            {
                this.Children[1].UpdateLayout();
                // The first child gets the whole area, and the second is placed over its right
                // edge at its own desired width, drawn on top because it comes later in Children.
                this.Children[0].Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
                this.Children[1].Arrange(new Rect(finalSize.Width - this.Children[1].DesiredSize.Width, 0,
                        this.Children[1].DesiredSize.Width, finalSize.Height));
            }
            return base.ArrangeOverride(finalSize);
        }
    }
}
