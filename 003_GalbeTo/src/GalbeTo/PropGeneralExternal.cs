/*
 * Edits the external control settings held in one shared ExternalControlInfo. Each of two options
 * is a checkbox with a number box that is enabled only while its checkbox is on. Every handler
 * writes its value into the info and calls ShowProps again, so the controls always show what was
 * stored.
 */
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;

namespace GalbeTo
{
	public partial class PropGeneralExternal
	{
		/// <summary>
		/// Static, so it is read from the settings once when the type is first used and is shared
		/// by every instance.
		/// </summary>
		private static ExternalControlInfo Info = SettingsSaveInfo.Instance.General.ExtControl;
		private static TransString Title = "#External control settings";

		// constructor
		//------------------------------------------
		public PropGeneralExternal()
		{
			InitializeComponent();
		}
		
		// fields
		//------------------------------------------
		private bool CanInput;

		// show props
		//------------------------------------------
		public void ShowProps()
		{
			// Cleared while the controls are filled, so the number handlers skip their write-back.
			CanInput = false;

			// show main
			if (Visibility == Visibility.Visible)
			{
				SettingsPropView.Info.Instance.SetTitle(Title);
			}
			checkZeroPeriodSubstitute.IsChecked = Info.ZeroPeriodSubstitute.Val;
			textZeroPeriodSubstitute.IsEnabled = Info.ZeroPeriodSubstitute.Val;
			textZeroPeriodSubstitute.Text = Info.ZeroPeriodNumber.Val.ToString();
			checkCommonChannelSubstitute.IsChecked = Info.CommonChannelSubstitute.Val;
			textCommonChannelSubstitute.IsEnabled = Info.CommonChannelSubstitute.Val;
			textCommonChannelSubstitute.Text = Info.CommonChannelNumber.Val.ToString();
			CanInput = true;
		}

		// zero period is done with specific channel
		//------------------------------------------
		private void CheckZeroPeriodSubstitute_Click(object sender, RoutedEventArgs e)
		{
			Info.ZeroPeriodSubstitute.Val = checkZeroPeriodSubstitute.IsChecked == true;
			ShowProps();
		}

		private void TextZeroPeriodSubstitute_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput)
			{
				return;
			}
			// The text is converted with ToIInt(0), and ShowProps then puts the stored number back
			// into the box.
			Info.ZeroPeriodNumber.Val = textZeroPeriodSubstitute.Text.ToIInt(0);
			ShowProps();
		}

		// unknown channel is done with specific channel
		//------------------------------------------
		private void CheckCommonChannelSubstitute_Click(object sender, RoutedEventArgs e)
		{
			Info.CommonChannelSubstitute.Val = checkCommonChannelSubstitute.IsChecked == true;
			ShowProps();
		}

		private void TextCommonChannelSubstitute_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput)
			{
				return;
			}
			// Converted and shown back the same way as the zero period number.
			Info.CommonChannelNumber.Val = textCommonChannelSubstitute.Text.ToIInt(0);
			ShowProps();
		}
	}
}
