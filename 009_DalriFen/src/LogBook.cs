using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common;
using EvveVex;

namespace DalriFen
{
	/// <summary>
	/// The logbook (what the player did, one line each, with its time) and the playback report
	/// (one XML element per item played), each kept in a daily file in its folder.
	/// </summary>
	public static class Log
	{
		public static readonly LogFile File = new LogFile { Limit = 1000, Notify = TransNotify.Window };
		public static readonly LogFile ReportFile = new LogFile { Limit = 100, Notify = TransNotify.Window };
		static SetsLog Sets => Settings.Instance.Log;

		/// <summary>Opens the log files and the sender to the log service, which the players log through.</summary>
		public static void Init()
		{
			LogWindow.SetFiles();
			DrateBex.DorleBex.Instance.Init(AppInfo.DefaultTitle);
		}

		public static void Mess(string s)
		{
			lock (File) File.Write(s);
			Trace.WriteLine(s);
		}

		public static void MessTime(DateTimeOffset time, string s) => Mess(time.MsString() + "  " + s);

		/// <summary>Logged at the player's time, read now.</summary>
		public static void MessTimeGet(string s) => MessTime(AirPlayer.Instance.GetTime(false), s);

		/// <summary>Logged at the player's current time.</summary>
		public static void MessTimeCurrent(string s) => MessTime(AirPlayer.Instance.CurrentTime, s);

		public static void Report(string s)
		{
			lock (ReportFile) ReportFile.Write(s);
		}

		public static void DebugInfo(string s)
		{
			if (Sets.EnDebugInfo.Val) MessTimeCurrent(s);
		}

		public static void Save()
		{
			lock (File) File.Save(false);
			lock (ReportFile) ReportFile.Save(false);
		}
	}

	/// <summary>The logbook window: the last lines of the logbook; it also sets where the files go.</summary>
	public class LogWindow : Window
	{
		public static WindowSaveInfo<LogWindow> Info = new WindowSaveInfo<LogWindow>();
		static SetsLog Sets => Settings.Instance.Log;
		static TransString mTitle = "#Logbook";

		readonly TextBox Text = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, FontFamily = new System.Windows.Media.FontFamily("Consolas") };
		readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

		public LogWindow()
		{
			Title = mTitle;
			Width = 700;
			Height = 400;
			Content = Text;
			Timer.Tick += (s, e) => Fill();
			Loaded += (s, e) => { Fill(); Timer.Start(); };
			Closed += (s, e) => Timer.Stop();
		}

		void Fill()
		{
			string[] lines;
			lock (Log.File) lines = Log.File.LastStrings.ToArray();
			Text.Text = string.Join(Environment.NewLine, lines);
			Text.ScrollToEnd();
		}

		public static void SetFiles()
		{
			SetLogFile();
			SetReportFile();
		}

		public static void SetLogFile()
		{
			var f = Log.File;
			f.IsEnabled = Sets.EnLog.Val;
			f.FallbackFolder = AppWork.SaveFolder;
			f.SetName(Sets.GetLogFolder() + "\\Logbook.txt");
			Sets.ActualLogFolder.Str = f.Pi.Directory;
		}

		public static void SetReportFile()
		{
			var f = Log.ReportFile;
			f.IsEnabled = Sets.EnReport.Val;
			f.FallbackFolder = AppWork.SaveFolder;
			f.SetName(Sets.GetReportFolder() + "\\Report.xml");
			Sets.ActualReportFolder.Str = f.Pi.Directory;
		}

		public static void Save() => Log.Save();

		public static void Shutdown()
		{
			Log.Save();
			Info.Instance?.Close();
		}
	}
}
