// Stand-in for the media-info server's type library (the native COM server is not here): the
// media types and the records that ISLMediaInfoCreator hands out.
using System.Runtime.InteropServices;

namespace SLMediaInfoServer
{
    /// <summary>Media kinds; the values follow MovieListLibraryLib.SLTMMovieType, -1 asks for all.</summary>
    public enum SLMediaType
    {
        SLM_TYPE_ALL = -1,
        SLM_TYPE_UNKNOWN = 0,
        SLM_TYPE_IMAGE = 1,
        SLM_TYPE_AVI = 2,
        SLM_TYPE_WAV = 8,
        SLM_TYPE_VIDEO_FRAME_SEQUENCE = 9
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SLMediaTypeDescr
    {
        public SLMediaType _type;
        [MarshalAs(UnmanagedType.BStr)]
        public string _typeDescr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct MediaInfo
    {
        public SLMediaType _type;
        public double _durationSec;
        public int _srcCX;
        public int _srcCY;
        public int _srcVideoPresent;
        public double _srcFrameRate;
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
    }

    public partial interface ISLMediaInfoCreator
    {
        MediaInfo GetMediaInfo(string file);
        SLMediaTypeDescr GetTypeDescr(SLMediaType type);
        string GetFilter(SLMediaType type);
    }

    public partial interface ISLPrimaryInit
    {
        void PrimaryInit(int lcid, string guardEventName);
    }
}
