/*
 * Integer entry box whose text is formatted to a fixed number of digits. Setting Value rewrites
 * the text, and typing parses the text into Value and raises ValueInput. Arrow keys, Page Up and
 * Page Down, the two buttons and the mouse wheel do not change Value. They raise ValueDelta with a
 * step, and the owner applies it and sets Value back. CanInput and CanSet keep these two
 * directions from feeding into each other.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Common;
using EvveVex;
using DrateBex;

namespace DalriFen
{
    /// <summary>
    /// Логика взаимодействия для SpinBox.xaml
    /// </summary>
    public partial class SpinBox : UserControl, IComponentConnector
    {

        public event Action<int> ValueInput;
        public event Action<int> ValueDelta;

        /// <summary>
        /// Digits sets both the text box MaxLength and the "d" format, so with Digits 3 the value 7
        /// shows as "007". Until Digits is set, Format is null and the value is shown with default
        /// formatting.
        /// </summary>
        public static readonly DependencyProperty DigitsProperty = DependencyProperty.Register("Digits", typeof(int), typeof(SpinBox), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(DigitsChangedCallback)));
        public int Digits
        {
            get
            {
                return (int)GetValue(DigitsProperty);
            }
            set
            {
                SetValue(DigitsProperty, value);
            }
        }

        public SpinBox()
        {
            InitializeComponent();
            // CanSet must be true before the first Value assignment, or ShowValue would skip
            // writing the initial text.
            CanSet = true;
            Value = 0;
        }

        private int _Value = 0;

        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
                ShowValue();
            }
        }

        private void ShowValue()
        {
            if (!CanSet)
                return;
            // CanInput is lowered while the text is written, so textBox_TextChanged does not treat
            // the formatted text as user input.
            CanInput = false;
            textBox.Text = _Value.ToString(Format);
            CanInput = true;
        }

        private int Wheel = 0;

        private string Format;

        private bool CanInput; private bool CanSet;

        private void DigitsChanged(int digits)
        {
            textBox.MaxLength = digits;
            Format = "d" + digits.ToIString();
            ShowValue();
        }

        private void OnValueInput(int value)
        {
            if (ValueInput != null)
                ValueInput(value);
        }

        private void OnValueDelta(int value)
        {
            if (ValueDelta != null)
                ValueDelta(value);
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ShowValue();
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!CanInput)
                return;
            // ToIInt is called with 0 as its second argument. CanSet is dropped while ValueInput
            // handlers run, so a handler that sets Value does not reformat the text being typed;
            // the formatting is restored when focus is lost.
            _Value = textBox.Text.ToIInt(0);
            CanSet = false;
            OnValueInput(_Value);
            CanSet = true;
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling these four keys stops the text box from also moving the caret; Prior and
            // Next are Page Up and Page Down and step by 10.
            switch (e.Key)
            {
                case Key.Up:
                    OnValueDelta(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    OnValueDelta(-1);
                    e.Handled = true;
                    break;
                case Key.Prior:
                    OnValueDelta(10);
                    e.Handled = true;
                    break;
                case Key.Next:
                    OnValueDelta(-10);
                    e.Handled = true;
                    break;
            }
        }

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            OnValueDelta(1);
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox.SelectAll();
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            OnValueDelta(-1);
        }

        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel accumulates deltas and emits one step for each 120 beyond 120 in either
            // direction. For example, one notch of 120 leaves Wheel at 120 with no step, and a
            // second notch makes it 240, raises +1 and leaves 120.
            Wheel += e.Delta;
            int num = 120;
            while (Wheel > num)
            {
                OnValueDelta(1);
                Wheel -= num;
            }
            while (Wheel < -num)
            {
                OnValueDelta(-1);
                Wheel += num;
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Clearing the accumulator on entry stops wheel movement left over from an earlier
            // visit from adding to the next one.
            Wheel = 0;
        }

        /// <summary>
        /// Static property-changed callback that forwards the new Digits value to the instance.
        /// </summary>
        private static void DigitsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SpinBox).DigitsChanged((int)e.NewValue);
        }

    }
}
