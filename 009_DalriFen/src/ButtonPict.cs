/*
 * Lets a button show a picture loaded from a file in place of its own content. Whenever no bitmap
 * is obtained for the file, it falls back to the image and content the button held when it was
 * wrapped.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using DrateBex;
using EvveVex;

namespace DalriFen
{
	public class ButtonPict
	{
		Button Button;
		object Image;
		object Content;

		public ButtonPict( Button button )
		{
			Button = button;
			Image = button.GetImageContent();
			Content = button.Content;
		}

		public void Show( string file )
		{
			BitmapSource bitm = MoviePicture.GetBitmap( file );

			if( bitm == null )
			{
				Button.SetImageContent( Image );
				Button.Content = Content;
				Button.VerticalContentAlignment = VerticalAlignment.Center;
			}
			else
			{
				Button.SetImageContent( null );
				// The thumbnail replaces the whole content and is fixed at 46 by 32.
				Button.Content = new Image() { Source = bitm, Width = 46, Height = 32 };
				Button.VerticalContentAlignment = VerticalAlignment.Top;
			}
		}
	}
}
