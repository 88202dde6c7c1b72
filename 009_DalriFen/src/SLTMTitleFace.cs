using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using EvveVex;
using DrateBex.ComWrappers;
using DalriFen.ComWrappers;
using SLTMTitleRunTime;
using NV = System.Collections.Generic.List<DalriFen.NameValueParam>;

namespace DalriFen
{
	/// <summary>
	/// The title engine's project: its title objects, the logotype (slot 0) and the eight title
	/// slots the settings name (1..8, each with the slot that follows it when its task ends), and
	/// the calls the player makes on them by slot, by name or by a group of braced names.
	/// </summary>
	public class SLTMTitleFace
	{
		public static readonly SLTMTitleFace Instance = new SLTMTitleFace();

		static readonly DateTimeOffset NoStop = DateTimeOffset.MaxValue.AddDays(-1);

		/// <summary>
		/// The face's own calls run through Error's Do: it is valid from the start, as a wrapper
		/// whose object is there, and stays valid when it takes a failed call's report.
		/// </summary>
		public class FaceError : ErrInfo
		{
			public FaceError() : base("SLTMTitleFace") { _Valid = true; }
			public new void From(ErrInfo other) { base.From(other); _Valid = true; }
		}

		public FaceError Error = new FaceError();
		public List<TObjFace> Objects = new List<TObjFace>();
		public TObjFace[] Def = new TObjFace[9];
		readonly int[] Next = new int[9];
		public bool Connected;
		public bool ManagerFailed;
		/// <summary>Engine time of the last tick, seconds.</summary>
		public double LastTime;
		public event Action<TObjFace> ObjectChanged;

		public object Manager { get; private set; }
		Com_ISLTMTitleRunTimeMgr Mgr;

		/// <summary>Creates the project manager; true while it is there.</summary>
		public bool Init()
		{
			if (Connected) return true;
			Connected = Error.Do(() => Manager = SLTitleProjectMgrCreator.Create(SLTitleProjectMgrCreator.ProjectMgrClassId), "Create project manager");
			if (Connected) Mgr = new Com_ISLTMTitleRunTimeMgr(Manager);
			return Connected;
		}

		public void Close()
		{
			foreach (var obj in Objects) obj.Close();
			Objects.Clear();
			Array.Clear(Def, 0, Def.Length);
			Mgr?.Uninit();
			Mgr = null;
			Manager = null;
			Connected = false;
		}

		/// <summary>Loads the title project on the target's board; logo names the logotype object.</summary>
		public bool SetProject(string file, string logo, SLWorkTarget target, int zorder)
		{
			if (!Init()) return false;
			foreach (var obj in Objects) obj.Close();
			Objects.Clear();
			Array.Clear(Def, 0, Def.Length);
			if (file.IsEmpty() || target.Target == null) return true;
			var init = new TInit
			{
				QInit = new Com_ISLTMTitleRunTimeMgr4(Manager),
				Project = file,
				TIndex = target.Target.Index,
				TGuid = target.Target.Board.Type,
				Offset = zorder,
			};
			init.Call();
			return TakeObjects(init.QInit, logo);
		}

		/// <summary>
		/// Takes the objects of the project the manager has loaded: the logotype in slot 0 and the
		/// first eight other objects, in file order, in slots 1..8; with auto-assign off,
		/// TitleObjectsChanged puts the settings' names in their place.
		/// </summary>
		public bool TakeObjects(Com_ISLTMTitleRunTimeMgr4 loaded, string logo)
		{
			if (loaded.LastError) { Error.From(loaded); return false; }
			int n = Mgr.NumObjects;
			for (int i = 0; i < n; i++)
				Objects.Add(new TObjFace(Mgr, i) { SettedStop = NoStop, CalculatedStop = NoStop });
			if (Mgr.LastError) { Error.From(Mgr); ManagerFailed = true; return false; }
			SetTitleObjName(0, logo);
			var titles = Objects.Where(o => o != Def[0]).Take(8).ToList();
			for (int i = 0; i < titles.Count; i++) Def[i + 1] = titles[i];
			return true;
		}

		void Audio(Action<ISLTMTitleAudio> set, string tag)
		{
			if (Manager is ISLTMTitleAudio audio) Error.Do(() => set(audio), tag);
		}

		public void SetMute(bool mute) => Audio(a => a.Mute = mute, "set_Mute");
		public void SetVolume(int volume) => Audio(a => a.Volume = volume, "set_Volume");

		public void SetWarnings(bool warnings)
		{
			if (Manager is ISLTMWarnings w) Error.Do(() => w.SuppressWarningBoxes(!warnings, true), "SuppressWarningBoxes");
		}

		public TObjFace Find(string name) => name.IsEmpty() ? null : Objects.Find(o => o.Name.EqualsNoCase(name));

		/// <summary>The objects of a group: "{a} {b}" (or a single name).</summary>
		public List<TObjFace> FindGroup(string ids)
		{
			var names = Regex.Matches(ids ?? "", @"\{([^}]*)\}").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
			if (names.Count == 0 && !ids.IsEmpty()) names.Add(ids.Trim());
			return names.Select(Find).Where(o => o != null).ToList();
		}

		public TObjFace GetTitleObj(int n) => n >= 0 && n < Def.Length ? Def[n] : null;
		public bool CheckTitleObj(int n) => GetTitleObj(n)?.Valid == true;
		public bool CheckTitleName(string name) => Find(name) != null;
		public bool CheckTitleNames(string names) => !names.IsEmpty() && FindGroup(names).Count == Regex.Matches(names, @"\{[^}]*\}").Count.Maxv(1);
		public bool IsTitleObjLogotype(string name) => Def[0] != null && Def[0].Name.EqualsNoCase(name);

		public List<string> GetTObjList(bool logo) => Objects.Where(o => logo || o != Def[0]).Select(o => o.Name).ToList();

		/// <summary>The objects whose task filter takes the file.</summary>
		public List<string> GetTObjListFiltered(string file)
		{
			string ext = new PathInfo(file).Extension;
			return Objects.Where(o => o != Def[0] && o.Filters != null && o.Filters.CheckExt(ext)).Select(o => o.Name).ToList();
		}

		/// <summary>Puts the named object in slot n; the logotype slot is always enabled.</summary>
		public void SetTitleObjName(int n, string name)
		{
			if (n < 0 || n >= Def.Length) return;
			Def[n] = Find(name);
			if (n == 0 && Def[0] != null) Def[0].Enabled = true;
		}

		public void SetNext(int n, int next)
		{
			if (n >= 0 && n < Next.Length) Next[n] = next;
		}

		/// <summary>When the object of a slot finished its task, the slot that follows it starts.</summary>
		public void PerformNext(TObjFace obj)
		{
			int n = Array.IndexOf(Def, obj);
			if (n <= 0 || Next[n] <= 0 || Next[n] >= Def.Length) return;
			Def[Next[n]]?.SetOn(true);
		}

		public void SetTitleObjTask(int n, string task, bool report, TimeSpan duration) => GetTitleObj(n)?.LoadTask(task, report, duration);

		public bool LoadTask(string id, string task, bool report, TimeSpan duration)
		{
			var obj = Find(id);
			return obj != null && obj.LoadTask(task, report, duration);
		}

		static void On(TObjFace obj, bool on, TimeSpan fade)
		{
			if (obj == null) return;
			obj.SetTransition(fade);
			obj.SetStopTransition(fade);
			obj.SetOn(on);
		}

		static void Abort(TObjFace obj, TimeSpan fade)
		{
			if (obj == null) return;
			obj.SetStopTransition(fade);
			obj.Abort();
		}

		public void SetTitleObjOn(int n, bool on, TimeSpan fade) => On(GetTitleObj(n), on, fade);
		public void AbortTitleObj(int n, TimeSpan fade) => Abort(GetTitleObj(n), fade);
		public void SetOn(string id, bool on, TimeSpan fade) => On(Find(id), on, fade);
		public void SetAbort(string id, TimeSpan fade) => Abort(Find(id), fade);
		public void SetGroupOn(string ids, bool on, TimeSpan fade) => FindGroup(ids).ForEach(o => On(o, on, fade));
		public void SetGroupAbort(string ids, TimeSpan fade) => FindGroup(ids).ForEach(o => Abort(o, fade));

		/// <summary>Titles on or off: every object but the logotype.</summary>
		public void SetEnable(bool on, TimeSpan fade, bool hard)
		{
			foreach (var obj in Objects.Where(o => o != Def[0]))
			{
				obj.SetTransition(fade);
				obj.SetStopTransition(fade);
				obj.Enable(on, hard);
			}
		}

		public void ReloadTitleObj(int n, bool report) => GetTitleObj(n)?.Reload(report);
		public void PropertiesTitleObj(int n, IntPtr hwnd) => GetTitleObj(n)?.EditProperties(hwnd);

		public void GetPrepState()
		{
			foreach (var obj in Objects) obj.GetPrepState();
		}

		/// <summary>Each tick the stops are worked out again: first none, then those the schedule sets.</summary>
		public void InitCalcStop(DateTimeOffset time)
		{
			foreach (var obj in Objects) obj.CalculatedStop = NoStop;
		}

		static void CalcStop(TObjFace obj, DateTimeOffset time, TimeSpan trans)
		{
			if (obj == null) return;
			if (time < obj.CalculatedStop) obj.CalculatedStop = time;
			obj.SetStopTransition(trans);
		}

		public void SetCalcStop(string id, DateTimeOffset time, TimeSpan trans) => CalcStop(Find(id), time, trans);
		public void SetCalcStopGroup(string ids, DateTimeOffset time, TimeSpan trans) => FindGroup(ids).ForEach(o => CalcStop(o, time, trans));
		public void SetCalcStopAll(DateTimeOffset time, TimeSpan trans)
		{
			foreach (var obj in Objects.Where(o => o != Def[0])) CalcStop(obj, time, trans);
		}

		public bool NeedBackNotify => Objects.Any(o => o.NeedBackNotify);

		public IEnumerable<NameValue> SearchBackNotify =>
			Objects.Where(o => o.NeedBackNotify && o.SearchBackNotify.Name != null).Select(o => o.SearchBackNotify);

		public void BackNotify(string notice, NV search)
		{
			foreach (var obj in Objects) obj.CallBackNotify(notice, search);
		}

		/// <summary>Restores an object from its saved state line (TObjFace.StateString).</summary>
		public void SetStateString(string state)
		{
			var info = new TObjFace.StateInfo(state);
			var obj = Find(info.Name);
			if (obj == null) return;
			obj.LoadTask(info.Task, false, info.Duration);
			obj.LoopCount = info.LoopCount < 0 ? 0 : info.LoopCount;
			obj.SetOn(info.On != 0);
		}

		/// <summary>Ticks every object; true where one of them changed.</summary>
		public bool Tick(DateTimeOffset time, double etime)
		{
			LastTime = etime;
			bool upd = false;
			foreach (var obj in Objects)
				if (obj.Tick(time, etime))
				{
					upd = true;
					ObjectChanged?.Invoke(obj);
				}
			if (Mgr != null && Mgr.LastError) ManagerFailed = true;
			return upd;
		}
	}
}
