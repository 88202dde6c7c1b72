/*
 * Wraps a framegrabber manager COM interface so the application can list grabber objects and open
 * video and audio capture objects. Create builds the manager and security wrappers, then reads
 * each object's info by index into an ObjectInfo and sorts the valid ones into All and the typed
 * lists Inputs, Auxs and Targets. Close drops the wrappers and lists so that a later Create starts
 * from scratch. VideoInput and Aux are each built from an ObjectInfo: they fetch the COM object by
 * that index, then read its sound, video, mode and language parameters. Str turns the
 * zero-terminated ushort name buffers of the info structures into trimmed strings.
 */
using System;
using System.Windows;
using FDExtSrvdLib;
using DrateBex.ComWrappers;
using System.Collections.Generic;
using System.Text;
using Common;
using System.Linq;
using System.Threading;

namespace DrateBex
{
    /// <summary>
    /// FDExtFace wraps communication with FDExtSrvdLib framegrabbers.
    /// </summary>
    public class FDExtFace
    {
        /// <summary>
        /// Reads code units up to the first 0 or the end of the array, then trims surrounding
        /// whitespace; for example {'A','b',' ',0,'x'} gives "Ab". A null array throws in the
        /// foreach.
        /// </summary>
        public static string Str(ushort[] value)
        {
            StringBuilder sb = new StringBuilder();
            foreach(ushort cc in value)
            {
                if(cc==0)
                    break;
                sb.Append((char)cc);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Instance is a global object of this class.
        /// </summary>
        public static readonly FDExtFace Instance = new FDExtFace();

        /// <summary>
        /// LocaleId is used by IFDExtMgr initialization.
        /// </summary>
        public uint LocaleId;

        /// <summary>
        /// Mgr is a wrapper of IFDExtMgr interface
        /// </summary>
        public Com_FDExtMgr        Mgr;

        /// <summary>
        /// Security is a wrapper of IFDExtSecurity interface
        /// </summary>
        public Com_IFDExtSecurity Security;

        /// <summary>
        /// Inputs is a list of inputs
        /// </summary>
        public List<ObjectInfo> Inputs;
        /// <summary>
        /// Audio aux source objects, filled by Create.
        /// </summary>
        public List<ObjectInfo> Auxs;
        /// <summary>
        /// Every object whose Valid field is nonzero, whatever its type.
        /// </summary>
        public List<ObjectInfo> All;
        /// <summary>
        /// Title target objects; BoardFromTarget searches this list.
        /// </summary>
        public List<ObjectInfo> Targets;

        /// <summary>
        /// True between a successful Create and Close; it makes a repeated Create return at once
        /// and makes Close do nothing when Create has not succeeded.
        /// </summary>
        public bool Valid;

        /// <summary>
        /// Disposed and set to null by Close.
        /// </summary>
        MemorySection ScaleSection;

        /// <summary>
        /// The lists exist from construction, so they can be read before Create and are empty then.
        /// Create only adds to them, so calling Close before a second Create is what keeps entries
        /// from being duplicated.
        /// </summary>
        public FDExtFace()
        {
            Inputs = new List<ObjectInfo>();
            Auxs = new List<ObjectInfo>();
            All = new List<ObjectInfo>();
            Targets = new List<ObjectInfo>();
        }

        /// <summary>
        /// Create() initializes all wrappers for ComSubstitute framegrabber API.
        /// </summary>
        public bool Create()
        {
            // A second call keeps the existing lists and wrappers and does not enumerate the
            // objects again.
            if (Valid)
                return true;

            Mgr = new Com_FDExtMgr();
            // If the manager wrapper is not valid, Valid stays false, so a later Create tries
            // again.
            if (!Mgr.Valid)
                return false;
            Security = new Com_IFDExtSecurity(Mgr.ComObject);
            // This must be set before any ObjectInfo is built, because the ObjectInfo constructor
            // passes it to TranslateFDObjectInfo.
            LocaleId = (uint)Thread.CurrentThread.CurrentUICulture.LCID;
            int count = Mgr.get_FDObjectsCount();
            for(int index = 0; index < count; index ++)
            {
                var item = new ObjectInfo(this, index);
                // Objects whose Valid field is zero are dropped completely, not even added to All.
                if(item.Valid == 0)
                    continue;
                All.Add(item);
                // Video sources and video mix sources both go to Inputs; types not matched here
                // are kept only in All.
                switch (item.Info.m_FDObjType)
                {
                    case CFDObjType.FDObjType_VideoSrc: case CFDObjType.FDObjType_VideoMixSrc:
                        Inputs.Add(item);
                        break;

                    case CFDObjType.FDObjType_AudioAuxSrc:
                        Auxs.Add(item);
                        break;

                    case CFDObjType.FDObjType_TitleTarget:
                        Targets.Add(item);
                        break;
                }
            }
            Valid = true;
            return true;
        }

        /// <summary>
        /// Clears the lists rather than replacing them, so any caller holding a list reference sees
        /// it empty.
        /// </summary>
        public void Close()
        {
            if (!Valid)
                return;
            Inputs.Clear();
            Auxs.Clear();
            All.Clear();
            Targets.Clear();
            Security = null;
            Mgr = null;
            Valid = false;
            if(ScaleSection != null)
            {
                ScaleSection.Dispose();
                ScaleSection = null;
            }
        }
        
        /// <summary>
        /// Matches on FullName, the untranslated "Board Name" form joined by a space. Returns the
        /// Board of the first match, or null if no target matches, which includes the case where
        /// Create has not run.
        /// </summary>
        public string BoardFromTarget(string targetname)
        {
            var target = Targets.FirstOrDefault(t => t.FullName==targetname);
            if(target != null)  
                return target.Board;
            return null;
        }

        /// <summary>
        /// ObjectInfo wrapps information about one object.
        /// </summary>
        public class ObjectInfo
        {
            public FDExtFace            Face;
            public int                  ObjectIndex;
            public CFDObjectInfo        Info;
            public CFDObjValid		    Valid;
            public string               Board;
            public string               BoardName;
            public string               BoardType;
            public string               Name;
            public string               RegName;
            public string               FullName;
            public string               SlashFullName;
            public string               FriendlyName;
            public string               UniqueName;
            public string               GetError;
                        
            /// <summary>
            /// Reads Face.Mgr and Face.LocaleId, so the face must already hold its manager. The
            /// Board, Name and RegName strings come from the untranslated info. For Board "B1",
            /// Name "In1" and RegName "r", UniqueName is "B1/r", SlashFullName is "B1/In1" and
            /// FullName is "B1 In1".
            /// </summary>
            public ObjectInfo(FDExtFace face, int index)
            {
                Face = face;
                ObjectIndex = index;
                Info = Face.Mgr.get_FDObjectInfoByIndex(index);
                Valid     = (CFDObjValid)Info.m_Valid;
                BoardType = Str(Info.m_BoardType);
                Board     = Str(Info.m_BoardName);
                Name      = Str(Info.m_FDObjName);
                RegName   = Str(Info.m_FDObjRegName);
                UniqueName = Board + "/" + RegName;
                SlashFullName = Board + "/" + Name;
                FullName  = Board + " " + Name;
                // Overwrites Info in place, so from here on the stored Info holds translated
                // names. That is why BoardName can differ from Board, which was read before this
                // call.
                Face.Mgr.TranslateFDObjectInfo(Face.LocaleId, ref Info);
                BoardName = Str(Info.m_BoardName);
                FriendlyName = BoardName + " " + Str(Info.m_FDObjFriendlyName);
            }

            /// <summary>
            /// Asks the manager for the object at the same index as a video preview source.
            /// GetError is cleared first so that a stale message from an earlier call does not
            /// remain. The result is returned even when an error was recorded.
            /// </summary>
            public object GetPreview()
            {
                GetError = null;
                var result = Face.Mgr.get_FDObjectByIndex(ObjectIndex, CFDObjType.FDObjType_VideoPreviewSrc);
                if (Face.Mgr.LastError)
                    GetError = Face.Mgr.ErrorReport(false);
                return result;
            }

            /// <summary>
            /// Same as GetPreview, but asks for the object as an audio aux source.
            /// </summary>
            public object GetAux()
            {
                GetError = null;
                var result = Face.Mgr.get_FDObjectByIndex(ObjectIndex, CFDObjType.FDObjType_AudioAuxSrc);
                if (Face.Mgr.LastError)
                    GetError = Face.Mgr.ErrorReport(false);
                return result;
            }

        }

        public enum Fields
        {
            Undefined = 0,
            TopFirst = 1,
            BottomFirst = 2,
            Progressive = 3            
        }


        /// <summary>
        /// Lngs stays null when the language interface is unavailable or reports zero languages.
        /// </summary>
        public struct LngParams
        {
            public CFDLngSoundFormat LngFormat;
            public string[] Lngs;
        }

        /// <summary>
        /// VideoInput wraps IFDCaptureVideoEx3 interface
        /// </summary>
        public class VideoInput : Com_IFDCaptureVideoEx3
        {
            public ComSubstitute.CBoardSoundParams SoundParams;

            public ComSubstitute.CBoardVideoParams VideoParams;

            public Fields Fields;

            public LngParams LngParams;
            
            public bool IsHD;
            
            

            Com_IFDCaptureState State;
            public  Com_IFDCaptureVideoModeInfoEx VideoMode;
            public string SelectedInput;
            public string DetectedMode;
            public string OriginalMode;

            /// <summary>
            /// Wraps the preview object and copies any error from fetching it into ErrorText before
            /// reading parameters.
            /// </summary>
            public VideoInput(ObjectInfo info) :base(info.GetPreview())
            {
                if(info.GetError != null)
                    ErrorText = info.GetError;

                FDGetSoundParams(out SoundParams);
                FDGetVideoParams(out VideoParams);

                // Compares the field timer shifts. A lower shift smaller than the upper one means
                // the bottom field comes first, a larger one means the top field comes first, and
                // equal shifts mean progressive.
                int compare = VideoParams.m_LowerFieldTimerShift.CompareTo(VideoParams.m_UpperFieldTimerShift);
                if (compare < 0)
                    Fields = Fields.BottomFirst;
                else if (compare > 0)
                    Fields = Fields.TopFirst;
                else
                    Fields = Fields.Progressive;
                // A height of 720 or 1080 counts as HD, while 576 or less does not.
                IsHD = VideoParams.m_DY > 576;

                State = new Com_IFDCaptureState(ComObject);
                VideoMode = new Com_IFDCaptureVideoModeInfoEx(ComObject);
                // Loads the mode info once here, so ModeInfo has data even before GetVideoMode
                // refreshes it.
                VideoMode.GetVideoModeInfoEx();

                // The language interface is optional. Error tracing is off so that its absence is
                // not reported, and an early return leaves LngParams at its default values.
                Com_IFDCaptureLng lng = new Com_IFDCaptureLng(ComObject) {TraceErrors = false };
                if (!lng.Valid)
                    return;
                lng.GetLngSoundFormat(out LngParams.LngFormat);
                int count=0;
                lng.GetLngsCount(out count);
                if (count==0)
                    return;
                LngParams.Lngs = new string[count];
                for (int i=0; i<count; i++)
                {
                    string str;
                    lng.GetLngName(i, out str);
                    LngParams.Lngs[i] = str;
                }
            }

            public void GetVideoTime(out long frame, out long time)
            {
                UInt64 f = 0, t=0;
                FDGetVideoTime(out f, out t);
                frame = (long)f;
                time = (long)t;
            }

            /// <summary>
            /// Reads a whole frame at offset 0,0 as BGRA into the buffer, using the size and stride
            /// of pixels. The requested frame number goes in by ref, and the frame actually
            /// delivered comes back in resultframe. Bit 0 of the returned flags is reported as
            /// wss16x9.
            /// </summary>
            public void GetVideoFrame(long frame, Pixels pixels, out long resultframe, out bool wss16x9)
            {
                var _frame  = (UInt64)frame;
                UInt64 flags = 0;
                FDReadVideoFrameDataEx( pixels.Ptr, (uint)pixels.BufferSize(), pixels.Stride, 0, 0, pixels.W, pixels.H, ref _frame, out flags, CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA);
                resultframe = (long)_frame;
                wss16x9 = (flags & 1) != 0;
            }

            /// <summary>
            /// Like GetVideoFrame, but reads a single field, chosen by upperfield.
            /// </summary>
            public void GetVideoField(long frame, Pixels pixels, out long resultframe, out bool wss16x9, sbyte upperfield)
            {
                UInt64 _frame = (UInt64)frame;
                UInt64 flags = 0;
                FDReadVideoFieldDataEx(pixels.Ptr, (uint)pixels.BufferSize(), pixels.Stride, 0, 0, pixels.W, pixels.H, ref _frame, out flags, CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA, upperfield);
                resultframe = (long)_frame;
                wss16x9 = (flags & 1) != 0;
            }

            /// <summary>
            /// Preview variant of GetVideoFieldPreview's sibling: it passes no x or y offsets to
            /// the native call.
            /// </summary>
            public void GetVideoFieldPreview(long frame, Pixels pixels, out long resultframe, out bool wss16x9, sbyte upperfield)
            {
                UInt64 _frame = (UInt64)frame;
                UInt64 flags = 0;
                FDReadVideoFieldPreview(pixels.Ptr, (uint)pixels.BufferSize(), pixels.Stride, pixels.W, pixels.H, ref _frame, out flags, CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA, upperfield);
                resultframe = (long)_frame;
                wss16x9 = (flags & 1) != 0;
            }

            /// <summary>
            /// Pins levels so the native call can fill up to levels.Length values. For an empty
            /// array, fixed yields a null pointer with a length of 0.
            /// </summary>
            public unsafe  void GetSoundLevels(double[] levels, out long pFrameNumber)
            {
                UInt64 f = 0;
                fixed(Double* p = levels)
                    GetSoundLevels((IntPtr)p, (uint)levels.Length, out f, uint.MaxValue);
                pFrameNumber = (long)f;
            }

            /// <summary>
            /// If the state interface is unavailable, it reports both signal and data as present
            /// and returns false. Otherwise it converts the nonzero ints to bools, discards the
            /// frame and ready values, and returns false only if the call set LastError.
            /// </summary>
            public bool GetInputState(out bool signal, out bool data)
            {
                if (!State.Valid)
                {
                    signal = true;
                    data = true;
                    return false;
                }
                int _signal, _data, _data_ready;
                double frame;

                State.GetInputState(out _signal, out _data, out frame, out _data_ready);
                signal = _signal != 0;
                data = _data != 0;
                return !State.LastError;
            }

            /// <summary>
            /// The outputs are first reset to neutral values (match true, scales 1, strings null),
            /// and these are what every early return leaves. When the detected mode does not match
            /// the configured one, dx and dy are the detected size divided by the configured size;
            /// for example, 1920 detected over 720 configured gives dx ≈ 2.667.
            /// </summary>
            public bool GetVideoMode(out bool match, out double dx, out double dy, out string format)
            {
                format = null;
                SelectedInput = (string)(DetectedMode = OriginalMode = null);
                match = true;
                dx = dy = 1;
                if(!VideoMode.Valid)
                    return false;
                VideoMode.GetVideoModeInfoEx();
                if(VideoMode.LastError)
                    return false;
                SelectedInput = Str(VideoMode.InfoEx.m_SelectedInputName);
                DetectedMode  = Str(VideoMode.InfoEx.m_DetectedInfo.m_VideoModeDescription);
                OriginalMode  = Str(VideoMode.InfoEx.m_OriginalInfo.m_VideoModeDescription);
                match = VideoMode.InfoEx.m_IsConfigFormatMatch != 0;
                format = DetectedMode;
                if (!match)
                {
                    try {dx = (double)VideoMode.InfoEx.m_DetectedInfo.m_DX / (double)VideoParams.m_DX;   } catch { dx = 1; }
                    try {dy = (double)VideoMode.InfoEx.m_DetectedInfo.m_DY / (double)VideoParams.m_DY;   } catch {dy = 1;}
                }
                return true;
            }

            /// <summary>
            /// Lists each field of info with its name, in the order shown, one per line, ending
            /// with the description decoded by Str.
            /// </summary>
            public string PartModeInfo(ref CCaptureVideoModeInfoEx_I info)
            {
                return
                    SM.New +
                    "m_IsVideoModeDetected" - info.m_IsVideoModeDetected + SM.NL +
                    "m_VideoMode" - info.m_VideoMode + SM.NL +
                    "m_DX" - info.m_DX + SM.NL +
                    "m_DY" - info.m_DY + SM.NL +
                    "m_IsProgressive" - info.m_IsProgressive + SM.NL +
                    "m_VBIGeomMode" - info.m_VBIGeomMode + SM.NL +
                    "m_FrameRateUp" - info.m_FrameRateUp + SM.NL +
                    "m_FrameRateDown" - info.m_FrameRateDown + SM.NL +
                    "m_AspectRatioH" - info.m_AspectRatioH + SM.NL +
                    "m_AspectRatioV" - info.m_AspectRatioV + SM.NL +
                    "m_VideoModeDescription" - Str(info.m_VideoModeDescription);
            }

            /// <summary>
            /// Shows the detected block and then the original block, taken from the most recent
            /// refresh of VideoMode.
            /// </summary>
            public string ModeInfo()
            {
                return 
                    SM.New + "Detected\n" +
                    PartModeInfo(ref VideoMode.InfoEx.m_DetectedInfo) +
                    "\nOriginal\n" + PartModeInfo(ref VideoMode.InfoEx.m_OriginalInfo);
            }
            /// <summary>
            /// Always previews the upper field, since upperfield is passed as 1.
            /// </summary>
            public void GetPreview(long frame, Pixels pixels, out long resultframe, out bool wss16x9)
            {
                GetVideoFieldPreview(frame, pixels, out resultframe, out wss16x9, 1);
            }
        }

        /// <summary>
        /// Aux wraps IFDCaptureAudio interface from preview object.
        /// </summary>
        public class Aux : Com_IFDCaptureAudio
        {
            /// <summary>
            /// SoundParams contains sound parameters from ComSubstitute.CBoardSoundParams structure.
            /// </summary>
            public ComSubstitute.CBoardSoundParams SoundParams;

            /// <summary>
            /// Wraps the object fetched as an audio aux source and copies any fetch error into
            /// ErrorText before reading the sound parameters.
            /// </summary>
            public Aux(ObjectInfo info) :base(info.GetAux())
            {
                if(info.GetError != null)
                    ErrorText = info.GetError;
                FDGetSoundParams(out SoundParams);
            }
            public void GetVideoTime(out long frame, out long time)
            {
                UInt64 f = 0, t=0;
                FDGetVideoTime(out f, out t);
                frame = (long)f;
                time = (long)t;
            }

            /// <summary>
            /// Pins levels for the native call. An empty array gives a null pointer with a length
            /// of 0.
            /// </summary>
            public unsafe  void GetSoundLevels(double[] levels, out long pFrameNumber)
            {
                UInt64 f = 0;
                fixed(Double* p = levels)
                    GetSoundLevels((IntPtr)p, (uint)levels.Length, out f, uint.MaxValue);
                pFrameNumber = (long)f;
            }
        }
    }
}
