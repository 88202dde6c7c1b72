/*
 * Mirrors the native WAVEFORMATEX audio format header; sequential layout keeps the field order and
 * sizes that native code reads.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaraFen
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WAVEFORMATEX
    {
        public Int16 wFormatTag;
        public Int16 nChannels;
        public Int32 nSamplesPerSec;
        public Int32 nAvgBytesPerSec;
        public Int16 nBlockAlign;
        public Int16 wBitsPerSample;
        public Int16 cbSize;
    }
}
