using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
  /// <summary>
  /// Field order and Pack = 8 must mirror the native struct exactly; a reordered, inserted or
  /// removed field shifts every later field.
  /// </summary>
  [TypeIdentifier("3b5e52d4-8ad2-4dde-8a9c-45b5987ae03c", "MovieListLibraryLib.SLTMMovieInfoEx2")]
  [Guid("4412AE5B-3AFF-4C5D-923D-898173C0C32B")]
  [StructLayout(LayoutKind.Sequential, Pack = 8)]
  public struct SLTMMovieInfoEx2
  {
    /// <summary>
    /// Set this to Marshal.SizeOf(typeof(SLTMMovieInfoEx2)) before GetInfoEx2 fills the struct.
    /// </summary>
    public int _cb;
    public SLTMMovieType _type;
    public int _durationShots;
    public int _fadeIn;
    public int _fadeOut;
    /// <summary>
    /// Habitual source frame size
    /// </summary>
    public int _srcCX;
    public int _srcCY;
    /// <summary>
    /// Zero if source has no video. Non-zero if has.
    /// </summary>
    public int _srcVideoPresent;
    /// <summary>
    /// The double is why Pack = 8 matters here; it is aligned on an 8-byte boundary.
    /// </summary>
    public double _srcFrameRate;
    public int _srcDurationShots;
    /// <summary>
    /// Zero if source has no audio. Non-zero if has.
    /// </summary>
    public int _srcAudioPresent;
    public int _srcAudioSampleRate;
    public int _srcAudioChannels;
    public uint _srcFOURCC;
    public int _srcAlphaPresent;
    public int _srcFieldOrder;
    public int _srcAspectRatioX;
    public int _srcAspectRatioY;
    public int _sliniFieldOrder;
    public int _sliniAspectRatioX;
    public int _sliniAspectRatioY;
    public int _sliniCrop;
  }
}
