/*
 * Keeps a UniformGrid filled with as many check boxes as CheckCount asks for. Each change of that
 * property calls SetCount, which trims or appends boxes so that List and Children stay in the same
 * order. A click on any box stores it in LastClicked and raises AnyClick. CheckMask and
 * IsEnabledMask pack the boxes' states into bits, with box i at bit i.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DrateBex
{
	//------------
	public class CheckList:System.Windows.Controls.Primitives.UniformGrid
	{
		public static readonly DependencyProperty		CheckCountProperty
			=DependencyProperty.Register("CheckCount", typeof(int), typeof(CheckList),
				new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsArrange|FrameworkPropertyMetadataOptions.AffectsMeasure, CheckCountChanged));
		public List<CheckBox> List;
		[Category("Common")] public int		CheckCount			{ get { return (int)GetValue(CheckCountProperty);		} set { SetValue(CheckCountProperty, value); } }
		public event EventHandler			AnyClick			;
		//-
		public		CheckList	()
		{
			List=new List<CheckBox>();
		}
		private void SetCount(int count)
		{
			while (List.Count>count)
			{
				Children.RemoveAt(List.Count-1);
				List.RemoveAt(List.Count-1);
			}
			int r=0, c=0;
			if (Columns>0 && count>0)
			{
				// Rows is rounded up so every box fits; for example, 7 boxes in 3 columns give
				// (7+2)/3 = 3 rows.
				Rows=(count+Columns-1)/Columns;
			}
			while (List.Count<count)
			{
				var ch=new CheckBox();
				ch.Margin=new Thickness(0, 2, 8, 2);
				ch.Click+=ch_Click;
				List.Add(ch);
				Children.Add(ch);
				Grid.SetRow(ch, r);
				Grid.SetColumn(ch, c);
				r++; if (r>=Rows) { r=0; c++; }
			}
		}
		void ch_Click(object sender, RoutedEventArgs e)
		{
			LastClicked=sender as CheckBox;
			if (AnyClick!=null) AnyClick(this, new EventArgs());
		}
		public CheckBox		LastClicked			;
		/// <summary>
		/// The bit doubles on each box, so boxes past the 64th get a zero bit: they always read as
		/// clear, and the setter unchecks them.
		/// </summary>
		public Int64		CheckMask			{ get { var bit=(Int64)1; Int64 ret=0; foreach (var ch in List) { if (ch.IsChecked==true) { ret|=bit; } bit<<=1; } return ret; } set { var bit=(Int64)1; foreach (var ch in List) { ch.IsChecked=(value&bit)!=0; bit<<=1; } } }
		public Int64		IsEnabledMask		{ get { var bit=(Int64)1; Int64 ret=0; foreach (var ch in List) { if (ch.IsEnabled   ) { ret|=bit; } bit<<=1; } return ret; } set { var bit=(Int64)1; foreach (var ch in List) { ch.IsEnabled=(value&bit)!=0; bit<<=1; } } }
		private static void CheckCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as CheckList).SetCount((int)e.NewValue);
		}
	}
	//------------
}
