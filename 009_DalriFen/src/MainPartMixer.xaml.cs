/*
 * A WPF control shows an audio mixer of eight line indicators: auxiliary, inputs 1 to 6, and play.
 * The constructor sets tooltips and line numbers and gathers the lines into an array. Show reads
 * the stored mixer parameters, passes them to every line and picks which lines are visible. Edits
 * in the settings panel are serialized and sent to the player as a command, and the expand button
 * flips the collapsed setting and calls Show again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Common;
using EvveVex;
using DrateBex;
using SoundIndicator = DrateBex.SoundIndicator;

namespace DalriFen
{
  /// <summary>
  /// Interaction logic for MainPartMixer.xaml
  /// </summary>
  public partial class MainPartMixer : UserControl
  {
    MixerLineIndicator[] Lines;
    int LastActive;
    bool NotFirst;

    public MainPartMixer() {

      InitializeComponent();

      // add lines not done with XAML overwhelming

      LineAux .buttonMute .ToolTip = "#Mute auxiliary audio";
      Line1   .buttonMute .ToolTip = "#Mute input 1";
      Line2   .buttonMute .ToolTip = "#Mute input 2";
      Line3   .buttonMute .ToolTip = "#Mute input 3";
      Line4   .buttonMute .ToolTip = "#Mute input 4";
      Line5   .buttonMute .ToolTip = "#Mute input 5";
      Line6   .buttonMute .ToolTip = "#Mute input 6";
      LinePlay.buttonMute .ToolTip = "#Mute play audio";

      LineAux .Line = 7;
      Line1   .Line = 1;
      Line2   .Line = 2;
      Line3   .Line = 3;
      Line4   .Line = 4;
      Line5   .Line = 5;
      Line6   .Line = 6;
      LinePlay.Line = 0;

      Lines = new MixerLineIndicator[] { LineAux, Line1, Line2, Line3, Line4, Line5, Line6, LinePlay };

      // Until Show sees a prepared video number above zero, the collapsed view keeps input 1 as
      // the active line.
      LastActive = 1;
      }

    public void Show() {

      SoundIndicator.Parameters pp = Settings.Instance.Misc .MixerParameters .Val;

      pp.Verify();

      // The settings editor gets the parameters only on the first Show, so later calls leave its
      // values as they are.
      if (!NotFirst) {

        MixerSettings .Parameters = pp;

        NotFirst = true;
        }

      AirPlayer p = AirPlayer.Instance;

      buttonAux          .IsEnabled = p.EnAux;

      Rich.SetIsAltChecked (buttonAux, p.AuxActive);

      bool mixer_collapsed = Settings.Instance.Misc .MixerCollapsed .Val;

      buttonExpand.Content = mixer_collapsed ? ">>" : "<<";

      int num = AirPlayer.Instance.PreparedVideo;

      if (num > 0) {

        LastActive = num;
        }

      foreach (MixerLineIndicator l in Lines) {

        l .SetParameters (pp);

        bool show_line = !mixer_collapsed || l .Line == 0 || l .Line == 7 || l.Line == LastActive;

        l.Visibility = show_line ? Visibility.Visible : Visibility.Collapsed;

        l.Show();
        }
      }

    public void ShowPeaks() {

      foreach (MixerLineIndicator l in Lines) {

        l.ShowPeak();
        }
      }

    void MixerSettings_Changed() {

      ItemFields<SoundIndicator.Parameters> pl = new ItemFields<SoundIndicator.Parameters>();

      pl.Val = MixerSettings.Parameters;

      // The parameters are wrapped in ItemFields, turned into XML and sent under the
      // Player.SetAudioIndicator command.
      AirCommands.Instance.Command( "MixerSettings", 
        SM.New + "Player.SetAudioIndicator" - ItemToXml.ToXmlString(pl),
        true, true);
      }

    void MixerSettings_Cancelled() {

      menuMixerSettings.IsOpen = false;
      }

    void buttonAux_Click(object sender, System.Windows.RoutedEventArgs e) {
      
      // Sends the opposite of the current auxiliary state as an integer, so each click toggles it.
      AirCommands.Instance.ButtonCmd(e, SM.New + "Player.SetAux" - (!AirPlayer.Instance.AuxActive).ToInt());
      }

    void buttonExpand_Click(object sender, System.Windows.RoutedEventArgs e) {

      // The collapsed flag is stored first, so Show can then read it for the button label and line
      // visibility.
      Settings.Instance.Misc .MixerCollapsed .Val = !Settings.Instance.Misc .MixerCollapsed .Val;

      Show();
      }

    void expSettings_Collapsed(object sender, RoutedEventArgs e) {

      }
    }
  }
