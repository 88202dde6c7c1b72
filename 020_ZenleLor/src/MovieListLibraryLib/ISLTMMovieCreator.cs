/*
 * COM factory for movies: Init takes a frame rate, a default duration, fade-in and fade-out and a
 * language id, while CreateMovieList and CreateMovie return an ISLTMMovies and an ISLTMMovie that
 * ISLTMMovies.Add can combine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [TypeIdentifier]
  [Guid("DF794EA2-A568-44DA-BEF4-0B2FD59E1E10")]
  [ComImport]
  public interface ISLTMMovieCreator
  {
    /// <summary>
    /// langId is optional on the C# side and is passed as 0 when left out.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    void Init([In] double frameRate, [In] int defDuration, [In] int defFadeIn, [In] int defFadeOut, [In] ushort langId = 0);

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISLTMMovies CreateMovieList();

    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISLTMMovie CreateMovie([In] SLTMMovieType type, [In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] int duration, [In] int fadeIn, [In] int fadeOut);
  }
}
