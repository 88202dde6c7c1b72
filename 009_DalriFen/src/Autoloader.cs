using System;
using System.IO;
using Common;
using EvveVex;

namespace DalriFen
{
	/// <summary>
	/// Autoload of the schedules of the coming days: the schedule of a day is the file named by its
	/// date (yyyy-MM-dd, then the suffix, .airx) in the autoload folder. It is loaded into the
	/// schedule that is not running the preload time before the day starts, and that schedule
	/// takes over at once or the set seconds before the day starts.
	/// </summary>
	public class Autoloader
	{
		public static readonly Autoloader Instance = new Autoloader();
		static SetsAutoloader Sets => Settings.Instance.Autoloader;
		static TransString mNoFile = "#mAutoloadNoFile#Autoload: no schedule {0}";

		/// <summary>The day whose schedule is loaded, and whether it has taken over.</summary>
		public DateTime LoadedDay = DateTime.MinValue;
		public bool Switched = true;
		DateTime MissingDay = DateTime.MinValue;

		TimeSpan Preload => TimeSpan.FromHours(Sets.PreloadHours.Val) + TimeSpan.FromMinutes(Sets.PreloadMinutes.Val);

		public string Suffix
		{
			get
			{
				switch (Sets.Suffix.Val)
				{
					case SetsAutoloader.SuffixEnum.Configuration: return Settings.Instance.Configuration.Name.Str;
					case SetsAutoloader.SuffixEnum.Custom: return Sets.CustomSuffix.Str;
					default: return null;
				}
			}
		}

		/// <summary>The schedule file of a day.</summary>
		public string FileOf(DateTime day) => Path.Combine(Sets.Folder.Str ?? "", day.ToString("yyyy-MM-dd") + Suffix + ".airx");

		/// <summary>The day whose schedule is due to be loaded at that time.</summary>
		public DateTime DayToLoad(DateTime now) => (now + Preload).Date;

		/// <summary>Loads or switches where it is due; true where it did.</summary>
		public bool Tick()
		{
			if (!Sets.Enable.Val || Sets.Folder.Str.IsEmpty()) return false;
			DateTime now = AirPlayer.Instance.CurrentTime.DateTime;
			DateTime day = DayToLoad(now);
			if (day > LoadedDay && day > now.Date && day != MissingDay)
			{
				string file = FileOf(day);
				if (!File.Exists(file))
				{
					MissingDay = day;
					Log.MessTimeCurrent(mNoFile.Format(file).Default);
					return false;
				}
				var man = AirListManager.Instance;
				bool second = man.RunIndex == 0;
				AirCommands.Instance.Command("Autoloader", SM.New + "Shedule.ReadFromFile" - second.ToInt() - file, true);
				LoadedDay = day;
				Switched = false;
				return true;
			}
			if (!Switched && (Sets.SwitchImmediately.Val || now >= LoadedDay - TimeSpan.FromSeconds(Sets.PreswitchSeconds.Val)))
			{
				Switched = true;
				AirListManager.Instance.SwitchActiveRun(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// After a restore from the time restored to the current time: a day that was already
		/// loaded then is not loaded again, and its switch is not made again.
		/// </summary>
		public void CheckRestore(DateTime current, DateTime restored)
		{
			if (!Sets.Enable.Val) return;
			DateTime day = DayToLoad(restored);
			if (day > restored.Date && day > LoadedDay)
			{
				LoadedDay = day;
				Switched = current >= day - TimeSpan.FromSeconds(Sets.PreswitchSeconds.Val);
			}
		}
	}
}
