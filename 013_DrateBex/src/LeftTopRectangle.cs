/*
 * Draws a yellow border in the top-left cell of a 2x2 star grid, sized to fractions dx and dy of
 * the control. SetMatch hides it on a match and otherwise sizes it by the inverse ratios.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DrateBex;
using EvveVex;
using Common;

namespace DrateBex
{
	//------------
	public class LeftTopRectangle :Grid
	{
		public Border		Border=new Border { BorderThickness=new Thickness(2), BorderBrush=Brushes.Yellow};


		public				LeftTopRectangle		()
		{
			Children.Add(Border);
			SetRectangle(1, 1);
		}
		public void			SetRectangle			(double dx, double dy)
		{
			ColumnDefinitions.Clear();
			ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(dx,		GridUnitType.Star)	});
			// The second column takes the rest, floored at zero, so dx 0.6 gives star widths 0.6
			// and 0.4, and dx above 1 gives the border the full width.
			ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength((1-dx).Maxv(0),GridUnitType.Star)	});
			RowDefinitions.Clear();
			RowDefinitions.Add(new RowDefinition	   { Height=new GridLength(dy,		GridUnitType.Star	)});
			RowDefinitions.Add(new RowDefinition	   { Height=new GridLength((1-dy).Maxv(0),GridUnitType.Star)	});
		}
		public void			SetMatch				(bool match, double dx, double dy)
		{
			Visibility=match ? Visibility.Hidden : Visibility.Visible;
			if (!match)
			{
				// Division of doubles never throws, so a zero ratio is tested first and falls
				// back to 1.
				try { dx=dx!=0 ? 1/dx : 1; } catch { dx=1; }
				try { dy=dy!=0 ? 1/dy : 1; } catch { dy=1; }
				SetRectangle(dx, dy);
			}
		}
	}
	//------------
}
