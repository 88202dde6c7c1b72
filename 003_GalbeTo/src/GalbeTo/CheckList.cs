/*
 * A UniformGrid that keeps as many CheckBoxes as the CheckCount dependency property says and
 * reports their checked and enabled states as bit masks, with bit i standing for List[i]. A click
 * on any box is stored in LastClicked and then raised as AnyClick.
 */
namespace GalbeTo
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using Wpf = System.Windows;

	public class CheckList : UniformGrid
	{
		public event EventHandler AnyClick;
		public List<CheckBox> List;
		public CheckBox LastClicked;

		public CheckList( )
		{
			List = new List<CheckBox>( );
		}

		/// <summary>
		/// Removes boxes from the end until count remain, then adds boxes until count exist. When
		/// Columns is fixed, Rows is set to count divided by Columns, rounded up: 7 boxes in 3
		/// columns give Rows = (7+2)/3 = 3. A count of 0 removes every box and leaves Rows
		/// unchanged.
		/// </summary>
		private void SetCount( int count )
		{
			while ( List.Count > count )
			{
				Children.RemoveAt( List.Count - 1 );
				List.RemoveAt( List.Count - 1 );
			}
			// Normal layout following rows and columns
			if ( Columns > 0 && count > 0 ) Rows = (count + Columns - 1) / Columns;
			int row = 0, col = 0;
			while ( List.Count < count )
			{
				CheckBox ch = new CheckBox( );
				ch.Margin = new Wpf::Thickness( 0, 2, 8, 2 );
				ch.Click += ch_Click;
				List.Add( ch );
				Children.Add( ch );
				Grid.SetRow( ch, row );
				Grid.SetColumn( ch, col );
				row++;
				if ( row >= Rows ) { row = 0; col++; }
			}
		}

		void ch_Click( object sender, RoutedEventArgs e )
		{
			LastClicked = sender as CheckBox;
			AnyClick?.Invoke( this, new EventArgs( ) );
		}

		#region DPs

		public static readonly DependencyProperty CheckCountProperty =
			DependencyProperty.Register( "CheckCount", typeof( int ), typeof( CheckList ), new FrameworkPropertyMetadata( 0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, CheckCountChanged ) );

		[System.ComponentModel.Category( "Common" )]
		public int CheckCount
		{
			get { return (int)GetValue( CheckCountProperty ); }
			set { SetValue( CheckCountProperty, value ); }
		}

		#endregion

		#region DP callbacks
		/// <summary>
		/// Runs each time CheckCount changes and resizes the list to the new value.
		/// </summary>
		private static void CheckCountChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			(d as CheckList).SetCount( (int)e.NewValue );
		}
		#endregion

		/// <summary>
		/// Bit i is set when List[i] is checked, and an unset (null) state counts as unchecked:
		/// with boxes 0 and 2 checked the mask is 1|4 = 5. The setter checks each box whose bit is
		/// set and unchecks all the others.
		/// </summary>
		public long CheckMask
		{
			get
			{
				long tick = 1;
				long mask = 0;
				foreach ( var aa in List )
				{
					if ( aa.IsChecked == true ) mask = mask | tick;
					tick <<= 1;
				}
				return mask;
			}
			set
			{
				long tick = 1;
				foreach ( var aa in List )
				{
					aa.IsChecked = ( ( value & tick ) != 0 );
					tick <<= 1;
				}
			}
		}

		/// <summary>
		/// Works like CheckMask but reads and writes IsEnabled: with a mask of 5, only boxes 0 and
		/// 2 stay enabled.
		/// </summary>
		public long IsEnabledMask
		{
			get
			{
				long tick = 1;
				long mask = 0;
				foreach ( var aa in List )
				{
					if ( aa.IsEnabled ) mask = mask | tick;
					tick <<= 1;
				}
				return mask;
			}
			set
			{
				long tick = 1;
				foreach ( var aa in List )
				{
					aa.IsEnabled = ( ( value & tick ) != 0 );
					tick <<= 1;
				}
			}
		}
	}
}
