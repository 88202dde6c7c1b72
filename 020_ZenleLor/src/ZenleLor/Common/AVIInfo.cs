/*
 * Gathers video, audio and trim details for one media file, all at construction time. The
 * constructor asks a movie-list component for the file's type, frame rate, frame count, frame
 * size, aspect ratio and audio flags, and stores them in the vinfo and ainfo structs. For AVI
 * files with audio, it also reads the audio length and codec through a GetAVIInfo reader. It then
 * looks for companion WAV files through Service.GetFiles; if it finds any, the audio details are
 * taken from the first one instead. vinfo and cliptrim store values in seconds and derive
 * microsecond, millisecond and timecode forms from them. The video, audio and trim properties
 * return copies of the structs, so edits to a returned value do not reach the object.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace ZenleLor.Common
{
    using GETAVIINFOLib;
    using MovieListLibraryLib;


    #region video-structure
    /// <summary>
    /// Video info structure
    /// </summary>
    public struct vinfo
    {
        /// <summary>
        /// Length in frames, backing LengthAsFrame and every length property below; mMIF backs
        /// markIN and mFPS backs fps.
        /// </summary>
        int mLIF;
        double mMIF;
        /// <summary>
        /// Written only by the fps setter, as the frame count at that moment divided by the frame
        /// rate.
        /// </summary>
        double mMOF;
        float mFPS;

        /// <summary>Video stream present flag</summary>
        public bool Present;

        /// <summary>Video stream codec name</summary>
        public string codec;

        /// <summary>Frame rate. More info than FPS value</summary>
        public float Rate;

        /// <summary>stream with ALPHA flag</summary>
        public bool mIsAlpha;

        /// <summary>Frame width</summary>
        public int Width;

        /// <summary>Frame height</summary>
        public int Height;

        /// <summary>data aspect ratio, Width portion</summary>
        public int ARWidth;

        /// <summary>data aspect ratio, Height portion</summary>
        public int ARHeight;

        /// <summary>bit per pixel</summary>
        public int BitCount;

        /// <summary>frame per second value</summary>
        public float fps
        {
            // Recomputes mMOF from the current frame count, so a later change to LengthAsFrame
            // does not update mMOF.
            set
            {
                mFPS = value;
                mMOF = (double)mLIF / mFPS;
            }
            get
            {
                return mFPS;
            }
        }

        /// <summary>video stream markIN value</summary>
        public double markIN
        {
            set
            {
                mMIF = value;
            }
            get
            {
                return mMIF;
            }
        }

        /// <summary>MarkIn as timestring "hh:mm:ss.ff"</summary>
        public string markInAsTime
        {
            get
            {
                int t = (int)Math.Floor(mMIF);
                // Whole seconds are split into hours, minutes and seconds, and the fractional
                // second times fps gives the frame field. Example: mMIF 3725.5 at 25 fps gives
                // "1:02:05.12 ", with a trailing space.
                return String.Format("{0:d}:{1:d2}:{2:d2}.{3:d2} ", t / 3600, t % 3600 / 60, t % 60, (int)((mMIF - t) * mFPS));
            }
        }

        /// <summary>LengthAsFrame</summary>
        public int LengthAsFrame
        {
            set
            {
                mLIF = value;
            }
            get
            {
                return mLIF;
            }
        }

        /// <summary>LengthAsMks</summary>
        public Int64 LengthAsMks
        {
            get
            {
                // Frames times one million divided by fps, rounded up. Example: 250 frames at 25
                // fps gives 10,000,000. A zero fps returns 0 instead of dividing.
                if (fps != 0) return (Int64)Math.Ceiling(mLIF * 1000000f / fps);
                return 0;
            }
        }

        /// <summary>LengthAsSec</summary>
        public int LengthAsSec
        {
            get
            {
                // Decimal.Round rounds halves to even. For example, 62 frames at 25 fps (2.48)
                // gives 2, 63 frames (2.52) gives 3, and 50 frames at 20 fps (2.5) gives 2.
                if (fps != 0) return (int)Decimal.Round((Decimal) (mLIF / fps));
                return 0;
            }
        }

        /// <summary>LengthAsDSec</summary>
        public double dLengthAsSec
        {
            get
            {
                if (fps != 0) return (double)mLIF / fps;
                return 0;
            }
        }

        /// <summary>LengthAsTime</summary>
        public string LengthAsTime
        {
            get
            {
                int w = (int)Math.Floor(dLengthAsSec);
                // The last field is the frame count modulo fps, truncated. Example: 3762 frames at
                // 25 fps gives 150.48 s, so w is 150 and the result is "0:02:30.12 ".
                return string.Format("{0:d}:{1:d2}:{2:d2}.{3:d2} ", w / 3600, w % 3600 / 60, w % 60, (int)(LengthAsFrame % fps));
            }
        }

        /// <summary>TV-format</summary>
        public string TVStandart
        {
            get
            {
                // fps is truncated before matching, so 29.97 maps to "NTSC", while 30 gives
                // "Custom (30fps)".
                switch ((int)fps)
                {
                    case 25:
                        return "PAL";
                    case 29:
                        return "NTSC";
                    default:
                        return "Custom (" + ((int)fps).ToString() + "fps)";
                }
            }
        }

        /// <summary>
        /// Read-only view of mIsAlpha, which the AVIInfo constructor writes directly through the
        /// public field.
        /// </summary>
        public bool IsAlpha
        {
            get
            {
                return mIsAlpha;
            }
        }
    }
    #endregion

    #region audio-structure
    /// <summary>
    /// Audio info structure
    /// </summary>
    public struct ainfo
    {
        /// <summary>Audio stream present flag</summary>
        public bool Present;

        /// <summary>Audio stream codec name</summary>
        public string codec;

        /// <summary>length in microseconds</summary>
        public Int64 LengthAsMks;

        /// <summary>Bit Per Sample</summary>
        public Int16 BitPerSample;

        /// <summary>audio taken from an external WAV file</summary>
        public bool IsExternal;

        /// <summary>error status of reading audio info</summary>
        public Int32 Error;

        /// <summary>sample rate</summary>
        public Int32 Frequency;

        /// <summary>audio data rate</summary>
        public float Rate;

        /// <summary>number of channels</summary>
        public Int16 Channels;

        /// <summary>length in seconds</summary>
        public Int32 LengthAsSec
        {
            get
            {
                // Microseconds to seconds with round-half-to-even: 2,500,000 gives 2 and 3,500,000
                // gives 4.
                return (int)Decimal.Round((Decimal)(LengthAsMks / 1000000.0));
            }
        }

        /// <summary>double length in seconds</summary>
        public double dLengthAsSec
        {
            get
            {
                return LengthAsMks / 1000000.0;
            }
        }

        /// <summary>LengthAsTime</summary>
        public string LengthAsTime
        {
            get
            {
                double d = dLengthAsSec;
                // Unlike vinfo, the last field is milliseconds taken from the microsecond
                // remainder, with no trailing space. Example: 125,678,900 µs gives "0:02:05.678".
                return String.Format("{0:d}:{1:d2}:{2:d2}.{3:d3}",
                (int)Math.Floor(d) / 3600, (int)Math.Floor(d) % 3600 / 60, (int)Math.Floor(d) % 60, (int)(LengthAsMks % 1000000 / 1000));
            }
        }
    }
    #endregion

    #region trim-structure

    /// <summary>
    /// Trim Info structure
    /// </summary>
    public struct cliptrim
    {
        /// <summary>
        /// Marks are stored in seconds as doubles; the millisecond and microsecond properties
        /// convert on every access.
        /// </summary>
        double mMIF;
        double mMOF;
        bool mVideo;
        double mFPS;

        /// <summary>Trim value MarkIN</summary>
        public double markIN
        {
            set
            {
                mMIF = value;
            }
            get
            {
                return mMIF;
            }
        }

        /// <summary>Trim value MarkIN as time</summary>
        public string markInAsTime
        {
            get
            {
                // Hands the mark in whole milliseconds and the stored frame rate to
                // Service.Ms2Smpte.
                return Service.Ms2Smpte(lmarkIN, (float) mFPS);
            }
        }

        /// <summary>Trim value MarkIN as ms</summary>
        public long lmarkIN
        {
            set
            {
                // Milliseconds to seconds, keeping the fraction: 1500 becomes 1.5.
                mMIF = value / 1000.0;
            }
            get
            {
                // The cast truncates toward zero, so 1.2345 s reads back as 1234 ms.
                return (Int64) (markIN * 1000.0);
            }
        }

        /// <summary>Trim value MarkOut</summary>
        public double markOUT
        {
            set
            {
                mMOF = value;
            }
            get
            {
                return mMOF;
            }
        }

        /// <summary>Trim value MarkOut as time</summary>
        public string markOutAsTime
        {
            get
            {
                return Service.Ms2Smpte(lmarkOUT, (float) mFPS);
            }
        }

        /// <summary>Trim value MarkOut as ms</summary>
        public long lmarkOUT
        {
            set
            {
                mMOF = value / 1000.0;
            }
            get
            {
                return (Int64)(markOUT * 1000.0);
            }
        }


        /// <summary>Trim value Trim duration as ms</summary>
        public long DurAsMks
        {
            set
            {
                // Moves markOUT and keeps markIN, so markIN must be set first. Example: markIN 2.0
                // with a value of 3,500,000 gives markOUT 5.5.
                mMOF = mMIF + value / 1000000.0;
            }
            get
            {
                // (markOUT − markIN) in microseconds, truncated; the result is negative when
                // markOUT lies before markIN.
                return (Int64)((mMOF - mMIF) * 1000000.0);
            }
        }

        /// <summary>Trim value Trim duration as Seconds</summary>
        public double DurAsSec
        {
            set
            {
                mMOF = mMIF + value;
            }
            get
            {
                return mMOF - mMIF;
            }
        }

        /// <summary>Trim Duration as Int seconds</summary>
        public int iDurAsSec
        {
            get
            {
                // Math.Floor rounds down, so 3.9 gives 3 and −0.5 gives −1.
                return (int)Math.Floor(mMOF - mMIF);
            }
        }

        /// <summary>Trim value Trim duration as time</summary>
        public string DurAsTime
        {
            get
            {
                // Integer division turns microseconds into whole milliseconds before formatting.
                return Service.Ms2Smpte(DurAsMks / 1000, (float) mFPS);
            }
        }

        public double FPS
        {
            set
            {
                mFPS = value;
            }
            get
            {
                return mFPS;
            }
        }

        public bool Video
        {
            set
            {
                mVideo = value;
            }
            get
            {
                return mVideo;
            }
        }

    }
    #endregion

    /// <summary>
    /// Class for getting info about media file
    /// </summary>
    public class AVIInfo
    {
        /// <summary>
        /// Holds the file's details; filled only by the constructor, apart from the trim marks.
        /// </summary>
        vinfo m_vd;  // Video information
        ainfo m_au;
        cliptrim m_trim; 
        /// <summary>
        /// Both readonly fields are set only in the constructor. m_err stays 0 unless the movie
        /// component fails or the audio reader cannot be created.
        /// </summary>
        readonly string m_fn;
        readonly int m_err;
        readonly string m_format = "";

        /// <summary>
        /// AVI reads audio from the main file when it is an AVI; AUD reads the first companion WAV
        /// file.
        /// </summary>
        GetAVIInfo AVI = null;
        GetAVIInfo AUD = null;

        /// <summary>
        /// Reused 64-byte buffers that reader calls fill. Values are then picked out with
        /// BitConverter at fixed offsets, the highest being a 4-byte read at offset 32.
        /// </summary>
        byte[] buf = new byte[64];
        byte[] abuf = new byte[64];

        #region Importing API
        [DllImport("msvfw32.dll")]
        static extern uint ICOpen(int cmp, int fcch, ushort mode);

        [DllImport("msvfw32.dll")]
        static extern uint ICLocate(uint fccT, uint fccH, ref byte b1, ref byte b2, ushort mode);

        [DllImport("msvfw32.dll")]
        static extern uint ICGetInfo(uint hic, ref byte lpcinfo, int sz);
        #endregion

        /// <summary>
        /// Writes go straight into the m_trim field, so they persist. Writing through the trim
        /// property would only change a copy.
        /// </summary>
        public double markin
        {
            set
            {
                m_trim.markIN = value;
            }
            get
            {
                return m_trim.markIN;
            }
        }

        /// <summary>File Format</summary>
        public string FileFormat
        {
            get
            {
                return m_format;
            }
        }

        public double markout
        {
            set
            {
                m_trim.markOUT = value;
            }
            get
            {
                return m_trim.markOUT;
            }
        }

        /// <summary>
        /// Длительность в микросекундах
        /// </summary>
        public Int64 DurAsMks
        {
            // Sets markOUT relative to the current markin, which must therefore be set first.
            set
            {
                m_trim.DurAsMks = value;
            }
            get
            {
                return m_trim.DurAsMks;
            }
        }

        /// <summary>Video info</summary>
        public vinfo video
        {
            get
            {
                return m_vd;
            }
        }

        /// <summary>DataRate in kbps</summary>
        public float DataRate
        {
            // Total bytes of the main file and every AudioFile entry, divided by 1024 times the
            // longer of the video and audio lengths in seconds. Example: 10,485,760 bytes over 10
            // s gives 1024. Each file must exist, because FileInfo.Length throws otherwise.
            get
            {
                long sz = 0;
                {
                    FileInfo fi = new FileInfo(m_fn);
                    sz += fi.Length;
                }
                foreach (string s in AudioFile)
                {
                    FileInfo fi = new FileInfo(s);
                    sz += fi.Length;
                }

                float fv = ((m_vd.LengthAsMks > m_au.LengthAsMks) ? m_vd.LengthAsMks : m_au.LengthAsMks) / 1000000.0f;
                // Returns 0 when neither stream has a positive length, instead of dividing by
                // zero.
                if (fv <= 0) return 0;
                return sz / (1024 * fv);
            }
        }

        /// <summary>Audio info</summary>
        public ainfo audio
        {
            get
            {
                return m_au;
            }
        }

        /// <summary>Trim info</summary>
        public cliptrim trim
        {
            get
            {
                return m_trim;
            }
        }

        /// <summary>Error status of reading file:
        /// 0 - no any errors
        /// 1 - Умного компонента нет на машине
        /// -1024 - audio info component could not be created</summary>
        public Int32 Error
        {
            // Kept apart from audio.Error, which is set to −1 when reading audio stream details
            // throws.
            get
            {
                return m_err;
            }
        }

        /// <summary>File name</summary>
        public string FileName
        {
            get
            {
                return m_fn;
            }
        }

        /// <summary>Все файлы - главный(d:\ttt.mov) и подчиненные (d:\ttt.a?.wav)</summary>
        public string[] FileNames
        {
            get
            {
                // Calls Service.GetFiles on every read; nothing is cached.
                return Service.GetFiles(m_fn);
            }
        }

        /// <summary>Только WAV-файлы - главный на первом месте if(d:\ttt.mov) и подчиненные (d:\ttt.a?.wav)</summary>
        public string[] AudioFile
        {
            get
            {
                // The first name ending in ".wav" (any case), other than a ".a1.wav" or ".a2.wav"
                // track, is returned alone. Every name must have at least four characters, or
                // Substring throws.
                string[] res = new string[] { };
                foreach (string f in FileNames)
                    if (f.Substring(f.Length - 4).ToLower() == ".wav" && !f.ToLower().EndsWith(".a1.wav") && !f.ToLower().EndsWith(".a2.wav"))
                    {
                        Array.Resize(ref res, res.Length + 1);
                        res[res.Length - 1] = f;
                        return res;
                    }

                // Reached only when no plain WAV was found. It collects ".a1.wav" names and then
                // ".a2.wav" names, so a1 tracks come first. Example: x.mov, x.a2.wav, x.a1.wav
                // gives {x.a1.wav, x.a2.wav}. Every name needs at least seven characters for
                // Substring, and FileNames is fetched again for each loop.
                foreach (string f in FileNames)
                    if (f.Substring(f.Length - 7).ToLower() == ".a1.wav")
                    {
                        Array.Resize(ref res, res.Length + 1);
                        res[res.Length - 1] = f;
                    }
                foreach (string f in FileNames)
                    if (f.Substring(f.Length - 7).ToLower() == ".a2.wav")
                    {
                        Array.Resize(ref res, res.Length + 1);
                        res[res.Length - 1] = f;
                    }
                return res;
            }
        }
        #region Private services
        /// <summary>
        /// Little-endian assembly of four bytes starting at offset of. Example: bytes 01 02 00 00
        /// give 513.
        /// </summary>
        uint ReadUInt32(byte[] ar, int of)
        {
            return ((uint)(ar[of] | ar[of + 1] << 8 | ar[of + 2] << 16 | ar[of + 3] << 24));
        }

        /// <summary>
        /// Little-endian assembly of two bytes: 34 12 gives 0x1234.
        /// </summary>
        ushort ReadUInt16(byte[] ar, int of)
        {
            return ((ushort)(ar[of] | ar[of + 1] << 8));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Class constructor, load info of fileName
        /// </summary>
        /// <param name="FileName">Stream name</param>
        public AVIInfo(string FileName)
        {
            m_au.Error = 0;
            m_fn = FileName;
            try
            {

                // Builds a one-item movie list for the file and asks that item for its extended
                // info; any exception in this block goes to the outer catch.
                SLTMMovieCreator MovCtor = new SLTMMovieCreator();

                ISLTMMovies _MoviesList = MovCtor.CreateMovieList();

                _MoviesList.Add(MovCtor.CreateMovie(SLTMMovieType.eMovieType_All, m_fn, 10, 5, 5));

                SLTMMovieInfoEx2 _info = new SLTMMovieInfoEx2();

                _info._cb = Marshal.SizeOf(_info);

                string _trace;

                ((ISLTMMovie6)_MoviesList[0]).GetInfoEx2(ref _info, out _trace);
                // QT, AVI, ASF and Mpeg2 types map to "QT", "AVI", "WMV" and "MPEG2". The FFMpeg
                // type is also reported as "MPEG2", and every other type as "N/A".
                switch (_info._type)
                {
                    case SLTMMovieType.eMovieType_QT:
                        m_format = "QT";
                        break;

                    case SLTMMovieType.eMovieType_Avi:
                        m_format = "AVI";
                        break;

                    case SLTMMovieType.eMovieType_ASF:
                        m_format = "WMV";
                        break;

                    case SLTMMovieType.eMovieType_Mpeg2:
                        m_format = "MPEG2";
                        break;

                    default:
                        switch (_info._type)
                        {
                            case (SLTMMovieType.eMovieType_FFMpeg):
                                m_format = "MPEG2";
                                break;
                            case (SLTMMovieType.eMovieType_ASF):
                                m_format = "ASF";
                                break;
                            default:
                                m_format = "N/A";
                                break;
                        }
                        break;

                }

                // Parse video streams
                m_vd.Present = _info._srcVideoPresent != 0;
                m_trim.Video = m_vd.Present;
                // The trim keeps its own copy of the frame rate, which its timecode properties
                // use.
                m_vd.fps = (float)(_info._srcFrameRate);
                m_trim.FPS = m_vd.fps;
                m_vd.LengthAsFrame = _info._srcDurationShots;

                System.Diagnostics.Trace.WriteLine(string.Format("_info._srcFOURCC=0x{0:xxxx}", _info._srcFOURCC));
                // A zero FOURCC is reported as "RGB", or as "RGBA" when the alpha flag is set; any
                // other value is turned into text by GetFOURCC.
                if (_info._srcFOURCC == 0) m_vd.codec = (_info._srcAlphaPresent == 0) ? "RGB" : "RGBA";
                else m_vd.codec = GetFOURCC(_info._srcFOURCC);

                m_au.Present = _info._srcAudioPresent != 0;
                m_au.Channels = (short)_info._srcAudioChannels;
                m_au.Frequency = _info._srcAudioSampleRate;
                // Fixed at 16 at this point; the companion-WAV path overwrites it with the value
                // read from the file.
                m_au.BitPerSample = 16;
                m_vd.Width = _info._srcCX;
                m_vd.Height = _info._srcCY;
                m_vd.ARWidth = _info._srcAspectRatioX;
                m_vd.ARHeight = _info._srcAspectRatioY;
                m_vd.mIsAlpha = _MoviesList[0].WithAlpha != 0;

                // Only AVI files with audio are read here. Other formats keep an audio length of 0
                // and no codec unless a companion WAV replaces the audio details below.
                if (m_au.Present && _info._type == SLTMMovieType.eMovieType_Avi)
                {
                    try
                    {
                        AVI = new GetAVIInfo();
                    }
                    catch
                    {
                        // Leaves the constructor early, so the companion-WAV check below is
                        // skipped in this case.
                        m_err = -1024;
                        return;
                    }
                    AVI.FastLoad(FileName);

                    // Clears the buffer so that bytes left by an earlier call cannot leak into the
                    // offsets read next.
                    for (int i = 0; i < buf.Length; i++) buf[i] = 0;
                    try
                    {
                        int i1, i2;
                        AVI.GetAudioStreamInfo(0, out buf[0], buf.Length, out i1, out i2);

                        int i3;
                        AVI.GetAudioChunkNumber(0, out i3);

                        // Length in µs is int@32 × int@20 × 1,000,000 / int@24, computed in single
                        // precision and rounded up. If int@24 is zero, the quotient is infinite,
                        // the Decimal conversion throws, and control lands in the catch below.
                        m_au.LengthAsMks = (Int64)Decimal.Ceiling((Decimal)(((Single)BitConverter.ToInt32(buf, 32) * (Single)BitConverter.ToInt32(buf, 20) * 1000000f) / (Single)(BitConverter.ToInt32(buf, 24)))); // in Mks
                        BitConverter.ToInt32(buf, 28); // in samples
                        for (int i = 0; i < buf.Length; i++) buf[i] = 0;
                        AVI.GetAudioFormatInfo(0, out buf[0], buf.Length, out i2);
                        // The format tag is the first 16-bit value of the format buffer.
                        m_au.codec = GetWaveCodec(BitConverter.ToInt16(buf, 0));

                    }
                    catch
                    {
                        // Marks only the audio as failed. Present and any values already read
                        // stay, and m_err remains 0.
                        m_au.Error = -1;
                    }
                    // The stand-in reader of this machine is no COM object.
                    if (Marshal.IsComObject(AVI)) Marshal.ReleaseComObject(AVI);
                }
            }
            catch (Exception ex)
            {
                // Shows the exception text and sets m_err to 1. Construction then continues with
                // the companion-WAV check.
                MessageBox.Show(ex.Message);
                m_err = 1;
            }

            // --------------------------------------------------
            // Смотрим вторую дорожку WAV
            m_au.IsExternal = (AudioFile.Length > 0);
            // When companion WAV files exist, all audio details are replaced from AudioFile[0]:
            // the plain WAV if there is one, otherwise the first ".a1.wav". Present is forced true
            // until the chunk total below says otherwise.
            if (m_au.IsExternal)
                try
                {
                    m_au.Present = true;
                    AUD = new GetAVIInfo();
                    AUD.FastLoad(AudioFile[0]);

                    // Same length formula as the AVI path, but in double precision: int@32 ×
                    // int@20 / int@24 × 1,000,000, rounded up to whole microseconds.
                    int i1, i2;
                    AUD.GetAudioStreamInfo(0, out abuf[0], abuf.Length, out i1, out i2);
                    int i3;
                    AUD.GetAudioChunkNumber(0, out i3);

                    // в микросекундах
                    m_au.LengthAsMks = (Int64)Math.Ceiling(((double)BitConverter.ToInt32(abuf, 32) * (double)BitConverter.ToInt32(abuf, 20)) / (double)(BitConverter.ToInt32(abuf, 24)) * 1000000.0);

                    BitConverter.ToInt32(abuf, 28); //in samples

                    uint size;
                    for (int i = 0; i < abuf.Length; i++) abuf[i] = 0;
                    AUD.GetAudioFormatInfo(0, out abuf[0], abuf.Length, out i2);
                    m_au.codec = GetWaveCodec(BitConverter.ToInt16(abuf, 0));
                    // Channels, sample rate and bits per sample are read little-endian from byte
                    // offsets 2, 4 and 14 of the format buffer; the tag came from offset 0.
                    m_au.Channels = BitConverter.ToInt16(abuf, 2);
                    m_au.BitPerSample = BitConverter.ToInt16(abuf, 14);
                    m_au.Frequency = BitConverter.ToInt32(abuf, 4);

                // количество байт
                size = 0;
                // Adds the byte size of each chunk. i3 is the chunk count read above, so zero
                // chunks leave the total at 0.
                for (int i = 0; i < i3; i++)
                {
                    // длины сегментов в байтах
                    int iBegin;
                    uint uiChunkSize, uiSampleCount;
                    // Of the three values returned for each chunk, only its byte size is used.
                    AUD.GetAudioChunkInfo(0, i, out iBegin, out uiChunkSize, out uiSampleCount);
                    size += uiChunkSize;
                }
                // Rate is total bits divided by thousands of seconds, giving kilobits per second.
                // Example: 1,411,200 bytes over 8 s gives 1411.2. A zero byte total marks the
                // audio as absent and leaves Rate unchanged.
                if (size != 0)
                {
                    if (m_au.dLengthAsSec != 0)
                        m_au.Rate = (float)size * 8 / ((float)m_au.dLengthAsSec * 1000);
                    else
                        m_au.Rate = 0;
                }
                else
                {
                    m_au.Present = false;
                }

                BitConverter.ToInt16(abuf, 14);

                // обработка случаев неправильно определенных файлов I42
                if (AudioFile.Length == 2) m_au.Channels = 2;
                }
                catch
                {
                    // Any failure in the WAV path sets audio.Error to −1 and keeps whatever was
                    // read before it, including Present = true.
                    m_au.Error = -1;
                }
        }
        #endregion

        #region Working class
        /// <summary>
        /// Takes bytes from lowest to highest and replaces non-printable bytes with spaces. The
        /// loop stops once no set bits remain, and the result is trimmed. Example: 0x64636261 gives
        /// "abcd".
        /// </summary>
        string GetFOURCC(uint p)
        {
            string buf = "";
            for (; p > 0; p >>= 8)
            {
                char c = (char)(p & 0xFF);
                buf += ((c >= ' ' && c <= 0x7f) ? c : ' ');
            }
            return buf.Trim(new char[] { '\0', ' ', '\t', '\r', '\n' });
        }

        /// <summary>
        /// Returns the name of a WAVE format tag
        /// </summary>
        /// <param name="codec">WAVE format tag</param>
        /// <returns>codec name</returns>
        public string GetWaveCodec(Int16 codec)
        {
            // Maps a WAVE format tag to a display name; any tag not listed gives "UNKNOWN", which
            // differs from the "Microsoft Unknown" returned for 0.
            string result = "";
            switch (codec)
            {
                case 0x0000: result = "Microsoft Unknown"; break;
                case 0x0001: result = "Microsoft PCM"; break;
                case 0x0002: result = "Microsoft ADPCM"; break;
                case 0x0003: result = "IEEE Float"; break;
                case 0x0004: result = "Compaq Computer’s VSELP"; break;
                case 0x0005: result = "IBM CVSD"; break;
                case 0x0006: result = "Microsoft ALAW"; break;
                case 0x0007: result = "Microsoft MULAW"; break;
                case 0x0010: result = "OKI ADPCM"; break;
                case 0x0011: result = "Intel’s DVI ADPCM"; break;
                case 0x0012: result = "Videologic’s MediaSpace ADPCM"; break;
                case 0x0013: result = "Sierra ADPCM"; break;
                case 0x0014: result = "G.723 ADPCM"; break;
                case 0x0015: result = "DSP Solution’s DIGISTD"; break;
                case 0x0016: result = "DSP Solution’s DIGIFIX"; break;
                case 0x0017: result = "Dialogic OKI ADPCM"; break;
                case 0x0018: result = "MediaVision ADPCM"; break;
                case 0x0019: result = "HP CU"; break;
                case 0x0020: result = "Yamaha ADPCM"; break;
                case 0x0021: result = "Speech Compression’s Sonarc"; break;
                case 0x0022: result = "DSP Group’s True Speech"; break;
                case 0x0023: result = "Echo Speech’s EchoSC1"; break;
                case 0x0024: result = "Audiofile AF36"; break;
                case 0x0025: result = "APTX"; break;
                case 0x0026: result = "AudioFile AF10"; break;
                case 0x0027: result = "Prosody 1612"; break;
                case 0x0028: result = "LRC"; break;
                case 0x0030: result = "Dolby AC2"; break;
                case 0x0031: result = "GSM610"; break;
                case 0x0032: result = "MSNAudio"; break;
                case 0x0033: result = "Antex ADPCME"; break;
                case 0x0034: result = "Control Res VQLPC"; break;
                case 0x0035: result = "Digireal"; break;
                case 0x0036: result = "DigiADPCM"; break;
                case 0x0037: result = "Control Res CR10"; break;
                case 0x0038: result = "NMS VBXADPCM"; break;
                case 0x0039: result = "Roland RDAC"; break;
                case 0x003A: result = "EchoSC3"; break;
                case 0x003B: result = "Rockwell ADPCM"; break;
                case 0x003C: result = "Rockwell Digit LK"; break;
                case 0x003D: result = "Xebec"; break;
                case 0x0040: result = "Antex Electronics G.721"; break;
                case 0x0041: result = "G.728 CELP"; break;
                case 0x0042: result = "MSG723"; break;
                case 0x0050: result = "MPEG"; break;
                case 0x0052: result = "RT24"; break;
                case 0x0053: result = "PAC"; break;
                case 0x0055: result = "MPEG Layer 3"; break;
                case 0x0059: result = "Lucent G.723"; break;
                case 0x0060: result = "Cirrus"; break;
                case 0x0061: result = "ESPCM"; break;
                case 0x0062: result = "Voxware"; break;
                case 0x0063: result = "Canopus Atrac"; break;
                case 0x0064: result = "G.726 ADPCM"; break;
                case 0x0065: result = "G.722 ADPCM"; break;
                case 0x0066: result = "DSAT"; break;
                case 0x0067: result = "DSAT Display"; break;
                case 0x0069: result = "Voxware Byte Aligned"; break;
                case 0x0070: result = "Voxware AC8"; break;
                case 0x0071: result = "Voxware AC10"; break;
                case 0x0072: result = "Voxware AC16"; break;
                case 0x0073: result = "Voxware AC20"; break;
                case 0x0074: result = "Voxware MetaVoice"; break;
                case 0x0075: result = "Voxware MetaSound"; break;
                case 0x0076: result = "Voxware RT29HW"; break;
                case 0x0077: result = "Voxware VR12"; break;
                case 0x0078: result = "Voxware VR18"; break;
                case 0x0079: result = "Voxware TQ40"; break;
                case 0x0080: result = "Softsound"; break;
                case 0x0081: result = "Voxware TQ60"; break;
                case 0x0082: result = "MSRT24"; break;
                case 0x0083: result = "G.729A"; break;
                case 0x0084: result = "MVI MV12"; break;
                case 0x0085: result = "DF G.726"; break;
                case 0x0086: result = "DF GSM610"; break;
                case 0x0088: result = "ISIAudio"; break;
                case 0x0089: result = "Onlive"; break;
                case 0x0091: result = "SBC24"; break;
                case 0x0092: result = "Dolby AC3 SPDIF"; break;
                case 0x0097: result = "ZyXEL ADPCM"; break;
                case 0x0098: result = "Philips LPCBB"; break;
                case 0x0099: result = "Packed"; break;
                case 0x0100: result = "Rhetorex ADPCM"; break;
                case 0x0101: result = "BeCubed Software’s IRAT"; break;
                case 0x0111: result = "Vivo G.723"; break;
                case 0x0112: result = "Vivo Siren"; break;
                case 0x0123: result = "Digital G.723"; break;
                case 0x0200: result = "Creative ADPCM"; break;
                case 0x0202: result = "Creative FastSpeech8"; break;
                case 0x0203: result = "Creative FastSpeech10"; break;
                case 0x0220: result = "Quarterdeck"; break;
                case 0x0300: result = "FM Towns Snd"; break;
                case 0x0400: result = "BTV Digital"; break;
                case 0x0680: result = "VME VMPCM"; break;
                case 0x1000: result = "OLIGSM"; break;
                case 0x1001: result = "OLIADPCM"; break;
                case 0x1002: result = "OLICELP"; break;
                case 0x1003: result = "OLISBC"; break;
                case 0x1004: result = "OLIOPR"; break;
                case 0x1100: result = "LH Codec"; break;
                case 0x1400: result = "Norris"; break;
                case 0x1401: result = "ISIAudio"; break;
                case 0x1500: result = "Soundspace Music Compression"; break;
                case 0x2000: result = "DVM"; break;
                default:
                    result = "UNKNOWN";
                    break;
            }
            return result;
        }
        #endregion
    }
}
