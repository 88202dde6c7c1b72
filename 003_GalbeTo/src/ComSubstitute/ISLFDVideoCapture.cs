/*
 * Declares, as an ordinary managed interface, the same interface Guid and the same method list, in
 * the same order, as the imported SLFDVideoCaptureLib.ISLFDVideoCapture, but without ComImport or
 * per-parameter marshaling attributes. Because it derives from IUnknown, declaration order fixes
 * each method's vtable slot, so reordering or inserting a member here moves every later slot away
 * from the imported declaration. Every method returns void, so a failure HRESULT reaches a managed
 * caller as an exception rather than as a value.
 */
using System.Runtime.InteropServices;
using System;

namespace ComSubstitute
{
    /// <summary>
    /// Same IID as the imported interface, so QueryInterface for either declaration asks a COM
    /// object for the same interface.
    /// </summary>
    [Guid("84295AA9-3271-4E6C-8D34-1DAE9CF12962")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLFDVideoCapture
    {
        void SetLocale(int nLocale);
        void GetLocale(out int pnLocale);
        /// <summary>
        /// With no MarshalAs, string parameters on a COM interface default to BSTR, matching the
        /// explicit BStr in the imported declaration.
        /// </summary>
        void SetLogStrings(string strLogOwner, string strLogType);
        void GetLogStrings(out string pstrLogOwner, out string pstrLogType);
        void SetCPUAffinity(uint dwCPUmask);
        void GetCPUAffinity(out uint pdwCPUmask);
        void SetPriority(int nPriority);
        void GetPriority(out int pnPriority);
        void GetNumCaptureDevices(out int pnCapDevices);
        void GetCaptureDeviceID(int nDeviceIndex, out string pstrDevID);
        /// <summary>
        /// crlf is an input placed after the out parameters; its position is part of the slot
        /// signature and must stay there.
        /// </summary>
        void GetCaptureDeviceInfo(string strDevID, out string pstrFriendlyName, out string pstrDescription, string crlf);
        /// <summary>
        /// Six results come back through out parameters in this order; the frame rate is an 8-byte
        /// double, the rest are 32-bit ints.
        /// </summary>
        void GetCaptureDeviceParams(string strDevID, out int pnWidth, out int pnHeight, out double pdFrameRate, out int pnFieldOrder, out int pnSampleRate, out int pnStereo);
        void GetCaptureDeviceLangNum(string strDevID, out int pnAudioLang);
        void GetCaptureDeviceLangName(string strDevID, int nAudioLang, out string pstrLangName);
        void SetCaptureDevice(string strDevID);
        void GetCaptureDevice(out string pstrDevID);
        void GetNumOutputPlugins(out int pnPlugins);
        void GetOutputPluginId(int nPluginType, out Guid pidPlugin);
        void GetOutputPluginInfo(Guid idPlugin, out string pstrPluginFormat, out string pstrPluginDescr, out string pstrFileExt, out string pstrFileFilter, string crlf);
        void GetNumOutputFiles(out int pnOutFiles);
        void AddOutputFileType(Guid idPlugin, out int pnOutFileIndex);
        void GetOutputFileType(int nOutFileIndex, out Guid pidPlugin);
        void RemoveOutputFile(int nOutFileIndex);
        void SetOutputFile(int nOutFileIndex, string strFileOrMask);
        void GetOutputFile(int nOutFileIndex, out string pstrFileOrMask);
        void GetCurOutputFile(int nOutFileIndex, out string pstrFile);
        void SetVideoFormat(int nOutFileIndex, int nWidth, int nHeight, int nDeintResizeType, double dFrameRate);
        void GetSettingsObject(int nOutFileIndex, out object ppObject);
        void GetParamSize(int nOutFileIndex, out int pnSize);    
        /// <summary>
        /// The IntPtr is passed as a raw pointer, so nothing is allocated or copied; the caller
        /// owns the memory and must keep it valid for the whole call.
        /// </summary>
        void GetParams(int nOutFileIndex, int nSize, IntPtr pParam);
        void SetParams(int nOutFileIndex, int nSize, IntPtr pParam);
        void SetFileSplitting(int nOutFileIndex, int nType);
        void GetFileSplitting(int nOutFileIndex, out int pnType);
        void SetFileSplittingDuration(int nOutFileIndex, double dSplitSec);
        void GetFileSplittingDuration(int nOutFileIndex, out double pdSplitSec);
        /// <summary>
        /// The split size is a 64-bit unsigned value, so sizes above 4 GB fit.
        /// </summary>
        void SetFileSplittingSize(int nOutFileIndex, ulong nSplitBytes);
        void GetFileSplittingSize(int nOutFileIndex, out ulong pnSplitBytes);
        void SetWriteWAV(int nOutFileIndex, int nWAVtype);
        void GetWriteWAV(int nOutFileIndex, out int pnWAVtype);
        void GetFileInfo(int nOutFileIndex, int nInfoType, out string pstrFileInfo, string crlf);
        void GetFileFourccSet(int nOutFileIndex, out int pbFourccSet);
        void GetFileOriginalFourcc(int nOutFileIndex, out uint pdwFourcc);
        void GetFileAltFourccNum(int nOutFileIndex, out int pnAltFourcc);
        void GetFileAltFourcc(int nOutFileIndex, int nAltFourccIndex, out uint pdwAltFourcc, out string pstrAltFourcc);
        void SetFileOutFourcc(int nOutFileIndex, uint dwFourcc);
        void GetFileOutFourcc(int nOutFileIndex, out uint pdwFourcc);
        /// <summary>
        /// The flag is declared as int rather than bool, so it crosses the boundary as a plain
        /// 32-bit integer with no bool conversion.
        /// </summary>
        void SetFileChangeFourcc(int nOutFileIndex, int bChangeFourcc);
        void GetFileChangeFourcc(int nOutFileIndex, out int pbChangeFourcc);
        void Start();
        void GetFifoFullness(out int pnPercent);
        void GetDroppedFrames(out int pnDropped);
        void Stop();
        void GetStatus(out int pnState, out string pstrState);
        void GetLastErr(out uint pdwHr, out string pstrError);
    }
}
