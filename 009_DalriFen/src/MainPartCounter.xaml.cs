/*
 * Updates the clock, item and block counters from the player and the active run list each time
 * ShowCounters is called. The oldtest and oldblock fields remember the last test-time and
 * block-remains flags, so background and tooltips are only rewritten when a flag changes. A
 * right-click on the clock opens the test-time dialog at the pointer's screen position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using EvveVex;
using SLOnAirIcons;
using DrateBex;

namespace DalriFen
{
  /// <summary>
  /// Interaction logic for MainPartCounter.xaml
  /// </summary>
  public partial class MainPartCounter : UserControl
  {
    bool oldblock;
    bool oldtest;

    public MainPartCounter()
    {
      InitializeComponent();
    }

    static TransString mItem = "#Current item play time";
    static TransString mBlock = "#Block play time";
    static TransString mCurrent = "#Current time";
    static TransString mTest = "#Test time";

    public void ShowCounters()
    {
      var t = AirPlayer.Instance.TestTime;
      
      if(t != oldtest)
      {
        oldtest = t;
        Counter.Background = t ? Brushes.Yellow : null;
        Counter.Trans().ToolTip = t ? mTest : mCurrent;
      }

      Counter.Value = AirPlayer.Instance.CurrentTime.TimeOfDay;
      AirItemList m = AirListManager.Instance.ActiveRun;

      bool rem = Settings.Instance.Time.ShowBlockRemains;

      if (rem != oldblock)
      {
        counterItem.Trans().ToolTip = rem ? mBlock : mItem;
        oldblock = rem;
      }

      // In block-remains mode the item counter shows block progress; otherwise it shows the last
      // take's progress.
      if (rem)
      {
        counterItem.Counter.Value = m.BlockProgress;
        counterItem.Bar.SetDuration(m.BlockProgress, m.BlockDuration);
      }
      else
      {
        AirPlayItem p = AirPlayer.Instance.LastTake;
        // With no last take, or one that is not playing, the counter shows zero against a nominal
        // one-second total, leaving an empty bar.
        if (p == null || !p.Play())
        {
          counterItem.Counter.Value = TimeSpan.Zero;
          counterItem.Bar.SetDuration(TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }
        else
        {
          counterItem.Counter.Value = p.Progress;
          counterItem.Bar.SetDuration(p.Progress, p.Duration);
        }
      }

      counterBlock.Counter.Value = m.BlockRemains;
      counterBlock.Bar.SetDuration(m.BlockProgress, m.BlockDuration);
    }

    private void Counter_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Adds the control's screen origin to the click offset inside it: origin (100, 200) plus
      // offset (30, 5) places the dialog at (130, 205).
      var wp = Screen.Position(this);
      var cp = e.GetPosition(this);
      TestTimeDialog.Call(new Point(wp.X + cp.X, wp.Y + cp.Y));
    }
  }
}
