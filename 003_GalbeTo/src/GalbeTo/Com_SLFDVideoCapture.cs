/*
 * Wraps the SLFDVideoCapture COM coclass. The constructor only names the wrapper, CreateInstance
 * creates the COM object, and CloseInstance or MarkDead end this wrapper's hold on it. In between,
 * each ISLFDVideoCapture method forwards to Com inside the inherited Do helper and is tagged with
 * its name; out results are staged in locals and copied to the caller after Do returns. Many calls
 * address a per-output-file setting through an nOutFileIndex, which is the kind of index
 * AddOutputFileType hands back. Calls made before CreateInstance, or after CloseInstance or
 * MarkDead, dereference a null Com inside the lambda.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common;

namespace GalbeTo
{
    using SLFDVideoCaptureLib;
    using DrateBex.ComWrappers;
    public class Com_SLFDVideoCapture : ErrInfo
    {
        /// <summary>
        /// Assigned only by the CreateInstance lambda and set back to null by CloseInstance and
        /// MarkDead; every interface method reads it inside its Do lambda.
        /// </summary>
        SLFDVideoCaptureLib.SLFDVideoCapture Com;
        /// <summary>
        /// Creation is deferred to CreateInstance, so constructing the wrapper does not touch COM.
        /// </summary>
        public Com_SLFDVideoCapture() : base("SLFDVideoCapture")
        {
        }
        public bool CreateInstance()
        {
            // The coclass (CLSID b8c33aad-aa2a-47ed-a19c-7c1385eae50e) is created through its
            // interop type. The result of ECreate is returned so the caller can tell
            // whether creation succeeded.
            return ECreate(() =>
            {
                Com = new SLFDVideoCaptureLib.SLFDVideoCapture();
            });
        }
        public void CloseInstance() 
        { 
            // ComClose runs before Com is cleared, so ComObject still returns the object during
            // that call; afterwards ComObject and every forwarded method see null.
            ComClose();
            Com = null;
        }
        public override object ComObject { get { return Com; } }

        static List<object> DeadList = new List<object>();  // prevent garbage collection of the COM object 
        /// <summary>
        /// Detaches the object from this wrapper without calling ComClose. The reference moves into
        /// the static DeadList shared by all instances of this class, and Com becomes null. A
        /// second call, or a call after CloseInstance, stops at the null check and adds nothing.
        /// </summary>
        public void MarkDead()
        {
            if (Com == null) return;
            DeadList.Add(Com);
            Com = null;
        }


        #region ISLFDVideoCapture
        public void AddOutputFileType(Guid idPlugin, out int pnOutFileIndex)
        {
            // If Do returns without the call assigning r, the caller gets -1 instead of an index.
            int r = -1;
            Do(() => Com.AddOutputFileType(idPlugin, out r), tag: "AddOutputFileType");
            pnOutFileIndex = r;
        }
        public void GetCaptureDevice(out string pstrDevID)
        {
            string r = null;
            // The caller gets null if Do returns without the call assigning r.
            Do(() => Com.GetCaptureDevice(out r), tag: "GetCaptureDevice");
            pstrDevID = r;
        }
        public void GetCaptureDeviceID(int nDeviceIndex, out string pstrDevID)
        {
            string r = null;
            // Takes a device index where GetCaptureDevice takes none; the result is a device ID
            // string of the same type that SetCaptureDevice, GetCaptureDeviceInfo and
            // GetCaptureDeviceParams take as strDevID.
            Do(() => Com.GetCaptureDeviceID(nDeviceIndex, out r), tag: "GetCaptureDeviceID");
            pstrDevID = r;
        }
        public void GetCaptureDeviceInfo(string strDevID, out string pstrFriendlyName, out string pstrDescription, string crlf)
        {
            string v1 = null;
            string v2 = null;
            // crlf goes to the COM call unchanged, next to the two out strings, which stay null if
            // Do returns without the call assigning them.
            Do(() => Com.GetCaptureDeviceInfo(strDevID, out v1, out v2, crlf), tag: "GetCaptureDeviceInfo");
            pstrFriendlyName = v1;
            pstrDescription = v2;
        }
        public void GetCaptureDeviceLangName(string strDevID, int nAudioLang, out string pstrLangName)
        {
            string r = null;
            Do(() => Com.GetCaptureDeviceLangName(strDevID, nAudioLang, out r), tag: "GetCaptureDeviceLangName");
            pstrLangName = r;
        }
        public void GetCaptureDeviceLangNum(string strDevID, out int pnAudioLang)
        {
            // -1 reaches the caller if Do returns without the call assigning r.
            int r = -1;
            Do(() => Com.GetCaptureDeviceLangNum(strDevID, out r), tag: "GetCaptureDeviceLangNum");
            pnAudioLang = r;
        }
        public void GetCaptureDeviceParams(string strDevID, out int pnWidth, out int pnHeight, out double pdFrameRate, out int pnFieldOrder, out int pnSampleRate, out int pnStereo)
        {
            int v1 = 0;
            int v2 = 0;
            int v3 = 0;
            int v4 = 0;
            int v5 = 0;
            double v6 = 0;
            // The COM signature takes the frame rate third, so the double v6 fills that slot while
            // v3, v4 and v5 follow it. For example, the fourth COM out argument lands in v3 and is
            // copied to pnFieldOrder. Reordering the locals without changing the copies below
            // would swap values between outputs.
            Do(() => Com.GetCaptureDeviceParams(strDevID, out v1, out v2, out v6, out v3, out v4, out v5), tag: "GetCaptureDeviceParams");
            pnWidth = v1;
            pnHeight = v2;
            pdFrameRate = v6;
            pnFieldOrder = v3;
            pnSampleRate = v4;
            pnStereo = v5;
        }
        /// <summary>
        /// A 32-bit mask; Com_ISLFDVideoCaptureEx has a 64-bit form. The value is forwarded without
        /// conversion and is 0 if Do returns without the call assigning r.
        /// </summary>
        public void GetCPUAffinity(out uint pdwCPUmask)
        {
            uint r = 0;
            Do(() => Com.GetCPUAffinity(out r), tag: "GetCPUAffinity");
            pdwCPUmask = r;
        }
        public void GetCurOutputFile(int nOutFileIndex, out string pstrFile)
        {
            string r = null;
            Do(() => Com.GetCurOutputFile(nOutFileIndex, out r), tag: "GetCurOutputFile");
            pstrFile = r;
        }
        public void GetDroppedFrames(out int pnDropped)
        {
            int r = 0;
            Do(() => Com.GetDroppedFrames(out r), tag: "GetDroppedFrames");
            pnDropped = r;
        }
        public void GetFifoFullness(out int pnPercent)
        {
            int r = 0;
            Do(() => Com.GetFifoFullness(out r), tag: "GetFifoFullness");
            pnPercent = r;
        }
        public void GetFileAltFourcc(int nOutFileIndex, int nAltFourccIndex, out uint pdwAltFourcc, out string pstrAltFourcc)
        {
            uint n1 = 0;
            string v1 = null;
            // A numeric and a string result come back together; they stay 0 and null if Do returns
            // without the call assigning them.
            Do(() => Com.GetFileAltFourcc(nOutFileIndex, nAltFourccIndex, out n1, out v1), tag: "GetFileAltFourcc");
            pdwAltFourcc = n1;
            pstrAltFourcc = v1;
        }
        public void GetFileAltFourccNum(int nOutFileIndex, out int pnAltFourcc)
        {
            int r = 0;
            Do(() => Com.GetFileAltFourccNum(nOutFileIndex, out r), tag: "GetFileAltFourccNum");
            pnAltFourcc = r;
        }
        public void GetFileChangeFourcc(int nOutFileIndex, out int pbChangeFourcc)
        {
            int r = 0;
            Do(() => Com.GetFileChangeFourcc(nOutFileIndex, out r), tag: "GetFileChangeFourcc");
            pbChangeFourcc = r;
        }
        public void GetFileFourccSet(int nOutFileIndex, out int pbFourccSet)
        {
            int r = 0;
            Do(() => Com.GetFileFourccSet(nOutFileIndex, out r), tag: "GetFileFourccSet");
            pbFourccSet = r;
        }
        public void GetFileInfo(int nOutFileIndex, int nInfoType, out string pstrFileInfo, string crlf)
        {
            string r = null;
            // crlf goes to the COM call unchanged, next to the out string.
            Do(() => Com.GetFileInfo(nOutFileIndex, nInfoType, out r, crlf), tag: "GetFileInfo");
            pstrFileInfo = r;
        }
        public void GetFileOriginalFourcc(int nOutFileIndex, out uint pdwFourcc)
        {
            uint r = 0;
            Do(() => Com.GetFileOriginalFourcc(nOutFileIndex, out r), tag: "GetFileOriginalFourcc");
            pdwFourcc = r;
        }
        public void GetFileOutFourcc(int nOutFileIndex, out uint pdwFourcc)
        {
            uint r = 0;
            Do(() => Com.GetFileOutFourcc(nOutFileIndex, out r), tag: "GetFileOutFourcc");
            pdwFourcc = r;
        }
        public void GetFileSplitting(int nOutFileIndex, out int pnType)
        {
            int r = 0;
            Do(() => Com.GetFileSplitting(nOutFileIndex, out r), tag: "GetFileSplitting");
            pnType = r;
        }
        public void GetFileSplittingDuration(int nOutFileIndex, out double pdSplitSec)
        {
            // A double; the duration and size forms are separate calls with separate types.
            double r = 0;
            Do(() => Com.GetFileSplittingDuration(nOutFileIndex, out r), tag: "GetFileSplittingDuration");
            pdSplitSec = r;
        }
        public void GetFileSplittingSize(int nOutFileIndex, out ulong pnSplitBytes)
        {
            ulong r = 0;
            Do(() => Com.GetFileSplittingSize(nOutFileIndex, out r), tag: "GetFileSplittingSize");
            pnSplitBytes = r;
        }
        public void GetLastErr(out uint pdwHr, out string pstrError)
        {
            uint v1 = 0;
            string v2 = null;
            // The HRESULT arrives as uint and the message as a string; they stay 0 and null if Do
            // returns without the call assigning them.
            Do(() => Com.GetLastErr(out v1, out v2), tag: "GetLastErr");
            pdwHr = v1;
            pstrError = v2;
            // When the base LastError flag is false after Do, the error text just read is passed
            // to TraceResult. When it is true, nothing more is traced here.
            if (!LastError) this.TraceResult(v2); 

        }
        public void GetLocale(out int pnLocale)
        {
            int r = 0;
            Do(() => Com.GetLocale(out r), tag: "GetLocale");
            pnLocale = r;
        }
        public void GetLogStrings(out string pstrLogOwner, out string pstrLogType)
        {
            string v1 = null;
            string v2 = null;
            Do(() => Com.GetLogStrings(out v1, out v2), tag: "GetLogStrings");
            pstrLogOwner = v1;
            pstrLogType = v2;
        }
        public void GetNumCaptureDevices(out int pnCapDevices)
        {
            int r = 0;
            Do(() => Com.GetNumCaptureDevices(out r), tag: "GetNumCaptureDevices");
            pnCapDevices = r;
        }
        public void GetNumOutputFiles(out int pnOutFiles)
        {
            int r = 0;
            Do(() => Com.GetNumOutputFiles(out r), tag: "GetNumOutputFiles");
            pnOutFiles = r;
        }
        public void GetNumOutputPlugins(out int pnPlugins)
        {
            int r = 0;
            Do(() => Com.GetNumOutputPlugins(out r), tag: "GetNumOutputPlugins");
            pnPlugins = r;
        }
        public void GetOutputFile(int nOutFileIndex, out string pstrFileOrMask)
        {
            string r = null;
            Do(() => Com.GetOutputFile(nOutFileIndex, out r), tag: "GetOutputFile");
            pstrFileOrMask = r;
        }
        public void GetOutputFileType(int nOutFileIndex, out Guid pidPlugin)
        {
            // Guid.Empty is what the caller gets if Do returns without the call assigning r.
            Guid r = Guid.Empty;
            Do(() => Com.GetOutputFileType(nOutFileIndex, out r), tag: "GetOutputFileType");
            pidPlugin = r;
        }
        public void GetOutputPluginId(int nPluginType, out Guid pidPlugin)
        {
            Guid r = Guid.Empty;
            Do(() => Com.GetOutputPluginId(nPluginType, out r), tag: "GetOutputPluginId");
            pidPlugin = r;
        }
        public void GetOutputPluginInfo(Guid idPlugin, out string pstrPluginFormat, out string pstrPluginDescr, out string pstrFileExt, out string pstrFileFilter, string crlf)
        {
            string v1 = null;
            string v2 = null;
            string v3 = null;
            string v4 = null;
            // All four strings come back from one call and stay null if Do returns without the
            // call assigning them; crlf is passed through unchanged.
            Do(() => Com.GetOutputPluginInfo(idPlugin, out v1, out v2, out v3, out v4, crlf), tag: "GetOutputPluginInfo");
            pstrPluginFormat = v1;
            pstrPluginDescr = v2;
            pstrFileExt = v3;
            pstrFileFilter = v4;
        }
        public void GetParamSize(int nOutFileIndex, out int pnSize)
        {
            int r = 0;
            Do(() => Com.GetParamSize(nOutFileIndex, out r), tag: "GetParamSize");
            pnSize = r;
        }
        public void GetPriority(out int pnPriority)
        {
            int r = 0;
            Do(() => Com.GetPriority(out r), tag: "GetPriority");
            pnPriority = r;
        }
        public void GetSettingsObject(int nOutFileIndex, out object ppObject)
        {
            object r = null;
            // The result comes back as a plain object, and null reaches the caller if Do returns
            // without the call assigning it.
            Do(() => Com.GetSettingsObject(nOutFileIndex, out r), tag: "GetSettingsObject");
            ppObject = r;
        }
        public void GetStatus(out int pnState, out string pstrState)
        {
            // The caller gets -1 for the state and null for its text if Do returns without the
            // call assigning them.
            int v1 = -1;
            string v2 = null;
            Do(() => Com.GetStatus(out v1, out v2), tag: "GetStatus");
            pnState = v1;
            pstrState = v2;
        }
        public void GetWriteWAV(int nOutFileIndex, out int pnWAVtype)
        {
            int r = 0;
            Do(() => Com.GetWriteWAV(nOutFileIndex, out r), tag: "GetWriteWAV");
            pnWAVtype = r;
        }
        public void RemoveOutputFile(int nOutFileIndex)
        {
            // Takes an index of the kind AddOutputFileType returns.
            Do(() => Com.RemoveOutputFile(nOutFileIndex), tag: "RemoveOutputFile");
        }
        public void SetCaptureDevice(string strDevID)
        {
            Do(() => Com.SetCaptureDevice(strDevID), tag: "SetCaptureDevice");
        }
        public void SetCPUAffinity(uint dwCPUmask)
        {
            Do(() => Com.SetCPUAffinity(dwCPUmask), tag: "SetCPUAffinity");
        }
        public void SetFileChangeFourcc(int nOutFileIndex, int bChangeFourcc)
        {
            Do(() => Com.SetFileChangeFourcc(nOutFileIndex, bChangeFourcc), tag: "SetFileChangeFourcc");
        }
        public void SetFileOutFourcc(int nOutFileIndex, uint dwFourcc)
        {
            Do(() => Com.SetFileOutFourcc(nOutFileIndex, dwFourcc), tag: "SetFileOutFourcc");
        }
        public void SetFileSplitting(int nOutFileIndex, int nType)
        {
            Do(() => Com.SetFileSplitting(nOutFileIndex, nType), tag: "SetFileSplitting");
        }
        public void SetFileSplittingDuration(int nOutFileIndex, double dSplitSec)
        {
            Do(() => Com.SetFileSplittingDuration(nOutFileIndex, dSplitSec), tag: "SetFileSplittingDuration");
        }
        public void SetFileSplittingSize(int nOutFileIndex, ulong nSplitBytes)
        {
            Do(() => Com.SetFileSplittingSize(nOutFileIndex, nSplitBytes), tag: "SetFileSplittingSize");
        }
        public void SetLocale(int nLocale)
        {
            Do(() => Com.SetLocale(nLocale), tag: "SetLocale");
        }
        public void SetLogStrings(string strLogOwner, string strLogType)
        {
            Do(() => Com.SetLogStrings(strLogOwner, strLogType), tag: "SetLogStrings");
        }
        public void SetOutputFile(int nOutFileIndex, string strFileOrMask)
        {
            // TraceCall is switched on only for this call, and the file or mask also goes to Do as
            // an extra argument next to the tag. The reset is not in a finally block, so if Do
            // throws, TraceCall stays true for later calls.
            TraceCall = true; 
            Do(() => Com.SetOutputFile(nOutFileIndex, strFileOrMask), "SetOutputFile", strFileOrMask);
            TraceCall = false;
        }
        public void SetPriority(int nPriority)
        {
            Do(() => Com.SetPriority(nPriority), tag: "SetPriority");
        }
        public void SetVideoFormat(int nOutFileIndex, int nWidth, int nHeight, int nDeintResizeType, double dFrameRate)
        {
            // All five values go to the COM call unchanged in their given order; the frame rate is
            // a double, as GetCaptureDeviceParams reports it.
            Do(() => Com.SetVideoFormat(nOutFileIndex, nWidth, nHeight, nDeintResizeType, dFrameRate), tag: "SetVideoFormat");
        }
        public void SetWriteWAV(int nOutFileIndex, int nWAVtype)
        {
            Do(() => Com.SetWriteWAV(nOutFileIndex, nWAVtype), tag: "SetWriteWAV");
        }
        public void Start()
        {
            Do(() => Com.Start(), tag: "Start");
        }
        public void Stop()
        {
            Do(() => Com.Stop(), tag: "Stop");
        }
        #endregion
    }
}
