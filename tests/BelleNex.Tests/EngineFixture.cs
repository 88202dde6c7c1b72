/*
 * Sets up the engine once per process and gives each test a fresh temporary folder, WAV and AVI
 * files built byte by byte, polling helpers and teardown. The engine (FolderScaner.Instance) and
 * Log are static and shared by every test, so tests in the assembly run one at a time. Dispose
 * stops processing and removes every listed folder, so the next test starts with an empty folder
 * list.
 */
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
        /// <summary>
        /// Engine threads write here while the test thread reads, so both Add and Snapshot take the
        /// same lock, and tests read a copy instead of the live list.
        /// </summary>
        public readonly List<Tuple<LogEventType, string>> Entries = new List<Tuple<LogEventType, string>>();

        public void WriteEntry(LogEventType eventType, string message, Exception exception)
        {
            lock (Entries) Entries.Add(Tuple.Create(eventType, message ?? exception?.Message));
        }

        public void WriteEntry(LogEventType eventType, string message) { WriteEntry(eventType, message, null); }
        /// <summary>
        /// These three calls are dropped, so tests can see only what comes through WriteEntry.
        /// </summary>
        public void LogOperation(string text) { }
        public void LogWriteError(string sourceFilePath, string text) { }
        public void LogWriteTrace(string sourceFilePath, string text) { }

        public Tuple<LogEventType, string>[] Snapshot() { lock (Entries) return Entries.ToArray(); }
    }

    /// <summary>
    /// Starts the engine the way App.OnStartup and AppOptions do (processor, logger, options), in a
    /// fresh temporary folder; folders added by a test are removed again. The options are the
    /// shipped ones (AppSettings defaults), but for the wait before each file (5 s shipped).
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        internal static readonly RecordingLogger Log = new RecordingLogger();
        /// <summary>
        /// The static constructor runs once for all derived test classes, so these settings and Log
        /// are shared. Log is never cleared, so tests find entries by file path instead of counting
        /// them.
        /// </summary>
        static EngineTest()
        {
            SoundLevelNormalizer.InitializeProcessor();
            FolderScaner.Logger = Log;
            FolderScaner.Instance.CreateSLIniOnFail = true;
            FolderScaner.Instance.CheckMediaFileSizeAndTime = true;
            FolderScaner.Instance.FileProcessingTimeout = TimeSpan.FromMilliseconds(200);
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder
        /// under the temporary directory.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "BelleNexTests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(Root);
            // ProcessingTests turn this on, and the shared static engine would keep it on for the
            // next test, so it is reset to off for each test.
            FolderScaner.Instance.NormalizeWAVWithoutAVI = false;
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
            byte[] pcm = Pcm(amplitude, channels, sampleRate, seconds);
            File.WriteAllBytes(path, Chunk("RIFF", Bytes("WAVE"), Chunk("fmt ", Format(channels, sampleRate)), Chunk("data", pcm)));
        }

        /// <summary>
        /// AVI of a 2x2 picture (stream 0, one black frame each 0.1 s) and the 16-bit PCM sine wave
        /// of WriteWav (stream 1), each frame followed by its 0.1 s of audio.
        /// </summary>
        protected static void WriteAvi(string path, double amplitude, int channels = 1, int sampleRate = 8000, double seconds = 1)
        {
            byte[] pcm = Pcm(amplitude, channels, sampleRate, seconds);
            // One frame is 0.1 s of audio. For example, 1 s of mono at 8000 Hz is 16000 bytes,
            // split into 10 frames of 1600 bytes; the last frame also takes any remainder.
            int frames = (int)(seconds * 10), part = pcm.Length / frames;
            var movi = new List<byte[]> { Bytes("movi") };
            for (int i = 0; i < frames; i++)
            {
                movi.Add(Chunk("00db", new byte[16]));
                movi.Add(Chunk("01wb", pcm.Skip(i * part).Take(i == frames - 1 ? pcm.Length - i * part : part).ToArray()));
            }
            byte[] vids = new byte[56], auds = new byte[56], bitmap = new byte[40];
            // AVISTREAMHEADER offsets: fccType at 0, dwScale at 20, dwRate at 24. Video runs at
            // 10/1 = 10 frames per second. Audio uses block align over byte rate, which is one
            // block for each sample.
            Bytes("vids").CopyTo(vids, 0); BitConverter.GetBytes(1).CopyTo(vids, 20); BitConverter.GetBytes(10).CopyTo(vids, 24);
            Bytes("auds").CopyTo(auds, 0); BitConverter.GetBytes(channels * 2).CopyTo(auds, 20); BitConverter.GetBytes(sampleRate * channels * 2).CopyTo(auds, 24);
            // BITMAPINFOHEADER with size 40, 2x2 pixels, 1 plane and 32 bits: 2*2*4 = 16 bytes,
            // which matches each 16-byte 00db chunk.
            BitConverter.GetBytes(40).CopyTo(bitmap, 0); BitConverter.GetBytes(2).CopyTo(bitmap, 4); BitConverter.GetBytes(2).CopyTo(bitmap, 8);
            BitConverter.GetBytes((short)1).CopyTo(bitmap, 12); BitConverter.GetBytes((short)32).CopyTo(bitmap, 14);
            File.WriteAllBytes(path, Chunk("RIFF", Bytes("AVI "),
                Chunk("LIST", Bytes("hdrl"), Chunk("avih", new byte[56]),
                    Chunk("LIST", Bytes("strl"), Chunk("strh", vids), Chunk("strf", bitmap)),
                    Chunk("LIST", Bytes("strl"), Chunk("strh", auds), Chunk("strf", Format(channels, sampleRate)))),
                Chunk("LIST", movi.ToArray())));
        }

        static byte[] Pcm(double amplitude, int channels, int sampleRate, double seconds)
        {
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            for (int i = 0; i < (int)(sampleRate * seconds); i++)
            {
                // A 440 Hz tone with a peak of at most amplitude*32767. At 0.5 the peak is about
                // -6.02 dBFS, which is why ProcessingTests expects a gain of -1 + 6.02 under Max
                // normalization.
                short s = (short)Math.Round(amplitude * 32767 * Math.Sin(2 * Math.PI * 440 * i / sampleRate));
                // The same sample goes to every channel, interleaved one frame at a time.
                for (int c = 0; c < channels; c++) w.Write(s);
            }
            return data.ToArray();
        }

        /// <summary>WAVEFORMATEX of 16-bit PCM.</summary>
        static byte[] Format(int channels, int sampleRate)
        {
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            // A 16-byte PCM WAVEFORMAT: tag 1, channels, rate, byte rate, block align and 16 bits,
            // with no cbSize. Stereo at 8000 Hz gives a byte rate of 32000 and a block align of 4.
            w.Write((short)1); w.Write((short)channels); w.Write(sampleRate); w.Write(sampleRate * channels * 2); w.Write((short)(channels * 2)); w.Write((short)16);
            return data.ToArray();
        }

        static byte[] Bytes(string fourCC) { return System.Text.Encoding.ASCII.GetBytes(fourCC); }

        /// <summary>A RIFF chunk: id, size, then the parts, padded to an even size.</summary>
        static byte[] Chunk(string id, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            // The size field counts the body without its padding. An odd body gets one zero byte
            // (body.Length & 1).
            return Bytes(id).Concat(BitConverter.GetBytes(body.Length)).Concat(body).Concat(new byte[body.Length & 1]).ToArray();
        }

        protected static Dictionary<string, string> ReadSLIni(string path)
        {
            // Each line splits at its first '='. Lines without one, such as section headers, are
            // skipped. A key that appears twice makes ToDictionary throw.
            return File.ReadAllLines(path).Where(l => l.Contains("=")).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        }

        protected static void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is retried every 50 ms. The assert fails only once the deadline has
            // passed and the condition is still false.
            while (!Try(condition))
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>A side file being rewritten or just dropped counts as "not yet".</summary>
        static bool Try(Func<bool> condition)
        {
            // An IOException comes from a side file that is locked mid-write. A
            // KeyNotFoundException comes from a key not yet written. Any other exception reaches
            // the test and fails it.
            try { return condition(); }
            catch (IOException) { return false; }
            catch (KeyNotFoundException) { return false; }
        }

        public void Dispose()
        {
            FolderScaner.Instance.StopProcessing();
            // The loop runs over a copy because RemoveFolder changes FoldersList.
            foreach (var pf in FolderScaner.Instance.FoldersList.ToArray())
                FolderScaner.Instance.RemoveFolder(pf);
            // A folder still in use is left behind instead of failing the test.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
