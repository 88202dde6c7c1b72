/*
 * Declares a one-method interface that returns two callee-allocated BSTRs, an extension and a file
 * filter, which the marshaler copies into strings and frees.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SLFDVideoCaptureLib
{
    [Guid("63C6837F-F88B-498C-87D5-A9AC7E64A993")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISLFDVideoCapturePlugin
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFileExt([Out][MarshalAs(UnmanagedType.BStr)] out string pstrExt, [Out][MarshalAs(UnmanagedType.BStr)] out string pstrFileFilter);
    }
}
