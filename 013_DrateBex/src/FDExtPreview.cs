/*
 * Wraps capture inputs and auxiliary audio sources from FDExtFace as shared preview entries that
 * many UI views can subscribe to. FDExtPreview.Instance builds one EntryInput or EntryAux per
 * device object in Create, then a 5 ms DispatcherTimer calls each entry's Tick. Tick polls the
 * device and pushes changed signal state, image source, aspect ratio, audio levels and
 * format-match state to every registered IPreview. Views such as ImageLevelsPreview and AuxPreview
 * call Create, look an entry up by name, register with AddUse and leave with RemoveUse, and the
 * last view leaving closes the entry's video bitmap. The static helpers build the translatable
 * description lines, and PreviewBind pairs a video view and an audio view over one control.
 */
using Common;
using EvveVex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DrateBex
{
    public class FDExtPreview
    {
        /// <summary>
        /// Format strings for the description lines; the placeholders are filled by VideoInfo,
        /// AudioInfo, LngInfo and FieldsInfo below.
        /// </summary>
        public static TransString VFormat = (TransString)"#Video {0}x{1}, {2} fps";
        public static TransString AFormat = (TransString)"#Audio {0} Hz, {1} stereo channels";
        public static TransString LFormat = (TransString)"#Languages {0}";
        public static TransString FFormat = (TransString)"#Fields order: {0}";
        public static TransString MProgressive = (TransString)"#progressive (none)";
        public static TransString MUpperFirst = (TransString)"#upper field first";
        public static TransString MLowerFirst = (TransString)"#lower field first";
        public static TransString mNoLicense = (TransString)"#NO LICENSE";
        public static TransString mDisabled = (TransString)"#DISABLED";
        public static TransString mNoSignal = (TransString)"#NO SIGNAL";
        public static TransString mNoVideo = (TransString)"#NO VIDEO";
        public static TransString mNoDevice = (TransString)"#NO DEVICE";
        public static TransString mNoMatch = (TransString)"#Signal format not match device";

        /// <summary>
        /// Signal states in the order GetSignal tests them: licence and disabled state from the
        /// device info come first, then missing signal, then missing video data, then a format
        /// mismatch.
        /// </summary>
        public enum SignalEnum
        {
            Ok,
            Disabled,
            NoSignal,
            NoVideo,
            NoLicense,
            NoMatch,
        }
        /// <summary>
        /// Maps a state to overlay text; for NoMatch and for Ok the caller's format string is shown
        /// as is, so an Ok signal displays the detected format rather than a fixed message.
        /// </summary>
        public static TransString SignalInfo(SignalEnum signal, string format)
        {
            switch (signal)
            {
                case SignalEnum.Disabled: return mDisabled;
                case SignalEnum.NoSignal: return mNoSignal;
                case SignalEnum.NoVideo: return mNoVideo;
                case SignalEnum.NoLicense: return mNoLicense;
                case SignalEnum.NoMatch: return format;
                default: return format;
            }
        }

        public static TransString VideoInfo(int w, int h, double fps)
        {
            return VFormat.Format(w, h, fps.ToFixed(-2));
        }

        /// <summary>
        /// Returns null for any field value other than the three handled here, which FieldsInfo
        /// then passes into the format.
        /// </summary>
        public static TransString FieldsString(FDExtFace.Fields fields)
        {
            switch (fields)
            {
                case FDExtFace.Fields.Progressive: return MProgressive;
                case FDExtFace.Fields.BottomFirst: return MLowerFirst;
                case FDExtFace.Fields.TopFirst: return MUpperFirst;
                default: return null;
            }
        }

        /// <summary>
        /// Progressive video yields TransString.None, so no field-order line appears for it.
        /// </summary>
        public static TransString FieldsInfo(FDExtFace.Fields fields)
        {
            if (fields == FDExtFace.Fields.Progressive)
            {
                return TransString.None;
            }
            return FFormat.Format(FieldsString(fields));
        }

        /// <summary>
        /// Builds the video line and adds the field-order line on a new line only for interlaced
        /// sources.
        /// </summary>
        public static TransString VideoInfo(int w, int h, double fps, FDExtFace.Fields fields)
        {
            var t = TSM.New + VideoInfo(w, h, fps);
            if (fields != FDExtFace.Fields.Progressive)
            {
                t = t + TSM.NL + FieldsInfo(fields);
            }

            return t;
        }

        public static TransString AudioInfo(int hz, int chs)
        {
            return AFormat.Format(hz, chs);
        }

        /// <summary>
        /// Returns null for a null or empty array, so callers can skip the language line entirely.
        /// </summary>
        public static TransString LngInfo(string[] lngs)
        {
            if (lngs == null || lngs.Length == 0)
            {
                return null;
            }

            return LFormat.Format(string.Join(", ", lngs));
        }

        /// <summary>
        /// An hz of zero leaves out the audio line, and the language line is added only when
        /// languages exist, so either or both parts may be absent.
        /// </summary>
        public static TransString AudioInfo(int hz, int chs, string[] lngs)
        {
            var t = TSM.New;
            if (hz != 0)
            {
                t += AudioInfo(hz, chs);
            }

            if (lngs != null && lngs.Length != 0)
            {
                t = t + TSM.NL + LngInfo(lngs);
            }

            return t;
        }

        /// <summary>
        /// Combines the video, field-order, audio and language lines in that order, with each
        /// optional line skipped by the same tests as the smaller builders.
        /// </summary>
        public static TransString InputInfo(int w, int h, double fps, FDExtFace.Fields fields, int hz, int chs, string[] lngs)
        {
            var t = TSM.New + VideoInfo(w, h, fps);
            if (fields != FDExtFace.Fields.Progressive)
            {
                t = t + TSM.NL + FieldsInfo(fields);
            }

            if (hz != 0)
            {
                t = t + TSM.NL + AudioInfo(hz, chs);
            }

            if (lngs != null && lngs.Length != 0)
            {
                t = t + TSM.NL + LngInfo(lngs);
            }

            return t;
        }

        /// <summary>
        /// Shared instance used by all views; Create and Close on it control whether the entry
        /// lists are populated and the timer runs.
        /// </summary>
        public static readonly FDExtPreview Instance = new FDExtPreview();

        public List<EntryAux> Auxs;
        public List<EntryInput> Inputs;
        /// <summary>
        /// Drives all polling; it ticks on the dispatcher of the thread that constructs the
        /// instance, so every entry and view update runs there.
        /// </summary>
        public DispatcherTimer Timer;
        /// <summary>
        /// True between a successful Create and the next Close; guards both against repeated calls.
        /// </summary>
        public bool Valid;

        public FDExtPreview()
        {
            Auxs = new List<EntryAux>();
            Inputs = new List<EntryInput>();

            Timer = new DispatcherTimer();
            Timer.Tick += Timer_Tick;
            // A 5 ms interval; each Tick returns early unless something is subscribed and the
            // device frame counter has moved, so most ticks do little work.
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 5);
        }

        /// <summary>
        /// Receiver for state pushed by an Entry; AddUse calls every member once at registration,
        /// and the Changed methods call them again whenever state moves.
        /// </summary>
        public interface IPreview
        {
            void SetSignal(SignalEnum signal, string format);
            void SetSource(ImageSource source);
            void SetRatio(int capturewidth, int captureheight, int proportionalwidth);
            void SetLevels(double[] levels);
            void SetMatch(bool match, double dx, double dy);
        }

        /// <summary>
        /// Holds the last polled state of one device object together with the views subscribed to
        /// it, and broadcasts each kind of state through its own Changed method.
        /// </summary>
        public class Entry
        {
            public FDExtFace.ObjectInfo Info;

            public TransString TextInfo;

            /// <summary>
            /// Subscribed views; when it becomes empty through RemoveUse the entry closes.
            /// </summary>
            public List<IPreview> Used;

            /// <summary>
            /// Frame counter seen on the previous Tick, compared with Frame so that work is done
            /// only once per new device frame.
            /// </summary>
            public long LastFrame;

            public long Frame;

            public long FrameFileTime;

            public double[] Levels;

            public ImageSource ImageSource;

            public int PreviewWidth;

            public int PreviewHeight;

            public bool NoSignal;

            public bool NoData;

            protected int CaptureWidth;

            protected int CaptureHeight;

            public bool NoMatch;

            /// <summary>
            /// When set, the next mode poll in EntryInput.Tick broadcasts match and signal state
            /// even if nothing changed; AddUse sets it so a new view gets fresh values.
            /// </summary>
            public bool NoMatchQuery;

            protected double NoMatchX;
            protected double NoMatchY;

            public string SignalFormat;

            public Entry(FDExtFace.ObjectInfo info)
            {
                Info = info;
                Used = new List<IPreview>();
            }

            public virtual void Close()
            { 
            }

            /// <summary>
            /// Device validity outranks the polled flags: a disabled or unlicensed object reports
            /// that state even while NoSignal or NoData is also set.
            /// </summary>
            private SignalEnum GetSignal()
            {
                switch (Info.Valid)
                {
                    case FDExtSrvdLib.CFDObjValid.FDObjValid_NoLicense: return SignalEnum.NoLicense;
                    case FDExtSrvdLib.CFDObjValid.FDObjValid_Disabled: return SignalEnum.Disabled;
                }
                if (NoSignal)
                {
                    return SignalEnum.NoSignal;
                }
                if (NoData)
                {
                    return SignalEnum.NoVideo;
                }
                if (NoMatch)
                {
                    return SignalEnum.NoMatch;
                }
                return SignalEnum.Ok;
            }

            /// <summary>
            /// Skips the call while any size is below 2, which avoids a zero divisor in the view's
            /// scale and leaves the view's previous transform in place.
            /// </summary>
            private void SetRatio(IPreview obj)
            {
                if (CaptureWidth < 2 || CaptureHeight < 2 || PreviewWidth < 2)
                {
                    return;
                }

                obj.SetRatio(CaptureWidth, CaptureHeight, PreviewWidth);
            }
            /// <summary>
            /// Pushes the entry's current state to the new view at once, so it does not wait for
            /// the next change to show anything.
            /// </summary>
            public void AddUse(IPreview use)
            {
                Used.Include(use);
                use.SetSignal(GetSignal(), SignalFormat);
                use.SetSource(ImageSource);
                SetRatio(use);
                use.SetLevels(Levels);
                use.SetMatch(!NoMatch, NoMatchX, NoMatchY);
                NoMatchQuery = true;
            }

            /// <summary>
            /// Detaches the image from the view before unregistering it; after the last view
            /// leaves, Close runs, which for an input releases its bitmap.
            /// </summary>
            public void RemoveUse(IPreview obj)
            {
                obj.SetSource(null);
                Used.Remove(obj);
                if (Used.Count == 0)
                {
                    Close();
                }
            }

            public void SignalChanged()
            {
                var signal = GetSignal();
                foreach (var it in Used)
                {
                    it.SetSignal(signal, SignalFormat);
                }
            }

            public void SourceChanged()
            {
                foreach (var it in Used)
                {
                    it.SetSource(ImageSource);
                }
            }

            public void RatioChanged()
            {
                foreach (var it in Used)
                {
                    SetRatio(it);
                }
            }
            public void LevelsChanged()
            {
                foreach (var it in Used)
                {
                    it.SetLevels(Levels);
                }
            }
            public void MatchChanged()
            {
                foreach (var it in Used)
                {
                    it.SetMatch(!NoMatch, NoMatchX, NoMatchY);
                }
            }
        }

        /// <summary>
        /// Audio-only device entry: it reports levels but never an image or ratio.
        /// </summary>
        public class EntryAux : Entry
        {
            public FDExtFace.Aux Aux;
            /// <summary>
            /// An invalid aux keeps its error text as TextInfo and leaves Levels null.
            /// </summary>
            public EntryAux(FDExtFace.ObjectInfo info) : base(info)
            {
                Aux = new FDExtFace.Aux(Info);
                if (!Aux.Valid)
                {
                    TextInfo = Aux.ErrorText;
                    return;
                }

                // Channels are halved to count stereo pairs, so eight device channels are
                // described as four stereo channels, while Levels keeps one slot per device
                // channel.
                TextInfo = AudioInfo(Aux.SoundParams.m_SampleRate, Aux.SoundParams.m_Channels / 2);

                Levels = new double[Aux.SoundParams.m_Channels];
            }

            /// <summary>
            /// Levels are read only when the device frame counter has advanced, and only when some
            /// view is subscribed.
            /// </summary>
            public void Tick()
            {
                if (Used.Count == 0)
                {
                    return;
                }

                Aux.GetVideoTime(out Frame, out FrameFileTime);

                if (Frame == LastFrame)
                {
                    return;
                }

                LastFrame = Frame;

                long avframe;

                Aux.GetSoundLevels(Levels, out avframe);

                LevelsChanged();
            }
        }
        /// <summary>
        /// Video input entry: owns the bitmap that receives preview frames and works out the
        /// capture and display sizes.
        /// </summary>
        public class EntryInput : Entry
        {
            public FDExtFace.VideoInput Input;

            /// <summary>
            /// Created by OpenVideo and disposed by CloseVideo; while null, Tick grabs no frames
            /// and views show ErrorImage.
            /// </summary>
            public InteropBitmapSection Bitmap;

            /// <summary>
            /// Device frame number of the last grabbed preview, compared with Frame plus Skip to
            /// throttle grabbing.
            /// </summary>
            public long VideoFrame;

            /// <summary>
            /// Number of new frames to pass over between grabs; zero grabs on every new frame.
            /// </summary>
            public int Skip;

            public EntryInput(FDExtFace.ObjectInfo info) : base(info)
            {
                // Placeholder image shown until OpenVideo creates a bitmap, and again after
                // CloseVideo.
                ImageSource = ErrorImage.Instance;

                Input = new FDExtFace.VideoInput(Info);
                // An invalid input keeps its error text and leaves capture sizes and Levels unset,
                // and OpenVideo then refuses to create a bitmap.
                if (!Input.Valid)
                {
                    TextInfo = Input.ErrorText;
                    return;
                }

                TextInfo = InputInfo(Input.VideoParams.m_DX, Input.VideoParams.m_DY, Input.VideoParams.m_FrameRate, Input.Fields,
                                     Input.SoundParams.m_SampleRate, Input.SoundParams.m_Channels / 2, Input.LngParams.Lngs);

                bool is8(int x)
                {
                    return (x & 0x7) == 0;
                }

                // Capture height is half the source height; HD sources are halved in width too,
                // then both are halved while the height exceeds 288 and both stay multiples of 8.
                // For 1280x720 that gives 640x360, then 320x180; for 1920x1080 it gives 960x540
                // and stops because 540 is not a multiple of 8.
                CaptureWidth = Input.VideoParams.m_DX;
                CaptureHeight = Input.VideoParams.m_DY / 2;
                if (Input.IsHD)
                {
                    CaptureWidth /= 2;
                    while (CaptureHeight > 288 && is8(CaptureWidth) && is8(CaptureHeight))
                    {
                        CaptureWidth /= 2;
                        CaptureHeight /= 2;
                    }
                }

                // The display width comes from the height and a nominal aspect, with integer
                // division: 180 rows give 320 for HD, and a 720x576 source gives 288 rows and a
                // width of 384.
                PreviewHeight = CaptureHeight;
                PreviewWidth = Input.IsHD ? PreviewHeight * 16 / 9 : PreviewHeight * 4 / 3;

                Levels = new double[Input.SoundParams.m_Channels];
            }

            /// <summary>
            /// Returns true at once if a bitmap already exists, false for an invalid input.
            /// Resetting ModeCount makes the next frame-advancing Tick poll the video mode straight
            /// away.
            /// </summary>
            public bool OpenVideo()
            {
                if (Bitmap != null)
                {
                    return true;
                }

                if (!Input.Valid)
                {
                    return false;
                }

                Bitmap = new InteropBitmapSection(CaptureWidth, CaptureHeight);
                ImageSource = Bitmap.IBitmap;
                SourceChanged();
                ModeCount = 0;
                return true;
            }

            /// <summary>
            /// Views are switched to the placeholder, given a scale of 1 by setting PreviewWidth to
            /// CaptureWidth, and cleared of any mismatch mark before the bitmap is disposed. This
            /// affects every view sharing the entry.
            /// </summary>
            public void CloseVideo()
            {
                if (Bitmap == null)
                { 
                    return;
                }

                ImageSource = ErrorImage.Instance;
                PreviewWidth = CaptureWidth;
                SourceChanged();
                RatioChanged();
                NoMatch = false;
                MatchChanged();
                Bitmap.Dispose();
                Bitmap = null;
            }
            public override void Close()
            {
                CloseVideo();
                base.Close();
            }
            /// <summary>
            /// Cycles 0 to 4 on each frame-advancing Tick; the video mode is polled when it reaches
            /// 1, so once every five new frames.
            /// </summary>
            int ModeCount;

            bool DebugTrace;
            bool DebugImage;
            Random Random = new Random();
            /// <summary>
            /// Per-tick poll for one input. The device flags are inverted into the No flags and
            /// broadcast only when they change, and everything after the frame-counter check runs
            /// once per new device frame.
            /// </summary>
            public unsafe void Tick()
            {
                if (Used.Count == 0)
                {
                    return;
                }

                bool signal, data;
                if (Input.GetInputState(out signal, out data))
                {
                    signal = !signal;
                    data = !data;
                    if (signal != NoSignal || data != NoData)
                    {
                        NoSignal = signal;
                        NoData = data;
                        SignalChanged();
                    }
                }

                Input.GetVideoTime(out Frame, out FrameFileTime);

                if (Frame == LastFrame)
                {
                    return;
                }

                LastFrame = Frame;

                long avframe;

                // Grabs a frame only when more than Skip frames have passed since the last grab:
                // with Skip 2 and VideoFrame 10, frame 13 is the first one grabbed.
                if (Bitmap != null && Frame > VideoFrame + Skip)
                {
                    int prevw = PreviewWidth;
                    bool mode169 = true;

                    Input.GetPreview(Frame, Bitmap.Pixels, out VideoFrame, out mode169);
                    // Debug option that overwrites every pixel of the grabbed frame with one
                    // random value, replacing the device image.
                    if (DebugImage)
                    {
                        var p = Bitmap.Pixels;
                        uint pix = (uint)(Random.Next(0x1000000) - 0x1000000);
                        var ptr = (uint*)(p.Ptr).ToPointer();
                        var cnt = p.W * p.H;
                        for (int i = 0; i < cnt; ++i)
                        {
                            ptr[i] = pix;
                        }
                    }
                    // The width follows the device's 16:9 flag, unless the detected aspect ratio
                    // has both parts positive; a 4:3 ratio on 288 rows then gives 288 * 4 / 3 =
                    // 384.
                    PreviewWidth = mode169 ? PreviewHeight * 16 / 9 : PreviewHeight * 4 / 3;
                    if (Input.VideoMode.Valid)
                    { 
                        var dar = Input.VideoMode.InfoEx.m_DetectedInfo;
                        var ah = dar.m_AspectRatioH;
                        var av = dar.m_AspectRatioV;
                        if (av > 0 && ah > 0)
                        { 
                            PreviewWidth = PreviewHeight * ah / av;
                        }
                    }
                    // The bitmap memory was written in place, so Invalidate is what makes the
                    // shown image refresh.
                    Bitmap.IBitmap.Invalidate();
                    if (DebugTrace)
                    {
                        Common.Trace.WriteLine((string)(Common.SM.New + "Bitmap.Invalidate Frame" - Frame));
                    }
                    // Ratio is broadcast only when the computed width actually changed, not on
                    // every frame.
                    if (prevw != PreviewWidth)
                    {
                        RatioChanged();
                    }
                }

                // Levels are read and broadcast on every new frame, whether or not a picture was
                // grabbed.
                Input.GetSoundLevels(Levels, out avframe);

                LevelsChanged();

                ModeCount = (ModeCount + 1) % 5;
                if (ModeCount == 1)
                {
                    bool valid;
                    double dx, dy;
                    // SignalFormat is overwritten on every poll, but views see it only when
                    // SignalChanged runs.
                    Input.GetVideoMode(out valid, out dx, out dy, out SignalFormat);
                    // Broadcasts when a view asked for it, when validity flipped, or while still
                    // mismatched when either offset moved by more than 0.1 by Distance, which
                    // keeps small jitter from redrawing the mark.
                    if (NoMatchQuery || NoMatch != !valid || (!valid && (NoMatchX.Distance(dx) > 0.1 || NoMatchY.Distance(dy) > 0.1)))
                    {
                        NoMatch = !valid;
                        NoMatchX = dx;
                        NoMatchY = dy;
                        MatchChanged();
                        SignalChanged();
                        NoMatchQuery = false;
                    }
                }
            }
            /// <summary>
            /// Turning tracing on writes one line with the entry's name and its capture and preview
            /// sizes.
            /// </summary>
            public void SetDebugTrace(bool value)
            {
                DebugTrace = value;
                if (value)
                {
                    Common.Trace.WriteLine((string)(Common.SM.New + "Entry" - Info.SlashFullName - "Capture" - CaptureWidth + 'x' + CaptureHeight - "Preview" - PreviewWidth + 'x' + PreviewHeight));
                }
            }
            public void SetDebugImage(bool value)
            {
                DebugImage = value;
            }
        }

        /// <summary>
        /// Returns true without rebuilding when already valid, and false, leaving the lists empty,
        /// if the device interface cannot be created. Entries are built in the order FDExtFace
        /// lists them.
        /// </summary>
        public bool Create()
        {
            if (Valid)
            {
                return true;
            }

            if (!FDExtFace.Instance.Create())
            {
                return false;
            }

            foreach (var it in FDExtFace.Instance.Auxs)
            {
                Auxs.Add(new EntryAux(it));
            }

            foreach (var it in FDExtFace.Instance.Inputs)
            {
                Inputs.Add(new EntryInput(it));
            }

            Valid = true;

            Timer.Start();
            return true;
        }

        /// <summary>
        /// The timer is stopped before entries are closed and cleared, so no tick runs against
        /// entries being torn down; Valid is then false, so Create can rebuild the lists.
        /// </summary>
        public void Close()
        {
            if (!Valid)
            {
                return;
            }

            Timer.Stop();

            foreach (var it in Auxs)
            {
                it.Close();
            }

            Auxs.Clear();

            foreach (var it in Inputs)
            {
                it.Close();
            }

            Inputs.Clear();

            Valid = false;
        }

        /// <summary>
        /// Auxiliary entries are ticked before inputs; each entry returns early when it has no
        /// views.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            foreach (var it in Auxs)
            {
                it.Tick();
            }

            foreach (var it in Inputs)
            {
                it.Tick();
            }
        }

        /// <summary>
        /// These lookups return the first entry whose name matches, or null if none does.
        /// </summary>
        public EntryInput FindInputFullName(string name)
        {
            return Inputs.FirstOrDefault((t) => { return t.Info.FullName == name; });
        }
        public EntryInput FindInputSlashFullName(string name)
        {
            return Inputs.FirstOrDefault((t) => { return t.Info.SlashFullName == name; });
        }
        public EntryInput FindInputUniqueName(string name)
        {
            return Inputs.FirstOrDefault((t) => { return t.Info.UniqueName == name; });
        }
        /// <summary>
        /// A unique name is tried first, and the slash-separated full name only when no unique name
        /// matched.
        /// </summary>
        public EntryInput FindInputUniqueOrSlashName(string name)
        {
            return FindInputUniqueName(name) ?? FindInputSlashFullName(name);
        }

        public EntryInput FindInput(string board, string name)
        {
            return Inputs.FirstOrDefault((t) => t.Info.Board == board && t.Info.Name == name);
        }

        public EntryAux FindAux(string board, string name)
        {
            return Auxs.FirstOrDefault((t) => t.Info.Board == board && t.Info.Name == name);
        }

        /// <summary>
        /// Strict comparison keeps the earliest entry among ties; returns null when there are no
        /// inputs.
        /// </summary>
        public EntryInput FindLeastUsedInput()
        {
            EntryInput min = null;

            foreach (var it in Inputs)
            {
                if (min == null || min.Used.Count > it.Used.Count)
                {
                    min = it;
                }
            }

            return min;
        }

        /// <summary>
        /// Applies the same frame skip to every input, overriding any rate set by a single view.
        /// </summary>
        public void SetSkip(int skip)
        {
            foreach (var it in Inputs)
            {
                it.Skip = skip;
            }
        }

        public static TransString NotSet = (TransString)"#Source is not set";
        public static TransString NotFound = (TransString)"#Source name not found";

        /// <summary>
        /// Reports NotSet for a null name and NotFound for an unknown one; on success error is
        /// TransString.None.
        /// </summary>
        public bool FindInputUniqueName(string name, out EntryInput input, out TransString error)
        {
            input = null;
            error = TransString.None;
            if (name == null)
            {
                error = NotSet;

                return false;
            }

            input = FindInputUniqueName(name);
            if (input == null)
            { 
                error = NotFound;

                return false;
            }

            return true;
        }
        /// <summary>
        /// Opens the input's video bitmap as a side effect. On failure audioinfo stays null and
        /// videoinfo holds the lookup error or the entry's error text.
        /// </summary>
        public bool CheckInputOpened(string name, ref TransString videoinfo, ref TransString audioinfo)
        {
            audioinfo = null;
            if (!FindInputUniqueName(name, out EntryInput input, out videoinfo))
            {
                return false;
            }
            if (!input.OpenVideo())
            {
                videoinfo = input.TextInfo;
                return false;
            }

            // Unlike EntryAux and InputInfo, the channel count is passed here without halving.
            var viopar = input.Input.VideoParams;
            videoinfo = VideoInfo(viopar.m_DX, viopar.m_DY, viopar.m_FrameRate, input.Input.Fields);

            var soupar = input.Input.SoundParams;
            audioinfo = AudioInfo(soupar.m_SampleRate, soupar.m_Channels, input.Input.LngParams.Lngs);

            return true;
        }

        /// <summary>
        /// Same result as CheckInputOpened but only checks validity, without creating a bitmap.
        /// </summary>
        public bool CheckInputValid(string name, ref TransString videoinfo, ref TransString audioinfo)
        {
            audioinfo = null;
            if (!FindInputUniqueName(name, out EntryInput input, out videoinfo))
            {
                return false;
            }
            if (!input.Input.Valid)
            {
                videoinfo = input.TextInfo;
                return false;
            }

            var viopar = input.Input.VideoParams;
            videoinfo = VideoInfo(viopar.m_DX, viopar.m_DY, viopar.m_FrameRate, input.Input.Fields);

            var soupar = input.Input.SoundParams;
            audioinfo = AudioInfo(soupar.m_SampleRate, soupar.m_Channels, input.Input.LngParams.Lngs);

            return true;
        }
    }
    /// <summary>
    /// View for an auxiliary audio source that reacts only to level updates; the other IPreview
    /// members do nothing.
    /// </summary>
    public class AuxPreview : FDExtPreview.IPreview
    {
        public FDExtPreview.Entry Entry;

        /// <summary>
        /// Must be assigned before Connect, because AddUse pushes levels to it straight away and
        /// SetLevels has no null check.
        /// </summary>
        public SoundIndicatorBars Bars;

        public TransString Info;
        /// <summary>
        /// Drops any earlier entry, makes sure the preview is created, then registers with the
        /// matching aux; Info holds the friendly name and description, or the no-device text with
        /// the searched board and name.
        /// </summary>
        public void Connect(string board, string reg)
        {
            Disconnect();
            FDExtPreview.Instance.Create();
            Entry = FDExtPreview.Instance.FindAux(board, reg);
            if (Entry != null)
            {
                Entry.AddUse(this);
                Info = TSM.New + Entry.Info.FriendlyName + TSM.NL + Entry.TextInfo;
            }
            else
            {
                Info = TSM.New + FDExtPreview.mNoDevice + TSM.NL + board - reg;
            }
        }

        public void Disconnect()
        {
            if (Entry == null)
            {
                return;
            }

            Entry.RemoveUse(this);
            Entry = null;
        }

        public void SetSignal(FDExtPreview.SignalEnum signal, string format)
        { 
        }
        public void SetSource(ImageSource source)
        { 
        }
        public void SetRatio(int capturewidth, int captureheight, int proportionalwidth)
        { 
        }
        public void SetLevels(double[] levels)
        {
            Bars.SetLevels(levels);
        }

        public void SetMatch(bool match, double dx, double dy)
        {
        }
    }
    /// <summary>
    /// View for a video input that drives optional image, presenter, signal label, level bars and
    /// mismatch rectangle controls; each setter skips the controls left null.
    /// </summary>
    public class ImageLevelsPreview : FDExtPreview.IPreview
    {
        public FDExtPreview.EntryInput Entry;

        public SoundIndicatorBars Bars;
        public Image Image;
        public ImagePresenter Presenter;
        public Label Signal;
        public LeftTopRectangle NoMatchRectangle;

        /// <summary>
        /// When set, an unlicensed input is shown as Ok.
        /// </summary>
        public bool NoLicenseIsOk;
        /// <summary>
        /// When set, the signal label is hidden while the state is Ok.
        /// </summary>
        public bool OkNotVisible;

        public event Action MatchChanged;

        public void Connect(string board, string name)
        {
            FDExtPreview.Instance.Create();
            Connect(FDExtPreview.Instance.FindInput(board, name), (string)(Common.SM.New + board - name));
        }

        public void ConnectUniqueOrSlash(string ushname)
        {
            FDExtPreview.Instance.Create();
            Connect(FDExtPreview.Instance.FindInputUniqueOrSlashName(ushname), ushname);
        }

        public void ConnectUnique(string unique)
        {
            FDExtPreview.Instance.Create();
            Connect(FDExtPreview.Instance.FindInputUniqueName(unique), unique);
        }

        public TransString Info;
        /// <summary>
        /// Connecting to the entry already held, including null to null, does nothing and leaves
        /// Info unchanged. Video is opened only when an image or presenter exists to show it, so a
        /// levels-only view never allocates a bitmap.
        /// </summary>
        private void Connect(FDExtPreview.EntryInput entry, string search)
        {
            if (ReferenceEquals(Entry, entry))
            {
                return;
            }

            Disconnect();
            Entry = entry;
            if (Entry != null)
            {
                Entry.AddUse(this);
                if (Image != null || Presenter != null)
                { 
                    Entry.OpenVideo();
                }
                Info = TSM.New + Entry.Info.FriendlyName + TSM.NL + Entry.TextInfo;
            }
            else
            {
                Info = TSM.New + FDExtPreview.mNoDevice + TSM.NL + search;
            }
        }

        public void Disconnect()
        {
            if (Entry == null)
            {
                return;
            }

            Entry.RemoveUse(this);
            Entry = null;
        }

        /// <summary>
        /// Rate 0 closes the entry's video for every view that shares it; otherwise Skip becomes
        /// rate - 1, so rate 1 shows every new frame and rate 3 every third. Source and signal are
        /// then pushed again.
        /// </summary>
        public void SetRate(int rate)
        {
            if (Entry == null)
            {
                return;
            }

            if (rate == 0)
            {
                Entry.CloseVideo();
            }
            else
            {
                Entry.OpenVideo();
                Entry.Skip = rate - 1;
                Entry.SourceChanged();
                Entry.SignalChanged();
            }
        }

        static Brush SignalBackground = new SolidColorBrush(Color.FromArgb(200, 100, 100, 100)).Freezed();

        /// <summary>
        /// Colours by state: lime for Ok, orange for no signal, yellow for no video and for a
        /// mismatch, silver for disabled or unlicensed.
        /// </summary>
        public void SetSignal(FDExtPreview.SignalEnum signal, string format)
        {
            if (Signal == null)
            {
                return;
            }

            if (NoLicenseIsOk && signal == FDExtPreview.SignalEnum.NoLicense)
            {
                signal = FDExtPreview.SignalEnum.Ok;
            }
            Signal.Visibility = signal == FDExtPreview.SignalEnum.Ok && OkNotVisible ? Visibility.Hidden : Visibility.Visible;
            Signal.Background = SignalBackground;
            Signal.Foreground = signal == FDExtPreview.SignalEnum.Ok ? Brushes.Lime : signal == FDExtPreview.SignalEnum.NoSignal ? Brushes.Orange : signal == FDExtPreview.SignalEnum.NoVideo ? Brushes.Yellow : signal == FDExtPreview.SignalEnum.NoMatch ? Brushes.Yellow : Brushes.Silver;
            Signal.Trans().Text = FDExtPreview.SignalInfo(signal, format);
            Signal.SetImageContent(null);
        }

        public void SetLevels(double[] levels)
        {
            if (Bars == null)
            {
                return;
            }
            Bars.SetLevels(levels);
        }

        /// <summary>
        /// The horizontal factor stretches capture width to display width, so 384 over 720 gives
        /// about 0.53, and the -1 vertical factor mirrors the image top to bottom.
        /// </summary>
        public void SetRatio(int capturewidth, int captureheight, int proportionalwidth)
        {
            var scale = new ScaleTransform((double)proportionalwidth / capturewidth, -1);
            if (Image != null)
            {
                Image.LayoutTransform = scale;
            }

            if (Presenter != null)
            {
                Presenter.LayoutTransform = scale;
            }
        }
        public void SetSource(ImageSource source)
        {
            if (Image != null)
            {
                Image.Source = source;
            }

            if (Presenter != null)
            {
                Presenter.Content = source;
            }
        }

        /// <summary>
        /// MatchChanged is raised only when a mismatch rectangle is attached.
        /// </summary>
        public void SetMatch(bool match, double dx, double dy)
        {
            if (NoMatchRectangle == null)
            {
                return;
            }
            NoMatchRectangle.SetMatch(match, dx, dy);
            if (MatchChanged != null)
            {
                MatchChanged();
            }
        }

        bool DebugTrace;
        /// <summary>
        /// Expects a connected entry, since the call is forwarded to Entry without a null check.
        /// </summary>
        public void SetDebugTrace(bool value)
        {
            DebugTrace = value;
            if (value && Image != null)
            {
                Common.Trace.WriteLine((string)(Common.SM.New + "Image control" - "MeasureValid:" + Image.IsMeasureValid - "ArrangeValid:" + Image.IsArrangeValid));
            }
            Entry.SetDebugTrace(value);
        }

        bool DebugImage;

        /// <summary>
        /// Also expects a connected entry; the debug fill happens in the entry and so affects every
        /// view sharing it.
        /// </summary>
        public void SetDebugImage(bool value)
        {
            DebugImage = value;
            Entry.SetDebugImage(value);
        }
    }

    /// <summary>
    /// Pairs two views over one control: Video feeds the image, overlay label and mismatch
    /// rectangle, while Audio feeds only the level bars, so it never opens video.
    /// </summary>
    public class PreviewBind
    {
        static TransString mAudio = (TransString)"#Audio";

        public PreviewWithSoundIndicator Preview;

        public ImageLevelsPreview Video;
        public ImageLevelsPreview Audio;

        public PreviewBind(PreviewWithSoundIndicator preview)
        {
            Preview = preview;

            Video = new ImageLevelsPreview() { Image = Preview.Image, Signal = Preview.Overlay, NoMatchRectangle = Preview.NoMatchRectangle };
            Audio = new ImageLevelsPreview() { Bars = Preview.Indicator.Bars };
        }
        /// <summary>
        /// An empty audio name makes the audio view follow the video source, and the tooltip then
        /// omits the separate Audio section.
        /// </summary>
        public void Connect(string video, string audio)
        {
            bool noaudio = audio.IsEmpty();
            Video.ConnectUnique(video);
            Audio.ConnectUnique(noaudio ? video : audio);
            var t = TSM.New + Video.Info;
            if (!noaudio)
            {
                t = t + mAudio - Audio.Info;
            }

            Preview.Image.Trans().ToolTip = t;

            // The empty catch leaves ImageRatio unchanged when no video entry was found.
            try
            {
                Preview.ImageRatio = (double)Video.Entry.PreviewWidth / Video.Entry.PreviewHeight;
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Disconnecting both views can close their entries if no other view still uses them.
        /// </summary>
        public void Close()
        {
            Video.Disconnect();
            Audio.Disconnect();
        }
    }
}
