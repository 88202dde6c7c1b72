/*
 * Managed declarations of two COM classes and their interfaces for logging. Creating
 * SLLSLogSenderClass or SLLSLoggingClass with new makes COM create the object registered under the
 * class Guid. The extern methods have no managed body: InternalCall lets the runtime route each
 * call to the COM object, with strings marshaled as BSTRs. A sender offers owner and typed
 * logging, and a logging object is joined to a parent through SetParent and exposes SetSource and
 * GetSource.
 */
namespace BelnoTia.Interop.SLLogDll
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// SLLSLogSender
    /// </summary>
    [ComImport, Guid("3F6CAD75-F384-4EB0-B6F0-CEE858BF8D3F"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "Internal")]
    internal class SLLSLogSenderClass : ISLLSLogSender, SLLSLogSender
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern void SetOwner([In, MarshalAs(UnmanagedType.BStr)] string Owner);
        /// <summary>
        /// The sender's Log takes the source as its first string, ahead of type and message.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void Log([In, MarshalAs(UnmanagedType.BStr)] string Source, [In, MarshalAs(UnmanagedType.BStr)] string Type, [In, MarshalAs(UnmanagedType.BStr)] string Message);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern int GetTypeStatus([In, MarshalAs(UnmanagedType.BStr)] string Type);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetOwner();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetTypesList();
    }


    /// <summary>
    /// SLLSLogging
    /// </summary>
    [Guid("8B20128F-D45A-4101-98D0-2BC34E882EC2"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None), ComImport]
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "Internal")]
    internal class SLLSLoggingClass : ISLLSLogging, SLLSLogging
    {
        // Methods
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Log([In, MarshalAs(UnmanagedType.BStr)] string Type, [In, MarshalAs(UnmanagedType.BStr)] string Message);
        /// <summary>
        /// Unlike ISLLSLogSender.Log, this takes no source argument; the interface exposes
        /// SetSource and GetSource instead.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetAllSources();
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetParent([In, MarshalAs(UnmanagedType.IUnknown)] object ISLLSLogSenderOrISLLSLogging);
        /// <summary>
        /// Returned as an untyped object marshaled from IUnknown. Casting it to an imported
        /// interface makes the runtime query the COM object for that interface.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IUnknown)]
        public virtual extern object GetSender();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetSource();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetSource([In, MarshalAs(UnmanagedType.BStr)] string Source);
    }

    /// <summary>
    /// ISLLSLogSender
    /// </summary>
    [ComImport, Guid("DB914315-DC92-4C6B-823E-F53E43135288")]
    [TypeLibType(4288)]
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "Internal")]
    internal interface ISLLSLogSender
    {
        /// <summary>
        /// For an imported interface, early-bound calls use vtable slots taken from the order of
        /// declaration, not from the DispIds. So these members must keep this order, while the
        /// class above may list them in any order.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void SetOwner([In, MarshalAs(UnmanagedType.BStr)] string Owner);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        string GetOwner();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Log([In, MarshalAs(UnmanagedType.BStr)] string Source, [In, MarshalAs(UnmanagedType.BStr)] string Type, [In, MarshalAs(UnmanagedType.BStr)] string Message);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        int GetTypeStatus([In, MarshalAs(UnmanagedType.BStr)] string Type);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        string GetTypesList();
    }


    /// <summary>
    /// ISLLSLogging
    /// </summary>
    [ComImport, Guid("34F7F180-BF85-41D8-9077-2DE9C2AA5FFF")]
    [TypeLibType(4288)]
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "Internal")]
    internal interface ISLLSLogging
    {
        /// <summary>
        /// The argument is passed as a raw IUnknown; as the parameter name has it, either a sender
        /// or another logging object.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void SetParent([In, MarshalAs(UnmanagedType.IUnknown)] object ISLLSLogSenderOrISLLSLogging);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void SetSource([In, MarshalAs(UnmanagedType.BStr)] string Source);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Log([In, MarshalAs(UnmanagedType.BStr)] string Type, [In, MarshalAs(UnmanagedType.BStr)] string Message);
        /// <summary>
        /// The object comes back through IUnknown with no static type, so callers must cast it
        /// before use.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IUnknown)]
        object GetSender();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        string GetSource();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
        string GetAllSources();
    }
}
