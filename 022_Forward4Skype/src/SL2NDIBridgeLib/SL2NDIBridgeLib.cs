/*
 * Declares COM interop interfaces for a bridge that creates NDI senders and receivers, plus the
 * sync mode a sender is initialised with. The creator methods return bare IUnknown objects, which
 * callers cast to the receiver or sender interfaces here to activate, configure, crop, initialise
 * or stop them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SL2NDIBridgeLib
{
	/// <summary>
	/// The implicit values 0, 1 and 2 follow declaration order and cross into native code, so
	/// members must not be reordered.
	/// </summary>
	[TypeIdentifier("52b82881-397d-403c-b77f-e611ddd95ac6", "SL2NDIBridgeLib.ESyncOptions")]
	public enum ESyncOptions
	{
		sync2Board,
		sync2System,
		sync2SystemNDI
	}

	/// <summary>
	/// Methods are called through vtable slots in declaration order, so adding or reordering
	/// methods in any of these interfaces sends calls to the wrong native method.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("776A6E83-0A10-49F4-A65C-A95638DC8C17")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISL2NDICreator2
	{
		/// <summary>
		/// Returns an untyped COM object; casting it to an interface makes the runtime query for
		/// that interface, and a failed cast throws InvalidCastException.
		/// </summary>
		[return: MarshalAs(UnmanagedType.IUnknown)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		object CreatePullReceiver();
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("6328CA6E-1BA4-42BB-A43D-661686BAAB24")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISL2NDIReceiverActivate
	{
		/// <summary>
		/// The int carries a native boolean: 0 for false, any nonzero value for true.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Activate([In] int bShow);
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("CF3CDC3B-ACB1-431A-85C4-D62BFB0FDC80")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISL2NDIReceiverConfig
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetDebugFlags([In] int bShowDebugCouners, [In] int bTraceDebug);
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("A456B336-93AA-4202-BFDF-387B3454E400")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISL2NDIReceiverCrop
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetCrop([In] double fromLeft, [In] double fromTop, [In] double fromRight, [In] double fromBottom);
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("8A48B25A-CE52-4284-8868-F0BA39DD41ED")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISL2NDICreator
	{
		[return: MarshalAs(UnmanagedType.IUnknown)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		object CreateSender();

		[return: MarshalAs(UnmanagedType.IUnknown)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		object CreateReceiver();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void InitGuard([In][MarshalAs(UnmanagedType.BStr)] string guardEventName);
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("6D6B6D29-3E83-4B16-99A1-3976E92AB242")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISL2NDISender
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Init([In][MarshalAs(UnmanagedType.BStr)] string initParams, [In][MarshalAs(UnmanagedType.BStr)] string fdSrcName, [In] ESyncOptions sync);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Stop();
	}
}
