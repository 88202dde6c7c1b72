/*
 * Declares COM interfaces by hand: one converts images between raw buffers, and two read captured
 * sound and video. It also declares the two structs that their parameter calls fill. Each
 * interface is bound to its native counterpart by its Guid. The ComWrappers classes cast COM
 * objects to these interfaces and call through them.
 */
using System;
using System.Runtime.InteropServices;

namespace ComSubstitute
{
    /// <summary>
    /// The interface derives only from IUnknown, so the runtime lays out its vtable from the
    /// methods in declaration order; reordering, inserting or removing a method shifts every later
    /// slot and calls the wrong native entry.
    /// </summary>
    [Guid("7F399F71-B8E5-4AAC-97D2-92991D677866")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IConvertImage
    {
        /// <summary>
        /// Only raw pointers cross here, so the caller must keep both buffers valid, and pinned if
        /// managed, for the whole call; width, height and the two strides go through unchanged.
        /// </summary>
        void ConvertImage(
        [In] IntPtr lpvDst,
        [In] IntPtr lpvSrc,
        [In] int iWidth,
        [In] int iHeight,
        [In] int iStrideDst,
        [In] int iStrideSrc,
        [In] int iTypeDst,
        [In] int iTypeSrc);
    }

    // FDExtSrvdLib
    [Guid("7D7E190E-D409-4BB7-8F27-B06CEDC838A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IFDCaptureAudio
    {
        /// <summary>
        /// With the default interop marshaling, a void method whose native HRESULT reports failure
        /// raises an exception instead of returning a code.
        /// </summary>
        void FDReadSoundData(IntPtr Buffer, uint cb, ref ulong pFrameNumber, out uint prtSize, FDExtSrvdLib.CFDCaptureSoundFormat DataFormat, uint ChannelMask);
        void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask);
        void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime);
        void FDGetSoundParams(out CBoardSoundParams pSoundParams);
        void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pFrameNumber, out ulong pFrameTime);
    }

    [Guid("98966891-C3A4-40DD-8EAB-EA0B323DF15C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IFDCaptureVideoEx
    {
        void FDReadVideoFrameDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat);
        void FDReadVideoFieldDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField);
        void FDReadVideoFrameData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat);
        void FDReadVideoFieldData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField);
        void FDReadSoundData(IntPtr Buffer, uint cb, ref ulong pFrameNumber, out uint prtSize, FDExtSrvdLib.CFDCaptureSoundFormat DataFormat, uint ChannelMask);
        void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask);
        void FDReadWSSData(out ulong pWSSFlags);
        void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime);
        void FDGetVideoParams(ref CBoardVideoParams pVideoParams);
        void FDGetSoundParams(ref CBoardSoundParams pSoundParams);
        void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pFrameNumber, out ulong pFrameTime);
    }

    /// <summary>
    /// Pack = 8 lets each Double sit on an 8-byte boundary as it would natively: m_DX at 0, m_DY at
    /// 4, the three Doubles at 8, 16 and 24, m_UpperFirst at 32, padded to 40 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CBoardVideoParams
    {
        public Int32 m_DX;
        public Int32 m_DY;
        public Double m_FrameRate;
        public Double m_UpperFieldTimerShift;
        public Double m_LowerFieldTimerShift;
        public Int32 m_UpperFirst;
    };

    /// <summary>
    /// With the same packing, m_Valid, m_SampleRate and m_Channels take offsets 0, 4 and 8, four
    /// padding bytes follow, and m_FrameRate lands at 16, giving 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CBoardSoundParams
    {
        public Int32 m_Valid;
        public Int32 m_SampleRate;
        public Int32 m_Channels;
        public Double m_FrameRate;
    }
}
