/*
 * Wraps a COM message-queue service. SLMSConnectionFace opens a connection, reads its counts and
 * creates queues. SLMSQueueFace asks for arrival notices to be posted as WM_USER to one hidden
 * window shared by all queues, with the queue id in wParam, and the static queue list sends each
 * notice to the matching queue's Notify. Notify reads all pending messages and raises OnMessage,
 * OnNotify or OnError. Each call leaves its outcome in the ErrCode and Result of the shared base
 * class, which IsError checks.
 */
using System;
using System.Collections.Generic;
using SLMessageQueue2Lib;
using NP=Common.NativProject;
using EvveVex;
using Common;
using M=DrateBex.ComWrappers;

namespace DrateBex
{
  public class SLMSBaseFace
  {
    public String Name;
    public SLMSErrorCode ErrCode;
    public int Result;

    public bool QueueExist()
    { return ErrCode==SLMSErrorCode.mcQueueExist; }
    /// <summary>
    /// A nonzero HRESULT or any SLMS code other than success counts as an error.
    /// </summary>
    public bool IsError()
    { return Result!=0||ErrCode!=SLMSErrorCode.mcSuccess; }
    /// <summary>
    /// Returns null when there is no error. Otherwise it gives the type name, Name, and each
    /// nonzero code, with the HRESULT in hex.
    /// </summary>
    public string ErrorText()
    {
      if(!IsError()) return null;
      var msg=SM.New+this.TypeName()+':'-Name;
      if(ErrCode!=0&&ErrCode!=SLMSErrorCode.mcSuccess) msg+="  SLMS ErrorCode: "+ErrCode;
      if(Result!=0)
        msg+="  HRESULT: "+Result.ToHexString();
      return (string)msg;
    }
    protected void ClearError()
    {
      Result=0;
      ErrCode=SLMSErrorCode.mcSuccess;
    }
  }

  public class SLMSConnectionFace:SLMSBaseFace
  {
    private M.Com_SLMSConnection Connection;
    public int Connections;
    public int ServerConnections;
    public int Queues;
    public int Machines;

    /// <summary>
    /// Drops any earlier connection and creates a new one. On success it reads the name and the
    /// counts.
    /// </summary>
    public bool Connect()
    {
      Close();
      ClearError();
      Connection=new M.Com_SLMSConnection();
      Result=Connection.Result;
      if(!Connection.Valid) return false;
      Connection.GetName(out Name);
      GetCounts();
      return true;
    }

    public void Close()
    {
      if(Connection!=null)
      {
        Connection.ComClose();
        Connection=null;
      }
      // A closed connection keeps reporting IsError until a later Connect clears it.
      Result=1;
    }

    public M.Com_ISLMSQueue CreateQueue(string Name,int NotifyHwnd,int NotifyCmd,int NotifyWParam,int NotifyLParam)
    {
      const int E_FAIL=unchecked((int)0x80004005);
      if(Connection==null||!Connection.Valid) return null;
      object o=null;
      Connection.CreateQueue(out ErrCode,out Result,Name,NotifyHwnd,NotifyCmd,NotifyWParam,NotifyLParam,out o);
      if(Connection.LastError)
      {
        Result=Connection.Result;
        return null;
      }
      // E_FAIL with no SLMS code is read as "queue already exists", so QueueExist reports it.
      if(Result==E_FAIL&&ErrCode==0) ErrCode=SLMSErrorCode.mcQueueExist;
      // A null return leaves the reason in ErrCode and Result for the caller.
      if(o==null) return null;
      return new M.Com_ISLMSQueue(o);
    }

    public void GetCounts()
    {
      if(Connection==null||!Connection.Valid) return;
      Connection.GetCounts(out Connections,out ServerConnections,out Queues,out Machines);
    }

    public bool SendMessage(int MessId,int ReplyTo,string ToMachine,string ToQueue,string Subject,string Body)
    {
      if(Connection==null||!Connection.Valid) return false;
      Connection.SendMessage(out ErrCode,out Result,MessId,ReplyTo,ToMachine,ToQueue,Subject,Body);
      if(Connection.LastError)
      {
        Result=Connection.Result;
      }
      return !IsError();
    }
  }

  public class SLMSNotifyWindow:MsgWindow
  {
    public SLMSNotifyWindow():base("SLMSNotificationWindowClass") { }

    private const uint WM_USER=0x0400;

    /// <summary>
    /// Shared by all windows, so ids count up from 1 across the whole process.
    /// </summary>
    static int IdCount;
    public Action<int> Notify;

    public M.Com_ISLMSQueue CreateQueue(String name,SLMSConnectionFace connection,out int id)
    {
      IdCount++;
      id=IdCount;
      return connection.CreateQueue(name,Handle.ToInt32(),(int)WM_USER,id,0);
    }
    /// <summary>
    /// Other messages and any notice that arrives with no Notify handler are left unhandled.
    /// </summary>
    protected override void HandleMessage(WMessage message)
    {
      if(message.Msg!=WM_USER) return;
      if(Notify==null) return;
      Notify(message.wParam.ToInt32());
        message.Handled=true;
    }
  }

  public class SLMSMessage
  {
    public DateTime Sent;
    public int MessId;
    public int ReplyTo;
    public String Machine;
    public String Queue;
    public String Subject;
    public String Body;
  }
  public class SLMSQueueFace:SLMSBaseFace
  {
    /// <summary>
    /// Holds a queue only between a successful Create and Close, so NotifyCallback ignores ids of
    /// closed queues.
    /// </summary>
    static List<SLMSQueueFace> Queues=new List<SLMSQueueFace>();
    /// <summary>
    /// Created on first use and kept for all queues.
    /// </summary>
    static SLMSNotifyWindow NotifyWindow;

    private int Id;
    private M.Com_ISLMSQueue Queue;
    public int Count;
    public int LostCount;

    /// <summary>
    /// Any failure copies the error from the window, the connection or the queue, and leaves Queue
    /// null.
    /// </summary>
    public bool Create(String name,SLMSConnectionFace connection)
    {
      Close();
      ClearError();
      Name=name;
      if(NotifyWindow==null)
      {
        NotifyWindow=new SLMSNotifyWindow();
        NotifyWindow.Notify=NotifyCallback;
      }
      if(!NotifyWindow.Valid)
      {
        Result=NotifyWindow.ErrCode;
        return false;
      }
      Queue=NotifyWindow.CreateQueue(name,connection,out Id);
      if(Queue==null)
      {
        Result=connection.Result;
        ErrCode=connection.ErrCode;
        return false;
      }
      if(!Queue.Valid)
      {
        Result=Queue.Result;
        Queue=null;
        return false;
      }
      Queues.Add(this);
      return true;
    }

    public void Close()
    {
      if(Queue==null) return;
      Queue.ComClose();
      Queue=null;
      Queues.Remove(this);
    }

    private static void NotifyCallback(int id)
    {
      foreach(var q in Queues) if(q.Id==id)
      {
        q.Notify();
        return;
      }
    }

    public event Action<SLMSMessage> OnMessage;
    public event Action<SLMSMessage> OnError;
    public event Action<SLMSMessage> OnNotify;

    /// <summary>
    /// Refreshes the counts, then reads until the server reports mcNoMessage. Any other error
    /// merges Subject into Body, puts ErrorText in Subject, raises OnError and returns, so later
    /// messages wait for the next notice. With no OnError handler, the loop just stops.
    /// </summary>
    public void Notify()
    {
      Queue.GetCounts(out Count,out LostCount);
      while(true)
      {
        var msg=new SLMSMessage();
        SLMSMessageType t;
        int time,dt;
        Queue.GetMessage(out ErrCode,out Result,out t,out msg.MessId,out msg.ReplyTo,out time,out dt,out msg.Machine,out msg.Queue,out msg.Subject,out msg.Body);
        if(Result!=0||t==SLMSMessageType.mtError)
        {
          if(ErrCode==SLMSErrorCode.mcNoMessage) break;
          msg.Body=msg.Subject+"/"+msg.Body;
          msg.Subject=ErrorText();
          if(OnError==null) break;
          OnError(msg);
          return;
        }
        // The send time is a Windows FILETIME, built from time as the unsigned low part plus
        // dt.ToHi(), and FromFileTime gives it as local time.
        msg.Sent=DateTime.FromFileTime((uint)time+dt.ToHi());
        switch(t)
        {
          default:
          case SLMSMessageType.mtIgnore:
            break;
          case SLMSMessageType.mtMessage:
            if(OnMessage!=null) OnMessage(msg);
            break;
          case SLMSMessageType.mtError:
            break;
          case SLMSMessageType.mtNotify:
            if(OnNotify!=null) OnNotify(msg);
            break;
        }
      }
    }

    public bool SendMessage(int MessId,int ReplyTo,bool Notify,string ToMachine,string ToQueue,string Subject,string Body)
    {
      if(Queue==null||!Queue.Valid) return false;
      Queue.SendMessage(out ErrCode,out Result,MessId,ReplyTo,Notify.ToInt(),ToMachine,ToQueue,Subject,Body);
      if(Queue.LastError)
      {
        Result=Queue.Result;
      }
      return !IsError();
    }

    public bool Ping(int MessId,string ToMachine,string ToQueue)
    {
      if(Queue==null||!Queue.Valid) return false;
      Queue.Ping(out ErrCode,out Result,MessId,ToMachine,ToQueue);
      if(Queue.LastError)
      {
        Result=Queue.Result;
      }
      return !IsError();
    }

    /// <summary>
    /// Answers the sender's machine and queue, with ReplyTo set to the original MessId and no
    /// notify flag.
    /// </summary>
    public bool SendAnswerMessage(SLMSMessage msg,int messId,String subject,String body)
    { return SendMessage(messId,msg.MessId,false,msg.Machine,msg.Queue,subject,body); }
  }
}
