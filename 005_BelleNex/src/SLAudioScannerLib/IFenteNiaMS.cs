/*
 * Declares a COM interface over an IUnknown vtable, through which managed code calls a native
 * component with file names, normalization settings and stream indexes. The runtime supplies every
 * method body; strings cross as BSTRs, and results come back through out parameters and return
 * values.
 */
namespace SLAudioScannerLib {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// InterfaceIsIUnknown means the declaration order below fixes the vtable slots, so methods
    /// must not be reordered or removed; TypeIdentifier lets this type match, by its GUID, the same
    /// interface declared in another assembly.
    /// </summary>
    [ComImport, Guid("F35D3781-94AE-4046-8260-5D4ED1775A1D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
    public interface IFenteNiaMS
    {
        /// <summary>
        /// Without PreserveSig, each method's native form returns an HRESULT: a failure code is
        /// raised as a managed exception, and a non-void managed return value is taken from a
        /// trailing out-retval parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSupportedExt();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSupportedAudioExt();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetFile([In, MarshalAs(UnmanagedType.BStr)] string name, [In] NormalizeMode mode, [In] double leveldB, [In] uint maxKBytePerSec, out int pnAudioStreams, out int pbMustBeIndexed);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetAudioInfo([In] int stream, out int pChannels, out double pDuration);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        ProgressResult GetProgress(out int pPercent);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetOutVolume([In] int stream);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetStats(int stream);
        /// <summary>
        /// bCheckSizeAndTime is an int, not a bool, so the caller passes a numeric flag; the enum
        /// arguments cross as their underlying int values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        NormalizationCheckResult IsFileNormalized([In, MarshalAs(UnmanagedType.BStr)] string name, [In] int bCheckSizeAndTime, [In] ForceProcessing bForceFileProcessing, [In] NormalizeMode mode, [In] double leveldB);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDefaultVolume([MarshalAs(UnmanagedType.BStr)] string fullName);
    }
}
