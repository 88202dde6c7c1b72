/*
 * Declares the managed view of a native COM movie library: an enum of movie types, three structs,
 * and interfaces for querying types, creating movies and reading a movie's details. Structs cross
 * the COM boundary with sequential layout, so their field order and packing must match the native
 * definitions exactly. Strings travel as BSTRs. TypeIdentifier lets these declarations be treated
 * as equivalent to other declarations with the same scope and identifier.
 */
namespace MovieListLibraryLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("B4BC9F0D-9A1D-4251-95D9-E519939724CB"), TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieType")]
    public enum SLTMMovieType
    {
        eMovieType_VideoAndAudio = -5,
        eMovieType_Mxf = 6,
        eMovieType_FFMpeg = 7,
        eMovieType_AllMovies = -2,
        eMovieType_AllAudio = -4,
        eMovieType_All = -1,
        eMovieType_AllImages = -3,
        eMovieType_Wav = 8,
        eMovieType_QT = 5,
        eMovieType_Mpeg2 = 3,
        /// <summary>
        /// Shares -2 with eMovieType_AllMovies, so the two cannot be told apart at run time, and
        /// Enum.ToString on -2 may return either name.
        /// </summary>
        eMovieType_Film = -2,
        eMovieType_Pause = 0,
        eMovieType_Image = 1,
        eMovieType_Avi = 2,
        /// <summary>
        /// Equals 9, one more than eMovieType_Wav at 8; each value from 0 through 8 has exactly one
        /// member.
        /// </summary>
        eMovieType_Count = 9,
        eMovieType_ASF = 4
    }

    /// <summary>
    /// struct SLTMMovieTypeDescr {
    /// int _cb;
    /// SLTMMovieType _subtype;
    /// SLTMMovieType _type;
    /// string _subtypeDescr;
    /// string _typeDescr;
    /// }
    /// </summary>
    [Guid("8F6A24D5-1BB4-4089-8FA0-7D01358A7169"), TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieTypeDescr"), StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SLTMMovieTypeDescr
    {
        /// <summary>
        /// With Pack = 4 every field sits on a 4-byte boundary, so in a 64-bit process the first
        /// string pointer lands at offset 12 with no gap.
        /// </summary>
        public int _cb;
        public SLTMMovieType _subtype;
        public SLTMMovieType _type;
        /// <summary>
        /// Both descriptions marshal as BSTRs, and a null managed string becomes a null BSTR.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string _subtypeDescr;
        [MarshalAs(UnmanagedType.BStr)]
        public string _typeDescr;
    }

    /// <summary>
    /// struct SLTMMovieInfoEx {
    /// int _cb;
    /// SLTMMovieType _type;
    /// string _fileName;
    /// int _durationShots;
    /// int _fadeIn;
    /// int _fadeOut;
    /// int _srcCX;
    /// int _srcCY;
    /// int _srcVideoPresent;
    /// double _srcFrameRate;
    /// int _srcDurationShots;
    /// int _srcAudioPresent;
    /// int _srcAudioSampleRate;
    /// int _srcAudioChannels; }
    /// </summary>
    [Guid("7D43F1A5-9B58-4B06-AB9D-C436177AE790"), TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieInfoEx"), StructLayout(LayoutKind.Sequential, Pack = 8)]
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
        /// <summary>
        /// Pack = 8 aligns this double to 8 bytes. In a 32-bit process the six ints after the
        /// 4-byte _fileName pointer end at 36, so 4 bytes of padding move it to 40. In a 64-bit
        /// process the 8-byte pointer makes those ints end exactly at 40.
        /// </summary>
        public double _srcFrameRate;
        public int _srcDurationShots;
        public int _srcAudioPresent;
        public int _srcAudioSampleRate;
        public int _srcAudioChannels;
    }

    /// <summary>
    /// struct SLTMMovieInfoEx3 {
    ///  int _cb;
    /// SLTMMovieType _type;
    /// int _durationShots;
    /// int _fadeIn;
    /// int _fadeOut;
    /// int _srcCX;
    /// int _srcCY;
    /// int _srcVideoPresent;
    /// double _srcFrameRate;
    /// int _srcDurationShots;
    /// int _srcAudioPresent;
    /// int _srcAudioSampleRate;
    /// int _srcAudioChannels;
    /// OLE_COLOR _srcFOURCC;
    /// int _srcAlphaPresent;
    /// int _srcFieldOrder;
    /// int _srcAspectRatioX;
    /// int _srcAspectRatioY;
    /// int _sliniFieldOrder;
    /// int _sliniAspectRatioX;
    /// int _sliniAspectRatioY;
    /// int _sliniCrop;
    /// double _markIn;
    /// double _markOut;
    /// double _fullDuration; }
    /// </summary>
    [Guid("4F1B8900-318F-4D7C-B7FC-AE8ADBFB8573"), TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieInfoEx3"), StructLayout(LayoutKind.Sequential, Pack = 8)]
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
        /// <summary>
        /// Eight 4-byte fields precede it, so it starts at offset 32 with no padding.
        /// </summary>
        public double _srcFrameRate;
        public int _srcDurationShots;
        public int _srcAudioPresent;
        public int _srcAudioSampleRate;
        public int _srcAudioChannels;
        /// <summary>
        /// A 32-bit unsigned value, the same width as the OLE_COLOR in the summary, so later
        /// offsets match.
        /// </summary>
        public uint _srcFOURCC;
        public int _srcAlphaPresent;
        public int _srcFieldOrder;
        public int _srcAspectRatioX;
        public int _srcAspectRatioY;
        public int _sliniFieldOrder;
        public int _sliniAspectRatioX;
        public int _sliniAspectRatioY;
        public int _sliniCrop;
        /// <summary>
        /// The thirteen 4-byte fields from _srcDurationShots through _sliniCrop end at offset 92.
        /// Four bytes of padding put _markIn at 96, making the struct 120 bytes.
        /// </summary>
        public double _markIn;
        public double _markOut;
        public double _fullDuration;
    }

    /// <summary>
    /// ISLTMMovieTypes Interface
    /// </summary>
    [ComImport, Guid("C01820EB-B64E-4FA8-8583-F903956C21DA"), TypeIdentifier]
    public interface ISLTMMovieTypes
    {
        /// <summary>
        /// These methods use the default signature translation: a failing HRESULT is thrown as an
        /// exception, and the declared return value is the native out value.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFilter([In] SLTMMovieType type);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        SLTMMovieTypeDescr GetTypeDescr([In] SLTMMovieType type);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        SLTMMovieType GetFileType([In, MarshalAs(UnmanagedType.BStr)] string bstrFile);
    }

    /// <summary>
    /// ISLTMMovieCreator Interface
    /// </summary>
    [ComImport, Guid("DF794EA2-A568-44DA-BEF4-0B2FD59E1E10"), TypeIdentifier]
    public interface ISLTMMovieCreator
    {
        /// <summary>
        /// langId defaults to 0 when a C# caller omits it.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void Init([In] double frameRate, [In] int defDuration, [In] int defFadeIn, [In] int defFadeOut, [In] ushort langId = 0);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISLTMMovie CreateMovie([In] SLTMMovieType type, [In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] int duration, [In] int fadeIn, [In] int fadeOut);
    }

    /// <summary>
    /// ISLTMMovie4 Interface
    /// </summary>
    [ComImport, Guid("E71725A0-BFE5-484C-B27A-A25A08DC6DEB"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
    public interface ISLTMMovie4 : ISLTMMovie3
    {
        [DispId(1610678286)]
        int WithAlpha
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
        /// <summary>
        /// pVal is marshaled both ways: fields set before the call reach the native side, and the
        /// filled struct, including _fileName, is copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInfoEx([In, Out] ref SLTMMovieInfoEx pVal);
    }

    /// <summary>
    /// ISLTMMovie7 Interface
    /// </summary>
    [ComImport, Guid("28F8D5F0-9AFA-4774-A64C-A0E700A4196D"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
    public interface ISLTMMovie7 : ISLTMMovie6
    {
        /// <summary>
        /// This struct has no file name field; the name returns separately through pFileName, while
        /// pInfo is copied in and back out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInfoEx3([In, Out] ref SLTMMovieInfoEx3 pInfo, [MarshalAs(UnmanagedType.BStr)] out string pFileName);
    }
}
