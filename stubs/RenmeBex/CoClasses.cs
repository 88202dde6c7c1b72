// Stand-in for the RenmeBex type library: the coclass interfaces that 007's interop classes
// implement. The native encoders are not here; these declarations only let the interop compile
// (nothing in the repo creates the classes).
using System.Runtime.InteropServices;

namespace RenmeBex
{
	[ComImport]
	[Guid("E58CD9B8-7F7A-4740-92FC-F72A8F7AA94C")]
	[CoClass(typeof(SLEncapsulatorPSClass))]
	public interface SLEncapsulatorPS : ISLEncapsulator
	{
	}

	[ComImport]
	[Guid("E58CD9B8-7F7A-4740-92FC-F72A8F7AA94C")]
	[CoClass(typeof(SLEncapsulatorPESClass))]
	public interface SLEncapsulatorPES : ISLEncapsulator
	{
	}

	[ComImport]
	[Guid("E58CD9B8-7F7A-4740-92FC-F72A8F7AA94C")]
	[CoClass(typeof(SLMPEGWriterClass))]
	public interface SLMPEGWriter : ISLEncapsulator
	{
	}

	[ComImport]
	[Guid("B23BA431-EA11-4B4C-B376-3FB2A4EFA3D2")]
	[CoClass(typeof(SLVideoStreamClass))]
	public interface SLVideoStream : ISLVideoStream
	{
	}

	[ComImport]
	[Guid("17361229-7731-458F-8C91-3005BEAF423B")]
	[CoClass(typeof(SLAudioStreamClass))]
	public interface SLAudioStream : ISLAudioStream
	{
	}
}
