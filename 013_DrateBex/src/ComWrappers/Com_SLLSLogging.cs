/*
 * Creates its own logging COM object and forwards source, sender, parent and log calls to it
 * through Do. The returned values are null after a failed or skipped call.
 */
using System;
using EvveVex;
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_SLLSLogging : ErrInfo
    {
        SLLogDllLib.SLLSLogging Com;

        public Com_SLLSLogging() : base("SLLSLogging")
        {
            ECreate(() => Com = new SLLogDllLib.SLLSLogging());
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public string GetAllSources()
        {
            string Result = null;
            Do(() => { Result = Com.GetAllSources(); }, "GetAllSources");
            return Result;
        }

        public object GetSender()
        {
            object Result = null;
            // The sender comes back as a plain object, and any typed wrapping is left to the
            // caller. It is null if the call fails or the wrapper is invalid.
            Do(() => { Result = Com.GetSender(); }, "GetSender");
            return Result;
        }

        public string GetSource()
        {
            string Result = null;
            Do(() => { Result = Com.GetSource(); }, "GetSource");
            return Result;
        }

        public void Log(string Type, string Message)
        {
            Do(() => Com.Log(Type, Message), "Log", Common.SM.New + Type - Message);
        }

        /// <summary>
        /// The parent is passed on as a plain object and is not included in the parameter text.
        /// </summary>
        public void SetParent(Object ISLLSLogSenderOrISLLSLogging)
        {
            Do(() => Com.SetParent(ISLLSLogSenderOrISLLSLogging), "SetParent");
        }

        public void SetSource(string Source)
        {
            Do(() => Com.SetSource(Source), "SetSource", Source);
        }

        #endregion

    }
}
