/*
 * Empty COM interface that only inherits ISLTMMovie and serves as the base of ISLTMMovie6.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [TypeIdentifier]
  [Guid("961DBD90-4161-4402-9FF4-E61D479A266F")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComImport]
  public interface ISLTMMovie5 : ISLTMMovie
  {
  }
}
