/*
 * Draws a horizontal bar split at a fraction of its width: the part from the left edge up to Value
 * times the width is filled with LeftBrush, and the rest with RightBrush. All three properties are
 * registered with AffectsRender, so setting any of them, including through SetDuration, makes
 * OnRender draw again with the new split.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using Common;

namespace DalriFen
{
////// Отображает длительность как полосу из двух прямоугольников разных цветов.
	public class DurationBar : FrameworkElement
	{		
		#region Dependency
		/// Кисть левого (прошедшего) прямоугольника длительности.
		[Category("Brushes")]
		public Brush LeftBrush
		{
			get => (Brush)GetValue(LeftBrushProperty);
			set => SetValue(LeftBrushProperty, value);
		}
		public static readonly DependencyProperty LeftBrushProperty = DependencyProperty.Register("LeftBrush", 
			typeof(Brush), typeof(DurationBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		/// Кисть правого (остающегося) прямоугольника.
		[Category("Brushes")]
		public Brush RightBrush
		{
			get => (Brush)GetValue(RightBrushProperty);
			set => SetValue(RightBrushProperty, value);
		}
		public static readonly DependencyProperty RightBrushProperty = DependencyProperty.Register("RightBrush", 
			typeof(Brush), typeof(DurationBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
		
		/// Значение [0, 1]
		[Category("Common")]
		public double Value
		{
			get => (double)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", 
			typeof(double), typeof(DurationBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
		#endregion
		
		public DurationBar() {}
		
		protected override void OnRender(DrawingContext dc)
		{			
			// Example: Value 0.25 on a bar 200 wide gives width 50, so the left rectangle spans 0
			// to 50 and the right one 50 to 200; a part thinner than 0.1 or with a null brush is
			// not drawn.
			var width = Value.Limit(0, 1) * RenderSize.Width;
			if (width > 0.1 && LeftBrush != null)
				dc.DrawRectangle(LeftBrush, null, new Rect(0, 0, width, RenderSize.Height));
			var right = RenderSize.Width - width;
			if (right > 0.1 && RightBrush != null)
				dc.DrawRectangle(RightBrush, null, new Rect(width, 0, right, RenderSize.Height));
		}
		
		////// Задает значение Value, как отношение value и duration.
		public void SetDuration(TimeSpan value, TimeSpan duration)
		{
			var d = duration.TotalSeconds;
			var v = value.TotalSeconds.Minv(d);
			// A duration under one millisecond gives a full bar (Value 1.0) and avoids dividing by
			// zero; otherwise Value is the elapsed-to-total ratio, e.g. 30 s of 120 s gives 0.25.
			Value = d < 0.001 ? 1.0 : v / d;
		}
	}
}
