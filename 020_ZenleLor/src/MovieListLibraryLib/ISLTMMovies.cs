/*
 * COM movie collection: the unsigned-index getter is the default member, DispId 0, exposed to C#
 * as an indexer named item, and Add takes an ISLTMMovie.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [Guid("F1CFE5D8-D4F6-442E-B75C-E413D9CB7F75")]
  [TypeIdentifier]
  [ComImport]
  public interface ISLTMMovies
  {
    [DispId(0)]
    [IndexerName("item")]
    ISLTMMovie this[[In] uint index] { [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    void Add([In] [MarshalAs(UnmanagedType.Interface)] ISLTMMovie pMovie);
  }
}
