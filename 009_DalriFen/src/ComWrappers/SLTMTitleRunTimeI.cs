/*
 * Wraps the title engine's run-time interfaces so that each getter and method goes through the
 * base class's Get, Call or Do, with a tag naming the engine member and, where one is given, the
 * task as the call's parameter. Most members pass values straight through. Some translate them:
 * engine states become object states, integer answers become bools, and milliseconds become
 * seconds.
 */
using System;
using SLTMTitleRunTime;
using EMediaPresent = SLTitleRunTimeInterfaces.EMediaPresent;

namespace DalriFen.ComWrappers
{
	public class Com_ISLTMTitleRunTimeMgr : Com_Engine<ISLTMTitleRunTimeMgr>
	{
		public Com_ISLTMTitleRunTimeMgr(object obj) : base("ISLTMTitleRunTimeMgr", obj) { }
		public int NumObjects => Get(c => c.NumObjects, "get_NumObjects");
		public object GetRunTimeInterface(int index) => Get(c => c.GetRunTimeInterface(index), "GetRunTimeInterface");
		public void Uninit() => Call(c => c.Uninit(), "Uninit");
	}

	public class Com_ISLTMTitleRunTimeMgr4 : Com_Engine<ISLTMTitleRunTimeMgr4>
	{
		public Com_ISLTMTitleRunTimeMgr4(object obj) : base("ISLTMTitleRunTimeMgr4", obj) { }
		/// <summary>
		/// The ref Guid is copied into a local and back, since a lambda cannot capture a ref
		/// parameter; whatever the engine writes into g reaches the caller's boardType after Do
		/// returns.
		/// </summary>
		public void Init(string project, int index, ref Guid boardType, int zIndex)
		{
			Guid g = boardType;
			Do(() => Com.Init(project, index, ref g, zIndex), "Init", project);
			boardType = g;
		}
	}

	public class Com_ISLTMTitleRunTime4 : Com_Engine<ISLTMTitleRunTime4>
	{
		public Com_ISLTMTitleRunTime4(object obj) : base("ISLTMTitleRunTime4", obj) { }

		public string Name => Get(c => c.Name, "get_Name");
		public string TaskFileName => Get(c => c.TaskFileName, "get_TaskFileName");
		public string TaskFileMask => Get(c => c.TaskFileMask, "get_TaskFileMask");
		public bool Loopped => Get(c => c.Loopped, "get_Loopped");
		public void LoadTask(string task) => Call(c => c.LoadTask(task), "LoadTask", task);
		public void Start(double start, double transition) => Call(c => c.Start(start, transition), "Start");
		public void Stop(double stop, double transition) => Call(c => c.Stop(stop, transition), "Stop");
		public void Abort(double time) => Call(c => c.Abort(time), "Abort");

		/// <summary>The engine's run state as the object's state.</summary>
		public TObjStatusEnum Status
		{
			get
			{
				// Loading, filling and playing map to preparing, starting and running; any other
				// state, including the default value Get gives back, falls to the default branch.
				switch (Get(c => c.Status, "get_Status"))
				{
					case SLTMRunTimeStatus.SLTM_ITitleRTime4_Loading: return TObjStatusEnum.Preparing;
					case SLTMRunTimeStatus.SLTM_ITitleRTime4_Filling: return TObjStatusEnum.Starting;
					case SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing: return TObjStatusEnum.Running;
					// LastError is checked after the status read, so the result is None when an
					// error is recorded and Stopped when none is.
					default: return LastError ? TObjStatusEnum.None : TObjStatusEnum.Stopped;
				}
			}
		}

		/// <summary>Engine time, time left, task length (seconds) and whether play is paused.</summary>
		public void GetPlayInfo(out double current, out double rest, out double duration, out bool paused)
		{
			// Locals stand in for the out parameters because a lambda cannot capture them. They
			// start at zero and false, which is what the caller gets if the engine does not assign
			// them.
			double c = 0, r = 0, d = 0; bool p = false;
			Do(() => Com.GetPlayInfo(out c, out r, out d, out p), "GetPlayInfo");
			current = c; rest = r; duration = d; paused = p;
		}

		/// <summary>
		/// The task's length in seconds; handler tells that a handler plays it, reason 0 that it
		/// plays in full, add the media type, media its tracks.
		/// </summary>
		public double GetTaskInfoEx(string task, out bool handler, out uint reason, out string add, out EMediaPresent media)
		{
			bool image = false; uint ms = 0; string type = null;
			SLTMTitleRunTime.EMediaPresent present = SLTMTitleRunTime.EMediaPresent.EMediaPresent_None;
			Do(() => Com.GetTaskInfoEx(task, ref image, ref ms, ref type, ref present), "GetTaskInfoEx", task);
			// handler is true exactly when no error is recorded after the info call, and reason is
			// always 0 here.
			handler = !LastError;
			reason = 0;
			add = type;
			media = EMediaPresent.None;
			// The engine's single media value becomes flags: VideoAudio sets both
			// VideoTrackPresent and AudioTracksPresent, Video or Audio sets one of them, and None
			// or any other value leaves None.
			if (present == SLTMTitleRunTime.EMediaPresent.EMediaPresent_Video || present == SLTMTitleRunTime.EMediaPresent.EMediaPresent_VideoAudio)
				media |= EMediaPresent.VideoTrackPresent;
			if (present == SLTMTitleRunTime.EMediaPresent.EMediaPresent_Audio || present == SLTMTitleRunTime.EMediaPresent.EMediaPresent_VideoAudio)
				media |= EMediaPresent.AudioTracksPresent;
			// The engine reports milliseconds, so 2500 becomes 2.5 seconds; 0 is returned if the
			// engine leaves ms unset.
			return ms / 1000.0;
		}
	}

	public class Com_ISLTMTitleObjectProperties2 : Com_Engine<ISLTMTitleObjectProperties2>
	{
		public Com_ISLTMTitleObjectProperties2(object obj) : base("ISLTMTitleObjectProperties2", obj) { }
		public void ShowDialog(int hwnd) => Call(c => c.ShowDialog(hwnd), "ShowDialog");
	}

	public class Com_ISLTMTitleBackGroundNotify : Com_Engine<ISLTMTitleBackGroundNotify>
	{
		public Com_ISLTMTitleBackGroundNotify(object obj) : base("ISLTMTitleBackGroundNotify", obj) { }
		/// <summary>
		/// The engine answers with an integer, and any nonzero value counts as true.
		/// </summary>
		public bool NeedNotify() => Get(c => c.NeedNotify(), "NeedNotify") != 0;
		public void OnBackGroundNotify(string notice) => Call(c => c.OnBackGroundNotify(notice), "OnBackGroundNotify");
	}

	public class Com_ISLTMTitleBackGroundNotify2 : Com_Engine<ISLTMTitleBackGroundNotify2>
	{
		public Com_ISLTMTitleBackGroundNotify2(object obj) : base("ISLTMTitleBackGroundNotify2", obj) { }
		public bool NeedNotify(out string name, out string value)
		{
			string n = null, v = null; int ret = 0;
			// ret, n and v are set inside the lambda, so if the engine call does not complete they
			// stay 0 and null, and the method reports false.
			Do(() => ret = Com.NeedNotify(out n, out v), "NeedNotify");
			name = n; value = v;
			return ret != 0;
		}
		public void OnBackGroundNotify(string notice) => Call(c => c.OnBackGroundNotify(notice), "OnBackGroundNotify");
	}

	public class Com_ISLTMTitleRunTimePreload : Com_Engine<ISLTMTitleRunTimePreload>
	{
		public Com_ISLTMTitleRunTimePreload(object obj) : base("ISLTMTitleRunTimePreload", obj) { }
		/// <summary>
		/// As with NeedNotify, a nonzero integer from the engine means true.
		/// </summary>
		public bool CanPreload => Get(c => c.CanPreload, "get_CanPreload") != 0;
		public int PreloadStatus => Get(c => c.PreloadStatus, "get_PreloadStatus");
		public double PreloadedDuration => Get(c => c.PreloadedDuration, "get_PreloadedDuration");
		public void PreloadTask(string task, double markIn, double markOut) => Call(c => c.PreloadTask(task, markIn, markOut), "PreloadTask", task);
		public void StartPreloaded(double start, double transition) => Call(c => c.StartPreloaded(start, transition), "StartPreloaded");
	}
}
