/*
 * Combines a text box, a scroll bar and a slider into one integer editor whose three parts are
 * kept in step through the Value property. A change from any part ends in the Value setter, which
 * writes the new number into the other parts. The eAlreadyHandledBy flags record which parts have
 * already been written, so the change events raised by those writes do not loop back. Keyboard
 * input to the text box is filtered to digits, editing keys and minus, and selected keys can be
 * routed to OnSpecialKeyPressed subscribers instead. Minimum and Maximum bound every part, and
 * ValueChanged reports the old and new values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

namespace MivaRia
{
    public partial class UpDownTextBox : UserControl
    {
        /// <summary>
        /// Bits for the parts whose value has already been set during the current change; All means
        /// every part has been updated and the flags may be cleared.
        /// </summary>
        [Flags]
        private enum eAlreadyHandledBy
        {
            None        = 0,
            TextBox     = 1,
            ScrollBar   = 2,
            Slider      = 4,
            All         = TextBox | ScrollBar | Slider
        }

        private eAlreadyHandledBy AlreadyHandledBy;

        /// <summary>
        /// Bounds are held as long so the scroll bar range, which reaches one past each bound, can
        /// be computed at int.MinValue and int.MaxValue without overflow.
        /// </summary>
        private long _Minimum = int.MinValue;
        private long _Maximum = int.MaxValue;

        private int _ScrollStep = 1;
        private int _SliderStep = 1;

        /// <summary>
        /// Backing delegate for OnSpecialKeyPressed; it is raised only for keys listed in
        /// SpecialKeys.
        /// </summary>
        private KeyEventHandler KeyPressed;

        public List<Key> SpecialKeys = new List<Key>();

        /// <summary>
        /// Set while this control changes the slider or text itself, so tb_TextChanged and
        /// sld_ValueChanged ignore the change events that causes.
        /// </summary>
        private bool InnerChange = false;
        private string _TextFormat = "d";

        /// <summary>
        /// Last accepted text; an invalid entry is reverted to it, and it supplies the old value
        /// for ValueChanged.
        /// </summary>
        private string OldText = "";

        public UpDownTextBox()
        {
            InitializeComponent();
            // Pushes the default bounds into the scroll bar and slider.
            this.Minimum = (int)_Minimum;
            this.Maximum = (int)_Maximum;
        }

        [Category("Common")]
        public int Minimum
        {
            get
            {
                return (int)_Minimum;
            }
            set
            {
                this._Minimum = value;
                // The scroll bar range is one wider than the value range on each side; for Minimum
                // 0 and Maximum 10 the scroll bar spans -1 to 11 while the slider spans 0 to 10.
                sb.Minimum = value - 1L;
                sld.Minimum = value;
            }
        }
        [Category("Common")]
        public int Maximum
        {
            get
            {
                return (int)_Maximum;
            }
            set
            {
                this._Maximum = value;
                sb.Maximum = _Maximum + 1;
                // The slider value is clamped before its maximum is lowered, with InnerChange set
                // so the resulting slider event does not feed back into Value.
                InnerChange = true;
                if (sld.Value > _Maximum)
                    sld.Value = _Maximum;
                sld.Maximum = _Maximum;
                InnerChange = false;
            }
        }

        [Category("Common")]
        public int ScrollStep
        {
            get { return _ScrollStep; }
            set { _ScrollStep = value; }
        }

        [Category("Common")]
        public int SliderStep
        {
            get { return _SliderStep; }
            set { _SliderStep = value; }
        }

        [Category("Common"), DefaultValue("0")]
        public string Text
        {
            get
            {
                return tb.Text;
            }
            set
            {
                tb.Text = value;
            }
        }

        [Category("Common"), DefaultValue("Value:")]
        public string Caption
        {
            get
            {
                return this.tbl_Caption.Text;
            }
            set
            {
                this.tbl_Caption.Text = value;
                // An empty or null caption hides the caption and glues the layout; a non-empty
                // caption shows it again but leaves IsGlued as it was.
                if (value == "" || value == null)
                {
                    this.IsGlued = true;
                    this.tbl_Caption.Visibility = Visibility.Hidden;
                }
                else
                    this.tbl_Caption.Visibility = Visibility.Visible;
            }
        }

        [Category("Common"),DefaultValue("false")]
        public bool IsGlued
        {
            get
            {
                // Glued means the second grid column has zero width.
                return gr_Main.ColumnDefinitions[1].Width.Value == 0;
            }
            set 
            {
                
                if (value)
                    gr_Main.ColumnDefinitions[1].Width = new GridLength(0);
                else
                    gr_Main.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            }
        }

        [Category("Common"), DefaultValue(0)]
        public int Value
        {
            get
            {
                // Empty or non-numeric text reads as 0, so callers get a number.
                if (this.tb.Text == "")
                    return 0;
                int r;
                if (!int.TryParse(tb.Text, out r))
                    return 0;
                else
                    return r;
            }
            set
            {
                string NewText = value.ToString(TextFormat);

                // Before any text has been accepted, the old value is taken as 0.
                if (OldText == "")
                    OldText = "0";
                // PrevText snapshots OldText. If writing the text box leads tb_TextChanged to
                // accept the new text and update OldText, the nested call has already raised
                // ValueChanged, and this outer call skips it so the event fires once.
                string PrevText = OldText;

                //using DataBinding it cause system wise delay, so we handle wich one of controls(ScrollBar,TextBox and Slider) raise ValueChanged 

                if ((AlreadyHandledBy & eAlreadyHandledBy.TextBox) == 0)
                {
                    // Each part is written only if its flag is not yet set, and the flag is set
                    // before the write. When that write raises a change event that calls this
                    // setter again, the nested call skips the part.
                    AlreadyHandledBy |= eAlreadyHandledBy.TextBox;
                    tb.Text = NewText;
                }
                if ((AlreadyHandledBy & eAlreadyHandledBy.Slider) == 0)
                {
                    AlreadyHandledBy |= eAlreadyHandledBy.Slider;
                    sld.Value = value;
                }
                if ((AlreadyHandledBy & eAlreadyHandledBy.ScrollBar) == 0)
                {
                    AlreadyHandledBy |= eAlreadyHandledBy.ScrollBar;
                    sb.Value = value;
                }

                // The flags are cleared only once all three parts have been written; the reset is
                // handed to MyApp.RunInSameThread as a delegate.
                MyApp.RunInSameThread(new Action(delegate
                {
                    if (this.AlreadyHandledBy == eAlreadyHandledBy.All)
                        this.AlreadyHandledBy = eAlreadyHandledBy.None;
                }));

                if (ValueChanged != null && OldText == PrevText)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<int>(
                        Convert.ToInt32(OldText), Convert.ToInt32(NewText)));
            }
        }

        [Category("Common"), DefaultValue(TextAlignment.Right)]
        public TextAlignment TextAlignment
        {
            get
            {
                return this.tb.TextAlignment;
            }
            set
            {
                this.tb.TextAlignment = value;
            }
        }

        [Category("Common"), DefaultValue("d")]
        public string TextFormat
        {
            get
            {
                return _TextFormat;
            }
            set { _TextFormat = value; }
        }

        [Category("Common"), DefaultValue(25)]
        public double TextBoxWidth
        {
            get
            {
                return tb.Width;
            }
            set
            {
                tb.Width = value;
            }
        }

        [Category("Common"), DefaultValue(true)]
        public bool ShowSlider
        {
            get
            {
                return this.gr_Main.ColumnDefinitions[2].Width.Value != 0;
            }
            set 
            {
                
                if (value)
                    gr_Main.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                else
                    gr_Main.ColumnDefinitions[2].Width = new GridLength(0);
            }
        }


        [Category("Behavior")]
        public event RoutedPropertyChangedEventHandler<int> ValueChanged;



        private void sb_DelayShots_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // SmallIncrement lowers the value by ScrollStep, and every other scroll type raises
            // it; the result is then clamped, so Value 9, ScrollStep 2 and Maximum 10 give 11,
            // clamped to 10.
            int OldScrollValue = this.Value;
            int NewScrollValue = OldScrollValue;
            if (e.ScrollEventType == ScrollEventType.SmallIncrement)
            {
                // Stepping is skipped when the value already sits at the int limit in that
                // direction.
                if (OldScrollValue > int.MinValue)
                    NewScrollValue = OldScrollValue - ScrollStep;
            }
            else
            {
                if (OldScrollValue < int.MaxValue)
                    NewScrollValue = OldScrollValue + ScrollStep;
            }
            if (NewScrollValue > Maximum)
                NewScrollValue = Maximum;
            if (NewScrollValue < Minimum)
                NewScrollValue = Minimum;

            this.Value = NewScrollValue;
        }

        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignores text changes made while this control adjusts its parts internally.
            if (InnerChange)
                return;

            if (this.tb.Text == "")
            {
                // Emptied text becomes 0; the assignment raises this handler again, which then
                // processes the 0.
                this.tb.Text = "0";
                return;
            }

            int NewValue = this.Value;

            // Out-of-range input is reverted and selected so the next keystroke replaces it; this
            // includes text that reads as 0 when 0 lies outside the range.
            if (NewValue > Maximum || NewValue < Minimum)
            {
                this.tb.Text = OldText;
                tb.SelectAll();
                return;
            }

            int Result;

            // For a valid number, the TextBox flag is set first so the Value setter does not write
            // the text back, and the text is then remembered as OldText. Unparsable text, such as
            // a lone minus sign when 0 is in range, is reverted.
            if (int.TryParse(this.tb.Text, out Result))
            {
                AlreadyHandledBy |= eAlreadyHandledBy.TextBox;
                this.Value = Result;
                OldText = this.tb.Text;
            }
            else
                this.tb.Text = OldText;
        }

        public void tb_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Keys listed in SpecialKeys go only to OnSpecialKeyPressed subscribers and are marked
            // handled, so the text box does not receive them; with no subscriber they fall through
            // to the digit filter.
            if (KeyPressed != null && SpecialKeys.Contains(e.Key))
            {
                e.Handled = true;
                KeyPressed(this, e);
            }
            else
                PreviewKeyDown_OnlyNums(sender, ref e);
        }
        /// <summary>
        /// Expectiong that if entered key is not considired as a valid token then e.Handled shoud 
        /// change to true to prevent load that key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PreviewKeyDown_OnlyNums(object sender, ref KeyEventArgs e)
        {
            // Any unmodified key outside the two digit ranges is blocked; keys pressed with a
            // modifier, such as Ctrl+C, pass through.
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && Keyboard.Modifiers == ModifierKeys.None)
                e.Handled = true;
            // Editing and arrow keys, Tab, Enter, Escape and both minus keys are then let through
            // regardless of the first test.
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab || e.Key == Key.Return ||
                e.Key == Key.Escape || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up ||
                e.Key == Key.Down || e.Key == Key.Subtract || e.Key==Key.OemMinus)
                e.Handled = false;

        }



        private void tb_DelayShots_LostFocus(object sender, RoutedEventArgs e)
        {
            // On losing focus, empty text becomes Minimum and any other text is rewritten in
            // TextFormat.
            if (this.tb.Text == "")
            {
                this.tb.Text = Minimum.ToString(TextFormat);
                return;
            }
            this.tb.Text = Value.ToString(TextFormat);
        }

        private void sld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (InnerChange)
                return;

            InnerChange = true;
            // When no part is mid-update, a user move snaps to one SliderStep from the old value
            // in the direction moved, so old 10 and new 14.3 with SliderStep 1 give 11. That
            // assignment raises this handler again, and InnerChange makes it return early.
            if (AlreadyHandledBy == eAlreadyHandledBy.None)
                if (e.OldValue - e.NewValue > 0)
                    sld.Value = Math.Round(e.OldValue - this.SliderStep);
                else
                    sld.Value = Math.Round(e.OldValue + this.SliderStep);
            InnerChange = false;
            // The slider value is truncated to int and pushed to the text box and scroll bar
            // through Value.
            this.Value = (int)sld.Value;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus given to the control is forwarded to the text box.
            tb.Focus();
        }

        /// <summary>
        /// Exposes the private KeyPressed delegate as a public event.
        /// </summary>
        public event KeyEventHandler OnSpecialKeyPressed
        {
            add
            {
                KeyPressed += value;
            }
            remove
            {
                KeyPressed -= value;
            }
        }
    }
}
