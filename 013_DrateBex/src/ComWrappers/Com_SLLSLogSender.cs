/*
 * Creates its own log-sender COM object in the constructor and forwards owner, type-list,
 * type-status and log calls to it through Do. Results come back as return values. After a failed
 * or skipped call, the returned string is null and the status is 0.
 */
using System;
using EvveVex;
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_SLLSLogSender : ErrInfo
    {
        SLLogDllLib.SLLSLogSender Com;

        public Com_SLLSLogSender() : base("SLLSLogSender")
        {
            ECreate(() => Com = new SLLogDllLib.SLLSLogSender());
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public string GetOwner()
        {
            string Result = null;
            Do(() => { Result = Com.GetOwner(); }, "GetOwner");
            return Result;
        }

        public string GetTypesList()
        {
            string Result = null;
            Do(() => { Result = Com.GetTypesList(); }, "GetTypesList");
            return Result;
        }

        public int GetTypeStatus(string Type)
        {
            int Result = 0;
            Do(() => { Result = Com.GetTypeStatus(Type); }, "GetTypeStatus", Type);
            return Result;
        }

        public void Log(string Source, string Type, string Message)
        {
            // The parameter text is assembled with Common.SM from Source, Type and Message, so a
            // failed Log call reports all three.
            Do(() => Com.Log(Source, Type, Message), "Log", Common.SM.New + Source - Type - Message);
        }

        public void SetOwner(string Owner)
        {
            Do(() => Com.SetOwner(Owner), "SetOwner", Owner);
        }

        #endregion

    }
}
