// Stands in for Xceed.Wpf.Toolkit's DecimalUpDown: a text box holding a decimal kept within
// Minimum..Maximum; the Up/Down keys and the mouse wheel step it by Increment.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Core.Input;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This stub derives from TextBox, so it has no spinner buttons and exposes every TextBox
    /// member directly. Xceed's DecimalUpDown is a templated Control whose template holds a text
    /// box and a ButtonSpinner, and it also has FormatString and Watermark properties, which this
    /// stub lacks.
    /// </summary>
    public class DecimalUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(decimal.MinValue, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(decimal.MaxValue, OnRangeChanged));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata((decimal?)1m));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DecimalUpDown));

        private bool _bFromText;

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal? Minimum
        {
            get { return (decimal?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal? Maximum
        {
            get { return (decimal?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public decimal? Increment
        {
            get { return (decimal?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public event InputValidationErrorEventHandler InputValidationError;

        private static object CoerceValue(DependencyObject d, object value)
        {
            DecimalUpDown c = (DecimalUpDown)d;
            decimal? v = (decimal?)value;
            if (v == null)
                return null;
            if (c.Minimum != null && v < c.Minimum)
                v = c.Minimum;
            if (c.Maximum != null && v > c.Maximum)
                v = c.Maximum;
            return v;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DecimalUpDown c = (DecimalUpDown)d;
            // While the user types, the text stays as typed; it is rewritten when focus leaves.
            if (!c._bFromText)
                c.ShowValue();
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            _bFromText = true;
            Text = Value == null ? "" : Value.Value.ToString(CultureInfo.CurrentCulture);
            _bFromText = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_bFromText)
                return;
            decimal v;
            _bFromText = true;
            try
            {
                if (string.IsNullOrWhiteSpace(Text))
                    Value = null;
                else if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v))
                    Value = v;
                else if (InputValidationError != null)
                    InputValidationError(this, new InputValidationErrorEventArgs(new FormatException("Input string was not in a correct format.")));
            }
            finally
            {
                _bFromText = false;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ShowValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
                ShowValue();
            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin && e.Delta != 0)
            {
                Step(Math.Sign(e.Delta));
                e.Handled = true;
            }
        }

        private void Step(int direction)
        {
            if (Increment == null)
                return;
            Value = (Value ?? 0m) + direction * Increment.Value;
            ShowValue();
        }
    }
}
