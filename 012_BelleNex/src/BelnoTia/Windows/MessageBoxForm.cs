using System.Windows;

namespace BelnoTia.Windows
{
	/// <summary>
	/// Message box owned by a WPF window; without an owner it is shown on its own.
	/// </summary>
	public static class MessageBoxForm
	{
		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			if(owner != null && owner.IsVisible)
				return MessageBox.Show(owner, text, caption, button, image);
			return MessageBox.Show(text, caption, button, image);
		}
	}
}
