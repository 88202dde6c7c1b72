/*
 * Builds a WPF button that previews a media file as a video frame or a still image, and shows its
 * name, hotkey and playback state. Setting FileName while DialogOpened is set leads to OpenFile.
 * OpenFile creates a COM movie through SLTMMovieCreator in GetMovieInfo. For video it then runs
 * TryToExtractShot → PrepareMovie → GetCurShot → DrawShot; for pictures it runs DrawImage. The
 * movie object stays in local_movie between calls until TryToReleaseMovie drops it. Content
 * setters raise NeedsToBeUpdated under thisLock, and hotkey, MIDI and GPI settings live in a
 * pseudo-click entry found through MainWindow.PseudoClicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FDPlayer4VJ
{
    using MivaRia;
    using MovieListLibraryLib;
    using SLTrimEditorLib;
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Content is a 3×3 grid whose 1-pixel outer rows and columns frame a central 2×2 content grid.
    /// The image sits in content row 0, and the name and hotkey text sit in content row 1.
    /// </summary>
    public class clSmartButton : System.Windows.Controls.Button
    {
        //Canvas SmartButton
        private ProgressBar pb_State = new ProgressBar() { Maximum = 1, Value = 1, Opacity = 0.5 };

        private SmartContentType _ContentType = SmartContentType.Shot;

        /// <summary>
        /// Guard that breaks the ShowText ↔ SetColWidths cycle: while it is true, the ShowText
        /// setter does not call SetColWidths back.
        /// </summary>
        private bool InnerChange = false;

        private bool _ShowCustomText = false;
        private bool _ShowText = true;
        private bool _ShowImage = true;
        private string _Text = ""; //TextBlock.Text приватное, не обрабатывается

        public double FrameRate = 25.0;
        private double _VolumeDb = 0;
        /// <summary>
        /// -1 means no frame has been chosen yet; OpenFile replaces it with the middle frame of a
        /// video.
        /// </summary>
        private int _ShotNum = -1;

        /// <summary>
        /// Raised after a frame is extracted and drawn, after a file is opened or cleared, and from
        /// PopError on each failure.
        /// </summary>
        public Action<clSmartButton> OnShotUpdated;
        public Action<clSmartButton> OnMoviePrepared;
        public Action<clSmartButton> OnErrorOccured;

        /// <summary>
        /// Cleared at the start of ExtractShot and set again only after every step succeeds, so it
        /// stays false after any failure.
        /// </summary>
        public bool IsShotUpdated = true;
        public bool WorkInSameThread = false;
        /// <summary>
        /// Bit flags; the DialogOpened property reads and writes the DialogOpened bit.
        /// </summary>
        private AllowToReleaseMovie AllowToRelease = AllowToReleaseMovie.Allowed;
        /// <summary>
        /// Monitor taken by the content setters and by CopyPropsFrom. C# locks are reentrant, so
        /// setters called inside CopyPropsFrom take it again without blocking.
        /// </summary>
        internal object thisLock = new object();


        //Свойства видеофайла
        public string _FileName = "";
        /// <summary>
        /// Set by PrepareMovie, GetMovieInfo and GetCurShot when they catch an exception. PopError
        /// picks it up when no exception is passed, and every FileName assignment clears it.
        /// </summary>
        public Exception LastExeption = null;
        /// <summary>
        /// Display duration for still images, shown in the tooltip through
        /// CommonMethods.DurationToString.
        /// </summary>
        public double ImageShowDuration = 10;

        private string _ImageFile = "";

        public eFileType FileType = eFileType.NotDefined;

        /// <summary>
        /// Created on the first GetMovieInfo call and reused for every later file; only local_movie
        /// is released between files.
        /// </summary>
        private SLTMMovieCreator MCreator = null;

        private ISLTMMovie7 local_movie = null;
        /// <summary>
        /// Filled by GetMovieInfo. PrepareMovie reads its audio and frame-size fields, and OpenFile
        /// reads its type.
        /// </summary>
        private SLTMMovieInfoEx3 MovieInfo = new SLTMMovieInfoEx3() { };

        private PrepareInfo PrepInfo = new PrepareInfo() { };

        //Cвойства кнопки
        public clSmartButton ButtonProperty;
        public Point Position = new Point() { };
        private ButtonBorder _Border = ButtonBorder.NoBorder;

        //Кадр
        private BitmapSource bmp = null;
        /// <summary>
        /// Byte size of one frame at source size, computed by PrepareMovie from the format the
        /// library picked.
        /// </summary>
        private int ShotSize = 0;

        public ButtonState _State = ButtonState.Inactive;

        public string DraggingFile;
        public SmartContentType DraggingFileType;

        #region Controls
        Grid gr_Main = new Grid();
        Grid gr_Content = new Grid();
        System.Windows.Controls.Border BtnBorder = new System.Windows.Controls.Border()
                                                       {
                                                           BorderThickness = new Thickness(1)
                                                       };
        public System.Windows.Controls.Image Picture = new System.Windows.Controls.Image()
                                                 {
                                                     VerticalAlignment = VerticalAlignment.Center,
                                                     HorizontalAlignment = HorizontalAlignment.Center
                                                 };
        TextBlock tbl_TextOrFName = new TextBlock()
                                     {
                                         VerticalAlignment = VerticalAlignment.Center,
                                         HorizontalAlignment = HorizontalAlignment.Center
                                     };
        TextBlock tbl_Hotkey = new TextBlock()
                                     {
                                         VerticalAlignment = VerticalAlignment.Center,
                                         HorizontalAlignment = HorizontalAlignment.Right
                                     };

        //Для tooltip
        Grid gr_ToolTip = new Grid();
        TextBlock tb_FileName = new TextBlock();
        TextBlock tb_Duration = new TextBlock();
        TextBlock tb_Volume = new TextBlock();

        /// <summary>
        /// Mark-in/out pair. GetMovieInfo sets Out to the full duration when it is below 0.01, and
        /// CopyPropsFrom copies the values into this object rather than replacing it.
        /// </summary>
        MainWindow.clFileMarks _Marks = new MainWindow.clFileMarks(0, 0);

        #endregion

        public bool IsToolTipEnabled = true;

        public string guid;
        public string TabHeader;

        private bool _ShowHotKey;

        public bool NeedsToBeUpdated = true;

        #region Properties

        #region Content quality

        /// <summary>
        /// Switching the type while the dialog is open and images are shown redraws at once: a
        /// frame is extracted for Shot, and ImageFile is loaded otherwise. Assigning the current
        /// value does nothing.
        /// </summary>
        public SmartContentType ContentType
        {
            get { return _ContentType; }
            set
            {
                bool bNeedsToUpdate = (_ContentType != value);
                if (bNeedsToUpdate)
                {
                    lock (thisLock)
                    {
                        _ContentType = value;
                        NeedsToBeUpdated = true;
                    } //lock
                }

                if (DialogOpened && ShowImage && bNeedsToUpdate)
                {
                    if (ContentType == SmartContentType.Shot)
                        TryToExtractShot();
                    else
                        DrawImage();
                }
            }
        }

        #endregion

        #region Button view

        public bool ShowCustomText
        {
            get { return _ShowCustomText; }
            set { _ShowCustomText = value; }
        }

        /// <summary>
        /// Row 1 of the content grid holds the name and hotkey. It sizes to its content if either
        /// is shown and collapses to zero height otherwise.
        /// </summary>
        public bool ShowText
        {
            get { return _ShowText; }
            set
            {
                _ShowText = value;
                if (_ShowText || ShowHotKey)
                {
                    gr_Content.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
                }
                else gr_Content.RowDefinitions[1].Height = new GridLength(0);

                // Skipped when SetColWidths itself assigns ShowText, which would otherwise recurse
                // without end.
                if (!InnerChange)
                    SetColWidths();
            }
        }

        public bool ShowImage
        {
            get { return _ShowImage; }
            set
            {
                // Only records the flag and raises NeedsToBeUpdated. The image row height changes
                // on the next SetColWidths call, and nothing is redrawn here.
                if (_ShowImage != value)
                {
                    lock (thisLock)
                    {
                        _ShowImage = value;
                        NeedsToBeUpdated = true;
                    } //lock
                }
            }
        }

        /// <summary>
        /// Reads the TextBlock but writes _Text first, because SetColWidths sizes the columns from
        /// _Text. An empty text gives the whole width to the hotkey column.
        /// </summary>
        public string Text
        {
            get { return tbl_TextOrFName.Text; }
            set
            {
                _Text = value;
                SetColWidths();
                tbl_TextOrFName.Text = _Text;
            }
        }

        #endregion

        public double VolumeDb
        {
            get { return _VolumeDb; }
            set { _VolumeDb = value; }
        }

        #region Cached movie params

        /// <summary>
        /// A changed frame number is extracted at once only when the dialog is open and a file is
        /// set; otherwise only NeedsToBeUpdated is raised. Assigning the same value never
        /// re-extracts.
        /// </summary>
        public int ShotNum
        {
            get { return _ShotNum; }
            set
            {
                bool r = (_ShotNum != value);
                if (r)
                {
                    lock (thisLock)
                    {
                        _ShotNum = value;
                        NeedsToBeUpdated = true;
                    } //lock
                }

                if (DialogOpened && _FileName != "")
                {
                    if (r) TryToExtractShot();
                }
            }
        }

        /// <summary>
        /// Builds "file: message (exception message)", using LastExeption when no exception is
        /// given, writes it to the debug log, then fires OnErrorOccured. For example, a failed open
        /// of intro.mp4 logs "intro.mp4: Can't get movie info (…)".
        /// </summary>
        private void PopError(string sErr, Exception ex = null)
        {
            if (ex == null && LastExeption != null)
            {
                ex = LastExeption;
            }

            if (ex != null)
            {
                sErr = string.Format("{0} ({1})", sErr, ex.Message);
            }
            MyApp.ShowDebug(MyApp.DbgType.Exception, string.Format("{0}: {1}", FileName, sErr));
            if (OnErrorOccured != null)
            {
                OnErrorOccured(this);
            }
        }

        /// <summary>
        /// Maps to the DialogOpened bit of AllowToRelease. Clearing it also calls
        /// TryToReleaseMovie, so the COM movie is dropped when the dialog closes.
        /// </summary>
        public bool DialogOpened
        {
            get { return ((AllowToRelease & AllowToReleaseMovie.DialogOpened) == AllowToReleaseMovie.DialogOpened); }
            set
            {
                if (value)
                {
                    AllowToRelease |= AllowToReleaseMovie.DialogOpened; //Включить флаг
                }
                else
                {
                    AllowToRelease &= ~AllowToReleaseMovie.DialogOpened; //Удалить флаг
                    TryToReleaseMovie(); //Если другие флаги - не релизится
                }
            }
        }

        /// <summary>
        /// Image content or an empty file name releases the movie instead of extracting. A missing
        /// movie object is recreated through GetMovieInfo before ExtractShot runs.
        /// </summary>
        private void TryToExtractShot()
        {
            if (ContentType == SmartContentType.Image || FileName == "")
            {
                TryToReleaseMovie();
                return;
            }
            if (local_movie == null)
            {
                if (!GetMovieInfo()) //создает и сохраняет local_movie
                {
                    PopError("Can't get movie info");
                    return;
                }
            }
            ExtractShot();
        }

        /// <summary>
        /// Releases the COM reference and forgets it, swallowing any error, so the next extraction
        /// builds a new movie through GetMovieInfo.
        /// </summary>
        public void TryToReleaseMovie()
        {
            if (local_movie != null)
            {
                try
                {
                    Marshal.ReleaseComObject(local_movie);
                }
                catch { }
                local_movie = null;
            }
        }


        /// <summary>
        /// Prepares the movie, seeks to _ShotNum, reads and draws the frame, then unprepares the
        /// movie again. Every failure goes through PopError and returns early, which leaves
        /// IsShotUpdated false and OnShotUpdated unraised.
        /// </summary>
        private void ExtractShot()
        {
            IsShotUpdated = false;
            if (!PrepareMovie())
            {
                PopError("Can't prepare movie to extract shot");
                return;
            }

            // Clamps a frame number past the end to the last frame; for example, 150 with
            // DurationShots 100 becomes 99. It writes the field directly so the setter does not
            // start another extraction, and a duration of 0 skips the clamp.
            if (_ShotNum >= DurationShots && DurationShots > 0) _ShotNum = DurationShots - 1;

            int idx = -1;

            SLTMHResults nRes = SLTMHResults.SLTM_S_OK;

            bool ShotIsReceived = false;
            int TryNum = 0;
            int i=0;

            // A negative ShotNum skips seeking and reads whatever frame is current.
            if (ShotNum >= 0)
            {
                // The outer loop retries only on exceptions whose message contains E_FAIL,
                // re-preparing the movie each time. It allows three retries and reports the fourth
                // failure; any other exception is reported at once.
                do
                {
                    try
                    {
                        local_movie.SetPos(_ShotNum);
                        i = 0;
                        // Polls while the library reports the frame as not yet available, 10 ms
                        // apart and at most 100 times (about one second). After that it goes on
                        // with whatever result it has.
                        do
                        {
                            nRes = (SLTMHResults)(local_movie.IncrementShotNumberHr(1, ref idx));
                            i++;
                            System.Threading.Thread.Sleep(10);
                        } while (nRes == SLTMHResults.SLTM_W_FRAME_NOT_AVAILABLE && i < 100);


                    }

                    catch (Exception e)
                    {
                        if (e.Message.Contains("E_FAIL"))
                        {
                            if (TryNum < 3)
                            {
                                TryNum++;
                                PrepareMovie();
                                continue;
                            }
                            else
                            {
                                PopError(string.Format("Can't get data (too many E_FAILs)"),e);
                                return;
                            }
                        }
                        else
                        {
                            PopError(string.Format("Can't set position to {0} (TryNum = {1}, i = {2})", _ShotNum, TryNum, i), e);
                            return;
                        }
                    }

                    // Reached only when no exception was thrown, which ends the retry loop.
                    ShotIsReceived = true;
                }
                while (!ShotIsReceived);
            }

            ShotInfo pShotInfo;

            if (!GetCurShot(out pShotInfo))
            {
                PopError(string.Format("Can't get shot {0}", _ShotNum));
                return;
            }

            // Runs after GetCurShot has copied the pixels into a managed array, so the frame
            // survives the unprepare.
            try
            {
                local_movie.Unprepare();
            }
            catch (Exception e)
            {
                PopError("Unprepare error", e);
                return;
            }

            DrawShot();

            IsShotUpdated = true;
            if (OnShotUpdated != null)
            {
                OnShotUpdated(this);
            }
        }

        /// <summary>
        /// Frame count of the open file, set only by GetMovieInfo.
        /// </summary>
        public int DurationShots { get; private set; }

        /// <summary>
        /// Stores the path and loads it at once when the button shows images in Image mode. An
        /// empty path only clears the field and leaves the current picture in place.
        /// </summary>
        public string ImageFile
        {
            get { return _ImageFile; }
            set
            {
                _ImageFile = value;
                if (value != "" && ContentType == SmartContentType.Image && ShowImage) DrawImage();
            }
        }

        /// <summary>
        /// Work for updating from ui and handling errors
        /// </summary>
        public string FileName
        {
            get
            {
                return _FileName;
            }
            // Every assignment clears LastExeption, even with the same name. An empty name resets
            // the button: the picture is removed, the movie released, ShotNum set back to -1 and
            // the info structs replaced. OnMoviePrepared is then raised so listeners see the
            // cleared state.
            set
            {
                if (_FileName != value)
                {
                    lock (thisLock)
                    {
                        _FileName = value;

                        NeedsToBeUpdated = true;
                    } // lock
                }

                LastExeption = null;

                if (value == "")
                {
                    Picture.Source = null;
                    TryToReleaseMovie();
                    ShotNum = -1;

                    MovieInfo = new SLTMMovieInfoEx3() { };
                    PrepInfo = new PrepareInfo() { };

                    if (OnMoviePrepared != null)
                    {
                        OnMoviePrepared(this);
                    }
                    return;
                }

                // Unless custom text is on, the label becomes the name without folders; for
                // example, C:\Clips\intro.mp4 gives intro.mp4.
                if (!ShowCustomText) Text = new FileInfo(FileName).Name;

                // Without an open dialog the name is only stored and nothing is loaded.
                if (DialogOpened) OpenFile(value);
            }

        }

        /// <summary>
        /// Recreates the movie only when none exists or it holds a different file, then sorts the
        /// file into Picture or Video and shows it. It runs SetColWidths and OnMoviePrepared last,
        /// inside MyApp.RunInSameThread.
        /// </summary>
        public void OpenFile(string sFileName)
        {
            if ((local_movie == null) || local_movie.fileName != sFileName)
            {
                TryToReleaseMovie();
                MyApp.ShowDebug(MyApp.DbgType.AppOperation, "Loading file: " + sFileName);
                if (!GetMovieInfo())
                {
                    PopError("Can't get movie info");
                    return;
                }
            }

            // Pictures are shown as a still image loaded from the file itself, not as an
            // extracted frame.
            if (MovieInfo._type == SLTMMovieType.eMovieType_Image)
            {
                // A picture's own file is used as its image unless an ImageFile was already set.
                if (ImageFile == "") ImageFile = FileName;
                FileType = eFileType.Picture;
                MyApp.RunInSameThread(() => DrawImage());
            }
            else
            {
                FileType = eFileType.Video;
                // A new video starts at its middle frame; for example, 250 frames gives 125. The
                // ShotNum setter then extracts it, which needs DialogOpened and a file name. A
                // frame chosen earlier is extracted again instead.
                if (ShotNum == -1)
                    ShotNum = DurationShots / 2;
                else TryToExtractShot();
            }

            MyApp.RunInSameThread(() =>
                             {
                                 SetColWidths();

                                 if (OnMoviePrepared != null)
                                 {
                                     OnMoviePrepared(this);
                                 }
                             });
        }

        /// <summary>
        /// Loads ImageFile as a BitmapImage, so the path must form a valid Uri. It resets
        /// LayoutTransform to identity because DrawShot may have left a vertical flip.
        /// </summary>
        private void DrawImage()
        {
            if (ImageFile == "") return;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(ImageFile);
            image.EndInit();
            Picture.LayoutTransform = new System.Windows.Media.ScaleTransform(1, 1);
            Picture.Source = image;
        }

        #endregion

        #endregion

        #region Movie Shot

        #region Border types

        /// <summary>
        /// Colours both the inner border element and the button's own border. DropAllowed and
        /// DropRejected mark drag targets in green and pink.
        /// </summary>
        public ButtonBorder Border
        {
            get { return _Border; }
            set
            {
                _Border = value;
                switch (_Border)
                {
                    case ButtonBorder.NoBorder:
                        BtnBorder.BorderBrush = this.BorderBrush = Brushes.Transparent;
                        break;
                    case ButtonBorder.DropAllowed:
                        BtnBorder.BorderBrush = this.BorderBrush = Brushes.LightGreen;
                        break;
                    case ButtonBorder.DropRejected:
                        BtnBorder.BorderBrush = this.BorderBrush = Brushes.LightPink;
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Fills PrepInfo with default output settings and re-prepares local_movie: Unprepare
        /// first, then an optional mark range, then PrepareEx. It needs local_movie from
        /// GetMovieInfo; if that is missing, the call ends in the catch and returns false with
        /// LastExeption set.
        /// </summary>
        public bool PrepareMovie(MainWindow.clFileMarks Marks = null)
        {
            try
            {
                // Size field set from Marshal.SizeOf of the struct before it is passed by ref.
                PrepInfo._cb = Marshal.SizeOf(PrepInfo);
                //Дефолтные настройки
                PrepInfo._requestedFormatsOrder = new uint[4];
                // Format preference list: BGRA32 first and BGR24 second, with 0xFFFFFFFF in the
                // other two slots.
                PrepInfo._requestedFormatsOrder[0] = (uint)SLTMShotType.eShotType_BGRA32;
                PrepInfo._requestedFormatsOrder[1] = (uint)SLTMShotType.eShotType_BGR24;
                PrepInfo._requestedFormatsOrder[2] = 0xFFFFFFFF;
                PrepInfo._requestedFormatsOrder[3] = 0xFFFFFFFF;

                PrepInfo._useSLIni = 1;
                // Audio is requested only if the source has it, and then always as 16-bit stereo
                // at the source sample rate.
                if (MovieInfo._srcAudioPresent == 1)
                {
                    PrepInfo._useAudio = 1;
                    PrepInfo._sampleRate = (uint)MovieInfo._srcAudioSampleRate;
                    PrepInfo._sampleType = ESoundSampleType.eSoundSampleType_Int16;
                    PrepInfo._channels = 2;
                }
                else
                {
                    PrepInfo._useAudio = 0;
                }

                MyApp.ShowDebug(MyApp.DbgType.MovieListLib, "ISLTMMovie7.Unprepare()");
                local_movie.Unprepare();

                // Marks apply only when they are passed and Out is nonzero. ExtractShot calls
                // without marks, so this branch is skipped there.
                if (Marks != null && Marks.Out != 0)
                {
                    local_movie.MarkIn = Marks.In;
                    local_movie.MarkOut = Marks.Out;
                }

                MyApp.ShowDebug(MyApp.DbgType.MovieListLib, "ISLTMMovie7.PrepareEx()");
                local_movie.PrepareEx(ref PrepInfo);
            }
            catch (Exception e)
            {
                LastExeption = e;
                return false;
            }

            // Frame size depends on the format PrepareEx chose: 3 bytes per pixel for BGR24 and 4
            // otherwise. For example, 1920×1080 in BGR24 gives 6,220,800 bytes.
            int nBytesPerPixel = 4;
            if (PrepInfo._resultFormat == (uint)SLTMShotType.eShotType_BGR24) nBytesPerPixel = 3;
            ShotSize = MovieInfo._srcCX * MovieInfo._srcCY * nBytesPerPixel;

            return true;
        }

        /// <summary>
        /// Creates local_movie for FileName, reads its info into MovieInfo, and sets FrameRate and
        /// DurationShots from it. Any exception returns false with LastExeption set, and
        /// local_movie may already be assigned by then.
        /// </summary>
        private bool GetMovieInfo()
        {
            string pProxyFile = null;
            try
            {
                //default
                FrameRate = 25.0;

                // The creator is initialised only once, with 25 fps, the default just written to
                // FrameRate.
                if (MCreator == null)
                //Инициализация
                {
                    MCreator = new SLTMMovieCreatorClass();

                    MyApp.ShowDebug(MyApp.DbgType.MovieListLib, "SLTMMovieCreator.Init({0}, {1}, 0, 0)", 1, FrameRate,
                                    Convert.ToInt32(FrameRate));
                    MCreator.Init(FrameRate, Convert.ToInt32(FrameRate), 0, 0, 0);
                }
                //Создание и получение инфы о кадре
                MyApp.ShowDebug(MyApp.DbgType.MovieListLib, "SLTMMovieCreator.CreateMovie(eMovieType_All, {0}, 0, 0, 0)",
                                1, FileName);
                // Opened with eMovieType_All; OpenFile later branches on the type reported in
                // MovieInfo.
                local_movie =
                    (ISLTMMovie7)
                    MCreator.CreateMovie(SLTMMovieType.eMovieType_All, FileName, 0, 0, 0);

                MovieInfo._cb = Marshal.SizeOf(MovieInfo);

                MyApp.ShowDebug(MyApp.DbgType.MovieListLib, "ISLTMMovie7.GetInfoEx3(...)");
                local_movie.GetInfoEx3(ref MovieInfo, out pProxyFile);

                // An empty mark-out (below 0.01) is set to the whole duration, so the mark range
                // covers the full file.
                if (Marks.Out < 0.01) Marks.Out = MovieInfo._fullDuration;

                //Определяем длительность и FPS

                FrameRate = MovieInfo._srcFrameRate;
                // FrameRate is replaced with the source rate, and the movie's target rate is set
                // to match. Tooltips then convert durations with the file's own rate.
                local_movie.TargetFrameRate = FrameRate;

                DurationShots = MovieInfo._durationShots;
            }
            catch (Exception e)
            {
                LastExeption = e;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the current frame from local_movie, copies its unmanaged pixels into a managed
        /// array and builds bmp inside MyApp.RunInSameThread; DrawShot shows it afterwards. Errors
        /// return false with LastExeption set.
        /// </summary>
        public bool GetCurShot(out ShotInfo pShotInfo)
        {
            pShotInfo = new ShotInfo() { };

            pShotInfo._cb = Marshal.SizeOf(pShotInfo);

            try
            {

                MyApp.ShowDebug(MyApp.DbgType.MovieListLib, "ISLTMMovie7.GetCurrShotEx(...)");
                local_movie.GetCurrShotEx(ref pShotInfo); //Working with pShotInfo

                // _pShot is an unmanaged pointer, so the bytes are copied out before ExtractShot
                // unprepares the movie.
                byte[] bArr = new byte[pShotInfo._shotSizeBytes];
                Marshal.Copy(pShotInfo._pShot, bArr, 0, pShotInfo._shotSizeBytes);

                PixelFormat pf;
                int Stride;
                // BGR24 rows are padded to a multiple of 4 bytes; for example, width 5 gives 15
                // bytes, rounded up to 16. BGRA32 rows are already width × 4 bytes.
                if (pShotInfo._shotFormat == (int)SLTMShotType.eShotType_BGR24)
                {
                    pf = PixelFormats.Bgr24;
                    Stride = (pShotInfo._cx * 3 + 3) & (~3);
                }
                else
                {
                    pf = PixelFormats.Bgra32;
                    Stride = pShotInfo._cx * 4;
                }


                int pixW = pShotInfo._cx;
                int pixH = pShotInfo._cy;

                MyApp.RunInSameThread(() => bmp = BitmapSource.Create(pixW, pixH, 96, 96, pf, null, bArr, Stride));

            }
            catch (Exception e)
            {
                LastExeption = e;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows bmp flipped vertically through ScaleTransform(1, -1) by default, and unflipped
        /// when Flip is false.
        /// </summary>
        public void DrawShot(bool Flip = true)
        {
            MyApp.RunInSameThread(() =>
                             {
                                 Picture.Source = bmp;
                                 Picture.LayoutTransform = Flip ? new ScaleTransform(1, -1) : new ScaleTransform(1, 1);
                                 Picture.InvalidateVisual();
                             });
        }

        #region State


        /// <summary>
        /// Only Inactive buttons are non-focusable and use the application's ButtonStyle; other
        /// states clear Style. Inactive and Active set the background and hide the bar, while
        /// Preparing, Prepared and Playing show the bar in yellow, green or red. MIDI feedback is
        /// sent for every state except Preparing, and only when a MIDI control is assigned.
        /// </summary>
        public ButtonState State
        {
            get { return _State; }
            set
            {
                _State = value;

                Focusable = _State != ButtonState.Inactive;

                Style = State == ButtonState.Inactive ?
                    System.Windows.Application.Current.Resources["ButtonStyle"] as System.Windows.Style :
                    null;


                switch (_State)
                {
                    case ButtonState.Inactive:
                        gr_Main.Background = Brushes.WhiteSmoke;
                        pb_State.Visibility = System.Windows.Visibility.Hidden;
                        // The inactive state also drops any drag border.
                        Border = ButtonBorder.NoBorder;
                        //Midi
                        if (MidiControl.IsEmpty == false)
                        {
                            MidiControl.SetState(eMidiState.Off);
                        }
                        break;
                    case ButtonState.Active:
                        pb_State.Visibility = System.Windows.Visibility.Hidden;
                        gr_Main.Background = System.Windows.Application.Current.Resources["GrayBlueGradientBrush"] as Brush;
                        //Midi
                        if (MidiControl.IsEmpty == false)
                        {
                            MidiControl.SetState(eMidiState.Activated);
                        }
                        break;
                    case ButtonState.Preparing:
                        pb_State.Visibility = System.Windows.Visibility.Visible;
                        pb_State.Foreground = Brushes.Yellow;
                        break;
                    case ButtonState.Prepared:
                        pb_State.Visibility = System.Windows.Visibility.Visible;
                        pb_State.Foreground = Brushes.LawnGreen;
                        //Midi
                        if (MidiControl.IsEmpty == false)
                        {
                            MidiControl.SetState(eMidiState.Prepared);
                        }
                        break;
                    case ButtonState.Playing:
                        pb_State.Visibility = System.Windows.Visibility.Visible;
                        pb_State.Foreground = Brushes.Red;
                        //Midi
                        if (MidiControl.IsEmpty == false)
                        {
                            MidiControl.SetState(eMidiState.Playing);
                        }
                        break;


                }
            }
        }

        #endregion

        #region Started settings
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a 3×3 outer grid whose border rows and columns are 1 px and whose centre is
        /// star-sized. It also builds a 2×2 content grid: column 0 is star-sized for the picture
        /// and name, column 1 auto-sized for the hotkey. The progress bar is added first and the
        /// border and content after it, so both draw over the bar.
        /// </summary>
        public clSmartButton()
        {
            int i;

            for (i = 0; i < 3; i++)
            {
                gr_Main.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1) });
                gr_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1) });
                if (i < 2)
                {
                    gr_Content.RowDefinitions.Add(new RowDefinition()
                                                      {
                                                          Height = new GridLength(1, GridUnitType.Star)
                                                      });
                    gr_Content.ColumnDefinitions.Add(new ColumnDefinition()
                                                         {
                                                             Width = new GridLength(1, GridUnitType.Auto)
                                                         });

                }
            }

            gr_Content.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            gr_Main.ColumnDefinitions[1].Width = gr_Main.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);

            Grid.SetColumnSpan(BtnBorder, 3);
            Grid.SetRowSpan(BtnBorder, 3);

            Grid.SetColumn(gr_Content, 1);
            Grid.SetRow(gr_Content, 1);

            Grid.SetRow(tbl_TextOrFName, 1);
            Grid.SetRow(tbl_Hotkey, 1);
            Grid.SetColumn(tbl_Hotkey, 1);
            Grid.SetColumnSpan(Picture, 2);
            Grid.SetColumnSpan(tbl_TextOrFName, 2);

            gr_Main.Children.Add(pb_State);
            gr_Content.Children.Add(Picture);
            gr_Content.Children.Add(tbl_TextOrFName);
            gr_Content.Children.Add(tbl_Hotkey);
            gr_Main.Children.Add(BtnBorder);
            gr_Main.Children.Add(gr_Content);

            Grid.SetRowSpan(pb_State, 3);
            Grid.SetColumnSpan(pb_State, 3);

            gr_Main.Background = Brushes.Wheat;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;

            Border = ButtonBorder.NoBorder;

            // Applies the inactive look. This reads MidiControl, which goes through PseudoClick
            // and can already register an entry in MainWindow.PseudoClicks.
            State = ButtonState.Inactive;

            BorderThickness = new Thickness(3);

            Content = gr_Main;

            ToolTipService.SetShowDuration(gr_ToolTip, 3000);
            ToolTip = gr_ToolTip;

            ToolTipOpening += OnToolTipOpening;

            // This last assignment sizes row 1 and runs SetColWidths once the grids exist.
            ShowText = true;
        }

        public MainWindow.clFileMarks Marks
        {
            get { return _Marks; }
            set { _Marks = value; }
        }

        #endregion


        #endregion

        #region Methods

        /// <summary>
        /// For example, "[2,3] Intro intro.mp4" for the button at X 2, Y 3 labelled Intro.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0},{1}] {2} {3}", Position.X, Position.Y, Text, FileName);
        }

        /// <summary>
        /// Rebuilds the tooltip grid from scratch each time. Row 0 holds the file name; a button
        /// with a file adds duration and volume in rows 1 and 2. Marks, hotkey, GPI and MIDI each
        /// then get one appended row, placed at the last row index.
        /// </summary>
        public void SetToolTip()
        {
            gr_ToolTip.RowDefinitions.Clear();
            gr_ToolTip.Children.Clear();
            gr_ToolTip.Children.Add(tb_FileName);
            gr_ToolTip.RowDefinitions.Add(new RowDefinition());


            // Empty buttons at X -1 and -2 show the start and stop group headers and fall through,
            // so their hotkey, GPI and MIDI rows still appear.
            if (FileName != "")
            {
                tb_FileName.Text = FileName;
            }
            else if (Position.X == -1) tb_FileName.Text = MainWindow.w_Main.w_ButtonLayoutDialog.gb_Start.Header as string;
            else if (Position.X == -2) tb_FileName.Text = MainWindow.w_Main.w_ButtonLayoutDialog.gb_Stop.Header as string;
            else
            {
                // Any other empty button shows only the not-defined text and returns, skipping
                // every later row.
                tb_FileName.Text = (string)MainWindow.ts_FileNotDefined;
                return;
            }

            if (FileName != "")
            {
                for (var j = 0; j < 2; j++) gr_ToolTip.RowDefinitions.Add(new RowDefinition());

                tb_Volume.Text = MainWindow.ts_Volume.Translation + VolumeDb;
                // Stills show ImageShowDuration, and video shows the frame count converted at
                // FrameRate.
                tb_Duration.Text = MainWindow.ts_Duration.Translation + (FileType != eFileType.Picture ? CommonMethods.DurationShotsToString(DurationShots, FrameRate) : CommonMethods.DurationToString(ImageShowDuration, FrameRate));
                gr_ToolTip.Children.Add(tb_Volume);
                gr_ToolTip.Children.Add(tb_Duration);

                Grid.SetRow(tb_Duration, 1);
                Grid.SetRow(tb_Volume, 2);
            }

                // Shown only when both marks are nonzero, so a range starting at 0 is left out.
                if (Marks.In != 0 && Marks.Out != 0 && FileName != "")
                {
                    gr_ToolTip.RowDefinitions.Add(new RowDefinition());
                    var offset_Duration = new TextBlock();
                    offset_Duration.Text = string.Format("[{0}...{1}]", CommonMethods.DurationToString(Marks.In, FrameRate), CommonMethods.DurationToString(Marks.Out, FrameRate));
                    Grid.SetRow(offset_Duration, gr_ToolTip.RowDefinitions.Count - 1);
                    gr_ToolTip.Children.Add(offset_Duration);
                }


                if (HotKey.IsEmpty == false)
                {
                    gr_ToolTip.RowDefinitions.Add(new RowDefinition());
                    var hotKey_Tb = new TextBlock();
                    hotKey_Tb.Text = MainWindow.ts_Hotkey.Translation + HotKey.sKeys;
                    Grid.SetRow(hotKey_Tb, gr_ToolTip.RowDefinitions.Count - 1);
                    gr_ToolTip.Children.Add(hotKey_Tb);
                }

                if (GPIObjName != "")
                {
                    gr_ToolTip.RowDefinitions.Add(new RowDefinition());
                    var gpi_Tb = new TextBlock();
                    gpi_Tb.Text = MainWindow.ts_GPIevent.Translation + GPIObjName;
                    Grid.SetRow(gpi_Tb, gr_ToolTip.RowDefinitions.Count - 1);
                    gr_ToolTip.Children.Add(gpi_Tb);
                }

                if (MidiControl.IsEmpty == false)
                {
                    gr_ToolTip.RowDefinitions.Add(new RowDefinition());
                    var midi_Tb = new TextBlock();
                    midi_Tb.Text = MainWindow.ts_MidiControl.Translation + MidiControl.ToString(eMidiText.OnlyCode);
                    Grid.SetRow(midi_Tb, gr_ToolTip.RowDefinitions.Count - 1);
                    gr_ToolTip.Children.Add(midi_Tb);
                }
            
            ToolTip = gr_ToolTip;
        }

        #region PseudoClick shortcutz

        /// <summary>
        /// Looks up this button's entry in MainWindow.PseudoClicks. If none is found, it creates
        /// one at the current Position and adds it, so every read of HotKey, MidiControl or
        /// GPIObjName may register an entry.
        /// </summary>
        public MainWindow.clPseudoClick PseudoClick
        {
            get
            {
                var pc = MainWindow.PseudoClicks.GetPClickByButton(this);
                if (pc == null)
                {
                    pc = new MainWindow.clPseudoClick() { Position = new Point(Position.X, Position.Y) };
                    MainWindow.PseudoClicks.Items.Add(pc);
                }
                return pc;
            }
        }

        public clHotKey HotKey
        {
            get { return PseudoClick.Hotkey; }
            set
            {
                PseudoClick.Hotkey = value;
                // Reapplies ShowHotKey so the hotkey label text follows the new key.
                ShowHotKey = _ShowHotKey;
            }
        }

        public clMidiControl MidiControl
        {
            get { return PseudoClick.MidiControl; }
            set { PseudoClick.MidiControl = value; }
        }

        public string GPIObjName
        {
            get { return PseudoClick.GPIName; }
            set { PseudoClick.GPIName = value; }
        }

        #endregion

        /// <summary>
        /// Copies display, file and binding settings from b while holding this button's lock.
        /// FileName is set before ShotNum so the frame number applies to the new file. Marks are
        /// copied by value into the existing Marks object, and position is copied only when
        /// CopyPosition is true.
        /// </summary>
        internal void CopyPropsFrom(clSmartButton b,bool CopyPosition=true)
        {
            lock (thisLock)
            {
                ShowCustomText = b.ShowCustomText;
                Text = b.Text;
                FileName = b.FileName;
                ShotNum = b.ShotNum;
                ImageFile = b.ImageFile;
                ContentType = b.ContentType;
                State = b.State;
                ShowText = b.ShowText;
                ShowImage = b.ShowImage;
                VolumeDb = b.VolumeDb;
                ImageShowDuration = b.ImageShowDuration;

                Marks.In = b.Marks.In;
                Marks.Out = b.Marks.Out;

                if (CopyPosition)
                {
                    Position.X = b.Position.X;
                    Position.Y = b.Position.Y;
                }
                HotKey = b.HotKey;
                GPIObjName = b.GPIObjName;
                ShowHotKey = b.ShowHotKey;

                MidiControl = b.MidiControl;
            }
        }


        /// <summary>
        /// Refreshes the hotkey label through the ShowHotKey setter, then rebuilds the tooltip.
        /// </summary>
        public void UpdateHotkeyAndTooltipText()
        {
            ShowHotKey = _ShowHotKey;
            SetToolTip();
        }


        /// <summary>
        /// Toggles the hotkey label and calls SetColWidths unless InnerChange is set. The label
        /// text is "(keys)" only for a non-empty hotkey on a button with a file, and empty
        /// otherwise.
        /// </summary>
        public bool ShowHotKey
        {
            get { return _ShowHotKey; }
            set
            {
                _ShowHotKey = value;
                if (!InnerChange)
                    SetColWidths();
                tbl_Hotkey.Visibility = value ? Visibility.Visible : Visibility.Collapsed;

                if (HotKey.IsEmpty == false && FileName != "")
                {
                    tbl_Hotkey.Text = string.Format("({0})",HotKey.sKeys);
                }
                else
                {
                    tbl_Hotkey.Text = "";
                }
            }
        }

        /// <summary>
        /// Recomputes the content grid sizes from _ShowText, _Text and _ShowImage. It first
        /// reapplies ShowText with InnerChange set, so the text row height updates without the
        /// setter calling back here.
        /// </summary>
        private void SetColWidths()
        {
            InnerChange = true;
            ShowText = _ShowText;
            InnerChange = false;
            // With no text, the hotkey takes the full width and is centred. With text, the name
            // gets the star column and the hotkey sits at the right in an auto column.
            if (_Text == "")
            {
                gr_Content.ColumnDefinitions[0].Width = new GridLength(0);
                gr_Content.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                tbl_Hotkey.HorizontalAlignment = HorizontalAlignment.Center;

            }
            else
            {
                gr_Content.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                gr_Content.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                tbl_Hotkey.HorizontalAlignment = HorizontalAlignment.Right;
            }

            // The image row takes the remaining height when images are shown, and zero height
            // otherwise.
            if (_ShowImage)
            {
                gr_Content.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);


            }
            else
            {
                gr_Content.RowDefinitions[0].Height = new GridLength(0);
            }
        }

        #endregion

        #region Handlers
        #region ToolTipEvents

        /// <summary>
        /// Rebuilds the tooltip just before it opens, so it reflects the current file, marks and
        /// bindings.
        /// </summary>
        private void OnToolTipOpening(object s, ToolTipEventArgs e)
        {
            SetToolTip();
        }

        #endregion
        #endregion
    }
}
