/*
 * Keeps the playback panel's buttons, wait toggles, fade slider and per-channel displays in step
 * with the shared AirPlayer state, and turns user clicks into player commands. Show reads the
 * video, sound and pause channels plus the default, through and prepared video numbers and
 * reflects them as enabled, alt-checked or brush states. Click handlers never change the UI
 * themselves: each sends a "Player.*" command through AirCommands, and the panel shows the result
 * on the next Show call. The CanInput flag stops the fade slider from sending a command while Show
 * is writing to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvveVex;
using SylaFen;
using SLOnAirIcons;
using System.Media;
using Common;

namespace DalriFen
{
  /// <summary>
  /// Interaction logic for MainPartBack.xaml
  /// </summary>
  public partial class MainPartBack : UserControl
  {
    AirPlayer Player;
    AirCommands Cmd;

    /// <summary>
    /// False while Show runs, so the programmatic slider assignment does not echo back as a
    /// SetBackFade command.
    /// </summary>
    bool CanInput;

    public MainPartBack()
    {
      InitializeComponent();

      Player = AirPlayer.Instance;
      Cmd = AirCommands.Instance;
    }

    public void Show()
    {
      // Must be cleared before sliderFade is written, or its ValueChanged handler would send the
      // current fade back as a new command.
      CanInput = false;

      var p = AirPlayer.Instance;

      buttonDef1.IsEnabled = p.EnDef1;
      buttonDef2.IsEnabled = p.EnDef2;
      buttonVideo1.IsEnabled = p.En1;
      buttonVideo2.IsEnabled = p.En2;
      buttonVideo3.IsEnabled = p.En3;
      buttonVideo4.IsEnabled = p.En4;
      buttonVideo5.IsEnabled = p.En5;
      buttonVideo6.IsEnabled = p.En6;
      buttonStopWav.IsEnabled = p.EnBack;

      // The stop button is alt-checked whenever the sound channel's Play() reports true, the same
      // test that enables the wait-sound button below.
      buttonStopWav.SetIsAltChecked(p.Sound.Play());

      buttonWaitBack.IsEnabled = p.Video.Play();
      buttonWaitSound.IsEnabled = p.Sound.Play();
      buttonWaitPause.IsEnabled = p.Pause.Play();

      buttonWaitBack.SetIsAltChecked(p.Video.WaitDuration);
      buttonWaitSound.SetIsAltChecked(p.Sound.WaitDuration);
      buttonWaitPause.SetIsAltChecked(p.Pause.WaitDuration);

      var def = p.GetVideoDefault();
      buttonDef1.SetIsAltChecked(def == 1);
      buttonDef2.SetIsAltChecked(def == 2);

      // Only the button whose number matches the through video is alt-checked; any value outside
      // 1..6 leaves all six unchecked.
      var v = p.GetVideoThrough();
      buttonVideo1.SetIsAltChecked(v == 1);
      buttonVideo2.SetIsAltChecked(v == 2);
      buttonVideo3.SetIsAltChecked(v == 3);
      buttonVideo4.SetIsAltChecked(v == 4);
      buttonVideo5.SetIsAltChecked(v == 5);
      buttonVideo6.SetIsAltChecked(v == 6);

      // set prepared button back color
      var i = p.PreparedVideo;
      // The slot with number PreparedVideo gets the "with slot" brush and the other five get the
      // dark one; both resources must exist or FindResource throws.
      Brush brushD = (Brush)FindResource("Brush_BackgroundDark");
      Brush brushP = (Brush)FindResource("Brush_DarkWithSlot");
      buttonVideo1.SetApplyBrush(i == 1 ? brushP : brushD);
      buttonVideo2.SetApplyBrush(i == 2 ? brushP : brushD);
      buttonVideo3.SetApplyBrush(i == 3 ? brushP : brushD);
      buttonVideo4.SetApplyBrush(i == 4 ? brushP : brushD);
      buttonVideo5.SetApplyBrush(i == 5 ? brushP : brushD);
      buttonVideo6.SetApplyBrush(i == 6 ? brushP : brushD);

      // The slider works in tenths of a second, so a 0.5 s fade shows as 5.
      sliderFade.Slider.Value = p.BackFadeDuration.TotalSeconds * 10;

      playBack.Show(p.Video);
      playSound.Show(p.Sound);
      playPause.Show(p.Pause);

      CanInput = true;
    }

    public void ShowCounters()
    {
      var p = AirPlayer.Instance;

      playBack.ShowCounter(p.Video);
      playSound.ShowCounter(p.Sound);
      playPause.ShowCounter(p.Pause);
    }

    /// <summary>
    /// Reads the Button's string Tag as an int, with 0 as the argument to ToIInt; a sender that is
    /// not a Button makes the cast null and the dereference throws.
    /// </summary>
    int ITag(object sender)
    {
      return ((string)(sender as Button).Tag).ToIInt(0);
    }

    private void buttonDefClick(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd(e, SM.New + "Player.Default" - ITag(sender));
    }

    private void buttonVideoClick(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd(e, SM.New + "Player.Video" - ITag(sender));
    }

    private void buttonVideoPrepClick(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd(e, SM.New + "Player.PrepareVideo" - ITag(sender));
    }

    private void buttonWaitBack_Click(object sender, RoutedEventArgs e)
    {
      // Sends the inverse of the current wait flag as 0 or 1, so each click toggles it; the
      // alt-check updates only when Show runs again.
      Cmd.ButtonCmd(e, SM.New + "Player.SetWaitVideo" - (!Player.Video.WaitDuration).ToInt());
    }

    private void buttonWaitSound_Click(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd(e, SM.New + "Player.SetWaitSound" - (!Player.Sound.WaitDuration).ToInt());
    }

    private void buttonWaitPause_Click(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd(e, SM.New + "Player.SetWaitPause" - (!Player.Pause.WaitDuration).ToInt());
    }

    private void sliderFade_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (!CanInput) return;

      // Maps the slider back to seconds: a value of 3 gives 0.3 s, sent as 300 ms together with
      // the Timecode.MakeFade text in parentheses.
      TimeSpan ts = TimeSpan.FromSeconds(e.NewValue.Limit(0, 5) * 0.1);
      Cmd.Command("Slider", SM.New + "Player.SetBackFade" -
        (int)ts.TotalMilliseconds - '(' + Timecode.MakeFade(ts, 100) + ')', true, true);
    }

    private void buttonStopWav_Click(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd(e, SM.New + "Player.SoundFileStop");
    }
  }
}
