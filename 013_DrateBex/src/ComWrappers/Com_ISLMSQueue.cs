/*
 * Wraps a message-queue interface obtained from an existing COM object: counts, name, reading a
 * message, pinging and sending. Each method routes the COM call through Do, so exceptions become
 * recorded errors. Out values are gathered in locals and then copied to the caller. Queue outcomes
 * also come back as an SLMSErrorCode and a result code, which are separate from the wrapper's own
 * LastError and Result.
 */
using DrateBex;

namespace DrateBex.ComWrappers
{
    public class Com_ISLMSQueue : ErrInfo
    {
        SLMessageQueue2Lib.ISLMSQueue Com;

        public Com_ISLMSQueue(object obj) : base("ISLMSQueue")
        {
            ECast(obj, () => Com = (SLMessageQueue2Lib.ISLMSQueue)obj);
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        /// <summary>
        /// Count and Lost come back as 0 if the call does not run.
        /// </summary>
        public void GetCounts(out int Count, out int Lost)
        {
            int xCount = 0, xLost = 0;
            Do(() => { Com.GetCounts(out xCount, out xLost); }, "GetCounts");
            Count = xCount;
            Lost = xLost;
        }

        public void GetMessage(out SLMessageQueue2Lib.SLMSErrorCode ErrorCode, out int ResultCode, out SLMessageQueue2Lib.SLMSMessageType MessType, out int MessId, out int ReplyTo, out int SentLo, out int SentHi, out string FromMachine, out string FromQueue, out string Subject, out string Body)
        {
            // When the call is skipped or throws, the caller gets these defaults: mcUnknown and
            // mtError, with zeros and null strings below.
            SLMessageQueue2Lib.SLMSErrorCode xErrorCode = SLMessageQueue2Lib.SLMSErrorCode.mcUnknown;
            int xResultCode = 0;
            SLMessageQueue2Lib.SLMSMessageType xMessType = SLMessageQueue2Lib.SLMSMessageType.mtError;
            int xMessId = 0;
            int xReplyTo = 0;
            // SentLo and SentHi are handed back as two separate ints, with no combining on this
            // side.
            int xSentLo = 0, xSentHi = 0;
            string xFromMachine = null;
            string xFromQueue = null;
            string xSubject = null;
            string xBody = null;
            Do(() =>
            Com.GetMessage(out xErrorCode, out xResultCode, out xMessType, out xMessId, out xReplyTo, out xSentLo, out xSentHi, out xFromMachine, out xFromQueue, out xSubject, out xBody), "GetMessage");
            ErrorCode = xErrorCode;
            ResultCode = xResultCode;
            MessType = xMessType;
            MessId = xMessId;
            ReplyTo = xReplyTo;
            SentLo = xSentLo;
            SentHi = xSentHi;
            FromMachine = xFromMachine;
            FromQueue = xFromQueue;
            Subject = xSubject;
            Body = xBody;
        }

        public void GetName(out string Name)
        {
            string xName = null;
            Do(() => { Com.GetName(out xName); }, "GetName");
            Name = xName;
        }

        public void Ping(out SLMessageQueue2Lib.SLMSErrorCode ErrorCode, out int ResultCode, int MessId, string toMachine, string ToQueue)
        {
            SLMessageQueue2Lib.SLMSErrorCode xErrorCode = SLMessageQueue2Lib.SLMSErrorCode.mcUnknown;
            int xResultCode = 0;
            // The target is logged as machine/queue. For example, toMachine "srv1" and ToQueue
            // "jobs" give ParamsText "srv1/jobs", which shows up in traces and in ErrorReport.
            Do(() => Com.Ping(out xErrorCode, out xResultCode, MessId, toMachine, ToQueue), "Ping", $"{toMachine}/{ToQueue}");
            ErrorCode = xErrorCode;
            ResultCode = xResultCode;
        }

        public void SendMessage(out SLMessageQueue2Lib.SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, int Notify, string toMachine, string ToQueue, string Subject, string Body)
        {
            SLMessageQueue2Lib.SLMSErrorCode xErrorCode = SLMessageQueue2Lib.SLMSErrorCode.mcUnknown;
            int xResultCode = 0;
            Do(() => Com.SendMessage(out xErrorCode, out xResultCode, MessId, ReplyTo, Notify, toMachine, ToQueue, Subject, Body), "SendMessage", $"{toMachine}/{ToQueue}");
            ErrorCode = xErrorCode;
            ResultCode = xResultCode;
        }

        #endregion

    }
}
