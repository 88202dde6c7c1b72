/*
 * Prepares playlist items for playout in the background and applies settings changes to the player
 * engine, inputs and title runtime. A TBackPrep task captures an item as one or more TPrepItem
 * parts or one TRpmPrepItem, runs them through BackWorker, and TestPrepare is polled until the
 * item can be marked Ready, Error or None. AirPlayerSets pushes configuration from Settings into
 * AirPlayer, saves and restores player state through Settings.Restore, and retries engine and
 * title connections by counting calls to CheckAndReconnect. It also maps eight GPI handles to
 * audio line volumes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Common;
using DrateBex;
using DrateBex.ComWrappers;
using EvveVex;
using SLOnAirIcons;

namespace DalriFen {
  /// <summary>
  /// Copies the item's file, mode and in/out points at construction, so later edits to the item do
  /// not change a prepare already queued.
  /// </summary>
  public class TPrepItem {
    public string File;
    public WavModeEnum Wav;
    public double In;
    public double Out;
    public double Duration;
    public PrepEnum Prep;
    public TObjFace TObj;
    public TPrepItem(AirItem item) {
      Prep=item.GetPrep();
      File=item.File.File;
      Wav=item.File.WavMode;
      // Out is 0 when no in/out range is set; In is still copied either way.
      Out=item.InOutSetted ? item.Out.TotalSeconds : 0;
      In=item.In.TotalSeconds;
      TObj=item.TObj;
    }
    /// <summary>
    /// Routes to the title object's own prepare when the item has one, otherwise to the player slot
    /// named by Prep; returns the error report, or null on success, and fills Duration.
    /// </summary>
    public string Prepare() {
      return TObj!=null ? TObj.WaitPrepare(File,In,Out,out Duration).ErrorReportOrNull() : AirPlayer.Instance.WaitPrepare(Prep,File,In,Out,Wav,out Duration).ErrorReportOrNull();
    }
    /// <summary>
    /// Appends this part after an earlier Prepare; it always goes through the player and ignores
    /// TObj and Prep.
    /// </summary>
    public string AddPrepare() {
      return AirPlayer.Instance.AddPrepare(File,In,Out,Wav,out Duration).ErrorReportOrNull();
    }
  }

  public class TRpmPrepItem {
    public string Id;
    public string Server;
    public bool PostPlay2;
    public double Skip;
    public double Duration;
    public TRpmPrepItem(AirItem item) {
      Id=item.Rpm.IdStr;
      Server=item.Rpm.Server;
      // PostPlay2 is true unless GetPostPlay2 returns false.
      PostPlay2=item.Rpm.GetPostPlay2()!=false;
      Skip=0;
    }
    public string Prepare() {
      return AirPlayer.Instance.WaitPrepare(Id,Server,PostPlay2,Skip,out Duration).ErrorReportOrNull();
    }
  }

  /// <summary>
  /// Holds at most one preparation at a time. StartPrep, then any AddPrep calls, then FinishPrep
  /// queue it; Execute runs the parts; TestPrepare is polled until it returns true.
  /// </summary>
  public class TBackPrep:BackWorkerTask {
    public AirItem Item;
    public List<TPrepItem> Preps=new List<TPrepItem>();
    public TRpmPrepItem Rpm;
    /// <summary>
    /// Set when Reset arrives while the task is Busy, so the reset is carried out later in Notify
    /// instead of during Execute.
    /// </summary>
    public bool NeedReset;
    public string Result;
    public PrepEnum Prep;
    public TObjFace TObj;
    public void StartPrep(AirItem item) {
      // Returns without doing anything when the worker is occupied, so nothing is prepared for the
      // item in that case.
      if (!BackWorker.Free()) return;
      Busy=true;
      Item=item;
      TObj=item.TObj;
      NeedReset=false;
      Preps.Clear();
      Rpm=null;
      if (item.Rpm!=null) {
        // Remote items always use the Back slot; file items take the slot from their first part.
        Prep=PrepEnum.Back;
        Action="Prepare "+Item.Rpm.FullName;
        Rpm=new TRpmPrepItem(item);
      }
      else {
        Action="Prepare "+Item.File.File;
        Preps.Add(new TPrepItem(item));
        Prep=Preps[0].Prep;
      }
      AirPlayer.Instance.SetPrepareBusy(Prep);
    }
    public void AddPrep(AirItem item) {
      Preps.Add(new TPrepItem(item));
    }
    public void FinishPrep() {
      // Nothing runs until this hands the task to BackWorker, so extra parts must be added with
      // AddPrep before it.
      BackWorker.SetTask(this,TimeSpan.Zero);
    }
    private double ResultDuration() {
      return Rpm!=null ? Rpm.Duration : Preps[0].Duration;
    }
    public override void Execute() {
      if (Rpm!=null) Result=Rpm.Prepare();
      else {
        Result=Preps[0].Prepare();
        // Stops calling AddPrepare once a part fails, leaving Result holding the first error; for
        // example, if part 1 fails, parts 2 and 3 are never added.
        for (int n=1;n<Preps.Count;n++) if (Result==null) Result=Preps[n].AddPrepare();
      }
    }
    /// <summary>
    /// Performs a reset that was deferred because it came in while the task was Busy, then drops
    /// the parts so they are not used again.
    /// </summary>
    public override void Notify() {
      if (NeedReset) {
        DoReset();
        Rpm=null;
        Preps.Clear();
        NeedReset=false;
      }
    }
    public void Reset() {
      if (Busy) NeedReset=true;
      else DoReset();
      // Item is cleared at once even when the reset itself is deferred, so a later TestPrepare for
      // the old item reports the misplace error.
      Item=null;
    }
    /// <summary>
    /// Ignores resets aimed at a slot other than the one this task prepared.
    /// </summary>
    public void Reset(PrepEnum prep) {
      if (prep!=Prep) return;
      Reset();
    }
    private void DoReset() {
      if (TObj!=null) TObj.ResetPreload();
      else AirPlayer.Instance.ResetPrepare(Prep);
    }
    /// <summary>
    /// Returns false while the result is not known yet, so the caller polls again; returns true
    /// once the item's State has been set.
    /// </summary>
    public bool TestPrepare(AirItem item) {
      if (Busy) return false;
      if (item!=Item) {
        item.State=StateEnum.Error;
        item.ErrorText="Prepare misplace bug";
        return true;
      }
      if (Result!=null) {
        item.State=StateEnum.Error;
        item.ErrorText=SM.New+"Failed"-Action-Result;
        Trace.WriteLine(item.ErrorText);
        return true;
      }
      AirPlayer player=AirPlayer.Instance;
      switch (player.GetPrep(Prep,item.TObj)) {
        case PrepState.Busy: return false;
        case PrepState.Error:
          item.State=StateEnum.Error;
          item.ErrorText=player.PrepErrorText(item);
          Trace.WriteLine(item.ErrorText);
          return true;
        case PrepState.Ready:
          item.State=StateEnum.Ready;
          item.ErrorText=player.PrepErrorText(item);
          item.PreparePartError=!item.ErrorText.IsEmpty();
          // For a super file whose duration was not edited by hand, the duration is the sum of its
          // parts, e.g. parts of 10.5 s and 20 s give 30.5 s.
          if (Rpm!=null) item.Duration=TimeSpan.FromSeconds(Rpm.Duration);
          else if (!item.EditDuration()&&item.File!=null&&item.File.IsSuper) {
            double duration=0;
            foreach (TPrepItem p in Preps) duration+=p.Duration;
            item.Duration=TimeSpan.FromSeconds(duration);
          }
          player.GetClipInfo(item);
          return true;
        default:
          Trace.WriteLine(SM.New+"TestPrepare None "+player.GetPrep(Prep));
          item.State=StateEnum.None;
          return true;
      }
    }
  }

  /// <summary>
  /// Bridges Settings and AirPlayer: pushes configuration into the player, reads live state back
  /// into settings and raises change events for listeners.
  /// </summary>
  public class AirPlayerSets {
    private AirPlayer Player;
    private Settings Sets;
    /// <summary>
    /// Count calls to CheckAndReconnect while the engine or title runtime is down; a reconnect is
    /// tried when a count reaches its limit.
    /// </summary>
    private int TestEngineCount;
    private int TestTitlesCount;
    private string _SettingsString;
    private string _RestoreString;
    private List<GPIInputHandleBindName> InputHandles;
    public event Action DeviceChange;
    public event Action InputsChange;
    public event Action TitlesChange;
    public event Action ButtonsChange;

    /// <summary>
    /// Message texts formatted with a time or joined with error text before they go to the log and
    /// the notify window.
    /// </summary>
    private static TransString mRestore="#Restore state from record {0}";
    private static TransString mRestoreTime="#Restore state from time {0}";
    private static TransString mEngineStopped="#Engine failure detected";
    private static TransString mReconnected="#Engine reconnected";
    private static TransString mTitlesStopped="#Title runtime failure detected";
    private static TransString mTitlesReconnected="#Title runtime reconnected";

    public AirPlayerSets() {
      Player=AirPlayer.Instance;
      Sets=Settings.Instance;
      InputHandles=new List<GPIInputHandleBindName>();
      // One handle per audio line, indices 0 to 7.
      for (int n=0;n<8;n++) InputHandles.Add(new GPIInputHandleBindName());
    }

    public GPIInputHandleBindName InputHandle(int src) {
      // Returns null for an index outside 0 to 7.
      return InputHandles.ElementAtOrDefault(src);
    }

    public void OnDeviceChange() {
      if (DeviceChange!=null) DeviceChange();
    }

    public void OnInputsChange() {
      if (InputsChange!=null) InputsChange();
    }

    public void OnTitlesChange() {
      if (TitlesChange!=null) TitlesChange();
    }

    public void OnButtonsChange() {
      if (ButtonsChange!=null) ButtonsChange();
    }

    public bool CheckTitles() {
      TestTitlesCount=0;
      return SLTMTitleFace.Instance.Init();
    }
    public bool CheckEngine(bool report) {
      TestEngineCount=0;
      SetsConfiguration cfg=Sets.Configuration;
      // Resetting the counter here means the next automatic retry is another 200 calls away,
      // whether or not this attempt succeeds.
      return Player.SetDevice(cfg.Category.Str,cfg.Device.Str,cfg.DeviceName.Str,cfg.UseAsBack.Val,cfg.BackMemory.Val,cfg.ReadBuffer.Val,cfg.UseAsFore.Val,cfg.ForeMemory.Val,report,cfg.SeparateProcess.Val);
    }
    /// <summary>
    /// Order matters: the engine is opened first, so the category and device it picked can be
    /// written back into settings before inputs and titles are configured.
    /// </summary>
    public void DeviceChanged() {
      SetsConfiguration cfg=Sets.Configuration;
      bool setInputs=false;
      SetMinimalWatchDogTimeout();
      CheckEngine(true);
      if (cfg.Category.Str==null&&Player.Target.Mgr!=null) cfg.Category.Str=Player.Target.Mgr.Name;
      if (cfg.Device.Str==null&&Player.Target.Target!=null) {
        cfg.Device.Str=Player.Target.Target.Name;
        cfg.DeviceName.Str=Player.Target.Target.UserName;
        // An empty device setting means the device was just chosen, so the input layout is taken
        // from the device instead of from stored settings.
        setInputs=true;
      }
      Player.SetScale(Sets.General.ScaleImages.Val,Sets.General.ScaleImagesAdvanced.Val);
      if (Player.EnBack) {
        Player.SetLiveSet(Sets.Inputs.LiveSet.LiveSet);
        // Default pictures are set only when a path is configured; ScaleChanged sets them even
        // when empty.
        if (!Sets.Misc.DefPict1.Str.IsEmpty()) Player.SetDefaultPict(1,Sets.Misc.DefPict1.Str);
        if (!Sets.Misc.DefPict2.Str.IsEmpty()) Player.SetDefaultPict(2,Sets.Misc.DefPict2.Str);
      }
      Player.BackFadeDuration=Sets.Misc.BackFadeDuration.Val;
      Player.LogoFadeDuration=Sets.Misc.LogoFadeDuration.Val;
      if (Player.Valid) cfg.LastParams.Val=Player.GetTargetParams();
      OnDeviceChange();
      if (setInputs) ResetInputs();
      else InputsChanged();
      TitleConfigChanged();
    }
    public void SetMinimalWatchDogTimeout() {
      Player.SetMinimalWatchDogTimeout(Sets.Misc.MinimalWatchDogTimeoutSec.Val);
    }
    public void InputsChanged() {
      SetsInputs inp=Sets.Inputs;
      Player.SetVLines(false,inp.Input1.Enabled.Val,inp.Input2.Enabled.Val,inp.Input3.Enabled.Val,inp.Input4.Enabled.Val,inp.Input5.Enabled.Val,inp.Input6.Enabled.Val,inp.Aux.Enabled.Val);
      for (int n=1;n<8;n++) SetALine(n,inp.ALine(n).Audio);
      SaveLiveSet();
      InputHandlesChanged();
    }
    public void InputHandlesChanged() {
      for (int n=0;n<8;n++) {
        SetsInputLine line=Sets.Inputs.ALine(n);
        string gpi=n==0||line.Enabled.Val ? line.VolumeGPI.Str : null;
        InputHandle(n).SetName(gpi,true);
      }
      OnInputsChange();
    }
    /// <summary>
    /// Looks the stored line name up in the list of lines the player offers. If it is not found,
    /// the player's current index is kept and its name is written back, e.g. index 2 in a list of 4
    /// stores lines[2].
    /// </summary>
    private void SetALine(int num,EvveVex.Item item) {
      List<string> lines=Player.GetALines(num);
      int line=lines.IndexOf(item.Str);
      if (line<0) {
        line=Player.GetALine(num);
        if (line>=0&&line<lines.Count) item.Str=lines[line];
      }
      if (num==7&&!Player.EnAux) line=-1;
      Player.SetALine(num,line);
    }
    private void SaveLiveSet() {
      string set=Player.GetLiveSet();
      // Keeps the stored live set when the player returns none.
      if (set!=null) Sets.Inputs.LiveSet.LiveSet=set;
    }
    public void SaveVolumes() {
      SetsInputs inp=Sets.Inputs;
      for (int n=0;n<8;n++) inp.ALine(n).Volume.Val=Player.Volume(n);
    }
    public void LoadVolumes() {
      SetsInputs inp=Sets.Inputs;
      for (int n=0;n<8;n++) Player.SetVolume(n,inp.ALine(n).Volume.Val);
    }
    public void SaveMutes() {
      SetsInputs inp=Sets.Inputs;
      for (int n=0;n<8;n++) inp.ALine(n).Mute.Val=Player.Mute(n);
    }
    public void LoadMutes() {
      SetsInputs inp=Sets.Inputs;
      for (int n=0;n<8;n++) Player.SetMute(n,inp.ALine(n).Mute.Val);
    }
    public void SaveInputs() {
      SaveLiveSet();
      SaveVolumes();
      SaveMutes();
    }
    /// <summary>
    /// Takes the enabled flags from the player, stores them with the live set, volumes and mutes,
    /// and then applies them back through InputsChanged.
    /// </summary>
    public void ResetInputs() {
      Player.ResetInputSettings();
      SetsInputs inp=Sets.Inputs;
      inp.Input1.Enabled.Val=Player.En1;
      inp.Input2.Enabled.Val=Player.En2;
      inp.Input3.Enabled.Val=Player.En3;
      inp.Input4.Enabled.Val=Player.En4;
      inp.Input5.Enabled.Val=Player.En5;
      inp.Input6.Enabled.Val=Player.En6;
      inp.Aux.Enabled.Val=Player.EnAux;
      SaveInputs();
      InputsChanged();
    }
    public void TitleConfigChanged(bool warnings = false) {
      Player.SetTitleConfig(Sets.Titles.Project.Str,Sets.Titles.Logotype.Str,warnings,Sets.Titles.ZOffset.Val);
      if (Sets.Titles.AutoAssign.Val) {
        // With auto-assign on, object names 1 to 8 are taken from the title project and overwrite
        // the configured ones.
        for (int n=1;n<=8;n++) Sets.Titles.SetObjectName(n,Player.GetTitleObjName(n));
      }
      TitleObjectsChanged();
      MainPartFiles.Instance.ResetPage();
    }
    public void TitleObjectsChanged() {
      SetsTitles ttl=Sets.Titles;
      // Slot 0 is the logotype; slots 1 to 8 are the configured title objects.
      Player.SetTitleObjName(0,ttl.Logotype.Str);
      for (int n=1;n<=8;n++) {
        Player.SetTitleObjName(n,ttl.Object(n).Name.Str);
        SLTMTitleFace.Instance.SetNext(n,ttl.Object(n).Next.Val);
      }
      OnTitlesChange();
    }
    public void ButtonsChanged() {
      OnButtonsChange();
    }
    public void ScaleChanged() {
      Player.SetScale(Sets.General.ScaleImages.Val,Sets.General.ScaleImagesAdvanced.Val);
      if (Player.EnBack) {
        Player.SetDefaultPict(1,Sets.Misc.DefPict1.Str);
        Player.SetDefaultPict(2,Sets.Misc.DefPict2.Str);
      }
    }
    public void TimeOptionsChanged() {
      if (Sets.Time.UseTimeServer.Val) SLTimeServer.Instance.Init();
      else SLTimeServer.Instance.Close();
      Timecode.TimeRate=FRate(Sets.Time.DurationRate.Val);
      Timecode.FadeRate=FRate(Sets.Time.FadeRate.Val);
      Player.ChangeCount++;
      AirListManager.Instance.UpdateAll();
      MainPartFiles.Instance.ResetPage();
      MainPartFiles.Instance.partCommands.UpdateTimes();
      if (SettingWindow.Info.Instance!=null) SettingWindow.Info.Instance.partDefParams.Show();
    }
    /// <summary>
    /// Only 25 and 30 are kept; any other value, such as 24, becomes 100.
    /// </summary>
    private int FRate(int value) {
      switch (value) {
        case 25: return 25;
        case 30: return 30;
        default: return 100;
      }
    }
    public void Save() {
      // The cached XML strings are cleared even when saving is disabled, so the next
      // SettingsString or RestoreString call rebuilds them.
      _SettingsString=null;
      _RestoreString=null;
      if (!Sets.CanSave) return;
      SetsRestore restore=Sets.Restore;
      if (Player.Valid) {
        restore.Valid=true;
        restore.Player.CurrentTime.Val=Player.CurrentTime;
        restore.Player.Paused.Val=Player.Paused;
        restore.Player.Logo.Val=Player.Logo;
        restore.Player.Titling.Val=Player.Titling;
        restore.Player.AuxActive.Val=Player.AuxActive;
        restore.Player.Video.Str=Player.Video.StateString();
        restore.Player.Sound.Str=Player.Sound.StateString();
        restore.Player.Title.Str=Player.Title.StateString();
        restore.Player.Pause.Str=Player.Pause.StateString();
        // Title object states are replaced only while the title runtime is connected; otherwise
        // the previously saved states stay.
        if (SLTMTitleFace.Instance.Connected) {
          restore.TitleObjects.Clear();
          foreach (TObjFace obj in SLTMTitleFace.Instance.Objects) {
            restore.TitleObjects.Add(new Item { Str=obj.StateString() });
          }
        }
      }
      AirListManager.Instance.Save();
      AppWork.Save();
      Log.Save();
    }
    /// <summary>
    /// The player starts paused; if a saved state exists it replaces that, and in both cases logo,
    /// titling, aux and pause are applied to the engine afterwards.
    /// </summary>
    public void Restore(bool schedule,bool files) {
      Messager.Instance.AskDevice();
      GpiManager.Instance.CheckInputs();
      Player.Restore=true;
      Player.Paused=true;
      SetsRestore restore=Sets.Restore;
      if (restore.Valid) {
        TransString msg=mRestore.Format(restore.Player.CurrentTime.Val.SecString());
        Log.Mess(msg.Default);
        NotifyWindow.Message(msg);
        Player.RestoreCurrentTime=restore.Player.CurrentTime.Val;
        Player.Paused=restore.Player.Paused.Val;
        Player.Logo=restore.Player.Logo.Val;
        Player.Titling=restore.Player.Titling.Val;
        Player.AuxActive=restore.Player.AuxActive.Val;
        Player.Video.FromStateString(restore.Player.Video.Str);
        Player.Sound.FromStateString(restore.Player.Sound.Str);
        Player.Title.FromStateString(restore.Player.Title.Str);
        Player.Pause.FromStateString(restore.Player.Pause.Str);
        foreach (Item setObj in restore.TitleObjects) {
          SLTMTitleFace.Instance.SetStateString(setObj.Str);
        }
      }
      Player.InitCalcStop();
      AirListManager.Instance.Restore(schedule,files);
      Player.SetLogo(Player.Logo);
      Player.SetTitling(Player.Titling,false);
      Player.SetAux(Player.AuxActive);
      Messager.Instance.Logo(Player.Logo);
      Messager.Instance.Titling(Player.Titling);
      Player.SetPause(Player.Paused,true);
      // The watchdog runs only when playing and the player says it should; KickTheDog(0) follows.
      Player.DogActive=!Player.Paused&&Player.ShouldDogActive();
      Player.KickTheDog(0);
    }

    /// <summary>
    /// Resumes from a given time and list position instead of the saved record, forcing playback
    /// unpaused; aux and saved title object states are not applied here.
    /// </summary>
    public void RestoreFrom(DateTimeOffset time,int position) {
      Messager.Instance.AskDevice();
      GpiManager.Instance.CheckInputs();
      Player.Restore=true;
      Player.Paused=true;
      TransString msg=mRestoreTime.Format(time.SecString());
      Log.Mess(msg.Default);
      NotifyWindow.Message(msg);
      Player.RestoreCurrentTime=time;
      Player.Paused=false;
      Player.Force();
      Player.InitCalcStop();
      AirListManager.Instance.RestoreFrom(position);
      Player.SetLogo(Player.Logo);
      Player.SetTitling(Player.Titling,false);
      Messager.Instance.Logo(Player.Logo);
      Messager.Instance.Titling(Player.Titling);
      Player.SetPause(Player.Paused,true);
      Player.DogActive=!Player.Paused&&Player.ShouldDogActive();
    }
    private void Reconnect() {
      // Saving is disabled for the duration, so nothing written during reconnect can overwrite the
      // state saved before the engine was closed.
      Sets.CanSave=false;
      Player.KickTheDog(0);
      Player.DogActive=false;
      DeviceChanged();
      // The saved state is restored, and the watchdog turned back on, only when the reconnected
      // device provides the background output that was declared.
      if (Player.DeclBack==Player.EnBack) {
        Restore(false,false);
        Player.DogActive=true;
      }
      Sets.CanSave=true;
    }
    public void CheckAndReconnect() {
      using (Dump.Of(CheckAndReconnect)) {
        // Skipped while a restore is running. The state is saved before Close so the later Restore
        // uses what was playing at failure.
        if (!Player.Restore&&Player.EngineStopped) {
          Player.EngineStopped=false;
          TransString msg=TSM.New+mEngineStopped+TSM.NL+Player.ErrorText;
          Log.MessTimeCurrent(msg.Default);
          NotifyWindow.Error(msg);
          Save();
          Player.Close();
          Reconnect();
        }
        if (!Player.Valid&&Sets.Configuration.Reconnect.Val) {
          // The count stops at 200; once there, each call tries CheckEngine, which sets it back to
          // 0, so retries happen every 200 calls.
          if (TestEngineCount<200) TestEngineCount++;
          if (TestEngineCount==200&&Sets.Configuration.Reconnect.Val) {
            if (CheckEngine(false)) {
              Player.KickTheDog(0);
              Player.DogActive=false;
              Instance.DeviceChanged();
              Restore(false,false);
              Player.DogActive=true;
              Sets.CanSave=true;
              if (Player.Valid) {
                Log.MessTimeCurrent(mReconnected.Default);
                NotifyWindow.Message(mReconnected);
              }
            }
          }
        }
      }
      // Title reconnection is attempted only once the engine is valid.
      if (Player.Valid) TitlesCheckAndReconnect();
    }
    private void TitlesCheckAndReconnect() {
      using (Dump.Of(TitlesCheckAndReconnect)) {
        if (SLTMTitleFace.Instance.ManagerFailed) {
          SLTMTitleFace.Instance.ManagerFailed=false;
          TransString msg=TSM.New+mTitlesStopped;
          Log.MessTimeCurrent(msg.Default);
          NotifyWindow.Error(msg);
          Save();
          SLTMTitleFace.Instance.Close();
        }
        // Title reconnects apply only when foreground output is declared, and are tried every 50
        // calls in the same way as engine retries.
        if (Player.DeclFore&&!SLTMTitleFace.Instance.Connected&&Sets.Configuration.Reconnect.Val) {
          if (TestTitlesCount<50) TestTitlesCount++;
          if (TestTitlesCount==50&&Sets.Configuration.Reconnect.Val) {
            if (CheckTitles()) {
              TitleConfigChanged();
              SetsRestore restore=Sets.Restore;
              // Title object states come from the last Save, so they reflect the moment before the
              // title runtime was closed.
              foreach (Item setObj in restore.TitleObjects) {
                SLTMTitleFace.Instance.SetStateString(setObj.Str);
              }
              Player.SetLogo(Player.Logo);
              Player.SetTitling(Player.Titling,false);
              Log.MessTimeCurrent(mTitlesReconnected.Default);
              NotifyWindow.Message(mTitlesReconnected);
            }
          }
        }
      }
    }
    /// <summary>
    /// Built lazily and kept until the next Save clears it.
    /// </summary>
    public string SettingsString() {
      if (_SettingsString==null) _SettingsString=Sets.ToXmlString();
      return _SettingsString;
    }
    public string RestoreString() {
      if (_RestoreString==null) _RestoreString=Sets.Restore.ToXmlString();
      return _RestoreString;
    }

    public void MirrSaveIdle(bool erase = true) {
      // The schedules are erased only when asked (a settings import keeps them).
      if (erase) {
        AirListManager.Instance.List1.EraseList(true);
        AirListManager.Instance.List2.EraseList(true);
      }
      // Output is stopped, the title project is unloaded and GPI and the remote manager are
      // closed.
      Player.VideoStop();
      Player.TitleStop();
      Player.SoundStop();
      Player.SetTitleConfig(null,null,false,0);
      MainPartFiles.Instance.SetPageSet(MainPartFiles.PageSet.Schedule,0);
      GpiManager.Instance.Close();
      RpmManager.Instance.Close();
    }
    public void MirrSaveRestore() {
      // Saving is switched off before settings are reapplied.
      Player.KickTheDog(10000);
      Sets.CanSave=false;
      MainWindow.Info.Instance.ApplySettings(false);
    }
    public void ProcessHandles() {
      // num follows the list position, including invalid handles, so it matches the audio line
      // index.
      int num=0;
      foreach (GPIInputHandleBindName ih in InputHandles) {
        if (ih.Valid) {
          int? val=ih.GetValue(-96,0);
          // A command is issued only when the GPI value, read with -96 and 0 as bounds, differs
          // from the line's current volume, so an unchanged input sends nothing.
          if (val!=null&&val!=Player.Volume(num)) {
            AirCommands.Instance.Command("GPI event {"+ih.Name+"}",SM.New+"Player.SetVolume"-num-val.Value,true,true);
          }
        }
        num++;
      }
    }
    /// <summary>
    /// Created when the class is first used; the constructor reads AirPlayer.Instance and
    /// Settings.Instance at that point.
    /// </summary>
    public static AirPlayerSets Instance=new AirPlayerSets();
  }
}
