/*
 * Wraps a messaging connection and one named queue as a shared instance. Init connects, creates
 * the queue and hooks its events; each incoming message is traced and routed by subject to
 * OnControl or OnOther subscribers. Send and SendAnswer post messages, and the first two fill a
 * missing machine or queue name with the connection's or this queue's own name. Init must run
 * before Send or Close, since it creates both fields. SLFDVideoCaptureGuard wraps a capture object
 * in a monitor and sets its guard name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using Common;
using EvveVex;
using DrateBex;

namespace GalbeTo
{
public class MirrorFace
{
  public static readonly string ControlSubject= "GalbeTo.Control";
  public static readonly string AnswerSubject= "GalbeTo.Answer";
  /// <summary>
  /// Created when the type loads, but Connection and Queue stay null until Init runs.
  /// </summary>
  public static MirrorFace Instance= new MirrorFace();
  SLMSConnectionFace Connection;
  SLMSQueueFace Queue;
  public event Action<SLMSMessage> OnControl;
  public event Action<SLMSMessage> OnOther;
  
  public MirrorFace()
  { }
  
  public bool Init( string name )
  { 
    Connection= new SLMSConnectionFace(); Queue= new SLMSQueueFace();
    if( !Connection.Connect() )
    { 
      NotifyWindow.Error( Connection.ErrorText() );
      return false;
    }
    if( !Queue.Create( name,Connection ) )
    { 
      NotifyWindow.Error( Queue.ErrorText() );
      // If Create fails and the queue does not exist, Init gives up. If it does exist, Create is
      // tried once more, and a second failure is only reported: Init still attaches the handlers
      // and returns true.
      if( !Queue.QueueExist() ) return false;
      if( !Queue.Create( name,Connection ) ) NotifyWindow.Error( Queue.ErrorText() );
    }
    Queue.OnMessage+= Queue_OnMessage; Queue.OnError+= Queue_OnError;
    Queue.OnNotify+= Queue_OnNotify;
    return true;
  }
  
  public void Close()
  { Queue.Close(); Connection.Close(); }
  
  void Queue_OnMessage( SLMSMessage obj )
  { Trace.WriteLine( SM.New+"Message Machine("+obj.Machine+") Queue("+obj.Queue+") Subject("+obj.Subject+") Body("+obj.Body+")" );
    // Exact string match, so every other subject, including AnswerSubject, goes to OnOther.
    if( obj.Subject==ControlSubject )
    { if( OnControl!=null ) OnControl( obj );
    }
    else
    { if( OnOther!=null ) OnOther( obj );
    }
  }
  
  void Queue_OnError( SLMSMessage obj )
  { Trace.WriteLine( SM.New+"Error message from"-obj.Machine+'/'+obj.Queue+SM.NL
     +obj.Subject+SM.NL+"Parameters: "+obj.Body ); }
  
  void Queue_OnNotify( SLMSMessage obj )
  { }
  
  public void Send( string machine,string queue,string subject,string body,bool notify )
  { Queue.SendMessage( 0,0,notify,machine.NullEmpty()??Connection.Name,queue.NullEmpty()??Queue.Name,subject,body ); }
  
  public void SendAnswer( string machine,string queue,string body )
  { Queue.SendMessage( 0,0,false,machine.NullEmpty()??Connection.Name,queue.NullEmpty()??Queue.Name,AnswerSubject,body ); }
  
  /// <summary>
  /// Replies to the sender of msg through the queue's answer call, with a caller-chosen subject.
  /// </summary>
  public void SendAnswer( SLMSMessage msg,string subject,string body )
  { Queue.SendAnswerMessage( msg,0,subject,body ); }
  
  public void SendAnswer( SLMSMessage msg,string body )
  { SendAnswer( msg,AnswerSubject,body ); }
}

public class SLFDVideoCaptureGuard
{
  public static void Guard( object obj )
  { var mn= new Com_ISLFDVideoCaptureMonitor( obj );
    mn.SetGuardName( GuardEvent.Name );
  }
  
  public static void Unguard( object obj )
  { }
}

}
