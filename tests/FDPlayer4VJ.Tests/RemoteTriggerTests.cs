using System.Windows.Input;
using MivaRia;
using Xunit;

namespace FDPlayer4VJ.Tests
{
    /// <summary>
    /// Remote triggers: GPI edge detection and hot-key bindings (their text is what a session
    /// file stores). clMidiControl, TransString and the windows need PresentationFramework, which
    /// Mono lacks, so MIDI matching and the session file itself are followed through the code.
    /// </summary>
    public class RemoteTriggerTests
    {
        /// <summary>A GPI line whose counters the test moves, as the GPI server's would.</summary>
        class Line : SLGPISERVERDLib.SLGPI
        {
            public int Up, Down, State;

            public void GetStats(ref int pCountUp, ref int pCountDown, ref int pCurrentStateUp)
            {
                pCountUp = Up;
                pCountDown = Down;
                pCurrentStateUp = State;
            }
        }

        [Fact]
        public void GpiPressBetweenTwoPollsIsReportedOnce()
        {
            var line = new Line { Up = 4, Down = 4 };
            var gpi = new SLGPILibrary.clGPIObject { Name = "In 1", GPI = line };
            gpi.GetStats();
            Assert.False(gpi.IsStateChanged);

            line.Up = 5;
            line.Down = 5;
            Assert.True(gpi.IsStateChanged);
            Assert.Equal(0, gpi.CurrentStateUp);
            Assert.False(gpi.IsStateChanged);

            line.Up = 6;
            line.State = 1;
            Assert.True(gpi.IsStateChanged);
            Assert.Equal(1, gpi.CurrentStateUp);

            // A GPI without its line never changes
            var unbound = new SLGPILibrary.clGPIObject { Name = "In 2" };
            unbound.GetStats();
            Assert.False(unbound.IsStateChanged);
        }

        [Fact]
        public void HotkeyTextReadsBackAndKeysMatchWhateverTheirOrder()
        {
            var hk = new clHotKey { sKeys = "Control+Shift+F5" };
            Assert.Equal(ModifierKeys.Control | ModifierKeys.Shift, hk.ModKeys);
            Assert.Equal(Key.F5, Assert.Single(hk.HotKeys));
            Assert.True(new clHotKey { sKeys = hk.sKeys }.IsEqualTo(hk));
            Assert.Equal("Return", new clHotKey { sKeys = "Return" }.sKeys);
            // Unknown keys are dropped; an empty text is no binding
            Assert.Equal("Alt+A", new clHotKey { sKeys = "Alt+NoSuchKey+A" }.sKeys);
            Assert.True(new clHotKey { sKeys = "" }.IsEmpty);

            var ab = new clHotKey();
            ab.HotKeys.AddRange(new[] { Key.A, Key.B });
            var ba = new clHotKey();
            ba.HotKeys.AddRange(new[] { Key.B, Key.A });
            Assert.True(ab.IsEqualTo(ba));
            ba.ModKeys = ModifierKeys.Control;
            Assert.False(ab.IsEqualTo(ba));
        }
    }
}
