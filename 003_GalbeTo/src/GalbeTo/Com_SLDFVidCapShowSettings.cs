/*
 * Owns an SLDFVidCapShowSettings COM object that is created as soon as the wrapper is constructed,
 * and forwards ShowFormatSettings to it through Do. The parent window is passed as an int handle,
 * and the object whose settings are shown is passed as a plain object.
 */
using System;
using System.Runtime.InteropServices;
using SLFDVideoCaptureSettingsLib;
using DrateBex.ComWrappers;
using Common;

namespace GalbeTo
{
    public class Com_SLDFVidCapShowSettings : ErrInfo
    {
        SLFDVideoCaptureSettingsLib.SLDFVidCapShowSettings Com;
        public Com_SLDFVidCapShowSettings() : base("SLDFVidCapShowSettings")
        {
            // Unlike Com_SLFDVideoCapture, which waits for CreateInstance, creation happens in the
            // constructor, so a wrapper that failed to create its object still exists with Com
            // left null.
            ECreate(() =>
            {
                Com = new SLFDVideoCaptureSettingsLib.SLDFVidCapShowSettings();
            });
        }
        public override object ComObject { get { return Com; } }

        public void ShowFormatSettings(int hwndParent, object pObject)
        {
            Do(() => Com.ShowFormatSettings(hwndParent, pObject), tag: "ShowFormatSettings");
        }
    }
}
