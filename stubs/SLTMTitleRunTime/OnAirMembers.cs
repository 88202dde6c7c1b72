// Stand-in, for 009 (DalriFen): the members of the title runtime stand-in that the playout
// controller calls on a title object: its stop at a time, its task file and mask, the properties
// dialog, the background notices a title may ask for, and the preload of the next task (checked
// and held, then started in place of the current one).
using System;
using System.Runtime.InteropServices;

namespace SLTMTitleRunTime
{
	public partial interface ISLTMTitleRunTime4
	{
		string Name { get; }
		string TaskFileName { get; }
		string TaskFileMask { get; }
		void Stop(double stopTime, double transition);
	}

	public interface ISLTMTitleObjectProperties2
	{
		void ShowDialog(int hwndParent);
	}

	public interface ISLTMTitleBackGroundNotify
	{
		int NeedNotify();
		void OnBackGroundNotify(string notice);
	}

	public interface ISLTMTitleBackGroundNotify2
	{
		int NeedNotify(out string name, out string value);
		void OnBackGroundNotify(string notice);
	}

	public interface ISLTMTitleRunTimePreload
	{
		int CanPreload { get; }
		/// <summary>0 none, 1 busy, 2 ready, 3 starting, 4 playing, 5 error.</summary>
		int PreloadStatus { get; }
		double PreloadedDuration { get; }
		void PreloadTask(string task, double markIn, double markOut);
		void StartPreloaded(double startTime, double transition);
	}

	public partial class SLTitleRunTime : ISLTMTitleObjectProperties2, ISLTMTitleBackGroundNotify2, ISLTMTitleRunTimePreload
	{
		string preloaded;
		double preloadedLength;
		int preloadStatus;

		public string TaskFileName => Task ?? "";
		public string TaskFileMask => "All files (*.*)|*.*";
		/// <summary>The last background notice handed to the object.</summary>
		public string LastNotice { get; private set; }

		/// <summary>The object plays on until the stop time (the end of the transition) on the board clock.</summary>
		public void Stop(double stopTime, double transition)
		{
			if (Status == SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing)
				stopAt = stopTime;
		}

		/// <summary>An object has no properties of its own here: nothing to show.</summary>
		public void ShowDialog(int hwndParent) { }

		/// <summary>No title asks for notices here.</summary>
		public int NeedNotify(out string name, out string value)
		{
			name = value = null;
			return 0;
		}

		public void OnBackGroundNotify(string notice) => LastNotice = notice;

		public int CanPreload => 1;
		public int PreloadStatus => preloadStatus;
		public double PreloadedDuration => preloadedLength;

		/// <summary>The task's media must be there; its length is that between the marks.</summary>
		public void PreloadTask(string task, double markIn, double markOut)
		{
			if (string.IsNullOrEmpty(task) || !System.IO.File.Exists(task))
			{
				preloadStatus = 5;
				throw new COMException("Task not found: " + task, unchecked((int)0x80070002));
			}
			preloaded = task;
			preloadedLength = Math.Max(0, markOut - markIn);
			preloadStatus = 2;
		}

		public void StartPreloaded(double startTime, double transition)
		{
			if (preloadStatus != 2)
				throw new COMException("Nothing preloaded", unchecked((int)0x8000FFFF));
			LoadTask(preloaded);
			Start(startTime, preloadedLength);
			preloadStatus = 0;
		}
	}
}
