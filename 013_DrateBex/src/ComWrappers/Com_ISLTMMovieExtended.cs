/*
 * Exposes the extended movie interface of a movie-list COM object as managed properties and
 * methods. Each one makes exactly one native call through the inherited Do helper, with an
 * operation name and, for some calls, an extra text argument. Getters start from a default (0,
 * null or IntPtr.Zero), which is returned when the call does not assign a value. Out and ref
 * parameters are staged in locals, because C# lambdas cannot capture them, and are copied back
 * after Do returns. Info queries preset _cb with the struct's marshaled size, then either copy
 * fields into wrapper structs or return the library struct as it is.
 */
using System;
using System.Runtime.InteropServices;
using MovieListLibraryLib;

namespace DrateBex.ComWrappers
{
    public class Com_ISLTMMovieExtended : ErrInfo
    {
        private MovieListLibraryLib.ISLTMMovieExtended Com;
        public Com_ISLTMMovieExtended(object obj) : base("ISLTMMovieExtended")
        {
            // The object must implement ISLTMMovieExtended; Com is assigned only if the cast
            // inside ECast succeeds.
            ECast(obj, () => { Com = (MovieListLibraryLib.ISLTMMovieExtended)obj; });
        }
        public override object ComObject { get { return Com; } }


        /*Полная длительность видеоролика в кадра*/
        public int defDuration
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.defDuration; }, "get_defDuration");
                return ret;
            }
        }
        public int defFadeIn
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.defFadeIn; }, "get_defFadeIn");
                return ret;
            }
        }
        public int defFadeOut
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.defFadeOut; }, "get_defFadeOut");
                return ret;
            }
        }
        public int BaseShot
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.BaseShot; }, "get_BaseShot");
                return ret;
            }
        }
        /*Полная длительность видеоролика в кадра*/
        public int duration
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.duration; }, "get_duration");
                return ret;
            }
            // Unlike the def* values, duration, fadeIn and fadeOut can be written. Nothing is
            // cached, so every read and write is a fresh native call.
            set
            {
                Do(() => { Com.duration = value; }, "set_duration");
            }
        }
        public int fadeIn
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.fadeIn; }, "get_fadeIn");
                return ret;
            }
            set
            {
                Do(() => { Com.fadeIn = value; }, "set_fadeIn");
            }
        }
        public int fadeOut
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.fadeOut; }, "get_fadeOut");
                return ret;
            }
            set
            {
                Do(() => { Com.fadeOut = value; }, "set_fadeOut");
            }
        }
        /// <summary>
        /// cx and cy are read-only here and are fetched from the native object on each read.
        /// </summary>
        public int cx
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.cx; }, "get_cx");
                return ret;
            }
        }
        public int cy
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.cy; }, "get_cy");
                return ret;
            }
        }
        public int Is24Bits
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.Is24Bits; }, "get_Is24Bits");
                return ret;
            }
        }
        public int WithAlpha
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.WithAlpha; }, "get_WithAlpha");
                return ret;
            }
        }
        /// <summary>
        /// This flag is an int rather than a bool and is passed through unchanged in both
        /// directions; useDefFadeIn and useDefFadeOut work the same way.
        /// </summary>
        public int useDefDuration
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.useDefDuration; }, "get_useDefDuration");
                return ret;
            }
            set
            {
                Do(() => { Com.useDefDuration = value; }, "set_useDefDuration");
            }
        }
        public int useDefFadeIn
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.useDefFadeIn; }, "get_useDefFadeIn");
                return ret;
            }
            set
            {
                Do(() => { Com.useDefFadeIn = value; }, "set_useDefFadeIn");
            }
        }
        public int useDefFadeOut
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.useDefFadeOut; }, "get_useDefFadeOut");
                return ret;
            }
            set
            {
                Do(() => { Com.useDefFadeOut = value; }, "set_useDefFadeOut");
            }
        }
        public SLTMMovieType type
        {
            get
            {
                // eMovieType_Pause is what the property yields when the native getter does not
                // complete; otherwise the library enum is cast to the wrapper's SLTMMovieType by
                // numeric value.
                SLTMMovieType ret = SLTMMovieType.eMovieType_Pause;
                Do(() => { ret = (SLTMMovieType)Com.type; }, "get_type");
                return ret;
            }
        }
        public string fileName
        {
            get
            {
                string ret = null;
                Do(() => { ret = Com.fileName; }, "get_fileName");
                return ret;
            }
        }
        public int CurrentShot
        {
            get
            {
                int ret = 0;
                Do(() => { ret = Com.CurrentShot; }, "get_CurrentShot");
                return ret;
            }
        }
        /// <summary>
        /// TargetFrameRate, FullDuration, MarkIn and MarkOut are doubles, unlike the int shot-based
        /// properties above, and are passed through without conversion.
        /// </summary>
        public double TargetFrameRate
        {
            get
            {
                double ret = 0;
                Do(() => { ret = Com.TargetFrameRate; }, "get_TargetFrameRate");
                return ret;
            }
            set
            {
                Do(() => { Com.TargetFrameRate = value; }, "set_TargetFrameRate");
            }
        }
        /// <summary>
        /// An unsigned value kept on the native object and returned unchanged; the wrapper does not
        /// interpret it.
        /// </summary>
        public UInt32 Tag
        {
            get
            {
                UInt32 ret = 0;
                Do(() => { ret = Com.Tag; }, "get_Tag");
                return ret;
            }
            set
            {
                Do(() => { Com.Tag = value; }, "set_Tag");
            }
        }
        public double FullDuration
        {
            get
            {
                double ret = 0;
                Do(() => { ret = Com.FullDuration; }, "get_FullDuration");
                return ret;
            }
            set
            {
                Do(() => { Com.FullDuration = value; }, "set_FullDuration");
            }
        }
        public double MarkIn
        {
            get
            {
                double ret = 0;
                Do(() => { ret = Com.MarkIn; }, "get_MarkIn");
                return ret;
            }
            set
            {
                Do(() => { Com.MarkIn = value; }, "set_MarkIn");
            }
        }
        public double MarkOut
        {
            get
            {
                double ret = 0;
                Do(() => { ret = Com.MarkOut; }, "get_MarkOut");
                return ret;
            }
            set
            {
                Do(() => { Com.MarkOut = value; }, "set_MarkOut");
            }
        }
        public void Init(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut)
        {
            // The wrapper enum is cast to the library enum by numeric value, so both enums must
            // keep the same member values. The file name is also given to Do as extra text.
            Do(() => { Com.Init((MovieListLibraryLib.SLTMMovieType)type, fileName, duration, fadeIn, fadeOut); }, "Init", fileName);
        }
        public void GetInfo(ref SLTMMovieInfo pVal)
        {
            MovieListLibraryLib.SLTMMovieInfo val = new MovieListLibraryLib.SLTMMovieInfo();
            // The marshaled size goes into _cb before the call; every other field starts zeroed.
            val._cb = Marshal.SizeOf(val);
            Do(() => { Com.GetInfo(ref val); }, "GetInfo");
            // Fields are copied one by one into the wrapper struct because _type needs an enum
            // conversion; any wrapper fields not listed here keep the caller's values.
            pVal._cb = val._cb;
            pVal._durationShots = val._durationShots;
            pVal._fadeIn = val._fadeIn;
            pVal._fadeOut = val._fadeOut;
            pVal._fileName = val._fileName;
            pVal._pictureSize.cx = val._pictureSize.cx;
            pVal._pictureSize.cy = val._pictureSize.cy;
            pVal._type = (SLTMMovieType)val._type;
        }
        public int IncrementShotNumber(int shots)
        {
            int ret = 0;
            Do(() => { ret = Com.IncrementShotNumber(shots); }, "IncrementShotNumber");
            return ret;
        }
        public int Prepare(int targetUpperFieldFirst)
        {
            int ret = 0;
            // targetUpperFieldFirst is also passed to Do as text; Prepare2 below does the same
            // with its own native call.
            Do(() => { ret = Com.Prepare(targetUpperFieldFirst); }, "Prepare", targetUpperFieldFirst.ToString());
            return ret;
        }
        public void Unprepare()
        {
            Do(() => { Com.Unprepare(); }, "Unprepare");
        }
        public IntPtr GetCurrShot(out int pCx, out int pCy)
        {
            // Width and height are staged in locals because out parameters cannot be used inside
            // the lambda. If the call fails and Do returns, the caller gets 0, 0 and IntPtr.Zero.
            int _pCx = 0;
            int _pCy = 0;
            IntPtr ret = IntPtr.Zero;
            Do(() => { ret = Com.GetCurrShot(out _pCx, out _pCy); }, "GetCurrShot");
            pCx = _pCx;
            pCy = _pCy;
            return ret;
        }
        public IntPtr GetCurrShotA(out int pCx, out int pCy, out int pAlpha)
        {
            IntPtr ret = IntPtr.Zero;
            int _pCx = 0;
            int _pCy = 0;
            int _pAlpha = 0;
            Do(() => { ret = Com.GetCurrShotA(out _pCx, out _pCy, out _pAlpha); }, "GetCurrShotA");
            pCx = _pCx;
            pCy = _pCy;
            pAlpha = _pAlpha;
            return ret;
        }
        public int Prepare2(int targetUpperFieldFirst)
        {
            int ret = 0;
            Do(() => { ret = Com.Prepare2(targetUpperFieldFirst); }, "Prepare2", targetUpperFieldFirst.ToString());
            return ret;
        }
        public int AVPrepare(UInt32 sampleRate, int channels, ESoundSampleType sampleType, int targetUpperFieldFirst)
        {
            int ret = 0;
            // The sample type is converted to the library enum by numeric value; unlike Prepare,
            // no extra text is given to Do here.
            Do(() => { ret = Com.AVPrepare(sampleRate, channels, (MovieListLibraryLib.ESoundSampleType)sampleType, targetUpperFieldFirst); }, "AVPrepare");
            return ret;
        }

        public int IncrementShotNumberHr(int shots, ref int pRestShot)
        {
            int ret = 0;
            // pRestShot is read before the call and then overwritten with whatever the native call
            // leaves in restShot. An input of 5 comes back unchanged only if the call leaves it
            // untouched.
            int restShot = pRestShot;
            Do(() => { ret = Com.IncrementShotNumberHr(shots, ref restShot); }, "IncrementShotNumberHr");
            pRestShot = restShot;
            return ret;
        }
        public int SetPos(int shot)
        {
            int ret = 0;
            // The requested shot number is also handed to Do as text.
            Do(() => { ret = Com.SetPos(shot); }, "SetPos", shot.ToString());
            return ret;
        }

        public int GetCurrShotHr(out int pCx, out int pCy, out int pAlpha, IntPtr ppShot)
        {
            int ret = 0;
            int _pCx = 0;
            int _pCy = 0;
            int _pAlpha = 0;
            // ppShot goes straight to the native call as a raw pointer; the wrapper neither
            // allocates nor reads it, and returns the int result as given.
            Do(() => { ret = Com.GetCurrShotHr(out _pCx, out _pCy, out _pAlpha, ppShot); }, "GetCurrShotHr");
            pCx = _pCx;
            pCy = _pCy;
            pAlpha = _pAlpha;
            return ret;
        }
        public void GetInfoEx(ref SLTMMovieInfoEx pVal)
        {
            MovieListLibraryLib.SLTMMovieInfoEx val = new MovieListLibraryLib.SLTMMovieInfoEx();
            // Same pattern as GetInfo, with the source audio and video fields also copied; only
            // _type needs converting.
            val._cb = Marshal.SizeOf(val);
            Do(() => { Com.GetInfoEx(ref val); }, "GetInfoEx");
            pVal._cb = val._cb;
            pVal._durationShots = val._durationShots;
            pVal._fadeIn = val._fadeIn;
            pVal._fadeOut = val._fadeOut;
            pVal._fileName = val._fileName;
            pVal._srcAudioChannels = val._srcAudioChannels;
            pVal._srcAudioPresent = val._srcAudioPresent;
            pVal._srcAudioSampleRate = val._srcAudioSampleRate;
            pVal._srcCX = val._srcCX;
            pVal._srcCY = val._srcCY;
            pVal._srcDurationShots = val._srcDurationShots;
            pVal._srcFrameRate = val._srcFrameRate;
            pVal._srcVideoPresent = val._srcVideoPresent;
            pVal._type = (SLTMMovieType)val._type;
        }
        public void GetInfoEx2(ref MovieListLibraryLib.SLTMMovieInfoEx2 pVal, out string pFileName)
        {
            MovieListLibraryLib.SLTMMovieInfoEx2 val = new MovieListLibraryLib.SLTMMovieInfoEx2();
            string _pFileName = null;
            val._cb = Marshal.SizeOf(val);
            Do(() => { Com.GetInfoEx2(ref val, out _pFileName); }, "GetInfoEx2");
            // The library struct is returned whole, so no field mapping is needed; the file name
            // arrives through a separate out string.
            pVal = val;
            pFileName = _pFileName;
        }
        public void PrepareEx(ref MovieListLibraryLib.PrepareInfo pPrepareInfo)
        {
            // The caller's struct is copied into a local so the lambda can pass it by ref, and the
            // copy, possibly changed, is written back.
            MovieListLibraryLib.PrepareInfo _pPrepareInfo = pPrepareInfo;
            Do(() => { Com.PrepareEx(ref _pPrepareInfo); }, "PrepareEx");
            pPrepareInfo = _pPrepareInfo;
        }
        public int GetCurrShotEx(ref MovieListLibraryLib.ShotInfo pShotInfo)
        {
            int ret = 0;
            // Whatever the caller set in pShotInfo beforehand is passed to the native call as
            // input.
            MovieListLibraryLib.ShotInfo val = pShotInfo;
            Do(() => { ret = Com.GetCurrShotEx(ref val); }, "GetCurrShotEx");
            pShotInfo = val;
            return ret;
        }
        public int SkipShots(int shots)
        {
            int ret = 0;
            // The native int result is returned unchanged, or 0 if the call does not complete.
            Do(() => { ret = Com.SkipShots(shots); }, "SkipShots");
            return ret;
        }
        public void GetInfoEx3(ref MovieListLibraryLib.SLTMMovieInfoEx3 pInfo, out string pFileName)
        {
            MovieListLibraryLib.SLTMMovieInfoEx3 info = new MovieListLibraryLib.SLTMMovieInfoEx3();
            string _pFinleName = null;
            // As in GetInfoEx2, _cb carries the marshaled size, and the filled struct replaces the
            // caller's struct whole.
            info._cb = Marshal.SizeOf(info);
            Do(() => { Com.GetInfoEx3(ref info, out _pFinleName); }, "GetInfoEx3");
            pInfo = info;
            pFileName = _pFinleName;
        }
        public int GetCurrShotEx2(ref MovieListLibraryLib.ShotInfo2 pShotInfo)
        {
            int ret = 0;
            MovieListLibraryLib.ShotInfo2 info = pShotInfo;
            Do(() => { ret = Com.GetCurrShotEx2(ref info); }, "GetCurrShotEx2");
            pShotInfo = info;
            return ret;
        }
        public void PrepareExtended(ref MovieListLibraryLib.PrepareInfoMulti pPrepareInfo)
        {
            // Changes the native call makes to the struct are made in the local copy and are
            // returned to the caller afterwards.
            MovieListLibraryLib.PrepareInfoMulti z = pPrepareInfo;
            Do(() => { Com.PrepareExtended(ref z); }, "PrepareExtended");
            pPrepareInfo = z;
        }

        public int GetCurrFrame(ref MovieListLibraryLib.SLFrame pFrame)
        {
            // The frame is passed through a local copy, and changes made by the native call are
            // copied back to pFrame.
            MovieListLibraryLib.SLFrame z = pFrame;
            int ret = 0;
            Do(() => { ret = Com.GetCurrFrame(ref z); }, "GetCurrFrame");
            pFrame = z;
            return ret;
        }
    }
}
