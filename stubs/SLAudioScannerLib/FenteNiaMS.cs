// Stand-in for the native audio scanner COM component of SLAudioScannerLib (IFenteNiaMS, CLSID
// 6E310CA1-4AE9-40D6-97E5-56348DE7DD15). It decodes PCM and IEEE-float WAV files (one audio stream),
// measures the peak, RMS or ITU-R BS.1770 integrated loudness, works out the gain that brings the
// file to the target level and writes it to the file's .SLIni side file. Of an AVI file it reads the
// first audio stream, PCM or float as in a WAV, from the chunks GETAVIINFOLib lists; there is no
// decoder for compressed audio: SetFile fails with E_ACCESSDENIED, reported as NODECODER.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SLAudioScannerLib
{
    [Guid("6E310CA1-4AE9-40D6-97E5-56348DE7DD15")]
    public class FenteNiaMS : IFenteNiaMS
    {
        const int E_FILENOTFOUND = unchecked((int)0x80070002);
        const int E_NODECODER = unchecked((int)0x80070005);
        const int E_NOTFOUND = unchecked((int)0x80070490);
        const int E_PENDING = unchecked((int)0x8000000A);
        const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        const string SLIniExt = ".SLIni";
        const string Section = "[AudioNormalization]";
        const double SilenceDb = -96.0;

        static readonly string[] VideoExt = { ".avi" };
        static readonly string[] AudioExt = { ".wav" };

        // Current file (SetFile .. Close).
        string _name;
        NormalizeMode _mode;
        double _level;
        uint _maxKBytePerSec;
        WavReader _wav;
        Meter _meter;
        bool _started, _stopped, _done;
        double _stats = double.NaN, _gain = double.NaN;

        public string GetSupportedExt() { return Patterns(VideoExt); }

        public string GetSupportedAudioExt() { return Patterns(AudioExt); }

        static string Patterns(string[] exts)
        {
            var list = new List<string>();
            foreach (var e in exts) list.Add("*" + e);
            return string.Join(";", list.ToArray());
        }

        static bool IsAudio(string name) { return Array.IndexOf(AudioExt, Path.GetExtension(name).ToLowerInvariant()) >= 0; }

        /// <summary>Audio files keep their extension ("a.wav.SLIni"), video files have it replaced ("a.SLIni").</summary>
        public static string SLIniPath(string name) { return IsAudio(name) ? name + SLIniExt : Path.ChangeExtension(name, SLIniExt); }

        public void SetFile(string name, NormalizeMode mode, double leveldB, uint maxKBytePerSec, out int pnAudioStreams, out int pbMustBeIndexed)
        {
            Close();
            pnAudioStreams = 0;
            pbMustBeIndexed = 0;
            if (!File.Exists(name)) throw new COMException("File not found: " + name, E_FILENOTFOUND);
            var wav = WavReader.Open(name, IsAudio(name));
            if (wav.DataLength == 0) { wav.Dispose(); throw new COMException("The file has no audio data.", E_NOTFOUND); }
            _wav = wav;
            _name = name;
            _mode = mode;
            _level = leveldB;
            _maxKBytePerSec = maxKBytePerSec;
            pnAudioStreams = 1;
        }

        public void GetAudioInfo(int stream, out int pChannels, out double pDuration)
        {
            CheckStream(stream);
            pChannels = _wav.Channels;
            pDuration = (double)_wav.DataLength / _wav.BlockAlign / _wav.SampleRate;
        }

        public void Start()
        {
            if (_wav == null) throw new COMException("No file is set.", E_UNEXPECTED);
            _meter = new Meter(_wav.Channels, _wav.SampleRate);
            _started = true;
            _stopped = _done = false;
        }

        /// <summary>
        /// Each call decodes the next part of the file: a tenth of the data-rate limit (the caller
        /// polls about ten times a second), or 4 MB without a limit. The last call writes the .SLIni file.
        /// </summary>
        public ProgressResult GetProgress(out int pPercent)
        {
            pPercent = 0;
            if (!_started) return ProgressResult.ePR_Error;
            if (_stopped) return ProgressResult.ePR_Aborted;
            if (!_done)
            {
                long chunk = _maxKBytePerSec > 0 ? Math.Max(_wav.BlockAlign, _maxKBytePerSec * 1024L / 10) : 4L << 20;
                try
                {
                    if (!_wav.Read(_meter, chunk))
                    {
                        _stats = _meter.Result(_mode);
                        _gain = _level - _stats;
                        WriteSLIni(_name, _mode, _level, _gain, _stats, false);
                        _done = true;
                    }
                }
                catch (IOException)
                {
                    return ProgressResult.ePR_Error;
                }
            }
            pPercent = _done ? 100 : (int)(_wav.Position * 100 / _wav.DataLength);
            return _done ? ProgressResult.ePR_Completed : ProgressResult.ePR_Continue;
        }

        public void Stop()
        {
            if (_started && !_done) _stopped = true;
        }

        public void Close()
        {
            if (_wav != null) _wav.Dispose();
            _wav = null;
            _meter = null;
            _name = null;
            _started = _stopped = _done = false;
            _stats = _gain = double.NaN;
        }

        public double GetOutVolume(int stream)
        {
            CheckStream(stream);
            if (double.IsNaN(_gain)) throw new COMException("The file is not processed yet.", E_PENDING);
            return _level;
        }

        public double GetStats(int stream)
        {
            CheckStream(stream);
            if (double.IsNaN(_stats)) throw new COMException("The file is not processed yet.", E_PENDING);
            return _stats;
        }

        void CheckStream(int stream)
        {
            if (_wav == null) throw new COMException("No file is set.", E_UNEXPECTED);
            if (stream != 0) throw new ArgumentOutOfRangeException("stream");
        }

        /// <summary>
        /// Need: no side file, forced, settings or (when checked) file size/time changed, or an error
        /// result under eFR_ForceError. NoNeedOnError: the side file records a failed run. A forced
        /// check resets the file (drops its side file), so the unforced check the caller repeats
        /// before processing also answers Need.
        /// </summary>
        public NormalizationCheckResult IsFileNormalized(string name, int bCheckSizeAndTime, ForceProcessing bForceFileProcessing, NormalizeMode mode, double leveldB)
        {
            var ini = ReadSLIni(SLIniPath(name));
            if (ini == null) return NormalizationCheckResult.eNCR_Need;
            string value;
            bool error = ini.TryGetValue("Error", out value) && value == "1";
            if (bForceFileProcessing == ForceProcessing.eFP_Force || (error && bForceFileProcessing == ForceProcessing.eFR_ForceError))
            {
                File.Delete(SLIniPath(name));
                return NormalizationCheckResult.eNCR_Need;
            }
            if (error) return NormalizationCheckResult.eNCR_NoNeedOnError;
            if (bForceFileProcessing == ForceProcessing.eFR_ForceError) return NormalizationCheckResult.eNCR_NoNeed;
            if (!ini.TryGetValue("Mode", out value) || value != mode.ToString()) return NormalizationCheckResult.eNCR_Need;
            if (!ini.TryGetValue("Level", out value) || value != leveldB.ToString("R", CultureInfo.InvariantCulture)) return NormalizationCheckResult.eNCR_Need;
            if (bCheckSizeAndTime != 0)
            {
                var info = new FileInfo(name);
                if (!info.Exists) return NormalizationCheckResult.eNCR_NoNeedOnError;
                if (!ini.TryGetValue("FileSize", out value) || value != info.Length.ToString(CultureInfo.InvariantCulture)) return NormalizationCheckResult.eNCR_Need;
                if (!ini.TryGetValue("FileTime", out value) || value != info.LastWriteTimeUtc.Ticks.ToString(CultureInfo.InvariantCulture)) return NormalizationCheckResult.eNCR_Need;
            }
            return NormalizationCheckResult.eNCR_NoNeed;
        }

        /// <summary>Writes a side file with unchanged volume (gain 0) that marks the file as failed.</summary>
        public void SetDefaultVolume(string fullName)
        {
            WriteSLIni(fullName, _mode, _level, 0, double.NaN, true);
        }

        static void WriteSLIni(string name, NormalizeMode mode, double level, double gain, double stats, bool error)
        {
            var info = new FileInfo(name);
            var inv = CultureInfo.InvariantCulture;
            var sb = new StringBuilder();
            sb.AppendLine(Section);
            sb.AppendLine("Mode=" + mode);
            sb.AppendLine("Level=" + level.ToString("R", inv));
            sb.AppendLine("Volume=" + gain.ToString("F2", inv));
            if (!double.IsNaN(stats)) sb.AppendLine("Measured=" + stats.ToString("F2", inv));
            sb.AppendLine("Error=" + (error ? "1" : "0"));
            sb.AppendLine("FileSize=" + (info.Exists ? info.Length : 0).ToString(inv));
            sb.AppendLine("FileTime=" + (info.Exists ? info.LastWriteTimeUtc.Ticks : 0).ToString(inv));
            File.WriteAllText(SLIniPath(name), sb.ToString());
        }

        static Dictionary<string, string> ReadSLIni(string path)
        {
            if (!File.Exists(path)) return null;
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool inSection = false;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[")) { inSection = string.Equals(line, Section, StringComparison.OrdinalIgnoreCase); continue; }
                int eq = line.IndexOf('=');
                if (inSection && eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return values.Count == 0 ? null : values;
        }

        /// <summary>
        /// Reader of PCM (8/16/24/32 bit) and IEEE float (32/64 bit) data: the data chunk of a WAV
        /// file, or the audio chunks of an AVI file's first audio stream read as one run of data.
        /// </summary>
        sealed class WavReader : IDisposable
        {
            BinaryReader _reader;
            readonly List<long> _chunkStarts = new List<long>(), _chunkLengths = new List<long>();
            bool _float;
            public int Channels, SampleRate, BlockAlign, Bits;
            public long DataLength, Position;

            public static WavReader Open(string name, bool wave)
            {
                var w = new WavReader();
                w._reader = new BinaryReader(new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                try { if (wave) w.ReadHeader(); else w.ReadAvi(name); }
                catch (EndOfStreamException) { w.Dispose(); throw new COMException("Not a valid " + (wave ? "WAV" : "AVI") + " file.", E_NODECODER); }
                catch { w.Dispose(); throw; }
                return w;
            }

            /// <summary>The first audio stream of an AVI file; with none, there is no audio data.</summary>
            void ReadAvi(string name)
            {
                var avi = new GETAVIINFOLib.GetAVIInfo();
                int count, written;
                try
                {
                    avi.FastLoad(name);
                    avi.GetAudioChunkNumber(0, out count);
                }
                catch (COMException e)
                {
                    if (e.ErrorCode == unchecked((int)0x80070057)) return; // no audio stream
                    throw new COMException("Not a valid AVI file.", E_NODECODER);
                }
                var format = new byte[256];
                avi.GetAudioFormatInfo(0, out format[0], format.Length, out written);
                ReadFormat(new BinaryReader(new MemoryStream(format, 0, written)), written);
                for (int i = 0; i < count; i++)
                {
                    int begin;
                    uint size, samples;
                    avi.GetAudioChunkInfo(0, i, out begin, out size, out samples);
                    _chunkStarts.Add(begin);
                    _chunkLengths.Add(size);
                    DataLength += size;
                }
                DataLength -= DataLength % BlockAlign;
            }

            void ReadHeader()
            {
                var r = _reader;
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new COMException("Not a RIFF file.", E_NODECODER);
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new COMException("Not a WAVE file.", E_NODECODER);
                bool fmt = false;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    long size = r.ReadUInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        ReadFormat(r, size);
                        fmt = true;
                    }
                    else if (id == "data")
                    {
                        if (!fmt) break;
                        _chunkStarts.Add(r.BaseStream.Position);
                        DataLength = Math.Min(size, r.BaseStream.Length - r.BaseStream.Position);
                        DataLength -= DataLength % BlockAlign;
                        _chunkLengths.Add(DataLength);
                        return;
                    }
                    r.BaseStream.Position = next;
                }
                if (!fmt) throw new COMException("The WAV file has no format chunk.", E_NODECODER);
                DataLength = 0;
            }

            /// <summary>The format block (WAVEFORMATEX, or WAVEFORMATEXTENSIBLE by its sub-format).</summary>
            void ReadFormat(BinaryReader r, long size)
            {
                int tag = r.ReadUInt16();
                Channels = r.ReadUInt16();
                SampleRate = r.ReadInt32();
                r.ReadInt32();
                BlockAlign = r.ReadUInt16();
                Bits = r.ReadUInt16();
                if (tag == 0xFFFE && size >= 40)
                {
                    r.ReadBytes(8);
                    tag = r.ReadUInt16(); // first two bytes of the sub-format GUID
                }
                _float = tag == 3;
                if ((tag != 1 && tag != 3) || Channels == 0 || SampleRate == 0 || BlockAlign != Channels * (Bits / 8)
                    || (_float ? (Bits != 32 && Bits != 64) : (Bits != 8 && Bits != 16 && Bits != 24 && Bits != 32)))
                    throw new COMException("Unsupported audio format (compressed or unusual sample size).", E_NODECODER);
            }

            /// <summary>Feeds up to maxBytes of samples to the meter; false once all data is read.</summary>
            public bool Read(Meter meter, long maxBytes)
            {
                long count = Math.Min(DataLength - Position, maxBytes);
                count -= count % BlockAlign;
                if (count <= 0) return false;
                var buf = new byte[count];
                long skip = Position;
                int chunk = 0;
                while (skip >= _chunkLengths[chunk]) skip -= _chunkLengths[chunk++];
                for (int done = 0; done < count; chunk++, skip = 0)
                {
                    _reader.BaseStream.Position = _chunkStarts[chunk] + skip;
                    int part = (int)Math.Min(count - done, _chunkLengths[chunk] - skip);
                    if (_reader.Read(buf, done, part) < part) throw new IOException("Unexpected end of the audio data.");
                    done += part;
                }
                int bytes = Bits / 8;
                var frame = new double[Channels];
                for (int i = 0; i < buf.Length; i += BlockAlign)
                {
                    for (int ch = 0; ch < Channels; ch++) frame[ch] = Sample(buf, i + ch * bytes);
                    meter.Add(frame);
                }
                Position += count;
                return Position < DataLength;
            }

            double Sample(byte[] b, int i)
            {
                if (_float) return Bits == 32 ? BitConverter.ToSingle(b, i) : BitConverter.ToDouble(b, i);
                switch (Bits)
                {
                    case 8: return (b[i] - 128) / 128.0;
                    case 16: return BitConverter.ToInt16(b, i) / 32768.0;
                    case 24: return ((b[i] << 8 | b[i + 1] << 16 | b[i + 2] << 24) >> 8) / 8388608.0;
                    default: return BitConverter.ToInt32(b, i) / 2147483648.0;
                }
            }

            public void Dispose()
            {
                if (_reader != null) _reader.Dispose();
                _reader = null;
            }
        }

        /// <summary>
        /// Peak, RMS and BS.1770 integrated loudness (K-weighting, 400 ms blocks with 75 % overlap,
        /// absolute gate -70 LUFS, relative gate -10 LU) of all channels together.
        /// </summary>
        sealed class Meter
        {
            readonly int _channels, _subBlock;
            readonly double[] _weights;
            readonly Biquad[] _shelf, _highPass;
            readonly List<double> _subEnergies = new List<double>();
            double _peak, _sumSquares, _subSum;
            long _frames;
            int _subCount;

            public Meter(int channels, int sampleRate)
            {
                _channels = channels;
                // Integer division rounds the sub-block down where the rate is not a multiple of
                // 10. For example, 11025 Hz gives 1102 frames, so each four-sub-block block runs
                // slightly under BS.1770's 400 ms.
                _subBlock = Math.Max(1, sampleRate / 10);
                _weights = new double[channels];
                for (int ch = 0; ch < channels; ch++)
                    _weights[ch] = channels == 6 ? (ch == 3 ? 0 : ch > 3 ? 1.41 : 1) : 1; // 5.1: LFE left out, surrounds +1.5 dB
                _shelf = new Biquad[channels];
                _highPass = new Biquad[channels];
                double k = Math.Tan(Math.PI * 1681.974450955533 / sampleRate), q = 0.7071752369554196;
                double vh = Math.Pow(10, 3.999843853973347 / 20), vb = Math.Pow(vh, 0.4996667741545416), a0 = 1 + k / q + k * k;
                double k2 = Math.Tan(Math.PI * 38.13547087602444 / sampleRate), q2 = 0.5003270373238773, a02 = 1 + k2 / q2 + k2 * k2;
                for (int ch = 0; ch < channels; ch++)
                {
                    _shelf[ch] = new Biquad((vh + vb * k / q + k * k) / a0, 2 * (k * k - vh) / a0, (vh - vb * k / q + k * k) / a0, 2 * (k * k - 1) / a0, (1 - k / q + k * k) / a0);
                    _highPass[ch] = new Biquad(1, -2, 1, 2 * (k2 * k2 - 1) / a02, (1 - k2 / q2 + k2 * k2) / a02);
                }
            }

            public void Add(double[] frame)
            {
                double weighted = 0;
                for (int ch = 0; ch < _channels; ch++)
                {
                    double s = frame[ch];
                    _peak = Math.Max(_peak, Math.Abs(s));
                    _sumSquares += s * s;
                    double y = _highPass[ch].Next(_shelf[ch].Next(s));
                    weighted += _weights[ch] * y * y;
                }
                _frames++;
                _subSum += weighted;
                if (++_subCount == _subBlock)
                {
                    _subEnergies.Add(_subSum / _subBlock);
                    _subSum = 0;
                    _subCount = 0;
                }
            }

            public double Result(NormalizeMode mode)
            {
                switch (mode)
                {
                    case NormalizeMode.eNormalizeMode_MaxPeak: return Db(20 * Math.Log10(_peak));
                    case NormalizeMode.eNormalizeMode_Rms: return Db(10 * Math.Log10(_sumSquares / Math.Max(1, _frames * _channels)));
                    default: return Db(Loudness());
                }
            }

            double Loudness()
            {
                var blocks = new List<double>();
                for (int i = 0; i + 4 <= _subEnergies.Count; i++)
                    blocks.Add((_subEnergies[i] + _subEnergies[i + 1] + _subEnergies[i + 2] + _subEnergies[i + 3]) / 4);
                // BS.1770 gates only whole 400 ms blocks, so audio shorter than that has none;
                // here all of it, full sub-blocks and the unfinished tail, is averaged into one
                // block instead. For 0.25 s at 48 kHz, _subBlock is 4800: two sub-blocks are
                // stored and 2400 frames stay in _subSum, so both sums together are divided by 2 ×
                // 4800 + 2400 = 12000 frames.
                if (blocks.Count == 0 && _subCount + _subEnergies.Count > 0)
                {
                    double sum = _subSum;
                    foreach (var e in _subEnergies) sum += e * _subBlock;
                    blocks.Add(sum / (_subEnergies.Count * _subBlock + _subCount));
                }
                double relative = Gate(blocks, Energy(-70)) ;
                // BS.1770 gives no loudness when no block passes a gate. Here Gate answers 0 in
                // that case, Lufs turns that into negative infinity, and Db clamps it to -96, so a
                // silent or very quiet file is reported at that floor.
                return Lufs(Gate(blocks, Math.Max(Energy(-70), relative * Math.Pow(10, -1.0))));
            }

            static double Gate(List<double> blocks, double threshold)
            {
                double sum = 0; int n = 0;
                foreach (var e in blocks) if (e > threshold) { sum += e; n++; }
                return n == 0 ? 0 : sum / n;
            }

            static double Energy(double lufs) { return Math.Pow(10, (lufs + 0.691) / 10); }

            static double Lufs(double energy) { return -0.691 + 10 * Math.Log10(energy); }

            static double Db(double value) { return double.IsNaN(value) || value < SilenceDb ? SilenceDb : value; }
        }

        sealed class Biquad
        {
            readonly double _b0, _b1, _b2, _a1, _a2;
            double _z1, _z2;

            public Biquad(double b0, double b1, double b2, double a1, double a2) { _b0 = b0; _b1 = b1; _b2 = b2; _a1 = a1; _a2 = a2; }

            public double Next(double x)
            {
                double y = _b0 * x + _z1;
                _z1 = _b1 * x - _a1 * y + _z2;
                _z2 = _b2 * x - _a2 * y;
                return y;
            }
        }
    }
}
