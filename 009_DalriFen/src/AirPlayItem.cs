/*
 * Tracks one on-air item as it plays, and runs a single background task for the player.
 * AirPlayItem takes its settings from another AirItem through Take, or is set directly by SetNow
 * or SetNowTitle. Tick then advances it against the clock: it recomputes Progress and Remains,
 * notifies and reports sub-items as their offsets pass, and sets Finish at the end. Its state can
 * be saved as a string and restored in a paused state. BackWorker accepts one BackWorkerTask at a
 * time and passes Execute to its thread. It then posts Notify to the application dispatcher, which
 * clears the task and runs any urgent actions queued meanwhile.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using DrateBex;
using EvveVex;
using Common;
namespace DalriFen
{
public class AirPlayItem : AirItem
  {
  public string ItemName;
  public TimeSpan Remains;
  public TimeSpan Progress;
  public TimeSpan SyncTime;
  public AirItem TookFrom;
  public XElement Report;
  public List<AirPlayItem> GlueStack;
  public bool Sync;
  public bool PlayError;

  public AirPlayItem() : base(CmdEnum.None,0)
    {
    GlueStack = new List<AirPlayItem>();
    }

  /// <summary>
  /// Restarts timing from time: the whole Duration remains, Progress is zero, and the state becomes
  /// Play even if the item was paused.
  /// </summary>
  public void SetStartTime(DateTimeOffset time)
    {
    StartTime = time;
    Remains = Duration;
    Progress = TimeSpan.Zero;
    State = StateEnum.Play;
    }

  /// <summary>
  /// With on true, a playing item pauses, and any other non-None state is forced to Play with
  /// Duration and FadeDuration cleared; StartTime moves back by time in both cases. With on false,
  /// only a paused item has StartTime moved forward by time.
  /// </summary>
  public void PausePlay(bool on,TimeSpan time)
    {
    if(State == StateEnum.None) return;
    if(on)
      {
      if(State == StateEnum.Play) State = StateEnum.Pause;
      else
        {
        State = StateEnum.Play;
        Duration = FadeDuration = TimeSpan.Zero;
        }
      StartTime -= time;
      }
    else
      {
      if(State == StateEnum.Pause) StartTime += time;
      }
    }

  public void SetProgress(TimeSpan time)
    {
    Progress = time;
    Remains = Duration - Progress;
    // Remains is kept as a magnitude: Duration 10s with Progress 12s gives -2s, stored as 2s, so
    // an overrun reads like time left; compare Progress with Duration to tell them apart.
    if(Remains <= TimeSpan.Zero) Remains = -Remains;
    }

  public void SetRemains(TimeSpan time)
    {
    Remains = time;
    Progress = Duration - Remains;
    if(Remains <= TimeSpan.Zero) Remains = -Remains;
    }

  public void SetNewDuration(TimeSpan time)
    {
    Remains += time - Duration;
    Duration = time;
    if(Remains <= TimeSpan.Zero) Remains = -Remains;
    }

  /// <summary>
  /// Returns true only on the call that sets Finish. A None state or Pause() skips everything; when
  /// Play() is false, Progress and Remains are still refreshed before returning false.
  /// </summary>
  public bool Tick(DateTimeOffset time)
    {
    if(State == StateEnum.None || Pause()) return false;
    Progress = time - StartTime;
    Remains = Duration - Progress;
    if(Remains <= TimeSpan.Zero) Remains = -Remains;
    if(!Play()) return false;
    AirPlayer player = AirPlayer.Instance;
    for(int i = 0;i < Items.Count;i++)
      {
      ItemInfo item = Items[i];
      if(!item.Notified && Progress > item.Offset - TimeSpan.FromMilliseconds(1000))
        {
        item.Notified = true;
        if(player.NeedBackNotify())
          {
          player.StartBackNotify(item.FStart,0);
          AddSelfAndItemAndNextTo(AirPlayer.Instance.BackNotifyBuf,i);
          player.BackNotify();
          }
        }
      // A sub-item within 20 ms of its end is reported and removed; i is decremented so the
      // element shifted into slot i is still checked this tick.
      if(Progress > item.Offset + item.Duration - TimeSpan.FromMilliseconds(20))
        {
        player.ItemReport(this,i,time);
        Items.RemoveAt(i);
        i--;
        }
      }
    if(Progress >= Duration)
      {
      // Wait commands, and a TObjLoad with positive Duration whose TObj is still null, stay in
      // Play past their Duration instead of finishing.
      if(Cmd == CmdEnum.WaitShout || Cmd == CmdEnum.TObjWait || Cmd == CmdEnum.GpiWaitShout ||
        Cmd == CmdEnum.TObjLoad && Duration > TimeSpan.Zero && TObj == null) return false;
      SetState(StateEnum.Finish);
      return true;
      }
    return false;
    }

  public void TickShift(DateTimeOffset time)
    {
    if(State == StateEnum.None || Pause()) return;
    StartTime = time - Progress;
    }

  public void Take(AirItem item,DateTimeOffset time,bool play)
    {
    TookFrom = item;
    Cmd = item.Cmd;
    EraseRF();
    PlayError = false;
    if(item.File != null) File = new MediaFileInfo(item.File);
    if(item.Rpm != null)
      {
      Rpm = new RpmInfo();
      Rpm.From(item.Rpm,true);
      }
    Channel = item.Channel;
    DefaultId = item.DefaultId;
    Preload = item.Preload;
    GpiId = item.GpiId;
    Target = item.Target;
    Text = item.Text;
    Value = item.Value;
    Title = item.Title;
    Machine = item.Machine;
    Queue = item.Queue;
    Subject = item.Subject;
    Duration = item.Duration;
    FileDuration = item.FileDuration;
    In = item.In;
    Out = item.Out;
    Glued = item.Glued;
    InOutSetted = item.InOutSetted;
    FadeDuration = item.FadeDuration;
    WaitDuration = item.WaitDuration;
    WaitAllDecrease = item.WaitAllDecrease;
    SkipBlock = item.SkipBlock;
    Attributes = item.Attributes.ToList();
    SetStartTime(item.StartTime);
    if(play) item.State = StateEnum.Play;
    // SetStartTime zeroed Progress, so it is recomputed from time: a source start of 10:00:00
    // taken at 10:00:05 gives Progress 5s and Remains Duration minus 5s; taking before the start
    // clamps Progress to zero.
    Progress = (time - StartTime).Maxv(TimeSpan.Zero);
    Remains = Duration - Progress;
    PreparePartError = item.PreparePartError;
    ErrorText = item.ErrorText;
    Items.From(item.Items);
    // The first sub-item counts as already notified, and each FStart becomes the list FStart plus
    // the offset in seconds, e.g. 100 plus 2.5 for a 2.5s offset gives 102.5.
    if(Items.Count > 0)
      {
      Items[0].Notified = true;
      Items[0].Notified = true;
      foreach(ItemInfo info in Items) info.FStart = Items.FStart + info.Offset.TotalSeconds;
      }
    TObj = item.TObj;
    }

  public void SetNow(CmdEnum cmd,int num,TimeSpan fade,DateTimeOffset time)
    {
    TookFrom = null;
    PlayError = false;
    SetCmd(cmd,num);
    Duration = TimeSpan.Zero;
    FadeDuration = fade;
    SetStartTime(time);
    PreparePartError = false;
    TObj = null;
    }

  public void SetNowTitle(string file,string id,TimeSpan d,DateTimeOffset time)
    {
    TookFrom = null;
    PlayError = false;
    SetCmd(CmdEnum.TObjLoad,0,file,id);
    Duration = d;
    FadeDuration = TimeSpan.Zero;
    SetStartTime(time);
    PreparePartError = false;
    TObj = null;
    }

  public void SetNone()
    {
    Erase();
    PreparePartError = false;
    }

  public string OnQueryString()
    {
    return SM.New + Timecode.MakeTime(StartTime.TimeOfDay,100) - Timecode.MakeTime(Progress,100) - WaitDuration.ToInt() - (ItemString(null,false) ?? " 0");
    }

  public string StateString()
    {
    return SM.New + StartTime.SsOffsetString() - Timecode.MakeTime(Progress,100) - WaitDuration.ToInt() - ItemString(null,false);
    }

  public void FromStateString(string s)
    {
    StringParser data = new StringParser(s);
    DateTime d = data.GetWord().ToDate(DateTime.MinValue);
    TimeSpan st = data.GetWord().ToTimeSpan(TimeSpan.Zero);
    TimeSpan offset = data.GetWord().ToTimeSpanOffset(TimeSpan.Zero);
    DateTimeOffset time = new DateTimeOffset(d + st,offset);
    TimeSpan progress = data.GetWord().ToTimeSpan(TimeSpan.Zero);
    bool waitduration = data.GetWord().ToIInt(0) != 0;
    FromString(data.GetTail());
    SetStartTime(time);
    SetProgress(progress);
    WaitDuration = waitduration;
    // A restored item is never left playing: it is paused when it has a command and either time
    // left or a wait shout, otherwise None.
    State = Cmd != CmdEnum.None && (Progress < Duration || IsWaitShout()) ? StateEnum.Pause : StateEnum.None;
    }

  public void SetSync(TimeSpan time)
    {
    SyncTime = time;
    Sync = true;
    }
  }

public class BackWorker : DumpStepThread
  {
  bool Busy;
  bool Checked;
  BackWorkerTask Task;
  TimeSpan Timeout;
  List<Action> UrgentList;
  static BackWorker Instance;

  public BackWorker() : base("OnAir.BackWorker",System.Threading.ThreadPriority.BelowNormal)
    {
    UrgentList = new List<Action>();
    }

  void Execute()
    {
    if(Task == null) return;
    using(new Dump(Task.Action + " execute"))
      {
      try
        {
        Task.Execute();
        }
      catch(Exception e)
        {
        Task.Exception = e;
        }
      }
    Task.Duration = DateTimeOffset.Now - Task.StartTime;
    Common.AppDispatcher.BeginInvoke(new Action(Notify),System.Windows.Threading.DispatcherPriority.Normal);
    }

  /// <summary>
  /// Runs on the dispatcher; Busy stays set until here, so SetWorkTask rejects new tasks and Free
  /// reports false until the task's Notify has run.
  /// </summary>
  void Notify()
    {
    using(new Dump(SM.New + "OnAir.BackWorker " + Task.Action + " notify"))
      {
      Task.Notify();
      }
    if(Checked)
      {
      Log.DebugInfo(SM.New + "DebugInfo3: " + Task.Action + " done " + (DateTimeOffset.Now - Task.StartTime).TotalSeconds + " sec");
      }
    Task.Busy = false;
    Busy = false;
    Checked = false;
    Task = null;
    // Urgent actions queued while busy run here in order; one that throws is dropped and the
    // rest still run.
    while(UrgentList.Count > 0)
      {
      Action urgent = UrgentList[0];
      UrgentList.RemoveAt(0);
      try
        {
        urgent();
        }
      catch {}
      }
    }

  public void SetUrgent(Action action)
    {
    if(Busy) UrgentList.Add(action);
    else action();
    }

  public bool SetWorkTask(BackWorkerTask task,TimeSpan timeout)
    {
    if(Busy) return false;

    Busy = true;
    Checked = false;
    Task = task;
    Task.Busy = true;
    Timeout = timeout;
    return Invoke(new Action(Execute));
    }

  /// <summary>
  /// Polls every 5 ms until Busy clears or IsBusy is false, returning false if t runs out; the body
  /// runs at least once, so a zero t still checks once.
  /// </summary>
  public bool WaitFree(TimeSpan t)
    {
    using(new Dump(SM.New + "OnAir.BackWorker.WaitFree"))
      {
      DateTimeOffset end = DateTimeOffset.Now + t;
      do
        {
        if(!Busy) return true;
        if(!IsBusy) return true;
        System.Threading.Thread.Sleep(5);
        } while(DateTimeOffset.Now < end);
      }
    return false;
    }

  public void CheckTime()
    {
    // Logs once per task when it outlives Timeout, then sets Checked so later calls stay quiet; a
    // zero Timeout disables this.
    if(!Busy || !IsBusy || Checked || Timeout == TimeSpan.Zero) return;
    if(Task == null) return;
    if(Task.StartTime + Timeout > DateTimeOffset.Now) return;
    Checked = true;
    Log.DebugInfo(SM.New + "DebugInfo3: " + Task.Action + " executing " + Timeout.TotalSeconds + " sec");
    }

  public static void Init()
    {
    if(Instance == null) Instance = new BackWorker();
    }

  public static bool Free()
    {
    return Instance == null || !Instance.Busy;
    }

  public static bool SetTask(BackWorkerTask task,TimeSpan timeout)
    {
    return Instance != null && Instance.SetWorkTask(task,timeout);
    }

  public static bool Wait(TimeSpan t)
    {
    return Instance == null || Instance.WaitFree(t);
    }

  public static void Close()
    {
    if(Instance != null && Wait(TimeSpan.FromSeconds(100000)))
      Instance.Exit();
    }

  public static void Check()
    {
    if(Instance != null) Instance.CheckTime();
    }

  public static void Urgent(Action action)
    {
    if(Instance == null) action();
    else Instance.SetUrgent(action);
    }
  }

public class BackWorkerTask
  {
  public bool Busy;
  public DateTimeOffset StartTime;
  public TimeSpan Duration;
  public string Action;
  public Exception Exception;

  /// <summary>
  /// StartTime is taken at construction, so CheckTime and the logged times count from when the task
  /// object was made, not from when it was handed over.
  /// </summary>
  public BackWorkerTask()
    {
    Busy = true;
    StartTime = DateTimeOffset.Now;
    }

  public virtual void Execute() {}
  public virtual void Notify() {}
  }
}
