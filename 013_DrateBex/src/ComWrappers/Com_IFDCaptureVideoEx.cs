/*
 * Wraps a COM object cast to the hand-declared IFDCaptureVideoEx and forwards its calls for FIFO
 * stats, sound and video parameters, timing, and frame, field, WSS and sound reads. Each method
 * copies ref and out arguments into locals, runs the call inside Do, and copies the locals back,
 * because the lambda cannot capture ref or out parameters.
 */
using EvveVex;
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using FDExtSrvdLib;
using ComSubstitute;

namespace DrateBex.ComWrappers
{
    public class Com_IFDCaptureVideoEx : ErrInfo
    {
        public Com_IFDCaptureVideoEx(object obj) : base("ComSubstitute.IFDCaptureVideoEx")
        {
            // Casting queries the object for the interface Guid declared in ComSubstitute; if that
            // fails, Com stays null.
            ECast(obj, () => {
                Com = (ComSubstitute.IFDCaptureVideoEx)obj ;
            });
        }

        ComSubstitute.IFDCaptureVideoEx Com;

        public override object ComObject => Com;

        public void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pNewestFrameNumber, out ulong pFrameTime)
        {
            // All four outputs default to 0 when the call leaves them unset.
            uint maxsize = 0; uint size = 0; ulong newest = 0; ulong time = 0;
            Do(() => Com.FDGetFifoStats(out maxsize, out size, out newest, out time));
            pMaxFifoSizeInFrames = maxsize; pFifoSizeInFrames = size; pNewestFrameNumber = newest; pFrameTime = time;
        }
        public void FDGetSoundParams(out ComSubstitute.CBoardSoundParams pSoundParams)
        {
            // Passed by ref, so the zeroed struct is also sent to the call as input, and it comes
            // back unchanged if the call does not run.
            ComSubstitute.CBoardSoundParams ret = new ComSubstitute.CBoardSoundParams();
            Do(() => Com.FDGetSoundParams(ref ret));
            pSoundParams = ret;
        }
        public void FDGetVideoParams(out ComSubstitute.CBoardVideoParams pVideoParams)
        {
            // Video uses the same by-ref pattern: a zeroed struct goes in and the call's values
            // come out.
            ComSubstitute.CBoardVideoParams ret = new ComSubstitute.CBoardVideoParams();
            Do(() => Com.FDGetVideoParams(ref ret));
            pVideoParams = ret;
        }
        public void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime)
        {
            ulong num = 0; ulong time = 0;
            Do(() => Com.FDGetVideoTime(out num, out time));
            pFrameNumber = num; pFrameTime = time;
        }
        public void FDReadSoundData(IntPtr Buffer, uint cb, ref ulong pFrameNumber, out uint prtSize, FDExtSrvdLib.CFDCaptureSoundFormat DataFormat, uint ChannelMask)
        {
            ulong num = pFrameNumber; uint size = 0;
            Do(() => Com.FDReadSoundData(Buffer, cb, ref num, out size, DataFormat, ChannelMask));
            pFrameNumber = num; prtSize = size;
        }
        public void FDReadVideoFieldData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField)
        {
            // The frame number round-trips: a caller passing 42 gets back what the call wrote into
            // num, or 42 if it did not run; wss starts at 0.
            ulong num = pFrameNumber; ulong wss = 0;
            Do(() => Com.FDReadVideoFieldData(Buffer, cb, stride, ref num, out wss, DataFormat, UpperField));
            pFrameNumber = num; pWSSFlags = wss;
        }
        public void FDReadVideoFieldDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField)
        {
            ulong num = pFrameNumber; ulong wss = 0;
            // x, y, dx and dy pass through as given, and nothing here checks them against cb or
            // stride; Buffer is a raw pointer, so its memory must stay valid for the whole call.
            Do(() => Com.FDReadVideoFieldDataEx(Buffer, cb, stride, x, y, dx, dy, ref num, out wss, DataFormat, UpperField));
            pFrameNumber = num; pWSSFlags = wss;
        }
        public void FDReadVideoFrameData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat)
        {
            ulong num = pFrameNumber; ulong wss = 0;
            Do(() => Com.FDReadVideoFrameData(Buffer, cb, stride, ref num, out wss, DataFormat));
            pFrameNumber = num; pWSSFlags = wss;
        }
        public void FDReadVideoFrameDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat)
        {
            ulong num = pFrameNumber; ulong wss = 0;
            Do(() => Com.FDReadVideoFrameDataEx(Buffer, cb, stride, x, y, dx, dy, ref num, out wss, DataFormat));
            pFrameNumber = num; pWSSFlags = wss;
        }
        public void FDReadWSSData(out ulong pWSSFlags)
        {
            ulong wss = 0;
            Do(() => Com.FDReadWSSData(out wss));
            pWSSFlags = wss;
        }
        public void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask)
        {
            ulong num = 0;
            // Only the frame number comes back through a local; pLevels is passed as a raw
            // pointer, so its memory must stay valid during the call.
            Do(() => Com.GetSoundLevels(pLevels, LevelsNumber, out num, ChannelMask));
            pFrameNumber = num;
        }
    }
}
