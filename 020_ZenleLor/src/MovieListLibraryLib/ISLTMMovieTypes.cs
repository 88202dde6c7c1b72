/*
 * COM lookups keyed by SLTMMovieType: a filter string or an SLTMMovieTypeDescr for a given type,
 * and in reverse the SLTMMovieType for a file name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [TypeIdentifier]
  [Guid("C01820EB-B64E-4FA8-8583-F903956C21DA")]
  [ComImport]
  public interface ISLTMMovieTypes
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetFilter([In] SLTMMovieType type);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    SLTMMovieTypeDescr GetTypeDescr([In] SLTMMovieType type);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    SLTMMovieType GetFileType([In] [MarshalAs(UnmanagedType.BStr)] string bstrFile);
  }
}
