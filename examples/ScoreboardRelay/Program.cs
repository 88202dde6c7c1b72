// Loads both scoreboard wrappers over the stand-in scoreboard and prints each string they relay.
using System;
using System.Threading;
using DorbeDexBoard;

namespace ScoreboardRelay
{
    class Host : SLDorbeDex.ISLDorbeDexCallback, SLDorbeDex2.ISLDorbeDexCallback2
    {
        public void NauDataReceived(uint nTicks, int nAddress, string strData, int nLength) =>
            Console.WriteLine($"SLDorbeDex   {nTicks,10} address {nAddress,3} count {nLength,2}  {strData}");

        public void NauDataReceived2(uint nTicks, int nAddress, string strData, int nLength) =>
            Console.WriteLine($"SLDorbeDex2  {nTicks,10} address {nAddress,3} count {nLength,2}  {strData}");
    }

    static class Program
    {
        static void Main()
        {
            // Each wrapper listens on its own line, as each host's scoreboard is on its own port.
            using (var board = new Board())
            using (var board2 = new Board())
            {
                var host = new Host();
                var first = new SLDorbeDex.SLDorbeDexWrapper();
                first.DorbeDexInit(board.PortName, board.Channel);
                first.SetCallback(host);
                var second = new SLDorbeDex2.SLDorbeDexWrapper2();
                second.DorbeDexInit(board2.PortName, board2.Channel);
                second.SetCallback(host);
                Console.WriteLine("Scoreboard stand-ins on " + board.PortName + " and " + board2.PortName);

                // Game clock 12:34 with the colon dot, home score 3 (blank hundreds and tens), the
                // middle section's dots, the game horn on, and the home team's name.
                foreach (var b in new[] { board, board2 })
                {
                    Send(() => b.Send(Board.CmdDigit, 12, new[] { Board.Digit(1), Board.Digit(2, dot: true), Board.Digit(3), Board.Digit(4) }));
                    Send(() => b.Send(Board.CmdDigit, 0, new[] { Board.Digit(0xF), Board.Digit(0xF), Board.Digit(3) }));
                    Send(() => b.Send(Board.CmdDot, 19, new[] { Board.Dot(2, 0), Board.Dot(4, 1) }));
                    Send(() => b.Send(Board.CmdRelay, 0, new byte[] { 1 }));
                    Send(() => b.SendText(3, "NORTH FALCONS"));
                }
            }
        }

        static void Send(Action send)
        {
            send();
            Thread.Sleep(200);
        }
    }
}
