/*
 * Gives a per-process name built from the application title and a fresh GUID; the first read of
 * Name creates a manual-reset event by that name, or an unnamed one if that throws.
 */
using Common;
using EvveVex;
using System;

namespace DrateBex
{
       public class GuardEvent
 {
  static string _Name=SM.New+AppInfo.DefaultTitle-Guid.NewGuid();

  static System.Threading.EventWaitHandle Event=null;

  public static string Name
  {
   get
   {
    if(Event==null)
    {
     try
     {
      Event=new System.Threading.EventWaitHandle(false,System.Threading.EventResetMode.ManualReset,_Name);
     }
     catch
     {
      Event=new System.Threading.EventWaitHandle(false,System.Threading.EventResetMode.ManualReset);
     }
    }
    return _Name;
   }
  }
 }
}
