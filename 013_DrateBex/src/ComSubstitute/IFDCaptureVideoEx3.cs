/*
 * Declares, for COM interop through IUnknown, the calls of a capture board: reading video frames,
 * fields and a field preview into caller buffers, reading sound and its levels, and querying WSS
 * flags, timing, board parameters and FIFO state. Buffers are raw pointers with their byte size
 * cb, so the caller must allocate them and keep them alive through the call.
 */
using System;
using System.Runtime.InteropServices;

namespace ComSubstitute
{
    /// <summary>
    /// Hand-declared like IFDCaptureVideoEx, with the field preview read added and the params
    /// returned through out. Its IID is not in the sources, so this is a plain interface.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFDCaptureVideoEx3
    {
        /// <summary>
        /// Besides the stride, the Ex reads take a rectangle x, y, dx, dy; pFrameNumber is passed
        /// by ref, so the caller sets it before the call and reads it back after.
        /// </summary>
        void FDReadVideoFrameDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat);
        void FDReadVideoFieldDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField);
        void FDReadVideoFrameData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat);
        void FDReadVideoFieldData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField);
        void FDReadSoundData(IntPtr Buffer, uint cb, ref ulong pFrameNumber, out uint prtSize, FDExtSrvdLib.CFDCaptureSoundFormat DataFormat, uint ChannelMask);
        void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask);
        void FDReadWSSData(out ulong pWSSFlags);
        void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime);
        void FDGetVideoParams(out CBoardVideoParams pVideoParams);
        void FDGetSoundParams(out CBoardSoundParams pSoundParams);
        void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pFrameNumber, out ulong pFrameTime);
        /// <summary>
        /// Unlike the Ex field read, the preview takes only a size dx, dy and no x, y origin.
        /// </summary>
        void FDReadVideoFieldPreview(IntPtr Buffer, uint cb, int stride, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField);
    }
}
