/*
 * Lists the media file kinds given to ShowTrimEditor5, numbered from 1, so no kind has the value
 * 0.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SLTrimEditorLib
{
	[TypeIdentifier("530fe708-5389-478a-8a72-93118b7c6e6c", "SLTrimEditorLib.SLTEFileType")]
	public enum SLTEFileType
	{
		SLTEFileType_AVI = 1,
		SLTEFileType_MPEG2,
		SLTEFileType_WAV
	}
}
