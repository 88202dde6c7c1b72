using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using EvveVex;
using DrateBex.ComWrappers;
using DalriFen.ComWrappers;
using SLTitleRunTimeInterfaces;
using SLTMPlaybackLib;

namespace DalriFen
{
	/// <summary>
	/// The output devices of this machine: the playout boards, grouped under the manager that
	/// drives them. The order of Managers and of each one's Targets is that of the device combos.
	/// </summary>
	public class SLTitleTargets
	{
		public static readonly SLTitleTargets Instance = new SLTitleTargets();

		public class Target
		{
			public string Name;
			public string UserName;
			public int Index;
			/// <summary>A title-only target, that has no background player.</summary>
			public bool IsTT;
			public VideoPlayerBoard Board;
		}

		public class Mgr
		{
			public int Id;
			public string Name;
			public string UserName;
			/// <summary>Why the manager can't be used; null while it can.</summary>
			public string Status;
			public List<Target> Targets = new List<Target>();
			/// <summary>The FD300 boards, whose inputs have no settings to reset.</summary>
			public bool IsFD300 => Name.IsFD300();
		}

		public List<Mgr> Managers = new List<Mgr>();

		public SLTitleTargets()
		{
			var mgr = new Mgr { Id = 1, Name = "SLTM", UserName = "Playout boards" };
			foreach (var b in SLTMEnumVideoPlayer4TEClass.Boards)
				mgr.Targets.Add(new Target { Name = b.RegName, UserName = b.Name, Index = b.Index, Board = b });
			Managers.Add(mgr);
		}

		public Mgr GetMgr(int index) => index >= 0 && index < Managers.Count ? Managers[index] : null;

		public Target GetTarget(int mgr, int index)
		{
			var m = GetMgr(mgr);
			return m != null && index >= 0 && index < m.Targets.Count ? m.Targets[index] : null;
		}
	}

	public static class SLTitleTargetsExtensions
	{
		/// <summary>The category names the FD300 boards.</summary>
		public static bool IsFD300(this string category) => category.EqualsNoCase("FD300");
	}

	/// <summary>The output level of a title engine's target.</summary>
	public class SLTitleTargetLevel : Com_Engine<ISLTitleTargetLevel>
	{
		public SLTitleTargetLevel(object obj) : base("SLTitleTargetLevel", obj) { }
		public int GetLevel() => Valid ? Get(c => c.GetLevel(), "GetLevel") : -96;
		public void Close() => ComClose();
	}

	/// <summary>
	/// The output device the player works on: its manager and target, the title engine opened on
	/// it with the engine's clock, the output parameters, and the engine's registration.
	/// </summary>
	public class SLWorkTarget
	{
		public SLTitleTargets.Mgr Mgr;
		public int MgrIndex = -1;
		public SLTitleTargets.Target Target;
		public int TargetIndex => Mgr == null || Target == null ? -1 : Mgr.Targets.IndexOf(Target);
		public object Engine;
		public Com_Engine<ISLTitleEngineRegistration> EngineTarget;
		Com_Engine<ISLTitleEngineTime> Time;
		public TargetParams Params;
		public string ErrText;
		/// <summary>The device gives the time itself (a time code input); not so here.</summary>
		public bool IsTimeSource => false;

		DateTimeOffset AnchorTime = DateTimeOffset.Now;
		double AnchorEngine;

		static TransString mNoCategory = "#mNoCategory#Device category '{0}' not found";
		static TransString mNoDevice = "#mNoDevice#Device '{0}' not found";
		static TransString mRegFailed = "#mRegFailed#The device is not registered";
		static TransString mWillUnavailable = "#mWillUnavailable#The device registration has expired: the device will be unavailable in {0} hours";
		static TransString mExpiresDays = "#mExpiresDays#The device registration expires in {0} days";
		static TransString mExpiresHours = "#mExpiresHours#The device registration expires in {0} hours";

		/// <summary>Finds the manager (by name; none: the first) and in it the target (by name, else by user name; none: the first).</summary>
		public bool Search(string category, string device, string username, bool report)
		{
			var all = SLTitleTargets.Instance.Managers;
			MgrIndex = category == null ? (all.Count > 0 ? 0 : -1) : all.FindIndex(m => m.Name.EqualsNoCase(category));
			Mgr = MgrIndex < 0 ? null : all[MgrIndex];
			Target = null;
			if (Mgr == null)
			{
				ErrText = mNoCategory.Format(category);
				return false;
			}
			if (Mgr.Status != null)
			{
				ErrText = Mgr.Status;
				return false;
			}
			Target = device == null && username == null ? Mgr.Targets.FirstOrDefault()
				: Mgr.Targets.Find(t => t.Name.EqualsNoCase(device)) ?? Mgr.Targets.Find(t => t.UserName.EqualsNoCase(username));
			ErrText = Target == null ? (string)mNoDevice.Format(username ?? device) : null;
			if (Target == null && report) Notify(ErrText);
			return Target != null;
		}

		public bool Open(string category, string device, string username, bool fore, bool report)
		{
			Close();
			if (!Search(category, device, username, report)) return false;
			Engine = new SLTitleEngine(Target.Index);
			EngineTarget = new Com_Engine<ISLTitleEngineRegistration>("SLTitleEngine", Engine);
			Time = new Com_Engine<ISLTitleEngineTime>("SLTitleEngineTime", Engine);
			Params = new TargetParams { Width = Target.Board.Width, Height = Target.Board.Height, FrameRate = 25, AspectX = 4, AspectY = 3 };
			SetAnchorTime(DateTimeOffset.Now, Environment.TickCount);
			return true;
		}

		public void Close()
		{
			EngineTarget?.ComClose();
			Time?.ComClose();
			EngineTarget = null;
			Time = null;
			Engine = null;
		}

		public void ReportError(IErrInfo err)
		{
			ErrText = err.ErrorReport();
			Notify(ErrText);
		}

		static void Notify(string text) => NotifyWindow.Error(text);

		/// <summary>The engine clock, seconds.</summary>
		public double EngineTime
		{
			get
			{
				double t = 0;
				Time?.Do(() => t = ((ISLTitleEngineTime)Engine).EngineTime, "get_EngineTime");
				return t;
			}
		}

		public double GetEngineDelay() => Engine is ISLTitleEngineTime t ? t.EngineDelay : 0;

		/// <summary>Pairs a time with the engine clock, so times convert to engine seconds.</summary>
		public void SetAnchorTime(DateTimeOffset time, int ticks)
		{
			AnchorTime = time;
			AnchorEngine = EngineTime;
		}

		public double EngineFromTime(DateTimeOffset time) => AnchorEngine + (time - AnchorTime).TotalSeconds;

		public void GetSourceTime(out DateTimeOffset time, out int ticks)
		{
			ticks = Environment.TickCount;
			time = DateTimeOffset.Now;
		}

		/// <summary>
		/// Asks the engine for its registration: failed where it is not registered (the text is
		/// in ErrText); the result tells that the registration has expired.
		/// </summary>
		public bool RegistrationFailed(ref bool failed)
		{
			if (EngineTarget == null) { failed = true; ErrText = RegistrationFailedText(); return false; }
			int expired = 0, ret = 0;
			if (!EngineTarget.Do(() => ret = ((ISLTitleEngineRegistration)Engine).RegistrationFailed(out expired), "RegistrationFailed"))
				ret = 1;
			failed = ret != 0;
			if (failed) ErrText = RegistrationFailedText();
			return expired != 0;
		}

		public bool RegistrationExpires(out int days, out int hours)
		{
			int d = 0, h = 0, ret = 0;
			EngineTarget?.Do(() => ret = ((ISLTitleEngineRegistration)Engine).RegistrationExpires(out d, out h), "RegistrationExpires");
			days = d;
			hours = h;
			return ret != 0;
		}

		public TransString RegistrationFailedText() => mRegFailed;
		public TransString DeviceWillUnavailableText(int hours) => mWillUnavailable.Format(hours);
		public TransString RegistrationExpiresDaysText(int days) => mExpiresDays.Format(days);
		public TransString RegistrationExpiresHoursText(int hours) => mExpiresHours.Format(hours);
	}
}
