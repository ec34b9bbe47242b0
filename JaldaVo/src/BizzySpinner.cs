/*
 * Draws a 16 by 16 dashed light-gray ring and rotates it about its centre while Spin is on. Spin
 * and SpinRate each store their value and then call Animate, which either removes the rotation or
 * restarts it with a period derived from SpinRate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace JaldaVo
{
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
                // Negative rates become 0, so the divisor in Animate is at least 1.
                _nSpinRate = Math.Max(0, value);
                Animate();
            }
        }

        private void Animate()
        {
            if (!_bSpin)
            {
                // Passing null removes the animation, so the angle falls back to its base value of
                // 0.
                _rotate.BeginAnimation(RotateTransform.AngleProperty, null);
                return;
            }
            // One turn lasts 1 / (SpinRate + 1) seconds: a rate of 0 gives 1 s per turn, and a
            // rate of 3 gives 0.25 s.
            DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.0 / (_nSpinRate + 1))));
            turn.RepeatBehavior = RepeatBehavior.Forever;
            _rotate.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }
}
