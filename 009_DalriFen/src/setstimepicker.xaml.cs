/*
 * Text box plus edit button for a TimeSpan; the Time setter rewrites the box through
 * Timecode.MakeTime. Typed text is parsed on lost focus, while the edit button changes _Time by
 * reference. Both paths then reformat the box and raise TimeChanged.
 */
using System;
using Common;

namespace DalriFen
{
  public partial class TimePicker
  {
    public TimePicker()
    {
      InitializeComponent();
    }

    TimeSpan _Time;
    public TimeSpan Time
    {
      get { return _Time; }
      set { _Time = value; ShowTime(); }
    }
    public event Action TimeChanged;

    void ShowTime()
    {
      textBox.Text = Timecode.MakeTime(_Time, 0);
    }

    void textBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
    {
      // Raises TimeChanged on every focus loss, whether or not the value differs.
      Time = Timecode.ScanTime(textBox.Text, 0);
      if (TimeChanged != null) TimeChanged();
    }

    void buttonEdit_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // The editor writes the backing field by ref, bypassing the setter, so ShowTime has to be
      // called here.
      if (! TimeEdit.Edit(textBox, ref _Time)) return;
      ShowTime();
      if (TimeChanged != null) TimeChanged();
    }
  }
}
