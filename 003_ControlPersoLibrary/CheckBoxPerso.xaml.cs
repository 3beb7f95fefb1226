/*
 * A user control that shows one of two icons for a Boolean Value and reports its changes as a
 * bubbling routed event. Setting Value runs CoerceValue, which switches which icon box is visible
 * and returns the value unchanged. When the effective value actually changes, the static
 * OnValueChanged callback wraps the old and new values in routed arguments, and the virtual
 * OnValueChanged raises ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ControlPersoLibrary
{
    public partial class CheckBoxPerso : UserControl
    {
        public CheckBoxPerso()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No default is given, so Value starts as false. The coercion callback registered here is
        /// where the icons get updated, so it runs on every set, even one that repeats the current
        /// value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof (Boolean),
                typeof (CheckBoxPerso),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnValueChanged), new CoerceValueCallback(CoerceValue)));

        public Boolean Value
        {
            get { return (Boolean) GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CheckBoxPerso checkBox = (CheckBoxPerso) obj;

            RoutedPropertyChangedEventArgs<Boolean> arg = new RoutedPropertyChangedEventArgs<bool>((Boolean) args.OldValue, (Boolean) args.NewValue, ValueChangedEvent);
            checkBox.OnValueChanged(arg);
        }

        /// <summary>
        /// Coercion is used only for its side effect: true shows the accept box and hides the
        /// denied box, and false does the reverse. Hidden rather than Collapsed keeps each box's
        /// layout space.
        /// </summary>
        private static object CoerceValue(DependencyObject element, object value)
        {
            Boolean newValue = (Boolean) value;

            CheckBoxPerso control = (CheckBoxPerso) element;

            if(newValue)
            {
                control.Accept_Icon_Box.Visibility = Visibility.Visible;
                control.Denied_Icon_Box.Visibility = Visibility.Hidden;
            }
            else
            {
                control.Accept_Icon_Box.Visibility = Visibility.Hidden;
                control.Denied_Icon_Box.Visibility = Visibility.Visible;
            }

            return (value);
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof (RoutedPropertyChangedEventHandler<bool>), typeof (CheckBoxPerso));

        public event RoutedPropertyChangedEventHandler<Boolean> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<Boolean> args)
        {
            RaiseEvent(args);
        }
    }

}
