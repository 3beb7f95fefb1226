/*
 * A numeric spinner control whose decimal Value is clamped to a range held in plain fields. Up and
 * down buttons step it by one, and a text box strips non-digit characters as the user types.
 * Changing Maximum or Minimum re-runs coercion on the current Value, and Maximum also sets
 * MaxLength to the character count of the new bound. Value, MaxLength and IsEditable are
 * dependency properties; each change callback wraps the old and new values in routed arguments and
 * raises a bubbling event through an overridable method. NbDigitConverter maps between a digit
 * count and the largest number with that many digits.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ControlPersoLibrary
{
    public partial class NumericUpDown : UserControl
    {
        #region parameters
        /// <summary>
        /// The bounds live outside the property system, so they can't be bound. The properties
        /// below push each change into Value by forcing coercion.
        /// </summary>
        private decimal MinValue;
        private decimal MaxValue;

        public decimal Maximum
        {
            get { return MaxValue; }
            set
            {
                MaxValue = value;
                // Counts the characters of the decimal's text, so 100 gives 3. A minus sign or
                // decimal separator also counts, so -5 gives 2.
                MaxLength = value.ToString().Length;
                // Re-clamps the current Value against the new bound; if the value moves,
                // ValueChanged is raised.
                CoerceValue(ValueProperty);
            }
        }

        public decimal Minimum
        {
            get { return MinValue; }
            set { MinValue = value; CoerceValue(ValueProperty); }
        }

        #endregion

        public NumericUpDown()
        {
            InitializeComponent();
            // Maximum is set first, which also sets MaxLength to 3. With Minimum 0 the range is 0
            // to 100, and Value keeps its default of 0.
            Maximum = 100;
            Minimum = 0;
        }

        #region MaxLength
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int),
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMaxLengthChanged)));

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set
            {
                SetValue(MaxLengthProperty, value);
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private static void OnMaxLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown numUpDown = (NumericUpDown)obj;

            RoutedPropertyChangedEventArgs<int> arg = new RoutedPropertyChangedEventArgs<int>((int)args.OldValue, (int)args.NewValue, MaxLengthChangedEvent);
            numUpDown.OnMaxLengthChanged(arg);
        }

        public static readonly RoutedEvent MaxLengthChangedEvent =
            EventManager.RegisterRoutedEvent("MaxLengthChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<int>), typeof(NumericUpDown));

        public event RoutedPropertyChangedEventHandler<int> MaxLengthChanged
        {
            add { AddHandler(MaxLengthChangedEvent, value); }
            remove { RemoveHandler(MaxLengthChangedEvent, value); }
        }

        protected virtual void OnMaxLengthChanged(RoutedPropertyChangedEventArgs<int> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region IsEditable
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(Boolean),
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsEditableChanged)));

        public Boolean IsEditable
        {
            get { return (Boolean)GetValue(IsEditableProperty); }
            set
            {
                SetValue(IsEditableProperty, value);
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private static void OnIsEditableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown numUpDown = (NumericUpDown)obj;

            RoutedPropertyChangedEventArgs<Boolean> arg = new RoutedPropertyChangedEventArgs<Boolean>((Boolean)args.OldValue, (Boolean)args.NewValue, IsEditableChangedEvent);
            numUpDown.OnIsEditableChanged(arg);
        }

        public static readonly RoutedEvent IsEditableChangedEvent =
            EventManager.RegisterRoutedEvent("IsEditableChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(NumericUpDown));

        public event RoutedPropertyChangedEventHandler<Boolean> IsEditableChanged
        {
            add { AddHandler(IsEditableChangedEvent, value); }
            remove { RemoveHandler(IsEditableChangedEvent, value); }
        }

        protected virtual void OnIsEditableChanged(RoutedPropertyChangedEventArgs<Boolean> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region Value
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal),
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(new PropertyChangedCallback
                    (OnValueChanged), new CoerceValueCallback(CoerceValue)));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static object CoerceValue(DependencyObject element, object value)
        {
            decimal newValue = (decimal)value;

            NumericUpDown control = (NumericUpDown)element;
            // The clamp lets Minimum win when the bounds cross. With Min 0 and Max 100, 150
            // becomes 100 and -3 becomes 0. With Min 10 and Max 5, every value becomes 10.
            newValue = Math.Max(control.MinValue, Math.Min(control.MaxValue, newValue));

            return (newValue);
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown numUpDown = (NumericUpDown)obj;

            RoutedPropertyChangedEventArgs<decimal> arg = new RoutedPropertyChangedEventArgs<decimal>((decimal)args.OldValue, (decimal)args.NewValue, ValueChangedEvent);
            numUpDown.OnValueChanged(arg);
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(NumericUpDown));

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<decimal> args)
        {
            RaiseEvent(args);
        }
        #endregion

        #region Actions
        private void upButton_Click(object sender, EventArgs e)
        {
            // The sum goes through SetValue, so at Maximum it is coerced back; since the value is
            // then unchanged, no ValueChanged is raised.
            Value += 1;
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            Value -= 1;
        }

        private void TextChanged_On_TextBox(object sender, TextChangedEventArgs Args)
        {
            Regex regex = new Regex("[^0-9]+");
            // Strips every non-digit, so a minus sign or decimal point can't be typed. The caret
            // is kept at the same distance from the end: with text 12a3 and the caret at 3,
            // caretFromEnd is 1, the text becomes 123 and the caret goes to 2, still just before
            // the 3. When something was removed, assigning Text raises TextChanged again, and that
            // pass finds nothing to strip.
            int caretFromEnd = (sender as TextBox).Text.Length - (sender as TextBox).CaretIndex;
            (sender as TextBox).Text = regex.Replace((sender as TextBox).Text, "");
            (sender as TextBox).CaretIndex = Math.Max(0, (sender as TextBox).Text.Length - caretFromEnd);
        }
        #endregion

        [ValueConversion(typeof(int), typeof(int))]
        public class NbDigitConverter : IValueConverter
        {
            public object Convert(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Returns the number of characters in the integer's text, so 255 gives 3 and -5
                // gives 2.
                return ((int)value).ToString().Length;
            }

            public object ConvertBack(object value, Type TargetType, object Parameter, System.Globalization.CultureInfo culture)
            {
                // In the reverse direction, a digit count n gives 10^n - 1 as a double, so 3 gives
                // 999.
                return Math.Pow(10, (int)value) - 1;
            }
        }

    }
}
