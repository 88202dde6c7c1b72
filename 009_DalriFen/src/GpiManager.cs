/*
 * Keeps a list of GPI events built from the settings, each wrapping one configured GPI line with
 * its action, titles and last change time. Init must run first: it initialises the action table
 * and the device interface, creates the wait thread and rebuilds Events from Sets.Events, opening
 * each event only when the device manager is valid. After that, Tick polls every event and runs
 * its action on a change. Playlist code uses the Check, Set and Execute methods, which look events
 * up by id (Sets.Str). NewEvent and Remove keep Events and the settings list in step.
 */
using System;
using EvveVex;
using DrateBex;
using Common;
using DrateBex.ComWrappers;
using System.Collections.Generic;

namespace DalriFen {
	//*** GPI manager

	public class GpiManager {
		//--- vars

		public static GpiManager Instance = new GpiManager();

		/// <summary>
		/// Binds one settings entry to a GPI. Click latches a detected change until CheckGpiWait
		/// consumes it, and Ticks holds the change time in Environment.TickCount milliseconds.
		/// </summary>
		public class Event : GPIBoolBindName {
			public SetsGpiEvent Sets;
			public SetsGpiAction Action;
			public bool Click;
			public int Ticks;

			public Event(SetsGpiEvent sets) {
				Sets = sets;
				SetName(Sets.Str, false);
				CheckAction();
			}

			public bool Open(bool report) {
				if (Check()) {
					GetProperties();
					return true;
				} else {
					if (report)
						NotifyWindow.Error(ErrorText);
					return false;
				}
			}

			public void EditProperties(IntPtr whandle) {
				if (!Valid) return;
				Gpi.EditProperties(whandle);
				GetProperties();
			}

			/// <summary>
			/// Only non-boolean GPIs copy their timeout from the device into the settings; boolean
			/// ones keep the configured value.
			/// </summary>
			void GetProperties() {
				if (!Valid) return;
				Gpi.CheckProperties();
				if (!Gpi.Type.IsBool())
					Sets.TimeoutSec.Val = Gpi.Timeoutsec;
			}

			//---

			public string Title {
				get { return Sets.Title.Str ?? (Valid ? Gpi.Title : null); }
				// Stores null when the new title equals the device title, so the getter keeps
				// following the device; e.g. assigning Gpi.Title clears the override.
				set { Sets.Title.Str = Valid && value == Gpi.Title ? null : value; }
			}

			/// <summary>
			/// Off and On return their own settings titles, which may be null; any other value
			/// falls back to Title.
			/// </summary>
			public string TitleString(GpiEnum what) {
				return what == GpiEnum.Off ? Sets.TitleOff.Str :
					   what == GpiEnum.On ? Sets.TitleOn.Str : Title;
			}

			/// <summary>
			/// Writes the found action's Str back into the settings, so the stored name always
			/// matches the action Find returned.
			/// </summary>
			public void CheckAction() {
				Action = GpiActions.Instance.Find(Sets.Action.Str);
				Sets.Action.Str = Action.Str;
			}


			//----Updates

			public bool CheckInput() {
				bool changed = CheckChange(Sets.ActiveState.Val, ref Ticks);
				if (changed) {
					Click = true;
					int tc = Environment.TickCount;
					// A change time more than 10 s away from now in either direction is logged and
					// replaced with now; e.g. Ticks 5000 with TickCount 20000 gives diff -15000,
					// so Ticks becomes 20000.
					int diff = Ticks - tc;
					if (diff < -10000 || diff > 10000) {
						string mess = SM.New + "GPI wrong LastChangeTime" - Name + (Sets.ActiveState.Val ? ".Up" : ".Down") - Ticks
							+ ", TickCount " + tc + ", diff " + diff;
						Log.Mess(mess);
						Ticks = tc;
					}
				}

				return changed;
			}

			public bool CheckAndAction() {
				if (!CheckInput()) return false;

				// The last argument is the change time relative to now in seconds, e.g. a change
				// 250 ms ago gives -0.25.
				GpiActions.Instance.Execute(Action, Name, (Ticks - Environment.TickCount) * 0.001);
				return true;
			}
		} //class

		//--- vars

		static SetsGpi Sets = Settings.Instance.GPI;

		//--- private

		public List<Event> Events = new List<Event>();
		/// <summary>
		/// Created once by Init and reused by later Init calls; SetWaitGpi and ResetWaitGpi need
		/// Init to have run first.
		/// </summary>
		WaitEventsThread Thread;

		//--- public

		public GpiManager() {}

		public void Init() {
			GpiActions.Instance.Init();
			SLGPIFace.Instance.Init();

			if (Thread == null) Thread = new WaitEventsThread();

			//read gpi properties from settings file
			Events.Clear();
			foreach (SetsGpiEvent ev in Sets.Events)
				Events.Add(new Event(ev));

			// Without a valid device manager the events are still listed but none is opened, and
			// the manager reports its error instead.
			if (!SLGPIFace.Instance.Mgr.Valid)
				SLGPIFace.Instance.Mgr.NotifyWasError();
			else {

				//check opened events
				foreach (Event ev in Events)
					ev.Open(true); //report 
			}
		}

		//++++++++++

		public void Close() {
			if (Thread != null) Thread.Close();
			SLGPIFace.Instance.Close();
		}

		//++++++++++

		public Event NewEvent(SLGPIFace.GPIInfo info) {
			SetsGpiEvent sets = new SetsGpiEvent {
				Str = info.Name,
				Type = { Val = info.Type },
				TimeoutSec = { Val = info.Timeoutsec }
			};
			// Non-input events start with the pulse command enabled so that Commands offers them.
			if (!info.Type.IsInput())
				sets.CmdPulse.Val = true;

			Event ev = new Event(sets);
			Events.Add(ev);
			// Adding to both lists keeps the settings in step with Events; Remove undoes both.
			Sets.Events.Add(sets);
			return ev;
		}

		public void Remove(Event e) {
			e.Close();
			Events.Remove(e);
			Sets.Events.Remove(e.Sets);
		}

		//++++++++++

		public void CheckActions() {
			foreach (Event ev in Events)
				ev.CheckAction();
		}

		public void CheckInputs() {
			foreach (Event ev in Events)
				ev.CheckInput();
		}

		public bool GpiUsed(string name) {
			return Events.Find(t => t.Name == name) != null;
		}

		public List<AirItem> Commands() {
			List<AirItem> list = new List<AirItem>();
			foreach (Event ev in Events) {
				// Inputs give a wait command only when bound to the wait action. Boolean outputs
				// give one command per enabled pulse, on and off flag, so up to three. Other
				// outputs give a single pulse.
				if (ev.Sets.Type.Val.IsInput()) {
					if (ev.Action == GpiActions.Instance.WaitAction)
						list.Add(new AirItem(CmdEnum.GpiWaitShout) {
							GpiId = ev.Sets.Str, Title = ev.Title
						});
				} else if (ev.Sets.Type.Val.IsBool()) {
					if (ev.Sets.CmdPulse.Val)
						list.Add(new AirItem(CmdEnum.GpiShout) {
							GpiId = ev.Sets.Str, Title = ev.Title, GpiWhat = GpiEnum.Pulse
						});
					if (ev.Sets.CmdOn.Val)
						list.Add(new AirItem(CmdEnum.GpiShout) {
							GpiId = ev.Sets.Str, Title = ev.Sets.TitleOn.Str, GpiWhat = GpiEnum.On
						});
					if (ev.Sets.CmdOff.Val)
						list.Add(new AirItem(CmdEnum.GpiShout) {
							GpiId = ev.Sets.Str, Title = ev.Sets.TitleOff.Str, GpiWhat = GpiEnum.Off
						});
				} else
					list.Add(new AirItem(CmdEnum.GpiShout) {
						GpiId = ev.Sets.Str, Title = ev.Title, GpiWhat = GpiEnum.Pulse
					});
			}
			return list;
		}

		public void ExecuteGpi(string id, GpiEnum what, bool report) {
			Event ev = Events.Find(t => t.Sets.Str == id);
			if (ev == null) {
				if (report)
					NotifyWindow.Error(TSM.New + "GPI event {" + id + "} not found");
				return;
			}

			if (!ev.Open(report))
				return;

			bool state = ev.Sets.ActiveState.Val;
			// On drives the configured active state and Off drives its inverse; Pulse uses PulseMs
			// converted to seconds, e.g. 500 becomes 0.5.
			switch (what) {
				case GpiEnum.On:
					ev.SetState(state);
					break;
				case GpiEnum.Off:
					ev.SetState(!state);
					break;
				case GpiEnum.Pulse:
					ev.Pulse(state, ev.Sets.PulseMs.Val * 0.001);
					break;
			}
		}

		//++++++++++

		//can be used while initializing playlist commands
		public bool SetWaitGpi(string id, out int timeoutsec, Action action) {
			timeoutsec = 0;

			Event ev = Events.Find(t => t.Sets.Str == id);
			if (ev == null) return false;
			if (!ev.Open(false)) return false;

			timeoutsec = ev.Sets.TimeoutSec.Val;

			string ev1 = null, ev2 = null;
			// Waits on both event names taken from the GPI, and returns false without starting a
			// wait when they can't be obtained.
			if (!ev.GetEvents(ref ev1, ref ev2)) return false;

			Thread.Wait(new string[] { ev1, ev2 }, action);
			return true;
		}

		public void ResetWaitGpi() {
			Thread.Reset();
		}

		//++++++++++

		//Can be used when starting playlist commands only
		public bool CheckGpiCommand(string s, bool input, GpiEnum gpiWhat, out string title, out int timeoutsec) {
			// Accepts the id only if the GPI is valid and its direction matches input; an input
			// must also be bound to the wait action.
			title = null;
			timeoutsec = 0;

			Event ev = Events.Find(t => t.Sets.Str == s);
			if (ev == null) return false;
			if (!ev.Valid) return false;
			if (ev.Gpi.Type.IsInput() != input) return false;
			if (input && ev.Action != GpiActions.Instance.WaitAction) return false;

			title = ev.TitleString(gpiWhat);
			timeoutsec = ev.Sets.TimeoutSec.Val;
			return true;
		}

		//can be used while checking playlist commands
		//can change LastChangeTime to actual commands running time
		public bool CheckGpiWait(string s, ref int ticks, out bool fail) {
			// Returns true while still waiting. It returns false with fail set when the event is
			// missing, invalid or not an input, and false with fail cleared once a change has
			// arrived.
			fail = true;

			Event ev = Events.Find(t => t.Sets.Str == s);
			if (ev == null) return false;
			if (!ev.Valid) return false;
			if (!ev.Gpi.Type.IsInput()) return false;

			fail = false;

			// A change already latched by Tick counts too, so a change seen by the polling loop is
			// not lost; the latch is cleared on use.
			if (!ev.Click && !ev.CheckInput()) return true;
			ev.Click = false;

			int tc = Environment.TickCount;
			// The caller's start time becomes the GPI change time, not the moment this check ran.
			ticks = ev.Ticks; //set new start time
			Trace.WriteLine(SM.New + "Gpi " + s + ", ticks " + tc + ", eventticks " + ev.Ticks
				+ ", diff " + (ev.Ticks - tc));
			return false;
		}

		//+++++++++++

		public void Tick() {
			using (Dump.Of(Tick)) {
				foreach (Event ev in Events)
					ev.CheckAndAction();
			}
		}
	}
}
