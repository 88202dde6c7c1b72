/*
 * Converts movie objects of the movie-list library into media-info records and formats record
 * fields as column texts. GetInfo uses the richer info call when the movie supports it, copies
 * fields across and fills the common source fields through SetSource. The aspect texts share
 * ScreenAspect, which picks the .slini, source or frame-size aspect, and Gcd, which reduces
 * ratios.
 */
using System;
using System.Globalization;
using System.Linq;

namespace SLIniEditorUI_NET
{
    /// <summary>
    /// Media info of a movie object and the texts of the file list columns.
    /// </summary>
    public static class MovieInfoUtils
    {
        /// <summary>
        /// The movie's info as the media-info server gives it; the movie types share the values of
        /// SLMediaType.
        /// </summary>
        public static SLMediaInfoServer.MediaInfo GetInfo(MovieListLibraryLib.ISLTMMovie4 movie)
        {
            var info = new SLMediaInfoServer.MediaInfo();
            // ISLTMMovie7 also reports duration and the source and .slini aspect, field order and
            // crop; older movies give only the source fields.
            if (movie is MovieListLibraryLib.ISLTMMovie7 movie7)
            {
                var ex = new MovieListLibraryLib.SLTMMovieInfoEx3();
                // _cb carries the struct's unmanaged size, as Marshal.SizeOf measures it, into the
                // call.
                ex._cb = System.Runtime.InteropServices.Marshal.SizeOf(ex);
                movie7.GetInfoEx3(ref ex, out _);
                info._durationSec = ex._fullDuration;
                info._srcFOURCC = ex._srcFOURCC;
                info._srcAlphaPresent = ex._srcAlphaPresent;
                info._srcFieldOrder = ex._srcFieldOrder;
                info._srcAspectRatioX = ex._srcAspectRatioX;
                info._srcAspectRatioY = ex._srcAspectRatioY;
                info._sliniFieldOrder = ex._sliniFieldOrder;
                info._sliniAspectRatioX = ex._sliniAspectRatioX;
                info._sliniAspectRatioY = ex._sliniAspectRatioY;
                info._sliniCrop = ex._sliniCrop;
                SetSource(ref info, ex._type, ex._srcCX, ex._srcCY, ex._srcVideoPresent, ex._srcFrameRate, ex._srcAudioPresent, ex._srcAudioSampleRate, ex._srcAudioChannels);
            }
            else
            {
                var ex = new MovieListLibraryLib.SLTMMovieInfoEx();
                ex._cb = System.Runtime.InteropServices.Marshal.SizeOf(ex);
                movie.GetInfoEx(ref ex);
                // Duration is derived from frame count: 750 shots at 25 fps give 30 seconds; a
                // zero or negative rate gives 0.
                info._durationSec = ex._srcFrameRate > 0 ? ex._srcDurationShots / ex._srcFrameRate : 0;
                SetSource(ref info, ex._type, ex._srcCX, ex._srcCY, ex._srcVideoPresent, ex._srcFrameRate, ex._srcAudioPresent, ex._srcAudioSampleRate, ex._srcAudioChannels);
            }
            return info;
        }

        static void SetSource(ref SLMediaInfoServer.MediaInfo info, MovieListLibraryLib.SLTMMovieType type, int cx, int cy, int video, double rate, int audio, int sampleRate, int channels)
        {
            // Plain numeric cast, so both enums must keep the same values.
            info._type = (SLMediaInfoServer.SLMediaType)type;
            info._srcCX = cx;
            info._srcCY = cy;
            info._srcVideoPresent = video;
            info._srcFrameRate = rate;
            info._srcAudioPresent = audio;
            info._srcAudioSampleRate = sampleRate;
            info._srcAudioChannels = channels;
        }

        /// <summary>True when value is an int[] with the same elements.</summary>
        public static bool intArrayCompare(int[] array, object value)
        {
            // A null or non-int[] value gives false; order matters, so {1,2} differs from {2,1}.
            return value is int[] other && array.SequenceEqual(other);
        }

        /// <summary>
        /// h:mm:ss.fff, the form TimeCodeConverter reads back.
        /// </summary>
        public static string ToSMPTE(double sec)
        {
            // Negative times become 0 and hours do not wrap: 3725.4567 s gives 1:02:05.457 and
            // 90000 s gives 25:00:00.000.
            var ms = (long)Math.Round(Math.Max(0, sec) * 1000);
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}.{3:000}", ms / 3600000, ms / 60000 % 60, ms / 1000 % 60, ms % 1000);
        }

        public static string GetVideoSizeStr(MediaInfoEx info)
        {
            return info._srcVideoPresent != 0 ? info._srcCX + "x" + info._srcCY : string.Empty;
        }

        /// <summary>The FOURCC as its four characters.</summary>
        public static string GetCompressionStr(MediaInfoEx info)
        {
            if (info._srcVideoPresent == 0 || info._srcFOURCC == 0)
                return string.Empty;
            // The bytes are taken in machine order, low byte first on little-endian hosts, so
            // 0x44434241 gives "ABCD"; unprintable bytes show as '?' and Trim drops spaces at the
            // ends.
            var chars = BitConverter.GetBytes(info._srcFOURCC).Select(b => b >= 32 && b < 127 ? (char)b : '?').ToArray();
            return new string(chars).Trim();
        }

        /// <summary>
        /// The screen aspect X:Y: the .slini's when useSlIni and it is set, else the source's, else
        /// the frame size's.
        /// </summary>
        public static string GetScreenAspectStr(MediaInfoEx info, bool useSlIni)
        {
            int x, y;
            if (!ScreenAspect(info, useSlIni, out x, out y))
                return string.Empty;
            return x + ":" + y;
        }

        /// <summary>The pixel aspect: the screen aspect over the frame's, reduced.</summary>
        public static string GetPixelAspectStr(MediaInfoEx info)
        {
            int x, y;
            // Always prefers the .slini aspect, and needs a positive frame size.
            if (!ScreenAspect(info, true, out x, out y) || info._srcCX <= 0 || info._srcCY <= 0)
                return string.Empty;
            // Pixel aspect is x*cy over y*cx, in long to avoid overflow: 16:9 on 720x576 gives
            // 9216:6480, reduced by 144 to 64:45.
            long num = (long)x * info._srcCY, den = (long)y * info._srcCX;
            var g = Gcd(num, den);
            return (num / g) + ":" + (den / g);
        }

        static bool ScreenAspect(MediaInfoEx info, bool useSlIni, out int x, out int y)
        {
            // Both parts must be positive for a source to be used; otherwise the next one is
            // tried.
            if (useSlIni && info._sliniAspectRatioX > 0 && info._sliniAspectRatioY > 0)
            {
                x = info._sliniAspectRatioX;
                y = info._sliniAspectRatioY;
            }
            else if (info._srcAspectRatioX > 0 && info._srcAspectRatioY > 0)
            {
                x = info._srcAspectRatioX;
                y = info._srcAspectRatioY;
            }
            else if (info._srcVideoPresent != 0 && info._srcCX > 0 && info._srcCY > 0)
            {
                // With no stated aspect the frame size is reduced: 1920x1080 gives 16:9.
                var g = (int)Gcd(info._srcCX, info._srcCY);
                x = info._srcCX / g;
                y = info._srcCY / g;
            }
            else
            {
                x = y = 0;
                return false;
            }
            return true;
        }

        static long Gcd(long a, long b)
        {
            // Euclid's algorithm; Math.Max keeps the result at least 1, so Gcd(0, 0) is 1 and
            // callers never divide by zero.
            return b == 0 ? Math.Max(a, 1) : Gcd(b, a % b);
        }
    }
}
