// Stand-in for a GPI line object of the GPI server (what CreateGPIByIndex / CreateGPIByName give):
// the line's level is the file <SLGPI_DIR>/<line name> (default folder <temp>/SLGPI), "1" up,
// anything else or no file down. An input reads the level when its counters are asked for
// (GetStats): each change since the last reading counts as a rising or falling edge, timed at the
// file's last write in Environment.TickCount milliseconds, and sets the edge's named event. An
// output keeps the state set and writes it to its file.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SLGPISERVERDLib
{
	public partial class SLGPILine : ISLInputGPI, SLGPI, ISLInputGPITime, ISLOutputGPI, IDisposable
	{
		public static string Folder => Environment.GetEnvironmentVariable("SLGPI_DIR") ?? Path.Combine(Path.GetTempPath(), "SLGPI");

		readonly string file;
		readonly string upName, downName;
		readonly EventWaitHandle upEvent, downEvent;
		int level, countUp, countDown, state;
		uint timeUp, timeDown;

		public SLGPILine(string name)
		{
			file = Path.Combine(Folder, name);
			upName = "SLGPI." + name + ".Up";
			downName = "SLGPI." + name + ".Down";
			upEvent = new EventWaitHandle(false, EventResetMode.AutoReset, upName);
			downEvent = new EventWaitHandle(false, EventResetMode.AutoReset, downName);
			level = ReadLevel() ?? 0;
		}

		/// <summary>The level in the file: null while it is being written (empty).</summary>
		int? ReadLevel()
		{
			if (!File.Exists(file))
				return 0;
			string text = File.ReadAllText(file).Trim();
			return text.Length == 0 ? (int?)null : text == "1" ? 1 : 0;
		}

		public void GetEventsNames(out string pUpEventName, out string pDownEventName)
		{
			pUpEventName = upName;
			pDownEventName = downName;
		}

		public void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp)
		{
			int? now = ReadLevel();
			if (now != null && now != level)
			{
				level = now.Value;
				double age = Math.Max(0, (DateTime.UtcNow - File.GetLastWriteTimeUtc(file)).TotalMilliseconds);
				uint time = unchecked((uint)Environment.TickCount - (uint)age);
				if (level == 1) { countUp++; timeUp = time; upEvent.Set(); }
				else { countDown++; timeDown = time; downEvent.Set(); }
			}
			pCountUp = countUp;
			pCountDown = countDown;
			pCurrentStateUp = level;
		}

		void SLGPI.GetStats(ref int pCountUp, ref int pCountDown, ref int pCurrentStateUp)
		{
			GetStats(out pCountUp, out pCountDown, out pCurrentStateUp);
		}

		public void GetLastChangeTime(out uint pTimeInMsUp, out uint pTimeInMsDown)
		{
			pTimeInMsUp = timeUp;
			pTimeInMsDown = timeDown;
		}

		public void GetState(out int pIsStateUp)
		{
			pIsStateUp = state;
		}

		/// <summary>Up for TimeInterval milliseconds, then down.</summary>
		public void PulseState(int TimeInterval)
		{
			SetState(1);
			Task.Delay(TimeInterval).ContinueWith(t => SetState(0));
		}

		public void SetState(int StateUp)
		{
			state = StateUp != 0 ? 1 : 0;
			Directory.CreateDirectory(Folder);
			File.WriteAllText(file, state.ToString());
		}

		public void Dispose()
		{
			upEvent.Dispose();
			downEvent.Dispose();
		}
	}
}
