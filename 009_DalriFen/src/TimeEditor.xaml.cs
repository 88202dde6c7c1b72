/*
 * Edits a time of day both as one timecode text and as separate hour, minute, second and frame
 * spinners, and keeps the two views in step. Every change passes through SetTime, which wraps the
 * value into the 24-hour range. The display is then refreshed from the stored value. Spinner input
 * replaces one part, while spinner steps add to the whole time, so carries and wrap-around follow
 * from the arithmetic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvveVex;
using EvveVex.Classes.Essential;
using Common;

namespace DalriFen {
  /// <summary>
  /// TimeEditor.xaml の相互作用ロジック
  /// </summary>
  public partial class TimeEditor : UserControl {

    public TimeEditor() {
      InitializeComponent();
    }

    TimeSpan _Time;
    public TimeSpan Time {
      get {
        return _Time;
      }
      set {
        SetTime(value);
        ShowTime();
      }
    }

    /// <summary>
    /// Adds or subtracts whole days until the time is in range: -1 hour becomes 23 hours and 25
    /// hours becomes 1 hour. Exactly 24 hours is kept, because the loop tests for greater than.
    /// </summary>
    void SetTime(TimeSpan time) {
      var over = TimeSpan.FromHours(24);
      while (time < TimeSpan.Zero) time += over;
      while (time > over) time -= over;
      _Time = time;
    }

    void ShowTime() {
      ShowTotal();
      ShowParts();
    }

    bool CanInput;

    void ShowTotal() {
      // Turns input off while the text is set, so the resulting TextChanged does not parse it
      // back.
      CanInput = false;
      textTotal.Text = Timecode.MakeTime(_Time);
      CanInput = true;
    }

    void ShowParts() {
      spinHours.Value = Time.Hours;
      spinMinutes.Value = Time.Minutes;
      spinSeconds.Value = Time.Seconds;
      // Converts milliseconds to frames with integer division, so any part of a frame is dropped.
      spinFrames.Value = Time.Milliseconds
        * Timecode.TimeRate / 1000;
    }

    private void textTotal_TextChanged(object sender,
      TextChangedEventArgs e) {
      // Each keystroke updates the stored time and the spinners but not the text itself, so typing
      // is not disturbed. The text is reformatted when the box loses focus.
      if (!CanInput) return;
      SetTime(Timecode.ScanTime(textTotal.Text));
      ShowParts();
    }

    private void textTotal_LostFocus(object sender,
      RoutedEventArgs e) {
      ShowTotal();
    }

    private void spinHours_ValueInput(int obj) {
      SetTime(new TimeSpan(0, obj.Limit(0, 23), Time.Minutes, Time.Seconds, Time.Milliseconds));
      ShowTime();
    }

    private void spinHours_ValueDelta(int obj) {
      SetTime(Time + TimeSpan.FromHours(obj));
      ShowTime();
    }

    private void spinMinutes_ValueInput(int obj) {
      SetTime(new TimeSpan(0, Time.Hours, obj.Limit(0, 59), Time.Seconds, Time.Milliseconds));
      ShowTime();
    }

    private void spinMinutes_ValueDelta(int obj) {
      SetTime(Time + TimeSpan.FromMinutes(obj));
      ShowTime();
    }

    private void spinSeconds_ValueInput(int obj) {
      SetTime(new TimeSpan(0, Time.Hours, Time.Minutes, obj.Limit(0, 59), Time.Milliseconds));
      ShowTime();
    }

    private void spinSeconds_ValueDelta(int obj) {
      SetTime(Time + TimeSpan.FromSeconds(obj));
      ShowTime();
    }

    private void spinFrames_ValueInput(int obj) {
      SetTime(new TimeSpan(0, Time.Hours, Time.Minutes, Time.Seconds,
        obj.Limit(0, Timecode.TimeRate - 1) * 1000 / Timecode.TimeRate));
      ShowTime();
    }

    private void spinFrames_ValueDelta(int obj) {
      SetTime(Time + TimeSpan.FromMilliseconds(obj * 1000 / Timecode.TimeRate));
      ShowTime();
    }

  }
}
