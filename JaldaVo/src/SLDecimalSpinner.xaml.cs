/*
 * Wraps an Xceed DecimalUpDown and exposes its last accepted number as a plain decimal, clamped to
 * Minimum and Maximum. A bubbling ValueChanged is raised only when that number actually changes.
 * When the inner control becomes empty or reports an input error, a correction mode starts a
 * 2.2-second timer. When the timer fires, the control is pushed through null and then back to the
 * last accepted number, which replaces the bad or empty entry. If the user types text that equals
 * the accepted number first, the pending correction is cancelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Core.Input;

namespace JaldaVo
{
    public partial class SLDecimalSpinner : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// True while a correction is pending. An empty value or an input error sets it; it is
        /// cleared when the text matches the accepted number or after the timer restores it.
        /// </summary>
        private bool _bCorrectValue;
        /// <summary>
        /// The number that Value returns; it keeps its previous content while the inner control is
        /// null.
        /// </summary>
        private decimal _nLastValue;
        /// <summary>
        /// A Windows Forms timer, whose Tick arrives on the thread that created it, so the handler
        /// touches the control directly.
        /// </summary>
        Timer timerCorrect;

        public SLDecimalSpinner()
        {
            InitializeComponent();
            timerCorrect = new Timer();
            timerCorrect.Tick += timerCorrect_Tick;
            timerCorrect.Interval = 2200;
        }


        /// <summary>
        /// The getter returns the stored number, not the control's live content. The setter writes
        /// the control, and the stored number changes only when OnValueChanged runs.
        /// </summary>
        public decimal Value
        {
            get { return _nLastValue; }
            set { m_DecimalUpDown.Value = value; }
        }

        public decimal Minimum
        {
            // Convert.ToDecimal turns a null Minimum into 0.
            get { return Convert.ToDecimal(m_DecimalUpDown.Minimum); }
            set { m_DecimalUpDown.Minimum = value; }
        }

        public decimal Maximum
        {
            get { return Convert.ToDecimal(m_DecimalUpDown.Maximum); }
            set { m_DecimalUpDown.Maximum = value; }
        }

        public TextAlignment TextAlignment
        {
            get { return m_DecimalUpDown.TextAlignment; }
            set { m_DecimalUpDown.TextAlignment = value; }
        }

        public double FontSize
        {
            get { return m_DecimalUpDown.FontSize; }
            set { m_DecimalUpDown.FontSize = value; }
        }

        public System.Windows.Media.FontFamily FontFamily
        {
            get { return m_DecimalUpDown.FontFamily; }
            set { m_DecimalUpDown.FontFamily = value; }
        }

        public decimal? Increment
        {
            get { return m_DecimalUpDown.Increment; }
            set { m_DecimalUpDown.Increment = value; }
        }

        /// <summary>
        /// Carries no payload; handlers read Value to get the new number.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SLDecimalSpinner));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// A null value keeps the old number and starts correction once. Otherwise the value is
        /// clamped: with Minimum 1 and Maximum 10, an entry of 12 stores 10. The event fires only
        /// if the stored number differs from before. Any exception is swallowed.
        /// </summary>
        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            decimal nOld = _nLastValue;
            try
            {
                if (m_DecimalUpDown.Value == null)
                {
                    if (!_bCorrectValue)
                    {
                        _bCorrectValue = true;
                        timerCorrect.Start();
                    }
                }
                else
                {
                    _nLastValue = Convert.ToDecimal(m_DecimalUpDown.Value);
                    if (m_DecimalUpDown.Minimum != null && _nLastValue < (decimal)m_DecimalUpDown.Minimum)
                    {
                        _nLastValue = Math.Max(_nLastValue, Convert.ToDecimal(m_DecimalUpDown.Minimum));
                    }
                    if (m_DecimalUpDown.Minimum != null && _nLastValue < (decimal)m_DecimalUpDown.Minimum)
                    {
                        _nLastValue = Math.Max(_nLastValue, Convert.ToDecimal(m_DecimalUpDown.Minimum));
                    }
                    if (m_DecimalUpDown.Maximum != null && _nLastValue > (decimal)m_DecimalUpDown.Maximum)
                    {
                        _nLastValue = Math.Min(_nLastValue, Convert.ToDecimal(m_DecimalUpDown.Maximum));
                    }
                    // During correction, matching text means the entry is valid again, so the
                    // timer stops and the mode ends.
                    if (_bCorrectValue)
                    {
                        try
                        {
                            if (Convert.ToDecimal(m_DecimalUpDown.Text) == _nLastValue)
                            {
                                timerCorrect.Stop();
                                _bCorrectValue = false;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (nOld != _nLastValue)
                    {
                        RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueChangedEvent);
                        RaiseEvent(newEventArgs);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the same correction as an empty value; a timer that is already running is not
        /// restarted.
        /// </summary>
        private void OnInputError(object sender, InputValidationErrorEventArgs e)
        {
            try
            {
                if (!_bCorrectValue)
                {
                    _bCorrectValue = true;
                    timerCorrect.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped at once. Value is set to null if it holds a number, or to
        /// the stored number if empty. The null write re-enters OnValueChanged, which does not
        /// restart the timer because the flag is still set.
        /// </summary>
        void timerCorrect_Tick(object sender, EventArgs e)
        {
            timerCorrect.Stop();
            if (_bCorrectValue)
            {
                if (m_DecimalUpDown.Value != null)
                    m_DecimalUpDown.Value = null;
                else
                    m_DecimalUpDown.Value = _nLastValue;
                // Queued at Send priority and run after this handler returns. It writes the stored
                // number again and then clears correction mode, even if that write throws.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Threading.SendOrPostCallback(
                    delegate
                        {
                            try
                            {
                                if (_bCorrectValue)
                                    m_DecimalUpDown.Value = _nLastValue;
                            }
                            catch (Exception)
                            {
                            }

                            _bCorrectValue = false;
                             }), null);            
            }
        }
    }
}
