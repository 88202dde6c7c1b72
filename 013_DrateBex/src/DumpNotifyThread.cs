/*
 * Gives a NotifyThread its own dump stack slot, named "Thread" plus its name, and wraps each
 * execute and notify action in a Dump section.
 */
using Common;
using EvveVex;
using System;
using System.Collections.Generic;

namespace DrateBex
{
       public class DumpNotifyThread: NotifyThread
 {
  DumpFile.Stack Stack;
  public DumpNotifyThread(string name=null,System.Threading.ThreadPriority priority=System.Threading.ThreadPriority.BelowNormal):base(name,priority)
  {
   // Null once five stacks exist or before DumpFile.Init succeeds; Dump then records nothing on
   // this thread.
   Stack=DumpFile.GetStack("Thread "+name);
  }

  protected override void LoopStarted()
  {
   DumpFile.SetStack(Stack);
   base.LoopStarted();
  }

  protected override void Execute(string action,Action execute)
  {
   using(new Dump("Thread "+Name+" execute "+action))
    base.Execute(action,execute);
  }
  protected override void Notify(string action,Action notify)
  {
   using(new Dump("Thread "+Name+" notify "+action))
    base.Notify(action,notify);
  }
 }
}
