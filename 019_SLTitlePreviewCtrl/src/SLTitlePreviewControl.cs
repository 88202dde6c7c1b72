/*
 * Shows a live preview of frames produced by a COM title-rendering engine, with optional audio.
 * InitTarget checks the frame size and rate, creates a DirectSound buffer and the engine target,
 * and fills a pool of ImageHolder pixel buffers; setting Running to true posts Start, which picks
 * a clock and starts a multimedia timer. Each tick first paints the image whose shot is due now,
 * then asks the engine to render shots up to the current time. The engine calls back through
 * SLTitleRenderWrapper into PutBuffer, which scales pixels into a pooled holder and queues it, and
 * into PutSoundBuffers, which writes audio into a looping ring buffer. The image queues are
 * guarded by ImagesFifo.SyncRoot, the sound fields by _soundBufferSync, and the engine reference
 * by _titleEngineSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

using PrivaDor.DirectSound;
using SLTitlePreviewCtrl.PerfCounters;
using SLTitlePreviewCtrl.Win32;

namespace SLTitlePreviewCtrl
{
    /// <summary>
    /// Interface for Titling Dialog
    /// </summary>
    [
        ClassInterface(ClassInterfaceType.None),
        Guid( "DB60A3EA-AA62-4206-A456-0D524A6256D1" )
    ]
    public class SLTitlePreviewControl 
        : UserControl, ISLTitlePreview
    {
        /// <summary>
        /// Event data for coordinate read-outs: an optional cursor point and an optional rectangle,
        /// each formatted as text by its own property. A part the constructor was not given keeps
        /// the int.MinValue marker, and its properties then return an empty string, so the
        /// parameterless form clears every read-out.
        /// </summary>
        public class CoordChangedEventArgs : EventArgs
        {
            /// <summary>
            /// int.MinValue in every component is the "not set" marker tested by the properties
            /// below; a real coordinate equal to int.MinValue would read as unset.
            /// </summary>
            private System.Drawing.Rectangle _rect = new Rectangle(int.MinValue, int.MinValue, int.MinValue, int.MinValue);
            private System.Drawing.Point _pt = new Point(int.MinValue, int.MinValue);

            public CoordChangedEventArgs(Point pt, Rectangle rect)
            {
                _pt = pt;
                _rect = rect;
            }
            public CoordChangedEventArgs(Rectangle rect)
            {
                _rect = rect;
            }
            public CoordChangedEventArgs(Point pt)
            {
                _pt = pt;
            }
            public CoordChangedEventArgs()
            {
            }

            /// <summary>
            /// Returns "X, Y" only when both coordinates are set; for example a point (10, 20)
            /// gives "10, 20" and the default point gives "".
            /// </summary>
            public string XY
            {
                get 
                {
                    if (_pt.X != int.MinValue &&
                        _pt.Y != int.MinValue)
                    {
                        return (_pt.X.ToString() + ", " + _pt.Y.ToString()); 
                    }
                    else
                    {
                        return ("");
                    }
                }
            }
            public string LeftTop
            {
                get
                {
                    // Whether the rectangle is set is judged by Left alone, so a rectangle with a
                    // real Left prints its Top as it stands.
                    if (_rect.Left != int.MinValue)
                    {
                        return (_rect.Left.ToString() + ", " + _rect.Top.ToString());
                    }
                    else
                    {
                        return ("");
                    }
                }
            }
            public string RightBottom
            {
                get
                {
                    // Here the set/unset test uses Top, while the text itself comes from Right and
                    // Bottom; a rectangle (10, 20, 100, 50) gives "110, 70".
                    if (_rect.Top != int.MinValue)
                    {
                        return (_rect.Right.ToString() + ", " + _rect.Bottom.ToString());
                    }
                    else
                    {
                        return ("");
                    }
                }
            }
            public string WidthHeight
            {
                get
                {
                    // Both Left and Top must be set; a 720 by 576 rectangle prints as "720x576",
                    // with an "x" rather than a comma.
                    if (_rect.Left != int.MinValue &&
                        _rect.Top != int.MinValue)
                    {
                        return (_rect.Width.ToString() + "x" + _rect.Height.ToString());
                    }
                    else
                    {
                        return ("");
                    }
                }
            }
        }; //CoordChangedEventArgs

        /// <summary>
        /// Frame statistics sent with FramesChangedEvent: the shot just painted and the render and
        /// paint skip counters at that moment.
        /// </summary>
        public class FramesChangedArgs : EventArgs
        {
            int _curr;
            int _renderSkip;
            int _paintSkip;
            public FramesChangedArgs(int curr, int renderSkip, int paintSkip)
            {
                _renderSkip = renderSkip;
                _curr = curr;
                _paintSkip = paintSkip;
            }
            public int curr { get { return _curr; } }
            public int RenderSkip { get { return _renderSkip; } }
            public int PaintSkip { get { return _paintSkip; } }

            /// <summary>
            /// A current shot of 0 means "not playing" (Stop sends 0, 0, 0), so no percentage is
            /// computed and no division by zero happens. Otherwise the skip share is relative to
            /// the current shot: curr 100, render 3 and paint 2 give 5 skips and 5 percent, printed
            /// with the culture's default decimal count for "F".
            /// </summary>
            public override string ToString()
            {
                if (curr == 0)
                {
                    return "Ready";
                }
                int allSkips = RenderSkip + PaintSkip;
                return string.Format("Current: {0}, Skipped: {3} (render:{1}, paint:{2} frames. {4}%)", curr, RenderSkip, PaintSkip, allSkips, (((double)allSkips / curr) * 100).ToString("F"));
            }
        }; //FramesChangedArgs

        public delegate void CoordChangedHandle(object sender, CoordChangedEventArgs e);
        public delegate void FramesChangedHandle(object sender, FramesChangedArgs e);
        public delegate void ClearRegionsHandle(object sender, EventArgs e);

        /// <summary>
        /// Owns one unmanaged 32-bit pixel block, allocated with AllocHGlobal and reused across
        /// frames. Holders move between the free queue and the ready queue, and Shot records which
        /// shot the pixels currently belong to. The block holds DX by (DY + ExtraLines) pixels; the
        /// spare rows give room for the shifted lower field in interlaced copies.
        /// </summary>
        private class ImageHolder : IDisposable
        {
            bool _disposed = false;
            #region Streatch Image

            [Guid("076F9D3D-D665-41EC-8DAE-71D679F9E118"),
            InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            public interface IStretchImage
            {
                /// <summary>
                /// Declares a scaler call: destination and source pointers, destination and source
                /// sizes in pixels, both strides in bytes, and a format code from ImageFormats.
                /// </summary>
                void StretchImage(
                /* [in]  IntPtr		lpvDst*/    IntPtr lpvDst,
                /* [in]  IntPtr		lpvSrc*/    IntPtr lpvSrc,
                /* [in]  uint		nWidthDst*/    uint nWidthDst,
                /* [in]  uint		nHeightDst*/    uint nHeightDst,
                /* [in]  uint		nWidthSrc*/    uint nWidthSrc,
                /* [in]  uint		nHeightSrc*/    uint nHeightSrc,
                /* [in]  int		iStrideDst*/    int iStrideDst,
                /* [in]  int		iStrideSrc*/    int iStrideSrc,
                /* [in]  int		nFormat */      int nFormat);
            }

            #region StreachImage CLSID
            private static readonly Guid CLSID_StreachImage = new Guid("31E38A3B-4457-4227-95B0-AC737DAC583E");
            /// <summary>
            /// A single scaler instance, created when the type is first used and shared by every
            /// holder, including the screenImage scratch holder used for drawing.
            /// </summary>
            private static SLTitleServerLib.StretchImageClass streatchImage = new SLTitleServerLib.StretchImageClass();
            /// <summary>
            /// Format codes passed as nFormat to the scaler. Several names share a value, so the
            /// number alone does not identify a name; the copies in this class pass only
            /// FORMAT_BGRA.
            /// </summary>
            private enum ImageFormats : int
            {
                /* Forward */
                FORMAT_FORWARD = 0, 
                FORMAT_WIDE    = 1,
                FORMAT_WIDE_ALPHA             = 2,
                FORMAT_DOUBLE                 = 3,
                FORMAT_DOUBLE_ALPHA           = 4,

                /*y16 packed format*/
                FORMAT_UYVY                 = 0,

                /*4:2:2 */
                FORMAT_Y16                  = 1,
                FORMAT_YUY2                 = 5,
                FORMAT_YVYU                 = 6,

                /*y16 plaed + alpha format*/
                FORMAT_Y16A                 = 2,

                /*4:4:4 */

                /*y32 planar format*/
                FORMAT_Y32                  = 3,
                FORMAT_Y32A                 = 4,

                /* 32 bit RGB - packed, no alpha, B (lowest addr), G, R*/
                FORMAT_BGR                  = 7,

                /* 32 bit RGB - packed w/alpha, B (lowest addr), G, R, A (highest addr) */
                FORMAT_BGRA                 = 8,

                /*Double wide + alpha format. RLE compression. 2x packed Y, U, V channels followed by a 2x packed alpha channel */
                FORMAT_WIDE_ALPHA_RLE       = 9,
                /* 4:2:0 - Double height packed (alpha/luma) format. RLE compression. Luma plane (8bit), followed by alpha plane (8bit). */	
                FORMAT_Y16A_RLE             = 9,

                /* 4:2:0 */
                FORMAT_YV12                 = 10,
                FORMAT_IYUV                 = 11,

                /*y32 pair of planar format*/
                FORMAT_Y32_2                = 12,

                /*y32 pair of planar format + alpha*/
                FORMAT_Y32A_2               = 13,
            };

            #endregion StreachImage CLSID
            static long _blocks = 0;
            #endregion Streatch Image

            #region Private Members
            /// <summary>
            /// Number of spare rows after the DY visible rows. The constructor derives it from the
            /// zoom, and SetSize resets it to 1; odd interlaced shots are written that many rows
            /// lower.
            /// </summary>
            int _extraLines = 1;
            #endregion Private Members

            public int DX { get; private set; }
            public int DY { get; private set; }
            public int Stride { get; private set; }
            int ExtraLines { get { return _extraLines; } set { _extraLines = value; } }
            IntPtr _image = IntPtr.Zero;
            public IntPtr Image { get { return _image; } private set { _image = value; } }
            public int Shot { get; private set; }
            int ImageSize { get; set; }

            private void Alloc()
            {
                // Byte size of the block: DX times (DY + ExtraLines) pixels at RGBQUAD's
                // marshalled size per pixel. For 720 by 576 with one extra line and four-byte
                // pixels that is 720 * 577 * 4 = 1,661,760 bytes.
                int newSize = DX * (DY + ExtraLines) * Marshal.SizeOf(typeof(RGBQUAD));
                // The block only grows. A smaller size keeps the old, larger block and its
                // ImageSize, so resizing down never reallocates and the pointer stays valid for
                // callers that already hold it.
                if (ImageSize < newSize)
                {
                    Free();
                    Image = Marshal.AllocHGlobal(newSize);
                    ImageSize = newSize;
                }
            }
            /// <summary>
            /// Clears the pointer and size after freeing, so a second call, or a later Alloc, sees
            /// an empty holder instead of a dangling block.
            /// </summary>
            private void Free()
            {
                if (Image != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Image);
                    Image = IntPtr.Zero;
                    ImageSize = 0;
                }
            }

            /// <summary>
            /// The destination size is the source size divided by zoom, rounded by adding 0.49
            /// before truncation. For example 721 / 2 = 360.5 becomes 360, while 360.51 becomes
            /// 361. ExtraLines is the DY/dySrc ratio rounded the same way: zoom 1 gives 1 spare
            /// row, and zoom 2 gives 0.5 + 0.49, which truncates to 0.
            /// </summary>
            public ImageHolder(int dxSrc, int dySrc, double zoom)
            {
                DX = (int)(dxSrc / zoom + 0.49);
                DY = (int)(dySrc / zoom + 0.49);
                Stride = DX * Marshal.SizeOf(typeof(RGBQUAD));
                ExtraLines = (int)((double)DY / dySrc + 0.49);
                Alloc();
            }

            /// <summary>
            /// Sets an exact pixel size with no zoom and one spare row. DrawToScreen and
            /// DrawWithGdiPlus use it to fit the scratch image to the on-screen rectangle before
            /// scaling into it.
            /// </summary>
            public void SetSize(int dxSrc, int dySrc)
            {
                {
                    DX = dxSrc;
                    DY = dySrc;
                    Stride = DX * Marshal.SizeOf(typeof(RGBQUAD));
                    ExtraLines = 1;
                    Alloc();
                }
            }

            /// <summary>
            /// Releases the unmanaged block if the holder was never disposed explicitly.
            /// </summary>
            ~ImageHolder()
            {
                Dispose(false);
            }

            /// <summary>
            /// The engine hands its pixels over as a ref to the first byte, which is pinned here
            /// for the native copy. The source size must reduce, at this zoom, to exactly this
            /// holder's DX and DY; otherwise ArgumentException is thrown, and PutBuffer counts that
            /// as a skipped render.
            /// </summary>
            public unsafe void CopyBitmap(ref byte imageSrc, int dxSrc, int dySrc, int srcStride, int cb, int shot, double zoom, bool interlaced)
            {
                if(DX != (int)(dxSrc / zoom + 0.49) || DY != (int)(dySrc / zoom + 0.49))
                {
                    throw new ArgumentException();
                }
                fixed(byte* src = &imageSrc)
                {
                    CopyBitmapImpl(src, dxSrc, dySrc, srcStride, cb, shot, interlaced);
                }
            } // CopyBitmap

            /// <summary>
            /// Rescales another holder's full progressive image into this one and takes over its
            /// Shot number. Fields are never split here, because the source holder already holds
            /// the field as it should be shown.
            /// </summary>
            public unsafe void CopyImage(ImageHolder image)
            {
                CopyBitmapImpl((byte*)image.Image, image.DX, image.DY, image.Stride, image.ImageSize, image.Shot, false);
            } // CopyImage

            /// <summary>
            /// In interlaced mode each call fills this holder from one field only. Source rows of
            /// one parity are read by doubling the stride and halving the height, then stretched to
            /// the full DY. The parity of the shot picks the field: shot 20 reads rows 0, 2, 4 and
            /// so on into the top of the block, while shot 21 reads rows 1, 3, 5 from one stride
            /// further in and writes them ExtraLines rows lower.
            /// </summary>
            private unsafe void CopyBitmapImpl(byte* src, int dxSrc, int dySrc, int srcStride, int cb, int shot, bool interlaced)
            {
                if (interlaced)
                {
                    int shotMod = shot % 2;
                    int srcShift = 0;
                    int dstShift = 0;

                    int bytesPerLine = Stride;
                    if (shotMod > 0)
                    {
                        srcShift = srcStride;
                        // Shifting the destination by whole rows gives the lower field its
                        // downward offset; the DY + ExtraLines allocation is what keeps this
                        // shifted write inside the block.
                        dstShift = bytesPerLine * ExtraLines;
                    }
                    streatchImage.StretchImage((IntPtr)(((byte*)Image) + dstShift), (IntPtr)(src + srcShift), (uint)DX, (uint)DY, (uint)dxSrc, (uint)dySrc / 2, bytesPerLine, srcStride*2, (int)ImageFormats.FORMAT_BGRA);

                    // After a shifted write the top ExtraLines rows hold stale data, so each of
                    // them receives a copy of the first shifted row. The source pointer stays
                    // fixed while the destination advances one row per pass. With ExtraLines 1,
                    // row 0 becomes a duplicate of row 1.
                    if (shotMod > 0)
                    {
                        byte* from = (byte*)Image + dstShift;
                        int extraLinesSize = DX * Marshal.SizeOf(typeof(RGBQUAD));
                        byte* to = (byte*)Image;
                        for (int i = 0; i < ExtraLines; ++i)
                        {
                            Buffer.MemoryCopy(from, to, extraLinesSize, extraLinesSize);
                            to += bytesPerLine;
                        }
                    }
                }
                else
                {
                    // Progressive mode stretches the whole source frame into the holder in one
                    // call, using both strides as given.
                    streatchImage.StretchImage((IntPtr)Image, (IntPtr)src, (uint)DX, (uint)DY, (uint)dxSrc, (uint)dySrc, Stride, srcStride, (int)ImageFormats.FORMAT_BGRA);
                }
                // Shot is set only after the copy succeeds; an exception from the scaler leaves
                // the previous number in place.
                Shot = shot;
            }// CopyBitmapImpl

            #region IDisposable Members

            /// <summary>
            /// Disposes class instance and releases all unmanaged resources
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
            }

            /// <summary>
            /// The _disposed flag makes repeated calls harmless. The same path runs from Dispose
            /// and from the finalizer, since the only resource is the unmanaged block.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (_disposed == false)
                {
                    Free();
                    _disposed = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Callback object handed to the engine on every RenderFrame_1 call. It forwards picture
        /// and sound deliveries to the owning control, which is why PutBuffer and PutSoundBuffers
        /// run inside the render call.
        /// </summary>
        internal class SLTitleRenderWrapper : SLTitleServerLib.ISLTitleRenderHelper_1, SLTitleServerLib.ISLTitleRenderSoundHelper
        {
            private SLTitlePreviewControl Parent { get; set; }

            public SLTitleRenderWrapper(SLTitlePreviewControl parent)
            {
                Parent = parent;
            }

            public void PutBuffer(int dx, int dy, int Stride, int cb, ref byte Data)
            {
                Parent.PutBuffer(dx, dy, Stride, cb, ref Data);
            }

            public void PutSoundBuffers(int ShotsCount, ref SLTitleServerLib.CSoundShotDescriptor pSoundShots)
            {
                Parent.PutSoundBuffers(ShotsCount, ref pSoundShots);
            }
        }

        #region Public constants
        /// <summary>
        /// Time scale constants: nanoseconds per second, 100-nanosecond units per second, and
        /// 100-nanosecond units per millisecond.
        /// </summary>
        public const double NANOSECONDS = 1000000000;
        public const double UNITS = 10000000;
        public const double UNITSMS = 10000;
        /// <summary>
        /// Size of the background checker tile; DrawChess splits it into four 8 by 8 squares.
        /// </summary>
        private static Size chessSize = new Size(16, 16);
        #endregion Public constants

        #region Initial fields settings
        /// <summary>
        /// Selects the DirectSound output; NoSoundGuid means no device is opened and the preview is
        /// timed by a stopwatch instead. CreateDXDevice resets it to NoSoundGuid when opening the
        /// device fails.
        /// </summary>
        [TypeConverterAttribute(typeof(SLTitlePreviewCtrl.DirectSoundNameTypeConverter))]
        public Guid DirectSoundDevice { get; set; } = DirectSoundNameTypeConverter.NoSoundGuid;
        [Browsable(false)]
        public double FrameRate { get; set; } = 25;
        [Browsable(false)]
        public FieldOrder FieldOrder { get; set; } = SLTitlePreviewCtrl.FieldOrder.Progressive;
        public int SoundSampleRate { get; set; } = 48000;
        /// <summary>
        /// Frame size before InitTarget sets it. Setting it through ScreenSize also resizes the
        /// control.
        /// </summary>
        private Size _screenSize = new Size(720, 576);
        /// <summary>
        /// Divisor between frame pixels and stored image pixels; values above 1 shrink the images
        /// kept in the queues.
        /// </summary>
        private double _zoom = 1.0;
        #endregion Initial fields settings
        #region Private booleans
        private bool _disposed = false;
        private Color chessColor1 = Color.LightGray;
        private Color chessColor2 = Color.DarkGray;
        #endregion Private booleans

        #region Sound handling
        /// <summary>
        /// GUID of the device actually open, compared with DirectSoundDevice so an unchanged choice
        /// reuses the open device.
        /// </summary>
        private Guid _DXDeviceGuid = DirectSoundNameTypeConverter.NoSoundGuid;
        private Device _DXDevice;
        private SecondaryBuffer _soundBuffer;
        private object _soundBufferSync = new object();
        private SLTitleServerLib.CSoundTargetParams _soundParam;
        /// <summary>
        /// Audio samples per video frame, for example 48000 / 25 = 1920. PutSoundBuffers multiplies
        /// it by the shot count to know how many bytes should have been written by now.
        /// </summary>
        private double _samplesPerFrame;
        private uint _soundBufferSize = 0;
        /// <summary>
        /// Byte offset in the looping buffer where the next audio goes; it wraps modulo
        /// _soundBufferSize.
        /// </summary>
        private uint _soundLastWritePos = 0;
        /// <summary>
        /// Total bytes written since Start, real audio and padding silence alike. It never wraps
        /// and is compared with the byte count the rendered shots call for.
        /// </summary>
        private ulong _soundWriteProgress = 0;
        /// <summary>
        /// Play cursor seen on the previous delivery. Bytes between it and the current cursor have
        /// already played and are overwritten with silence.
        /// </summary>
        private uint _soundLastPlayPos = 0;
        #endregion Sound handling

        /// <summary>
        /// Checker brush shared by every instance and built on first use with the colours passed at
        /// that time. The ChessColor setters dispose it so the next paint rebuilds it.
        /// </summary>
        private static Brush chessBrush;
        private Multimedia.Timer timerWorker = null;

        private delegate void Action();

        /// <summary>
        /// Engine target; null before InitTarget and after UninitTarget. Timer ticks do nothing
        /// while it is null.
        /// </summary>
        private SLTitleServerLib.ISLTitleServerTarget _iTitleServerTarget = null;
        private RenderType renderType = RenderType.Progressive;
        private IntPtr hWnd = IntPtr.Zero;

        private object _titleEngineSync = new object();

        private bool _running;
        /// <summary>
        /// How many shots rendering may run ahead of painting. It sets both the pool size and the
        /// paint delay in timerPaint_work.
        /// </summary>
        private const int _internalFifoSize = 4;
        private int _currFifoSize = 0;

        /// <summary>
        /// Last shot handed to the engine for rendering, -1 before the first. PutBuffer reads it to
        /// number incoming images, so it is incremented before each RenderFrame_1.
        /// </summary>
        private volatile int _lastShotNumber = -1;
        private int _renderSkipShots = 0;
        private int _paintSkipShots = 0;
        private int _timerWorker_Elapsed_Reenter = 0;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Scratch holder for scaling a queued frame to the size it is drawn at, shared by both
        /// drawing paths. Its block grows to the largest draw size seen.
        /// </summary>
        ImageHolder screenImage { get; } = new ImageHolder(720, 576, 1.0);

        const double _frameRateError = 0.0;

        /// <summary>
        /// Pool of idle holders. A holder is in either this queue or ImagesFifo, or briefly in
        /// neither while it is being filled or drawn; both queues are locked through
        /// ImagesFifo.SyncRoot.
        /// </summary>
        Queue ImagesFifoFree { get; set; } = new Queue(_internalFifoSize);
        /// <summary>
        /// Rendered images waiting to be painted, in the order they were rendered, which is rising
        /// shot order.
        /// </summary>
        Queue ImagesFifo { get; set; } = new Queue(_internalFifoSize);

        #region Ctrl-related
        public SLTitlePreviewControl()
        {
            // The wrapper is created before anything else so the same callback object is ready for
            // every later render call.
            this.sLTitleRenderWrapper = new SLTitleRenderWrapper(this);
            InitializeComponent();

            //
            // Worker timer
            //
            timerWorker = new Multimedia.Timer();
            // A periodic timer at 1 ms resolution. The 40 ms period set here is replaced by 1 ms
            // in Start; each tick derives the due shot from the clock, so the period only controls
            // how often that is checked.
            timerWorker.Mode = Multimedia.TimerMode.Periodic |
                Multimedia.TimerMode.CallbackEventSet;
            timerWorker.Resolution = 1;
            timerWorker.Period = 40;
            timerWorker.SynchronizingObject = null;
            timerWorker.Tick += new EventHandler(timerWorker_Tick);
        }

        /// <summary>
        /// Layout settings for the control. Double buffering is on, and every size change
        /// invalidates the whole control so the background is redrawn.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SLTitlePreviewControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.Color.DarkSlateGray;
            this.CausesValidation = false;
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(256, 144);
            this.Name = "SLTitlePreviewControl";
            this.Size = new System.Drawing.Size(512, 288);
            this.SizeChanged += new System.EventHandler(this.SLTitlePreviewControl_SizeChanged);
            this.ResumeLayout(false);
        }

        private void ScreenControl_Load(object sender, EventArgs e)
        {
            if (!DesignMode)
            {
                Graphics graph = this.CreateGraphics();
                float dpiX = graph.DpiX;
                if (dpiX != 96.0F)
                {
                    float scale = dpiX / 96.0F;
                }
            }
        }

        private static readonly Guid CLSID_SLTitleServerTargetBase = new Guid("{9A111103-0028-4451-A21B-0C570A6A4D3A}");

        /// <summary>
        /// Teardown order: stop without repainting, stop the timer, release the engine and sound
        /// objects, then drop the clock. _disposed stops a second call from repeating this, and
        /// base.Dispose still runs each time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (disposing)
                {
                    Stop(true);
                    timerWorker.Dispose();
                    UninitTarget();
                    StartTime = null;
                    hWnd = IntPtr.Zero;
                    if (_DXDevice != null)
                    {
                        _DXDevice.Dispose();
                        _DXDevice = null;
                        _DXDeviceGuid = Guid.Empty;
                    }
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Frame size in engine pixels. Setting it also makes the control that size; in the
        /// designer it reports 720 by 576.
        /// </summary>
        [Browsable(false)]
        public Size ScreenSize
        {
            get
            {
                if (DesignMode)
                {
                    return new Size(720, 576);
                }
                return _screenSize;
            }
            set
            {
                _screenSize = value;
                this.Size = value;
            }
        }

        /// <summary>
        /// Size of the stored images, which is the frame size divided by Zoom and rounded like
        /// ImageHolder: 720 by 576 at zoom 2 gives 360 by 288.
        /// </summary>
        [Browsable(false)]
        public Size ZoomedSize
        {
            get
            {
                if (DesignMode)
                {
                    return new Size(720, 576);
                }
                return (new Size((int)(ScreenSize.Width / Zoom + 0.49), 
                                 (int)(ScreenSize.Height / Zoom + 0.49))
                       );
            }
        }

        /// <summary>
        /// Zoom is stored as given with no range check, and the designer always sees 1.0.
        /// </summary>
        [Browsable(false)]
        public double Zoom
        {
            get
            {
                if (DesignMode)
                {
                    return 1.0;
                }
                return _zoom;
            }
            set
            {
                _zoom = value;
            }
        }

        [Browsable(false)]
        public int DX { get { return ScreenSize.Width; } }
        [Browsable(false)]
        public int DY { get { return ScreenSize.Height; } }

        public event CoordChangedHandle CoordChangedEvent;
        public event FramesChangedHandle FramesChangedEvent;

        private void DrawReversibleFrame(Rectangle rc)
        {
            ControlPaint.DrawReversibleFrame(
                rc, Color.FromKnownColor(KnownColor.Black), FrameStyle.Dashed);
        }
        /// <summary>
        /// Clamps to 0 through the full width and height inclusive, so on a 720 by 576 frame (-5,
        /// 900) becomes (0, 576).
        /// </summary>
        private Point ValidatePoint(Point pt)
        {
            pt.X = Math.Min(pt.X, ScreenSize.Width);
            pt.X = Math.Max(pt.X, 0);
            pt.Y = Math.Min(pt.Y, ScreenSize.Height);
            pt.Y = Math.Max(pt.Y, 0 );

            return pt;
        }
        /// <summary>
        /// Builds a rectangle from two corners given in any order and clips it to the frame. For
        /// example (100, 50) and (20, 200) give left 20, top 50, right 100, bottom 200.
        /// </summary>
        private Rectangle RectFromPoints(Point pt1, Point pt2)
        {
            return Rectangle.Intersect(new Rectangle(new Point(0, 0), ScreenSize),
                Rectangle.FromLTRB(
                Math.Min(pt1.X, pt2.X),
                Math.Min(pt1.Y, pt2.Y),
                Math.Max(pt1.X, pt2.X),
                Math.Max(pt1.Y, pt2.Y)
            ));
        }
        /// <summary>
        /// Like RectFromPoints, but each edge is divided by Zoom with the 0.49 rounding and the
        /// result is clipped to ZoomedSize instead of the frame.
        /// </summary>
        private Rectangle RectFromPointsAndZoomToSystem(Point pt1, Point pt2)
        {
            return Rectangle.Intersect(new Rectangle(new Point(0, 0), ZoomedSize),
                Rectangle.FromLTRB(
                (int)(Math.Min(pt1.X, pt2.X) / Zoom + 0.49),
                (int)(Math.Min(pt1.Y, pt2.Y) / Zoom + 0.49),
                (int)(Math.Max(pt1.X, pt2.X) / Zoom + 0.49),
                (int)(Math.Max(pt1.Y, pt2.Y) / Zoom + 0.49)
            ));
        }

        /// <summary>
        /// Divides each edge by Zoom: at zoom 2 a rectangle at (100, 100) of size 100 by 100
        /// becomes left 50, top 50, right 100, bottom 100.
        /// </summary>
        private Rectangle RectangleTVToControl(Rectangle rect)
        {
            return (Rectangle.FromLTRB(
                (int)(rect.Left / Zoom + 0.49),
                (int)(rect.Top / Zoom + 0.49),
                (int)(rect.Right / Zoom + 0.49),
                (int)(rect.Bottom / Zoom + 0.49)));
        }


        /// <summary>
        /// Multiplies by Zoom and truncates, the reverse of the divisions above; at zoom 2, (51,
        /// 30) becomes (102, 60).
        /// </summary>
        private Point PointControlToTv(Point point)
        {
            return new Point((int)(point.X * Zoom), (int)(point.Y * Zoom));
        }

        /// <summary>
        /// The overloads raise CoordChangedEvent only when someone has subscribed. The
        /// parameterless one sends empty data, which clears every read-out.
        /// </summary>
        protected void FireCoord()
        {
            if (CoordChangedEvent != null)
            {
                CoordChangedEvent(this,
                    new SLTitlePreviewControl.CoordChangedEventArgs());
            }
        }
        protected void FireCoord(Point cursorPt, Rectangle rc)
        {
            if (CoordChangedEvent != null)
            {
                CoordChangedEvent(
                    this,
                    new SLTitlePreviewControl.CoordChangedEventArgs(cursorPt, rc)
                );
            }
        }
        protected void FireCoord(Point cursorPt)
        {
            if (CoordChangedEvent != null)
            {
                CoordChangedEvent(
                    this,
                    new SLTitlePreviewControl.CoordChangedEventArgs(cursorPt)
                );
            }
        }
        protected void FireCoord(Rectangle rc)
        {
            if (CoordChangedEvent != null)
            {
                CoordChangedEvent(
                    this,
                    new SLTitlePreviewControl.CoordChangedEventArgs(rc)
                );
            }
        }

        /// <summary>
        /// Invalidation is ignored while running, because frames are drawn straight onto the window
        /// then and a queued repaint would paint the background over them. The rectangle is given
        /// in frame coordinates and scaled by Zoom first.
        /// </summary>
        public void InvalidateRedraw(Rectangle rect, bool invalidateChildren)
        {
            if (!Running)
            {
                base.Invalidate(RectangleTVToControl(rect), invalidateChildren);
            }
        }
        public void InvalidateRedraw(bool invalidateChildren)
        {
            if (!Running)
            {
                base.Invalidate(invalidateChildren);
            }
        }
        public void InvalidateRedraw(Rectangle rect)
        {
            InvalidateRedraw(rect, false);
        }
        public void InvalidateRedraw()
        {
            InvalidateRedraw(false);
        }
        #endregion Ctrl-related

        #region Screen control misc

        /// <summary>
        /// Opens the selected DirectSound device, or keeps the open one if the GUID is unchanged.
        /// It needs a parent form, whose handle sets the priority cooperative level. On any failure
        /// both GUIDs fall back to NoSoundGuid, so audio stays off until a device is chosen again.
        /// In the designer nothing is opened.
        /// </summary>
        private void CreateDXDevice()
        {
            try
            {
                if (!DesignMode)
                {
                    if (_DXDevice != null)
                    {
                        if (_DXDeviceGuid == this.DirectSoundDevice)
                        {
                            return;
                        }
                        else
                        {
                            _DXDevice.Dispose();
                            _DXDeviceGuid = DirectSoundNameTypeConverter.NoSoundGuid;
                        }
                    }
                    _DXDevice = null;
                    if (this.DirectSoundDevice == DirectSoundNameTypeConverter.NoSoundGuid)
                    {
                        return;
                    }
                    this._DXDevice = new Device(DirectSoundDevice);
                    this._DXDeviceGuid = DirectSoundDevice;
                    _DXDevice.SetCooperativeLevel(this.FindForm().Handle, CooperativeLevel.Priority);
                }
            }
            catch( Exception )
            {
                if (this._DXDevice != null)
                {
                    this._DXDevice.Dispose();
                }
                _DXDeviceGuid = DirectSoundNameTypeConverter.NoSoundGuid;
                DirectSoundDevice = DirectSoundNameTypeConverter.NoSoundGuid;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode || !Running)
            {
            }
        }
        /// <summary>
        /// The background is a checkerboard in the chess colours over the clipped area, so it shows
        /// around and behind the drawn frame.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            DrawChess(e.Graphics, e.ClipRectangle, ChessColor1, ChessColor2);
        }
        /// <summary>
        /// Fills an area with the cached checker brush. The 16 by 16 tile has color1 in its
        /// top-left and bottom-right quarters and color2 elsewhere. Since the brush is cached
        /// statically, colours passed here take effect only when the brush is rebuilt after a
        /// ChessColor setter has disposed it.
        /// </summary>
        public static void DrawChess(Graphics graphics, Rectangle area, Color color1, Color color2)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            if (chessBrush == null)
            {
                Bitmap im = new Bitmap(chessSize.Width, chessSize.Height);
                //
                // Draw tile
                //
                for (int i = 0; i < chessSize.Width; i++)
                {
                    for (int j = 0; j < chessSize.Height; j++)
                    {
                        // Within the tile, pixel (3, 3) and pixel (12, 12) get color1, while (10,
                        // 3) and (3, 10) get color2.
                        Color c = (i < chessSize.Width / 2 && j < chessSize.Height / 2
                            || i >= chessSize.Width / 2 && j >= chessSize.Height / 2)
                            ? color1 : color2;
                        im.SetPixel(i, j, c);
                    }
                }
                chessBrush = new TextureBrush(im);
                im.Dispose();
            }
            graphics.FillRectangle(chessBrush, area);
        }

        #endregion Screen control misc

        //
        // Public accessor
        //

        /// <summary>
        /// Renderer type (resembles internal CScreenControl::Renderer)
        /// Progressive - renders progressive image with interlaced fields
        /// InterlaceByFields - renders progressive image with interlaced fields
        ///     but another image per each field.
        /// </summary>
        [System.ComponentModel.DefaultValue(RenderType.Progressive)]
        [Browsable(true)]
        public RenderType RenderType { get => renderType;  set => renderType = value; }

        /// <summary>
        /// Returns whether field order is interlaced
        /// </summary>
        [Browsable(false)]
        public bool Interlaced { get { return FieldOrder != FieldOrder.Progressive; } }

        /// <summary>
        /// Actually renderer is interested, that it paints to the screen, 
        /// that it is active
        /// </summary>
        [Browsable(false)]
        [System.ComponentModel.DefaultValue(false)]
        public bool Running
        {
            // Turning on posts Start through BeginInvoke, so the control needs a window handle and
            // the start happens later on the UI thread; turning off stops at once and repaints.
            // Setting the current value does nothing.
            get { return _running; }
            set
            {
                if (value != _running)
                {
                    if (value)
                    {
                        BeginInvoke(new MethodInvoker(Start));
                    }
                    else
                    {
                        Stop( false );
                    }
                }
            }
        }

        /// <summary>
        /// Each colour setter discards the shared checker brush so the next background paint
        /// rebuilds it; it does not repaint by itself.
        /// </summary>
        public Color ChessColor1
        {
            get { return chessColor1; }
            set
            {
                if (chessBrush != null)
                {
                    chessBrush.Dispose();
                    chessBrush = null;
                }
                this.chessColor1 = value;
            }
        }

        public Color ChessColor2
        {
            get { return chessColor2; }
            set
            {
                if (chessBrush != null)
                {
                    chessBrush.Dispose();
                    chessBrush = null;
                }
                this.chessColor2 = value;
            }
        }

        /// <summary>
        /// Begins playback under the same lock as Stop. The window handle is captured for
        /// DrawToScreen, counters are reset, audio is primed, and then the clock and timer start.
        /// With a sound buffer the clock is a DSoundCounter built on that buffer; otherwise it is a
        /// stopwatch. Any failure stops again and shows the message.
        /// </summary>
        private void Start()
        {
            lock (this)
            {
                if (!_running)
                {
                    Cursor oldCursor = Cursor.Current;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        {
                            hWnd = this.Handle;
                        }
                        // Before _running = true
                        _running = true;

                        double internalElapse = 1.0 / (FrameRate + _frameRateError);
                        // Ticks compute the due shot from the clock, so a 1 ms period only sets
                        // how finely the shot boundaries are noticed.
                        timerWorker.Period = 1;

                        _lastShotNumber = -1;
                        _renderSkipShots = 0;
                        _paintSkipShots = 0;

                        lock (_soundBufferSync)
                        {
                            if (_soundBuffer != null)
                            {
                                // Initialize sound
                                _soundLastWritePos = (uint)(_samplesPerFrame * 4/*internal buffer frames count*/) * (uint)_soundParam.m_SampleSize;
                                _soundWriteProgress = 0;
                                _soundLastPlayPos = 0;
                                // The whole buffer is zeroed before looping playback starts, so no
                                // earlier audio plays from the ring.
                                byte[] tmpBuffer = new byte[_soundBufferSize];
                                _soundBuffer.RestoreBuffer();
                                _soundBuffer.Write(0, tmpBuffer, LockFlag.Entire);
                                _soundBuffer.SetCurrentPosition(0);
                                _soundBuffer.Play(0, BufferPlayFlags.Looping);
                                StartTime = new DSoundCounter(_soundBuffer, (int)_soundBufferSize);
                            }
                            else
                            {
                                StartTime = new StopWatchCounter();
                            }
                        }
                        StartTime.Start();
                        timerWorker.Start();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            Stop(false);
                        }
                        catch
                        {
                        }
                        MessageBox.Show(e.Message, "StartPreview");
                    }
                    finally
                    {
                        Cursor.Current = oldCursor;
                    }
                }
            }
        }
        /// <summary>
        /// With clean set (from Dispose) it only halts the timer and audio. Otherwise it also
        /// repaints and raises FramesChangedEvent with zeros, which formats as "Ready". Clearing
        /// hWnd makes any draw still in progress return without drawing, and errors are ignored.
        /// </summary>
        private void Stop(bool clean)
        {
            lock (this)
            {
                if (_running)
                {
                    try
                    {
                        _running = false;
                        timerWorker.Stop();

                        if (_soundBuffer != null)
                        {
                            try
                            {
                                _soundBuffer.Stop();
                            }
                            catch { }
                        }

                        hWnd = IntPtr.Zero;

                        if (!clean)
                        {
                            InvalidateRedraw();
                            FramesChangedEvent?.Invoke( this, new FramesChangedArgs(0, 0, 0) );
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Fills the engine's sound parameters: two channels of 4-byte float, so 8 bytes per sample
        /// frame, at the control's frame rate and sample rate. m_Valid is 0 unless a buffer is
        /// created. With bCreateDevice it opens the device and a looping secondary buffer holding
        /// one second of audio at the format's average byte rate, about 384,000 bytes for 48000 Hz
        /// stereo float.
        /// </summary>
        private void CreateSoundBuffer(bool bCreateDevice)
        {
            lock (_soundBufferSync)
            {
                _soundParam.m_Channels = 2;
                _soundParam.m_Type = SLTitleServerLib.CSoundSampleType.SoundSampeType_Float;
                _soundParam.m_SampleSize = _soundParam.m_Channels * 4;
                _soundParam.m_FrameRate = FrameRate;
                _soundParam.m_SampleRate = SoundSampleRate;
                _soundParam.m_Valid = 0;

                // Samples per video frame: 48000 / 25 = 1920, or 48000 / 29.97 ≈ 1601.6; the
                // fraction is kept, and PutSoundBuffers truncates the running total.
                _samplesPerFrame = _soundParam.m_SampleRate / (_soundParam.m_FrameRate + _frameRateError);

                if (bCreateDevice)
                {
                    CreateDXDevice();
                    if (_DXDevice != null)
                    {
                        try
                        {
                            WaveFormat waveFormat;
                            double bufferDurationSec = 1.0;
                            //
                            // Take into account 
                            //
                            int samplesPerSecond = (int)(_soundParam.m_SampleRate * ((FrameRate + _frameRateError) / FrameRate));
                            waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(samplesPerSecond, _soundParam.m_Channels);
                            using (BufferDescription bufferDesc = new BufferDescription(waveFormat))
                            {
                                bufferDesc.BufferBytes = (int)(bufferDurationSec * waveFormat.AverageBytesPerSecond);
                                // The buffer keeps playing when the window loses focus, and it
                                // must report its play cursor, which PutSoundBuffers reads on
                                // every delivery.
                                bufferDesc.GlobalFocus = true;
                                bufferDesc.DeferLocation = true;
                                bufferDesc.CanGetCurrentPosition = true;
                                _soundBuffer = new SecondaryBuffer(bufferDesc, _DXDevice);
                                _soundBufferSize = (uint)bufferDesc.BufferBytes;
                            }

                            _soundParam.m_Valid = 1;
                        }
                        catch (Exception e)
                        {
                            DisposeSoundBuffer();
                            MessageBox.Show(e.Message, "StartPreview Create Sound Buffer");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops and releases the buffer, then the device, and marks the sound parameters invalid.
        /// Every field is reset even when nothing was open, so calling it twice is harmless.
        /// </summary>
        private void DisposeSoundBuffer()
        {
            lock (_soundBufferSync)
            {
                if (_soundBuffer != null)
                {
                    try
                    {
                        _soundBuffer.Stop();
                    }
                    catch { }
                    _soundBuffer.Dispose();
                }
                _soundBuffer = null;
                if (_DXDevice != null)
                {
                    _DXDevice.Dispose();
                }
                _DXDevice = null;
                _DXDeviceGuid = DirectSoundNameTypeConverter.NoSoundGuid;
                _soundParam.m_Valid = 0;
            }
        }

        #region Getting number of frames from rendering thread
        /// <summary>
        /// The one callback wrapper for this control, passed to each RenderFrame_1 call.
        /// </summary>
        SLTitleRenderWrapper sLTitleRenderWrapper { get; }

        /// <summary>
        /// Receives a rendered frame during RenderFrame_1 and is ignored when not running. For
        /// interlaced output in InterlaceByFields mode it stores two images per frame, one per
        /// field; otherwise one. When no idle holder is left, the oldest queued image is reused and
        /// counted as a paint skip. Any exception, such as a size mismatch in CopyBitmap, counts as
        /// a render skip.
        /// </summary>
        public void PutBuffer(int dx, int dy, int stride, int cb, ref byte Data)
        {
            if (!Running)
            {
                return;
            }
            try
            {
                ImageHolder image = null;
                lock (ImagesFifo.SyncRoot)
                {
                    // Two images per frame are made only when the field order is interlaced and
                    // the mode is InterlaceByFields; every other case gives one.
                    int interlaceShots = ((Interlaced && RenderType == RenderType.InterlaceByFields) ? 2 : 1);
                    for (int shotNum = 0; shotNum < interlaceShots; ++shotNum)
                    {
                        if (ImagesFifoFree.Count == 0)
                        {
                            image = ImagesFifo.Dequeue() as ImageHolder;
                            _paintSkipShots++;
                        }
                        else
                        {
                            image = ImagesFifoFree.Dequeue() as ImageHolder;
                        }

                        // Images are numbered in field units: with _lastShotNumber 10 and two
                        // fields the images get 20 and 21, and 21, being odd, takes the
                        // lower-field path in CopyBitmapImpl.
                        image.CopyBitmap(ref Data, dx, dy, stride, cb, _lastShotNumber * interlaceShots + shotNum, Zoom, Interlaced && RenderType == RenderType.InterlaceByFields);
                        ImagesFifo.Enqueue(image);
                    }
                }
            }
            catch
            {
                _renderSkipShots++;
            }
        }

        /// <summary>
        /// Rebuilds the pool with five holders per image slot: 5 for progressive or whole-frame
        /// rendering, 10 when fields are split. It takes the field setting and zoom current at call
        /// time, so InitTarget must run again if they change.
        /// </summary>
        private void CreateImagesFifo()
        {
            ClearImagesFifo();
            int interlaceShots = (Interlaced && RenderType == RenderType.InterlaceByFields) ? 2 : 1;
            for (int i = 0; i < (_internalFifoSize + 1) * interlaceShots; ++i)
            {
                ImagesFifoFree.Enqueue(new ImageHolder(DX, DY, Zoom));
                ++_currFifoSize;
            }
        }
        /// <summary>
        /// Disposes every holder in both queues under the queue lock and empties them, leaving
        /// PutBuffer nothing to dequeue until CreateImagesFifo refills the pool.
        /// </summary>
        private void ClearImagesFifo()
        {
            lock (ImagesFifo.SyncRoot)
            {
                foreach (ImageHolder image in ImagesFifo)
                {
                    image.Dispose();
                }
                ImagesFifo.Clear();
                foreach (ImageHolder image in ImagesFifoFree)
                {
                    image.Dispose();
                }
                _currFifoSize = 0;
                ImagesFifoFree.Clear();
            }
        }

        /// <summary>
        /// Writes delivered audio into the looping buffer. First it recovers a lost buffer, or
        /// zeroes the bytes already played so they are not heard again. Then it compares the bytes
        /// the rendered shots call for with the bytes delivered and pads any large gap with
        /// silence. Last, it appends each delivered shot at the write position. Errors are traced
        /// and the delivery is dropped.
        /// </summary>
        private unsafe void PutSoundBuffers(int shotsCount, ref SLTitleServerLib.CSoundShotDescriptor pSoundShots)
        {
            lock (_soundBufferSync)
            {
                if (_soundBuffer == null)
                {
                    return;
                }
                try
                {
                    fixed (SLTitleServerLib.CSoundShotDescriptor* pSoundShotsLoc_ = &pSoundShots)
                    {
                        int playPos = 0;
                        int currPos = 0;

                        uint unwrittenBytesCount = 0;

                        uint currBytes = 0;
                        bool bufferWasLost = _soundBuffer.RestoreBuffer();
                        // A lost buffer restarts from position 0 with four frames of silence ahead
                        // of the cursor, the same lead Start uses, and is told to play again if it
                        // stopped.
                        if (bufferWasLost)
                        {
                            _soundBuffer.SetCurrentPosition(0);
                            _soundLastPlayPos = 0;

                            _soundLastWritePos = (uint)(_samplesPerFrame * 4/*internal buffer frames count*/) * (uint)_soundParam.m_SampleSize;
                            byte[] tmpBuffer = new byte[_soundLastWritePos];
                            _soundBuffer.Write(0, tmpBuffer, LockFlag.None);

                            var status = _soundBuffer.Status;
                            Trace.TraceError("PutSoundBuffers bufferWasLost status:{0}", status);
                            if ( (status & BufferStatus.Playing) == 0 )
                            {
                                _soundBuffer.Play(0, BufferPlayFlags.Looping);
                            }
                        }
                        else
                        {
                            _soundBuffer.GetCurrentPosition(ref currPos, ref playPos);
                            // Counts bytes played since the last call, allowing for wrap: with a
                            // 384,000-byte buffer, a previous cursor of 380,000 and a current one
                            // of 2,000, 4,000 + 2,000 = 6,000 bytes have played.
                            if (currPos < _soundLastPlayPos)
                            {
                                currBytes = _soundBufferSize - _soundLastPlayPos + (uint)currPos;
                            }
                            else
                            {
                                currBytes = (uint)currPos - _soundLastPlayPos;
                            }

                            // Played audio is zeroed only once at least 1024 bytes have passed, so
                            // a small advance waits and the previous cursor is kept until then.
                            if (currBytes >= 1024)
                            {
                                byte[] tmpBuffer = new byte[currBytes];
                                _soundBuffer.Write((int)_soundLastPlayPos, tmpBuffer, LockFlag.None);
                                _soundLastPlayPos = (uint)currPos;
                            }
                        }

                        uint inBytes = 0;
                        for (int i = 0; i < shotsCount; ++i)
                        {
                            inBytes += (uint)pSoundShotsLoc_[i].m_Size;
                        }

                        // Bytes that should have been written by the end of the shot just
                        // rendered, minus those already written. With _lastShotNumber 9, 1920
                        // samples per frame and 8-byte samples, 10 * 1920 * 8 = 153,600 are
                        // expected; if 138,240 were written, 15,360 are needed.
                        uint needBytes = (uint)((long)((_lastShotNumber + 1) * _samplesPerFrame) * _soundParam.m_SampleSize - (long)_soundWriteProgress);
                        // One sample per shot of slack absorbs rounding. In the example above a
                        // single 7,680-byte shot is short by 7,680 bytes, which is more than the
                        // slack, so that much silence is added.
                        if (needBytes > inBytes + _soundParam.m_SampleSize* shotsCount)
                        {
                            uint lostBytes = needBytes - inBytes;
                            Trace.TraceError("PutSoundBuffers LOST(shotsCount:{0}) needBytes:{1} > inBytes:{2} delta:{3} _soundBufferSize:{4}", shotsCount, needBytes, inBytes, lostBytes, _soundBufferSize);
                            if (!bufferWasLost)
                            {
                                // check if there are too much missing samples.
                                if (lostBytes > _soundBufferSize)
                                {
                                    byte[] tmpBuffer = new byte[_soundBufferSize];

                                    _soundBuffer.SetCurrentPosition(0);
                                    _soundLastWritePos = (uint)(_samplesPerFrame * 4/*internal buffer frames count*/) * (uint)_soundParam.m_SampleSize;
                                    _soundLastPlayPos = 0;

                                    _soundBuffer.Write(0, tmpBuffer, LockFlag.Entire);
                                }
                                else
                                {
                                    // add silence
                                    byte[] tmpBuffer = new byte[lostBytes];
                                    _soundBuffer.RestoreBuffer();
                                    _soundBuffer.Write((int)_soundLastWritePos, tmpBuffer, LockFlag.None);
                                    // Silence advances the write position like real audio and
                                    // wraps modulo the buffer size; _soundWriteProgress also
                                    // counts it, so the next comparison starts from the padded
                                    // total.
                                    _soundLastWritePos = (_soundLastWritePos + lostBytes) % _soundBufferSize;
                                }
                            }
                            _soundWriteProgress += lostBytes;
                        }

                        for (int i = shotsCount - 1; i >= 0; --i) // reverse order { newest -> oldest }
                        {
                            uint shotSize = (uint)pSoundShotsLoc_[i].m_Size;

                            // The engine's native buffer is read in place through a read-only
                            // stream of exactly the shot's size, without a managed copy.
                            using (Stream stream = new UnmanagedMemoryStream((byte*)((IntPtr)pSoundShotsLoc_[i].m_Buffer).ToPointer(), shotSize, shotSize, FileAccess.Read))
                            {
                                _soundBuffer.Write((int)_soundLastWritePos, stream, (int)shotSize, LockFlag.None);
                                stream.Close();
                            }

                            _soundLastWritePos = (_soundLastWritePos + shotSize) % _soundBufferSize;
                            _soundWriteProgress += shotSize;
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("PutSoundBuffers Exception:{0}", e);
                }
            }
        }
        #endregion Getting number of frames from rendering thread
        #region Painting frames

        /// <summary>
        /// Runs each timer period under the engine lock, which InitTarget and UninitTarget also
        /// take, so the target cannot be replaced or released mid-tick. The clock's FromStart is
        /// multiplied by frames per second, giving the current shot with a fraction: 2.5 at 25 fps
        /// is 62.5, which painting uses as it is and rendering truncates to 62.
        /// </summary>
        private void timerWorker_Tick(object sender, EventArgs e)
        {
            lock (_titleEngineSync)
            {
                if (!Running || _iTitleServerTarget == null)
                {
                    return;
                }
                double s = StartTime.FromStart * (FrameRate + _frameRateError);
                //
                // !! Important !! painting must go first
                //
                timerPaint_work(s);
                timerWorker_work((int)s);
            }
        }

        /// <summary>
        /// Renders every shot after _lastShotNumber up to the given one, but at most
        /// _internalFifoSize - 1 = 3 per tick. Any excess is skipped: the engine is advanced past
        /// it with a single NextFrame call and nothing is drawn for it. From 10 to 20, seven shots
        /// are skipped, then 18, 19 and 20 are each advanced by one and rendered.
        /// </summary>
        private void timerWorker_work( int shot )
        {
            try
            {
                if (shot > _lastShotNumber)
                {
                    int shotsToRender = shot - _lastShotNumber;
                    int skipped = shotsToRender - (_internalFifoSize-1);
                    if (skipped > 0)
                    {
                        _renderSkipShots += skipped;
                        _lastShotNumber += skipped;
                        shotsToRender -= skipped;

                        _iTitleServerTarget.NextFrame(skipped);
                    }

                    while (shotsToRender > 0)
                    {
                        ++_lastShotNumber;
                        _iTitleServerTarget.NextFrame(1);
                        _iTitleServerTarget.RenderFrame_1(sLTitleRenderWrapper);   // CScreenControl in SLTitleServer (CScreenControl::SLTitleRenderWrapper  -> this.PutBuffer)
                        --shotsToRender;
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref _timerWorker_Elapsed_Reenter, 0);
            }
        }

        /// <summary>
        /// Diagnostic text listing the queued images' shot numbers in queue order.
        /// </summary>
        private string ImagesFifoToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("_imagesFifo.Count:{0} Shots:", ImagesFifo.Count);
            foreach ( ImageHolder image in ImagesFifo )
            {
                sb.AppendFormat("{0},", image.Shot);
            }
            return (sb.ToString());
        }

        /// <summary>
        /// Paints the image due at the current time. The due shot lags the clock by the queue
        /// depth, so rendering has that many shots of head start: at 2.0 s and 25 fps progressive
        /// it is 50 - 4 = 46. Queued images older than that are dropped as paint skips; the head is
        /// shown only if its shot equals the due shot, otherwise nothing is drawn this tick.
        /// </summary>
        private void timerPaint_work( double shot )
        {
            if (!Running)
            {
                return;
            }
            try
            {
                int internalShots = ((Interlaced && RenderType == RenderType.InterlaceByFields) ? 2 : 1);
                int expectedShotInt = (int)((StartTime.FromStart) * FrameRate * internalShots) - (_internalFifoSize * internalShots);
                ImageHolder image = null;
                lock (ImagesFifo.SyncRoot)
                {
                    while (ImagesFifo.Count > 0 &&
                           (((image = ImagesFifo.Peek() as ImageHolder).Shot - expectedShotInt) < 0))
                    {
                        // Skipped frames.
                        image = ImagesFifo.Dequeue() as ImageHolder;
                        ++_paintSkipShots;
                        ImagesFifoFree.Enqueue(image);
                        image = null;
                    }

                    // After the loop the head, if any, is not older than due, so "<= 0" here means
                    // exactly due; a newer image stays queued for a later tick.
                    if (ImagesFifo.Count > 0 && (image = ImagesFifo.Peek() as ImageHolder).Shot - expectedShotInt <= 0)
                    {
                        image = ImagesFifo.Dequeue() as ImageHolder;
                    }
                    else
                    {
                        image = null;
                    }
                }

                // Drawing runs outside the queue lock so PutBuffer is not held up, and the holder
                // goes back to the free pool afterwards.
                if (image != null)
                {
                    int shotToSend = image.Shot;
                    DrawToScreen(image);
                    lock (ImagesFifo.SyncRoot)
                    {
                        ImagesFifoFree.Enqueue(image);
                    }
                    // Paint skips are counted per image, so dividing by the images per frame
                    // reports them in frames; the event is raised asynchronously through the
                    // delegate.
                    FramesChangedEvent?.BeginInvoke(this, new FramesChangedArgs(shotToSend, _renderSkipShots, _paintSkipShots / internalShots), null, null);
                }
            }
            catch 
            {
                ++_paintSkipShots;
            }
        }

        #endregion Painting frames

        /// <summary>
        /// Playback clock created by Start, either a DSoundCounter or a StopWatchCounter, and
        /// cleared on dispose.
        /// </summary>
        [Browsable(false)]
        public PerfCounters.IPerfCounter StartTime { get; set; }


        /// <summary>
        /// Largest rectangle with the frame's proportions that fits the control, centred. A 512 by
        /// 288 control and a 720 by 576 frame give scales 0.711 and 0.5; the smaller wins, so 360
        /// by 288 is drawn at (76, 0).
        /// </summary>
        private Rectangle CalcDrawRect()
        {
            Rectangle rc = new Rectangle();
            Size scr = this.Size;
            Size frame = ScreenSize;
            //Calculate zoom in to control
            double zoomHor = (double)scr.Width / (double)frame.Width;
            double zoomVer = (double)scr.Height/ (double)frame.Height;
            double zoomToFitFormExt = (zoomHor < zoomVer) ? zoomHor : zoomVer;
            rc.Width = (int)(frame.Width * zoomToFitFormExt);
            rc.Height = (int)(frame.Height * zoomToFitFormExt);
            rc.X = (scr.Width - rc.Width) / 2;
            rc.Y = (scr.Height - rc.Height) / 2;
            return rc;
        }

        /// <summary>
        /// Draws one queued image straight onto the window's device context, scaled to the centred
        /// draw rectangle. A cleared hWnd means playback stopped, so nothing is drawn. If GetDC is
        /// missing from the platform, a static flag switches all later draws to GDI+. A zero device
        /// context, or any error, counts as a paint skip, and the context is released even when
        /// drawing fails.
        /// </summary>
        private void DrawToScreen( ImageHolder imHolder )
        {
            try
            {
                if (hWnd == IntPtr.Zero)
                {
                    return;
                }
                
                IntPtr hDC;
                try
                {
                    hDC = noGetDC ? IntPtr.Zero : User.GetDC(hWnd);
                }
                catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
                {
                    noGetDC = true;
                    hDC = IntPtr.Zero;
                }
                if (noGetDC)
                {
                    DrawWithGdiPlus(imHolder);
                    return;
                }

                if (hDC != IntPtr.Zero)
                {
                    try
                    {
                        unsafe
                        {
                            Rectangle drawRect = CalcDrawRect();
                            // Scaling happens in two steps: the stored image was scaled by Zoom,
                            // and the scratch image rescales it to exactly the draw rectangle.
                            screenImage.SetSize(drawRect.Width, drawRect.Height);
                            screenImage.CopyImage(imHolder);

                            BITMAPINFO bmi = new BITMAPINFO();
                            bmi.bmiColors = new RGBQUAD();
                            bmi.bmiHeader.biSize = Marshal.SizeOf(bmi.bmiHeader);
                            bmi.bmiHeader.biWidth = screenImage.DX;
                            // A negative height marks the bitmap as top-down, matching the
                            // holder's layout where the first row in memory is the top of the
                            // picture.
                            bmi.bmiHeader.biHeight = -screenImage.DY;
                            bmi.bmiHeader.biPlanes = 1;
                            bmi.bmiHeader.biBitCount = 32;
                            bmi.bmiHeader.biCompression = 0;    // BI_RGB
                            bmi.bmiHeader.biSizeImage = screenImage.DX * screenImage.DY * Marshal.SizeOf(typeof(RGBQUAD));
                            bmi.bmiHeader.biXPelsPerMeter = 0;
                            bmi.bmiHeader.biYPelsPerMeter = 0;
                            bmi.bmiHeader.biClrUsed = 0;
                            bmi.bmiHeader.biClrImportant = 0;

                            // The block is copied as-is at the draw rectangle's origin with no
                            // further scaling, so the scratch image must already be the draw size.
                            GDI.SetDIBitsToDevice(hDC, drawRect.X, drawRect.Y, screenImage.DX, screenImage.DY, 0, 0, 0, screenImage.DY, screenImage.Image, ref bmi, 0);
                        }
                    }
                    finally
                    {
                        User.ReleaseDC(hWnd, hDC);
                    }
                }
                else
                {
                    ++_paintSkipShots;
                }
            }
            catch(Exception)
            {
                ++_paintSkipShots;
            }
        }

        // user32's GetDC isn't there (Mono on Linux): frames are drawn with GDI+.
        private static bool noGetDC;

        /// <summary>
        /// Draws the frame as DrawToScreen does, with GDI+: a bitmap over the screen image's buffer
        /// (32-bit BGRA, top-down), drawn on the control.
        /// </summary>
        private void DrawWithGdiPlus(ImageHolder imHolder)
        {
            // A bitmap is laid over the scratch image's memory using its stride. Format32bppRgb
            // ignores the fourth byte of each pixel, and the image is drawn unscaled at the draw
            // rectangle's origin.
            Rectangle drawRect = CalcDrawRect();
            screenImage.SetSize(drawRect.Width, drawRect.Height);
            screenImage.CopyImage(imHolder);
            using (Bitmap bitmap = new Bitmap(screenImage.DX, screenImage.DY, screenImage.Stride, System.Drawing.Imaging.PixelFormat.Format32bppRgb, screenImage.Image))
            using (Graphics graphics = CreateGraphics())
            {
                graphics.DrawImageUnscaled(bitmap, drawRect.X, drawRect.Y);
            }
        }


        #region Handle events in title editor
        /// <summary>
        /// Custom input in grid to title editor
        /// </summary>
        private void ScreenControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Arrow keys count as input keys, so the control receives them instead of focus
            // moving. This does not apply when the modifier is exactly Control, ControlKey or Alt;
            // other modifiers such as Shift still pass the key in.
            switch ((Keys)e.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    {
                        e.IsInputKey = (
                            e.Modifiers != Keys.Control && e.Modifiers != Keys.ControlKey && e.Modifiers != Keys.Alt
                        );
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion Handle events in title editor

        #region ISLTitlePreview Members
        /// <summary>
        /// Sets up the engine target for a frame size and rate. Invalid arguments (under 8 pixels,
        /// or outside 6 to 200 fps) throw before any state changes. Size, rate and field order are
        /// stored first, because the sound parameters, image pool and target parameters below are
        /// all built from them. On any failure after that, everything is torn down, a message is
        /// shown, and the exception is rethrown.
        /// </summary>
        public void InitTarget(
            /* [in] */		int			lWidth,
            /* [in] */		int			lHeight,
            /* [in] */		Double		dFps,
            /* [in] */		FieldOrder  lFieldOrder)
        {
            if (lWidth < 8)
            {
                throw new ArgumentException(string.Format("The 'width' parameter must be greater than or equal to 8. Current value - {0}", lWidth), "lWidth");
            }
            if (lHeight < 8)
            {
                throw new ArgumentException(string.Format("The 'height' parameter must be greater than or equal to 8. Current value - {0}", lHeight), "lHeight");
            }
            if (dFps < 6.0 || dFps > 200)
            {
                throw new ArgumentException(string.Format("The 'fps' parameter must be between 6 and 200. Current value - {0}", dFps), "dFps");
            }

            ScreenSize = new Size(lWidth, lHeight);
            FrameRate = dFps;
            FieldOrder = lFieldOrder;
            
            //
            // Create sound buffer
            //
            CreateSoundBuffer(true);

            // The sound buffer is created before taking the engine lock; only the engine and the
            // image pool are set up under it.
            lock (_titleEngineSync)
            {
                try
                {
                    //
                    // Create SLTitleServerTargetBase
                    //
                    _iTitleServerTarget = new SLTitleServerLib.SLTitleServerTarget();

                    try
                    {
                        (_iTitleServerTarget as SLTitleServerLib.ISLTitleServerMiscProperties)?.TitleServerSetProperty(SLTitleServerLib.CTitleServerSetProperty.TitleServerProperty_EnableROTRegistration, 1);
                    }
                    catch (Exception)
                    {
                    }
                    SLTitleServerLib.ISLTitleServerSoundTarget pSoundTarget = (SLTitleServerLib.ISLTitleServerSoundTarget)_iTitleServerTarget;

                    {
                        lock (_soundBufferSync)
                        {
                            // The engine is told audio is valid only when a buffer really exists,
                            // whatever CreateSoundBuffer set before.
                            _soundParam.m_Valid = (_soundBuffer != null) ? 1 : 0;
                            pSoundTarget.SetSoundTargetParams(
                                ref _soundParam,
                                3);
                        }
                    }

                    CreateImagesFifo();

                    SLTitleServerLib.CTargetParams tparams;
                    {
                        tparams.m_DX = DX;
                        tparams.m_DY = DY;
                        tparams.m_FrameRate = FrameRate;
                        tparams.m_UpperFieldTimerShift = 0.0;
                        // In field-splitting interlaced modes the lower field is timed half a
                        // frame later, for example 1 / 25 / 2 = 0.02 s; otherwise both fields
                        // share one time.
                        tparams.m_LowerFieldTimerShift = (Interlaced && RenderType != RenderType.Progressive) ? (1.0 / FrameRate / 2) : 0;
                        tparams.m_UpperFirst = 1;

                        _iTitleServerTarget.SetTargetParams(ref tparams);
                    }
                }
                catch (Exception e)
                {
                    UninitTarget();

                    MessageBox.Show(e.Message, "CreateTitlingEngine");

                    throw;
                }
            }
        }

        /// <summary>
        /// Empties the image pool and releases the COM target under the engine lock, then releases
        /// the sound objects outside it and forces a garbage collection. The timer is not stopped
        /// here; later ticks see a null target and return. Errors while releasing the engine are
        /// ignored.
        /// </summary>
        public void UninitTarget()
        {
            lock (_titleEngineSync)
            {
                try
                {
                    ClearImagesFifo();
                    try
                    {
                        (_iTitleServerTarget as SLTitleServerLib.ISLTitleServerMiscProperties)?.TitleServerSetProperty(SLTitleServerLib.CTitleServerSetProperty.TitleServerProperty_EnableROTRegistration, 0);
                    }
                    catch (Exception)
                    {
                    }
                    if (_iTitleServerTarget != null)
                    {
                        if (Marshal.IsComObject(_iTitleServerTarget)) Marshal.ReleaseComObject(_iTitleServerTarget);
                        _iTitleServerTarget = null;
                    }
                }
                catch
                {
                }
            }
            DisposeSoundBuffer();
            GC.Collect();
        }

        /// <summary>
        /// Returns the engine target as IUnknown, or null when none is set up.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        public Object GetTitleEngine()
        {
            return _iTitleServerTarget;
        }
        /// <summary>
        /// Sets both checker colours and repaints; the setters discard the cached brush so the new
        /// colours are used.
        /// </summary>
        public void SetBkColor(
        /* [in]  */    byte        R1,
        /* [in]  */    byte        G1,
        /* [in]  */    byte        B1,
        /* [in]  */    byte        R2,
        /* [in]  */    byte        G2,
        /* [in]  */    byte        B2)
        {
            this.ChessColor1 = Color.FromArgb(R1, G1, B1);
            this.ChessColor2 = Color.FromArgb(R2, G2, B2);
            Invalidate();
        } // ISLTitlePreview::SetBkColor

        public void SetRenderRate(
        /* [in]  */    ushort      usRenderRate)
        {
        } //ISLTitlePreview::SetRenderRate        
        #endregion ISLTitlePreview Members

        #region Color handling
        /// <summary>
        /// Grid cache kept per thread, so each thread builds and reuses its own brush.
        /// </summary>
        [ThreadStatic]
        private static Brush gridBrush;
        [ThreadStatic]
        private static Size gridSize;
        [ThreadStatic]
        private static bool gridInvert;
        /// <summary>
        /// Fills an area with a dot grid: a dot every pixelsBetweenDots, white on dark backgrounds
        /// (brightness under 0.5) and black otherwise. With twain a second dot is set just below
        /// each one. The cached brush is rebuilt only when the spacing or the light/dark choice
        /// changes. Non-positive spacing throws.
        /// </summary>
        public static void DrawGrid(Graphics graphics, Rectangle area, Size pixelsBetweenDots, Color backColor, bool twain)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            if (pixelsBetweenDots.Width <= 0 || pixelsBetweenDots.Height <= 0)
            {
                throw new ArgumentOutOfRangeException("pixelsBetweenDots");
            }
            bool invert = backColor.GetBrightness() < 0.5;
            if (gridBrush == null || gridSize.Width != pixelsBetweenDots.Width
                || gridSize.Height != pixelsBetweenDots.Height || invert != gridInvert)
            {
                if (gridBrush != null)
                {
                    gridBrush.Dispose();
                    gridBrush = null;
                }
                gridSize = pixelsBetweenDots;
                const int GRID_CHESS_SIZE = 16;
                gridInvert = invert;
                Color color1 = gridInvert ? Color.White : Color.Black;
                // The tile is the smallest multiple of the spacing above 16 pixels: spacing 5
                // gives (16 / 5 + 1) * 5 = 20, and spacing 16 gives 32.
                int chessWidth = (GRID_CHESS_SIZE / pixelsBetweenDots.Width + 1)
                    * pixelsBetweenDots.Width;
                int chessHeight = (GRID_CHESS_SIZE / pixelsBetweenDots.Height + 1)
                    * pixelsBetweenDots.Height;
                Bitmap im = new Bitmap(chessWidth, chessHeight);
                //
                // Draw tile
                //
                for (int i = 0; i < chessWidth; i += pixelsBetweenDots.Width)
                {
                    for (int j = 0; j < chessHeight; j += pixelsBetweenDots.Height)
                    {
                        im.SetPixel(i, j, color1);

                        if (twain)
                        {
                            im.SetPixel(i, j + 1, color1);
                        }
                    }
                }
                gridBrush = new TextureBrush(im);
                im.Dispose();
            }
            graphics.FillRectangle(gridBrush, area);
        }
        #endregion Color handling

        /// <summary>
        /// Resizing repaints the whole control so the background fills the new area.
        /// </summary>
        private void SLTitlePreviewControl_SizeChanged(object sender, EventArgs e)
        {
            Invalidate();
        }
    }
}
