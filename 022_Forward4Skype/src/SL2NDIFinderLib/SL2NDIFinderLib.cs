/*
 * Declares COM interop types for discovering NDI sources and for querying the format of one
 * source's stream.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SL2NDIFinderLib
{
	/// <summary>
	/// The values are explicit and not in declaration order; interleaved is 0 and progressive is 1,
	/// matching the native enumeration.
	/// </summary>
	[TypeIdentifier("3c7b346f-fd2d-43f6-8a57-fc514b8668d4", "SL2NDIFinderLib.NDI_frame_format_type_e")]
	public enum NDI_frame_format_type_e
	{
		NDI_frame_format_type_progressive = 1,
		NDI_frame_format_type_interleaved = 0,
		NDI_frame_format_type_field_0 = 2,
		NDI_frame_format_type_field_1 = 3
	}

	/// <summary>
	/// Both structs use 8-byte packing with BSTR string fields, so field order and types must match
	/// the native layout exactly.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[TypeIdentifier("3c7b346f-fd2d-43f6-8a57-fc514b8668d4", "SL2NDIFinderLib.NDISource")]
	public struct NDISource
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string ndi_name;

		[MarshalAs(UnmanagedType.BStr)]
		public string ip_address;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[TypeIdentifier("3c7b346f-fd2d-43f6-8a57-fc514b8668d4", "SL2NDIFinderLib.NDIStreamInfo")]
	public struct NDIStreamInfo
	{
		public int xres;

		public int yres;

		public uint FourCC;

		/// <summary>
		/// The rate also appears as the fraction frame_rate_N / frame_rate_D; for example, 30000
		/// over 1001 is about 29.97, alongside the double frame_rate field.
		/// </summary>
		public int frame_rate_N;

		public int frame_rate_D;

		public double frame_rate;

		public float picture_aspect_ratio;

		public int aspectX;

		public int aspectY;

		public NDI_frame_format_type_e frame_format_type;

		public int sample_rate;

		public int no_channels;

		[MarshalAs(UnmanagedType.BStr)]
		public string connection_string;
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("53E278C3-1D47-4D64-BC38-0A4B9F7302B6")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface INDIFind
	{
		/// <summary>
		/// Returns an untyped COM object that the caller casts to the interface it needs; the int
		/// flag carries a native boolean.
		/// </summary>
		[return: MarshalAs(UnmanagedType.IUnknown)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		object Find([In] int show_local_sources, [In][MarshalAs(UnmanagedType.BStr)] string groups, [In][MarshalAs(UnmanagedType.BStr)] string extra_ips, [In] int attempts, [In] int timeout);

		/// <summary>
		/// The source is passed by reference, and the filled stream info comes back through the out
		/// parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetStreamInfo([In] ref NDISource source, out NDIStreamInfo streamInfo);
	}
}
