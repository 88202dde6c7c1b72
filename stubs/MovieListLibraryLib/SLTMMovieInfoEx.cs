// Stand-in, for 008 (SLIni editor): the declarations of 008's MovieListLibraryLib interop copy that
// 020's copy lacks (ISLTMMovie4, ISLTMMovie7, SLTMMovieInfoEx, SLTMMovieInfoEx3, and the missing
// base ISLTMMovie3), and the stand-in movie's side of them. ISLTMMovie4 and ISLTMMovie7 also hold
// the members that 013 (DrateBex) and 014 (FDPlayer4VJ) call on them; the movie implements those
// in SLTMMovieClip.cs and SLTMMovieShots.cs.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct SLTMMovieInfoEx
    {
        public int _cb;
        public SLTMMovieType _type;
        [MarshalAs(UnmanagedType.BStr)]
        public string _fileName;
        public int _durationShots;
        public int _fadeIn;
        public int _fadeOut;
        public int _srcCX;
        public int _srcCY;
        public int _srcVideoPresent;
        public double _srcFrameRate;
        public int _srcDurationShots;
        public int _srcAudioPresent;
        public int _srcAudioSampleRate;
        public int _srcAudioChannels;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct SLTMMovieInfoEx3
    {
        public int _cb;
        public SLTMMovieType _type;
        public int _durationShots;
        public int _fadeIn;
        public int _fadeOut;
        public int _srcCX;
        public int _srcCY;
        public int _srcVideoPresent;
        public double _srcFrameRate;
        public int _srcDurationShots;
        public int _srcAudioPresent;
        public int _srcAudioSampleRate;
        public int _srcAudioChannels;
        public uint _srcFOURCC;
        public int _srcAlphaPresent;
        public int _srcFieldOrder;
        public int _srcAspectRatioX;
        public int _srcAspectRatioY;
        public int _sliniFieldOrder;
        public int _sliniAspectRatioX;
        public int _sliniAspectRatioY;
        public int _sliniCrop;
        public double _markIn;
        public double _markOut;
        public double _fullDuration;
    }

    /// <summary>Base of ISLTMMovie4; none of its own members is called.</summary>
    public interface ISLTMMovie3 : ISLTMMovie
    {
    }

    [ComImport, Guid("E71725A0-BFE5-484C-B27A-A25A08DC6DEB"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISLTMMovie4 : ISLTMMovie3
    {
        [DispId(1610678286)]
        new int WithAlpha
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        [DispId(1610678293)]
        SLTMMovieType type
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInfoEx([In, Out] ref SLTMMovieInfoEx pVal);
        double TargetFrameRate { get; set; }
        int AVPrepare(uint sampleRate, int channels, ESoundSampleType sampleType, int targetUpperFieldFirst);
        IntPtr GetCurrShotA(out int pCx, out int pCy, out int pAlpha);
        int GetCurrShotHr(out int pCx, out int pCy, out int pAlpha, IntPtr ppShot);
        int IncrementShotNumberHr(int shots, ref int pRestShot);
        int Prepare2(int targetUpperFieldFirst);
        int SetPos(int shot);
    }

    [ComImport, Guid("28F8D5F0-9AFA-4774-A64C-A0E700A4196D"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISLTMMovie7 : ISLTMMovie6
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInfoEx3([In, Out] ref SLTMMovieInfoEx3 pInfo, [MarshalAs(UnmanagedType.BStr)] out string pFileName);
        double MarkIn { get; set; }
        double MarkOut { get; set; }
        double TargetFrameRate { get; set; }
        void PrepareEx(ref PrepareInfo info);
        int SetPos(int shot);
        int IncrementShotNumberHr(int step, ref int shot);
        void GetCurrShotEx(ref ShotInfo info);
    }

    public partial class SLTMMovie : ISLTMMovie4, ISLTMMovie7
    {
        public virtual SLTMMovieType type
        {
            get { return _info._type; }
        }

        public virtual void GetInfoEx(ref SLTMMovieInfoEx pVal)
        {
            int cb = pVal._cb;
            pVal = new SLTMMovieInfoEx
            {
                _cb = cb, _type = _info._type, _fileName = _file, _durationShots = _info._durationShots,
                _fadeIn = _info._fadeIn, _fadeOut = _info._fadeOut, _srcCX = _info._srcCX, _srcCY = _info._srcCY,
                _srcVideoPresent = _info._srcVideoPresent, _srcFrameRate = _info._srcFrameRate,
                _srcDurationShots = _info._srcDurationShots, _srcAudioPresent = _info._srcAudioPresent,
                _srcAudioSampleRate = _info._srcAudioSampleRate, _srcAudioChannels = _info._srcAudioChannels
            };
        }

        /// <summary>The marks span the whole source; the durations are in seconds.</summary>
        public virtual void GetInfoEx3(ref SLTMMovieInfoEx3 pInfo, out string pFileName)
        {
            int cb = pInfo._cb;
            pInfo = new SLTMMovieInfoEx3
            {
                _cb = cb, _type = _info._type, _durationShots = _info._durationShots,
                _fadeIn = _info._fadeIn, _fadeOut = _info._fadeOut, _srcCX = _info._srcCX, _srcCY = _info._srcCY,
                _srcVideoPresent = _info._srcVideoPresent, _srcFrameRate = _info._srcFrameRate,
                _srcDurationShots = _info._srcDurationShots, _srcAudioPresent = _info._srcAudioPresent,
                _srcAudioSampleRate = _info._srcAudioSampleRate, _srcAudioChannels = _info._srcAudioChannels,
                _srcFOURCC = _info._srcFOURCC, _srcAlphaPresent = _info._srcAlphaPresent, _srcFieldOrder = _info._srcFieldOrder,
                _srcAspectRatioX = _info._srcAspectRatioX, _srcAspectRatioY = _info._srcAspectRatioY,
                _sliniFieldOrder = _info._sliniFieldOrder, _sliniAspectRatioX = _info._sliniAspectRatioX,
                _sliniAspectRatioY = _info._sliniAspectRatioY, _sliniCrop = _info._sliniCrop,
                _markIn = 0, _markOut = FullDuration, _fullDuration = FullDuration
            };
            pFileName = _file;
        }
    }
}
