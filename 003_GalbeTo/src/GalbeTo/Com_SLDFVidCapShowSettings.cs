using System;
using System.Runtime.InteropServices;
using SLFDVideoCaptureSettingsLib;
using DrateBex.ComWrappers;
using Common;

namespace GalbeTo
{
    /// <summary>
    /// Creates the settings dialog COM class in its constructor, so there is no separate
    /// CreateInstance step. The result of ECreate is not checked here.
    /// </summary>
    public class Com_SLDFVidCapShowSettings : ErrInfo
    {
        SLFDVideoCaptureSettingsLib.SLDFVidCapShowSettings Com;
        public Com_SLDFVidCapShowSettings() : base("SLDFVidCapShowSettings")
        {
            ECreate(() =>
            {
                var typ = Type.GetTypeFromCLSID(new Guid("74cdf218-4b6f-4f89-888d-fe1b7d0c36d6"));
                Com = (SLFDVideoCaptureSettingsLib.SLDFVidCapShowSettings)Activator.CreateInstance(typ);
            });
        }
        public override object ComObject { get { return Com; } }

        /// <summary>
        /// hwndParent is the handle of the owner window. pObject is typically the object returned
        /// by GetSettingsObject for one output file.
        /// </summary>
        public void ShowFormatSettings(int hwndParent, object pObject)
        {
            Do(() => Com.ShowFormatSettings(hwndParent, pObject), tag: "ShowFormatSettings");
        }
    }
}
