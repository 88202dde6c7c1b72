// Stand-in for the MovieListLibraryLib COM movie library (coclass SLTMMovieCreator): movie types
// by file extension, file dialog filters, movie lists, and the source info of a movie read from
// the file itself. AVI and WAV headers and images are read; for the other types only the type is
// known here and the source fields stay zero.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace MovieListLibraryLib
{
    /// <summary>
    /// Coclass interface: <c>new SLTMMovieCreator()</c> creates a <see cref="SLTMMovieCreatorClass"/>.
    /// </summary>
    [ComImport]
    [Guid("DF794EA2-A568-44DA-BEF4-0B2FD59E1E10")]
    [CoClass(typeof(SLTMMovieCreatorClass))]
    public interface SLTMMovieCreator : ISLTMMovieCreator
    {
    }

    public partial class SLTMMovieCreatorClass : SLTMMovieCreator, ISLTMMovieCreator, ISLTMMovieTypes
    {
        static readonly string[] Patterns =
        {
            "",                                                 // Pause
            "*.tga;*.bmp;*.dib;*.jpg;*.jpeg;*.png;*.422",       // Image
            "*.avi",                                            // Avi
            "*.mpg;*.mpeg;*.mpv;*.m2v;*.m2p;*.mp2",             // Mpeg2
            "*.wmv;*.asf",                                      // ASF
            "*.mov",                                            // QT
            "*.mxf",                                            // Mxf
            "*.mp4;*.m4v;*.mts;*.ts;*.mkv;*.flv",               // FFMpeg
            "*.wav",                                            // Wav
        };

        static readonly string[] Names =
        {
            "Pause", "Images", "AVI files", "MPEG2 files", "Windows Media files",
            "QuickTime files", "MXF files", "FFMpeg files", "WAV files",
        };

        internal double FrameRate = 25.0;
        internal int DefDuration = 1, DefFadeIn, DefFadeOut = 1;

        public virtual void Init(double frameRate, int defDuration, int defFadeIn, int defFadeOut, ushort langId = 0)
        {
            FrameRate = frameRate;
            DefDuration = defDuration;
            DefFadeIn = defFadeIn;
            DefFadeOut = defFadeOut;
        }

        public virtual ISLTMMovies CreateMovieList()
        {
            return new SLTMMovies();
        }

        public virtual ISLTMMovie CreateMovie(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut)
        {
            if (type < SLTMMovieType.eMovieType_Pause)
                type = GetFileType(fileName);
            return new SLTMMovie(this, type, fileName, duration, fadeIn, fadeOut);
        }

        /// <summary>
        /// The concrete types of a type or group.
        /// </summary>
        static IEnumerable<SLTMMovieType> Members(SLTMMovieType type)
        {
            switch (type)
            {
                case SLTMMovieType.eMovieType_Film:
                    return new[] { SLTMMovieType.eMovieType_Avi, SLTMMovieType.eMovieType_Mpeg2, SLTMMovieType.eMovieType_ASF,
                        SLTMMovieType.eMovieType_QT, SLTMMovieType.eMovieType_Mxf, SLTMMovieType.eMovieType_FFMpeg };
                case SLTMMovieType.eMovieType_AllImages:
                    return new[] { SLTMMovieType.eMovieType_Image };
                case SLTMMovieType.eMovieType_AllAudio:
                    return new[] { SLTMMovieType.eMovieType_Wav };
                case SLTMMovieType.eMovieType_VideoAndAudio:
                    return Members(SLTMMovieType.eMovieType_Film).Concat(Members(SLTMMovieType.eMovieType_AllAudio));
                case SLTMMovieType.eMovieType_All:
                    return Members(SLTMMovieType.eMovieType_VideoAndAudio).Concat(Members(SLTMMovieType.eMovieType_AllImages));
                default:
                    if (type <= SLTMMovieType.eMovieType_Pause || type >= SLTMMovieType.eMovieType_Count)
                        throw new ArgumentException("Unknown movie type " + type);
                    return new[] { type };
            }
        }

        /// <summary>
        /// "description (patterns)|patterns" pairs joined by '|'; a group starts with the pair of
        /// all its patterns.
        /// </summary>
        public virtual string GetFilter(SLTMMovieType type)
        {
            SLTMMovieType[] types = Members(type).ToArray();
            List<string> parts = new List<string>();
            if (types.Length > 1)
            {
                string all = string.Join(";", types.Select(t => Patterns[(int)t]));
                parts.Add(GroupName(type) + " (" + all + ")");
                parts.Add(all);
            }
            foreach (SLTMMovieType t in types)
            {
                parts.Add(Names[(int)t] + " (" + Patterns[(int)t] + ")");
                parts.Add(Patterns[(int)t]);
            }
            return string.Join("|", parts);
        }

        static string GroupName(SLTMMovieType type)
        {
            switch (type)
            {
                case SLTMMovieType.eMovieType_Film: return "All movies";
                case SLTMMovieType.eMovieType_AllImages: return "All images";
                case SLTMMovieType.eMovieType_AllAudio: return "All audio";
                case SLTMMovieType.eMovieType_VideoAndAudio: return "All movies and audio";
                default: return "All files";
            }
        }

        static SLTMMovieType SubType(SLTMMovieType type)
        {
            switch (type)
            {
                case SLTMMovieType.eMovieType_Image: return SLTMMovieType.eMovieType_AllImages;
                case SLTMMovieType.eMovieType_Wav: return SLTMMovieType.eMovieType_AllAudio;
                case SLTMMovieType.eMovieType_Pause: return SLTMMovieType.eMovieType_Pause;
                default: return SLTMMovieType.eMovieType_Film;
            }
        }

        public virtual SLTMMovieTypeDescr GetTypeDescr(SLTMMovieType type)
        {
            Members(type);
            SLTMMovieTypeDescr d = new SLTMMovieTypeDescr();
            d._cb = Marshal.SizeOf(d);
            d._type = type;
            d._subtype = type < SLTMMovieType.eMovieType_Pause ? type : SubType(type);
            d._typeDescr = type < SLTMMovieType.eMovieType_Pause ? GroupName(type) : Names[(int)type];
            d._subtypeDescr = GroupName(d._subtype);
            return d;
        }

        /// <summary>
        /// The type is found from the file's extension; an unknown extension fails.
        /// </summary>
        public virtual SLTMMovieType GetFileType(string bstrFile)
        {
            string ext = "*" + Path.GetExtension(bstrFile ?? "").ToLowerInvariant();
            for (int i = 1; i < Patterns.Length; i++)
                if (Patterns[i].Split(';').Contains(ext))
                    return (SLTMMovieType)i;
            throw new COMException("Unknown movie type: " + bstrFile, unchecked((int)0x80070032));
        }
    }

    public partial class SLTMMovies : ISLTMMovies
    {
        readonly List<ISLTMMovie> _items = new List<ISLTMMovie>();

        public virtual ISLTMMovie this[uint index]
        {
            get { return _items[(int)index]; }
        }

        public virtual void Add(ISLTMMovie pMovie)
        {
            _items.Add(pMovie);
        }
    }

    /// <summary>
    /// One movie of a list; the source info is read from the file when the movie is created.
    /// </summary>
    public partial class SLTMMovie : ISLTMMovie6
    {
        SLTMMovieInfoEx2 _info;
        readonly string _file;

        internal SLTMMovie(SLTMMovieCreatorClass creator, SLTMMovieType type, string file, int duration, int fadeIn, int fadeOut)
        {
            if (!File.Exists(file))
                throw new COMException("File not found: " + file, unchecked((int)0x80070002));
            _file = file;
            _info._type = type;
            _info._durationShots = duration;
            _info._fadeIn = fadeIn;
            _info._fadeOut = fadeOut;
            _info._srcFrameRate = creator.FrameRate;
            _info._sliniAspectRatioX = _info._sliniAspectRatioY = 0;
            if (type == SLTMMovieType.eMovieType_Avi || type == SLTMMovieType.eMovieType_Wav)
                ReadRiff(creator.FrameRate);
            else if (type == SLTMMovieType.eMovieType_Image)
                ReadImage();
            if (_info._srcDurationShots > 0)
                _info._durationShots = _info._srcDurationShots;
            if (_info._srcCX > 0 && _info._srcAspectRatioX == 0)
            {
                int g = Gcd(_info._srcCX, _info._srcCY);
                _info._srcAspectRatioX = _info._srcCX / g;
                _info._srcAspectRatioY = _info._srcCY / g;
            }
        }

        public virtual int WithAlpha
        {
            get { return _info._srcAlphaPresent; }
        }

        public virtual void GetInfoEx2(ref SLTMMovieInfoEx2 pInfo, out string pFileName)
        {
            int cb = pInfo._cb;
            pInfo = _info;
            pInfo._cb = cb;
            pFileName = _file;
        }

        static int Gcd(int a, int b)
        {
            return b == 0 ? Math.Max(a, 1) : Gcd(b, a % b);
        }

        void ReadImage()
        {
            try
            {
                using (Image img = Image.FromFile(_file))
                {
                    _info._srcVideoPresent = 1;
                    _info._srcCX = img.Width;
                    _info._srcCY = img.Height;
                    _info._srcAlphaPresent = Image.IsAlphaPixelFormat(img.PixelFormat) ? 1 : 0;
                }
            }
            catch (Exception)
            {
                // A format the image reader here does not know (TGA, 422): only the type is given.
            }
        }

        /// <summary>
        /// Walks the RIFF chunks of an AVI or WAV file: the main AVI header, the stream headers
        /// and formats (video size, rate, length, FOURCC, bits; audio rate and channels), the
        /// video properties (frame aspect) and, for WAV, the data length.
        /// </summary>
        void ReadRiff(double frameRate)
        {
            byte[] data = File.ReadAllBytes(_file);
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF")
                throw new COMException("Not a RIFF file: " + _file, unchecked((int)0x8007000D));
            string stream = null;
            int avgBytes = 0;
            Walk(data, 12, data.Length, ref stream, ref avgBytes, frameRate);
        }

        void Walk(byte[] d, int pos, int end, ref string stream, ref int avgBytes, double frameRate)
        {
            while (pos + 8 <= end)
            {
                string id = Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                int body = pos + 8;
                if (size < 0 || body + size > d.Length)
                    size = d.Length - body;
                if (id == "LIST" && size >= 4)
                {
                    if (Encoding.ASCII.GetString(d, body, 4) != "movi")
                        Walk(d, body + 4, body + size, ref stream, ref avgBytes, frameRate);
                }
                else if (id == "strh" && size >= 36)
                {
                    stream = Encoding.ASCII.GetString(d, body, 4);
                    if (stream == "vids")
                    {
                        int scale = BitConverter.ToInt32(d, body + 20), rate = BitConverter.ToInt32(d, body + 24);
                        _info._srcVideoPresent = 1;
                        if (scale > 0 && rate > 0)
                            _info._srcFrameRate = (double)rate / scale;
                        _info._srcDurationShots = BitConverter.ToInt32(d, body + 32);
                    }
                    else if (stream == "auds")
                        _info._srcAudioPresent = 1;
                }
                else if (id == "strf" && stream == "vids" && size >= 20)
                {
                    _info._srcCX = BitConverter.ToInt32(d, body + 4);
                    _info._srcCY = Math.Abs(BitConverter.ToInt32(d, body + 8));
                    _info._srcAlphaPresent = BitConverter.ToInt16(d, body + 14) == 32 ? 1 : 0;
                    _info._srcFOURCC = BitConverter.ToUInt32(d, body + 16);
                }
                else if ((id == "strf" && stream == "auds" || id == "fmt ") && size >= 12)
                {
                    _info._srcAudioPresent = 1;
                    _info._srcAudioChannels = BitConverter.ToInt16(d, body + 2);
                    _info._srcAudioSampleRate = BitConverter.ToInt32(d, body + 4);
                    avgBytes = BitConverter.ToInt32(d, body + 8);
                }
                else if (id == "vprp" && size >= 24)
                {
                    uint aspect = BitConverter.ToUInt32(d, body + 20);
                    _info._srcAspectRatioX = (int)(aspect >> 16);
                    _info._srcAspectRatioY = (int)(aspect & 0xFFFF);
                }
                else if (id == "data" && avgBytes > 0 && _info._srcVideoPresent == 0)
                {
                    _info._srcFrameRate = frameRate;
                    _info._srcDurationShots = (int)Math.Round((double)size / avgBytes * frameRate);
                }
                pos = body + size + (size & 1);
            }
        }
    }
}
