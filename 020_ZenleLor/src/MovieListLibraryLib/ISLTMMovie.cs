/*
 * Base COM movie interface exposing one read-only integer property, WithAlpha; ISLTMMovie5 and
 * ISLTMMovie6 below derive from it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [TypeIdentifier]
  [Guid("B5DA3527-A763-4D17-9D32-1A019FFF69BF")]
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISLTMMovie
  {
    [DispId(1610678286)]
    int WithAlpha { [MethodImpl(MethodImplOptions.InternalCall)] get; }
  }
}
