/*
 * Log pane: Log adds a timestamped line to the pane and writes the same text through
 * DorleBex.Instance.Log under "Program"/"Log". LogOnly writes that log entry without touching the
 * pane. Init passes the application title to DorleBex.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;
using DrateBex;

namespace GalbeTo
{
  public partial class LogView : UserControl
  {
    public static TransString TypeTitle = @"#Log pane";
    public static ViewSaveInfo<LogView> Info = new ViewSaveInfo<LogView>(null, MainWindow.Info) { PositionPane = "Right" };

    public LogView()
    {
      InitializeComponent();
    }

    public void LogText(TransString text)
    {
      TextBlock block = new TextBlock() { Margin = new Thickness(2) };
      // The text is the time in seconds, two spaces, then the message. The same string goes to
      // both the pane and the log, so the two match.
      TransString str = TSM.New + DateTime.Now.SecString() + "  " + text;
      DorleBex.Instance.Log("Program", "Log", str);
      block.Trans().Text = str;
      listPanel.Items.Add(block);
    }

    public static void Log(TransString text)
    {
      Info.Instance.LogText(text);
    }

    public static void LogOnly(TransString text)
    {
      TransString str = TSM.New + DateTime.Now.SecString() + "  " + text;
      DorleBex.Instance.Log("Program", "Log", str);
    }

    public static void Init()
    {
      DorleBex.Instance.Init(AppInfo.DefaultTitle);
    }
  }
}
