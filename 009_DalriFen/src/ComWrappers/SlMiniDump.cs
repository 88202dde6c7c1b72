/*
 * Wraps a mini-dump exception hook object. The constructor creates it and then wraps the same
 * object as IHookException2 in Hook2, which serves the Hook overload that takes flags. Both
 * wrappers report null from ComObject.
 */
using System;
using DrateBex.ComWrappers;
using SLMiniDumpLib;

namespace DalriFen.ComWrappers
{
    public class Com_SlMiniDump : ErrInfo
    {
        HookException Com;
        public Com_IHookException2 Hook2;
        public Com_SlMiniDump() : base("SlMiniDump")
        {
            ECreate(() => Com = new HookException());
            // Must follow ECreate, so that Hook2 casts the created object and not a null field.
            Hook2 = new Com_IHookException2(Com);
        }
        public override object ComObject { get { return null; } }

        public void Hook()
        {
            Do(() => Com.Hook(), "Hook");
        }

        public void UnHook()
        {
            Do(() => Com.UnHook(), "UnHook");
        }

        public void ThreadBoom()
        {
            Do(() => Com.ThreadBoom(), "ThreadBoom");
        }

        public void Boom()
        {
            Do(() => Com.Boom(), "Boom");
        }

        /// <summary>
        /// Delegates to Hook2, so any failure is recorded in Hook2's error state, not in this
        /// wrapper's.
        /// </summary>
        public void Hook(EShowDialogFlags showDialog, EDumpTypeFlags dumpType, int callPrevFilter)
        {
            Hook2.Hook(showDialog, dumpType, callPrevFilter);
        }
    }

    public class Com_IHookException2 : ErrInfo
    {
        IHookException2 Com;
        public Com_IHookException2(object obj) : base("IHookException2") { ECast(obj, () => Com = (IHookException2)obj); }
        public override object ComObject { get { return null; } }

        public void Hook(EShowDialogFlags showDialog, EDumpTypeFlags dumpType, int callPrevFilter)
        {
            Do(() => Com.Hook(showDialog, dumpType, callPrevFilter), "Hook");
        }

        public void UnHook()
        {
            Do(() => ((IHookException)Com).UnHook(), "UnHook");
        }
    }
}
