using System;
using System.Windows;
using System.Windows.Interop;

namespace BelnoTia.Windows
{
	/// <summary>
	/// Hands a WPF window to Windows Forms dialogs as their owner; null gives no owner.
	/// </summary>
	public sealed class HwndHelper : System.Windows.Forms.IWin32Window
	{
		private readonly Window _window;

		public HwndHelper(Window window)
		{
			_window = window;
		}

		public IntPtr Handle
		{
			get { return (_window != null) ? new WindowInteropHelper(_window).Handle : IntPtr.Zero; }
		}
	}
}
