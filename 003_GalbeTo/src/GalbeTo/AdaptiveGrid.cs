/*
 * A panel that lays its children out in a uniform grid, choosing the column count that gives the
 * largest cells for the available size and the CellProportion width-to-height ratio.
 * MeasureOverride calls CalcSize, which stores CellSize, Columns and Rows in fields.
 * ArrangeOverride then reads those fields, so it depends on a measure pass having run first.
 */
using Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalbeTo
{
	public class AdaptiveGrid : Panel
	{
		[System.ComponentModel.Category("Layout")]
		public double CellProportion { get { return (double)GetValue(CellProportionProperty); } set { SetValue(CellProportionProperty, value); } }
		public static readonly DependencyProperty CellProportionProperty = DependencyProperty.Register("CellProportion", typeof(double), typeof(AdaptiveGrid), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		[System.ComponentModel.Category("Layout")]
		public double Spacing { get { return (double)GetValue(SpacingProperty); } set { SetValue(SpacingProperty, value); } }
		public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register("Spacing", typeof(double), typeof(AdaptiveGrid), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));


		public AdaptiveGrid()
		{
		}

		protected override bool HasLogicalOrientation { get { return false; } }

		protected override Size MeasureOverride(Size availableSize)
		{
			// Children are measured at the computed cell size, and the panel then claims the whole
			// available size.
			CalcSize(availableSize);
			foreach (UIElement child in InternalChildren)
			{
				child.Measure(CellSize);
			}
			return availableSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var cw = CellSize.Width;
			var ch = CellSize.Height;
			var sp = Spacing;
			var x = 0.0;
			var y = 0.0;
			int r = 0;
			int c = 0;
			foreach (UIElement child in InternalChildren)
			{
				child.Arrange(new Rect(x, y, cw, ch));
				c += 1; x += cw + sp;
				// Wraps to the next row once Columns cells are placed, moving down by one cell
				// height plus Spacing.
				if (c == Columns)
				{
					c = 0; r += 1;
					x = 0; y += ch + sp;
				}
			}
			return finalSize;
		}

		int Columns; int Rows;
		Size CellSize;
		private void CalcSize(Size size)
		{
			CellSize = size;
			Columns = 1; Rows = 1;
			int c = InternalChildren.Count;
			// With zero or one child the single cell takes the whole available size.
			if (c < 2) return;
			// Dividing the width by the proportion turns it into an equivalent height, so both
			// limits below compare cell heights.
			var proportion = CellProportion.Limit(0.1, 10);
			var sizeByWidth = size.Width / proportion;
			var sizeByHeight = size.Height;
			// Examining if columns = 1 ... c
			var maxSize = 0.0;
			int columns = 1;
			// Example: 5 children, 300x200, proportion 1; 1 to 5 columns give 40, 66.7, 100, 75
			// and 60, so 3 columns win. The strict comparison keeps the smaller column count on a
			// tie.
			for (int cc = 1; cc <= c; cc ++)
			{
				var rows = (c + cc - 1) / cc;
				var cs = Math.Min(sizeByWidth / cc, sizeByHeight / rows);
				if (cs > maxSize) { columns = cc; maxSize = cs; }
			}
			// Calculate cell size
			var r = (c + columns - 1) / columns;
			var sp = Spacing;
			// Spacing is only subtracted here, after the column count has been chosen, and is
			// clamped so a cell never gets a negative size.
			var cw = Math.Max(0, (size.Width - sp * (columns - 1)) / columns);
			var ch = Math.Max(0, (size.Height - sp * (r - 1)) / r);
			CellSize = new Size(cw, ch);
			Columns = columns;
			Rows = r;
		}
	}
}
