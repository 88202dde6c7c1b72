/*
 * Wraps a COM configuration object from SLLogServiceLib so that each call goes through the
 * inherited Do helper. Do receives the call as a lambda, plus the method name and, where there is
 * one, the argument as context text. Getters copy out-parameters through locals because a lambda
 * cannot capture an out parameter.
 */
using System;
using Common;
using DrateBex.ComWrappers;
using SLLogServiceLib;

namespace DalriFen.ComWrappers
{
    public class Com_SLLSConfigure : ErrInfo
    {
        SLLSConfigure Com;
        public Com_SLLSConfigure() : base("SLLSConfigure") { ECreate(() => Com = new SLLSConfigure()); }
        public override object ComObject { get { return Com; } }

        public void DeleteType(string Type)
        {
            Do(() => Com.DeleteType(Type), "DeleteType", Type);
        }

        /// <summary>
        /// Limit receives the local's starting value of 0 whenever the COM call does not assign it.
        /// </summary>
        public void GetFilesLimit(out int Limit)
        {
            var limit = 0;
            Do(() => Com.GetFilesLimit(out limit), "GetFilesLimit");
            Limit = limit;
        }

        public void GetLogFolder(out string Folder)
        {
            var folder = (string)null;
            Do(() => Com.GetLogFolder(out folder), "GetLogFolder");
            Folder = folder;
        }

        public void SetFilesLimit(int Limit)
        {
            Do(() => Com.SetFilesLimit(Limit), "SetFilesLimit", Limit.ToString());
        }

        public void SetLogFolder(string Folder)
        {
            Do(() => Com.SetLogFolder(Folder), "SetLogFolder", Folder);
        }

        public void SetTypeStatus(string Type, int On)
        {
            // Both Type and On are folded into the context text through SM, so a failure report
            // shows which type was switched and to what.
            Do(() => Com.SetTypeStatus(Type, On), "SetTypeStatus", (string)(SM.New + Type - On));
        }
    }
}
