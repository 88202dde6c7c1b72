/*
 * Runs two SLMSConnectionFace connections against the message queue wrappers on this machine. A
 * message sent from one queue arrives at the other with its id, sender queue, subject, body and
 * send time. The sender then gets a delivery notice, and an empty queue reads as an mcNoMessage
 * error. The static constructor points SLMS_QUEUES_DIR at a fresh temporary folder before any test
 * runs, and Unique adds random suffixes to queue names, so runs do not share queues.
 */
using System;
using System.IO;
using DrateBex;
using DrateBex.ComWrappers;
using SLMessageQueue2Lib;
using Xunit;

namespace DrateBex.Tests
{
    public class MessageQueueTests
    {
        static MessageQueueTests()
        {
            Environment.SetEnvironmentVariable("SLMS_QUEUES_DIR", Path.Combine(Path.GetTempPath(), "DrateBexTests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// The first 8 hex digits of a new GUID are appended to the name.
        /// </summary>
        static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// GetMessage returns the send time as two 32-bit halves of a Windows file time; Read joins
        /// them and converts the result to local time.
        /// </summary>
        static void Read(Com_ISLMSQueue queue, out SLMSErrorCode code, out SLMSMessageType type, out SLMSMessage msg)
        {
            msg = new SLMSMessage();
            queue.GetMessage(out code, out int result, out type, out msg.MessId, out msg.ReplyTo, out int lo, out int hi,
                out msg.Machine, out msg.Queue, out msg.Subject, out msg.Body);
            // The cast to uint keeps a low half with its top bit set from being sign-extended into
            // the high half: lo = -1 adds 0xFFFFFFFF, not -1.
            msg.Sent = DateTime.FromFileTime((uint)lo + ((long)hi << 32));
        }

        [Fact]
        public void MessageGoesFromOneConnectionsQueueToTheOthers()
        {
            string nameA = Unique("GalbeTo"), nameB = Unique("Remote");
            var a = new SLMSConnectionFace();
            var b = new SLMSConnectionFace();
            Assert.True(a.Connect());
            Assert.True(b.Connect());
            Assert.Equal(Environment.MachineName, a.Name);
            var qa = a.CreateQueue(nameA, 0, 0, 0, 0);
            var qb = b.CreateQueue(nameB, 0, 0, 0, 0);
            Assert.NotNull(qa);
            Assert.NotNull(qb);

            // One second of slack on each side absorbs clock granularity when the send time is
            // compared.
            var before = DateTime.Now.AddSeconds(-1);
            // 7 is the message id that the receiver sees as MessId and the notice carries as
            // ReplyTo; nameA is the target queue.
            qb.SendMessage(out SLMSErrorCode sent, out int hr, 7, 0, 1, "", nameA, "GalbeTo.Control", "GetState");
            Assert.Equal(SLMSErrorCode.mcSuccess, sent);

            // Exactly one message is waiting after a single send.
            qa.GetCounts(out int count, out int lost);
            Assert.Equal(1, count);
            Read(qa, out SLMSErrorCode code, out SLMSMessageType type, out SLMSMessage msg);
            Assert.Equal(SLMSMessageType.mtMessage, type);
            Assert.Equal(7, msg.MessId);
            Assert.Equal(nameB, msg.Queue);
            Assert.Equal("GalbeTo.Control", msg.Subject);
            Assert.Equal("GetState", msg.Body);
            Assert.InRange(msg.Sent, before, DateTime.Now.AddSeconds(1));

            // The sender asked to be told of the delivery
            Read(qb, out code, out type, out SLMSMessage receipt);
            Assert.Equal(SLMSMessageType.mtNotify, type);
            Assert.Equal(7, receipt.ReplyTo);

            // Nothing left: the error of no message
            Read(qa, out code, out type, out msg);
            Assert.Equal(SLMSMessageType.mtError, type);
            Assert.Equal(SLMSErrorCode.mcNoMessage, code);

            // A ping from the first queue to the second succeeds while both queues exist.
            qa.Ping(out code, out hr, 1, null, nameB);
            Assert.Equal(SLMSErrorCode.mcSuccess, code);
            qa.ComClose();
            qb.ComClose();
            a.Close();
            b.Close();
        }

        [Fact]
        public void SendingToAMissingQueueFails()
        {
            var a = new SLMSConnectionFace();
            a.Connect();
            // Sending through the connection to a queue that was never created returns false,
            // leaves mcNoQueue in ErrCode and names that code in ErrorText.
            Assert.False(a.SendMessage(1, 0, "", Unique("Nobody"), "s", "b"));
            Assert.Equal(SLMSErrorCode.mcNoQueue, a.ErrCode);
            Assert.Contains("mcNoQueue", a.ErrorText());
        }
    }
}
