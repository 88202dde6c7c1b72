// Stand-in for the SLFDVideoCapture plug-in settings dialog (COM class SLDFVidCapShowSettings,
// CLSID 74cdf218-4b6f-4f89-888d-fe1b7d0c36d6). The codec plug-ins and their dialogs are not here:
// the capture stand-in's one plug-in has no codec settings, so showing them changes nothing.
using System;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureSettingsLib
{
	public interface ISLDFVidCapShowSettings
	{
		void ShowFormatSettings(int hwndParent, object pObject);
	}

	/// <summary>Coclass interface: <c>new SLDFVidCapShowSettings()</c> creates a <see cref="SLDFVidCapShowSettingsClass"/>.</summary>
	[ComImport]
	[Guid("74CDF218-4B6F-4F89-888D-FE1B7D0C36D6")]
	[CoClass(typeof(SLDFVidCapShowSettingsClass))]
	public interface SLDFVidCapShowSettings : ISLDFVidCapShowSettings
	{
	}

	public class SLDFVidCapShowSettingsClass : SLDFVidCapShowSettings
	{
		/// <summary>The object must be a plug-in settings object of the capture engine; it has no settings to show.</summary>
		public void ShowFormatSettings(int hwndParent, object pObject)
		{
			if(pObject == null)
				throw new COMException("No settings object", unchecked((int)0x80004003));
		}
	}
}
