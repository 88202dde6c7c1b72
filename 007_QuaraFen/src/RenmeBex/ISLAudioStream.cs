using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace RenmeBex
{
	/// <summary>
	/// Same GUID as QuaraFen.ISLAudioStream; ComImport binds it to the existing COM interface.
	/// </summary>
	[ComConversionLoss()]
	[Guid("17361229-7731-458F-8C91-3005BEAF423B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport()]
	public interface ISLAudioStream
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetBufferPointer([Out] IntPtr ppData, out int plSize);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ConfirmBuffer(int lSize);
	}
}
