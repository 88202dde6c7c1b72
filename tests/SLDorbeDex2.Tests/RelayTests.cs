/*
 * Tests SLDorbeDexWrapper2 against the simulated board. The constructor opens the wrapper on the
 * board's port with 12 and makes the board send on channel 12. Each test reads the host's queue
 * through Next, which fails if nothing arrives within 5 seconds. Event texts end their name in
 * "Event" ("DigitsEvent_", "DotsEvent_", "RelaysEvent_"), while text stays "Text_".
 */
using System;
using System.Collections.Concurrent;
using DorbeDexBoard;
using SLDorbeDex2;
using Xunit;

namespace SLDorbeDex2.Tests
{
    public class RelayTests : IDisposable
    {
        class Host : ISLDorbeDexCallback2
        {
            public readonly BlockingCollection<(int Address, string Data, int Length)> Received = new BlockingCollection<(int, string, int)>();

            public void NauDataReceived2(uint nTicks, int nAddress, string strData, int nLength)
            {
                Received.Add((nAddress, strData, nLength));
            }
        }

        readonly Board _board = new Board();
        readonly Host _host = new Host();

        public RelayTests()
        {
            var wrapper = new SLDorbeDexWrapper2();
            wrapper.DorbeDexInit(_board.PortName, 12);
            wrapper.SetCallback(_host);
            // The board must send on the wrapper's channel; the damaged-frames test switches it
            // away to show that other channels are ignored.
            _board.Channel = 12;
        }

        public void Dispose() => _board.Dispose();

        (int Address, string Data, int Length) Next()
        {
            Assert.True(_host.Received.TryTake(out var item, TimeSpan.FromSeconds(5)), "nothing relayed");
            return item;
        }

        [Fact]
        public void BoardUpdatesReachTheHostAsWrapperStrings()
        {
            _board.Send(Board.CmdDigit, 12, new[] { Board.Digit(1, dot: true), Board.Digit(0xF), Board.Digit(7, star: true, relay: true) });
            _board.Send(Board.CmdDot, 114, new[] { Board.Dot(2, 1), Board.Dot(5, 3) });
            _board.Send(Board.CmdRelay, 0, new byte[] { 1, 0, 1 });
            _board.SendText(3, "HOME");

            Assert.Equal((12, "DigitsEvent_1F7_!.._001_--*", 3), Next());
            Assert.Equal((114, "DotsEvent_2/5/_1/3/", 2), Next());
            Assert.Equal((0, "RelaysEvent_1/0/1/", 3), Next());
            Assert.Equal((3, "Text_HOME", 4), Next());
        }

        [Fact]
        public void DamagedFramesAndOtherChannelsAreNotRelayed()
        {
            // The corrupt frame and the frame on channel 13 are both dropped, so the first message
            // relayed is digit 7, and nothing else arrives within 300 ms.
            _board.Send(Board.CmdDigit, 0, new[] { Board.Digit(5) }, corrupt: true);
            _board.Channel = 13;
            _board.Send(Board.CmdDigit, 0, new[] { Board.Digit(6) });
            _board.Channel = 12;
            _board.Send(Board.CmdDigit, 0, new[] { Board.Digit(7) });

            // A single plain digit gives '.' for no dot, '0' for no relay, '-' for no star and a
            // count of 1.
            Assert.Equal((0, "DigitsEvent_7_._0_-", 1), Next());
            Assert.False(_host.Received.TryTake(out _, TimeSpan.FromMilliseconds(300)));
        }

        [Fact]
        public void BytesThatLookLikeFramingArriveIntact()
        {
            // 0x71 is SOF: digit 1 with dot, star and relay set; 'q', '{' and 'u' are SOF, ESC and ACK.
            _board.Send(Board.CmdDigit, 0x75, new[] { Board.Digit(1, true, true, true) });
            // Both the address 0x7B and the text hold framing byte values, and they must arrive
            // unchanged.
            _board.SendText(0x7B, "quiz{u");

            Assert.Equal((0x75, "DigitsEvent_1_!_1_*", 1), Next());
            Assert.Equal((0x7B, "Text_quiz{u", 6), Next());
        }

        [Fact]
        public void TextIsCutToTheTeamDisplay()
        {
            // 30 characters go in; only the first 24 are relayed, with a length of 24.
            _board.SendText(1, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123");

            Assert.Equal((1, "Text_ABCDEFGHIJKLMNOPQRSTUVWX", 24), Next());
        }
    }
}
