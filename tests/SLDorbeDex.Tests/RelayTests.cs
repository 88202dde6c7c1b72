/*
 * Checks that SLDorbeDexWrapper, opened on the simulated board's port with 11, hands each board
 * update to the host callback as an address, a text and a count. Host queues every NauDataReceived
 * call in a BlockingCollection, so updates arriving on another thread are kept in order. The test
 * takes them in send order, allowing 5 seconds for each.
 */
using System;
using System.Collections.Concurrent;
using DorbeDexBoard;
using SLDorbeDex;
using Xunit;

namespace SLDorbeDex.Tests
{
    public class RelayTests
    {
        class Host : ISLDorbeDexCallback
        {
            public readonly BlockingCollection<(int Address, string Data, int Length)> Received = new BlockingCollection<(int, string, int)>();

            public void NauDataReceived(uint nTicks, int nAddress, string strData, int nLength)
            {
                Received.Add((nAddress, strData, nLength));
            }
        }

        [Fact]
        public void BoardUpdatesReachTheHostAsWrapperStrings()
        {
            using (var board = new Board())
            {
                var host = new Host();
                var wrapper = new SLDorbeDexWrapper();
                wrapper.DorbeDexInit(board.PortName, 11);
                wrapper.SetCallback(host);

                // Digit 0xF shows as F. After the digits come three parts, one character per
                // digit: '!' for a dot, '1' for a relay, '*' for a star. Three digits give a count
                // of 3.
                board.Send(Board.CmdDigit, 12, new[] { Board.Digit(1, dot: true), Board.Digit(0xF), Board.Digit(7, star: true, relay: true) });
                board.Send(Board.CmdDot, 114, new[] { Board.Dot(2, 1), Board.Dot(5, 3) });
                board.Send(Board.CmdRelay, 0, new byte[] { 1, 0, 1 });
                board.SendText(3, "HOME");

                foreach (var expected in new[] { (12, "Digit_1F7_!.._001_--*", 3), (114, "Dot_2/5/_1/3/", 2), (0, "Relay_1/0/1/", 3), (3, "Text_HOME", 4) })
                {
                    Assert.True(host.Received.TryTake(out var item, TimeSpan.FromSeconds(5)), "nothing relayed");
                    Assert.Equal(expected, item);
                }
            }
        }
    }
}
