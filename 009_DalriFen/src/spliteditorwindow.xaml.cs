/*
 * Splits one media item into pieces of equal length in a modal dialog and returns the resulting
 * schedule entries. Call runs CallEditor on the window held by Info, which loads the header
 * settings, starts with two parts and shows the dialog. Split keeps Parts, the list of In/Out
 * ranges and titles, and MakeItems rebuilds Items from Parts and the current settings and hands
 * them to splitList. Edits made in splitList come back through NameChanged and TrimChanged, which
 * update Parts. CheckOk disables OK while any IsBack item is shorter than one second.
 */
using EvveVex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;
using System.Windows.Media.Effects;

namespace DalriFen
	{
	///<summary>
	///Interaction logic for SplitEditorWindow.xaml
	///</summary>
	public partial class SplitEditorWindow : Window
		{
		static SetsSplitEditor Sets = Settings.Instance.SplitEditor;
		static WindowSaveInfo<SplitEditorWindow> Info = new WindowSaveInfo<SplitEditorWindow>(null);

		/// <summary>
		/// Returns true only when the dialog is confirmed; list is filled either way.
		/// </summary>
		public static bool Call(AirItem item, out List<AirItem> list)
			{
			Info.CreateItem();
			return Info.Instance.CallEditor(item, out list);
			}
		string DefPartHeader, DefInsertionHeader;
		static TransString mPart = "#Part", mInsertion = "#Insertion";
		/// <summary>
		/// One piece of the split: its range within the original, the title of its part header and
		/// the title of the insertion marker that follows it.
		/// </summary>
		private class Part
			{
			public TimeSpan In, Out;
			public string PartComment, InsertComment;
			}
		List<Part> Parts;
		List<AirItem> Items;
		AirItem Original;

/***************/
		public SplitEditorWindow()
			{
			InitializeComponent();
			Parts=new List<Part>();
			Items=new List<AirItem>();
			}
/***************/
		bool CanInput = false;
		public bool CallEditor(AirItem item, out List<AirItem> list)
			{
			Original = item;

			Owner = Application.Current.MainWindow;
			// Falls back to the translated defaults when the setting holds no string.
			DefPartHeader = Sets.PartHeader.Str??mPart;
			DefInsertionHeader = Sets.InsertHeader.Str??mInsertion;

			checkParts.IsChecked=Sets.DoPart.Val;
			textParts.Text = Sets.PartHeader.Str;
			checkInsertion.IsChecked=Sets.DoInsert.Val;
			textInsertion.Text=Sets.InsertHeader.Str;
			checkBlocks.IsChecked=Sets.CommentsAsBlocks.Val;
			
			EnComments();

			Split(2);
			bool ret= ShowDialog()==true;
			// list is the window's own Items list, not a copy.
			list=Items;
			return ret;
			}
		void EnComments()
			{
			textParts.IsEnabled=buttonApplyParts.IsEnabled=Sets.DoPart.Val;
			textInsertion.IsEnabled=buttonApplyInsertion.IsEnabled=Sets.DoInsert.Val;
			}
		/// <summary>
		/// n is the 1-based part number, combined with the current header text.
		/// </summary>
		string DefPart(int n)  { return Common.SM.New +DefPartHeader-n; }
		string DefInsert(int n){ return Common.SM.New + DefInsertionHeader-n; }
/***************/
		void Split(int count)
			{
			// count is the number of parts, limited to 2..51 by Limit; textNumber shows the number
			// of cuts, count-1.
			count=count.Limit(2, 51);
			// With an unchanged count the current ranges are kept, including any trims.
			if(count==Parts.Count) return;

			CanInput=false;
			textNumber.Text=(count-1).ToString();
				
			if(Parts.Count>count)
				{
				Parts.RemoveRange(count, Parts.Count-count);
				Parts.LLast().InsertComment=DefInsert(count);
				}
			else
				{
				// Numbering continues after the existing parts, so their titles are kept.
				for(int i=Parts.Count+1; i<=count; i++)
					{
					Parts.Add(new Part()
						{ 
						 PartComment=DefPart(i)
						,InsertComment=DefInsert(i)
						});
					}
				}
			// Every change of count discards trims and divides evenly: a 90 s original starting at
			// 10 s in 3 parts gives 10–40, 40–70 and 70–100 s.
			TimeSpan s=TimeSpan.FromSeconds(Original.Duration.TotalSeconds/count);
			TimeSpan so=Original.In;
			foreach(Part p in Parts)
				{
				p.In=so;
				p.Out=so+s;
				so+=s;
				}
			MakeItems();
			CanInput=true;
			}
/***************/
		void MakeItems()
			{
			bool part=Sets.DoPart.Val;
			bool ins=Sets.DoInsert.Val;
			bool comm=Sets.CommentsAsBlocks.Val;
			// Per part, the order is: optional part header, the media piece, then an insertion
			// marker between pieces but not after the last. With blocks on, each header is a
			// WaitFollow item, and each one after the first is preceded by a Summary item.
			Items.Clear();

			for(int i=0; i<Parts.Count; i++)
				{
				Part p=Parts[i];

				if(part)
					{
					if(comm)
						{
						if(Items.Count>0) Items.Add(new AirItem(CmdEnum.Summary, 0));
						Items.Add(new AirItem(CmdEnum.WaitFollow, 0)
							{
							 Channel=i+1
							,DefaultId=i
							,Title=p.PartComment
							,IsChecked=false
							});
						}
					else Items.Add(new AirItem(CmdEnum.Comment, 0)
						{
						 Channel=i+1
						,DefaultId=i
						,Title=p.PartComment
						,IsChecked=false
						});
					}

				// DefaultId ties every generated item to its index in Parts, and the handlers
				// below rely on it. Channel goes to the header when headers exist, otherwise to
				// the piece.
				AirItem fi=new AirItem(Original.Cmd, 0)
					{
					 Channel=part?0:i+1
					,DefaultId=i
					,Title=Original.Title
					,FileDuration=Original.FileDuration,
					};
				fi.File=new MediaFileInfo(Original.File);
				fi.SetInOut(p.In, p.Out, false);
				Items.Add(fi);

				if(ins&&i<(Parts.Count-1))
					{
					if(comm)
						{
						Items.Add(new AirItem(CmdEnum.Summary, 0));
						// IsChecked true marks an insertion title and false a part title;
						// splitList_NameChanged uses this to pick the comment to update.
						Items.Add(new AirItem(CmdEnum.WaitFollow, 0)
							{
							 DefaultId=i
							,Title=p.InsertComment
							,IsChecked=true
							});
						}		
					else Items.Add(new AirItem(CmdEnum.Comment, 0)
						{
						 DefaultId=i
						,Title=p.InsertComment
						,IsChecked=true
						});	
					}
				}

			CheckOk();
			splitList.Items=Items;
			splitList.listSchedule.SetItems(Items, 0);
			}
		void CheckOk()
			{
			bool ok=false;
			TimeSpan sum=TimeSpan.Zero;
			foreach(AirItem ai in Items)
				{
				if(ai.IsBack())
					{
					// sum is replaced, not added to, so each Summary receives the duration of the
					// latest IsBack item before it.
					sum=ai.Duration;
					if(sum<TimeSpan.FromSeconds(1)){ ai.State=StateEnum.Error; ok=true; }
					else ai.State=StateEnum.None;
					}
				else if(ai.IsSummary())
					{
					ai.Duration=sum;
					sum=TimeSpan.Zero;
					}
				}
			buttonOk.IsEnabled=!ok;
			}

//All controls

		private void buttonMinus_Click(object sender, RoutedEventArgs e)
			{
			Split(Parts.Count-1);
			}
		private void buttonPlus_Click(object sender, RoutedEventArgs e)
			{
			Split(Parts.Count+1);
			}
		private void textNumber_LostFocus(object sender, RoutedEventArgs e)
			{
			// The box holds the number of cuts, so one is added to get the part count.
			Split(textNumber.Text.Trim().ToIInt(0)+1);
			}
		private void checkParts_Click(object sender, RoutedEventArgs e)
			{
			Sets.DoPart.Val=checkParts.IsChecked==true;
			EnComments();
			MakeItems();
			}
		private void checkInsertion_Click(object sender, RoutedEventArgs e)
			{
			Sets.DoInsert.Val=checkInsertion.IsChecked==true;
			EnComments();
			MakeItems();
			}
		private void checkBlocks_Click(object sender, RoutedEventArgs e)
			{
			Sets.CommentsAsBlocks.Val=checkBlocks.IsChecked==true;
			MakeItems();
			}
		private void textParts_TextChanged(object sender, TextChangedEventArgs e)
			{
			// Only titles made later use the new header; the Apply buttons rename the existing
			// ones.
			Sets.PartHeader.Str=DefPartHeader=textParts.Text;
			}
		private void textInsertion_TextChanged(object sender, TextChangedEventArgs e)
			{
			Sets.InsertHeader.Str=DefInsertionHeader=textInsertion.Text;
			}
		private void buttonApplyParts_Click(object sender, RoutedEventArgs e)
			{
			// Renumbers every part title from 1, overwriting titles edited in the list.
			for(int i=0; i<Parts.Count; i++)
				Parts[i].PartComment=DefPart(i+1);
			MakeItems();
			splitList.Update();
			}
		private void buttonApplyInsertion_Click(object sender, RoutedEventArgs e)
			{
			for(int i=0; i<Parts.Count; i++)
				Parts[i].InsertComment=DefInsert(i+1);
			MakeItems();
			splitList.Update();
			}
/***************/
		private void splitList_NameChanged(AirItem obj)
			{
			int p=obj.DefaultId;
			if(p<0 || p>=Parts.Count) return;

			if(obj.IsChecked) Parts[p].InsertComment=obj.Title;
			else Parts[p].PartComment=obj.Title;
			}

		private void splitList_TrimChanged(AirItem obj)
			{
			int idx=obj.DefaultId;
			if(idx<0 || idx>=Parts.Count) return;

			// Moving a piece's In also moves the previous piece's Out; earlier parts then go
			// through Minv against it. With three 30 s parts from 0, moving part 1's In to 20 s
			// makes part 0 run 0–20 s.
			TimeSpan i=obj.In;
			Parts[idx].In=i;
			if(idx>0) Parts[idx-1].Out=i;

			for(int j=idx-1; j>=0; j--)
				{
				Parts[j].In=Parts[j].In.Minv(i);
				Parts[j].Out=Parts[j].Out.Minv(i);
				}

			// The Out side mirrors this: the next piece's In follows, and later parts go through
			// Maxv.
			i=obj.Out;
			Parts[idx].Out=i;
			if(idx<(Parts.Count-1)) Parts[idx+1].In=i;

			for(int j=idx+1; j<Parts.Count; j++)
				{
				Parts[j].In=Parts[j].In.Maxv(i);
				Parts[j].Out=Parts[j].Out.Maxv(i);
				}
			
			// Writes the new ranges back to each IsBack item through its DefaultId.
			foreach(AirItem ai in Items)
				{
				if(ai.IsBack())
					{
					Part p=Parts[ai.DefaultId];
					ai.SetInOut(p.In, p.Out, false);
					}
				}

			CheckOk();
			splitList.Update();
			}

/***************/
		private void buttonOk_Click(object sender, RoutedEventArgs e)
			{
			DialogResult=true;
			}
/*********/
		private void buttonCancel_Click(object sender, RoutedEventArgs e)
			{
			DialogResult=false;
			}
		}
	}
