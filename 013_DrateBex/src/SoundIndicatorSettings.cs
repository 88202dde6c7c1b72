/*
 * Edits the six integer values of SoundIndicator.Parameters in text boxes, using the Shown array
 * as a working copy. When a box loses focus its value is limited and the other entries are
 * adjusted to keep their order. Apply turns Shown into new Parameters through the property setter
 * and raises Changed. Cancel restores the applied values and raises Cancelled, and Default only
 * displays the default values without applying them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Common;

namespace DrateBex
{
    /// <summary>
    /// UserControl for adjustments of SoundIndicator parameters.
    /// </summary>
    public partial class SoundIndicatorSettings : UserControl
    {
        /// <summary>
        /// Raised after Apply has stored the new Parameters.
        /// </summary>
        public event Action Changed;
        public event Action Cancelled;

        /// <summary>
        /// Current parameters.
        /// </summary>
        public SoundIndicator.Parameters Parameters
        {
            get
            {
                return _Parameters;
            }
            // Runs Verify on the incoming value, then stores it and redisplays it, which discards
            // any unapplied edits.
            set
            {
                value.Verify();
                _Parameters = value;
                ShowParameters(value);
            }
        }

        SoundIndicator.Parameters _Parameters;

        /// <summary>
        /// Holds Red, Yellow, Green, Blue, LowBound and ZeroTick at indexes 0 to 5. TextLostFocus
        /// relies on this order.
        /// </summary>
        int[] Shown;

        public SoundIndicatorSettings()
        {
            // Set is true while InitializeComponent runs, so TextChanged events raised while the
            // control is being built are ignored.
            Set = true;
            InitializeComponent();
            _Parameters = SoundIndicator.Parameters.Default;
            ShowParameters(_Parameters);
        }

        void ShowParameters(SoundIndicator.Parameters parameters)
        {
            Shown = new int[] {parameters.Red, parameters.Yellow, parameters.Green, parameters.Blue, parameters.LowBound, parameters.ZeroTick};
            Update();
        }

        bool ShownEqual(SoundIndicator.Parameters parameters)
        {
            return Shown[0] == parameters.Red && Shown[1]    == parameters.Yellow && Shown[2] == parameters.Green && 
                   Shown[3] == parameters.Blue && Shown[4] == parameters.LowBound && Shown[5] == parameters.ZeroTick;
        }

        /// <summary>
        /// True while Update writes the text boxes, so that writing them from code does not look
        /// like a user edit.
        /// </summary>
        bool Set;

        void Update()
        {
            Set = true;
            textColorRed .Text = Shown[0].ToString();
            textColorYellow.Text = Shown[1].ToString();
            textColorGreen.Text = Shown[2].ToString();
            textColorBlue.Text = Shown[3].ToString();
            textLowBound.Text = Shown[4].ToString();
            textZeroLabel.Text = Shown[5].ToString();
            Set = false;

            // Default is enabled only when the shown values differ from the defaults, and Apply
            // and Cancel only when they differ from the applied values.
            buttonDefault.IsEnabled = !ShownEqual(SoundIndicator.Parameters.Default);
            buttonApply.IsEnabled = !ShownEqual(_Parameters);
            buttonCancel.IsEnabled = buttonApply.IsEnabled;
        }

        /// <summary>
        /// Any typed change enables Apply and Cancel at once, before the text has been converted to
        /// a number.
        /// </summary>
        void textChanged(object sender, TextChangedEventArgs args)
        {
            if(Set)
                 return;
            buttonApply.IsEnabled = buttonCancel.IsEnabled = true;
        }

        /// <summary>
        /// Converts the text using the current entry and passes it through Limit(0,96). For a
        /// color, the entries before it are combined with the new value through Minv and the later
        /// colors up to Blue through Maxv. LowBound and ZeroTick adjust only each other.
        /// </summary>
        void TextLostFocus(int index, string text)
        {
            int value = text.ToIInt(Shown[index]).Limit(0,96);
            Shown[index] = value;
            if (index == 5)
                Shown[4] = Shown[4].Maxv(value);
            else if (index == 4)
                Shown[5] = Shown[5].Minv(value);
            else
            {
                for (int i = 0; i < index; i++)
                    Shown[i] = Shown[i].Minv(value);
                for (int i = index+1; i < 4; i++)
                    Shown[i] = Shown[i].Maxv(value);
            }
            Update();
        }

        void textColorRed_LostFocus(object sender, RoutedEventArgs e)   { TextLostFocus(0, textColorRed.Text); }
        void textColorYellow_LostFocus(object sender, RoutedEventArgs e){ TextLostFocus(1, textColorYellow.Text); }
        void textColorGreen_LostFocus(object sender, RoutedEventArgs e) { TextLostFocus(2, textColorGreen.Text); }
        void textColorBlue_LostFocus(object sender, RoutedEventArgs e)  { TextLostFocus(3, textColorBlue.Text); }
        void textLowBound_LostFocus(object sender, RoutedEventArgs e)   { TextLostFocus(4, textLowBound.Text); }
        void textZeroLabel_LostFocus(object sender, RoutedEventArgs e)  { TextLostFocus(5, textZeroLabel.Text); }

        void buttonApply_Click(object sender, RoutedEventArgs e) 
        {
            // Goes through the setter so that Verify runs and the boxes are redisplayed from the
            // stored value before Changed is raised.
            Parameters = new SoundIndicator.Parameters
                { Red = Shown[0], Yellow = Shown[1], Green=Shown[2], Blue = Shown[3], LowBound =Shown[4], ZeroTick = Shown[5]};
            if (Changed != null) Changed();
        }
        void buttonCancel_Click(object sender, RoutedEventArgs e) 
        {
            // Shows the applied values again and drops the edits.
            ShowParameters(_Parameters);
            if(Cancelled != null) Cancelled();
        }
        /// <summary>
        /// Only displays the defaults; Apply is still needed to store them.
        /// </summary>
        void buttonDefault_Click(object sender, RoutedEventArgs e) { ShowParameters(SoundIndicator.Parameters.Default); }
        
    }
}
