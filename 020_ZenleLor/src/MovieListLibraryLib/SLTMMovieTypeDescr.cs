/*
 * Returned by ISLTMMovieTypes.GetTypeDescr, it pairs a subtype and a type with a BSTR description
 * of each, laid out in order with 4-byte packing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  [StructLayout(LayoutKind.Sequential, Pack = 4)]
  [TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieTypeDescr")]
  [Guid("8F6A24D5-1BB4-4089-8FA0-7D01358A7169")]
  public struct SLTMMovieTypeDescr
  {
    /// <summary>
    /// sizeof, must be filled
    /// </summary>
    public int _cb;
    public SLTMMovieType _subtype;
    public SLTMMovieType _type;
    [MarshalAs(UnmanagedType.BStr)]
    public string _subtypeDescr;
    [MarshalAs(UnmanagedType.BStr)]
    public string _typeDescr;
  }
}
