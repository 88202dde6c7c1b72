/*
 * Preview settings page that maps the rate combo's four entries to preview rates 1, 2, 4 and 10
 * and copies the sound indicator parameters to and from the settings. CanInput stops the combo
 * handler from running while ShowProps sets the controls.
 */
using Common;
using EvveVex;
using System.Windows;
using System.Windows.Controls;
namespace GalbeTo
{
public partial class PropGeneralPreview : UserControl
{
	static GeneralSaveInfo Info = SettingsSaveInfo.Instance.General;

	static TransString Title = "#Preview settings";

	bool CanInput;

	public PropGeneralPreview( )
	{
		InitializeComponent( );
	}

	public void ShowProps( )
	{
		CanInput = false;
		if ( Visibility == Visibility.Visible ) SettingsPropView.Info.Instance.SetTitle( Title );
		// Any saved rate other than 2, 4 or 10 shows as entry 0 and is reset to 1 (a saved 3
		// becomes 1).
		switch ( Info.PreviewRate.Val )
		{
			case 2:
				comboRate.SelectedIndex = 1;
				break;
			case 4:
				comboRate.SelectedIndex = 2;
				break;
			case 10:
				comboRate.SelectedIndex = 3;
				break;
			default:
				comboRate.SelectedIndex = 0;
				Info.PreviewRate.Val = 1;
				break;
		}
		SoundSettings.Parameters = Info.SoundIndicatorParameters.Val;
		CanInput = true;
	}

	/// <summary>
	/// Saves the edited parameters, then tells each channel view to apply them.
	/// </summary>
	void SoundSettings_Changed( )
	{
		Info.SoundIndicatorParameters.Val = SoundSettings.Parameters;
		foreach ( var chan in ChannelsView.Views ) chan.ChangeIndicator( );
	}

	/// <summary>
	/// An index outside 0 to 3 leaves the rate unchanged, but SetPreviewRate is still called.
	/// </summary>
	private void ComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
	{
		if ( !CanInput ) return;
		switch ( comboRate.SelectedIndex )
		{
			case 0:
				Info.PreviewRate.Val = 1;
				break;
			case 1:
				Info.PreviewRate.Val = 2;
				break;
			case 2:
				Info.PreviewRate.Val = 4;
				break;
			case 3:
				Info.PreviewRate.Val = 10;
				break;
		}
		MainWindow.Info.Instance.SetPreviewRate( );
	}
}
}
