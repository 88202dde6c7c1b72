/*
 * Wraps a COM object cast to IFDCaptureVideoModeInfoEx and stores its mode info in public fields.
 */
using EvveVex;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using FDExtSrvdLib;

namespace DrateBex.ComWrappers
{
    public class Com_IFDCaptureVideoModeInfoEx : ErrInfo
    {
        public Com_IFDCaptureVideoModeInfoEx(object obj) : base("IFDCaptureVideoModeInfoEx")
        {
            ECast(obj, () => {
                Com = (FDExtSrvdLib.IFDCaptureVideoModeInfoEx)obj ;
            });
        }

        FDExtSrvdLib.IFDCaptureVideoModeInfoEx Com;

        public override object ComObject => Com;

        /// <summary>
        /// Results land in fields, not returns: call GetVideoModeInfo or GetVideoModeInfoEx before
        /// reading, and each call overwrites its field; a field, unlike a parameter, can be an out
        /// argument inside a lambda.
        /// </summary>
        public FDExtSrvdLib.CCaptureVideoModeInfo Info;
        public FDExtSrvdLib.CCaptureVideoModeInfoEx InfoEx;

        public void GetVideoModeInfo()
        {
            Do(() => Com.GetVideoModeInfo(out Info));
        }
        public void GetVideoModeInfoEx()
        {
            Do(() => Com.GetVideoModeInfoEx(out InfoEx));
        }
    }
}
