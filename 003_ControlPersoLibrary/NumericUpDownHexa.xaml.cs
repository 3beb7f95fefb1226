/*
 * A spinner control like the decimal one, but holding a long Value that is entered and shown in
 * hexadecimal, together with the converters it uses. The range lives in plain fields (0 to 100 by
 * default), and each bound setter re-runs coercion on Value; NbDigits caps the text box length.
 * HexaConverter turns Value and a digit count into zero-padded uppercase hex and parses edited
 * text back, and EditableConverter inverts a Boolean in both directions. Value and IsEditable
 * raise bubbling routed events through overridable methods when they change.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ControlPersoLibrary
{
    public partial class NumericUpDownHexa : UserControl
    {
        #region parameters

        private long MinValue = 0;
        private long MaxValue = 100;
        public long Maximum
        {
            get { return MaxValue; }
            set
            {
                MaxValue = value;
                // Forces the clamp to run again so the current Value stays within the new bound.
                CoerceValue(ValueProperty);
            }
        }

        public long Minimum
        {
            get { return MinValue; }
            set { MinValue = value; CoerceValue(ValueProperty); }
        }

        /// <summary>
        /// The default of 4 is only stored here; textBox.MaxLength changes only when the NbDigits
        /// setter runs.
        /// </summary>
        private int Nb_Digits = 4;
        public int NbDigits
        {
            get { return Nb_Digits; }
            set 
            {
                textBox.MaxLength = value;
                Nb_Digits = value;
            }
        }
        #endregion

        public NumericUpDownHexa()
        {
            InitializeComponent();
        }

        #region IsEditable
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(Boolean),
                typeof(NumericUpDownHexa),
                new FrameworkPropertyMetadata(true, new PropertyChangedCallback (OnIsEditableChanged)));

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
            NumericUpDownHexa numUpDown = (NumericUpDownHexa)obj;

            RoutedPropertyChangedEventArgs<Boolean> arg = new RoutedPropertyChangedEventArgs<Boolean>((Boolean)args.OldValue, (Boolean)args.NewValue, IsEditableChangedEvent);
            numUpDown.OnIsEditableChanged(arg);
        }

        public static readonly RoutedEvent IsEditableChangedEvent =
            EventManager.RegisterRoutedEvent("IsEditableChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(NumericUpDownHexa));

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
            DependencyProperty.Register("Value", typeof(long),
                typeof(NumericUpDownHexa),
                new FrameworkPropertyMetadata(new PropertyChangedCallback
                    (OnValueChanged), new CoerceValueCallback(CoerceValue)));

        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static object CoerceValue(DependencyObject element, object value)
        {
            long newValue = (long)value;

            NumericUpDownHexa control = (NumericUpDownHexa)element;
            // Uses the same clamp as the decimal control, with Minimum winning if the bounds
            // cross. With the default range, 0x1F4 (500) becomes 100.
            newValue = Math.Max(control.MinValue, Math.Min(control.MaxValue, newValue));

            return (newValue);
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDownHexa numUpDown = (NumericUpDownHexa)obj;

            RoutedPropertyChangedEventArgs<long> arg = new RoutedPropertyChangedEventArgs<long>((long)args.OldValue, (long)args.NewValue, ValueChangedEvent);
            numUpDown.OnValueChanged(arg);
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<long>), typeof(NumericUpDownHexa));

        public event RoutedPropertyChangedEventHandler<long> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<long> args)
        {
            RaiseEvent(args);
        }
        #endregion

        #region Actions
        private void upButton_Click(object sender, EventArgs e)
        {
            // At Maximum the coerced result equals the current value, so no ValueChanged is
            // raised.
            Value += 1;
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            Value -= 1;
        }

        private void TextChanged_On_TextBox(object sender, TextChangedEventArgs Args)
        {
            // Removes each character that isn't a hex digit, one match at a time. Then it puts the
            // caret back at its former distance from the end of the text, as in the decimal
            // control.
            Regex regex = new Regex("[^0-9a-fA-F]");
            int caretFromEnd = (sender as TextBox).Text.Length - (sender as TextBox).CaretIndex;
            (sender as TextBox).Text = regex.Replace((sender as TextBox).Text, "");
            (sender as TextBox).CaretIndex = Math.Max(0, (sender as TextBox).Text.Length - caretFromEnd);
        }
        #endregion

    }
    [ValueConversion(typeof(long), typeof(String))]
    public class HexaConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long result = (long)value[0];
            // Builds a format such as X4, which gives uppercase hex padded with zeros, so 255 with
            // 4 digits becomes 00FF. Wider values aren't cut, so 0x12345 with 4 digits stays
            // 12345.
            String NewExpresion = "X" + ((int)value[1]).ToString();
            return result.ToString(NewExpresion);
        }

        public object[] ConvertBack (object value, Type[] TargetType, object Parameter, System.Globalization.CultureInfo culture)
        {
            String val = value as String;
            // The array holds an entry for the first binding only, so the digit count is never
            // written back.
            Object[] objt = new Object[1];
            long parsed;
            // AllowHexSpecifier accepts only hex digits, with no 0x prefix, sign or spaces. Empty
            // or bad text yields Binding.DoNothing, so the source keeps its value. Sixteen digits
            // with the top bit set parse as a negative long; for example, FFFFFFFFFFFFFFFF gives
            // -1, which coercion then raises to Minimum.
            objt[0] = Int64.TryParse(val, System.Globalization.NumberStyles.AllowHexSpecifier, null, out parsed) ? (Object)parsed : Binding.DoNothing;
            return objt;
        }
    }
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class EditableConverter : IValueConverter
    {
        public object Convert(object value, Type TargetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Negates in both directions, so true becomes false and false becomes true.
            return !(Boolean) value;
        }

        public object ConvertBack(object value, Type TargetType, object Parameter, System.Globalization.CultureInfo culture)
        {
            return !(Boolean) value;
        }
    }
}
