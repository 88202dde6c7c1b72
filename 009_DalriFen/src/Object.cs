/*
 * Wraps one title runtime object, fetched from a manager by index, behind several COM views
 * (runtime control, property dialog, background notify, preload) and keeps a local copy of its
 * play state. Callers state their intent through LoadTask, Enable, SetOn, FadeOut, Abort and the
 * preload methods, which mostly set flags such as Starting, Run, InStop and NeedRestart. Tick
 * receives the wall time and the engine time, pulls status, times and preload state from the
 * title, then acts on those flags: it starts, fades out, re-issues the stop, or marks the object
 * for reload and reloads it. Engine positions are doubles in seconds, built from fCurrent plus
 * offsets. Report start and finish go to the AirPlayer singleton, and TInit runs the manager's
 * Init through ModalAsync.
 */
using Common;
using EvveVex;
using DrateBex;
using SLTitleRunTimeInterfaces;
using System;
using System.Windows;
using System.Xml.Linq;
using NV = System.Collections.Generic.List<DalriFen.NameValueParam>;
using DrateBex.ComWrappers;
using SLTMTitleRunTime;
using EMediaPresent = SLTitleRunTimeInterfaces.EMediaPresent;
using DalriFen.ComWrappers;
using SLOnAirIcons;

namespace DalriFen
{
    public struct Times
    {
        public double FCurrent;
        public double FRemains;
        public double FFinish;
        public double FStart;
        public double FTrans;

        public DateTimeOffset Start;

        /// <summary>
        /// Stores the start, converts the transition to seconds and maps the start to engine time
        /// through the target; the other F fields are not touched here.
        /// </summary>
        public void Calc(SLWorkTarget target, DateTimeOffset start, TimeSpan trans, bool cross = false)
        {
            Start = start;
            FTrans = trans.TotalSeconds;
            FStart = target.EngineFromTime(Start);
        }
    }

    public struct NameValueParam
    {
        public string Name;
        public string Value;
        public string Param;
        /// <summary>
        /// Only Name and Value are compared, so Param can differ. CallBackNotify uses this to find
        /// an entry and then appends its Param.
        /// </summary>
        public bool Eq(NameValue p)
        {
            return Name == p.Name && Value == p.Value;
        }
    }

    public class TObjFace
    {
        public class StateInfo
        {
            public string Name;
            public string Task;
            public int On;
            public int State;
            public int LoopCount;
            public TimeSpan RestTime;
            public TimeSpan Duration;
            /// <summary>
            /// Parses the layout StateString writes: braced name, On, state, loop count, rest time,
            /// duration, then the rest of the line as the task. The loop count slot holds -1 for a
            /// looped title.
            /// </summary>
            public StateInfo(string s)
            {
                StringParser p = new StringParser(s);
                Name = p.GetBraced();
                On = p.GetWord().ToIInt();
                State = p.GetWord().ToIInt();
                LoopCount = p.GetWord().ToIInt();
                RestTime = p.GetWord().ScanTime();
                Duration = p.GetWord().ScanTime();
                Task = p.GetTail();
            }
        }

        public string Name;
        public string Task;
        public string TaskName;
        public string PreTask;
        public FilterList Filters;
        public bool Valid;
        public bool Enabled;
        public bool On;
        public bool Run;
        public bool Loop;
        public bool Starting;
        public bool Stopping;
        public bool ZeroDuration;
        public bool Properties;
        public bool CanPreload;
        public bool Running;

        public TObjStatusEnum Status;
        public int LoopCount;
        public TimeSpan CurrTime;
        public TimeSpan RestTime;
        public TimeSpan Duration;
        public TimeSpan Transition;
        public TimeSpan TickTime;
        public TimeSpan PreDuration;
        public double fTrans;
        public double fStopTrans;

        public DateTimeOffset TickDateTime;
        public DateTimeOffset SettedStop;
        public DateTimeOffset CalculatedStop;

        Com_ISLTMTitleRunTime4 Title;
        Com_ISLTMTitleObjectProperties2 TitleProperties;
        Com_ISLTMTitleBackGroundNotify BackNotify;
        Com_ISLTMTitleBackGroundNotify2 BackNotify2;
        Com_ISLTMTitleRunTimePreload Preload;

        public TObjFace(Com_ISLTMTitleRunTimeMgr mgr, int n)
        {
            object title = mgr.GetRunTimeInterface(n);

            Title = new Com_ISLTMTitleRunTime4(title);
            TitleProperties = new Com_ISLTMTitleObjectProperties2(title);
            BackNotify2 = new Com_ISLTMTitleBackGroundNotify2(title);
            // The newer notify interface is preferred; when valid, its NeedNotify also fills
            // SearchBackNotify with the name/value pair that CallBackNotify looks for.
            if (BackNotify2.Valid)
            {
                NeedBackNotify = BackNotify2.NeedNotify(out SearchBackNotify.Name, out SearchBackNotify.Value);
            }
            else
            {
                BackNotify = new Com_ISLTMTitleBackGroundNotify(title);
                NeedBackNotify = BackNotify.NeedNotify();
            }
            Preload = new Com_ISLTMTitleRunTimePreload(title);
            CanPreload = Preload.CanPreload;

            Name = ValidName.GetValidName(Title.Name);
            Task = Title.TaskFileName;
            TaskName = new PathInfo(Task).FileName;
            Filters = new FilterList();
            Filters.DialogFilter = Title.TaskFileMask;
            OnAirFileTypes.Instance.AddSchedules(Filters, null);
            Loop = Title.Loopped;
            SetTransition(TimeSpan.Zero);
            SetStopTransition(TimeSpan.Zero);
            // Valid must be set before GetTimes and GetStatus below, because both return early
            // when it is false.
            Valid = Title.Valid;
            Properties = TitleProperties.Valid;
            GetTimes();
            GetStatus();
        }

        public ErrInfo Error { get { return Title; } }

        public void Close()
        {
            // The report is finished before the wrappers are dropped. Clearing Valid and
            // NeedBackNotify afterwards makes later calls return early instead of reaching the
            // nulled wrappers.
            FinishReport(TimeSpan.Zero);

            Title = null;
            TitleProperties = null;
            BackNotify = null;
            Preload = null;
            Valid = false;
            Properties = false;
            NeedBackNotify = false;
        }

        /// <summary>
        /// Keeps the transition both as a TimeSpan, used in Tick comparisons, and as seconds,
        /// passed to tStart and tAbort.
        /// </summary>
        public void SetTransition(TimeSpan trans)
        {
            Transition = trans;
            fTrans = trans.TotalSeconds;
        }

        /// <summary>
        /// Only the seconds value is kept; tStop and tAbort read it when a stop or abort is issued.
        /// </summary>
        public void SetStopTransition(TimeSpan trans)
        {
            fStopTrans = trans.TotalSeconds;
        }

        private bool HasFlag(EMediaPresent value, EMediaPresent flag)
        {
            return ( value & flag ) == flag;
        }

        public bool GetTaskInfo(string task, out TimeSpan duration, out string errtext, out bool parterr, out bool video, out bool audio, out bool alpha)
        {
            // Outputs are reset first so the early return for an invalid title still leaves
            // defined values.
            duration = TimeSpan.Zero;
            errtext = null;
            alpha = audio = video = parterr = false;
            if (!Valid)
                return false;
            string add;
            bool handler;
            uint reason;
            EMediaPresent media;
            double durat = Title.GetTaskInfoEx(task, out handler, out reason, out add, out media);
            duration = TimeSpan.FromSeconds(durat);
            video = HasFlag(media, EMediaPresent.VideoTrackPresent);
            audio = HasFlag(media, EMediaPresent.AudioTracksPresent);
            alpha = HasFlag(media, EMediaPresent.AlphaTrackPresent);
            // LastError is checked before reason, so an engine error wins over any reason code.
            // Reason 0 means full support. Reason 1 still returns true but flags a partial run
            // with the extra text. Any other reason fails and adds its HRESULT text.
            if (Title.LastError)
            {
                errtext = (string)(SM.New + Name + SM.NL + NoTest + SM.NL + task + SM.NL + Title.ErrorReport(false));
                return false;
            }
            else if (reason == 0)
            {
                parterr = false;
                return true;
            }
            else if (reason == 1)
            {
                parterr = true;
                errtext = (string)(SM.New + Name + SM.NL + PartTest + SM.NL + task + SM.NL + add);
                return true;
            }
            else
            {
                errtext = (string)(SM.New + Name + SM.NL + NoTest + SM.NL + task + SM.NL + add + SM.NL + HRESULT_ToString.HRESULT_String(reason));
                return false;
            }
        }

        public bool EditProperties(IntPtr hwnd)
        {
            if (!Properties)
                return false;
            // The window handle is narrowed to a 32-bit int for the dialog call.
            TitleProperties.ShowDialog(hwnd.ToInt32());
            return true;
        }

        public bool LoadTask(string task, bool report, TimeSpan duration)
        {
            if (!Valid)
                return false;
            FinishReport(TimeSpan.Zero);

            // The given duration is kept while Status stays Preparing, because GetTimes only
            // overwrites RestTime and Duration from the title once the status has left Preparing.
            // Resetting fRestOld clears the baseline for the rest-time trace.
            Duration = duration; RestTime = duration;
            fRestOld = 0;

            // An object that was stopping while still on and enabled is set to run again, so the
            // new task restarts.
            if (InStop && On && Enabled)
                Run = true;

            InStop = PlaySealed = false;
            NeedReload = NeedRestart = false;
            Status = TObjStatusEnum.Preparing;

            Task = task;
            TaskName = new PathInfo(Task).FileName;
            Title.LoadTask(Task);
            if (!Title.LastError)
            {                
                LoopCount = 0;
                if (Task.IsEmpty())
                {
                    On = Run = false;
                    Trace.WriteLine((string)(SM.New + "On false, empty load task" - Name - task));
                }

                // Starting mirrors Run so that the next Tick issues tStart once the title leaves
                // Preparing.
                Starting = Run;
                SetTransition(TimeSpan.Zero);
                Status = TObjStatusEnum.Preparing;
                GetTimes();

                return true;
            }

            if (report)
                NotifyWindow.Error((TransString)(TSM.New + Name + TSM.NL + NoTask + TSM.NL + task + TSM.NL + Title.ErrorReport(false)));

            // On failure the task is forgotten and the object is switched off, so Tick will not
            // try to start it.
            Task = null;
            Starting = Run = On = false;

            Trace.WriteLine((string)(SM.New + "On false, failed load task" - Name - task));

            return false;
        }

        public void Abort()
        {
            // Flags are cleared before the Valid check, so local state stops even when there is no
            // usable title.
            Starting = Run = On = InStop = PlaySealed = NeedRestart = false;
            if (!Valid) return;

            FinishReport(Transition);
            tAbort(fStopTrans);
        }

        public void FadeOut(bool stop = true)
        {
            // InStop is set only if the object was running. Tick later uses it to detect the
            // Stopped status that ends this stop.
            InStop |= Run;
            Run = false;
            if (!Valid) return;

            FinishReport(Transition);

            // With stop false only the flags change. Tick does this when the remaining time is
            // already under 10 ms and the title ends by itself.
            if (stop) tStop(fCurrent + 0.1, fStopTrans);
        }

        public void Reload(bool report)
        {
            int old_loop_count = LoopCount;
            string task = Task;
            // LoadTask resets LoopCount to 0 and clears Task on failure, so both are restored
            // after the call.
            LoadTask(task, report, Duration);
            Log.MessTimeCurrent("Reload object: " + Name + ", task: " + task);
            Task = task;
            LoopCount = old_loop_count;
        }

        public void Enable(bool enable, bool hard)
        {
            Enabled = enable;
            bool old_run = Run;
            Starting = Run = enable && On;
            if (!Valid) return;
            if (!Run)
            {
                FinishReport(Transition);
                // A hard disable aborts at once, using the start transition fTrans. A soft one
                // issues a stop with start position 0 and the stop transition.
                if (hard)
                {
                    InStop = false;
                    NeedRestart = false;
                    tAbort(fTrans);
                }
                else
                {
                    InStop |= old_run;
                    tStop(0, fStopTrans);
                }
            }
            else if (!old_run)
                StartReport();
        }

        public void SetOn(bool on)
        {
            bool old_run = Run;
            On = on;
            Starting = Run = Enabled && On;
            if (!Run)
            {
                // Times are refreshed first so that fCurrent is current when the stop position
                // fCurrent + 0.1 is computed.
                GetTimes();
                FinishReport(Transition);
                InStop |= old_run;
                if (Valid) tStop(fCurrent + 0.1, fStopTrans);
            }
            else if (!old_run)
                StartReport();
        }


        public bool GetStatus()
        {
            TObjStatusEnum old = Status;
            // Status reads None for an invalid title, and the return value then reports a change
            // if the old status was anything else.
            Status = TObjStatusEnum.None;
            if (!Valid)
                return false;
            Status = Title.Status;
            // Stopping is also true while a locally requested stop (InStop) is pending, even if
            // the title has not reported Stopping yet.
            Stopping = Status == TObjStatusEnum.Stopping || InStop;
            // WasStopping is recomputed only when the status changes. It is true after a
            // Stopping-to-Stopped step and stays so until the next change. Tick uses it to tell a
            // requested stop from an end the title reached by itself.
            if (Status != old)
                WasStopping = Status == TObjStatusEnum.Stopped && old == TObjStatusEnum.Stopping;
            // Statuses not listed, such as None, leave Running unchanged.
            switch (Status)
            {
                case TObjStatusEnum.Preparing:
                case TObjStatusEnum.Stopped:
                case TObjStatusEnum.Starting:
                    Running = false;
                    break;
                case TObjStatusEnum.Stopping:
                case TObjStatusEnum.Running:
                    Running = true;
                    break;
            }
            return old != Status;
        }

        public double fCurrent;
        public double fRestOld;
        public double EngineTime;

        public bool InStop;
        public bool WasStopping;
        public bool NeedReload;
        public bool NeedRestart;

        public void GetTimes()
        {
            if (!Valid)
                return;
            bool lup;
            double rest, dur;
            Title.GetPlayInfo(out fCurrent, out rest, out dur, out lup);
            if (Title.LastError)
                return;

            // rest normally shrinks between calls; growth is only traced, not corrected.
            if (rest > fRestOld)
            {
                Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "RestTime change backward" - fRestOld.ToFixed(4) - rest.ToFixed(4) - Status));
            }
            fRestOld = rest;

            CurrTime = TimeSpan.FromSeconds(fCurrent);
            if (Status != TObjStatusEnum.Preparing)
            {
                double res = rest;
                double now = fCurrent + res;
                // While running, fCurrent + rest is the title's end position, and subtracting the
                // engine time passed to Tick gives the remaining time on the engine clock.
                // Example: fCurrent 10, rest 5, EngineTime 12 gives RestTime 3 s. Otherwise the
                // raw rest is used.
                RestTime = TimeSpan.FromSeconds(Running ? now - EngineTime : res);
                Duration = TimeSpan.FromSeconds(dur);
            }

            ZeroDuration = !Loop && Duration == TimeSpan.Zero;

            // A non-stopped title never shows zero remaining time; one tick is kept instead. This
            // way the zero-RestTime reload check in Tick only fires once the title is Stopped.
            if (Status != TObjStatusEnum.Stopped && RestTime == TimeSpan.Zero)
                RestTime = TimeSpan.FromTicks(1L);
        }

        void tCalcStop(DateTimeOffset time)
        {
            // The calculated stop is never left in the past. SettedStop records what was sent, so
            // Tick can detect a later drift. Example: CalculatedStop 5 s after time with fCurrent
            // 100 asks for a stop at 105.2.
            if (CalculatedStop < time)
                CalculatedStop = time;
            SettedStop = CalculatedStop;
            tStop(fCurrent + (CalculatedStop - time).TotalSeconds + 0.2, fStopTrans);
        }

        public bool Tick(DateTimeOffset time, double etime)
        {
            using (Dump.Of("TObjFace.Tick " + Name))
            {
                bool upd = false;
                using (Dump.Of("Get info"))
                {
                    TickDateTime = time;
                    EngineTime = etime;
                    if (!Valid) return false;
                    // Status, times and preload state are refreshed first; every check below reads
                    // these fresh values.
                    upd = GetStatus();
                    GetTimes();
                    GetPrepState();
                    TickTime = CurrTime;
                    if (upd) tStatus();
                }

                using (Dump.Of("Check Starting || NeedRestart"))
                if ( ( Starting || NeedRestart ) && !Stopping && Status != TObjStatusEnum.Preparing)
                {
                    Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickStart"));
                    Starting = NeedRestart = false;
                    tStatus();
                    tStart(fCurrent + 0.1, fTrans);
                    tCalcStop(time);
                    GetStatus();
                    tStatus();
                    InStop = false;
                    Run = true;
                    return true;
                }

                using (Dump.Of("Check TitleTickStopTransition"))
                if ( Run && !Loop && PreTask == null && !ZeroDuration && RestTime < Transition + TimeSpan.FromSeconds(0.01) )
                {
                    Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickStopTransition"));
                    SetStopTransition(RestTime);
                    FadeOut();
                }

                using (Dump.Of("Check TitleTickStop"))
                if (Run && !Loop && !ZeroDuration && RestTime < TimeSpan.FromSeconds(0.01))
                {
                    Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickStop"));
                    FadeOut(false);
                }

                using (Dump.Of("Check CalculatedStop"))
                if (Run && (CalculatedStop < SettedStop || CalculatedStop > SettedStop + TimeSpan.FromSeconds(0.3)))
                {
                    tStatus();
                    if (Loop && CalculatedStop > SettedStop + TimeSpan.FromSeconds(0.3) && time + TimeSpan.FromSeconds(0.3) < SettedStop)
                    {
                        Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickRestartLooped" - Name - (CalculatedStop - SettedStop).TotalSeconds.ToFixed(4)));
                        if (Status == TObjStatusEnum.Stopped)
                        {
                            tStart(fCurrent + 0.1, fTrans);
                        }
                        else if (Stopping)
                            NeedRestart = true;
                    }
                    tCalcStop(time);
                }

                // Evaluated before the reload checks, so a task or loop change seen here is
                // already applied to Task, Run and Starting below.
                bool looped = TestLoopedName();
                using (Dump.Of("Check TitleTickSetNeedReload"))
                if (InStop && Status == TObjStatusEnum.Stopped && PreTask == null)
                {
                    InStop = Stopping = Run = false;
                    upd = true;
                    if (!Loop && RestTime == TimeSpan.Zero)
                    {
                        Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickSetNeedReload after StopTransition" - Name));
                        tStatus();
                        On = false;
                        Trace.WriteLine((string)(SM.New + "On false, TitleTickSetNeedReload" - Name));
                        RestTime = TimeSpan.Zero;
                        NeedReload = true;
                        return true;
                    }
                }
                else if (Run && !Starting && !Loop && PreTask == null && Status == TObjStatusEnum.Stopped && !WasStopping)
                {
                    Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickSetNeedReload after status STOP" - Name));
                    tStatus();
                    InStop = Run = On = false;
                    Trace.WriteLine((string)(SM.New + "On false, TitleTickSetNeedReload" - Name));
                    RestTime = TimeSpan.Zero;
                    NeedReload = true;
                    return true;
                }

                using (Dump.Of("Check TitleTickNeedReload"))
                if (NeedReload)
                {
                    Trace.WriteLine((string)(SM.New + "{" + Name + "}" - "TitleTickNeedReload" - Name));
                    int old_looped = LoopCount;
                    // The same task is reloaded with the kept duration, and the loop count carries
                    // on one higher. LoadTask also clears NeedReload, so this runs once per mark.
                    LoadTask(Task, false, Duration);
                    LoopCount = old_looped + 1;

                    SLTMTitleFace.Instance.PerformNext(this);
                    upd = true;
                }

                // Both flags are evaluated already, so the non-short-circuit OR only merges them.
                return upd | looped;
            }
        }

        public bool TestLoopedName()
        {
            bool new_looped = Title.Loopped;
            bool upd = ! ( Loop == new_looped );
            Loop = new_looped;

            string name = Title.TaskFileName;
            // A task name change made on the title side, compared without case, replaces the local
            // task. Unless a preload sealed the object, Run becomes Starting so the next Tick
            // starts the new task.
            if (!name.EqualsNoCase(Task))
            {
                Task = name;
                upd = true;

                if (name.IsEmpty())
                {
                    Run = On = false;
                    Trace.WriteLine((string)(SM.New + "On false, empty TaskFileName" - Name));
                }

                if (!Sealed && !PlaySealed)
                {
                    Starting = Run;
                    Run = false;
                }

                SetTransition(TimeSpan.Zero);
                GetTimes();
            }

            // Any loop or task change restarts the loop count.
            if (upd)
                LoopCount = 0;

            return upd;
        }

        public bool NeedBackNotify;
        public NameValue SearchBackNotify;
        public void CallBackNotify(string str, NV search)
        {
            if (!NeedBackNotify)
                return;

            // When the title asked for a name/value pair, the Param of the first matching search
            // entry is appended to the notification text.
            if ( SearchBackNotify.Name != null )
            {
                foreach ( NameValueParam nv in search )
                {
                    if ( nv.Eq(SearchBackNotify) )
                    {
                        str = (string)(SM.New + str + SM.NL + nv.Param);
                        break;
                    }
                }
            }

            Trace.WriteLine((string)(SM.New + "BackNotify " + Name + SM.NL + str));
            if (BackNotify2.Valid)
                BackNotify2.OnBackGroundNotify(str);
            else if (BackNotify != null)
                BackNotify.OnBackGroundNotify(str);
        }

        void tAbort(double t)
        {
            // The abort is given 50 ms beyond the transition.
            Title.Abort(t + 0.05);
        }

        void tStart(double s, double t)
        {
            Title.Start(s, t);
        }

        void tStop(double s, double t)
        {
            // now is the title's end position (current plus last rest). A stop requested within
            // 0.1 s of it is moved to 0.1 s after it. Example: fCurrent 95, fRestOld 5, s 100.05
            // becomes 100.1, so Stop(101.1, 1) for t = 1.
            double now = fCurrent + fRestOld;
            if (s > now - 0.1 && s < now + 0.1)
                s = now + 0.1;

            Title.Stop(s + t, t);
        }

        void tStatus()
        {
            Trace.WriteLine((string)(SM.New + "titledebug status" - Name - Status - "currtime" - fCurrent.ToFixed(4) - "resttime" -
                RestTime.TotalSeconds.ToFixed(4) - "duration" - Duration.TotalSeconds.ToFixed(4)));
        }

        public string StateString()
        {
            // Fields appear in the order the StateInfo constructor reads them; the state column is
            // 2 for stopping, 1 for running and 0 otherwise.
            return (string)(SM.New + Name.Braced() - On.ToInt() - (Stopping ? 2 : (Run ? 1 : 0)) - (Loop ? -1 : LoopCount) - 
                RestTime.MakeTime() - Duration.MakeTime() - Task);
        }

        private PrepState InnerPrepState()
        {
            // Starting, Play and unknown preload statuses all count as Busy, so only Error, None
            // and Ready are final.
            switch ((SLTMPreloadStatus)Preload.PreloadStatus)
            {
                case SLTMPreloadStatus.SLTMPreloadError: return PrepState.Error;
                case SLTMPreloadStatus.SLTMPreloadNone: return PrepState.None;
                case SLTMPreloadStatus.SLTMPreloadBusy: return PrepState.Busy;
                case SLTMPreloadStatus.SLTMPreloadReady: return PrepState.Ready;
                case SLTMPreloadStatus.SLTMPreloadStarting: return PrepState.Busy;
                case SLTMPreloadStatus.SLTMPreloadPlay: return PrepState.Busy;
                default: return PrepState.Busy;
            }
        }

        public PrepState PrepState;
        public PrepState GetPrepState()
        {
            return PrepState = InnerPrepState();
        }

        public PrepState WaitGetPrep()
        {
            // Polls without sleeping for at most one second and returns Busy if the preload is
            // still busy then.
            DateTime start = DateTime.UtcNow;
            do
            {
                PrepState state = InnerPrepState();
                if (state != PrepState.Busy)
                    return state;
            }
            while (DateTime.UtcNow - start < TimeSpan.FromSeconds(1));
            return PrepState.Busy;
        }

        public double GetPrepDuration()
        {
            // The duration is cached in PreDuration, which TakePreloaded later copies into
            // Duration.
            double dur = Preload.PreloadedDuration;
            PreDuration = TimeSpan.FromSeconds(dur);
            return dur;
        }

        IErrInfo PreloadTask(string task, double markIn, double markOut)
        {
            Preload.PreloadTask(task, markIn, markOut);
            // PreTask is recorded whatever the call's outcome. A null task, as from ResetPreload,
            // clears it, which re-enables the Tick checks gated on PreTask being null.
            PreTask = task;
            return Preload;
        }

        private static TransString NoTask = "#Cannot load task";
        private static TransString NoTest = "#Cannot test task";
        private static TransString PartTest = "#Task can be executed only partially";
        private static TransString NoLoopNull = "#Not looped task cannot have duration 0";

        public IErrInfo WaitPrepare(string file, double min, double mout, out double duration)
        {
            // Waits for any earlier preload to settle; its result is ignored. Duration is 0 when
            // the preload call reported an error.
            WaitGetPrep();
            IErrInfo iErr = PreloadTask(file, min, mout);
            duration = iErr.LastError ? 0 : GetPrepDuration();
            return iErr;
        }

        public bool Sealed;
        public void ResetPreload()
        {
            PreloadTask(null, 0, 0);
        }

        void tStartPreloaded(double s, double t)
        {
            Trace.WriteLine((string)(SM.New + "titledebug start preloaded" - Name - s.ToFixed(4) - t.ToFixed(4)));
            Preload.StartPreloaded(s, t);
        }

        public void StartPreloaded(DateTimeOffset tStart, TimeSpan tDuration)
        {
            // The wall start is mapped to engine time using fCurrent and TickDateTime from the
            // last Tick. Example: a start 2 s after that tick with fCurrent 50 plays at 52.
            tStartPreloaded(fCurrent + (tStart - TickDateTime).TotalSeconds, tDuration.TotalSeconds);
            Sealed = true;
        }

        public bool PlaySealed;
        public void TakePreloaded()
        {
            // The current task's report is closed before the preloaded task takes over.
            FinishReport(TimeSpan.Zero);

            Sealed = false;
            // PlaySealed keeps TestLoopedName from turning Run into Starting when the title
            // reports the new task name. Run follows Enabled, so a disabled object stays idle.
            PlaySealed = true;
            Starting = InStop = false;
            On = true;
            Run = On && Enabled;

            Task = PreTask; TaskName = new PathInfo(Task).FileName;
            Duration = PreDuration;
            PreTask = null;
            LoopCount = 0;

            StartReport();
        }

        public string PrepError()
        {
            return "{" + Name + "} " + "failed to preload " + PreTask;
        }
        public bool GetPrepError(out string err)
        {
            // Uses the preload state cached by the last GetPrepState call, normally made in Tick,
            // not a fresh query.
            if (PrepState != PrepState.Error)
            {
                err = null;
                return false;
            }
            err = PrepError();
            return true;
        }

        public XElement Report;
        public TimeSpan ReportDuration;

        public void StartReport()
        {
            AirPlayer.Instance.StartReport(this);
        }

        public void FinishReport(TimeSpan delay)
        {
            AirPlayer.Instance.FinishReport(this, delay);
       }
   }

    public class TInit
    {
        public Com_ISLTMTitleRunTimeMgr4 QInit;
        public Guid TGuid;
        public int TIndex;
        public int Offset;
        public string Project;

        /// <summary>
        /// Execute runs through ModalAsync. Init receives TGuid by reference, so the manager can
        /// write back into this field.
        /// </summary>
        public void Call()
        {
            ModalAsync.Execute(Execute);
        }

        void Execute()
        {
            QInit.Init(Project, TIndex, ref TGuid, Offset);
        }
    }
}
