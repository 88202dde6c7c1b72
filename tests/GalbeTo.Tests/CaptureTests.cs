/*
 * Drives capture through FDExtCaptureFace and the licence seats. Each test opens a face, sets an
 * input, and closes the face at its end. Channel performs the setup shared by the file tests: it
 * creates a channel, sets video and audio from the board's first input, and adds one output of the
 * first plugin with the face's format and a named file. The timed tests schedule start, split and
 * stop in ticks relative to FDGetCurrentTime and read the state after GetCaptureInfo. Every test
 * instance gets its own temporary folder, which Dispose deletes.
 */
using System;
using System.IO;
using System.Threading;
using System.Linq;
using DrateBex;
using GalbeTo;
using Xunit;

namespace GalbeTo.Tests
{
    /// <summary>
    /// Capture through the program's own capture face (ExtCaptureFace.cs), behind the licence
    /// seats (ChannelView.CheckCapture, WPF), down to the capture engine stand-in: a timed start,
    /// a split and a timed stop write the files the settings name; a file that can't be written
    /// fails the capture so that the channel can be restarted.
    /// </summary>
    public class CaptureTests : IDisposable
    {
        /// <summary>
        /// Ticks of 100 ns per second. Second / 5 is 2,000,000 ticks, which is 0.2 s.
        /// </summary>
        const ulong Second = 10000000;
        /// <summary>
        /// Read once by the static constructor and shared by every test.
        /// </summary>
        static readonly string Input;
        /// <summary>
        /// xUnit makes a new instance per test, so each test writes into its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "GalbeToCapture" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A face created with an empty argument is enough to read the static Inputs list. It is
        /// closed again once the first name is kept.
        /// </summary>
        static CaptureTests()
        {
            // The first input of the board stand-in's board
            var face = new FDExtCaptureFace();
            face.Create("");
            Input = FDExtCaptureFace.Inputs[0];
            face.Close();
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// Returns the output so a test can split it and read its info later. The asserts fail
        /// early with the face's own error text when a step is refused.
        /// </summary>
        FDExtCaptureFace.FileInfoBase Channel(FDExtCaptureFace face, string file)
        {
            Assert.True(face.Create("1"));
            Assert.True(face.SetVideoDevice(Input), face.Video.Error);
            Assert.True(face.SetAudioDevice(Input, false));
            // SetPlugin's steps without its field-order text, which needs FDExtPreview (WPF)
            var output = new FDExtCaptureFace.FileInfoBase(face);
            face.AddOutputFileType(FDExtCaptureFace.Plugins[0].Id, out output.Index);
            // CheckError returns true when there is an error, so false means the plugin output was
            // added. The text is shown if it fails.
            Assert.False(face.CheckError(out output.PluginText), output.PluginText);
            output.PluginOk = true;
            Assert.True(output.SetFormat(face.Format), output.VideoFormatText);
            output.SetFile(file);
            Assert.True(output.FileOk, output.FileError);
            // Splitting is turned off, so only an explicit SplitAtTime changes the file.
            output.SetSplitting(false, 0);
            return output;
        }

        [Fact]
        public void ChannelInputOpensAndTheCheckStopsAtTheRefusedSeat()
        {
            // ChannelView.CheckCapture's order: the channel's input, opened as ChannelRunInfo.SetInput
            // opens it (DrateBex's preview input, then the capture device), then a seat of its format
            Assert.True(FDExtFace.Instance.Create());
            // The input is matched by UniqueName. Single fails unless exactly one input has that
            // name.
            var input = new FDExtFace.VideoInput(FDExtFace.Instance.Inputs.Single(i => i.UniqueName == Input));
            Assert.True(input.Valid, input.ErrorText);
            var face = new FDExtCaptureFace();
            Assert.True(face.Create("4"));
            Assert.True(face.SetVideoDevice(Input), face.Video.Error);
            Assert.True(face.DeviceOk);

            var licenses = new Licenses();
            // No seat is available, so adding one of the input's class (HD or SD, by its format)
            // is refused.
            Assert.False(licenses.Add(face.Format.IsHD ? LicenseEnum.HD : LicenseEnum.SD));
            Assert.False(string.IsNullOrEmpty(licenses.ErrorText));
            // A refused add leaves all three seat counts at zero.
            Assert.Equal(0, licenses.SDCount + licenses.HDCount + licenses.K4Count);
            face.Close();
        }

        [Fact]
        public void TimedStartSplitAndStopWriteTheNamedFiles()
        {
            var face = new FDExtCaptureFace();
            string first = Path.Combine(dir, "Ch1", "F1", "Ch1_F1_20240101_120000.cap");
            string second = Path.Combine(dir, "Ch1", "F1", "Ch1_F1_20240101_120001.cap");
            var output = Channel(face, first);
            Assert.Equal(720, face.Format.Width);

            face.FDPrepare();
            Assert.True(face.CaptureOk, face.CaptureError);
            ulong t = face.FDGetCurrentTime();
            // The start is set 0.2 s after the current time, so the state is read before capture
            // begins.
            face.FDStart(t + Second / 5);
            face.GetCaptureInfo(true);
            Assert.Equal(3, face.State);

            // The split is at 0.3 s and the stop at 0.4 s after t. The 600 ms sleep passes the
            // stop with room to spare.
            output.SplitAtTime((long)(t + Second * 3 / 10), second);
            face.FDStop(t + Second * 4 / 10);
            Thread.Sleep(600);
            face.GetCaptureInfo(true);
            Assert.Equal(0, face.State);
            Assert.True(face.CaptureOk);

            output.GetCaptureInfo();
            // After the split, the output reports the second file, and its size matches the file
            // on disk.
            Assert.Equal(second, output.OutputFile);
            Assert.Equal(new FileInfo(second).Length, output.FileSize);
            // The first file holds the header, the start and the split. The second holds the
            // continuation line and the stop.
            string[] a = File.ReadAllLines(first), b = File.ReadAllLines(second);
            Assert.StartsWith("Capture of " + Input, a[0]);
            Assert.StartsWith("Start ", a[1]);
            Assert.StartsWith("Split ", a[2]);
            Assert.StartsWith("Continued from ", b[0]);
            Assert.StartsWith("Stop ", b[1]);
            face.Close();
        }

        [Fact]
        public void FileThatCannotBeWrittenFailsTheCapture()
        {
            var face = new FDExtCaptureFace();
            string folder = Path.Combine(dir, "Ch2");
            // Setting the file creates the folder, which is why the Delete two lines down
            // succeeds.
            Channel(face, Path.Combine(folder, "Ch2.cap"));
            face.FDPrepare();
            Assert.True(face.CaptureOk);
            // The folder turns into a file before the start
            Directory.Delete(folder, true);
            // A plain file now has the folder's name, so the output file can't be created under
            // it.
            File.WriteAllText(folder, "");
            face.FDStart(face.FDGetCurrentTime());
            face.GetCaptureInfo(true);
            // The failure shows up at start: state 6, CaptureFailed set, and an error text.
            Assert.Equal(6, face.State);
            Assert.True(face.CaptureFailed);
            Assert.False(face.CaptureOk);
            Assert.False(string.IsNullOrEmpty(face.CaptureError));
            face.Close();
        }

        [Fact]
        public void UnknownInputIsNotSet()
        {
            var face = new FDExtCaptureFace();
            Assert.True(face.Create("3"));
            // A name that matches no input is refused, with an error text, and the device stays
            // unset.
            Assert.False(face.SetVideoDevice("FDTest #9/none"));
            Assert.False(string.IsNullOrEmpty(face.Video.Error));
            Assert.False(face.DeviceOk);
            face.Close();
        }

        [Fact]
        public void FileSizeIsShownInItsUnit()
        {
            // 1024 bytes is shown as 1.00 followed by a unit. The result is cast because Short
            // doesn't return a string type.
            Assert.StartsWith("1.00 ", (string)FileStats.Short(1024));
        }
    }
}
