/*
 * Draws a horizontal bar split at a fraction of its width, with LeftBrush left of Value (clamped
 * to 0..1) and RightBrush for the rest. SetDuration turns an elapsed time and a total time into
 * that fraction.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common;

namespace DrateBex
{
	//------------
	public class DurationBar : FrameworkElement
	{
		//-
		public static readonly DependencyProperty		LeftBrushProperty				=DependencyProperty.Register("LeftBrush",			typeof(Brush),					typeof(DurationBar),
			new FrameworkPropertyMetadata	(null,			FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty		RightBrushProperty				=DependencyProperty.Register("RightBrush",			typeof(Brush),					typeof(DurationBar),
			new FrameworkPropertyMetadata	(null,			FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty		ValueProperty					=DependencyProperty.Register("Value",				typeof(double),					typeof(DurationBar),
			new FrameworkPropertyMetadata	((double)0,		FrameworkPropertyMetadataOptions.AffectsRender));
		[Category("Brushes")   ] public Brush			LeftBrush						{ get { return (Brush)GetValue(LeftBrushProperty);		} set { SetValue(LeftBrushProperty,  value); } }
		[Category("Brushes")   ] public Brush			RightBrush						{ get { return (Brush)GetValue(RightBrushProperty);		} set { SetValue(RightBrushProperty, value); } }
		[Category("Common")    ] public double			Value							{ get { return (double)GetValue(ValueProperty);			} set { SetValue(ValueProperty, value); } }


		public		DurationBar	()
		{
		}
		protected override void		OnRender					(DrawingContext dc)
		{
			var leftwidth=Value.Limit(0.0, 1.0)*RenderSize.Width;
			// A missing brush, or a part 0.1 pixel wide or less, is not drawn.
			if (leftwidth>0.1 && LeftBrush!=null)
			{
				dc.DrawRectangle(LeftBrush, null, new Rect(0, 0, leftwidth, RenderSize.Height));
			}
			// The right part starts where the left part ends, so at Value 0.25 on a 200-pixel bar
			// it spans 50 to 200.
			var rightwidth=RenderSize.Width-leftwidth;
			if (rightwidth>0.1 && RightBrush!=null)
			{
				dc.DrawRectangle(RightBrush, null, new Rect(leftwidth, 0, rightwidth, RenderSize.Height));
			}
		}
		public void				SetDuration					(TimeSpan value, TimeSpan duration)
		{
			var dtotal=duration.TotalSeconds;
			var dvalue=value.TotalSeconds.Minv(dtotal);
			// A total under a millisecond counts as finished and fills the bar; otherwise, for
			// example, 30 s of 120 s gives 0.25.
			Value=(dtotal<0.001) ? 1 : dvalue/dtotal;
		}
	}
	//------------
}
