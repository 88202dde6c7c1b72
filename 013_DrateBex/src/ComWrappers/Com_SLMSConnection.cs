/*
 * Creates its own message-queue connection COM object and exposes queue creation, counters, its
 * name and direct message sending. Each method runs the COM call through Do and copies locals to
 * out parameters afterwards. On failure the caller therefore gets mcUnknown, zero counts or a null
 * object. CreateQueue hands back the new queue as a plain object, which is the form
 * Com_ISLMSQueue's constructor accepts and casts to its queue interface.
 */
using System;
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_SLMSConnection : ErrInfo
    {
        SLMessageQueue2Lib.SLMSConnection Com;

        public Com_SLMSConnection() : base("SLMSConnection")
        {
            ECreate(() => Com = new SLMessageQueue2Lib.SLMSConnection());
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        /// <summary>
        /// The notify window handle, command and message parameters go straight to the COM call.
        /// The wrapper itself does nothing with them.
        /// </summary>
        public void CreateQueue(out SLMessageQueue2Lib.SLMSErrorCode ErrorCode, out int ResultCode, string Name, int NotifyHwnd, int NotifyCmd, int NotifyWParam, int NotifyLParam, out Object retQueue)
        {
            SLMessageQueue2Lib.SLMSErrorCode xErrorCode = SLMessageQueue2Lib.SLMSErrorCode.mcUnknown;
            int xResultCode = 0;
            Object xretQueue = null;
            // Only the queue name is recorded as parameter text, so a failure reads as
            // "SLMSConnection.CreateQueue(jobs) failed:" for a queue named jobs.
            Do(() => Com.CreateQueue(out xErrorCode, out xResultCode, Name, NotifyHwnd, NotifyCmd, NotifyWParam, NotifyLParam, out xretQueue), "CreateQueue", Name);
            ErrorCode = xErrorCode;
            ResultCode = xResultCode;
            retQueue = xretQueue;
        }

        public void GetCounts(out int Connections, out int ServerConnections, out int Queues, out int Machines)
        {
            int xConnections = 0, xServerConnections = 0, xQueues = 0, xMachines = 0;
            Do(() => { Com.GetCounts(out xConnections, out xServerConnections, out xQueues, out xMachines); }, "GetCounts");
            Connections = xConnections;
            ServerConnections = xServerConnections;
            Queues = xQueues;
            Machines = xMachines;
        }

        public void GetName(out string Name)
        {
            string xName = null;
            Do(() => { Com.GetName(out xName); }, "GetName");
            Name = xName;
        }

        public void SendMessage(out SLMessageQueue2Lib.SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, string toMachine, string ToQueue, string Subject, string Body)
        {
            SLMessageQueue2Lib.SLMSErrorCode xErrorCode = SLMessageQueue2Lib.SLMSErrorCode.mcUnknown;
            int xResultCode = 0;
            Do(() => Com.SendMessage(out xErrorCode, out xResultCode, MessId, ReplyTo, toMachine, ToQueue, Subject, Body), "SendMessage", $"{toMachine}/{ToQueue}");
            ErrorCode = xErrorCode;
            ResultCode = xResultCode;
        }

        #endregion

    }
}
