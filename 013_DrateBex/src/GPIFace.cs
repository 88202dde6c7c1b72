/*
 * Lists the GPI signals known to a COM manager, wraps each by kind, and lets callers bind to a
 * signal by name. Init rescans, reads each signal's name and type, skips unavailable ones, and
 * builds GPIInputBool, GPIOutputBool, GPIInputHandle or plain GPIInfo objects, which go into All
 * and a per-kind list. Opening is lazy. GPIBindName.SetName finds the signal by name in the shared
 * Instance and can reserve it in a static Used list, and Check then opens it, retrying at most
 * once per given interval. Input wrappers poll counters into StateInfo or HandleInfo to report
 * changes, and output wrappers set or pulse a state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Common;
using NP=Common.NativProject;
using M=DrateBex.ComWrappers;
using EvveVex;

namespace DrateBex
{
  public class SLGPIFace
  {
    public static SLGPIFace Instance = new SLGPIFace();

    /// <summary>
    /// Init turns the server's type into this enum by a plain numeric cast, so each value here must
    /// keep the server's number for that kind.
    /// </summary>
    public enum Types
    {
      OutputBool = 0,
      InputBool = 1,
      OutputHandle = 2,
      InputHandle = 3,
      Sensor = 4,
      SynchroByOr = 5,
      SynchroByAnd = 6,
      SynchroByExcl = 7,
      InputWheel = 8,
      OutputText = 9,
      OutputCommand = 10,
      InputCommand = 11,
      AutoDetect = 12,
      TotalTypes = 13,
      // Older names: command signals and contacts (a relay is a contact output)
      Input = InputCommand,
      Output = OutputCommand,
      ContactIn = InputBool,
      ContactOut = OutputBool,
      Relay = OutputBool
    }

    /// <summary>
    /// Index is the signal's position in the manager's list, and every per-signal manager call uses
    /// it.
    /// </summary>
    public class GPIInfo
    {
      public SLGPIFace Face;
      public int Index;
      public int Timeoutsec;
      public String Name;
      public String Title;
      public Types Type;
      public bool IsOpen;
      public bool CanEditProperties;
      public object OpenObject;

      public String OpenError;

      /// <summary>
      /// Open can be called more than once. On failure it keeps the manager's error report in
      /// OpenError and stays closed. On success it records whether property pages exist and loads
      /// the title and timeout.
      /// </summary>
      public virtual bool Open()
      {
        if (IsOpen) return true;
        Trace.WriteLine(Name);
        Face.Mgr.CreateGPIByIndex(Index,out OpenObject);
        if(!Face.Mgr.Valid || Face.Mgr.LastError)
        {
          OpenError=Face.Mgr.ErrorReport(false);
          return false;
        }
        IsOpen=true;
        Face.Mgr.GetPropertyPagesCountByIndex(Index,out int count);
        CanEditProperties=count>0;
        CheckProperties();
        return true;
      }

      public virtual void Close()
      {
        if(!IsOpen) return;
        IsOpen=false;
        // The COM object is released here, so any wrapper built on OpenObject must be dropped
        // first, as the subclass Close methods do. A stand-in object of this machine is no COM
        // object: it is released by Dispose
        if(Marshal.IsComObject(OpenObject)) Marshal.ReleaseComObject(OpenObject);
        else (OpenObject as IDisposable)?.Dispose();
        OpenObject=null;
      }

      public void EditProperties(IntPtr whandle)
      { Face.EditProperties(Index,whandle); }

      /// <summary>
      /// Returns true only when the title or the timeout differs from the stored one. A failed
      /// long-description lookup keeps the current Title. The timeout text is rounded half up, so
      /// "2.6" gives (int)3.1 = 3 and "2.4" gives 2.
      /// </summary>
      public bool CheckProperties()
      {
        if(!IsOpen) return false;
        Face.AddInfo.GetAddInfo(Index,SLGPISERVERDLib.CGPIAddInfoType.GPIA_LongDescr,out string title);
        if(Face.AddInfo.LastError) title=Title;
        Face.AddInfo.GetAddInfo(Index,SLGPISERVERDLib.CGPIAddInfoType.GPIA_Custom1,out string timeout);
        int t=(int)(timeout.ToIDouble()+0.5);
        if(title==Title&&t==Timeoutsec) return false;
        Title=title;
        Timeoutsec=t;
        return true;
      }
    }

    public class GPIInputBool:GPIInfo
    {
      private M.Com_ISLInputGPI Input;
      private M.Com_ISLInputGPITime Time;

      /// <summary>
      /// Once the base object is open, it must also support the input interface; if not, Close
      /// releases it and IsOpen reports the failure.
      /// </summary>
      public override bool Open()
      {
        if(IsOpen) return true;
        if(!base.Open()) return false;
        Input=new M.Com_ISLInputGPI(OpenObject);
        if(!Input.Valid)
        {
          OpenError=Input.ErrorReport(false);
          Close();
        }
        else Time=new M.Com_ISLInputGPITime(OpenObject);
        return IsOpen;
      }
      public override void Close()
      {
        if(!IsOpen) return;
        Time=null;
        Input=null;
        base.Close();
      }

      /// <summary>
      /// When closed, State is null and nothing else changes. Otherwise it returns true when the Up
      /// or Down counter differs from its last stored count. For example, Up.Count 4 and a new Up
      /// of 5 set Up.Changed and store the new time.
      /// </summary>
      public bool Check(ref StateInfo info)
      {
        info.State=null;
        if(!IsOpen) return false;
        Input.GetStats(out int Up,out int Down,out int State);
        Time.GetLastChangeTime(out uint t1,out uint t2);
        info.State=State!=0;
        // In the default unchecked context, change times above int.MaxValue become negative here.
        info.Up.Set(Up,(int)t1);
        info.Down.Set(Down,(int)t2);
        return info.Up.Changed||info.Down.Changed;
      }

      public bool GetEvents(ref string up,ref string down)
      {
        if(!IsOpen) return false;
        Input.GetEventsNames(out up,out down);
        return true;
      }
    }

    public class GPIOutputBool:GPIInfo
    {
      private M.Com_ISLOutputGPI Output;
      public override bool Open()
      {
        if(IsOpen) return true;
        if(!base.Open()) return false;
        Output=new M.Com_ISLOutputGPI(OpenObject);
        if(!Output.Valid)
        {
          OpenError=Output.ErrorReport(false);
          Close();
        }
        return IsOpen;
      }
      public override void Close()
      {
        if(!IsOpen) return;
        Output=null;
        base.Close();
      }

      public void SetState(bool on)
      {
        if(IsOpen) Output.SetState(on?1:0);
      }

      /// <summary>
      /// Sets the state now and the opposite state later. A length below 0.01 toggles back at once,
      /// and any other length schedules the toggle through AppTimer.DoOnce. If the signal closes
      /// before then, the delayed SetState does nothing.
      /// </summary>
      public void Pulse(bool on,double length)
      {
        SetState(on);
        if(length<0.01)
        {
          SetState(!on);
          return;
        }
        AppTimer.DoOnce(()=>
            {
              SetState(!on);
            },length);
      }
    }

    public class GPIInputHandle:GPIInfo
    {
      private M.Com_ISLInputHandleGPI Input;
      public override bool Open()
      {
        if(IsOpen) return true;
        if(!base.Open()) return false;
        Input=new M.Com_ISLInputHandleGPI(OpenObject);
        if(!Input.Valid)
        {
          OpenError=Input.ErrorReport(false);
          Close();
        }
        return IsOpen;
      }
      public override void Close()
      {
        if(!IsOpen) return;
        Input=null;
        base.Close();
      }
      /// <summary>
      /// Stores the bounds and the value, and returns true only if any of the three changed since
      /// the last call.
      /// </summary>
      public bool Check(ref HandleInfo info)
      {
        if(!IsOpen) return false;
        Input.GetInputHandleBounds(out int min,out int max,out int v);
        Input.GetInputHandleValue(out int val);
        if(min==info.MinValue&&max==info.MaxValue&&val==info.Value) return false;
        info.MinValue=min;
        info.MaxValue=max;
        info.Value=val;
        return true;
      }
      public bool GetEvent(ref string name)
      {
        if(!IsOpen) return false;
        Input.GetInputHandleEventName(out name);
        return true;
      }
    }

    /// <summary>
    /// In each message, {0} takes the signal name.
    /// </summary>
    public static TransString MNotFound = (TransString)"#Signal {0} not found";
    public static TransString MUsed = (TransString)"#Signal {0} already used";
    public static TransString MNotOpen = (TransString)"#Signal {0} not opened";

    public struct HandleInfo
    {
      public int MinValue;
      public int MaxValue;
      public int Value;
      /// <summary>
      /// Scales a from 0..b onto 0..c with rounding, and a zero range gives 0. With b&lt;=c,
      /// a=3,b=10,c=100 gives (300+5)/10 = 30. With b&gt;c, a=5,b=10,c=2 gives 16/11 = 1, and a=10
      /// gives 31/11 = 2, so the ends map exactly.
      /// </summary>
      private int zoomrange(int a,int b,int c)
      {
        if(c==0||b==0) return 0;
        if(b<=c) return (a*c+b/2)/b;
        return (a*(c+1)+1)/(b+1);
      }
      /// <summary>
      /// Shifts both ranges to start at zero and flips the sign when the source is reversed. A
      /// reversed target counts down from c1. Mapping 5 in 0..10 onto 100..0 gives 100 -
      /// zoomrange(5,10,100) = 50.
      /// </summary>
      private int zoomrange(int a,int b1,int b2,int c1,int c2)
      {
        a-=b1;
        b2-=b1;
        c2-=c1;
        if(b2<0)
        {
          a=-a;
          b2=-b2;
        }
        if(c2<=0) return c1-zoomrange(a,b2,-c2);
        return zoomrange(a,b2,c2)+c1;
      }
      public int Zoom(int min,int max)
      { return zoomrange(Value,MinValue,MaxValue,min,max); }
    }

    /// <summary>
    /// Changed is set only when a new count differs from the stored one, so repeating the same
    /// count clears it. Ticks keeps the time of the last real change.
    /// </summary>
    public struct ChangeInfo
    {
      public bool Changed;
      public int Count;
      public int Ticks;

      public void Set(int count,int ticks)
      {
        if(Count==count)
        {
          Changed=false;
          return;
        }
        Changed=true;
        Count=count;
        Ticks=ticks;
      }
      public string InfoStr()
      { return (string)(SM.New+"Changed"-Changed-"Count"-Count); }
    }

    public struct StateInfo
    {
      public bool? State;
      public ChangeInfo Up;
      public ChangeInfo Down;
      public string InfoStr()
      { return (string)(SM.New+"State"-State-"Up:"-Up.InfoStr()-"Down:"-Down.InfoStr()); }
    }

    /// <summary>
    /// All holds every available signal, and each typed list holds the same objects for one kind.
    /// AutoDetect and InputCommand signals use the input wrapper, and OutputCommand signals use the
    /// output wrapper.
    /// </summary>
    public List<GPIInfo> All;
    public List<GPIInputBool> InputBool;
    public List<GPIInputBool> InputCommands;
    public List<GPIInputBool> Autodetect;
    public List<GPIOutputBool> OutputBool;
    public List<GPIOutputBool> OutputCommands;
    public List<GPIInputHandle> InputHandle;
    public M.Com_SLGPIMgr Mgr;

    /// <summary>
    /// Both are further interfaces on the manager's own COM object.
    /// </summary>
    private M.Com_ISLGPIMgrAddInfo AddInfo;
    private M.Com_ISLGPIMgr2 Mgr2;
    public SLGPIFace()
    {
      All=new List<GPIInfo>();
      InputBool=new List<GPIInputBool>();
      InputCommands=new List<GPIInputBool>();
      Autodetect=new List<GPIInputBool>();
      OutputBool=new List<GPIOutputBool>();
      OutputCommands=new List<GPIOutputBool>();
      InputHandle=new List<GPIInputHandle>();
    }

    /// <summary>
    /// Returns early while a valid manager exists, so repeated calls do not add the signals twice.
    /// </summary>
    public void Init()
    {
      if(Mgr!=null&&Mgr.Valid) return;

      Mgr=new M.Com_SLGPIMgr();
      Mgr.TraceErrors=false;
      AddInfo=new M.Com_ISLGPIMgrAddInfo(Mgr.ComObject);
      AddInfo.TraceErrors=false;
      Mgr2=new M.Com_ISLGPIMgr2(Mgr.ComObject);
      Mgr.Rescan(8191);
      Mgr.GetCountOfGPIs(out int count);
      for(int i=0; i<count; i++)
      {
        Mgr.GetGPIInfoByIndex(i,out string name,out SLGPISERVERDLib.CGPITypes type,out int available);
        // Unavailable signals never enter All, so SetName cannot find them by name.
        if(available<=0) continue;
        GPIInfo info;
        switch(type)
        {
          case SLGPISERVERDLib.CGPITypes.GPIT_InputBool:
            info=new GPIInputBool();
            InputBool.Add((GPIInputBool)info);
            break;
          case SLGPISERVERDLib.CGPITypes.GPIT_InputCommand:
            info=new GPIInputBool();
            InputCommands.Add((GPIInputBool)info);
            break;
          case SLGPISERVERDLib.CGPITypes.GPIT_AutoDetect:
            info=new GPIInputBool();
            Autodetect.Add((GPIInputBool)info);
            break;
          case SLGPISERVERDLib.CGPITypes.GPIT_OutputBool:
            info=new GPIOutputBool();
            OutputBool.Add((GPIOutputBool)info);
            break;
          case SLGPISERVERDLib.CGPITypes.GPIT_OutputCommand:
            info=new GPIOutputBool();
            OutputCommands.Add((GPIOutputBool)info);
            break;
          case SLGPISERVERDLib.CGPITypes.GPIT_InputHandle:
            info=new GPIInputHandle();
            InputHandle.Add((GPIInputHandle)info);
            break;
          // Other kinds can still be opened, but they get no typed access.
          default:
            info=new GPIInfo();
            break;
        }
        info.Face=this;
        info.Index=i;
        info.Name=name;
        info.Type=(Types)type;
        All.Add(info);
      }
    }

    /// <summary>
    /// Signals are closed first, so their wrappers and COM objects are released before the manager
    /// closes.
    /// </summary>
    public void Close()
    {
      foreach(var a in All) a.Close();
      if(Mgr!=null) Mgr.ComClose();
      All.Clear();
      InputBool.Clear();
      InputCommands.Clear();
      Autodetect.Clear();
      OutputBool.Clear();
      OutputCommands.Clear();
      InputHandle.Clear();
    }

    /// <summary>
    /// The window handle is passed as an unsigned 64-bit value.
    /// </summary>
    public void EditProperties(int Index,IntPtr window)
    { Mgr2.ShowConfigPagesByIndex2(Index,(ulong)window.ToInt64()); }
  }

  /// <summary>
  /// Binds a name to one GPIInfo from the shared Instance. Binds with the same name share that
  /// object.
  /// </summary>
  public class GPIBindName
  {
    public String Name;
    public SLGPIFace.GPIInfo Gpi;
    public bool Valid;
    public TransString ErrorText;

    private DateTime LastCheck;

    private bool InUsed;

    /// <summary>
    /// Shared by all binds made with checkuse, so a signal held there counts as taken for every
    /// other such bind.
    /// </summary>
    private static List<SLGPIFace.GPIInfo> Used=new List<SLGPIFace.GPIInfo>();
    public static bool IsUsed(SLGPIFace.GPIInfo gpi) { return Used.Contains(gpi); }

    /// <summary>
    /// Closes any earlier binding first. An empty name, or no manager yet, leaves the bind unbound.
    /// An invalid manager records its error but the search still runs.
    /// </summary>
    public virtual void SetName(string name,bool checkuse=false)
    {
      Close();
      Name=name;
      if(Name.IsEmpty()) return;
      if(SLGPIFace.Instance.Mgr==null) return;
      if(!SLGPIFace.Instance.Mgr.Valid) ErrorText=(TransString)SLGPIFace.Instance.Mgr.ErrorReport(false);
      Gpi=SLGPIFace.Instance.All.Find(t => t.Name==name);
      if(Gpi==null)
      {
        ErrorText=SLGPIFace.MNotFound.Format(Name);
        return;
      }
      if(checkuse)
      {
        // When Include reports false, another bind already holds this signal.
        if(!Used.Include(Gpi))
        {
          Gpi=null;
          ErrorText=SLGPIFace.MUsed.Format(Name);
          return;
        }
        InUsed=true;
      }
      // Resetting LastCheck keeps the first Check from being skipped by an interval.
      LastCheck=DateTime.MinValue;
      Check();
    }

    /// <summary>
    /// Gpi.Close closes the shared signal object, which every other bind holding it also sees.
    /// </summary>
    public void Close()
    {
      if(Gpi!=null)
      {
        Gpi.Close();
        if(InUsed)
        {
          Used.Remove(Gpi);
          InUsed=false;
        }
        Gpi=null;
      }
      Valid=false;
    }

    /// <summary>
    /// Once Valid is set, it stays true until Close without checking again. The interval is in
    /// seconds, and NaN means try on every call. With an interval of 5 and a last try 3 s ago, it
    /// returns false without trying.
    /// </summary>
    public bool Check(double interval=double.NaN)
    {
      if(Valid) return true;
      if(Gpi==null) return false;
      var now=DateTime.Now;
      if(!double.IsNaN(interval))
      {
        if((now-LastCheck).TotalSeconds<interval) return false;
      }
      LastCheck=now;
      if(!Gpi.Open())
      {
        ErrorText=TSM.New+SLGPIFace.MNotOpen.Format(Name)+TSM.NL+Gpi.OpenError;
        return false;
      }
      Valid=true;
      return true;
    }
  }

  /// <summary>
  /// Input is null when the bound signal is not an input-bool kind, so every method here then
  /// returns null or false.
  /// </summary>
  public class GPIInputBoolBindName:GPIBindName
  {
    private SLGPIFace.GPIInputBool Input;
    private SLGPIFace.StateInfo State;
    public override void SetName(string name,bool checkuse=false)
    {
      base.SetName(name,checkuse);
      Input=Gpi as SLGPIFace.GPIInputBool;
      // This first poll records the current counts as the baseline, so counts from before the bind
      // do not show up later as a change.
      GetState();
    }

    public bool? GetState()
    {
      if(Input==null) return null;
      Input.Check(ref State);
      return State.State;
    }

    public bool GetEvents(ref string up,ref string down)
    {
      return Input!=null?Input.GetEvents(ref up,ref down):false;
    }

    /// <summary>
    /// activestate picks which counter counts as activation: true means Up. ticks gets that
    /// counter's last change time even when it did not change.
    /// </summary>
    public bool CheckChange(bool activestate,ref int ticks)
    {
      if(Input==null) return false;
      Input.Check(ref State);
      var s=activestate?State.Up:State.Down;
      ticks=s.Ticks;
      return s.Changed;
    }

    /// <summary>
    /// on is the activation edge and off the other one. Both are true if both counters moved since
    /// the last poll.
    /// </summary>
    public bool CheckChange(bool activestate,ref bool on,ref bool off)
    {
      if(Input==null) return false;
      Input.Check(ref State);
      on=activestate?State.Up.Changed:State.Down.Changed;
      off=!activestate?State.Up.Changed:State.Down.Changed;
      return on|off;
    }
  }

  /// <summary>
  /// Output is set only when the signal is an output kind, and then the inherited Input is null, so
  /// one bind type serves either direction.
  /// </summary>
  public class GPIBoolBindName:GPIInputBoolBindName
  {
    private SLGPIFace.GPIOutputBool Output;
    public override void SetName(string name,bool checkuse=false)
    {
      base.SetName(name,checkuse);
      Output=Gpi as SLGPIFace.GPIOutputBool;
    }

    public void SetState(bool on)
    {
      if(Output==null) return;
      Output.SetState(on);
    }

    public void Pulse(bool on,double length)
    {
      if(Output==null) return;
      Output.Pulse(on,length);
    }
  }

  public class GPIInputHandleBindName:GPIBindName
  {
    private SLGPIFace.GPIInputHandle Input;

    private SLGPIFace.HandleInfo Info;
    public override void SetName(string name,bool checkuse=false)
    {
      base.SetName(name,checkuse);
      Input=Gpi as SLGPIFace.GPIInputHandle;
    }

    /// <summary>
    /// With bounds 0..255 and value 128, mapping onto 0..100 gives (128*101+1)/256 = 50.
    /// </summary>
    public int? GetValue(int min,int max)
    {
      if(Input==null) return null;
      Input.Check(ref Info);
      return Info.Zoom(min,max);
    }
  }
}
