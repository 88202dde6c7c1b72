/*
 * Edits a time of day through hour, minute and second sub-boxes plus an optional
 * fraction-of-second box. The Time setter splits a DateTime into the sub-boxes while InnerChange
 * is raised, so their ValueChanged handlers do not rebuild the time midway, then raises
 * TimeChanged. When the user edits any sub-box, the handler rebuilds a DateTime and assigns it
 * back through Time, which rewrites the boxes and fires the event. FourthBox picks the fraction
 * unit and sets up the fraction box to match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MivaRia {
	/// <summary>
	/// Interaction logic for TimeTextBox.xaml
	/// </summary>
	public partial class TimeTextBox : UserControl {

		/// <summary>
		/// время
		/// </summary>
		DateTime _Time = DateTime.Now;
		/// <summary>
		/// внутреннее изменение состояния
		/// </summary>
		Boolean InnerChange;

		/// <summary>
		/// Unit shown in the fraction box; None hides it and makes the fraction count as zero.
		/// </summary>
		public enum eFourthBox { None, TenthSec, HundredthSec, MilliSec };
		eFourthBox _FourthBox = eFourthBox.MilliSec;
		static TransString ts_TenthSec = "#TS:";
		static TransString ts_HundredthSec = "#HS:";
		static TransString ts_MilliSec = "#MS:";

		/// <summary>
		/// конструктор
		/// </summary>
		public TimeTextBox() {
			InitializeComponent();
			utbHour.TextFormat = utbMin.TextFormat = utbSec.TextFormat = "d2";
			Time = _Time;
			// These keys act as separators: pressing one in the hour, minute or second box moves
			// focus to the next box.
			utbHour.SpecialKeys = utbMin.SpecialKeys = utbSec.SpecialKeys = new List<Key> { Key.OemPeriod, Key.OemMinus, Key.Oem1, Key.Tab };
			utbHour.OnSpecialKeyPressed += utbHour_OnSpecialKeyPressed;
			utbMin.OnSpecialKeyPressed += utbHour_OnSpecialKeyPressed;
			utbSec.OnSpecialKeyPressed += utbHour_OnSpecialKeyPressed;
			utbHour.ValueChanged += utbSec_ValueChanged;
			utbMin.ValueChanged += utbSec_ValueChanged;
			utbSec.ValueChanged += utbSec_ValueChanged;
			utbMs.ValueChanged += utbSec_ValueChanged;
		}
		/// <summary>
		/// изменение любого из компонентов времени
		/// </summary>
		private void utbSec_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e) {
			if (InnerChange) return;
			double Ms = 0;
			switch (FourthBox) {
				// Example: tenths value 3 gives 300 ms, hundredths value 45 gives 450 ms; with
				// None, Ms stays 0.
				case eFourthBox.TenthSec: Ms = utbMs.Value * 100; break;
				case eFourthBox.HundredthSec: Ms = utbMs.Value * 10; break;
				case eFourthBox.MilliSec: Ms = utbMs.Value; break;
			}
			// The date part is fixed at 1 January of year 1, so only the time of day carries
			// meaning.
			_Time = new DateTime(1, 1, 1, utbHour.Value, utbMin.Value, utbSec.Value);
			Time = _Time.AddMilliseconds(Ms);
		}

		/// <summary>
		/// время
		/// </summary>
		[Category("Behavior")]
	 public event RoutedEventHandler TimeChanged;

		/// <summary>
		/// нажата cпец. клавиша
		/// </summary>
		void utbHour_OnSpecialKeyPressed(object sender, KeyEventArgs e) {
			if (sender == utbHour) MyApp.RunInSameThread(() => { utbMin.tb.Focus(); });
			if (sender == utbMin) MyApp.RunInSameThread(() => { utbSec.tb.Focus(); });
			// The fraction box gets focus only while it is shown; it has no special-key handler,
			// so focus stops there.
			if (sender == utbSec && FourthBox != eFourthBox.None) MyApp.RunInSameThread(() => { utbMs.tb.Focus(); });
		}

		/// <summary>
		/// время
		/// </summary>
		[Category("Common")]
		public DateTime Time {
			get {
				return _Time;
			}
			set {
				_Time = value;
				// Lets the ValueChanged handlers return early while the boxes are filled one by
				// one.
				InnerChange = true;
				utbHour.Value = _Time.Hour;
				utbMin.Value = _Time.Minute;
				utbSec.Value = _Time.Second;
				switch (FourthBox) {
					case eFourthBox.TenthSec:
						// Integer division truncates, so 456 ms shows as 4 tenths or 45
						// hundredths.
						utbMs.Value = _Time.Millisecond / 100;
						break;
					case eFourthBox.HundredthSec:
						utbMs.Value = _Time.Millisecond / 10;
						break;
					case eFourthBox.MilliSec:
						utbMs.Value = _Time.Millisecond;
						break;
				}
				InnerChange = false;
				// The event's source carries the new DateTime; no routed event is set.
				if (TimeChanged != null) TimeChanged(this, new RoutedEventArgs(null, _Time));
			}
		}

		/// <summary>
		/// бокс с долями секунды
		/// </summary>
		[Category("Common")]
		public eFourthBox FourthBox {
			get { return _FourthBox; }
			set {
				_FourthBox = value;
				switch (value) {
					case (eFourthBox.None) :
						utbMs.Visibility = Visibility.Collapsed;
						break;
					case eFourthBox.TenthSec:
						utbMs.Visibility = Visibility.Visible;
						// Width and Maximum follow the digit count of the unit: 1, 2 or 3 digits.
						utbMs.TextBoxWidth = 19;
						utbMs.Caption = ts_TenthSec;
						utbMs.Maximum = 9;
						break;
					case eFourthBox.HundredthSec:
						utbMs.Visibility = Visibility.Visible;
						utbMs.TextBoxWidth = 23;
						utbMs.Caption = ts_HundredthSec;
						utbMs.Maximum = 99;
						break;
					case eFourthBox.MilliSec:
						utbMs.Visibility = Visibility.Visible;
						utbMs.TextBoxWidth = 30;
						utbMs.Caption = ts_MilliSec;
						utbMs.Maximum = 999;
						break;
				}
			}
		}


	}
}
