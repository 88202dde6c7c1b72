/*
 * Shows one mixer line of the AirPlayer singleton with a volume slider, level label, mute button
 * and peak indicator. Show reads enabled state, volume, mute and activity from the player, and
 * ShowPeak refreshes only the peak. Handlers send Player.SetVolume and Player.SetMute commands
 * through AirCommands, and CanInput is cleared while the code itself sets the controls, so those
 * changes are not sent back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Common;
using EvveVex;
using DrateBex;
using SoundIndicator = DrateBex.SoundIndicator;

namespace DalriFen
{
	public partial class MixerLineIndicator: UserControl
	{
		bool CanInput, En;
		public int Bound = 0;
		public int Line = 0;
		public int WheelSumm = 0;
		
		public MixerLineIndicator()
		{
			InitializeComponent();
			Indicator.SetLevels(null);
			SetParameters(SoundIndicator.Parameters.Default);
		}

		public void SetParameters(SoundIndicator.Parameters ps)
		{
			ps.Verify();
			// Slider values are negated volumes, so its Maximum is -Bound; a volume at or below
			// Bound is sent as -96.
			Bound = -ps.LowBound;
			this.Indicator.SetParameters(ps.Red,ps.Yellow,ps.Green,ps.Blue,ps.LowBound);
			this.Slider.Maximum = -this.Bound;
		}
		
		public void SetVolume(int volume)
		{
			CanInput = false;
			this.Slider.Value = -volume;
			labelLevel.Content = volume <= -96 ? "-inf" : volume == 0 ? "0 dB" : volume.ToString();
			CanInput = true;
		}
		
		public void SetMute(bool mute)
		{
			CanInput = false;
			Rich.SetIsAltChecked(this.buttonMute, mute);
			CanInput = true;
		}

		public void SetPeak(int peak)
		{
			this.Indicator.SetDecibels(new [] { (double)peak});
		}

		public void Show()
		{
			var player = AirPlayer.Instance;
			En = player.LineEnabled(Line);
			Slider.IsEnabled = En;
			buttonMute.IsEnabled = En;
			SetVolume(En ? player.Volume(Line) : -96);
			SetMute(player.Mute(Line));
			if (!En) SetPeak(-96);
			labelLevel.Background = En && player.Active(Line) ? System.Windows.Media.Brushes.Green : null;
		}
		
		public void ShowPeak()
		{
			if (En) SetPeak(AirPlayer.Instance.Peak(Line));
		}
		
		#region EventHandlers
		void Slider_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (!CanInput) return;
			int summ = e.Delta + WheelSumm;
			int step = 0;
			// Wheel deltas add up until they make whole 120-unit notches, truncating toward zero;
			// delta 200 gives step 1 and keeps 80 in WheelSumm, and -200 gives step -1 and keeps
			// -80. Each notch changes the volume by 1.
			if (summ < 0) step = -(-summ/120); else step = summ/120;
			WheelSumm = summ - step*120;
			if (step == 0) return;
			int rotation = step;
			int vol = AirPlayer.Instance.Volume(Line) + rotation;
			if (vol > 0) vol = 0;
			if (vol <= Bound) vol = -96;
			AirCommands.Instance.Command("Slider",SM.New+"Player.SetVolume"-Line-vol);
		}
		void Slider_MouseEnter(object sender, MouseEventArgs e)
		{
			WheelSumm = 0;
		}	
		void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (!CanInput) return;
			int vol = -(int)e.NewValue;
			if (vol <= Bound) vol = -96;
			if (vol == AirPlayer.Instance.Volume(Line)) return;
			AirCommands.Instance.Command("Slider",SM.New+"Player.SetVolume"-Line-vol);
		}
		void buttonMute_Click(object sender, RoutedEventArgs e)
		{
			if (!CanInput) return;
			AirCommands.Instance.ButtonCmd(e,SM.New+"Player.SetMute"-Line-(!AirPlayer.Instance.Mute(Line)).ToInt());
		}
		#endregion

	}
}
