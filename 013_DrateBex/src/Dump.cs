/*
 * Marks a nested section in the calling thread's dump stack for the lifetime of a using block:
 * construction opens a level through DumpFile.Start and Dispose closes that same level.
 */
using System;
using System.Collections.Generic;
using Common;

namespace DrateBex
{
       public class Dump: IDisposable
 {
  int Level;
  public Dump(string title)
  {
   // Level is 0 when the thread has no stack or dumping is off, and Finish ignores 0.
   Level=DumpFile.Start(title);
  }

  public void Dispose()
  {
   DumpFile.Finish(Level);
  }

  public static Dump Of(string title)
  {
   return new Dump(title);
  }
  public static Dump Of(Action action)
  {
   return new Dump(action.Method.MethodName(true,true));
  }
  public static Dump Ofb(Func<bool> action)
  {
   return new Dump(action.Method.MethodName(true,true));
  }
  public static Dump Of(Func<bool,IEnumerable<object>> action)
  {
   return new Dump(action.Method.MethodName(true,true));
  }
 }
}
