// Stand-in, for 014 (FDPlayer4VJ): the members of the title runtime stand-in that a clip player
// calls: the manager's Init on a board, its audio level and warning switch, and each title
// object's task info, looping and play position. Nothing is decoded or played out: a task's
// length comes from its mark-in/mark-out, and the play position runs on the board clock from the
// start time Start gave, so an object without marks plays until it is stopped or aborted. The
// board clock runs from the first title object made; the engine stand-in reads the same clock.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SLTMTitleRunTime
{
	public enum EMediaPresent
	{
		EMediaPresent_None,
		EMediaPresent_Video,
		EMediaPresent_Audio,
		EMediaPresent_VideoAudio
	}

	public partial interface ISLTMTitleRunTimeMgr4
	{
		/// <summary>Loads the project and binds it to the board of that type and video player index.</summary>
		void Init(string projectFile, int vpIndex, ref Guid boardType, int zIndex);
	}

	public interface ISLTMWarnings
	{
		void SuppressWarningBoxes(bool suppress, bool log);
	}

	public interface ISLTMTitleAudio
	{
		/// <summary>Output level in dB.</summary>
		double Volume { get; set; }
		bool Mute { get; set; }
	}

	public partial interface ISLTMTitleRunTime4
	{
		bool Loopped { get; set; }
		void GetTaskInfoEx(string task, ref bool isImage, ref uint duration, ref string movieType, ref EMediaPresent mediaPresent);
		void GetPlayInfo(out double boardTime, out double duration, out double endTime, out bool paused);
	}

	public partial class SLTitleProjectMgr : ISLTMWarnings, ISLTMTitleAudio
	{
		public int VideoPlayerIndex { get; private set; }
		public Guid BoardType { get; private set; }
		public int ZIndex { get; private set; }
		public bool WarningBoxesSuppressed { get; private set; }
		public double Volume { get; set; }
		public bool Mute { get; set; }

		public void Init(string projectFile, int vpIndex, ref Guid boardType, int zIndex)
		{
			Init2(projectFile, null, 0);
			VideoPlayerIndex = vpIndex;
			BoardType = boardType;
			ZIndex = zIndex;
		}

		public void SuppressWarningBoxes(bool suppress, bool log)
		{
			WarningBoxesSuppressed = suppress;
		}
	}

	public partial class SLTitleRunTime
	{
		static readonly Regex Marks = new Regex(@"^\s*markin:(\S+)\s+markout:(\S+)\s+(.*)$");
		static readonly Stopwatch Board = Stopwatch.StartNew();

		/// <summary>The board clock, seconds.</summary>
		public static double Clock => Board.Elapsed.TotalSeconds;

		public bool Loopped { get; set; }

		/// <summary>The task is "[markin:IN markout:OUT ]file"; IN and OUT are seconds.</summary>
		static double TaskLength(string task, out string file)
		{
			file = task ?? "";
			Match m = Marks.Match(file);
			if (!m.Success)
				return 0;
			file = m.Groups[3].Value;
			return double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
		}

		/// <summary>Duration in milliseconds (0 when unknown); the type is the file's extension.</summary>
		public void GetTaskInfoEx(string task, ref bool isImage, ref uint duration, ref string movieType, ref EMediaPresent mediaPresent)
		{
			string file;
			duration = (uint)Math.Max(0, Math.Round(TaskLength(task, out file) * 1000));
			movieType = System.IO.Path.GetExtension(file).TrimStart('.').ToUpperInvariant();
			isImage = false;
			mediaPresent = EMediaPresent.EMediaPresent_None;
		}

		/// <summary>
		/// boardTime: the board clock, seconds; duration: what is left of the task; endTime: the
		/// task's length. A task that is not looped goes back to Arm once its length has passed.
		/// </summary>
		public void GetPlayInfo(out double boardTime, out double duration, out double endTime, out bool paused)
		{
			string file;
			endTime = TaskLength(Task, out file);
			paused = false;
			boardTime = Clock;
			if (Status != SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing)
			{
				duration = 0;
				return;
			}
			double played = Math.Max(0, boardTime - playStart);
			double position = endTime > 0 && Loopped ? played % endTime : played;
			duration = Math.Max(0, endTime - position);
			if (endTime > 0 && !Loopped && played >= endTime)
				Abort(0);
		}
	}
}
