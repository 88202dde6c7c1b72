/*
 * Adds one call that fills a caller-supplied SLTMMovieInfoEx2 in place, since the struct is passed
 * by reference both ways, and returns the file name as a BSTR.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [TypeIdentifier]
  [Guid("7DE60251-35FD-4E6D-A25B-A7B4A9DE8F56")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLTMMovie6 : ISLTMMovie5
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetInfoEx2([In, Out] ref SLTMMovieInfoEx2 pInfo, [MarshalAs(UnmanagedType.BStr)] out string pFileName);
  }
}
