/*
 * Declares a dispatch-only COM event interface whose single MediaChanged notification passes the
 * media to clients as an untyped object.
 */
using System;
using System.Runtime.InteropServices;

namespace SLMediaInfoServer
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("F4C1860F-88C7-435C-B03B-FD4910FDBC13")]
    public interface ISLMediaInfoObjectEvents
    {
        /// <summary>
        /// Dispatch clients call by this ID, so changing it breaks existing handlers.
        /// </summary>
        [DispId(1)]
        void MediaChanged(
            object media
        );

    }
}
