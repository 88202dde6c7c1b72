/*
 * Wraps a COM object cast to the hand-declared sound interface and forwards its five calls. Each
 * ref and out value is copied through locals, because a lambda passed to Do cannot capture those
 * parameters.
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
    public class Com_IFDCaptureAudio : ErrInfo
    {
        public Com_IFDCaptureAudio(object obj) : base("ComSubstitute.IFDCaptureAudio")
        {
            // The cast makes the runtime query the object for the interface's Guid; an object
            // without it throws InvalidCastException inside the lambda, and Com stays null.
            ECast(obj, () => {
                Com = (ComSubstitute.IFDCaptureAudio)obj ;
            });
        }

        ComSubstitute.IFDCaptureAudio Com;

        public override object ComObject => Com;

        public void FDReadSoundData(IntPtr Buffer, uint cb, ref ulong pFrameNumber, out uint prtSize, FDExtSrvdLib.CFDCaptureSoundFormat DataFormat, uint ChannelMask)
        {
            // pFrameNumber goes in and out: a caller's 300 seeds num, and whatever the call leaves
            // in num (or 300 if it does not run) is copied back; size starts at 0.
            ulong num = pFrameNumber; uint size = 0;
            Do(() => Com.FDReadSoundData(Buffer, cb, ref num, out size, DataFormat, ChannelMask));
            pFrameNumber = num; prtSize = size;
        }
        public void GetSoundLevels(IntPtr pLevels, uint LevelsNumber, out ulong pFrameNumber, uint ChannelMask)
        {
            ulong num = 0;
            Do(() => Com.GetSoundLevels(pLevels, LevelsNumber, out num, ChannelMask));
            pFrameNumber = num;
        }
        public void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime)
        {
            ulong num = 0; ulong time = 0;
            Do(() => Com.FDGetVideoTime(out num, out time));
            pFrameNumber = num; pFrameTime = time;
        }
        public void FDGetSoundParams(out ComSubstitute.CBoardSoundParams pSoundParams)
        {
            // Starts zeroed, so a call that does not run yields all-zero params, m_Valid included.
            ComSubstitute.CBoardSoundParams ret = new ComSubstitute.CBoardSoundParams();
            Do(() => Com.FDGetSoundParams(out ret));
            pSoundParams = ret;
        }
        public void FDGetFifoStats(out uint pMaxFifoSizeInFrames, out uint pFifoSizeInFrames, out ulong pNewestFrameNumber, out ulong pFrameTime)
        {
            uint maxsize = 0; uint size = 0; ulong newest = 0; ulong time = 0;
            Do(() => Com.FDGetFifoStats(out maxsize, out size, out newest, out time));
            pMaxFifoSizeInFrames = maxsize; pFifoSizeInFrames = size; pNewestFrameNumber = newest; pFrameTime = time;
        }
    }
}
