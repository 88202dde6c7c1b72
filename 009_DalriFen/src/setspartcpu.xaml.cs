/*
 * Shows one checkbox per CPU, greys out CPUs outside the system mask and ticks those in the
 * current affinity. A click applies the ticked mask to CPUAffinity.Actual, saves
 * CPUAffinity.Stored into settings, then reads Actual back so the ticks match the mask that took
 * effect.
 */
using System; // for eventargs
using System.Windows; // for routed event
using DrateBex; // for checklist, cpuaffinity
using Common; // for SM

namespace DalriFen
{
  public partial class SetsPartCpu
  {
    public SetsPartCpu()
    {
      InitializeComponent();
      // prepare priority manually
      comboPriority.SelectedIndex = 1;
      comboPriority.IsEnabled = false;
      // prepare cpu list
      listCpu.CheckCount = CPUAffinity.CPUCount;
      // Labels are 1-based: index 0 is shown as "CPU1", index 3 as "CPU4".
      for (int z=0 ; z < CPUAffinity.CPUCount ; z++) 
        listCpu.List[z].Content = (string)(SM.New + "CPU" + (z+1));
      Show();
    }

    static SetsCPU Sets = Settings.Instance.CPU;

    public void Show()
    {
      listCpu.IsEnabledMask = CPUAffinity.SysMask;
      listCpu.CheckMask = CPUAffinity.Actual;
    }


    private void listCpu_AnyClick(object sender, EventArgs e)
    {
      CPUAffinity.Actual = listCpu.CheckMask;
      Sets.Affinity.Val = CPUAffinity.Stored;
      // Reading Actual back shows the affinity as applied, not simply as clicked.
      listCpu.CheckMask = CPUAffinity.Actual;
    }
  }
}
