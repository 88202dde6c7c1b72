/*
 * Wraps a COM object cast to ComSubstitute.IFDCaptureVideoEx3. It forwards the same capture calls
 * as the IFDCaptureVideoEx wrapper, plus FDReadVideoFieldPreview. Every method follows one
 * pattern: seed locals from ref arguments or with zero, call through Do, then copy the locals to
 * the caller's parameters.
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
    public class Com_IFDCaptureVideoEx3 : ErrInfo
    {
        public Com_IFDCaptureVideoEx3(object obj) : base("ComSubstitute.IFDCaptureVideoEx")
        {
            ECast(obj, () => {
                // If the object does not expose IFDCaptureVideoEx3, the cast throws inside the
                // lambda and Com stays null.
                Com = (ComSubstitute.IFDCaptureVideoEx3)obj ;
            });
        }

        ComSubstitute.IFDCaptureVideoEx3 Com;

        public override object ComObject => Com;

        public void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pNewestFrameNumber, out ulong pFrameTime)
        {
            uint maxsize = 0; uint size = 0; ulong newest = 0; ulong time = 0;
            // The FIFO outputs default to 0 when the call leaves them unset.
            Do(() => Com.FDGetFifoStats(out maxsize, out size, out newest, out time));
            pMaxFifoSizeInFrames = maxsize; pFifoSizeInFrames = size; pNewestFrameNumber = newest; pFrameTime = time;
        }
        public void FDGetSoundParams(out ComSubstitute.CBoardSoundParams pSoundParams)
        {
            ComSubstitute.CBoardSoundParams ret = new ComSubstitute.CBoardSoundParams();
            // Here the sound params come back through out rather than ref; ret stays zeroed if the
            // call does not run.
            Do(() => Com.FDGetSoundParams(out ret));
            pSoundParams = ret;
        }
        public void FDGetVideoParams(out ComSubstitute.CBoardVideoParams pVideoParams)
        {
            ComSubstitute.CBoardVideoParams ret = new ComSubstitute.CBoardVideoParams();
            // Video params also arrive through out; a call that does not run leaves m_DX, m_DY and
            // the rates at zero.
            Do(() => Com.FDGetVideoParams(out ret));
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
            // The frame number the caller passes is both input and output; prtSize is 0 unless the
            // call sets it.
            ulong num = pFrameNumber; uint size = 0;
            Do(() => Com.FDReadSoundData(Buffer, cb, ref num, out size, DataFormat, ChannelMask));
            pFrameNumber = num; prtSize = size;
        }
        public void FDReadVideoFieldData(IntPtr Buffer, uint cb, int stride, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField)
        {
            ulong num = pFrameNumber; ulong wss = 0;
            Do(() => Com.FDReadVideoFieldData(Buffer, cb, stride, ref num, out wss, DataFormat, UpperField));
            pFrameNumber = num; pWSSFlags = wss;
        }
        public void FDReadVideoFieldDataEx(IntPtr Buffer, uint cb, int stride, int x, int y, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField)
        {
            ulong num = pFrameNumber; ulong wss = 0;
            // x, y, dx and dy go to the call as given, with no check against cb or stride here.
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
            // Reads only the WSS flags, which are 0 if the call does not run.
            Do(() => Com.FDReadWSSData(out wss));
            pWSSFlags = wss;
        }
        public void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask)
        {
            ulong num = 0;
            // pLevels and LevelsNumber go straight through; only the frame number returns via a
            // local.
            Do(() => Com.GetSoundLevels(pLevels, LevelsNumber, out num, ChannelMask));
            pFrameNumber = num;
        }
        /// <summary>
        /// Takes dx and dy but no x or y, so no offset is passed, unlike the Ex reads; the frame
        /// number round-trips like the other reads, so 7 in gives 7 back if the call does not run.
        /// </summary>
        public void FDReadVideoFieldPreview(IntPtr Buffer, uint cb, int stride, int dx, int dy, ref ulong pFrameNumber, out ulong pWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat DataFormat, sbyte UpperField)
        {
            ulong num = pFrameNumber; ulong wss = 0;
            Do(() => Com.FDReadVideoFieldPreview(Buffer, cb, stride, dx, dy, ref num, out wss, DataFormat, UpperField));
            pFrameNumber = num; pWSSFlags = wss;
        }
    }
}
