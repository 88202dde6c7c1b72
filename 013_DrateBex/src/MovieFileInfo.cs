/*
 * Opens media files through the shared MovieCreator and wraps the results in error-reporting
 * objects. MovieFile opens one file and reads its extended info. MovieInfo uses MovieFile to
 * derive duration and stream flags, and MoviePicture reads the current frame into a WPF bitmap.
 * Each object is valid only when every step succeeded. Otherwise it takes over the failing step's
 * error through From, and an opened movie is closed before returning.
 */
using DrateBex.ComWrappers;
using EvveVex;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Common;
using MovieListLibraryLib;

namespace DrateBex
{
    public class MovieFile : ErrInfo
    {
        public string File;
        public Com_ISLTMMovie Movie;
        public Com_ISLTMMovie4 Movie4;
        public SLTMMovieInfoEx Info;
        /// <summary>
        /// DirectShow's HRESULT for an invalid media type; it is replaced by a message hinting at a
        /// missing decoder.
        /// </summary>
        private const int VFW_E_INVALIDMEDIATYPE = unchecked((int)0x80040200);
        static private TransString ErrMediaType = "#ErrMediaType#An invalid media type was specified\nPossibly there is no decoder for audio or video in the file";

        public MovieFile(string file)
            : base("MovieFile")
        {
            File = file;
            if (!MovieCreator.Instance.Valid)
            { From(MovieCreator.Instance); return; }

            var mov = MovieCreator.Instance.CreateMovie(SLTMMovieType.eMovieType_All, file, 10, 0, 0);
            if (MovieCreator.Instance.LastError)
            { From(MovieCreator.Instance); 
                if(Result == VFW_E_INVALIDMEDIATYPE) ErrorText = ErrMediaType;
                return;}

            Movie = new Com_ISLTMMovie(mov);
            // Both wrappers are built over the same object returned by CreateMovie; Info is read
            // through the Movie4 interface.
            Movie4 = new Com_ISLTMMovie4(mov);

            if (!Movie4.Valid)
            { From(Movie4); Close(); return; }

            Movie4.GetInfoEx(ref Info);

            if (Movie4.LastError)
            { From(Movie4); Close(); return; } 

            _Valid = true;
        }

        public void Close()
        {
            if (Movie != null) Movie.ComClose();
            // Marks the file invalid after closing, so later Valid checks fail.
            _Valid = false;
        }
    }

    public class MovieInfo : ErrInfo
    {
        public string File;
        public TimeSpan Duration;
        public bool HasVideo;
        public bool HasAudio;
        public bool HasAlpha;

        public MovieInfo(string file)
            : base("MovieInfo")
        {
            File = file;
            MovieFile mov = new MovieFile(File);
            if (!mov.Valid) { From(mov); return; }
            // Duration is shots divided by frame rate, e.g. 250 shots at 25 fps give 10 s; a rate
            // under 0.001 gives zero rather than dividing by it.
            Duration = TimeSpan.FromSeconds(mov.Info._srcFrameRate < 0.001 ? 0 : mov.Info._srcDurationShots / mov.Info._srcFrameRate);
            HasVideo = mov.Info._srcVideoPresent != 0;
            HasAudio = mov.Info._srcAudioPresent != 0;
            HasAlpha = mov.Movie4.WithAlpha != 0;
            mov.Close();
            _Valid = true;
        }
    }

    public class MoviePicture : ErrInfo
    {
        static public TransString TooBig = "#Image size {0}x{1} exceed limits {2}x{3}";
        private static TransString FailPict = "#Failed to read image file";
        public string File;
        public BitmapSource Bitmap;

        public MoviePicture(string file)
            : base("MoviePicture")
        {
            File = file;
            MovieFile mov = new MovieFile(File);
            if (!mov.Valid) { From(mov); return; }

            Com_ISLTMMovie Movie = mov.Movie;

            // Unprepare runs only when Prepare succeeded, whether or not the frame read later
            // fails.
            Movie.Prepare(1);
            if (Movie.LastError) { From(Movie); }
            else
            {
                int W; int H;
                // Frames with either side outside 1..4000 pixels are rejected before any bitmap is
                // made.
                IntPtr wdt = Movie.GetCurrShot(out W, out H);
                if (Movie.LastError) { From(Movie); }
                else if (W < 1 || W > 4000 || H < 1 || H > 4000) { ESetError(string.Format(TooBig, W, H, 4000, 4000)); }
                else
                    try
                    {
                        WriteableBitmap NewBitmap = new WriteableBitmap(W, H,
                                    96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
                        // The frame is read as 32-bit BGRA with rows W*4 bytes apart, W*H*4 bytes
                        // in all.
                        NewBitmap.WritePixels(new System.Windows.Int32Rect(0, 0, W, H), wdt, W * H * 4, W * 4);
                        // Flipped vertically by a -1 Y scale; the flipped result is what Bitmap
                        // exposes.
                        Bitmap = new TransformedBitmap(NewBitmap, new System.Windows.Media.ScaleTransform(1, -1));
                        _Valid = true;
                    }
                    catch (Exception ex) { ESetError("WriteableBitmap exception: " + ex.Message); }

                Movie.Unprepare();
            }   
            mov.Close();
        }

        /// <summary>
        /// Returns null for an empty name or a failed read; a failed read is also shown to the user
        /// with the file name and the error report.
        /// </summary>
        public static BitmapSource GetBitmap(string file)
        {
            if (file.IsEmpty()) return null;
            MoviePicture mp = new MoviePicture(file);
            if (!mp.Valid)
            {
                NotifyWindow.Error(TSM.New + FailPict - file + TSM.NL + mp.ErrorReport());
                return null;
            }
            return mp.Bitmap;
        }
    }
}
