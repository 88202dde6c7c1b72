/*
 * Maps a double range onto the integer TrackBar by scaling with 10^Precision; the doubles are the
 * source, and UpdateTrack recomputes the track's bounds and position from them after each change
 * of Precision, Minimum or Maximum. Between BeginInit and EndInit the track is left alone. Slider
 * moves convert back to the double and raise ValueChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ExtendedInterface.Windows.Forms
{
    /// <summary>
    /// A small borderless window with a slider for a double value between Minimum and Maximum,
    /// with Precision decimal digits; ValueChanged is raised while the slider moves.
    /// </summary>
    public class TrackBarExDouble : Form, ISupportInitialize
    {
        public Button buttonOk;
        readonly TrackBar _track;
        readonly Label _label;
        double _minimum, _maximum = 10, _value;
        int _precision;

        public event EventHandler ValueChanged;

        public TrackBarExDouble()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 60);
            _track = new TrackBar { Location = new Point(4, 4), Width = 180, TickStyle = TickStyle.None };
            _label = new Label { Location = new Point(188, 32), AutoSize = true };
            buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(188, 4), Width = 64 };
            Controls.Add(_track);
            Controls.Add(_label);
            Controls.Add(buttonOk);
            AcceptButton = buttonOk;
            _track.ValueChanged += (s, e) =>
            {
                // With Precision 2, track position 314 becomes 3.14.
                _value = _track.Value / Scale;
                ShowValue();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        double Scale => Math.Pow(10, _precision);

        public int Precision
        {
            get => _precision;
            // Negative precision is clamped to 0.
            set { _precision = Math.Max(0, value); UpdateTrack(); }
        }

        public double Minimum
        {
            get => _minimum;
            set { _minimum = value; UpdateTrack(); }
        }

        public double Maximum
        {
            get => _maximum;
            set { _maximum = value; UpdateTrack(); }
        }

        /// <summary>The value, kept within Minimum and Maximum.</summary>
        public double Value
        {
            get => _value;
            set
            {
                _value = Math.Max(_minimum, Math.Min(_maximum, value));
                if (!_initializing)
                    _track.Value = Math.Max(_track.Minimum, Math.Min(_track.Maximum, (int)Math.Round(_value * Scale)));
                ShowValue();
            }
        }

        bool _initializing;

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            UpdateTrack();
        }

        void UpdateTrack()
        {
            if (_initializing)
                return;
            _track.Minimum = (int)Math.Round(_minimum * Scale);
            // Maximum is kept at least Minimum, so a Maximum below Minimum leaves a one-position
            // range.
            _track.Maximum = Math.Max(_track.Minimum, (int)Math.Round(_maximum * Scale));
            // A page step is a tenth of the range, at least 1: range 0..1000 gives 100.
            _track.LargeChange = Math.Max(1, (_track.Maximum - _track.Minimum) / 10);
            // Re-applying Value clamps it to the new bounds and moves the track.
            Value = _value;
        }

        void ShowValue()
        {
            _label.Text = _value.ToString("F" + _precision, CultureInfo.CurrentCulture);
        }
    }
}
