/*
 * Checks single-instance detection through a named mail slot. A second server on a slot the first
 * already holds reports Exist. Text a client writes to that slot arrives through the first
 * server's Message event.
 */
using System;
using System.Threading;
using TalvaLix;
using Xunit;

namespace FDPlayer4VJ.Tests
{
    /// <summary>One instance per session: the slot of a session is held by the first instance.</summary>
    public class SessionTests
    {
        [Fact]
        public void SecondInstanceOfASessionFindsTheFirstAndWakesIt()
        {
            // A GUID suffix keeps each run's slot name apart from other runs and from a running
            // program.
            string slot = "FDPlayer4VJ_Tests_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var first = new MailSlotServer(slot, 512);
            try
            {
                string got = null;
                var received = new ManualResetEventSlim();
                first.Message += delegate (string value) { got = value; received.Set(); };
                Assert.False(first.Exist);

                var second = new MailSlotServer(slot, 512);
                Assert.True(second.Exist);
                second.Close();

                new MailSlotClient("", slot).Write("Activate");
                // The event is awaited for up to five seconds rather than read at once.
                Assert.True(received.Wait(5000));
                Assert.Equal("Activate", got);

                Assert.False(new MailSlotServer(slot + "_2", 512).Exist);
            }
            finally
            {
                first.Close();
            }
        }
    }
}
