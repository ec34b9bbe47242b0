/*
 * Lets the user drag pp around. A zero-size Thumb is added to ContentCanvas, each mouse press on
 * the control is re-raised on it, and the thumb's drag deltas are added to pp's offsets.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JaldaVo
{
    /// <summary>
    /// Interaktionslogik für DragabablePopup.xaml
    /// </summary>
    public partial class DragabablePopup : UserControl
    {
        public DragabablePopup()
        {
            InitializeComponent();
            Thumb t = new Thumb();
            t.Width = 0;
            t.Height = 0;
            this.ContentCanvas.Children.Add(t);

            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(delegate (object sender, MouseButtonEventArgs e)
            {
                // The thumb has zero size and can never be hit directly, so the press is re-raised
                // on it to let it begin tracking a drag.
                t.RaiseEvent(e);
            });

            t.DragDelta += new DragDeltaEventHandler(delegate (object sender, DragDeltaEventArgs e)
            {
                this.pp.HorizontalOffset += e.HorizontalChange;
                this.pp.VerticalOffset += e.VerticalChange;
            });
        }
    }
}
