/*
 * Decides whether media files should go through sound-level normalization and drives that
 * normalization through components created from SLAudioScannerLib. A single process-wide instance
 * holds two component objects: one answers checks and supplies the supported extension lists, the
 * other holds the file being normalized. InitializeProcessor must run before any other call,
 * because the components and extension lists are only created there, and FinalizeProcessor
 * releases them. A normalization runs as Start, then repeated GetProgress polls, then Stop or
 * Close. Start leaves the stream count and mode in fields that Close reads to write per-stream
 * results. NativeLogger adapts a TextWriter and an ILogger to the component's logging interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using System.Runtime.InteropServices;
using BelleNex;

using SLAudioScannerLib;

namespace BelleNex.Audio
{
    /// <summary>
    /// Forwards text to either the plain writer or the structured logger, replacing null text with
    /// an empty string first; logger calls are tagged with the source path given at construction.
    /// </summary>
    public class NativeLogger : INativeLogger
    {
        private TextWriter _writer;
        private ILogger _logger;
        private string _sourcePath;

        public NativeLogger(TextWriter writer, ILogger logger, string sourcePath)
        {
            _writer = writer;
            _logger = logger;
            _sourcePath = sourcePath;
        }

        public void LogWriteError(string text)
        {
            _logger.LogWriteError(_sourcePath, text != null ? text : string.Empty);
        }

        public void LogWriteTrace(string text)
        {
            _logger.LogWriteTrace(_sourcePath, text != null ? text : string.Empty);
        }

        public void Write(string text)
        {
            _writer.Write(text != null ? text : string.Empty);
        }

        public void WriteLine(string text)
        {
            _writer.WriteLine(text != null ? text : string.Empty);
        }
    }


    public class SoundLevelNormalizer : BelleNex.IFileContentProcessorAudio, IDisposable
    {
        // Exception Code: 0x8007000D
        internal const int hrInvalidData = unchecked((int)0x8007000D);
        // Exception Code: 0x80070002 ("The system cannot find the file specified")
        internal const int hrFileNotFound = unchecked((int)0x80070002);
        // Exception Code: 0x80070490 ("Element not found.")
        internal const int hrNotFound = unchecked((int)0x80070490);
        // Exception Code: 0x8007076D
        internal const int hrSpecifiedTimeInvalid = unchecked((int)0x8007076D);
        // Exception Code: 0x800705B6
        internal const int hrIncorrectSize = unchecked((int)0x800705B6);
        // Exception Code: 0x80042001
        internal const int eHMpegIndexError = unchecked((int)0x80042001);

        private bool disposedValue = false;
        /// <summary>
        /// Created eagerly when the type initializes, but the constructor does no work, so its
        /// component fields stay null until Initialize runs.
        /// </summary>
        private static readonly SoundLevelNormalizer _instance = new SoundLevelNormalizer();
        /// <summary>
        /// Every operation that touches a component holds _lock1, which serializes checks and
        /// normalization steps across threads.
        /// </summary>
        private static readonly Object _lock1 = new Object();
        private static readonly Object _lock2 = new Object();
        /// <summary>
        /// Set by Start and read by Close to choose the label for the per-stream statistic.
        /// </summary>
        private SoundNormalizationMode _mode;
        /// <summary>
        /// Updated only after SetFile succeeds and reset to 0 by Close; it bounds Close's
        /// per-stream loop.
        /// </summary>
        private int _nStreams = 0;
        private const string sliniExt = ".SLIni";
        /// <summary>
        /// Both lists stay empty until Initialize fills them, so every extension test fails before
        /// initialization.
        /// </summary>
        private string[] _extensions = new string[0];
        private string[] _extensionsAudio = new string[0];


        private IFenteNiaMS _componentForNormalize = null;
        private IFenteNiaMS _componentForCheck = null;

        /// <summary>
        /// TruncateLevel clamps levels to this range.
        /// </summary>
        public const double dBSoundLevelMin = -96.0;
        public const double dBSoundLevelMax = 0;

        public const double dBSoundLevelBS1770Min = -36.0;
        public const double dBSoundLevelBS1770Max = -6.0;
        public const double dBSoundLevelBS1770Default = -23.0;

        public const uint MinDataRate = 100;
        public const uint MaxDataRate = 100000;


        /// <summary>
        /// Audio files keep their own extension and get the suffix appended, while other files have
        /// their extension replaced; for example, if ".wav" is an audio extension, "a.wav" becomes
        /// "a.wav.SLIni" and "a.avi" becomes "a.SLIni".
        /// </summary>
        private string makeSLIniFilePath(string fullPath)
        {
            string ext = Path.GetExtension(fullPath).ToLower();
            if (_extensionsAudio.Contains(ext))
            {
                return fullPath + sliniExt;
            }
            else
            {
                return Path.ChangeExtension(fullPath, sliniExt);
            }
        }

        void IFileContentProcessorAudio.SetDefaultVolume(TextWriter logWriter, string fullPath, ILogger logger, string sourceFilePath)
        {
            NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);
            this.SetDefaultVolume(log, fullPath);
        }



        /// <summary>
        /// Any exception from the component is swallowed, so when Start's failure path calls this,
        /// the original error is still the one thrown.
        /// </summary>
        private void SetDefaultVolume(NativeLogger log, string fullPath)
        {
            IFenteNiaMS comp = _componentForNormalize;
            try
            {
                comp.SetDefaultVolume(fullPath);
            }
            catch { }
        }

        /// <summary>
        /// TimeSpan.ToString adds a seven-digit fraction only when there is one, so trailing zeros
        /// and then the dot are trimmed: 83.5 s gives "00:01:23.5000000", which becomes
        /// "00:01:23.5". Without a dot the string is left alone, so "00:01:20" keeps its zero.
        /// </summary>
        string TimeStr(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);

            string time = t.ToString();
            if (time.IndexOf('.') > 0)
            {
                while (time.EndsWith("0", StringComparison.Ordinal))
                {
                    time = time.TrimEnd('0');
                }
                if (time.EndsWith(".", StringComparison.Ordinal))
                {
                    time = time.TrimEnd('.');
                }
            }
            return time;
        }

        /// <summary>
        /// Builds directory plus base name without extension, dropping a trailing language-style
        /// suffix of an underscore and three Latin letters, optionally followed by one digit. For
        /// example, "film_eng.wav" and "film_eng2.wav" both give "film", "film_take.wav" stays
        /// "film_take", and "film_12.wav" is too short for the check and stays "film_12".
        /// </summary>
        private string GetCorrespondingVideoFile(string fullPath)
        {
            string filename = Path.GetFileNameWithoutExtension(fullPath);
            if (string.IsNullOrEmpty(filename)) return null;
            string directory = Path.GetDirectoryName(fullPath);

            int iUnderscoreChar = filename.LastIndexOf('_');

            // The length check guarantees that characters 1 to 3 after the underscore exist before
            // they are indexed below.
            if (iUnderscoreChar < 0 || (filename.Length - iUnderscoreChar) < "_ccc".Length)
            {
                return Path.Combine(directory, filename);
            }

            var test = filename.Substring(iUnderscoreChar);

            if (IsLatinLetter(test[1]) && IsLatinLetter(test[2]) && IsLatinLetter(test[3]))
            {
                if (test.Length == "_ccc".Length || (test.Length == "_cccd".Length && Char.IsDigit(test, 4)))
                {
                    filename = filename.Substring(0, iUnderscoreChar);
                }
            }

            // A name made only of the suffix, such as "_eng.wav", strips to empty and yields null.
            if (string.IsNullOrEmpty(filename)) return null;
            string correspondingVideoFile = Path.Combine(directory, filename);

            return correspondingVideoFile;
        }

        /// <summary>
        /// Lowercases first so upper-case letters pass, then rejects letters outside a to z, such
        /// as accented ones.
        /// </summary>
        private static bool IsLatinLetter(char c)
        {
            c = Char.ToLower(c);
            return Char.IsLetter(c) && c >= 'a' && c <= 'z';
        }


        /// <summary>
        /// The interface members are implemented explicitly, so callers reach them only through
        /// this interface-typed singleton.
        /// </summary>
        public static BelleNex.IFileContentProcessorAudio Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Clamps to the range dBSoundLevelMin to dBSoundLevelMax: -120 becomes -96, 3 becomes 0,
        /// and -20 is returned unchanged.
        /// </summary>
        private static double TruncateLevel(double value)
        {
            if (value < dBSoundLevelMin)
            {
                return dBSoundLevelMin;
            }
            else if (value > dBSoundLevelMax)
            {
                return dBSoundLevelMax;
            }
            else
            {
                return value;
            }
        }


        /// <summary>
        /// Creates two separate component instances so the check component can run IsFileNormalized
        /// while the other holds a file being normalized. The extension lists are lowercased to
        /// match the lowercased extensions that callers' inputs are compared with.
        /// </summary>
        internal void Initialize()
        {
            _componentForNormalize = new SLAudioScannerLib.FenteNiaMS();
            _componentForCheck = new SLAudioScannerLib.FenteNiaMS();

            _extensions = SplitExtensions(_componentForCheck.GetSupportedExt().ToLower());
            _extensionsAudio = SplitExtensions(_componentForCheck.GetSupportedAudioExt().ToLower());
        }

        /// <summary>
        /// Splits on semicolons, removes leading asterisks, and drops empty and repeated entries
        /// while keeping order; for example, "*.avi;*.mp4;;*.avi" gives ".avi" and ".mp4".
        /// </summary>
        private static string[] SplitExtensions(string exts)
        {
            var all = exts.Split(';');
            var list = new List<string>();
            foreach (string extHead in all)
            {
                string ext = extHead.TrimStart('*');
                if (!string.IsNullOrEmpty(ext) && !list.Contains(ext))
                {
                    list.Add(ext);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Does not suppress the finalizer, but disposedValue turns the later finalizer call into a
        /// no-op; any processing call after this finds null component fields.
        /// </summary>
        public static void FinalizeProcessor()
        {
            _instance.Dispose(true);
        }

        /// <summary>
        /// Takes _lock1 and then _lock2, so it waits for any check or normalization step in
        /// progress under _lock1.
        /// </summary>
        public static void InitializeProcessor()
        {
            lock (_lock1)
            {
                lock (_lock2)
                {
                    _instance.Initialize();
                }
            }
        }


        // Methods.
        protected virtual void Dispose(bool disposing)
        {
            // The explicit and finalizer paths do the same work: COM wrappers are released once,
            // the fields are nulled either way, and the flag stops a second release.
            if (!disposedValue)
            {
                if (_componentForNormalize != null && Marshal.IsComObject(_componentForNormalize))
                {
                    Marshal.ReleaseComObject(_componentForNormalize);
                }
                _componentForNormalize = null;

                if (_componentForCheck != null && Marshal.IsComObject(_componentForCheck))
                {
                    Marshal.ReleaseComObject(_componentForCheck);
                }
                _componentForCheck = null;

                disposedValue = true;
            }
        }

        ~SoundLevelNormalizer()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Video-type extensions are always suitable. An audio extension is suitable when forced;
        /// otherwise it is rejected if a file with the corresponding base name and any video-type
        /// extension exists, and if none exists bUseWAVWithOutAVI decides. For example,
        /// "film_eng.wav" next to "film.avi" is rejected when ".avi" is listed. The extension must
        /// be in the same form as the list entries to match.
        /// </summary>
        bool IFileContentProcessorAudio.IsFileSuitable(TextWriter logWriter, string fullPath, string fileExtension, ILogger logger, string sourceFilePath, bool bUseWAVWithOutAVI, bool bForceAudioFiles)
        {
            if (string.IsNullOrEmpty(fullPath) || string.IsNullOrEmpty(fileExtension)) return false;

            NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);

            fileExtension = fileExtension.ToLower();

            if (_extensions.Contains(fileExtension))
            {
                return true;
            }
            else if (_extensionsAudio.Contains(fileExtension))
            {
                if (bForceAudioFiles) return true;

                var correspondingVideoFile = GetCorrespondingVideoFile(fullPath);

                // When the name reduces to nothing, the sibling search is skipped and the flag
                // alone decides.
                if (!string.IsNullOrEmpty(correspondingVideoFile))
                {
                    foreach(var ext in _extensions)
                    {
                        if (File.Exists(correspondingVideoFile + ext))
                        {
                            return false;
                        }
                    }
                }

                return bUseWAVWithOutAVI;
            }

            return false;
        }

        /// <summary>
        /// Only video-type files can be duplicates: one counts as a duplicate when the same path
        /// exists with a different listed extension, so "movie.avi" and "movie.mp4" each report the
        /// other. Any other extension returns false.
        /// </summary>
        bool IFileContentProcessorAudio.CheckFileDuplicate(TextWriter logWriter, string fullPath, string fileExtension, ILogger logger, string sourceFilePath)
        {
            NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);

            fileExtension = fileExtension.ToLower();

            if (_extensions.Contains(fileExtension))
            {
                string directory = Path.GetDirectoryName(fullPath);
                string filename = Path.GetFileNameWithoutExtension(fullPath);

                string path = Path.Combine(directory, filename);

                foreach (string ext in _extensions)
                {
                    if (ext != fileExtension && File.Exists(path + ext))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps by name, and any value other than the two force cases becomes eFP_None.
        /// </summary>
        private SLAudioScannerLib.ForceProcessing Translate(ForceProcessing forceFileProcessing)
        {
            switch (forceFileProcessing)
            {
                case ForceProcessing.eFP_Force:
                    return SLAudioScannerLib.ForceProcessing.eFP_Force;
                case ForceProcessing.eFR_ForceError:
                    return SLAudioScannerLib.ForceProcessing.eFR_ForceError;
                default:
                    return SLAudioScannerLib.ForceProcessing.eFP_None;
            }
        }

        /// <summary>
        /// The mode and result are converted by plain casts, so the numeric values of the local and
        /// library enums must line up; the boolean is passed to the component as 1 or 0.
        /// </summary>
        NormalizationCheckResult IFileContentProcessorAudio.CheckFileForProcessing(TextWriter logWriter, string fullPath, ILogger logger, string sourceFilePath, bool bCheckMediaFileSizeAndTime, ForceProcessing forceFileProcessing, SoundNormalizationMode mode, double level)
        {
            lock (_lock1)
            {
                NativeLogger log = new NativeLogger(logWriter, logger, fullPath);

                SLAudioScannerLib.NormalizationCheckResult result = _componentForCheck.IsFileNormalized(
                    fullPath,
                    bCheckMediaFileSizeAndTime ? 1 : 0,
                    this.Translate(forceFileProcessing),
                    (NormalizeMode)mode,
                    level);

                return (NormalizationCheckResult)result;
            }
        }

        /// <summary>
        /// Returns null as the context; GetProgress, Stop and Close do not use it and work on the
        /// shared normalize component instead.
        /// </summary>
        object IFileContentProcessorAudio.Start(TextWriter logWriter, string fullPath, ILogger logger, string sourceFilePath, bool bCreateIniFileOnFail, SoundNormalizationMode mode, double level, uint maxKBytePerSec)
        {
            lock (_lock1)
            {
                NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);

                _mode = mode;

                log.Write("Mode: ");

                // BS1770_23 is logged with its own label, for example "BS1770 (-23)"; other modes
                // use the enum name.
                if (_mode == SoundNormalizationMode.BS1770_23)
                    log.WriteLine(String.Format("BS1770 ({0})", level));
                else
                    log.WriteLine(String.Format("{0} ({1})", _mode.ToString(), level));


                int hr;
                int nStreams = 0;
                int determineResult = 0;

                var comp = _componentForNormalize;
                
                try
                {
                    comp.SetFile(fullPath, (NormalizeMode)mode, level, maxKBytePerSec, out nStreams, out determineResult);
                    _nStreams = nStreams;
                }
                catch (Exception exce)
                {
                    // When asked, a failure falls back to writing default-volume data, unless
                    // analysis already reported a result or the failure is the index error.
                    hr = Marshal.GetHRForException(exce);

                    if (bCreateIniFileOnFail && determineResult == 0 && hr != eHMpegIndexError)
                    {
                        this.SetDefaultVolume(log, fullPath);
                    }

                    string extendedErrorCode = null;
                    // Known HRESULTs map to extended codes; any other failure HRESULT becomes
                    // NOINDEX only when determineResult is nonzero. With no code, "throw;"
                    // rethrows the original exception with its stack, and otherwise the HRESULT
                    // and the original exception are kept in the wrapper.
                    if (hr == eHMpegIndexError) extendedErrorCode = "NOINDEX";
                    else if (hr == unchecked((int)0x80070005)) extendedErrorCode = "NODECODER";
                    else if (hr == hrNotFound) extendedErrorCode = "NOSOUND";

                    else if (hr < 0)
                    {
                        if (determineResult != 0)
                        {
                            extendedErrorCode = "NOINDEX";
                        }
                        else
                        {
                            extendedErrorCode = null;
                        }
                    }

                    if (extendedErrorCode != null)
                    {
                        throw new FileProcessingException(hr, extendedErrorCode, exce);
                    }
                    else
                    {
                        throw;
                    }
                }

                // The component's Start is called only after SetFile succeeds, so a failed setup
                // never starts processing.
                log.WriteLine(String.Format("Audio streams: {0}", nStreams));


                log.LogWriteTrace("Start normalizing audio levels");

                comp.Start();
                return null;
            }
        }

        /// <summary>
        /// Returns true while processing continues and false when it completes or is aborted. The
        /// percentage is clamped before the byte cast, so -5 reports 0 and 300 reports 255. An
        /// error result is turned into a COMException so that the shared catch logs it, sets
        /// errorMessage and rethrows it.
        /// </summary>
        bool IFileContentProcessorAudio.GetProgress(TextWriter logWriter, object context, out byte percentage, out string errorMessage, ILogger logger, string sourceFilePath)
        {
            errorMessage = null;
            percentage = 0;
            lock (_lock1)
            {
                NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);
                var comp = _componentForNormalize;

                try
                {
                    Int32 tempPercentage = 0;
                    ProgressResult result = comp.GetProgress(out tempPercentage);

                    percentage = (byte)Math.Min(255, Math.Max(0, tempPercentage));
                    switch (result)
                    {
                        case ProgressResult.ePR_Completed:
                            log.LogWriteTrace("Normalizing audio levels is completed.");
                            return false;
                        case ProgressResult.ePR_Aborted:
                            log.LogWriteTrace("Normalizing audio levels is aborted.");
                            return false;
                        case ProgressResult.ePR_Continue:
                            return true;
                        case ProgressResult.ePR_Error:
                            throw new COMException(string.Format("File processing was interrupted by internal error on {0} percent.", percentage), unchecked((int)0x8007042B));
                    }
                }
                catch(Exception exc)
                {
                    log.LogWriteTrace("Normalizing audio levels is aborted.");
                    log.WriteLine("Context: " + "GetProgress");
                    // The HRESULT is written as eight lowercase hex digits, for example -1 as
                    // "ffffffff".
                    log.WriteLine("Error code: 0x" + Marshal.GetHRForException(exc).ToString("x8") + ", " + exc.Message);
                    errorMessage = exc.Message;
                    throw;
                }
            }
            // Reached only when the component returns a result that none of the cases handle.
            return false;
        }

        /// <summary>
        /// Exceptions from the component propagate to the caller unchanged.
        /// </summary>
        void IFileContentProcessorAudio.Stop(TextWriter logWriter, object context, ILogger logger, string sourceFilePath)
        {
            lock (_lock1)
            {
                NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);

                var comp = _componentForNormalize;
                comp.Stop();
            }
        }


        /// <summary>
        /// Writes results for each stream recorded by Start before closing the component. Each
        /// query has its own try block, so a failing stream or query does not stop the others, and
        /// nothing is written when logMode is None.
        /// </summary>
        void IFileContentProcessorAudio.Close(TextWriter logWriter, object context, BelleNex.WriteLogMode logMode, ILogger logger, string sourceFilePath)
        {
            lock (_lock1)
            {
                NativeLogger log = new NativeLogger(logWriter, logger, sourceFilePath);

                var comp = _componentForNormalize;
                
                if (logMode != WriteLogMode.None)
                {
                    for (int iStream = 0; iStream < _nStreams; iStream++)
                    {
                        logWriter.WriteLine(String.Format("Audio stream: {0}", iStream));

                        try
                        {
                            double db = comp.GetOutVolume(iStream);
                            // F1 keeps one decimal, so -23.04 is written as "-23.0".
                            logWriter.WriteLine(@"Result level: {0:F1} dB", db);

                        }
                        catch (Exception exc)
                        {
                            logWriter.WriteLine("Unexpected error: GetOutVolume(stream:" + iStream + "), message:" + exc.Message);
                        }

                        if (logMode == WriteLogMode.LogExtras)
                        {
                            int channels = 0;
                            double duration = 0, maxLevel = 0;
                            try
                            {
                                comp.GetAudioInfo(iStream, out channels, out duration);
                                logWriter.WriteLine(@"Audio duration: {0}", TimeStr(duration));
                                // Counts of 1 and 2 are named; any other count is written as a
                                // number, for example "6".
                                logWriter.WriteLine(@"Audio channels: {0}", channels >= 1 && channels <= 2 ? (channels == 1 ? "MONO" : "STEREO") : channels.ToString());
                            }
                            catch (Exception exc)
                            {
                                logWriter.WriteLine("Unexpected error: GetAudioInfo(stream:" + iStream + "), message:" + exc.Message);
                                if (Marshal.GetHRForException(exc) == unchecked((int)0x8000000A)) // E_PENDING
                                {
                                    logWriter.WriteLine("No audio data received from the file - possibly audio data is absent in it.");
                                }
                            }

                            try
                            {
                                maxLevel = comp.GetStats(iStream);

                                // The label follows the mode of the last Start, and every mode
                                // other than Max and Rms is labelled as integrated loudness.
                                if(_mode == SoundNormalizationMode.Max)
                                    logWriter.WriteLine(@"Max: {0:F1} dB", maxLevel);
                                else if(_mode == SoundNormalizationMode.Rms)
                                    logWriter.WriteLine(@"Rms: {0:F1} dB", maxLevel);
                                else
                                    logWriter.WriteLine(@"Integrated loudness: {0:F1} dB", maxLevel);

                            }
                            catch (Exception exc)
                            {
                                logWriter.WriteLine("Unexpected error: GetStats(stream:" + iStream + "), message:" + exc.Message);
                                if (Marshal.GetHRForException(exc) == unchecked((int)0x8000000A)) // E_PENDING
                                {
                                    logWriter.WriteLine("No audio data received from the file - possibly audio data is absent in it.");
                                }
                            }
                        }
                    }
                }

                try
                {
                    // The stream count is reset before closing, so a failing Close still leaves no
                    // stale streams for the next Close, and that failure is logged rather than
                    // thrown.
                    _nStreams = 0;
                    comp.Close();
                }
                catch (Exception exc)
                {
                    log.WriteLine("Unexpected error: Close, message:'" + exc.Message + "'");
                }
            }
        }
    }
}
