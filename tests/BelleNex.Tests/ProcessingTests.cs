using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelleNex.Audio;
using Xunit;

namespace BelleNex.Tests
{
    public class ProcessingTests : EngineTest
    {
        // On the shipped settings: a watched folder is scanned, a file added while running
        // is picked up by the watcher, each AVI gets its .SLIni with the gain of its PCM audio to
        // the target, the log gets an entry per file; Stop ends the worker.
        [Fact]
        public void WatchedFolderFilesGetSLIniAndLogEntries()
        {
            string tone = Path.Combine(Root, "tone.avi");
            WriteAvi(tone, 0.5);
            AddFolder(Root, deep: false, mode: SoundNormalizationMode.Max, level: -1);

            FolderScaner.Instance.StartProcessing();
            WaitFor(() => File.Exists(Path.Combine(Root, "tone.SLIni")), "tone.SLIni");

            string later = Path.Combine(Root, "later.avi");
            WriteAvi(later, 0.25, channels: 2);
            WaitFor(() => File.Exists(Path.Combine(Root, "later.SLIni")), "later.SLIni (watcher)");

            var ini = ReadSLIni(Path.Combine(Root, "tone.SLIni"));
            Assert.Equal("0", ini["Error"]);
            Assert.Equal(-1 + 6.02, double.Parse(ini["Volume"], System.Globalization.CultureInfo.InvariantCulture), 1);
            WaitFor(() => EngineTest.Log.Snapshot().Any(e => e.Item2.Contains("File: " + later) && e.Item1 == LogEventType.Information), "log entry of later.avi");
            var entry = EngineTest.Log.Snapshot().First(e => e.Item2.Contains("File: " + tone));
            Assert.Contains("Correct '.slini' detected.", entry.Item2);
            Assert.Contains("ElapsedTime", entry.Item2);

            FolderScaner.Instance.StopProcessing();
            Assert.Equal(ProcessingState.Inactive, FolderScaner.Instance.ScanProcessState);
            Assert.False(FolderScaner.Instance.ProcessingStarted);
            Assert.Contains(EngineTest.Log.Snapshot(), e => e.Item2 == FolderScaner.key_MonitorFinished);
        }

        // Rules: audio beside its video (also with a language suffix "_eng") is left to the video;
        // a file that cannot be decoded is flagged as an error, gets a default .SLIni and an error entry.
        [Fact]
        public void AudioBesideVideoIsSkippedAndUndecodableFileIsAnError()
        {
            FolderScaner.Instance.NormalizeWAVWithoutAVI = true; // stand-alone WAVs (off as shipped)
            File.WriteAllText(Path.Combine(Root, "clip.avi"), "no video here");
            WriteWav(Path.Combine(Root, "clip_eng.wav"), 0.5);
            WriteWav(Path.Combine(Root, "clip_en.wav"), 0.5);
            var folder = AddFolder(Root, deep: false);

            FolderScaner.Instance.StartProcessing();
            WaitFor(() => File.Exists(Path.Combine(Root, "clip.SLIni")) && File.Exists(Path.Combine(Root, "clip_en.wav.SLIni")), "side files");
            WaitFor(() => folder.ErrorFileCount == 1, "error count");
            FolderScaner.Instance.StopProcessing();

            Assert.False(File.Exists(Path.Combine(Root, "clip_eng.wav.SLIni")));
            Assert.Equal("1", ReadSLIni(Path.Combine(Root, "clip.SLIni"))["Error"]);
            Assert.Equal(new[] { Path.Combine(Root, "clip.avi") }, folder.GetErrorFileList());
            Assert.Contains(EngineTest.Log.Snapshot(), e => e.Item1 == LogEventType.Error && e.Item2.Contains("NODECODER"));
        }

        // "Process errors again" reprocesses only the files flagged as errors.
        [Fact]
        public void ProcessErrorsAgainReprocessesOnlyErrorFiles()
        {
            FolderScaner.Instance.NormalizeWAVWithoutAVI = true; // stand-alone WAVs (off as shipped)
            string good = Path.Combine(Root, "good.wav"), bad = Path.Combine(Root, "bad.wav");
            WriteWav(good, 0.5);
            File.WriteAllText(bad, "RIFF but not really");
            var folder = AddFolder(Root, deep: false);

            FolderScaner.Instance.StartProcessing();
            WaitFor(() => File.Exists(good + ".SLIni") && File.Exists(bad + ".SLIni") && folder.ErrorFileCount == 1, "first pass");
            Assert.Equal(new[] { bad }, folder.GetErrorFileList());
            var goodTime = File.GetLastWriteTimeUtc(good + ".SLIni");

            // The error stays an error on a normal rescan, even once the file is readable.
            WriteWav(bad, 0.25);
            FolderScaner.Instance.StartProcessing(folder, ForceProcessing.eFP_None);
            Thread.Sleep(1500);
            Assert.Equal("1", ReadSLIni(bad + ".SLIni")["Error"]);

            Assert.True(FolderScaner.Instance.StartProcessing(folder, ForceProcessing.eFR_ForceError));
            WaitFor(() => File.Exists(bad + ".SLIni") && ReadSLIni(bad + ".SLIni")["Error"] == "0", "bad.wav reprocessed");
            WaitFor(() => folder.ErrorFileCount == null, "error flag cleared");
            FolderScaner.Instance.StopProcessing();

            Assert.Equal(goodTime, File.GetLastWriteTimeUtc(good + ".SLIni"));
        }
    }
}
