using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BelleNex;
using BelleNex.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelleNex.Tests
{
    /// <summary>Collects what the engine logs (the program hands it CustomEventLog).</summary>
    sealed class RecordingLogger : ILogger
    {
        public readonly List<Tuple<LogEventType, string>> Entries = new List<Tuple<LogEventType, string>>();

        public void WriteEntry(LogEventType eventType, string message, Exception exception)
        {
            lock (Entries) Entries.Add(Tuple.Create(eventType, message ?? exception?.Message));
        }

        public void WriteEntry(LogEventType eventType, string message) { WriteEntry(eventType, message, null); }
        public void LogOperation(string text) { }
        public void LogWriteError(string sourceFilePath, string text) { }
        public void LogWriteTrace(string sourceFilePath, string text) { }

        public Tuple<LogEventType, string>[] Snapshot() { lock (Entries) return Entries.ToArray(); }
    }

    /// <summary>
    /// Starts the engine the way App.OnStartup and AppOptions do (processor, logger, options), in a
    /// fresh temporary folder; folders added by a test are removed again.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        internal static readonly RecordingLogger Log = new RecordingLogger();
        static EngineTest()
        {
            SoundLevelNormalizer.InitializeProcessor();
            FolderScaner.Logger = Log;
            FolderScaner.Instance.CreateSLIniOnFail = true;
            FolderScaner.Instance.CheckMediaFileSizeAndTime = true;
            FolderScaner.Instance.NormalizeWAVWithoutAVI = true;
            FolderScaner.Instance.FileProcessingTimeout = TimeSpan.FromMilliseconds(200);
        }

        protected readonly string Root = Path.Combine(Path.GetTempPath(), "BelleNexTests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(Root);
        }

        protected static string Dir(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        protected static ProcessingFolder AddFolder(string path, bool deep, SoundNormalizationMode mode = SoundNormalizationMode.Max, double level = -1)
        {
            var settings = new FolderSettings { FolderPath = path, ScanDeep = deep, SoundNormalizationMode = mode };
            settings.SoundLevel = level;
            return FolderScaner.Instance.AddNewFolder(settings);
        }

        /// <summary>16-bit PCM sine wave of the given peak amplitude.</summary>
        protected static void WriteWav(string path, double amplitude, int channels = 1, int sampleRate = 8000, double seconds = 1)
        {
            int frames = (int)(sampleRate * seconds);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                int dataSize = frames * channels * 2;
                w.Write("RIFF".ToCharArray()); w.Write(36 + dataSize); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)channels);
                w.Write(sampleRate); w.Write(sampleRate * channels * 2); w.Write((short)(channels * 2)); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(dataSize);
                for (int i = 0; i < frames; i++)
                {
                    short s = (short)Math.Round(amplitude * 32767 * Math.Sin(2 * Math.PI * 440 * i / sampleRate));
                    for (int c = 0; c < channels; c++) w.Write(s);
                }
            }
        }

        protected static Dictionary<string, string> ReadSLIni(string path)
        {
            return File.ReadAllLines(path).Where(l => l.Contains("=")).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        }

        protected static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Try(condition))
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>A side file being rewritten or just dropped counts as "not yet".</summary>
        static bool Try(Func<bool> condition)
        {
            try { return condition(); }
            catch (IOException) { return false; }
            catch (KeyNotFoundException) { return false; }
        }

        public void Dispose()
        {
            FolderScaner.Instance.StopProcessing();
            foreach (var pf in FolderScaner.Instance.FoldersList.ToArray())
                FolderScaner.Instance.RemoveFolder(pf);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
