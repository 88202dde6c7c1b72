/*
 * Holds one play-list entry: a command kind in Cmd plus the file, timing, title, target and state
 * fields that kind uses. Groups of Cmd values are tested by the many switch predicates, which
 * editors and loaders use to decide what may be edited, prepared or sealed. SetCmd,
 * SetFileDuration, SetInOut and SetFade keep Duration, In, Out and FadeDuration consistent with
 * each other. ItemString writes a one-line text form and FromString parses it back, while the XML
 * form is handled by AirItemXml. FromString calls Erase first and then SetCmd, which resets
 * timing, so parsed times are held in locals and applied only afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.Windows.Media;
using Common;

namespace DalriFen
{
  public class AirItem
  {
    /// <summary>
    /// Shared by every AirItem: SetCmd and FromString increment it for each wait command and copy
    /// the new value into BlockId, so each wait item gets a fresh block number.
    /// </summary>
    static public long BlockIdCount = 0;
    /// <summary>
    /// Mark name that IsAdMark, MarkStr and SetMark treat specially; for such marks a numeric
    /// MarkId travels with the name as "SCTE35/id".
    /// </summary>
    public const string AdMark = "SCTE35";

    public CmdEnum Cmd;
    /// <summary>
    /// Run-time state; Error() counts Error, Invalid and Warning here, and Release() resets it to
    /// None unless it is Error.
    /// </summary>
    public StateEnum State;
    /// <summary>
    /// Result of file checks, kept apart from State; CheckFileExist sets Error here, and
    /// SetFileDuration clears a Warning once a duration is known.
    /// </summary>
    public StateEnum CheckState;
    public MediaFileInfo File;
    public RpmInfo Rpm;
    public string Value;
    public string ErrorText;
    public string Title;
    public string Machine;
    public string Queue;
    public string Subject;
    public string Text;
    public string GpiId;
    public string Target;
    public string Mark;
    public string Original;
    public int Channel;
    public int DefaultId;
    public int MarkId;
    /// <summary>
    /// Tri-state: null means the item does not set the flag, so StrFlags adds no word for it;
    /// SetLogo only stores a value where CheckLogo allows it.
    /// </summary>
    public bool? Logo = null;
    public bool? Titles = null;
    public bool PLogo = false;
    public bool PTitles = false;

    public TimeSpan FadeDuration;
    public TimeSpan Preload;
    public TimeSpan Duration;
    public TimeSpan FileDuration;
    /// <summary>
    /// In and Out are offsets into the file; they only mean a sub-range when InOutSetted is true,
    /// otherwise Out simply equals In + Duration.
    /// </summary>
    public TimeSpan In;
    public TimeSpan Out;
    public TimeSpan WaitAllDecrease;
    public TimeSpan WaitAllLate;
    /// <summary>
    /// Negative means the wait time has passed (Late()); StrLate shows positive values with a
    /// leading '+'.
    /// </summary>
    public TimeSpan LateTime;
    public DateTimeOffset StartTime;

    /// <summary>
    /// True when In/Out select a part of the file; SetFileDuration clears it when the range grows
    /// back to the whole file.
    /// </summary>
    public bool InOutSetted;
    /// <summary>
    /// False means the duration is shown and written in parentheses; FromString keeps a false value
    /// only for commands where CheckDuration() is true.
    /// </summary>
    public bool WaitDuration = true;
    public bool WaitActive;
    public bool SkipBlock;
    public bool RpmRepeat = false;
    public bool ScriptRepeat = false;
    public bool Glued;
    public bool Forced;
    public GpiEnum GpiWhat;
    public List<XAttribute> Attributes = new List<XAttribute>();
    public long ChangeCount = 0;

    /// <summary>
    /// Non-zero only for wait items; taken from BlockIdCount.
    /// </summary>
    public long BlockId = 0;
    public bool PreparePartError;
    public DateTimeOffset PrepErrorTime;
    public DateTimeOffset StartPrepareTime;
    public int PrepareWaitCount = 0;
    /// <summary>
    /// Items loaded for the item while it is Loading, Ready or Sealed; StrItems shows these in
    /// those states and File.List otherwise.
    /// </summary>
    public ItemsInfo Items = new ItemsInfo();
    public TimeSpan BlockOffset;
    public bool IsChecked;
    public TObjFace TObj;
    public Color Color;

    /// <summary>
    /// SetCmd is skipped for CmdEnum.None, so such an item keeps null file data and zero timing.
    /// IsChecked is set true after SetCmd, overriding the IsService() value SetCmd leaves there.
    /// </summary>
    public AirItem( CmdEnum cmd, int num = 0)
    {
      if (cmd != CmdEnum.None)
        SetCmd(cmd, num);
      IsChecked = true;
      Color = Colors.Transparent;
    }
    
    public bool IsBackFile()
    {
      return IsBack() && IsFile();
    }

    public bool IsForeFile()
    {
      return IsFore() && IsFile();
    }

    public bool IsSoundFile()
    {
      return IsSound() && IsFile();
    }

    /// <summary>
    /// An item may be sealed if it is foreground, background or sound, a title-object load, or one
    /// of the FreeSeal commands that need no preparation.
    /// </summary>
    public bool CanSeal()
    {
      return IsFore() || IsBack() || IsSound() || IsTObjLoad() || FreeSeal();
    }

    /// <summary>
    /// Only these two commands carry WaitAllDecrease and WaitAllLate, which WaitLate and the text
    /// forms read.
    /// </summary>
    public bool EditPause()
    {
      return Cmd == CmdEnum.PauseAllFinish  || Cmd == CmdEnum.TObjWait;
    }

    public string FileStr()
    {
      return File == null ? null : File.File;
    }

    public WavModeEnum WavMode()
    {
      return File == null ? WavModeEnum.None : File.WavMode;
    }

    public bool None()
    {
      return State == StateEnum.None;
    }

    public bool Loading()
    {
      return State == StateEnum.Loading;
    }

    public bool GlueLoading()
    {
      return State == StateEnum.GlueLoading;
    }

    public bool LoadingOrGlue()
    {
      return State == StateEnum.Loading || State == StateEnum.GlueLoading;
    }

    public bool Ready()
    {
      return State == StateEnum.Ready;
    }

    public bool GlueReady()
    {
      return State == StateEnum.GlueReady;
    }

    public bool ReadyOrGlue()
    {
      return State == StateEnum.Ready || State == StateEnum.GlueReady;
    }

    public bool Sealed()
    {
      return State == StateEnum.Sealed;
    }

    public bool GlueSealed()
    {
      return State == StateEnum.GlueSealed;
    }

    public bool SealedOrGlue()
    {
      return State == StateEnum.Sealed || State == StateEnum.GlueSealed;
    }

    public bool Play()
    {
      return State == StateEnum.Play;
    }

    public bool Pause()
    {
      return State == StateEnum.Pause;
    }

    public bool Finish()
    {
      return State == StateEnum.Finish;
    }

    /// <summary>
    /// Warning counts as an error here; ErrNoWarn below drops Warning only for CheckState, not for
    /// State.
    /// </summary>
    public bool Error()
    {
      return State == StateEnum.Error || State == StateEnum.Invalid || State == StateEnum.Warning;
    }

    public bool CheckError()
    {
      return CheckState == StateEnum.Error || CheckState == StateEnum.Invalid || CheckState == StateEnum.Warning;
    }
    public bool CheckErrNoWarn()
    {
      return CheckState == StateEnum.Error || CheckState == StateEnum.Invalid;
    }

    public bool Errors()
    {
      return Error() || CheckError();
    }

    public bool ErrNoWarn()
    {
      return Error() || CheckErrNoWarn();
    }

    public bool Warning()
    {
      return CheckState == StateEnum.Warning;
    }

    /// <summary>
    /// Commands whose length is typed in by the user rather than taken from a file; SetInOut and
    /// SetFade use this to change Duration directly.
    /// </summary>
    public bool EditDuration()
    {
      switch (Cmd)
      {
        case CmdEnum.Pause:
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.Pict:
        case CmdEnum.SoundOff:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
        case CmdEnum.Title:
        case CmdEnum.TitleOff:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Glued items never get a fade of their own, whatever the command; SetFade then forces
    /// FadeDuration to zero.
    /// </summary>
    public bool EditFade()
    {
      if (Glued)
        return false;

      switch (Cmd)
      {
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.RPM:
        case CmdEnum.Sound:
        case CmdEnum.SoundOff:
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleOff:
        case CmdEnum.TitleScript:
        case CmdEnum.TObjLoad:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
        case CmdEnum.WaitTime:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Only films and sounds may be trimmed, and not when their file reports IsSuper.
    /// </summary>
    public bool EditInOut()
    {
      switch(Cmd)
      { 
        case CmdEnum.Film:
        case CmdEnum.Sound:
          if( File != null && File.IsSuper)
            return false;
          return true;
      }
      return false;
    }

    /// <summary>
    /// An in/out range of zero length, In equal to Out, marks the item as one to skip.
    /// </summary>
    public bool SkipInOut()
    {
      return InOutSetted && In == Out;
    }

    public bool EditName()
    {
      switch (Cmd)
      {
        case CmdEnum.Comment:
        case CmdEnum.Pause:
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.WaitManual:
        case CmdEnum.WaitTime:
        case CmdEnum.WaitFollow:
        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
          return true;
      }
      return false;
    }

    public bool EditColor()
    {
      switch (Cmd)
      {
        case CmdEnum.Comment:
        case CmdEnum.Pause:
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.WaitManual:
        case CmdEnum.WaitTime:
        case CmdEnum.WaitFollow:
        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Commands whose length comes from the file; a title-object load counts only once it has a
    /// non-zero Duration.
    /// </summary>
    public bool CheckDuration()
    {
      switch (Cmd)
      {
        case CmdEnum.TObjLoad:
          if (Duration.Ticks == 0)
            return false;
          return true;
        case CmdEnum.Film:
        case CmdEnum.RPM:
        case CmdEnum.Sound:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
          return true;
      }
      return false;
    }

    public bool CheckFade()
    {
      return Cmd == CmdEnum.GpiWaitShout;
    }

    /// <summary>
    /// Foreground, service and title-object items ignore the logo flag, so SetLogo drops values for
    /// them; CheckTitles below uses the same rule.
    /// </summary>
    public bool CheckLogo()
    {
      return !(IsFore() || IsService() || IsTObj());
    }

    public bool CheckTitles()
    {
      return !(IsFore() || IsService() || IsTObj());
    }

    public bool IsWait()
    {
      switch (Cmd)
      {
        case CmdEnum.WaitManual:
        case CmdEnum.WaitTime:
        case CmdEnum.WaitFollow:
          return true;
      }
      return false;
    }

    public bool IsJump()
    {
      switch (Cmd)
      {
        case CmdEnum.RepeatBlock:
        case CmdEnum.RepeatScript:
        case CmdEnum.SwitchShedule:
          return true;
      }
      return false;
    }

    public bool IsSummary()
    {
      return Cmd == CmdEnum.Summary;
    }

    public bool IsService()
    {
      switch (Cmd)
      {
        case CmdEnum.Comment:
        case CmdEnum.WaitManual:
        case CmdEnum.WaitFollow:
        case CmdEnum.WaitTime:
        case CmdEnum.RepeatBlock:
        case CmdEnum.RepeatScript:
        case CmdEnum.SwitchShedule:
        case CmdEnum.MarkStart:
        case CmdEnum.MarkStop:
        case CmdEnum.Summary:
          return true;
      }
      return false;
    }

    public bool IsFile()
    {
      switch (Cmd)
      {
        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.RPM:
        case CmdEnum.Sound:
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
        case CmdEnum.TObjLoad:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Like IsFile but without RPM, whose source is an id and server rather than a path, so it is
    /// not rebased against a directory.
    /// </summary>
    public bool IsFileRelative()
    {
      switch (Cmd)
      {
        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.Sound:
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
        case CmdEnum.TObjLoad:
          return true;
      }
      return false;
    }

    /// <summary>
    /// A title-object load is rechecked only when its file is a movie; File must be non-null for
    /// that test to pass.
    /// </summary>
    public bool IsFileCheckChanged()
    {
      switch (Cmd)
      {
        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.Sound:
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
          return true;
        case CmdEnum.TObjLoad:
          return File != null && File.Type == FileTypeEnum.Movie;
      }
      return false;
    }

    public bool IsShout()
    {
      switch (Cmd)
      {
        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
        case CmdEnum.MessageShout:
          return true;
      }
      return false;
    }

    public bool IsWaitShout()
    {
      switch (Cmd)
      {
        case CmdEnum.WaitShout:
        case CmdEnum.GpiWaitShout:
          return true;
      }
      return false;
    }

    public bool IsUntimed()
    {
      switch(Cmd)
      {
        case CmdEnum.WaitManual:
        case CmdEnum.WaitShout:
        case CmdEnum.GpiWaitShout:
        case CmdEnum.RepeatBlock:
        case CmdEnum.RepeatScript:
        case CmdEnum.SwitchShedule:
          return true;
      }
      return false;
    }

    public bool IsGpi()
    {
      switch(Cmd)
      {
        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
          return true;
      }
      return false;
    }

    public bool IsMessage()
    {
      switch (Cmd)
      {
        case CmdEnum.MessageShout:
          return true;
      }
      return false;
    }

    public bool IsBack()
    {
      switch( Cmd)
      {
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.RPM:
          return true;
      }
      return false;
    }

    public bool IsBackNoRpm()
    {
      switch (Cmd)
      {
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.Pict:
        case CmdEnum.Film:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Only films can be glued; Glued then blocks fade editing in EditFade.
    /// </summary>
    public bool CanGlue()
    {
      switch (Cmd)
      {
        case CmdEnum.Film :
          return true;
      }
      return false;
    }

    public bool IsStill()
    {
      switch(Cmd)
      {
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.Pict:
        case CmdEnum.Title:
          return true;
      }
      return false;
    }

    /// <summary>
    /// A film is replaceable only when no target is asked for; a title-object load only when the
    /// target equals its own Target, null included.
    /// </summary>
    public bool CanReplace(string target)
    {
      switch (Cmd)
      {
        case CmdEnum.Film :
          return target == null;
        case CmdEnum.TObjLoad:
          return target == Target;
      }
      return false;
    }

    /// <summary>
    /// Wait, jump and summary items keep their place; every other command can be replaced.
    /// </summary>
    public bool CanReplace()
    {
      switch (Cmd)
      {
        case CmdEnum.WaitManual:
        case CmdEnum.WaitTime:
        case CmdEnum.WaitFollow:
        case CmdEnum.RepeatBlock:
        case CmdEnum.RepeatScript:
        case CmdEnum.SwitchShedule:
        case CmdEnum.Summary:
          return false;
      }
      return true;
    }

    /// <summary>
    /// Two items match only with the same Cmd and then the fields that identify that command. File
    /// and Rpm must be set on both items for the file and RPM cases. Paths, servers and machines
    /// compare without case; titles, targets and texts with case. Commands not listed, such as
    /// WaitTime, never match.
    /// </summary>
    public bool IsSame(AirItem other)
    {
      if (Cmd != other.Cmd)
        return false;
      switch (Cmd)
      {
        case CmdEnum.Pause:
        case CmdEnum.Comment:
          return Title == other.Title;

        case CmdEnum.Video:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
          return Channel == other.Channel;

        case CmdEnum.Def:
          return DefaultId == other.DefaultId;

        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.Sound:
          return File.File.EqualsNoCase(other.File.File);

        case CmdEnum.RPM:
          return Rpm.Id == other.Rpm.Id && Rpm.Server.EqualsNoCase(other.Rpm.Server);

        case CmdEnum.SoundOff:
          return true;

        case CmdEnum.TObjLoad:
          return Target == other.Target && File.File.EqualsNoCase(other.File.File);

        case CmdEnum.TObjReset:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjWait:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
          return Target == other.Target;

        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
          return Text == other.Text;

        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
            return GpiId == other.GpiId && GpiWhat == other.GpiWhat;

        case CmdEnum.MessageShout:
          return Machine.EqualsNoCase(other.Machine) && Queue == other.Queue && Subject == other.Subject && Text == other.Text;
        
        case CmdEnum.PauseAllFinish:
          return true;

        case CmdEnum.MarkStart:
        case CmdEnum.MarkStop:
          return Mark == other.Mark && MarkId == other.MarkId;
      }
      return false;
    }

    public bool IsFore()
    {
      switch (Cmd)
      {
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
        case CmdEnum.TitleOff:
          return true;
      }
      return false;
    }

    public bool IsTObj()
    {
      switch (Cmd)
      {
        case CmdEnum.TObjLoad:
        case CmdEnum.TObjReset:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjWait:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
          return true;
      }
      return false;
    }

    public bool IsTObjGroup()
    {
      switch (Cmd)
      {
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
          return true;
      }
      return false;
    }

    public bool IsTObjLoad()
    {
      return Cmd == CmdEnum.TObjLoad;
    }

    public bool TObjCanPreload()
    {
      return TObj != null && TObj.CanPreload;
    }

    public bool IsSound()
    {
      switch (Cmd)
      {
        case CmdEnum.Sound:
        case CmdEnum.SoundOff:
          return true;
      }
      return false;
    }

    public bool IsMark()
    {
      switch (Cmd)
      {
        case CmdEnum.MarkStart:
        case CmdEnum.MarkStop:
          return true;
      }
      return false;
    }

    public bool IsAdMark()
    {
      return IsMark() && Mark == AdMark;
    }

    public string MarkStr()
    {
      // For an ad mark with Mark "SCTE35" and MarkId 7 this gives "SCTE35/7"; any other mark is
      // returned as is.
      return IsAdMark() ? SM.New + Mark + '/' + MarkId : Mark;
    }

    /// <summary>
    /// Reverses MarkStr: with PairSplit dividing at the slash, "SCTE35/7" gives Mark SCTE35 and
    /// MarkId 7, while "intro" gives Mark intro and MarkId 0.
    /// </summary>
    public void SetMark(string id)
    {
      var p = id.PairSplit('/');
      if( p[0] == AdMark)
      {
        Mark = AdMark;
        MarkId = p[1].ToIInt(0);
      }
      else
      {
        Mark = id;
        MarkId = 0;
      }
    }

    
    public bool IsPause()
    {
      switch (Cmd)
      {
        case CmdEnum.Pause:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
        case CmdEnum.TObjLoad:
        case CmdEnum.TObjReset:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjWait:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
        case CmdEnum.MessageShout:
        case CmdEnum.PauseAllFinish:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Commands that are ready without loading anything; compared with FreeSeal it adds Video, Def
    /// and SoundOff.
    /// </summary>
    public bool FreeReady()
    {
      switch (Cmd)
      {
        case CmdEnum.Pause:
        case CmdEnum.Video:
        case CmdEnum.Def:
        case CmdEnum.SoundOff:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
        case CmdEnum.TObjReset:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjWait:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
        case CmdEnum.MessageShout:
        case CmdEnum.PauseAllFinish:
          return true;
      }
      return false;
    }

    /// <summary>
    /// A title-object load also counts as ready when there is no title object or the object cannot
    /// preload.
    /// </summary>
    public bool FreeReadyTObjLoad()
    {
      return FreeReady() || (Cmd == CmdEnum.TObjLoad && (TObj == null || !TObj.CanPreload));
    }

    public bool FreeSeal()
    {
      switch (Cmd)
      {
        case CmdEnum.Pause:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
        case CmdEnum.TObjReset:
        case CmdEnum.TObjOn:
        case CmdEnum.TObjOff:
        case CmdEnum.TObjWait:
        case CmdEnum.TObjAbort:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
        case CmdEnum.MessageShout:
        case CmdEnum.PauseAllFinish:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Tells which preparation path an item needs: background for picture, film and RPM, sound for
    /// sound, none otherwise.
    /// </summary>
    public PrepEnum GetPrep()
    {
      switch (Cmd)
      {
        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.RPM:
          return PrepEnum.Back;

        case CmdEnum.Sound:
          return PrepEnum.Sound;
      }

      return PrepEnum.None;
    }

    /// <summary>
    /// Tolerance test: true only when a lies more than 20 ms from b, so 1.000 s against 1.015 s is
    /// not a difference.
    /// </summary>
    public bool Diff(TimeSpan a, TimeSpan b)
    {
      TimeSpan span = TimeSpan.FromMilliseconds(20);
      return a < b - span || a > b + span;
    }

    /// <summary>
    /// Without in/out markers, only fixed-duration files are checked against the stored Duration;
    /// with markers the warning comes from Out passing the file length. Commands with user-set
    /// durations never warn.
    /// </summary>
    public bool WarningCondition()
    {
      return File != null && !EditDuration() && (InOutSetted ? Out > File.Duration : File.IsDurationFixed && Diff(Duration,File.Duration));
    }

    public bool IsProgramComment()
    {
      switch (Cmd)
      {
        case CmdEnum.Comment:
        case CmdEnum.WaitFollow:
          return true;
      }
      return false;
    }

    public string Name()
    {
      return Title.IsEmpty() ? AltTitle() : Title;
    }
    public string Name1()
    {
      return Title.IsEmpty() ? AltTitle1() : Title;
    }

    public string Name2()
    {
      return Title.IsEmpty() ? AltTitle2() : Title;
    }

    /// <summary>
    /// Ad mark starts with a non-zero id show the mark after the title, for example "Break
    /// {SCTE35/3}".
    /// </summary>
    public string Name3()
    {
      return Title.IsEmpty() ? AltTitle2() : (Cmd == CmdEnum.MarkStart && IsAdMark() && MarkId != 0 ? SM.New+ Title + " {" + MarkStr() + '}' : Title);
    }

    /// <summary>
    /// Name used when Title is empty. RPM, message, GPI and shout items have their own forms; the
    /// rest start from the file name, plus the extension of Original in parentheses, and
    /// title-object and mark commands prefix the braced target or mark.
    /// </summary>
    public string AltTitle()
    {
      if (Cmd == CmdEnum.RPM)
        return Rpm != null ? Rpm.Name : null;
      if (Cmd == CmdEnum.MessageShout)
        return SM.New + Machine + '/' + Queue - Subject - Text;
      if (IsGpi())
        return SM.New + StrGpi1() + '{' + GpiId + '}';
      if (IsShout())
        return Text;

      var s = File != null ? File.Name : null;
      if (Original != null)
      {
        PathInfo p = (PathInfo)Original;
        s = SM.New + s + '(' + p.Extension + ')';
      }

      switch (Cmd)
      {
        case CmdEnum.TObjReset:
          return SM.New + '{' + Target + "} Clear task";
        case CmdEnum.TObjOn:
          return SM.New + '{' + Target + "} On";
        case CmdEnum.TObjOff:
          return SM.New + '{' + Target + "} Off";
        case CmdEnum.TObjAbort:
          return SM.New + '{' + Target + "} Abort";
        case CmdEnum.TObjGroupOn:
          return SM.New + '{' + Target + "} GroupOn";
        case CmdEnum.TObjGroupOff:
          return SM.New + '{' + Target + "} GroupOff";
        case CmdEnum.TObjGroupAbort:
          return SM.New + '{' + Target + "} GroupAbort";
        case CmdEnum.TObjLoad:
          return SM.New + '{' + Target + "} " + s;
        case CmdEnum.TObjWait:
          return SM.New + '{' + Target + "}" - StrWaitAllDecrease();
        case CmdEnum.MarkStart:
          return SM.New + '{' + MarkStr() + "} Start";
        case CmdEnum.MarkStop:
          return SM.New + '{' + Mark + "} Stop";
      }
      return s;
    }
    public string AltTitle1()
    {
      if (Cmd == CmdEnum.Video)
        return SM.New + "Video " + Channel;
      if (Cmd == CmdEnum.Def)
        return SM.New + "Default " + DefaultId;
      return AltTitle();
    }

    public string AltTitle2()
    {
      // RPM names drop the storage prefix when the NoStoragePrefix setting asks for it; other
      // commands fall back to AltTitle.
      return Cmd == CmdEnum.RPM ? Rpm != null ? Rpm.GetName(Settings.Instance.General.NoStoragePrefix.Val) : null : AltTitle();
    }

    /// <summary>
    /// Shout items show their Text as the name, so renaming them edits Text instead of Title.
    /// </summary>
    public void SetItemName( string name)
    {
      if (IsShout())
        Text = name;
      else
        Title = name;
    }

    public string StrStart(int rate = 0)
    {
      return Timecode.MakeTime(StartTime.TimeOfDay, rate);
    }

    /// <summary>
    /// Summary rows get a leading '=', WaitTime rows show the late time instead of a duration,
    /// durations not waited for are shown in parentheses, and a zero duration shows as empty.
    /// </summary>
    public string StrDuration(int rate = 0)
    {
      if (IsSummary())
        return "=" + Timecode.MakeTime(Duration, rate);

      if (Cmd == CmdEnum.WaitTime)
        return StrLate(rate);

      if (! WaitDuration)
        return "(" + Timecode.MakeTime(Duration, rate) + ")";

      return Duration == TimeSpan.Zero ? "" : Timecode.MakeTime(Duration, rate);
    }

    /// <summary>
    /// For WaitTime the fade column shows Preload, the lead time parsed from its bracket in
    /// FromString.
    /// </summary>
    public string StrFade(int rate = 0)
    {
      if (Cmd == CmdEnum.WaitTime)
        return Preload == TimeSpan.Zero ? "" : Timecode.MakeFade(Preload, rate);

      return FadeDuration == TimeSpan.Zero ? "" : Timecode.MakeFade(FadeDuration, rate);
    }

    public bool Late()
    {
      return Cmd == CmdEnum.WaitTime && LateTime < TimeSpan.Zero;
    }

    /// <summary>
    /// Zero shows nothing and positive values get a '+'; negative values go to MakeTime as they
    /// are.
    /// </summary>
    public string StrLate(int rate = 0)
    {
      if (LateTime == TimeSpan.Zero)
        return "";
      if( LateTime > TimeSpan.Zero)
        return "+" + Timecode.MakeTime(LateTime, rate);
      return Timecode.MakeTime(LateTime, rate);
    }

    public bool WaitLate()
    {
      return EditPause() && WaitAllLate < TimeSpan.Zero;
    }

    public string StrWaitLate(int rate = 0)
    {
      return Timecode.MakeTime(WaitAllLate, rate);
    }

    public string StrWaitAllDecrease(int rate = 0)
    {
      return WaitAllDecrease == TimeSpan.Zero ? "" : Timecode.MakeTime(WaitAllDecrease, rate);
    }

    /// <summary>
    /// Builds the tooltip: the text form for shouts, the full RPM name, the title for marks and
    /// groups, else the braced target, file path, original extension, item list and wave files,
    /// each on its own line.
    /// </summary>
    public string FileHint()
    {
      if (IsShout())
        return ItemString(null);
      if (Rpm != null)
        return Rpm.FullName;
      if (IsMark() || IsTObjGroup())
        return AltTitle();

      string s1 = Target.IsEmpty() ? null : Target.Braced();

      if (File == null)
        return s1;

      Common.SM sb = (SM.New + s1).SepLine() + File.File;
      if (Original != null)
      {
        Common.PathInfo p = (Common.PathInfo)Original;
        sb= sb + '(' + p.Extension + ')';
      }

      string s2 = StrItems();
      if (!s2.IsEmpty())
        sb.SepLine().Add(s2);

      if (!File.Wavs.IsEmpty())
        sb.SepLine().Add(File.Wavs);

      return sb;
    }

    /// <summary>
    /// File details are only added when a file is attached; FileHint is yielded first in every
    /// case.
    /// </summary>
    public IEnumerable<string> ExFileHint()
    {
      yield return FileHint();
      if (File == null)
        yield break;
      yield return File.Slini.InfoTip();
      yield return File.Slini.DefInfoTip();
    }

    public string StrItems()
    {
      switch (State)
      {
        case StateEnum.Loading:
        case StateEnum.GlueLoading:
        case StateEnum.Ready:
        case StateEnum.GlueReady:
        case StateEnum.Sealed:
        case StateEnum.GlueSealed:
          return Items.GetList();
      }
      return File == null ? null : File.List;
    }

    public string StrGpi()
    {
      switch (GpiWhat)
      {
        case GpiEnum.On:
          return "GPIOn";
        case GpiEnum.Off:
          return "GPIOff";
      }
      return "GPI";
    }

    public string StrGpi1()
    {
      switch (GpiWhat)
      {
        case GpiEnum.On:
          return "GPIOn ";
        case GpiEnum.Off:
          return "GPIOff ";
      }
      return null;
    }

    /// <summary>
    /// Only non-null flags add words, so an item with both flags null gives an empty string.
    /// </summary>
    public string StrFlags()
    {
      SM sb = (SM)"";

      if (Logo == true)
        sb.Add("logoOn");
      else if (Logo ==false)
        sb.Add("logoOff");

      if (Titles == true)
        sb.Sep(" ").Add("titlingOn");
      else if (Titles ==false)
        sb.Sep(" ").Add("titlingOff");

      return sb;
    }

    /// <summary>
    /// Clears the source references only; SetCmd calls this first so a new command never keeps the
    /// old file or RPM.
    /// </summary>
    public void EraseRF()
    {
      File = null;
      Rpm = null;
      Original = null;
    }

    /// <summary>
    /// Resets the item before FromString parses into it; BlockId returns to 0 and GpiWhat to Pulse.
    /// </summary>
    public void Erase()
    {
      EraseRF();

      Text = null;
      Title = null;
      GpiId = null;
      Target = null;
      Machine = null;
      Queue = null;
      Subject = null;
      Value = null;
      Mark = null;
      ErrorText = null;

      Cmd = CmdEnum.None;
      State = StateEnum.None;
      CheckState = StateEnum.None;

      StartTime = DateTimeOffset.MinValue;
      Duration = TimeSpan.Zero;
      FileDuration = TimeSpan.Zero;
      FadeDuration = TimeSpan.Zero;
      In = TimeSpan.Zero;
      Out = TimeSpan.Zero;
      InOutSetted = false;
      WaitDuration = true;
      Titles = null;
      Logo = null;
      WaitAllDecrease = TimeSpan.Zero;
      WaitAllLate = TimeSpan.Zero;
      GpiWhat = GpiEnum.Pulse;

      BlockId = 0;
      WaitActive = false;
      SkipBlock = false;
      Forced = false;
      Items.Erase();
      TObj = null;
      Color = Colors.Transparent;
    }

    /// <summary>
    /// Error survives a release while Invalid and Warning go back to None.
    /// </summary>
    public void Release()
    {
      if (State != StateEnum.Error)
        State = StateEnum.None;
      Forced = false;
    }

    /// <summary>
    /// Switches the command, builds the file or RPM info from filename and id, and resets timing,
    /// fade, flags and state. Any earlier Duration is lost, so FromString keeps parsed times in
    /// locals and applies them after this call.
    /// </summary>
    public void SetCmd(CmdEnum cmd, int num=0, string filename=null, string id=null)
    {
      EraseRF();

      Cmd = cmd;

      switch (Cmd)
      {
        case CmdEnum.Video:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
          Channel = num;
          break;

        case CmdEnum.Def:
          DefaultId = num;
          break;

        case CmdEnum.RPM:
          Rpm = new RpmInfo();

          // An id that does not parse as a Guid is ignored and leaves Rpm.Id unchanged; the name
          // is still set.
          try
          {
            Rpm.Id = new Guid(id);
          }
          catch
          {
          }
          Rpm.SetFullName(filename, false);
          break;

        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.Sound:
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
        case CmdEnum.TObjLoad:
          File = new MediaFileInfo(filename);
          break;

        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
          GpiId = id;
          break;

        case CmdEnum.Pause:
        case CmdEnum.SoundOff:
        case CmdEnum.TitleOff:
          break;
      }

      if (IsTObj())
        SetTarget(id);

      Duration = TimeSpan.Zero;
      FileDuration = TimeSpan.Zero;
      FadeDuration = TimeSpan.Zero;
      State = StateEnum.None;
      CheckState = StateEnum.None;
      if (!CheckDuration())
        WaitDuration = true;
      if (Cmd == CmdEnum.WaitTime)
        FadeDuration = TimeSpan.FromSeconds(5);

      Titles = null;
      Logo = null;

      In = TimeSpan.Zero;
      // Duration was just zeroed, so Out starts at zero as well.
      Out = Duration;
      InOutSetted = false;

      if (IsWait())
      {
        ++BlockIdCount;
        BlockId = BlockIdCount;
      }

      // Service items need no file check, so they count as checked at once; every other command
      // starts unchecked.
      IsChecked = IsService();

      Color = Colors.Transparent;
    }

    public void SetTarget(string target)
    {
      // Group targets are split on commas and joined back with ',', so the stored list is rebuilt
      // in one form.
      if (IsTObjGroup())
        Target = SM.New + target.CommaSplit().Sep(',');
      else
        Target = target;
    }

    public void SetState(StateEnum state)
    {
      State = state;
    }

    /// <summary>
    /// Applies a new file length, clamped at zero. With in/out set, In=2 s, Out=8 s and a length of
    /// 6 s give In 2 s, Out 6 s and Duration 4 s. The fade is then capped at Duration, or half of
    /// it for title-object loads, and Out is reset to In + Duration.
    /// </summary>
    public void SetFileDuration(TimeSpan duration)
    {
      duration = NumericExtensions.Maxv(duration, TimeSpan.Zero);

      FileDuration = duration;
      if (InOutSetted)
      {
        In = NumericExtensions.Minv(In, duration);
        Out = NumericExtensions.Minv(Out, duration);
        // A range that covers the whole file is no range at all, so the flag drops.
        if (In == TimeSpan.Zero && Out == duration)
          InOutSetted = false;
        duration = Out - In;
      }
      Duration = duration;
      FadeDuration = NumericExtensions.Minv( FadeDuration , Cmd == CmdEnum.TObjLoad ? TimeSpan.FromTicks(duration.Ticks / 2L) : duration);
      Out = In + Duration;
      if (CheckState == StateEnum.Warning)
        CheckState = StateEnum.None;
    }

    /// <summary>
    /// Same tolerance test as Diff but with 10 ms; SetInOut uses it to ignore marker moves too
    /// small to matter.
    /// </summary>
    public bool Diff10(TimeSpan a, TimeSpan b)
    {
      TimeSpan span = TimeSpan.FromMilliseconds(10);
      return a < b - span || a > b + span;
    }

    /// <summary>
    /// Three ways in: commands with typed durations take pout as their duration; with canwhole,
    /// markers within 10 ms of both file ends select the whole file; otherwise new markers are
    /// stored unless both are within 10 ms of the current ones.
    /// </summary>
    public void SetInOut(TimeSpan pin, TimeSpan pout, bool canwhole = false)
    {
      if (EditDuration())
      {
        InOutSetted = false;
        In = TimeSpan.Zero;
        Out = pout;
        SetFileDuration(pout);
      }
      else
        if (canwhole && Diff10(pin, TimeSpan.Zero) == false && Diff10(pout, FileDuration) == false)
        {
          InOutSetted = false;
          In = TimeSpan.Zero;
          Out = FileDuration;
          SetFileDuration(FileDuration);
        }
        else
        {
          if (!(Diff10(In, pin) == true || Diff10(Out, pout) == true))
            return;
          In = pin;
          Out = pout;
          InOutSetted = true;
          // The file length is raised to at least one tick past pout. For pin 1 s, pout 5 s and an
          // unknown length, FileDuration becomes 5 s plus one tick, so Out is not cut and
          // InOutSetted stays true, giving Duration 4 s.
          SetFileDuration(NumericExtensions.Maxv(FileDuration, pout + TimeSpan.FromTicks(1L)));
        }
    }

    /// <summary>
    /// Clamps the fade to 0–9 s, or to zero where EditFade forbids it. For a Pause of 2 s,
    /// SetFade(3 s) leaves FadeDuration 0 but raises Duration to 3 s, since Pause allows editing
    /// the duration and not the fade.
    /// </summary>
    public void SetFade(TimeSpan fade)
    {
      fade = NumericExtensions.Maxv(fade, TimeSpan.Zero);

      FadeDuration = EditFade() ? fade : TimeSpan.Zero;
      FadeDuration = NumericExtensions.Minv(FadeDuration, TimeSpan.FromSeconds(9));

      if (Cmd == CmdEnum.TObjLoad)
        FadeDuration = NumericExtensions.Minv(FadeDuration, TimeSpan.FromTicks(Duration.Ticks / 2L));

      if (InOutSetted)
        FadeDuration = NumericExtensions.Minv(FadeDuration, Duration);
      else
      {
        // WaitTime keeps its Duration and fade untouched here; its fade is a display value and not
        // a limit on length.
        if (Cmd != CmdEnum.WaitTime)
        {
          if (EditDuration())
            Duration = NumericExtensions.Maxv(Duration, fade);
          else
            FadeDuration = NumericExtensions.Minv(FadeDuration, Duration);
        }
        Out = In + Duration;
      }
    }

    public void SetLogo(bool? logo)
    {
      if( CheckLogo())
      Logo = logo;
    }

    public void SetTitles(bool? titles)
    {
      if( CheckTitles())
        Titles = titles;
    }

    /// <summary>
    /// Does nothing for items with no file, so a command that has no file never gains one here; a
    /// new file marks the item unchecked.
    /// </summary>
    public void SetFile(string file)
    {
      if (File == null)
        return;
      File = new MediaFileInfo(file);
      IsChecked = false;
      Original = null;
    }

    /// <summary>
    /// Only film, RPM and sound items produce a print line, as date;start;duration;name; all other
    /// commands give null.
    /// </summary>
    public string ItemPrintString(string relative)
    {
      switch(Cmd)
      {
        case CmdEnum.Film:
        case CmdEnum.RPM:
        case CmdEnum.Sound:
          return $"{StartTime.DateString()};{StrStart()};{StrDuration()};{AltTitle()}";
      }
      return null;
    }

    /// <summary>
    /// Writes the one-line text form that FromString reads back. When relative is given, file paths
    /// are reduced against it. With shorten set, paths may climb with "..".
    /// </summary>
    public string ItemString(string relative = null, bool shorten = false)
    {
      SM sb = (SM)"";
      // Shout items write their keyword and text only, with no timing fields, matching FromString
      // which skips timing for shouts.
      if (IsShout())
      {
        switch (Cmd)
        {
          case CmdEnum.MessageShout:
            sb += SM.New + "messageshout" - Title.Quoted() - Machine + '/' + Queue - Subject - Text;
            break;
          case CmdEnum.Shout:
            sb += SM.New + "shout" - Text;
            break;
          case CmdEnum.WaitShout:
            sb += SM.New + "waitshout" - Text;
            break;
          case CmdEnum.GpiShout:
            sb += SM.New + "gpishout" - StrGpi() - '{' + GpiId + '}' - Title;
            break;
          case CmdEnum.GpiWaitShout:
            sb += SM.New + "gpiwaitshout GPI {" + GpiId + '}' + (SkipBlock ? " skipblock" : "") - Title;
            break;
        }
      }
      else if (IsService())
      {
        switch (Cmd)
        {
          case CmdEnum.Comment:
            sb += SM.New + "comment 0" - Title;
            break;
          case CmdEnum.MarkStart:
            sb += "markstart {" + MarkStr() + "} 0 " + Title;
            break;
          case CmdEnum.MarkStop:
            sb += "markstop {" + Mark + "} 0 " + Title;
            break;
          case CmdEnum.RepeatBlock:
            sb += "repeat block";
            break;
          case CmdEnum.RepeatScript:
            sb += "repeat script";
            break;
          case CmdEnum.SwitchShedule:
            sb += "switch shedule";
            break;
          case CmdEnum.Summary:
            return "";
          case CmdEnum.WaitManual:
            sb += SM.New + "wait operator 0" - Title;
            break;
          case CmdEnum.WaitFollow:
            sb += SM.New + "wait follow 0" - Title;
            break;
          case CmdEnum.WaitTime:
            // The start time and Preload are written where other commands put duration and fade,
            // which is how FromString reads them back.
            sb += SM.New + "wait time" - Timecode.MakeTime(StartTime.TimeOfDay, 100) + " [" + Timecode.MakeFade(Preload, 100) + ']' + (WaitActive ? " active" : "") - Title;
            break;
        }
      }
      else
      {
        // These two commands write WaitAllDecrease right after the keyword or target, and only
        // when it is positive.
        if (Cmd == CmdEnum.PauseAllFinish)
          sb+= SM.New + "pauseAllFinish" - (WaitAllDecrease.Ticks > 0L ? Timecode.MakeTime(WaitAllDecrease, 100) : "");
        else if (Cmd == CmdEnum.TObjWait)
          sb+=( "titleObjWait {" + Target + "} " + (WaitAllDecrease.Ticks > 0L ? Timecode.MakeTime(WaitAllDecrease, 100) : ""));
        else
        {
        switch (Cmd)
        {
          case CmdEnum.Pause:
            sb += "pause";
            break;
          case CmdEnum.Video:
            sb+=("video" + Channel);
            break;
          case CmdEnum.Def:
            sb+=("default" + DefaultId);
            break;
          case CmdEnum.Pict:
            sb += "picture";
            break;
          case CmdEnum.Film:
            sb += "movie";
            break;
          case CmdEnum.RPM:
            sb += "rpmfragment";
            break;
          case CmdEnum.Sound:
            sb += "sound";
            break;
          case CmdEnum.SoundOff:
            sb += "soundOff";
            break;
          case CmdEnum.Title:
            sb += "titlePicture";
            break;
          case CmdEnum.TitleFilm:
            sb += "titleMovie";
            break;
          case CmdEnum.TitleOff:
            sb += "titleOff";
            break;
          case CmdEnum.TitleScript:
            sb += "titleScript";
            break;
          case CmdEnum.TObjLoad:
            sb += "titleObjLoad";
            break;
          case CmdEnum.TObjReset:
            sb += "titleObjReset";
            break;
          case CmdEnum.TObjOn:
            sb += "titleObjOn";
            break;
          case CmdEnum.TObjOff:
            sb += "titleObjOff";
            break;
          case CmdEnum.TObjAbort:
            sb += "titleObjAbort";
            break;
          case CmdEnum.TObjGroupOn:
            sb += "titleObjGroupOn";
            break;
          case CmdEnum.TObjGroupOff:
            sb += "titleObjGroupOff";
            break;
          case CmdEnum.TObjGroupAbort:
            sb += "titleObjGroupAbort";
            break;
          case CmdEnum.AuxOn:
            sb += "auxOn" + Channel;
            break;
          case CmdEnum.AuxOff:
            sb += "auxOff" + Channel;
            break;
          default:
            return null;
        }
        // The "ex" suffix says a quoted title precedes the path; it is only written for file
        // commands that have a title.
        bool ex = IsFileRelative() && !Title.IsEmpty();
        if (ex)
          sb += "ex";

        if (IsTObj())
          sb += " {" + Target + "}";

        if (InOutSetted)
          sb += " <" + Timecode.MakeTime(In, 100) + '>';

        // Parentheses mean the duration is not waited for; a zero duration is written as " 0" so
        // the field is never absent.
        if (!WaitDuration)
          sb+=(" (" + Timecode.MakeTime(Duration, 100) + ')');
        else if (Duration.Ticks > 0L)
          sb-= Timecode.MakeTime(Duration, 100);
        else
          sb+=(" 0");
        if (FadeDuration.Ticks > 0L)
          sb += " [" + Timecode.MakeFade(FadeDuration, 100) + ']';

        // RPM items write full name and id; file items write the quoted title, when present, and
        // the path, reduced against relative when one is given.
        if (Rpm != null)
          sb-= SM.New + Rpm.FullName - Rpm.IdStr;
        else if (File != null)
        {
          if (ex)
          sb -= Title.Quoted();
          if (relative != null)
            sb -= PathReduce(relative, File.File, shorten);
          else
          sb -= File.File;
        }

        // Only these commands write a trailing title; FromString reads the rest of the line as
        // Title for them.
        switch (Cmd)
        {
          case CmdEnum.Pause:
          case CmdEnum.Video:
          case CmdEnum.Def:
          case CmdEnum.TObjGroupOn:
          case CmdEnum.TObjGroupOff:
          case CmdEnum.TObjGroupAbort:
            sb-= Title;
            break;
        }
        }
      }
      return sb;
    }

    public string MessageShoutString()
    {
      return SM.New + Machine + '/' + Queue - Subject - Text;
    }
    public string DurationFadeString()
    {
        Common.SM sb = SM.New + (Duration.Ticks > 0L ? Timecode.MakeTime(Duration, 0) : "0");
        if (FadeDuration.Ticks > 0L)
        sb = sb - " [" + Timecode.MakeFade(FadeDuration, 0) + ']';
      return sb;
    }

    /// <summary>
    /// Parses a line written by ItemString. Returns false on an empty line, an unknown keyword, a
    /// missing {id} for title-object, GPI and mark commands, an unclosed bracket, or an RPM line
    /// without '{'. The item is erased first, so a failed parse leaves it partly filled.
    /// </summary>
    public bool FromString(string s, string relative = null)
    {
      Erase();
      if (s.IsEmpty())
        return false;

      StringParser sp = new StringParser(s.Trim());
      string orw = null;
      bool ex = false;

      if (!sp.SplitWordLower(ref orw))
        return false;

      if (orw == "markstart")
        Cmd = CmdEnum.MarkStart;
      else if (orw == "markstop")
        Cmd = CmdEnum.MarkStop;
      else if (orw == "comment")
        Cmd = CmdEnum.Comment;
      else if (orw == "waitshout")
        Cmd = CmdEnum.WaitShout;
      else if (orw == "shout")
        Cmd = CmdEnum.Shout;
      else if (orw == "gpiwaitshout")
      {
        Cmd = CmdEnum.GpiWaitShout;
        sp.SkipSp();
        // The "gpi" word after gpiwaitshout is optional; its result is not checked.
        sp.ScanStringNoCase("gpi");
      }
      else if (orw == "gpishout")
      {
        Cmd = CmdEnum.GpiShout;
        sp.SplitWordLower(ref orw);
        if (orw == "gpion")
          GpiWhat = GpiEnum.On;
        else if (orw == "gpioff")
          GpiWhat = GpiEnum.Off;
        else if (orw == "gpi")
          GpiWhat = GpiEnum.Pulse;
        else
          return false;
      }
      else if (orw == "messageshout")
        Cmd = CmdEnum.MessageShout;
      else if (orw == "wait")
      {
        sp.SplitWordLower(ref orw);
        if (orw == "time")
          Cmd = CmdEnum.WaitTime;
        else if (orw == "follow")
          Cmd = CmdEnum.WaitFollow;
        else if (orw == "operator")
          Cmd = CmdEnum.WaitManual;
        else
          return false;
      }
      else if (orw == "repeat")
      {
        sp.SplitWordLower(ref orw);
        if (orw == "block")
          Cmd = CmdEnum.RepeatBlock;
        else if (orw == "script")
          Cmd = CmdEnum.RepeatScript;
        else
          return false;
      }
      else if (orw == "switch")
      {
        sp.SplitWordLower(ref orw);
        if (orw == "shedule")
          Cmd = CmdEnum.SwitchShedule;
        else
          return false;
      }
      else if (orw == "pauseallfinish")
        Cmd = CmdEnum.PauseAllFinish;
      else if (orw == "pause")
        Cmd = CmdEnum.Pause;
      else if (orw == "video1")
      {
        Cmd = CmdEnum.Video;
        Channel = 1;
      }
      else if (orw == "video2")
      {
        Cmd = CmdEnum.Video;
        Channel = 2;
      }
      else if (orw == "video3")
      {
        Cmd = CmdEnum.Video;
        Channel = 3;
      }
      else if (orw == "video4")
      {
        Cmd = CmdEnum.Video;
        Channel = 4;
      }
      else if (orw == "video5")
      {
        Cmd = CmdEnum.Video;
        Channel = 5;
      }
      else if (orw == "video6")
      {
        Cmd = CmdEnum.Video;
        Channel = 6;
      }
      else if (orw == "video7")
      {
        Cmd = CmdEnum.Video;
        Channel = 7;
      }
      else if (orw == "video8")
      {
        Cmd = CmdEnum.Video;
        Channel = 8;
      }
      else if (orw == "default1")
      {
        Cmd = CmdEnum.Def;
        DefaultId = 1;
      }
      else if (orw == "default2")
      {
        Cmd = CmdEnum.Def;
        DefaultId = 2;
      }
      else if (orw == "default3")
      {
        Cmd = CmdEnum.Def;
        DefaultId = 3;
      }
      else if (orw == "default4")
      {
        Cmd = CmdEnum.Def;
        DefaultId = 4;
      }
      else if (orw == "picture")
        Cmd = CmdEnum.Pict;
      else if (orw == "pictureex")
      {
        Cmd = CmdEnum.Pict;
        ex = true;
      }
      else if (orw == "movie")
        Cmd = CmdEnum.Film;
      else if (orw == "movieex")
      {
        Cmd = CmdEnum.Film;
        ex = true;
      }
      else if (orw == "rpmfragment")
        Cmd = CmdEnum.RPM;
      else if (orw == "soundoff")
        Cmd = CmdEnum.SoundOff;
      else if (orw == "sound")
        Cmd = CmdEnum.Sound;
      else if (orw == "soundex")
      {
        Cmd = CmdEnum.Sound;
        ex = true;
      }
      else if (orw == "titleobjload")
        Cmd = CmdEnum.TObjLoad;
      else if (orw == "titleobjloadex")
      {
        Cmd = CmdEnum.TObjLoad;
        ex = true;
      }
      else if (orw == "titleobjreset")
        Cmd = CmdEnum.TObjReset;
      else if (orw == "titleobjon")
        Cmd = CmdEnum.TObjOn;
      else if (orw == "titleobjoff")
        Cmd = CmdEnum.TObjOff;
      else if (orw == "titleobjabort")
        Cmd = CmdEnum.TObjAbort;
      else if (orw == "titleobjgroupon")
        Cmd = CmdEnum.TObjGroupOn;
      else if (orw == "titleobjgroupoff")
        Cmd = CmdEnum.TObjGroupOff;
      else if (orw == "titleobjgroupabort")
        Cmd = CmdEnum.TObjGroupAbort;
      else if (orw == "titleobjwait")
        Cmd = CmdEnum.TObjWait;
      else if (orw == "titleoff")
        Cmd = CmdEnum.TitleOff;
      else if (orw == "titlepicture")
        Cmd = CmdEnum.Title;
      else if (orw == "titlepictureex")
      {
        Cmd = CmdEnum.Title;
        ex = true;
      }
      else if (orw == "titlemovie")
        Cmd = CmdEnum.TitleFilm;
      else if (orw == "titlemovieex")
      {
        Cmd = CmdEnum.TitleFilm;
        ex = true;
      }
      else if (orw == "titlescript")
        Cmd = CmdEnum.TitleScript;
      else if (orw == "titlescriptex")
      {
        Cmd = CmdEnum.TitleScript;
        ex = true;
      }
      else if (orw == "title")
        Cmd = CmdEnum.Title;
      else if (orw == "logo")
        Cmd = CmdEnum.Title;
      else if (orw == "animlogo")
        Cmd = CmdEnum.TitleFilm;
      else if (orw == "auxon")
      {
        // A bare auxon or auxoff means channel 1.
        Cmd = CmdEnum.AuxOn;
        Channel = 1;
      }
      else if (orw == "auxon1")
      {
        Cmd = CmdEnum.AuxOn;
        Channel = 1;
      }
      else if (orw == "auxon2")
      {
        Cmd = CmdEnum.AuxOn;
        Channel = 2;
      }
      else if (orw == "auxon3")
      {
        Cmd = CmdEnum.AuxOn;
        Channel = 3;
      }
      else if (orw == "auxon4")
      {
        Cmd = CmdEnum.AuxOn;
        Channel = 4;
      }
      else if (orw == "auxoff")
      {
        Cmd = CmdEnum.AuxOff;
        Channel = 1;
      }
      else if (orw == "auxoff1")
      {
        Cmd = CmdEnum.AuxOff;
        Channel = 1;
      }
      else if (orw == "auxoff2")
      {
        Cmd = CmdEnum.AuxOff;
        Channel = 2;
      }
      else if (orw == "auxoff3")
      {
        Cmd = CmdEnum.AuxOff;
        Channel = 3;
      }
      else if (orw == "auxoff4")
      {
        Cmd = CmdEnum.AuxOff;
        Channel = 4;
      }
      else
        return false;

      // pauseAllFinish takes its decrease time from the next word, before the common timing
      // fields.
      if (Cmd == CmdEnum.PauseAllFinish)
      {
        sp.SplitWord(ref orw);
        WaitAllDecrease = Timecode.ScanTime(orw, 100);
      }

      string id = null;
      if (IsTObj() || IsGpi() || IsMark())
      {
        sp.SkipSp();
        if (!sp.ScanChar('{'))
          return false;
        if (!sp.SplitChar('}', ref id))
          return false;
        if (Cmd == CmdEnum.TObjWait)
        {
          sp.SplitWord(ref orw);
          WaitAllDecrease = Timecode.ScanTime(orw, 100);
        }
        else if (Cmd == CmdEnum.GpiWaitShout)
        {
          sp.SkipSp();
          SkipBlock = sp.ScanStringNoCase("skipblock");
        }
      }

      TimeSpan duration = TimeSpan.Zero;
      TimeSpan fade = TimeSpan.Zero;
      TimeSpan inmarker = TimeSpan.Zero;
      bool inoutsetted = false;
      bool waitduration = true;

      // Timing fields come in fixed order: optional <in>, then (duration) or a bare duration
      // starting with a digit, then an optional [fade].
      if (!IsShout())
      {
        sp.SkipSp();
        if (sp.ScanChar('<'))
        {
          if (!sp.SplitChar('>', ref orw))
            return false;
          inoutsetted = true;
          inmarker = Timecode.ScanTime(orw, 100);
        }

        sp.SkipSp();
        if (sp.ScanChar('('))
        {
          if (!sp.SplitChar(')', ref orw))
            return false;
          duration = Timecode.ScanTime(orw, 100);
          waitduration = false;
        }
        else 
        {
          if (sp.Current >='0' && sp.Current <= '9')
          {
            sp.SplitWord(ref orw);
            duration = Timecode.ScanTime(orw, 100);
          }
          waitduration = true;
        }

        sp.SkipSp();
        if (sp.ScanChar('['))
        {
          if (!sp.SplitChar(']', ref orw))
            return false;
          // WaitTime passes 30 rather than 9 as the limit to ScanFade, since its bracket holds the
          // preload time.
          fade = Timecode.ScanFade(orw, 100, Cmd == CmdEnum.WaitTime ? 30 : 9);
        }
      }

      sp.SkipSp();
      switch (Cmd)
      {
        case CmdEnum.WaitTime:
          // For WaitTime the parsed duration is the time of day to start, stored as an offset from
          // MinValue, and the fade bracket becomes Preload.
          StartTime = DateTimeOffset.MinValue + duration;
          Preload = fade;
          duration = TimeSpan.Zero;
          fade = TimeSpan.Zero;
          WaitActive = sp.ScanStringNoCase("active");
          sp.SkipSp();
          Title = sp.Tail;
          break;

        case CmdEnum.Comment:
        case CmdEnum.WaitManual:
        case CmdEnum.WaitFollow:
          sp.SkipSp();
          Title = sp.Tail;
          duration = TimeSpan.Zero;
          fade = TimeSpan.Zero;
          break;

        case CmdEnum.RepeatBlock:
        case CmdEnum.RepeatScript:
        case CmdEnum.SwitchShedule:
          duration = TimeSpan.Zero;
          fade = TimeSpan.Zero;
          break;

        case CmdEnum.Pict:
        case CmdEnum.Film:
        case CmdEnum.Sound:
        case CmdEnum.Title:
        case CmdEnum.TitleFilm:
        case CmdEnum.TitleScript:
        case CmdEnum.TObjLoad:
          if (ex)
          {
            sp.SplitQuoted(ref Title);
            sp.SkipSp();
          }

          // The rest of the line is the path; a relative path is rebased on the given directory by
          // PathCombine.
          string file = sp.Tail;
          if(relative != null && !file.IsEmpty())
            file = PathCombine(relative, file);

          SetCmd(Cmd, 0, file, id);
          break;

        case CmdEnum.MarkStart:
        case CmdEnum.MarkStop:
          SetMark(id);
          sp.SkipSp();
          Title = sp.Tail;
          duration = TimeSpan.Zero;
          fade = TimeSpan.Zero;
          break;

        case CmdEnum.Shout:
        case CmdEnum.WaitShout:
          SetCmd(Cmd, 0, null, null);
          Text = sp.Tail;
          break;

        case CmdEnum.GpiShout:
        case CmdEnum.GpiWaitShout:
          SetCmd(Cmd, 0, null, id);
          Title = sp.Tail;
          break;

        case CmdEnum.MessageShout:
          SetCmd(Cmd, 0, null, null);
          sp.SplitQuoted(ref Title);
          sp.SkipSp();
          sp.SplitChar('/', ref Machine);
          sp.SplitWord(ref Queue);
          sp.SplitWord(ref Subject);
          sp.SkipSp();
          Text = sp.Tail;
          break;

        case CmdEnum.RPM:
          string tail = sp.Tail;
          int nid = tail.LastIndexOf('{');
          if (nid < 0)
            return false;
          // The RPM id is taken from the last '{' on, braces included, and the text before it is
          // the name.
          SetCmd(Cmd, 0, tail.Substring(0, nid).Trim(), tail.Substring(nid));
          break;

        case CmdEnum.Video:
        case CmdEnum.AuxOn:
        case CmdEnum.AuxOff:
          SetCmd(Cmd, Channel, null, null);
          Title = sp.Tail;
          break;

        case CmdEnum.Def:
          SetCmd(Cmd, DefaultId, null, null);
          Title = sp.Tail;
          break;

        // Title is set before SetCmd; SetCmd clears only file and RPM data, so the title survives.
        case CmdEnum.Pause:
        case CmdEnum.TObjGroupOn:
        case CmdEnum.TObjGroupOff:
        case CmdEnum.TObjGroupAbort:
          Title = sp.Tail;
          SetCmd(Cmd, 0, null, id);
          break;

        default:
          SetCmd(Cmd, 0, null, id);
          break;
      }

      // Only films and sounds with an <in> marker get a range from in to in + duration; all others
      // take the duration as it is.
      if (EditInOut() && inoutsetted)
        SetInOut(inmarker, inmarker + duration);
      else
      {
        Duration = duration;
        Out = duration;
      }
      SetFade(fade);
      WaitDuration = CheckDuration() ? waitduration : true;

      // Wait commands parsed here never pass through SetCmd, so their block number is assigned at
      // this point.
      if (IsWait())
      {
        ++BlockIdCount;
        BlockId = BlockIdCount;
      }

      return true;
    }

    /// <summary>
    /// Reads the "machine/queue subject text" part of a message shout; a space straight after the
    /// machine means there is no queue.
    /// </summary>
    public void FromMessageShoutString(string s)
    {
      StringParser sp = new StringParser(s.Trim());
      sp.SplitChar('/', ref Machine);
      if (sp.Current == ' ')
        Queue = null;
      else
      sp.SplitWord(ref Queue);
      sp.SplitWord(ref Subject);
      sp.SkipSp();
      Text = sp.Tail;
    }

    public void AddTo(XElement el)
    {
      el.Add(ToXml(null, false, null));
    }

    public void AddSelfAndItemTo(XElement el, int index)
    {
      AddTo(el);
      // Items[index] is written after the item itself, so index must be within Items and File must
      // be set.
      Items[index].AddTo(el, File.File);
    }

    public void AddTo(StringBuilder sb, string relative, bool up, string prefix)
    {
      sb.AppendLine(ItemXMLString(relative, up, prefix));
    }

    public void AddItemTo(StringBuilder sb, int index, string prefix)
    {
      Items[index].AddTo(sb, File.File, prefix);
    }

    public void AddCheckItemTo(StringBuilder sb, int index, string prefix)
    {
      File.Items[index].AddTo(sb, File.File, prefix);
    }

    public void AddSelfAndItemTo(StringBuilder sb, int index, string prefix)
    {
      AddTo(sb, null, false, prefix);
      Items[index].AddTo(sb, File.File, prefix);
      if (prefix == null)
        sb.Append(Items.Comments);
    }

    /// <summary>
    /// The next item is written with the "next_" prefix when it exists; otherwise Items.Next is
    /// appended in its place.
    /// </summary>
    public void AddSelfAndItemAndNextTo(StringBuilder sb, int index)
    {
      AddSelfAndItemTo(sb, index, null);
      if (index + 1 < Items.Count)
        AddSelfAndItemTo(sb, index + 1, "next_");
      else
        sb.Append(Items.Next);
    }

    public bool FromXml(XElement elem, string relative)
    {
      return AirItemXml.Instance.ItemFromXml(elem, this, relative);
    }

    public XElement ToXml(string relative, bool up, string prefix)
    {
      return AirItemXml.Instance.ItemToXml(this, relative, up, prefix);
    }

    public string ItemXMLString(string relative = null, bool up = false, string prefix = null)
    {
      XElement el = ToXml(relative, up, prefix);
      return el == null ? null : el.ToString();
    }

    static bool IsSep(char c)
    {
      return PathInfo.IsDirectorySeparator(c);
    }

    /// <summary>
    /// Joins a stored file path with a base directory. A path with a drive is kept; a rooted path
    /// gets only the base drive. Each leading "..\" moves the base one directory up and each ".\"
    /// is dropped, so for a base directory x\y and file ..\z\a.mp4 the result is x + separator +
    /// z\a.mp4.
    /// </summary>
    public static string PathCombine(string dir, string file)
    {
      if (file.IsEmpty())
        return dir;
      PathInfo p = (PathInfo)file;
      if (!p.DrivePart.IsEmpty())
        return file;
      PathInfo d = (PathInfo)dir;
      if (p.IsPathRooted)
        return d.DrivePart + file;
      string pp = p.DirectoryPart;
      string pd = d.Directory;
      while (!pp.IsEmpty() && !pd.IsEmpty() && pp[0] == '.')
      {
        if (pp.Length >= 3 && pp[1] == '.' && IsSep(pp[2]))
        {
          pp = pp.Substring(3);
          PathInfo.MakeParentDirectory(ref pd);
        }
        else if (pp.Length >= 2 && IsSep(pp[1]))
        {
          pp = pp.Substring(2);
        }
        else
          break;
      }
      return pd + System.IO.Path.DirectorySeparatorChar + pp + p.FileName;
    }

    /// <summary>
    /// Makes file relative to dir. Without up, only a leading dir is cut, with a case-sensitive
    /// match. With up, for directory parts \a\b\ and \a\c\ the common prefix ends at i=2, one ".."
    /// is added for b, and the result is ..\c\ followed by the file name. Different drives return
    /// the file unchanged.
    /// </summary>
    public static string PathReduce(string dir, string file, bool up)
    {
      if (dir.IsEmpty() || file.IsEmpty())
        return file;
      if (!up)
      {
        if (file.StartsWith(dir))
          return file.Substring(dir.Length);
        return file;
      }
      PathInfo d = (PathInfo)dir;
      PathInfo p = (PathInfo)file;
      if (d.DrivePart != p.DrivePart)
        return file;
      string dp = d.DirectoryPart;
      string pp = p.DirectoryPart;

      int i = 0;
      int j = 0;
      while (j < dp.Length && j < pp.Length && dp[j] == pp[j])
      {
        if (IsSep(dp[j]))
          i = j;
        ++j;
      }
      StringBuilder sb = new StringBuilder();

      j = i + 1;
      while (j < dp.Length)
      {
        if (IsSep(dp[j]))
        {
          sb.Append("..");
          sb.Append(System.IO.Path.DirectorySeparatorChar);
        }
        ++j;
      }

      sb.Append(pp.Substring(i + 1));

      sb.Append(p.FileName);

      return sb.ToString();
    }

    /// <summary>
    /// Returns false when there is no file or it has not been checked yet; a directory or file
    /// error sets CheckState to Error, copies ErrorText and marks the item checked.
    /// </summary>
    public bool CheckFileExist()
    {
      if (File == null || !File.Checked)
        return false;
      if (!File.CheckDirectoryError() && !File.CheckFileNotExist())
        return true;
      CheckState = StateEnum.Error;
      ErrorText = File.ErrorText;
      IsChecked = true;
      return false;
    }
  }
}
