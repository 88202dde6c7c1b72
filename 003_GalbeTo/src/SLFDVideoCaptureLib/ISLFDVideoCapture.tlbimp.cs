/*
 * Declares the core capture COM interface as an embedded interop type: TypeIdentifier with the
 * Guid lets the runtime treat this local declaration as equivalent to other declarations of the
 * same interface, and ComImport means no managed code implements it. Data flows by the types in
 * the signatures: GetCaptureDeviceID yields the string that the device methods take as strDevID,
 * and GetOutputPluginId yields a Guid that AddOutputFileType turns into the int index the per-file
 * methods take. Calls reach the object's vtable in declaration order, after the three IUnknown
 * slots.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("84295AA9-3271-4E6C-8D34-1DAE9CF12962")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCapture
    {
        /// <summary>
        /// InternalCall on a ComImport member means there is no managed body; the runtime
        /// dispatches through the COM slot and, because the signature returns void, turns a failure
        /// HRESULT into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLocale([In] int nLocale);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLocale([Out] out int pnLocale);

        /// <summary>
        /// Each managed string is converted to a BSTR allocated for the call and freed afterwards;
        /// a null string passes a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLogStrings([In][MarshalAs(UnmanagedType.BStr)] string strLogOwner, [In][MarshalAs(UnmanagedType.BStr)] string strLogType);

        /// <summary>
        /// For out BSTRs the callee allocates the string; the marshaler copies it into a managed
        /// string and frees the BSTR, so the caller releases nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLogStrings([Out][MarshalAs(UnmanagedType.BStr)] out string pstrLogOwner, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrLogType);

        /// <summary>
        /// Only a 32-bit mask fits here; ISLFDVideoCaptureEx carries a 64-bit form.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCPUAffinity([In] uint dwCPUmask);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCPUAffinity([Out] out uint pdwCPUmask);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPriority([In] int nPriority);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPriority([Out] out int pnPriority);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetNumCaptureDevices([Out] out int pnCapDevices);

        /// <summary>
        /// The returned ID string is the form of device reference that the other device methods
        /// accept as strDevID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCaptureDeviceID([In] int nDeviceIndex, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrDevID);

        /// <summary>
        /// crlf is an input BSTR placed after the two outputs; argument position is fixed by the
        /// slot signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCaptureDeviceInfo([In][MarshalAs(UnmanagedType.BStr)] string strDevID, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFriendlyName, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrDescription, [In][MarshalAs(UnmanagedType.BStr)] string crlf);

        /// <summary>
        /// Six outputs in fixed order: the frame rate is an 8-byte double, and the remaining five
        /// are 32-bit ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCaptureDeviceParams([In][MarshalAs(UnmanagedType.BStr)] string strDevID, [Out] out int pnWidth, [Out] out int pnHeight, [Out] out double pdFrameRate, [Out] out int pnFieldOrder, [Out] out int pnSampleRate, [Out] out int pnStereo);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCaptureDeviceLangNum([In][MarshalAs(UnmanagedType.BStr)] string strDevID, [Out] out int pnAudioLang);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCaptureDeviceLangName([In][MarshalAs(UnmanagedType.BStr)] string strDevID, [In] int nAudioLang, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrLangName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCaptureDevice([In][MarshalAs(UnmanagedType.BStr)] string strDevID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCaptureDevice([Out][MarshalAs(UnmanagedType.BStr)] out string pstrDevID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetNumOutputPlugins([Out] out int pnPlugins);

        /// <summary>
        /// The Guid comes back as a 16-byte struct written by the callee; it is the value that
        /// GetOutputPluginInfo and AddOutputFileType take as idPlugin.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOutputPluginId([In] int nPluginType, [Out] out Guid pidPlugin);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOutputPluginInfo([In] Guid idPlugin, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrPluginFormat, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrPluginDescr, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFileExt, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFileFilter, [In][MarshalAs(UnmanagedType.BStr)] string crlf);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetNumOutputFiles([Out] out int pnOutFiles);

        /// <summary>
        /// The returned int is the nOutFileIndex value that the per-file methods below take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddOutputFileType([In] Guid idPlugin, [Out] out int pnOutFileIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOutputFileType([In] int nOutFileIndex, [Out] out Guid pidPlugin);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveOutputFile([In] int nOutFileIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetOutputFile([In] int nOutFileIndex, [In][MarshalAs(UnmanagedType.BStr)] string strFileOrMask);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOutputFile([In] int nOutFileIndex, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFileOrMask);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCurOutputFile([In] int nOutFileIndex, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFile);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetVideoFormat([In] int nOutFileIndex, [In] int nWidth, [In] int nHeight, [In] int nDeintResizeType, [In] double dFrameRate);

        /// <summary>
        /// The returned interface pointer is wrapped in a runtime callable wrapper and typed as
        /// object; casting it to a COM interface performs QueryInterface and throws
        /// InvalidCastException if the object lacks that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSettingsObject([In] int nOutFileIndex, [Out][MarshalAs(UnmanagedType.IUnknown)] out object ppObject);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetParamSize([In] int nOutFileIndex, [Out] out int pnSize);

        /// <summary>
        /// pParam is a raw pointer; [In] governs only the pointer value, so the caller allocates
        /// the buffer, owns it and must keep it valid for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetParams([In] int nOutFileIndex, [In] int nSize, [In] IntPtr pParam);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetParams([In] int nOutFileIndex, [In] int nSize, [In] IntPtr pParam);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFileSplitting([In] int nOutFileIndex, [In] int nType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileSplitting([In] int nOutFileIndex, [Out] out int pnType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFileSplittingDuration([In] int nOutFileIndex, [In] double dSplitSec);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileSplittingDuration([In] int nOutFileIndex, [Out] out double pdSplitSec);

        /// <summary>
        /// A 64-bit unsigned byte count, so split sizes above 4 GB are representable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFileSplittingSize([In] int nOutFileIndex, [In] ulong nSplitBytes);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileSplittingSize([In] int nOutFileIndex, [Out] out ulong pnSplitBytes);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetWriteWAV([In] int nOutFileIndex, [In] int nWAVtype);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetWriteWAV([In] int nOutFileIndex, [Out] out int pnWAVtype);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileInfo([In] int nOutFileIndex, [In] int nInfoType, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFileInfo, [In][MarshalAs(UnmanagedType.BStr)] string crlf);

        /// <summary>
        /// The flag is an int rather than bool, so it arrives as a plain 32-bit integer without
        /// bool conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileFourccSet([In] int nOutFileIndex, [Out] out int pbFourccSet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileOriginalFourcc([In] int nOutFileIndex, [Out] out uint pdwFourcc);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileAltFourccNum([In] int nOutFileIndex, [Out] out int pnAltFourcc);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileAltFourcc([In] int nOutFileIndex, [In] int nAltFourccIndex, [Out] out uint pdwAltFourcc, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrAltFourcc);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFileOutFourcc([In] int nOutFileIndex, [In] uint dwFourcc);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileOutFourcc([In] int nOutFileIndex, [Out] out uint pdwFourcc);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFileChangeFourcc([In] int nOutFileIndex, [In] int bChangeFourcc);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileChangeFourcc([In] int nOutFileIndex, [Out] out int pbChangeFourcc);

        /// <summary>
        /// Start and Stop take no arguments; any failure surfaces only as an exception from the
        /// failure HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Start();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFifoFullness([Out] out int pnPercent);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDroppedFrames([Out] out int pnDropped);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();

        /// <summary>
        /// State comes back twice, as an int and as a callee-allocated BSTR converted to a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetStatus([Out] out int pnState, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrState);

        /// <summary>
        /// The HRESULT arrives here as a plain uint value in an out parameter rather than as a
        /// thrown exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLastErr([Out] out uint pdwHr, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrError);
    }
}
