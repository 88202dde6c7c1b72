/*
 * Builds labelled property rows. PropControl lays a header and a content element into a
 * three-column grid whose header column shares its width through the PropHeader size group, so
 * headers line up across rows. The subclasses put a label, a check box, a button, or a check box
 * with a button in the header, bound one-way to the control's Header property. PropFile uses its
 * button to show a folder, open or save dialog and shows the chosen path in a read-only text box.
 * PropGrid arranges any children in pairs, two per row, with gaps between rows.
 */
using EvveVex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common;

namespace DrateBex
{
	//------------
	[DesignTimeVisible(false)]
	public class PropControl : ComplexControl
	{
		public Grid	Grid	;
		//-
		public		PropControl	()
		{
			Grid=new Grid();
			Visuals.Add(Grid);
			// Column 0 holds the header, column 1 is a 4-pixel gap and column 2 holds the content;
			// the shared size group only aligns widths inside a scope that sets
			// Grid.IsSharedSizeScope.
			Grid.ColumnDefinitions.Add(new ColumnDefinition { Width=GridLength.Auto, SharedSizeGroup="PropHeader" });
			Grid.ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(4) });
			Grid.ColumnDefinitions.Add(new ColumnDefinition());
		}
		//-
		FrameworkElement _PropHeader;
		/// <summary>
		/// A new header first removes the old one from the grid, and it is inserted at index 0 so
		/// it stays first among the grid's children.
		/// </summary>
		public FrameworkElement		PropHeader		{ get { return _PropHeader; } set { if (_PropHeader!=null) { Grid.Children.Remove(_PropHeader); } _PropHeader=value; if (_PropHeader!=null) { _PropHeader.HorizontalAlignment=HorizontalAlignment.Right; _PropHeader.VerticalAlignment=VerticalAlignment.Top; Grid.SetColumn(_PropHeader, 0); Grid.Children.Insert(0, _PropHeader); } } }
		//-
		FrameworkElement _PropContent;
		public FrameworkElement		PropContent		{ get { return _PropContent; } set { if (_PropContent!=null) { Grid.Children.Remove(_PropContent); } _PropContent=value; if (_PropContent!=null) { Grid.SetColumn(_PropContent, 2); Grid.Children.Add(_PropContent); } } }
		//-
		protected override void OnContentChanged(object oldContent, object newContent)
		{
			// Content set on the control is moved into column 2 only when it is a
			// FrameworkElement; any other content leaves the content slot empty.
			PropContent=newContent as FrameworkElement;
		}
	}
	//-
	public class PropLabel : PropControl
	{
		public Label Label;
		//-
		public		PropLabel		()
		{
			Label=new Label();
			Label.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
			PropHeader=Label;
			Label.SetBinding(ContentControl.ContentProperty, 
				new Binding { Source=this, Path=new PropertyPath("Header"), Mode=BindingMode.OneWay,
			});
		}
	}
	public class PropCheckBox : PropControl
	{
		public CheckBox CheckBox;
		public event Action Click;

		public		PropCheckBox	()
		{
			CheckBox=new CheckBox();
			PropHeader=CheckBox;
			CheckBox.SetBinding(ContentControl.ContentProperty, 
				new Binding { Source=this, Path=new PropertyPath("Header"), Mode=BindingMode.OneWay,
			});
			CheckBox.Click+=CheckBox_Click;
		}
		void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			OnClick();
		}
		protected virtual void OnClick()
		{
			if (Click!=null) Click();
		}
	}
	public class PropButton : PropControl
	{
		public Button Button;
		public event Action Click;
		public		PropButton		()
		{
			Button=new Button();
			PropHeader=Button;
			Button.SetBinding(ContentControl.ContentProperty, 
				new Binding { Source=this, Path=new PropertyPath("Header"), Mode=BindingMode.OneWay,
			});
			Button.Click+=Button_Click;
		}
		void Button_Click(object sender, RoutedEventArgs e)
		{
			OnClick();
		}
		protected virtual void OnClick()
		{
			if (Click!=null) Click();
		}
	}
	public class PropCheckButton : PropControl
	{
		public CheckBox CheckBox;
		public Button Button;
		public event Action CheckBoxClick;
		public event Action Click;
		public		PropCheckButton	()
		{
			// The check box starts collapsed, so only the button shows until a caller makes the
			// check box visible.
			CheckBox=new CheckBox { Visibility=Visibility.Collapsed };
			Button=new Button();
			var sp=new StarPanel { Spacing=4 };
			PropHeader=sp;
			sp.Add(CheckBox);
			sp.Add(Button, 1);
			Button.SetBinding(ContentControl.ContentProperty, 
				new Binding { Source=this, Path=new PropertyPath("Header"), Mode=BindingMode.OneWay,
			});
			CheckBox.Click+=CheckBox_Click;
			Button.Click+=Button_Click;
		}
		void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			OnCheckBoxClick();
		}
		void Button_Click(object sender, RoutedEventArgs e)
		{
			OnClick();
		}
		protected virtual void OnCheckBoxClick()
		{
			if (CheckBoxClick!=null) CheckBoxClick();
		}
		protected virtual void OnClick()
		{
			if (Click!=null) Click();
		}
	}
	//------------
	public class PropFile : PropButton
	{
		public static readonly DependencyProperty	DialogProperty				=DependencyProperty.Register("Dialog",				typeof(DialogEnum),	typeof(PropFile),
			new FrameworkPropertyMetadata	(DialogEnum.Folder));
		public static readonly DependencyProperty	CheckFileExistProperty		=DependencyProperty.Register("CheckFileExist",		typeof(bool),		typeof(PropFile),
			new FrameworkPropertyMetadata	(true));
		public static readonly DependencyProperty	OverwritePromptProperty		=DependencyProperty.Register("OverwritePrompt",		typeof(bool),		typeof(PropFile),
			new FrameworkPropertyMetadata	(true));
		public static readonly DependencyProperty	ClearButtonProperty			=DependencyProperty.Register("ClearButton",			typeof(bool),		typeof(PropFile),
			new FrameworkPropertyMetadata	(false,		ClearButtonChangedCallback));
		public static readonly DependencyProperty	PathProperty				=DependencyProperty.Register("Path",				typeof(string),		typeof(PropFile),
			new FrameworkPropertyMetadata	(null,		PathChangedCallback));
		public static readonly DependencyProperty	FilterProperty				=DependencyProperty.Register("Filter",				typeof(string),		typeof(PropFile));
		public static readonly DependencyProperty	DefaultExtProperty			=DependencyProperty.Register("DefaultExt",			typeof(string),		typeof(PropFile));
		public static readonly DependencyProperty	DefaultPathProperty			=DependencyProperty.Register("DefaultPath",			typeof(string),		typeof(PropFile));
		static TransString mClear="#Clear";

		//-
		public enum DialogEnum
		{
			Folder,
			OpenFileFolder,
			SaveFileFolder,
			OpenFile,
			SaveFile,
			// Names of the folder choices by their dialogs
			BrowseForFolder=Folder,
			OpenFileDialog=OpenFileFolder,
		}
		//-
		public DialogEnum	Dialog						{ get { return (DialogEnum)GetValue(DialogProperty);					} set { SetValue(DialogProperty, value);				} }
		public bool			CheckFileExist				{ get { return (bool)GetValue(CheckFileExistProperty);					} set { SetValue(CheckFileExistProperty, value);		} }
		public bool			OverwritePrompt				{ get { return (bool)GetValue(OverwritePromptProperty);					} set { SetValue(OverwritePromptProperty, value);		} }
		public bool			ClearButton					{ get { return (bool)GetValue(ClearButtonProperty);						} set { SetValue(ClearButtonProperty, value);	} }
		public string		Path						{ get { return (string)GetValue(PathProperty);							} set { SetValue(PathProperty, value);					} }
		public string		Filter						{ get { return (string)GetValue(FilterProperty);						} set { SetValue(FilterProperty, value);				} }
		public string		DefaultExt					{ get { return (string)GetValue(DefaultExtProperty);					} set { SetValue(DefaultExtProperty, value);			} }
		public string		DefaultPath					{ get { return (string)GetValue(DefaultPathProperty);					} set { SetValue(DefaultPathProperty, value);			} }
		public FilterList	FilterList					;
		public string		AltPath						;
		//-
		TextBox		Text;
		Button		Clear;
		//-
		public		PropFile	()
		{
			Text=new TextBox { IsReadOnly=true };
			Clear=new Button { Style=(Style)Application.Current.FindResource("Style_BeamsButton") };
			Clear.Trans().ToolTip=mClear;
			Clear.Visibility=Visibility.Collapsed;
			var sp=new StarPanel { Spacing=4 };
			// PropContent is set directly here, and OnContentChanged is overridden to do nothing,
			// so setting Content does not replace this panel.
			PropContent=sp;
			sp.Add(Clear);
			sp.Add(Text, 1);
			//-
			Clear.Click		+=Clear_Click;
			AltPath			=CommonWork.DefaultDirectory.With('\\');
		}
		//-		
		void Clear_Click(object sender, RoutedEventArgs e)
		{
			Path=null;
			// Clearing also raises Click, but through the base class, so no dialog opens.
			base.OnClick();
		}
		//-
		private static void		ClearButtonChangedCallback	(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as PropFile).ClearButtonChanged();
		}
		private void			ClearButtonChanged			()
		{
			Clear.Visibility=ClearButton ? Visibility.Visible : Visibility.Collapsed;
		}
		//-
		private static void		PathChangedCallback			(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as PropFile).PathChanged();
		}
		private void			PathChanged					()
		{
			// The three folder modes come first in the enum, so this test shows only the directory
			// part for them and the full path for the file modes.
			Text.Text=(Dialog<=DialogEnum.SaveFileFolder) ? new Common.PathInfo(Path).Directory : Path;
		}
		//-
		protected override void OnContentChanged(object oldContent, object newContent)
		{
		}
		protected override void OnClick()
		{
			// An empty Path falls back to DefaultPath as the dialog's starting point.
			string path=Path.IsEmpty() ? DefaultPath : Path;
			var pi=new Common.PathInfo(path);
			//-
			string filter=(string)(Common.SM.New+Filter+'|'+Filter);
			//-
			switch (Dialog)
			{
				case DialogEnum.Folder:
				{
					var fb=path;
					// Cancelling any of the dialogs returns before Path changes and before Click
					// is raised.
					if (!Common.FolderBrowserDialog.Show(ref fb)) return;
					Path=fb.With('\\');
				} break;
				case DialogEnum.OpenFileFolder:
				case DialogEnum.OpenFile:
				{
					// The file name is filled in only when the path has a file part; otherwise the
					// dialog opens on the directory alone.
					var dlg=new Microsoft.Win32.OpenFileDialog
					{
						DefaultExt		=DefaultExt,
						Filter			=filter,
						CheckFileExists	=CheckFileExist,
						InitialDirectory=pi.Directory,
						FileName		=pi.FileName.IsEmpty() ? "" : path,
					};
					if (FilterList!=null) FilterList.SetFilter(dlg, Filter);
					if (!Common.FileDialog.Show(dlg, AltPath).IsTrue()) return;
					// In OpenFileFolder mode the chosen file only picks its folder, and only that
					// folder is stored.
					Path=(Dialog==DialogEnum.OpenFileFolder) ? new Common.PathInfo(dlg.FileName).Directory.With('\\') : dlg.FileName;
				} break;
				case DialogEnum.SaveFileFolder:
				case DialogEnum.SaveFile:
				{
					// With no file part, the save dialog suggests the path with "noname" appended,
					// and the overwrite prompt is off in folder mode because only the directory is
					// kept.
					var dlg=new Microsoft.Win32.SaveFileDialog
					{
						DefaultExt		=DefaultExt,
						Filter			=filter,
						InitialDirectory=pi.Directory,
						OverwritePrompt	=OverwritePrompt && Dialog!=DialogEnum.SaveFileFolder,
						FileName		=pi.FileName.IsEmpty() ? path+"noname" : path,
					};
					if (FilterList!=null) FilterList.SetFilter(dlg, Filter);
					if (!Common.FileDialog.Show(dlg, AltPath).IsTrue()) return;
					Path=(Dialog==DialogEnum.SaveFileFolder) ? new Common.PathInfo(dlg.FileName).Directory.With('\\') : dlg.FileName;
				} break;
			}
			// Click is raised only after a path was chosen.
			base.OnClick();
		}
		#region extn
		/// <summary>
		/// Lets callers open the dialog as if the button had been pressed.
		/// </summary>
		public void DoClick() { OnClick(); }
		#endregion
	}
	//------------
	public class PropGrid : Grid
	{
		//-
		public		PropGrid		()
		{
			ColumnDefinitions.Add(new ColumnDefinition { Width=GridLength.Auto		});
			ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(4,		GridUnitType.Pixel	) });
			ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(1,		GridUnitType.Star	) });
		}
		//-
		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);
			// Each child added or removed runs the layout pass again.
			PropArrange();
		}
		//-
		public void PropArrange()
		{
			int count=InternalChildren.Count;
			if (count==0) return;
			// Each pair of children needs an Auto row plus a 4-pixel gap row, so 5 children need 3
			// pairs and 6 row definitions; rows are only ever added, never removed.
			int rows=(count+1)/2;
			while (RowDefinitions.Count<rows*2)
			{
				RowDefinitions.Add(new RowDefinition { Height=GridLength.Auto	});
				RowDefinitions.Add(new RowDefinition { Height=new GridLength(4,		GridUnitType.Pixel	) });
			}
			//-
			int row=0;
			foreach (UIElement ee in InternalChildren)
			{
				int rp=row&1;
				Grid.SetColumn	(ee, rp*3);
				// Child k goes to row k rounded down to an even number, so children 0 and 1 share
				// row 0 and children 2 and 3 share row 2, which leaves the odd rows as gaps; the
				// first child of each pair sits in column 0.
				Grid.SetRow		(ee, row-rp);
				row++; 
			}
		}
		//-
		//-
	}
	//------------
}
