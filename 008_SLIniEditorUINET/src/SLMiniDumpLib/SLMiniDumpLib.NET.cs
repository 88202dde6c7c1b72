/*
 * Declares COM interop types for a native component's Hook and UnHook calls. One interface has a
 * parameterless Hook and an UnHook; the other has a Hook that takes a dialog mode, a dump kind and
 * an int.
 */
namespace SLMiniDumpLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// EShowDialogFlags Enum
    /// </summary>
    [TypeIdentifier("6979e6a7-5fac-472f-89a9-dec95378f0f0", "SLMiniDumpLib.EShowDialogFlags")]
    public enum EShowDialogFlags
    {
        /// <summary>
        /// -1 stands apart from the 0/1 pair of eSDShow and eSDNotShow.
        /// </summary>
        eSDNever = -1,
        eSDNotShow = 1,
        eSDShow = 0
    }

    /// <summary>
    /// EDumpTypeFlags Enum
    /// </summary>
    [TypeIdentifier("6979e6a7-5fac-472f-89a9-dec95378f0f0", "SLMiniDumpLib.EDumpTypeFlags")]
    public enum EDumpTypeFlags
    {
        eDTMini = 1,
        eDTNoDump = 0,
        eDTFull = 2
    }

    /// <summary>
    /// IHookException2 Interface
    /// </summary>
    [ComImport, Guid("D297EBA8-FCDE-49B3-8C22-4CE4BE119F49"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHookException2
    {
        /// <summary>
        /// callPrevFilter is an int, not a bool, and both enums pass as their integer values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Hook([In] EShowDialogFlags showDialog, [In] EDumpTypeFlags dumpType, [In] int callPrevFilter);
    }

    /// <summary>
    /// IHookException Interface
    /// </summary>
    [ComImport, Guid("4024E58E-5A2F-4CFD-BBA6-FE2B2695335C"), TypeIdentifier]
    public interface IHookException
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void Hook();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void UnHook();
    }
}
