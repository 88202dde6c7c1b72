/*
 * Gives a StepThread its own dump stack, bound in LoopStarted because the current stack is
 * thread-static; it adds no sections of its own.
 */
using Common;
using EvveVex;
using System.Collections.Generic;

namespace DrateBex
{
       public class DumpStepThread: StepThread
 {
  DumpFile.Stack Stack;
  public DumpStepThread(string name=null,System.Threading.ThreadPriority priority=System.Threading.ThreadPriority.BelowNormal):base(name,priority)
  {
   Stack=DumpFile.GetStack("Thread "+name);
  }

  protected override void LoopStarted()
  {
   DumpFile.SetStack(Stack);
   base.LoopStarted();
  }
 }
}
