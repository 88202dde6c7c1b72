/*
 * Exercises the board layer: FDExtFace listing inputs and targets, one input opened for preview,
 * an FDResourceCounter of seats, and the SLGPIFace GPI lines with their name-bound wrappers. The
 * FD tests work through FDExtFace.Instance, or a fresh FDExtFace, calling Create first. The GPI
 * tests share SLGPIFace.Instance, whose lines come from the SLGPI_LINES and SLGPI_DIR environment
 * variables. The last test sets those variables, closes the instance and runs Init again. It
 * clears the variables and closes the instance in finally.
 */
using System;
using System.IO;
using System.Linq;
using DrateBex;
using Xunit;

namespace DrateBex.Tests
{
    /// <summary>Boards, seats and GPI through the stand-in drivers (their one board of two inputs).</summary>
    public class BoardTests
    {
        [Fact]
        public void BoardInputsAreListedOnceAcrossCloseAndCreate()
        {
            var face = new FDExtFace();
            Assert.True(face.Create());
            Assert.Equal(2, face.Inputs.Count);
            Assert.Equal(2, face.Targets.Count);
            var input = face.Inputs[0];
            // UniqueName is the board and the register name joined by a slash.
            Assert.Equal(input.Board + "/" + input.RegName, input.UniqueName);
            // BoardFromTarget maps a target's full name back to its board, and gives null for a
            // name that matches no target.
            Assert.Equal(input.Board, face.BoardFromTarget(face.Targets[1].FullName));
            Assert.Null(face.BoardFromTarget("none"));

            // Close followed by Create must rebuild the lists rather than append to them, so the
            // counts stay at 2 inputs and 2 targets.
            face.Close();
            Assert.True(face.Create());
            Assert.Equal(2, face.Inputs.Count);
            Assert.Equal(2, face.Targets.Count);
            Assert.Equal(5, face.All.Count);
        }

        [Fact]
        public unsafe void BoardInputOpensForPreviewWithItsFormatStateAndPicture()
        {
            Assert.True(FDExtFace.Instance.Create());
            // If opening fails, ErrorText becomes the assertion message.
            var input = new FDExtFace.VideoInput(FDExtFace.Instance.Inputs[0]);
            Assert.True(input.Valid, input.ErrorText);
            Assert.False(input.IsHD);
            Assert.Equal(FDExtFace.Fields.TopFirst, input.Fields);
            // The call itself returns true on success; the two out flags report no signal and no
            // data.
            Assert.True(input.GetInputState(out bool signal, out bool data));
            Assert.False(signal || data);

            // A preview field as EntryInput reads it: half height, BGRA
            uint[] picture = new uint[720 * 288];
            long frame;
            // fixed pins the array so the raw pointer handed to Pixels stays valid while
            // GetPreview writes 720 by 288 RGB32 pixels into it.
            fixed (uint* p = picture)
                input.GetPreview(0, new Common.Pixels((IntPtr)p, 720, 288, Common.Pixels.Format.RGB32), out frame, out bool wide);
            input.GetVideoTime(out long now, out long time);
            // The frame number returned with the preview must lie between 1 and the current video
            // time read just after.
            Assert.InRange(frame, 1, now);
            // 0xFF000000 in BGRA is an alpha of FF with zero colour, so every pixel is opaque
            // black.
            Assert.True(Array.TrueForAll(picture, pixel => pixel == 0xFF000000u));
            // Both levels start at 1, so the expected zeros prove that GetSoundLevels wrote them.
            var levels = new double[] { 1, 1 };
            input.GetSoundLevels(levels, out frame);
            Assert.Equal(new double[] { 0, 0 }, levels);
        }

        [Fact]
        public void NoSeatIsGranted()
        {
            Assert.True(FDExtFace.Instance.Create());
            var seats = new FDResourceCounter(12565);
            // Add fails and sets ErrorText, no seat is counted, and Remove still returns true
            // although nothing was added.
            Assert.False(seats.Add());
            Assert.NotNull(seats.ErrorText);
            Assert.Equal(0, seats.GetAll());
            Assert.True(seats.Remove());
        }

        [Fact]
        public void HandleWithEqualBoundsZoomsToTheTargetsStart()
        {
            var info = new SLGPIFace.HandleInfo { MinValue = 5, MaxValue = 5, Value = 5 };
            // With MinValue equal to MaxValue the source range has zero width, so Zoom gives the
            // start of the target range, 10, rather than scaling.
            Assert.Equal(10, info.Zoom(10, 100));
        }

        [Fact]
        public void WithoutGpiHardwareANamedSignalIsNotFound()
        {
            // Init runs without the line variables: the manager is valid but lists no lines.
            SLGPIFace.Instance.Init();
            Assert.True(SLGPIFace.Instance.Mgr.Valid);
            Assert.Empty(SLGPIFace.Instance.All);
            var start = new GPIInputBoolBindName();
            start.SetName("Start");
            Assert.False(start.Check());
            Assert.Equal("Signal Start not found", (string)start.ErrorText);
            // GetState returns a nullable bool, and it is null while no line is bound.
            Assert.Null(start.GetState());
        }

        [Fact]
        public void GpiLevelRaisedOutsideReachesTheInputAndAnOutputKeepsItsState()
        {
            string dir = Path.Combine(Path.GetTempPath(), "SLGPI-" + Guid.NewGuid().ToString("N"));
            // Lines are given as name:kind pairs separated by semicolons; the two InputBool lines
            // are listed in the order given.
            Environment.SetEnvironmentVariable("SLGPI_LINES", "In 1:InputBool;In 2:InputBool;Out 1:OutputBool");
            Environment.SetEnvironmentVariable("SLGPI_DIR", dir);
            try
            {
                // Close comes before Init so the instance reads the variables just set.
                SLGPIFace.Instance.Close();
                SLGPIFace.Instance.Init();
                Assert.Equal(new[] { "In 1", "In 2" }, SLGPIFace.Instance.InputBool.Select(g => g.Name));
                Assert.Equal("Out 1", Assert.Single(SLGPIFace.Instance.OutputBool).Name);

                var start = new GPIInputBoolBindName();
                start.SetName("In 1");
                Assert.True(start.Valid, (string)start.ErrorText);
                Assert.False(start.GetState());
                int ticks = 0;
                // CheckChange returns true only when the level has changed since the last call;
                // before the folder exists, the line reads as low and nothing has changed.
                Assert.False(start.CheckChange(true, ref ticks));

                // Writing "1" into the file named after the line raises it; CheckChange then
                // reports the change and stores the tick count of that moment in ticks.
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "In 1"), "1");
                Assert.True(start.CheckChange(true, ref ticks));
                Assert.InRange(Environment.TickCount - ticks, 0, 5000);
                Assert.True(start.GetState());
                // No new write, so the second call finds no change.
                Assert.False(start.CheckChange(true, ref ticks));
                File.WriteAllText(Path.Combine(dir, "In 1"), "0");
                bool on = false, off = false;
                // This overload reports the edge through flags: going from 1 to 0 sets off and
                // leaves on false.
                Assert.True(start.CheckChange(true, ref on, ref off));
                Assert.False(on);
                Assert.True(off);

                var tally = new GPIBoolBindName();
                tally.SetName("Out 1");
                // SetState writes "1" or "0" into the file named after the output line.
                tally.SetState(true);
                Assert.Equal("1", File.ReadAllText(Path.Combine(dir, "Out 1")));
                tally.SetState(false);
                Assert.Equal("0", File.ReadAllText(Path.Combine(dir, "Out 1")));

                // The lines are no COM objects: closing them must not release them as such
                SLGPIFace.Instance.Close();
            }
            finally
            {
                // Close runs here again, after the Close inside try, so a second call must be
                // harmless; the variables are cleared and the folder removed even after a failed
                // assertion.
                SLGPIFace.Instance.Close();
                Environment.SetEnvironmentVariable("SLGPI_LINES", null);
                Environment.SetEnvironmentVariable("SLGPI_DIR", null);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
