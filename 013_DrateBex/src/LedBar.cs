/*
 * Fills its area with equal-width vertical strips, one per brush in Brushes, separated by Spacing.
 * Edits to the list redraw the control through its Changed event, and the list starts with red and
 * green.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
    
namespace DrateBex
{  
	public class LedBar :FrameworkElement
	{
		public static readonly DependencyProperty		SpacingProperty			=DependencyProperty.Register("Spacing",	typeof(double),	typeof(LedBar),
			new FrameworkPropertyMetadata	(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
		[Category("Common")] public double				Spacing					{ get { return (double)GetValue(SpacingProperty); } set { SetValue(SpacingProperty, value); } }
		Common.ListNotify<Brush>	_Brushes;
		public IList<Brush>			Brushes					{ get { return _Brushes; } }
		public				LedBar		()
		{
			_Brushes=new Common.ListNotify<Brush>();
			_Brushes.Add(System.Windows.Media.Brushes.Red);
			_Brushes.Add(System.Windows.Media.Brushes.Green);
			_Brushes.Changed+=ColorsChanged;
		}
		void ColorsChanged(object sender)
		{
			InvalidateVisual();
		}
		protected override void		OnRender	(DrawingContext dc)
		{
			int count=_Brushes.Count;
			if (count==0) return;
			if (count==1)
			{
				// A single brush fills the whole area with no gaps.
				dc.DrawRectangle(_Brushes[0], null, new Rect(RenderSize));
				return; 
			}
			var spacing=Spacing;
			var width=RenderSize.Width;
			var height=RenderSize.Height;
			// If the gaps alone would take the whole width, spacing is dropped; otherwise, for
			// example, 3 brushes on width 100 with spacing 10 give strips of (100-20)/3 ≈ 26.7.
			if (spacing*(count-1)>=width) spacing=0;
			var cwidth=(width-spacing*(count-1))/count;
			double left=0;
			foreach (var b in _Brushes)
			{
				dc.DrawRectangle(b, null, new Rect(left, 0, cwidth, height));
				left+=cwidth+spacing;
			}
		}
	}
}
