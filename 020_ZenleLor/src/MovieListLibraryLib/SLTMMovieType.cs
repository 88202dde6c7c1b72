/*
 * Numbers movie kinds: negative values name groups, zero a pause, 1 to 8 concrete formats, and
 * eMovieType_Count, 9, follows the last.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [Guid("B4BC9F0D-9A1D-4251-95D9-E519939724CB")]
  [TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieType")]
  public enum SLTMMovieType
  {
    eMovieType_VideoAndAudio = -5,
    eMovieType_AllAudio = -4,
    eMovieType_AllImages = -3,
    eMovieType_Film = -2,
    /// <summary>
    /// Same value as eMovieType_Film, so both names compare equal.
    /// </summary>
    eMovieType_AllMovies = -2,
    eMovieType_All = -1,
    eMovieType_Pause = 0,
    eMovieType_Image = 1,
    eMovieType_Avi = 2,
    eMovieType_Mpeg2 = 3,
    eMovieType_ASF = 4,
    eMovieType_QT = 5,
    eMovieType_Mxf = 6,
    eMovieType_FFMpeg = 7,
    eMovieType_Wav = 8,
    eMovieType_Count = 9,
  }
}
