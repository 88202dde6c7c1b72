/*
 * Runs a media player that binds grid buttons on tabs to files and plays them one at a time on a
 * playback board through a title run-time manager. Choosing a board in the CurBoard setter builds
 * the manager and one clInterface per run-time object on a background thread. A button click
 * claims an interface in Arm state and loads its file. A 100 ms timer then polls every claimed
 * interface and resolves the pending QueuedForStart, WaitingForStart, WaitingForBePrepared and
 * WaitingForStop fields into prepared, run and stop events. Hotkeys, GPI events and MIDI controls
 * are kept as clPseudoClick entries in the shared static PseudoClicks list; they replay the click,
 * Take or Stop path, or switch tabs. The static w_Main, ButtonsCollection, TitleMgr and
 * PseudoClicks are shared with tabs and dialogs, so w_Main must be set before any clTab is
 * created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.IO;
using System.Text;
using System.Linq;
using Microsoft.Win32;
using MivaRia;
using SLTMTitleRunTime;
using System.Windows.Media;
using System.Diagnostics;

namespace FDPlayer4VJ
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Shared with tabs and dialogs; LoadConfig empties it and puts back only the Take and Stop
		/// buttons before a configuration file is read.
		/// </summary>
		public static clButtonsCollection ButtonsCollection;
		public static Translator Trans;
		public ButtonLayoutDialog w_ButtonLayoutDialog;
		public ButtonSettingsWindow w_ButtonSettingsWindow;
		public TabPropertiesWindow w_TabPropertiesWindow;
		public int NumObjects;

		/// <summary>
		/// Created by the CurBoard setter and uninitialized and released there when another board
		/// is chosen; null while no board has been set up.
		/// </summary>
		public static SLTMTitleRunTime.ISLTMTitleRunTimeMgr TitleMgr = null;
		/// <summary>
		/// The cast asks the manager for its audio interface; if the object does not support it,
		/// the exception is swallowed and null is returned, so Volume reads NaN, Mute reads false
		/// and writes to either are dropped.
		/// </summary>
		private SLTMTitleRunTime.ISLTMTitleAudio AudioMgr
		{
			get
			{
				if (TitleMgr == null)
					return null;
				SLTMTitleRunTime.ISLTMTitleAudio Result = null;
				try
				{
					Result = (SLTMTitleRunTime.ISLTMTitleAudio)TitleMgr;
				}
				catch
				{ }
				return Result;
			}
		}
		/// <summary>
		/// StartPlaying assigns the button's VolumeDb here just before each start, so the level
		/// follows the button that is playing.
		/// </summary>
		public double Volume
		{
			get { return (AudioMgr != null) ? AudioMgr.Volume : double.NaN; }
			set
			{
				if (AudioMgr == null)
					return;

				AudioMgr.Volume = value;
			}
		}
		public bool Mute
		{
			get { return (AudioMgr == null) ? false : AudioMgr.Mute; }
			set
			{
				if (AudioMgr == null)
					return;
				AudioMgr.Mute = value;
			}
		}
		/// <summary>
		/// Mirrors the checkbox in the button layout dialog; when it is checked,
		/// MainWindow_OnInterfacePrepared starts playback as soon as a load finishes instead of
		/// waiting for Take.
		/// </summary>
		public bool AutoTake
		{
			get { return (bool)w_ButtonLayoutDialog.cb_AutoTake.IsChecked; }
			set
			{
				w_ButtonLayoutDialog.cb_AutoTake.IsChecked = value;
			}
		}

		public static int TabsCount = 1;  // кол-во независимых областей 
		public static int ButtonsPerChain = 4; // максимальное количество кнопок в области 
		public static int ButtonsChainsCount = 3; // высота область
		public static bool ConfigLoaded = false;
		/// <summary>
		/// Single list of hotkey, GPI and MIDI bindings for tabs and grid positions; its
		/// collection-changed handler keeps each binding value on at most one entry.
		/// </summary>
		public static clPseudoClicks PseudoClicks = new clPseudoClicks();
		static TransString ts_CurrentBoardisnotresponding = "#Current board is not responding";
		static TransString ts_Attention = "#Attention!";
		static TransString ts_Playingdeviceisnotdefined = "#Playing device is not defined";
        public static TransString ts_Volume = "#Volume, dB: ";
        public static TransString ts_Duration = "#Duration: ";
        public static TransString ts_FileNotDefined = "#File is not defined";
        public static TransString ts_Hotkey = "#Hotkey: ";
        public static TransString ts_GPIevent = "#GPI event: ";
        public static TransString ts_MidiControl = "#Midi control: ";
        static TransString ts_BoardIsNotDefined = "#Board is not defined";
        static TransString ts_InitializationofBoard = "#Board initialization";
        static TransString ts_BadFormatOfConfFile = "#Bad format of configuration file";
        static TransString ts_Configurationfileisnotfound = "#Configuration file is not found";
        static TransString ts_Cannotinitboard = "#Cannot initialize board";
        #region Закрытие
        static public bool AbsClosing = false;
		#endregion Закрытие
		#region
		public static int ButtonFontSize = 12;
		#endregion
		#region Доп параметры
        public static TransString ts_CantStartPlaying = "#Can't start playing";
		#endregion Доп параметры
		#region Вкладки
		/// <summary>
		/// A tab page that owns a star-sized grid of clSmartButton cells. It exposes tab-level
		/// hotkey, GPI and MIDI bindings through a PseudoClicks entry keyed by its header, and it
		/// accepts single media files dragged onto its buttons.
		/// </summary>
		public class clTab : TabItem
		{
			public Grid gr_ButtonsGrid;
			/// <summary>
			/// Used only by newButton_DragEnter, to classify a dragged file by type.
			/// </summary>
			MovieListLibraryLib.SLTMMovieCreator movie;
			/// <summary>
			/// Built fresh on each read from the grid children, so it reflects buttons added or
			/// removed by DrawButtonPanel; children that are not buttons are skipped.
			/// </summary>
			public List<clSmartButton> Buttons
            {
				get
				{
					List<clSmartButton> Res = new List<clSmartButton>();
					foreach (FrameworkElement e in gr_ButtonsGrid.Children)
					{
						if (e is clSmartButton)
							Res.Add(e as clSmartButton);
					}
					return Res;
				}
            } 
			// <summary>
			// Функция рисования грида вкладки. Создаёт определённое количество столбцов и строк в соответствии с настройками, затем создаёт кнопки и добавляет их в грид
			// </summary>
			public void DrawButtonPanel()
			{
				// With zero columns or zero rows nothing is drawn and the existing children stay
				// where they are.
				if (ButtonsPerChain == 0 || ButtonsChainsCount == 0)
					return;

				gr_ButtonsGrid.Visibility = Visibility.Visible;

				// Рисуем Кнопки

				gr_ButtonsGrid.ColumnDefinitions.Clear();
				gr_ButtonsGrid.RowDefinitions.Clear();

				// Each cell is three tracks of 0.1, 0.8 and 0.1 star, so a button takes 80% of its
				// cell and the gap between neighbours is twice the edge margin. With
				// ButtonsPerChain = 4 the grid gets 12 columns, and each button column holds 0.8
				// of 4 stars in total, a fifth of the width.
				GridLength g_Btn = new GridLength(0.8, GridUnitType.Star);
				GridLength g_Space = new GridLength(0.1, GridUnitType.Star);

				// Столбцы
				for (int x = 0; x < ButtonsPerChain; x++)
				{
					ColumnDefinition cd = new ColumnDefinition();
					cd.Width = g_Space;
					gr_ButtonsGrid.ColumnDefinitions.Add(cd);

					cd = new ColumnDefinition();
					cd.Width = g_Btn;
					gr_ButtonsGrid.ColumnDefinitions.Add(cd);

					cd = new ColumnDefinition();
					cd.Width = g_Space;
					gr_ButtonsGrid.ColumnDefinitions.Add(cd);
				}

				// Строки
				for (int y = 0; y < ButtonsChainsCount; y++)
				{
					RowDefinition rd = new RowDefinition();
					rd.Height = g_Space;
					gr_ButtonsGrid.RowDefinitions.Add(rd);

					rd = new RowDefinition();
					rd.Height = g_Btn;
					gr_ButtonsGrid.RowDefinitions.Add(rd);

					rd = new RowDefinition();
					rd.Height = g_Space;
					gr_ButtonsGrid.RowDefinitions.Add(rd);
				}
				// With ButtonsChainsCount = 3 this gives 3 × 3 + 1 = 10 rows; the extra bottom
				// track adds a margin under the last row of buttons.
				gr_ButtonsGrid.RowDefinitions.Add(new RowDefinition() { Height = g_Space });   // Последняя пустая строка для отступа

				// Очищаем лишние

				int x1, y1;

				for (int i = 0; i < gr_ButtonsGrid.Children.Count; i++)
				{
					// Converts a grid column back to a cell index: a button at column x*3+1 maps
					// back to x, e.g. column 7 gives (7-1)/3 = 2. Integer division truncates
					// toward zero, so a child still at column 0 maps to cell 0 rather than -1.
					// Children whose cell lies outside the new size are removed.
					x1 = (Grid.GetColumn(gr_ButtonsGrid.Children[i]) - 1) / 3;
					y1 = (Grid.GetRow(gr_ButtonsGrid.Children[i]) - 1) / 3;
					if (y1 >= MainWindow.ButtonsChainsCount || x1 >= MainWindow.ButtonsPerChain)
					{
						gr_ButtonsGrid.Children.RemoveAt(i);
						if (i > 0)
							i--;
					}
				}

				// Новые кнопки

				clSmartButton bnewone;
				for (int x = 0; x < ButtonsPerChain; x++)
					for (int y = 0, k = 0; y < ButtonsChainsCount; y++)
					{
						// The shared collection is asked first, and the grid is searched only when
						// it has no button for this tab and cell. The index k is declared once per
						// column and kept across rows, so the search for a later row resumes at
						// the child where the previous row's match was found.
						bnewone = MainWindow.ButtonsCollection.GetButtonByPosition(this, x, y);
						if (bnewone == null)
							for (; k < gr_ButtonsGrid.Children.Count; k++)
							{
								x1 = (Grid.GetColumn(gr_ButtonsGrid.Children[k]) - 1) / 3;
								y1 = (Grid.GetRow(gr_ButtonsGrid.Children[k]) - 1) / 3;
								if (y1 == y && x1 == x)
								{
									bnewone = gr_ButtonsGrid.Children[k] as clSmartButton;
									break;
								}
                            }

						if (k > gr_ButtonsGrid.Children.Count)
							return;

						// An empty cell gets a new button. Found and new buttons alike are then
						// placed at column x*3+1 and row y*3+1.
						if (bnewone == null)
							bnewone = new clSmartButton();

						Grid.SetColumn(bnewone, x * 3 + 1);
						Grid.SetRow(bnewone, y * 3 + 1);

						if (!gr_ButtonsGrid.Children.Contains(bnewone))
							gr_ButtonsGrid.Children.Add(bnewone);

						bnewone.ContextMenu = w_Main.cm_BtnContextMenu;
						bnewone.AllowDrop = true;

						// Each handler is detached before it is attached again, so redrawing an
						// existing button leaves one subscription per event instead of stacking
						// duplicates.
						bnewone.Click -= w_Main.NewBut_Click;
						bnewone.Click += w_Main.NewBut_Click;
						bnewone.Drop -= newButton_Drop;
						bnewone.Drop += newButton_Drop;
						bnewone.DragEnter -= newButton_DragEnter;
						bnewone.DragEnter += newButton_DragEnter;
						bnewone.DragLeave -= newButton_DragLeave;
						bnewone.DragLeave += newButton_DragLeave;

						// Position holds the cell index, not the grid column; GetButtonsAtPos and
						// position bindings match buttons by this value. TabHeader is what
						// FindButtonsAndTabsByPC compares with the selected tab's header.
						bnewone.Position = new Point(x, y);
						bnewone.FontSize = ButtonFontSize;
						bnewone.TabHeader = Header as string;

						// Registered on every redraw, for reused and new buttons alike.
						MainWindow.ButtonsCollection.AddButton(bnewone);
					}

            }

			/// <summary>
			/// Removes the highlight set by newButton_DragEnter when the pointer leaves without
			/// dropping.
			/// </summary>
			private void newButton_DragLeave(object sender, System.Windows.DragEventArgs e)
			{
				clSmartButton b = sender as clSmartButton;
				b.Border = ButtonBorder.NoBorder;
			}
			/// <summary>
			/// Returns the PseudoClicks entry whose TabName equals this tab's header and creates
			/// and adds one on first access. Adding it raises the list's change handler, which
			/// hooks the new entry into duplicate removal. Because the match is on header text, the
			/// binding follows the header string rather than the tab object.
			/// </summary>
			private clPseudoClick PseudoClick
			{
				get
				{
					clPseudoClick pc = PseudoClicks.GetPClickByTab(this);
					if (pc == null)
					{
						pc = new clPseudoClick();
						pc.TabName = Header as string;
						PseudoClicks.Items.Add(pc);
					}
					return pc;
				}
			}
			public clHotKey Hotkey
			{
				set { PseudoClick.Hotkey = value; }
				get { return PseudoClick.Hotkey; }
			}
			public string GPIObjName
			{
				set { PseudoClick.GPIName = value; }
				get { return PseudoClick.GPIName; }
			}
			public clMidiControl MidiControl
			{
				get { return PseudoClick.MidiControl; }
				set { PseudoClick.MidiControl = value; }
			}
			ToolTip tt;
			Grid gr_ToolTip;

			TextBlock tbl_ttHotkey;
			TextBlock tbl_ttGPI;
			TextBlock tbl_ttMidi;
			/// <summary>
			/// Lays out three rows for the hotkey, GPI and MIDI lines. Their text is written by the
			/// ToolTipOpening handler set in the constructor, so the tooltip shows the bindings as
			/// they are at the moment it opens.
			/// </summary>
			void FillTooltip()
			{
				gr_ToolTip.Children.Clear();
				for (int i = 0; i < 3; i++)
					gr_ToolTip.RowDefinitions.Add(new RowDefinition());

				gr_ToolTip.Children.Add(tbl_ttHotkey);
				Grid.SetRow(tbl_ttGPI, 1);
				gr_ToolTip.Children.Add(tbl_ttGPI);
				Grid.SetRow(tbl_ttMidi, 2);
				gr_ToolTip.Children.Add(tbl_ttMidi);

				tt.Content = gr_ToolTip;
				ToolTip = tt;
			}
			/// <summary>
			/// Needs w_Main to be set already, because the tab takes its context menu from it and
			/// DrawButtonPanel wires buttons to its handlers. The header is assigned before the
			/// grid is drawn so that every button records it as TabHeader.
			/// </summary>
			public clTab(string sHeader)
			{
				gr_ButtonsGrid = new Grid();
				movie = new MovieListLibraryLib.SLTMMovieCreatorClass();

				tt = new ToolTip();

				gr_ToolTip = new Grid();
				tbl_ttHotkey = new TextBlock();
				tbl_ttGPI = new TextBlock();
				tbl_ttMidi = new TextBlock();

				this.AddChild(gr_ButtonsGrid);

                this.ContextMenu = w_Main.cm_TabContextMenu;
                Header = sHeader;

                DrawButtonPanel();

				// Rewritten on every opening. An empty hotkey, an empty MIDI control or a GPI name
				// of "" shows the translated "not defined" text after the label; otherwise the key
				// names, the GPI object name or the MIDI code and channel are shown.
				ToolTipOpening += new ToolTipEventHandler(delegate(object s, ToolTipEventArgs e)
				{
					if (Hotkey.IsEmpty)
						tbl_ttHotkey.Text = String.Format("{0}{1}", ts_Hotkey.Translation, ButtonSettingsWindow.ts_HotkeyisNotDefined.Translation);
					else
						tbl_ttHotkey.Text = String.Format("{0}{1}", ts_Hotkey.Translation, Hotkey.sKeys);

					if (GPIObjName == "")
						tbl_ttGPI.Text = String.Format("{0}{1}", MainWindow.ts_GPIevent.Translation, ButtonSettingsWindow.ts_GPINotDefined.Translation);
					else
						tbl_ttGPI.Text = String.Format("{0}{1}", ts_GPIevent.Translation, GPIObjName);

					if (MidiControl.IsEmpty)
						tbl_ttMidi.Text = String.Format("{0}{1}", ts_MidiControl.Translation, clMidiControl.ts_MidiIsNotDefined.Translation);
					else
						tbl_ttMidi.Text = String.Format("{0}{1}", ts_MidiControl.Translation, MidiControl.ToString(eMidiText.CodeAndChannel));
				});

				ToolTip = tt;
				FillTooltip();
			}

			/// <summary>
			/// Accepts only a drop of exactly one file whose type, as reported by the movie
			/// library, is an image or one of the listed video containers. WAV and every other
			/// type, several files, non-file data and an exception while reading the type all end
			/// with the rejected border. The border value is also the verdict that newButton_Drop
			/// checks.
			/// </summary>
			private void newButton_DragEnter(object sender, System.Windows.DragEventArgs e)
			{
				clSmartButton b = sender as clSmartButton;
				if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
				{
					string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
					bool ok = true;
					if (files != null && files.Length == 1)
					{
						try
						{
							// A null path is passed to the type check as an empty string.
							MovieListLibraryLib.SLTMMovieType Type = (movie as MovieListLibraryLib.SLTMMovieCreatorClass).GetFileType(files[0] == null ? "" : files[0]);
							switch (Type)
							{
								case MovieListLibraryLib.SLTMMovieType.eMovieType_Image:
									b.DraggingFileType = SmartContentType.Image;
									break;

								case MovieListLibraryLib.SLTMMovieType.eMovieType_Avi:
								case MovieListLibraryLib.SLTMMovieType.eMovieType_Mpeg2:
								case MovieListLibraryLib.SLTMMovieType.eMovieType_ASF:
								case MovieListLibraryLib.SLTMMovieType.eMovieType_QT:
								case MovieListLibraryLib.SLTMMovieType.eMovieType_Mxf:
								case MovieListLibraryLib.SLTMMovieType.eMovieType_FFMpeg:
									b.DraggingFileType = SmartContentType.Shot;
									break;

								case MovieListLibraryLib.SLTMMovieType.eMovieType_Wav:
								default:
									ok = false;
									break;
							}
							// The path is stored for rejected types too; only the border decides
							// whether a drop is applied.
							b.DraggingFile = files[0];
						}
						catch (Exception)
						{
							ok = false;
						}

						if (ok)
						{
							b.Border = ButtonBorder.DropAllowed;
							return;
						}
					}
				}
				b.Border = ButtonBorder.DropRejected;
			}

			/// <summary>
			/// Applies the file remembered by DragEnter only when the button carries the
			/// DropAllowed border. The image and custom text are cleared and the marks reset so
			/// that the whole file plays. The state becomes Active so that a later click can load
			/// it.
			/// </summary>
			private void newButton_Drop(object sender, System.Windows.DragEventArgs e)
			{
				clSmartButton b = sender as clSmartButton;
				if (b.Border != ButtonBorder.DropAllowed)
					return;

				b.ImageFile = "";
				b.ShowCustomText = false;
				b.ShowText = true;
				b.FileName = b.DraggingFile;
				b.ContentType = b.DraggingFileType;
				b.ToolTip = b.FileName;
				b.State = ButtonState.Active;
				b.Border = ButtonBorder.NoBorder;
				b.Marks.IsEmpty = true;
				e.Handled = true;
			}
		}
		#endregion 
		#region классы
		/// <summary>
		/// Holds every binding and keeps each hotkey, GPI name and MIDI control on at most one
		/// entry.
		/// </summary>
		public class clPseudoClicks
		{
			public ObservableCollection<clPseudoClick> Items = new ObservableCollection<clPseudoClick>();
			public clPseudoClicks()
			{
				Items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Items_CollectionChanged);
			}

			/// <summary>
			/// On add or replace, every item, not only the new one, gets the PseudoClickChanged
			/// callback, so items that were already present are hooked again. Other actions, such
			/// as Clear, leave callbacks as they are.
			/// </summary>
			void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
			{
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
				{
					foreach (clPseudoClick pc in sender as ObservableCollection<clPseudoClick>)
						pc.OnPseudoClickChanged = PseudoClickChanged;
				}
			}

			/// <summary>
			/// When an entry receives a non-empty binding, every other entry holding an equal value
			/// of the same kind loses it. Example: tab A has hotkey F5, and assigning F5 to tab B
			/// clears the keys of A. The cleared values are empty, and the setters do not report
			/// empty values, so no chain of further clears follows.
			/// </summary>
			private void PseudoClickChanged(clPseudoClick pc, FDPlayer4VJ.MainWindow.PsClickPropertyType Prop)
			{
				foreach (clPseudoClick p in Items)
				{
					if (p == pc)
						continue;

					switch (Prop)
					{
						case PsClickPropertyType.GPI:
							if (p.GPIName == pc.GPIName)
								p.GPIName = "";
							break;

						case PsClickPropertyType.Hotkey:
							if (p.Hotkey.IsEqualTo(pc.Hotkey))
								p.Hotkey.sKeys = "";
							break;

						case PsClickPropertyType.Midi:
							if (p.MidiControl.IsEqualTo(pc.MidiControl))
								p.MidiControl.IsEmpty = true;
							break;
					}
				}
			}

			/// <summary>
			/// Matches on X and Y only and ignores TabName, so the first entry at that cell is
			/// returned whatever its tab.
			/// </summary>
			public clPseudoClick GetPClickByButton(clSmartButton b)
			{
				foreach (clPseudoClick pc in Items)
				{
					if (pc.Position != null && pc.Position.Value.X == b.Position.X && pc.Position.Value.Y == b.Position.Y)
						return pc;
				}
				return null;
			}

			/// <summary>
			/// Returns the first entry whose TabName equals the tab's header string, or null when
			/// there is none.
			/// </summary>
			public clPseudoClick GetPClickByTab(clTab tab)
			{
				foreach (clPseudoClick pc in Items)
				{
					if (pc.TabName == tab.Header as string)
						return pc;
				}
				return null;
			}
			/// <summary>
			/// RemoveAt(i--) steps the index back so that the element shifted into the freed slot
			/// is examined next.
			/// </summary>
			public void RemoveEmptyItems()
			{
				for (int i = 0; i < Items.Count; i++)
					if (Items[i].IsEmpty)
						Items.RemoveAt(i--);
			}
			/// <summary>
			/// Takes only non-empty entries and builds new objects through the copy constructor,
			/// whose own hotkey and MIDI objects are filled with CopyFrom. The adds raise the
			/// change handler, so the new entries take part in duplicate removal.
			/// </summary>
			public void FillFrom(clPseudoClicks Source)
			{
				Items.Clear();
				foreach (clPseudoClick s in Source.Items)
				{
					if (!s.IsEmpty)
						Items.Add(new clPseudoClick(s));
				}
			}
		}
        /// <summary>
        /// Tells the change callback which kind of binding was set.
        /// </summary>
        internal enum PsClickPropertyType { Hotkey, GPI, Midi }

		/// <summary>
		/// One set of bindings (hotkey, GPI name, MIDI control) aimed either at a grid cell through
		/// Position or at a tab through TabName; FindButtonsAndTabsByPC checks Position first. The
		/// setters report only non-empty values to the owning list, through OnPseudoClickChanged.
		/// </summary>
		public class clPseudoClick
		{
			/// <summary>
			/// Assigned by clPseudoClicks when the entry is added to its list. It stays null on
			/// entries outside that list, which therefore never trigger duplicate removal.
			/// </summary>
			internal Action<clPseudoClick, PsClickPropertyType> OnPseudoClickChanged;
			public clHotKey Hotkey
			{
				set
				{
					_Hotkey = value;
					if (OnPseudoClickChanged != null && !value.IsEmpty)
						OnPseudoClickChanged(this, PsClickPropertyType.Hotkey);
				}
				get { return _Hotkey; }
			}
			public string GPIName
			{
				set
				{
					_GPIName = value;
					if (OnPseudoClickChanged != null && value != "")
						OnPseudoClickChanged(this, PsClickPropertyType.GPI);
				}
				get { return _GPIName; }
			}
			public clMidiControl MidiControl
			{
				set
				{
					_MidiControl = value;
					if (OnPseudoClickChanged != null && !value.IsEmpty)
						OnPseudoClickChanged(this, PsClickPropertyType.Midi);
				}
				get { return _MidiControl; }
			}
			/// <summary>
			/// True when no binding of any kind is set; RemoveEmptyItems and FillFrom drop such
			/// entries.
			/// </summary>
			public bool IsEmpty
			{
				get { return GPIName == "" && Hotkey.IsEmpty && MidiControl.IsEmpty; }
			}
			private clHotKey _Hotkey = new clHotKey();
			private string _GPIName = "";
			private clMidiControl _MidiControl = new clMidiControl();

			public Point? Position = null;
			public string TabName = "";
			public clPseudoClick()
			{

			}

			/// <summary>
			/// A missing position on either side counts as no match, so tab-level entries never
			/// equal the Take or Stop positions.
			/// </summary>
			public bool IsSamePos(Point? pos)
			{
				if (Position == null || pos == null)
					return false;
				
				if (Position.Value.X == pos.Value.X && Position.Value.Y == pos.Value.Y)
					return true;

				return false;
			}
			/// <summary>
			/// The hotkey and MIDI values are filled into this entry's own objects through
			/// CopyFrom. GPIName is set while OnPseudoClickChanged is still null, so building a
			/// copy triggers no duplicate removal.
			/// </summary>
			public clPseudoClick(clPseudoClick Source)
			{
				Hotkey.CopyFrom(Source.Hotkey);
				MidiControl.CopyFrom(Source.MidiControl);
				GPIName = Source.GPIName;
				if (Source.Position != null)
					Position = new Point(Source.Position.Value.X, Source.Position.Value.Y);
				TabName = Source.TabName;
			}

			/// <summary>
			/// Two entries that both lack a tab name are not treated as the same tab.
			/// </summary>
			public bool IsSameTab(clPseudoClick TestedClick)

			{
				if (TabName == "" && TestedClick.TabName == "")
					return false;

				return TabName == TestedClick.TabName;
			}
		}

        /// <summary>
        /// In and Out values that NewBut_Click passes to LoadTask as markin and markout when they
        /// are not empty.
        /// </summary>
        public class clFileMarks
        {
            public double In;
            public double Out;
            public clFileMarks(double In = 0, double Out = 0)
            {
                this.In = In;
                this.Out = Out;
            }

            /// <summary>
            /// Both marks below 0.001 count as empty. Assigning any value, true or false, sets both
            /// marks to 0.
            /// </summary>
            public bool IsEmpty
            {
                get { return In < 0.001 && Out < 0.001; }
                set { In = Out = 0; }
            }
        }
        /// <summary>
        /// Pairs one run-time playback object of the board with the button whose file it holds. b
        /// stays null until NewBut_Click claims the interface, and dt_CheckState_Tick tracks only
        /// claimed interfaces.
        /// </summary>
        public class clInterface
		{
			public ISLTMTitleRunTime4 Subj;
			/// <summary>
			/// Reads the live status on every access. Without a run-time object it returns -1 cast
			/// to the enum.
			/// </summary>
			public SLTMRunTimeStatus Status
			{
				get
				{
					if (Subj == null)
						return (SLTMRunTimeStatus)(-1);
					return Subj.Status;
				}
			}
			/// <summary>
			/// The status seen on the previous poll. It starts at -1, so the first poll never looks
			/// like a change from Playing or Loading.
			/// </summary>
			public SLTMRunTimeStatus OldStatus = (SLTMRunTimeStatus)(-1);
			public clSmartButton b;
		}

		public class clUpdateAction
		{
			public Action Act;
			public FrameworkElement Elem;
		}
		/// <summary>
		/// Keeps at most one refresh action per UI element; adding for an element already present
		/// replaces its action. clBoard runs the actions when its display name changes, which
		/// updates menu items, list entries and the status text.
		/// </summary>
		public class clUpdateActionCollection
		{
			public void Add(FrameworkElement Elem, Action Act)
			{
				foreach (var item in Items)
				{
					if (item.Elem == Elem)
					{
						item.Act = Act;
						return;
					}
				}
				Items.Add(new clUpdateAction() { Act = Act, Elem = Elem });
			}
			/// <summary>
			/// Runs the actions in insertion order. An action that added a new element during the
			/// run would change the list inside the foreach, which List&lt;T&gt; rejects with an
			/// exception.
			/// </summary>
			public void Run()
			{
				foreach (var item in Items)
					item.Act();
			}
			public List<clUpdateAction> Items = new List<clUpdateAction>();
        }



		/// <summary>
		/// One enumerated playback board. VPi and Guid go to the connection and Init calls, RegName
		/// identifies the board when names are refreshed, and Interfaces is filled by the CurBoard
		/// setter.
		/// </summary>
		public class clBoard
		{
			private string _DisplayName = "";
			public string DisplayName
			{
				// Every registered refresh action runs on each assignment, including the first one
				// in EnumerateBoards, when none are registered yet.
				set
				{
					_DisplayName = value;
					UpdateNameActions.Run();
				}
				get
				{
					return _DisplayName;
				}
			}
			public clUpdateActionCollection UpdateNameActions = new clUpdateActionCollection();

			public int VPi;
			public string RegName;
			public Guid Guid;
			public List<clInterface> Interfaces = new List<clInterface>();
			public clInterface GetInterfByButton(clSmartButton b)
            {
				foreach (clInterface i in Interfaces)
                {
					if (i.b == b)
						return i;
                }
				return null;
            }
			/// <summary>
			/// Returns the first interface in the requested status that is either unclaimed or
			/// whose button is not in ExcludeBtnState (Inactive by default), or null if there is
			/// none. NewBut_Click uses it to find a free interface in Arm; the progress timer uses
			/// it to find the one that is loading, playing or filling.
			/// </summary>
			public clInterface GetCustomInterf(SLTMRunTimeStatus Status, ButtonState ExcludeBtnState = ButtonState.Inactive)
            {
				foreach (clInterface i in Interfaces)
                {
					if (i.Status == Status)
						if (i.b == null)
							return i;
						else
							if (i.b.State != ExcludeBtnState)
								return i;
                }
				return null;
            }
		}

		/// <summary>
		/// Filled by EnumerateBoards. Each entry appears in the board menu and in the device
		/// selection dialog.
		/// </summary>
		public List<clBoard> Boards = new List<clBoard>();

		/// <summary>
		/// Z order handed to the title manager's Init.
		/// </summary>
		public int ZIndex = 500;
		/// <summary>
		/// Overwritten with the board's target frame size during setup and written into the
		/// temporary project file; 720 by 576 holds only until a board has been set up.
		/// </summary>
		public Point TVSize = new Point(720, 576);


		/// <summary>
		/// The 100 ms timer drives the status handshake and the 20 ms timer drives the progress
		/// bar. Board setup and StartPlaying start them, and each stops itself when there is no
		/// board or nothing left to track.
		/// </summary>
		DispatcherTimer dt_CheckState = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };
		DispatcherTimer dt_UpdateProgressBar = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(20) };
		/// <summary>
		/// Cleared when another instance is already running, so Window_Closing does not overwrite
		/// the configuration.
		/// </summary>
		bool SaveConfigAllowed = true;
		public event EventHandler OnInterfaceRun;
		public event EventHandler OnInterfaceStop;
		public event EventHandler OnInterfacePrepared;

        /// <summary>
        /// Scans the buttons of every tab, so a caller that cares only about the selected tab must
        /// filter by TabHeader.
        /// </summary>
        public static List<clSmartButton> GetButtonsAtPos(Point Pos)
        {
            List<clSmartButton> Res = new List<clSmartButton>();
            foreach (clSmartButton b in ButtonsCollection.Buttons)
            {
                if (b.Position.X == Pos.X && b.Position.Y == Pos.Y)
                    Res.Add(b);
            }
            return Res;

        }

		/// <summary>
		/// Tracks the interface that is loading, or else playing, or else filling, and stops when
		/// there is none. If BoardTime does not grow for more than 3 seconds, the button is reset
		/// and the board is reported as not responding. For example, a time stuck at 12.4 since
		/// dtLastTimeChange was last set triggers the message on the first tick more than 3 s
		/// later.
		/// </summary>
		private void dt_UpdateProgressBar_Tick(object sender, EventArgs e)
		{
			if (CurBoard == null)
			{
				dt_UpdateProgressBar.Stop();
				return;
			}
			clInterface ifprog = CurBoard.GetCustomInterf(SLTMRunTimeStatus.SLTM_ITitleRTime4_Loading);
			if (ifprog == null)
				ifprog = CurBoard.GetCustomInterf(SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing);
			if (ifprog == null)
				ifprog = CurBoard.GetCustomInterf(SLTMRunTimeStatus.SLTM_ITitleRTime4_Filling);
			if (ifprog == null)
			{
				dt_UpdateProgressBar.Stop();
				return;
			}

			double BoardTime;
			double Dur;
			double BoardEndTime;
			Boolean IsPaused;

			// BoardTime feeds the stall check; Dur and BoardEndTime feed the bar for files that
			// are not pictures.
			ifprog.Subj.GetPlayInfo(out BoardTime, out Dur, out BoardEndTime, out IsPaused);

			DateTime dtNowTime = DateTime.Now;

			if (BoardTime > OldBoardTime)
			{
				OldBoardTime = BoardTime;
				dtLastTimeChange = dtNowTime;
			}
			else
				if (dtNowTime - dtLastTimeChange > TimeSpan.FromSeconds(3))
				{
					dt_UpdateProgressBar.Stop();
					ifprog.b.State = ButtonState.Active;
					pb_Status.Value = 0;
                    System.Windows.MessageBox.Show(ts_CurrentBoardisnotresponding, ts_Attention, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    return;
				}

			// Pictures play on a loop, so for them the bar follows the time elapsed since
			// StartPlaying against ImageShowDuration. For other files the maximum is BoardEndTime
			// and the value is BoardEndTime minus Dur.
			if (ifprog.b.FileType == eFileType.Picture)
			{
				pb_Status.Maximum = ifprog.b.ImageShowDuration;
				pb_Status.Value = CommonMethods.TimeSpanToDuration(dtNowTime - dtStartTime);
			}
			else
			{
				pb_Status.Maximum = BoardEndTime;
				pb_Status.Value = BoardEndTime - Dur;
			}
		}
		/// <summary>
		/// Starts at -1, so the first reported time, even 0, counts as progress.
		/// </summary>
		double OldBoardTime = -1;
		DateTime dtLastTimeChange = new DateTime();
		DateTime dtStartTime = new DateTime();
		/// <summary>
		/// Compares each claimed interface's status with the four pending fields. An interface
		/// counts as prepared or stopped when it reaches Arm and as started when it reaches
		/// Playing. Each pending field is cleared before its event is raised, so the event fires
		/// once. A queued start calls StartPlaying here, which sets WaitingForStart for a later
		/// tick. The handlers are attached in the constructor.
		/// </summary>
		private void dt_CheckState_Tick(object sender, EventArgs e)
		{
			if (CurBoard == null || CurBoard.Interfaces == null)
			{
				dt_CheckState.Stop();
				return;
			}
			SLTMRunTimeStatus NewStatus;
			foreach (clInterface InCurB in CurBoard.Interfaces)
			{
				NewStatus = InCurB.Status;

				if (InCurB.b != null)
				{
					if (WaitingForStart == InCurB)          // Если этот интерфейс ждали что стартует
						if (NewStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing)     // И он и стртовал
						{
							WaitingForStart = null;
							OnInterfaceRun(InCurB, null);
						}

					if (QueuedForStart == InCurB)
						if (NewStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm)
						{
							QueuedForStart = null;
							StartPlaying(InCurB);
						}

					if (WaitingForBePrepared == InCurB)
						if (NewStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm)
						{
							WaitingForBePrepared = null;
							OnInterfacePrepared(InCurB, null);
						}

					if (WaitingForStop == InCurB)
						if (NewStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm)
						{
							WaitingForStop = null;
							OnInterfaceStop(InCurB, null);
						}
					// A change from playing or loading to Arm on an interface other than the
					// awaited one (a natural end, or another aborted interface) raises the same
					// stop event.
					if ((InCurB.OldStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing || InCurB.OldStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Loading) &&
						NewStatus == SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm && WaitingForStop != InCurB)
						OnInterfaceStop(InCurB, null);

					InCurB.OldStatus = NewStatus;
				}
			}
		}
		#endregion классы

		private SelectDeviceWindow w_SelectDevice;
		private EnterSessionNameWindow w_EnterSessionName;
		public MidiSettingsWindow w_MidiSettings;
		/// <summary>
		/// Set near the end of the constructor. Tabs, static handlers and dialogs reach the window
		/// through it.
		/// </summary>
		public static MainWindow w_Main;

		private MyApp ConfigFile;
		private CommonMethods cm;
		public SLGPILibrary GPILibrary;
        public System.Windows.Interop.WindowInteropHelper windowHwnd;

		/// <summary>
		/// tmp names the step in progress, so a failure reports which object could not be created.
		/// After such a failure the constructor returns before w_Main, the Take and Stop setup and
		/// the event wiring. A second running instance shuts the application down without saving.
		/// </summary>
		public MainWindow()
		{
            string tmp = "";
            try
            {
                tmp = "InitializeComponent";
                InitializeComponent();

                clMidiControl t = new clMidiControl();          // что бы библия создала класс сразу и не пришлось пока ждёшь создания то понимаешь что случилось

                tmp = "ProgramAlreadyRunning";
                if (MyApp.ProgramAlreadyRunning(this))
                {
                    SaveConfigAllowed = false;
                    Application.Current.Shutdown();
                    return;
                }

                // Logged once the session number is known: the log's first use fixes the instance name.
                MyApp.ShowDebug(MyApp.DbgType.AppOperation, "Started");

                // The application ends when this window closes.
                Application.Current.MainWindow = this;
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

                windowHwnd = new System.Windows.Interop.WindowInteropHelper(this);

                Title = MyApp.InstanceName;

                tmp = "clButtonsCollection";
                ButtonsCollection = new clButtonsCollection(this);
                tmp = "Translator";
                Trans = new Translator(this, true);
                tmp = "ButtonLayoutDialog";
                w_ButtonLayoutDialog = new ButtonLayoutDialog();
                tmp = "ButtonSettingsWindow";
                w_ButtonSettingsWindow = new ButtonSettingsWindow();
                tmp = "SelectDeviceWindow";
                w_SelectDevice = new SelectDeviceWindow();
                tmp = "TabPropertiesWindow";
                w_TabPropertiesWindow = new TabPropertiesWindow();
                tmp = "EnterSessionNameWindow";
                w_EnterSessionName = new EnterSessionNameWindow();
                tmp = "MidiSettingsWindow";
                w_MidiSettings = new MidiSettingsWindow();

                tmp = "clConfigFile";
                ConfigFile = new MyApp(this);
                tmp = "SLGPILibrary";
                GPILibrary = new SLGPILibrary();
                tmp = "CommonMethods";
                cm = new CommonMethods();
                // Timer handlers are attached once here; the timers run only while started by
                // board setup, StartPlaying or a picture start.
                dt_CheckState.Tick += new EventHandler(dt_CheckState_Tick);
                dt_UpdateProgressBar.Tick += new EventHandler(dt_UpdateProgressBar_Tick);
                dt_AutoStop.Tick += new EventHandler(dt_AutoStop_Tick);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("Error while trying to create {0} (Exception: {1})", tmp, e.Message));
                return;
            }

			w_Main = this;

			// Take and Stop get positions (-1,-1) and (-2,-2), outside the non-negative cells that
			// DrawButtonPanel uses, so their bindings match them through IsSamePos and never hit a
			// grid button. Their default keys are Return and Space.
			b_Take.Position = new Point(-1, -1);
			b_Take.HotKey.sKeys = "Return";
			b_Stop.Position = new Point(-2, -2);
			b_Stop.HotKey.sKeys = "Space";

			// Alt+Shift+F1 opens the translator from anywhere in the window.
			System.Windows.Input.Keyboard.AddKeyDownHandler(this, ShowTranslatorIfHotkeyPressed);
			OnInterfaceRun += new EventHandler(MainWindow_OnInterfaceRun);
			OnInterfaceStop += new EventHandler(MainWindow_OnInterfaceStop);
			OnInterfacePrepared += new EventHandler(MainWindow_OnInterfacePrepared);
		}

		/// <summary>
		/// Only messages from the default input device count. An open button settings window, the
		/// hotkeys dialog, the layout dialog or the tab properties window takes the control,
		/// checked in that order. Otherwise the first binding with an equal control fires without
		/// the focus check.
		/// </summary>
		void MidiMessageReceived(clMidiInDevice MidiIn, clMidiControl Control, bool IsError, object ErrObject)
		{
			if (MidiIn != clMidi.DefInDevice)
				return;
			if (!IsError && !Control.IsEmpty)
			{
				if (w_ButtonSettingsWindow != null && w_ButtonSettingsWindow.IsVisible)
				{
					w_ButtonSettingsWindow.MidiControlReceived(Control, null);
					return;
				}
				// смотрим включено ли окно быстрых настроек
				if (w_ButtonLayoutDialog.w_HotkeysAndGPIs.IsVisible)
				{
					w_ButtonLayoutDialog.w_HotkeysAndGPIs.MidiControlReceived(Control);
					return;
				}
				if (w_ButtonLayoutDialog.IsVisible)
				{
					w_ButtonLayoutDialog.MidiControlReceived(Control);
					return;
				}
				if (w_TabPropertiesWindow.IsVisible)
				{
					w_TabPropertiesWindow.MidiControlReceived(Control);
					return;
				}
				foreach (clPseudoClick pc in PseudoClicks.Items)
				{
					if (Control.IsEqualTo(pc.MidiControl))
					{
						FindButtonsAndTabsByPC(pc, false);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Resets the button and the bar and shows the board name in brackets. It also registers
		/// the same formatting as the status text's refresh action, replacing any earlier one for
		/// that element.
		/// </summary>
		void MainWindow_OnInterfaceStop(object sender, EventArgs e)
		{
			clInterface ButInterf = sender as clInterface;
			Trace("OnInterfaceStop: {0}", ButInterf.b == null ? "null" : ButInterf.b.FileName);
			ButInterf.b.State = ButtonState.Active;
			pb_Status.Value = 0;
			tbl_Status_FileName.Text = String.Format("[ {0} ]", CurBoard.DisplayName);
			CurBoard.UpdateNameActions.Add(tbl_Status_FileName, delegate() { tbl_Status_FileName.Text = String.Format("[ {0} ]", CurBoard.DisplayName); });
		}

		/// <summary>
		/// Marks the button Playing and returns other playing, preparing or prepared buttons on the
		/// selected tab to Active.
		/// </summary>
		void MainWindow_OnInterfaceRun(object sender, EventArgs e)
		{
			clInterface ButInterf = sender as clInterface;
			Trace("OnInterfaceRun: {0}", ButInterf.b == null ? "null" : ButInterf.b.FileName);
			SetUniqueState(ButInterf.b, ButtonState.Playing);
		}

		/// <summary>
		/// The button becomes Prepared only if it is still Playing or Preparing. With AutoTake
		/// checked and a board present it starts at once; otherwise it waits for Take.
		/// </summary>
		void MainWindow_OnInterfacePrepared(object sender, EventArgs e)
		{
			clInterface ButInterf = sender as clInterface;
			Trace("OnInterfacePrepared: {0}", ButInterf.b == null ? "null" : ButInterf.b.FileName);
			if (ButInterf.b.State == ButtonState.Playing || ButInterf.b.State == ButtonState.Preparing)      // Ути могли остановить пока грузилось
				SetUniqueState(ButInterf.b, ButtonState.Prepared);

			if (AutoTake && CurBoard != null && ButInterf.b.State == ButtonState.Prepared)
				StartPlaying(ButInterf);
		}

		/// <summary>
		/// весь список кнопок в таком режиме должен иметь только одну кнопку в состояниях playing, prepared, preparing
		/// b это кнопка которая будет установлена в специфицированное состояние, остальные кнопки в этих состояниях становятся активными
		/// </summary>
		private void SetUniqueState(clSmartButton b, ButtonState buttonState)
		{
			// Only the selected tab's buttons are reset. For example, when B2 becomes Playing, a
			// B1 that was Prepared or Preparing goes back to Active.
			foreach (clSmartButton b_u in (tc_Buttons.SelectedItem as clTab).Buttons)
			{
				if (b_u != b)
				{
					if (b_u.State == buttonState || b_u.State == ButtonState.Preparing || b_u.State == ButtonState.Prepared)
						b_u.State = ButtonState.Active;
				}
			}

			b.State = buttonState;
		}
		/// <summary>
		/// Only an Active button on an initialized board is loaded, and only when an interface in
		/// Arm is free; storing the button in that interface claims it. e is null when
		/// FindButtonsAndTabsByPC replays the click, and the trace records this.
		/// </summary>
		public void NewBut_Click(object sender, RoutedEventArgs e)
		{
            clSmartButton b = sender as clSmartButton;
            if (b == null || this.CurBoard == null || b.State != ButtonState.Active)
                return;

            clInterface ButInterf = CurBoard.GetCustomInterf(SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm);
            if (ButInterf != null)
                ButInterf.b = b;
            else
                return;

            Trace("NewBut_Click: {0}, interf {1}, DirectClick = {2}", ButInterf.b.FileName, CurBoard.Interfaces.IndexOf(ButInterf), e != null);
			try
			{
				if (b.State == ButtonState.Active || b.State == ButtonState.Playing)
				{
					if (ButInterf == null)
					{
						MyApp.ShowDebug(MyApp.DbgType.Error, "ButInterf == null");
						return;
					}

					b.State = ButtonState.Preparing;

					String Params = ButInterf.b.FileName;

                    // The marks go in front of the path and use the invariant culture so that the
                    // decimal separator is a dot. For example, In 1.5 and Out 10 on "clip.avi"
                    // give "markin:1.5 markout:10 clip.avi".
                    if (!ButInterf.b.Marks.IsEmpty)
                    {
                        Params = String.Format("markin:{0} markout:{1} {2}",
                            ButInterf.b.Marks.In.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            ButInterf.b.Marks.Out.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            Params);
                    }

                    bool IsImage = false;
				    uint Duration = 0;
				    String MovieType = null;
				    EMediaPresent MediaPresent = default(EMediaPresent);
                    ButInterf.Subj.GetTaskInfoEx(Params,
                           ref IsImage,
                           ref Duration,
                           ref MovieType,
                           ref MediaPresent);


					// LoadTask starts the load, and WaitingForBePrepared makes the poll raise
					// OnInterfacePrepared when this interface reaches Arm. An exception is only
					// logged, and the button keeps the Preparing state it was given above.
					ButInterf.Subj.LoadTask(Params);
					WaitingForBePrepared = ButInterf;
                    Trace("LoadTask: {0}, interface # {1}", b.FileName, CurBoard.Interfaces.IndexOf(ButInterf));
				}
			}
			catch (Exception ex)
			{
				MyApp.ShowDebug(MyApp.DbgType.Exception, "LoadTask: {0}, {1}", 1, b.FileName, ex.Message );
			}

		}

		clBoard _CurBoard;
		/// <summary>
		/// Setting null uninitializes the manager at once and clears the menu checks. A board is
		/// set up on a background thread, and _CurBoard keeps its old value until Init succeeds, so
		/// the getter still returns the previous board meanwhile. On failure the board is left
		/// unset, the error is shown and the device dialog opens again.
		/// </summary>
		public clBoard CurBoard
		{
			set
			{
				if (value == null)
				{
					_CurBoard = value;
					tbl_Status_FileName.Text = ts_BoardIsNotDefined;
					foreach (MenuItem mi in mi_Board.Items)
						mi.IsChecked = false;
					if (TitleMgr != null)
						TitleMgr.Uninit();
				}
				else
				{
					tbl_Status_FileName.Text = ts_InitializationofBoard;
					pb_Status.IsIndeterminate = true;
					MyApp.RunInBackground(
						delegate()
						{
							try
							{
								// The previous manager is uninitialized and its COM reference
								// released before a new one is created. Errors here are ignored so
								// that setup continues.
								if (TitleMgr != null)
								{
									TitleMgr.Uninit();
									System.Runtime.InteropServices.Marshal.ReleaseComObject(TitleMgr);
								}
							}
							catch { }
							try
							{
								try
								{
									// Each step is traced so that a failure can be placed in the
									// debug log.
									Trace("CurBoard: Create");
									TitleMgr = SLTitleProjectMgrCreator.Create("9657B01D-9F5E-4018-A5F4-C8FDBD56D685") as ISLTMTitleRunTimeMgr;

									Trace("CurBoard: new SLTitleTarget");
									SLTitleHelperLib.SLTitleTarget SLTitleTarget1 = new SLTitleHelperLib.SLTitleTargetClass();

									Trace("CurBoard: ConnectLocalHost");
									SLTitleTarget1.ConnectLocalHost(ref value.Guid, value.VPi);         // подключение к локальному хосту

									Trace("CurBoard: GetTargetParams");
									SLTitleHelperLib.CTargetParams TargetParams = SLTitleTarget1.GetTargetParams();

									// The board's frame size is read before CreateTempProjFile so
									// that the project is written with the output size.
									TVSize.X = (int)TargetParams.m_DX;
									TVSize.Y = (int)TargetParams.m_DY;

									Trace("CurBoard: CreateTempProjFile");
									String FileName = CreateTempProjFile();

									Trace("CurBoard: SuppressWarningBoxes");
									((ISLTMWarnings)TitleMgr).SuppressWarningBoxes(true, false);

									Trace("CurBoard: Init");
									((ISLTMTitleRunTimeMgr4)TitleMgr).Init(FileName, value.VPi, ref value.Guid, ZIndex);
									
									Trace("CurBoard: File.Delete");
									File.Delete(FileName);

									_CurBoard = value;
									Trace("CurBoard: NumObjects");
									NumObjects = TitleMgr.NumObjects;
									Trace("CurBoard: for");
									var NewInterfaces = new List<clInterface>();
									// One clInterface per run-time object, each set to play once;
									// StartPlaying turns looping on for pictures. The list is
									// built locally and assigned in one step when it is complete.
									for (int i = 0; i < NumObjects; i++)
									{
										var i1 = TitleMgr.GetRunTimeInterface(i) as ISLTMTitleRunTime4;
										NewInterfaces.Add(new clInterface() { Subj = i1 });
										i1.Loopped = false;
									}
									_CurBoard.Interfaces = NewInterfaces;
									// This code runs on a background thread, so UI elements are
									// changed only through RunInSameThread.
									MyApp.RunInSameThread(delegate()
									{
										Trace("CurBoard: FillDeviceMenu");
										foreach (MenuItem mi in mi_Board.Items)
											mi.IsChecked = (mi.Tag == CurBoard);
									});

									// Polling starts only after the board and its interfaces are
									// in place.
									dt_CheckState.Start();
								}
								catch (Exception ex)
								{
									MyApp.ShowDebug(MyApp.DbgType.Exception, "Cannot create Title Manager for {0}, index {1} ({2})", 1,
										value.RegName, value.VPi, ex.Message);
									_CurBoard = null;
									MyApp.RunInSameThread(delegate() 
									{
										if (TitleMgr != null)
										{
											try
											{
												Trace("CurBoard: TitleMgr.Uninit");
												TitleMgr.Uninit();
											}
											catch { }
										}
										// On failure the status text is reset, the error shown
										// with the board name and the device dialog queued.
										tbl_Status_FileName.Text = ts_BoardIsNotDefined;
										System.Windows.MessageBox.Show(
											String.Format("{0} {1}: {2}", ts_Cannotinitboard, value.DisplayName, ex.Message),
											ts_Attention, MessageBoxButton.OK, MessageBoxImage.Error);
										ShowDeviceSelectDialog();
									});
									return;
								}
							}
							finally
							{
								// Runs on success and on the failure return alike, so the busy
								// indicator is cleared either way.
								MyApp.RunInSameThread(delegate() { pb_Status.IsIndeterminate = false; });
							}
							// Reached only on success. The refresh action also handles a board
							// that later becomes null.
							MyApp.RunInSameThread(delegate()
							{
								tbl_Status_FileName.Text = String.Format("[ {0} ]", CurBoard.DisplayName);
								CurBoard.UpdateNameActions.Add(tbl_Status_FileName, delegate()
								{
									if (CurBoard == null)
										tbl_Status_FileName.Text = ts_BoardIsNotDefined;
									else
										tbl_Status_FileName.Text = String.Format("[ {0} ]", CurBoard.DisplayName);
								});
							});
						}
						, null);
				}
			}
			get { return _CurBoard; }
		}

		public static void ShowTranslatorIfHotkeyPressed(object o, System.Windows.Input.KeyEventArgs kea)
		{
			if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) > 0
				&& (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) > 0
				&& System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.F1))
			{
				if (Trans != null && Trans.Visibility != Visibility.Visible)
				{
					Trans.ShowDialog();
					w_Main.FillLanguages();
				}
			}
		}

		public static TransString ts_Tab = "#Tab ";
		private static TransString ts_DoYoureallywanttodeletetab = "#Do You really want to delete tab";
		private static TransString ts_DeleteTab = "#Delete tab";

		public static TransString ts_ConfFiles = "#Configuration files";
		private static TransString ts_4VJ = "#Videoplayer for VJ";
		private static TransString ts_Aboutprogram = "#About program";
		private static TransString ts_Version = "#Version";
        private static TransString ts_Allrightsreserved = "#All rights reserved";


		/// <summary>
		/// Boards are enumerated before the device menu is filled, and languages are filled before
		/// the configuration is read. GPI objects are initialized off the UI thread. MIDI devices
		/// are searched only when none are known, and the MIDI handler is attached only when a
		/// device is present.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			MyApp.ShowDebug(MyApp.DbgType.AppOperation, "Loading");

			w_ButtonLayoutDialog.Owner = w_ButtonSettingsWindow.Owner = w_SelectDevice.Owner = w_TabPropertiesWindow.Owner = w_MidiSettings.Owner = this;
			EnumerateBoards(true);
			FillLanguages();
			FillDeviceMenu();
			LoadConfig("");
			ButtonsCollection.StartUpdatingButtons();

			b_Take.ContextMenu = null;

			GPILibrary.OnChangeGPIState = OnGPIChanged;
			MyApp.RunInBackground(delegate
			{
				if (GPILibrary.InitGPIObjects())
				{
					GPILibrary.StartListen();
				}
				else
				{
					MyApp.ShowDebug(MyApp.DbgType.Exception, GPILibrary.LastException.Message);
				}
			}, null);

			if (clMidi.OutDevices.Count == 0)
				clMidi.FindDevices();
			if (clMidi.IsMidiPresent)
				clMidi.OnMessageReceived = MidiMessageReceived;

			MyApp.ShowDebug(MyApp.DbgType.AppOperation, "Loaded");
        }
		/// <summary>
		/// For each reported GPI object, every binding with that name fires, with the focus check.
		/// </summary>
		void OnGPIChanged(List<SLGPILibrary.clGPIObject> list)
		{
			foreach (SLGPILibrary.clGPIObject gpi in list)
			{
				foreach (clPseudoClick pc in PseudoClicks.Items)
					if (pc.GPIName == gpi.Name)
						FindButtonsAndTabsByPC(pc, true);

			}
		}

        /// <summary>
        /// A position binding first looks for a non-inactive grid button at that cell on the
        /// selected tab; the first one found is focused and clicked, and nothing else runs.
        /// Otherwise the Take position starts prepared interfaces, only those whose button has
        /// focus when CheckFocus is true, and the Stop position aborts playback. A tab binding
        /// selects the tab with the matching header.
        /// </summary>
        void FindButtonsAndTabsByPC(clPseudoClick pc, bool CheckFocus = true)
		{
			if (pc.Position != null)
			{
                foreach (clSmartButton sb in MainWindow.GetButtonsAtPos(pc.Position.Value))
                {
                    if (sb.State != ButtonState.Inactive && sb != b_Take && sb != b_Stop &&
                        sb.TabHeader == (tc_Buttons.SelectedItem as clTab).Header as string)
                    {
                        // Focusing the button lets a later Take with CheckFocus true find it
                        // focused.
                        sb.Focus();
                        this.NewBut_Click(sb, null);
                        return;
                    }
                }

				if (pc.IsSamePos(b_Take.Position))
				{
					if (CurBoard != null)
					{
						foreach (clInterface cli in CurBoard.Interfaces)
						{
							if (cli.b != null && cli.b.State == FDPlayer4VJ.ButtonState.Prepared)
								if (cli.b.IsFocused || !CheckFocus)
									StartPlaying(cli);
						}
					}
					else
						System.Windows.MessageBox.Show(ts_Playingdeviceisnotdefined);
				}
				if (pc.IsSamePos(b_Stop.Position))
				{
					StopPlaying();
				}
			}
			else if (pc.TabName != "")
			{
				foreach (clTab ti in tc_Buttons.Items)
					if ((ti.Header as string) == pc.TabName)
					{
						tc_Buttons.SelectedItem = ti;
						return;
					}
			}


		}
		/// <summary>
		/// Clears tabs, bindings and buttons, keeping Take and Stop, before reading. The last file
		/// stored in the registry is used only when no session was assigned, Blank is false and the
		/// key exists, and an explicit FileName wins over it. A blank load or any read failure
		/// leaves one default tab and no board; the language falls back to the default only on a
		/// failed read.
		/// </summary>
		private void LoadConfig(string FileName = "", bool Blank = false)
		{
			while (tc_Buttons.Items.Count > 0)
				DeleteTab(tc_Buttons.Items[0] as clTab);
			PseudoClicks.Items.Clear();
			lock (clButtonsCollection.CollectionLock)
			{
				ButtonsCollection.Buttons.Clear();
				ButtonsCollection.Buttons.Add(b_Take);
				ButtonsCollection.Buttons.Add(b_Stop);
			}
			string FN = null;
			// читаем последний использованный конфигурационный файл из реестра
			if (!MyApp.SessionAssigned && !Blank && MyApp.SLKey != null)
			{
				try
				{
					MyApp.SLKey.QueryStringValue("ConfFile", out FN);
				}
				catch (Exception)
				{
					MyApp.ShowDebug(MyApp.DbgType.Exception, "Can't read registry key: {0}", 1, MyApp.SLKey);
				}
			}
			// указываем его если из командной строки не передано другой имени файла
			if (FN != null && FileName == "")
				FileName = FN;

			Trace("LoadConfig: reading file {0}", FileName);
			OpenXMLResult openRes = ButtonsCollection.ReadXML(FileName);

			if (Blank || openRes != OpenXMLResult.OK)	// создаём одну закладку если ничего не прочитали из файла
			{
				clTab Tab = new clTab(CalcDefTabHeader());
				Tab.Header = CalcDefTabHeader();
				tc_Buttons.Items.Add(Tab);
				tc_Buttons.SelectedItem = Tab;
				if (!Blank)
					Translator.CurrentLanguage = Translator.DefaultLanguage;

				Trans.SetLanguage(Translator.CurrentLanguage.Name);
				WindowState = System.Windows.WindowState.Normal;
				CurBoard = null;
			}
			// Each read failure gets its own message after the default tab is in place.
			if (openRes == OpenXMLResult.BadFormat || openRes == OpenXMLResult.ElemNotFound)
				System.Windows.MessageBox.Show(ts_BadFormatOfConfFile);
			if (openRes == OpenXMLResult.FileNotFound)
				System.Windows.MessageBox.Show(ts_Configurationfileisnotfound);


			string DefConfFileRealName;

			// The title shows the file name only for a file other than the default configuration.
			if (FileName != "" && FileName != MyApp.GetDefaultConfFile(out DefConfFileRealName))
				Title = String.Format("{0}: {1}", MyApp.ProjectName, new FileInfo(FileName).Name);
			else
				Title = MyApp.InstanceName;

		}

		/// <summary>
		/// Each item refreshes its header through the board's refresh actions and is checked only
		/// for the current board. The Checked handler is detached before it is attached.
		/// </summary>
		private void FillDeviceMenu(bool UpdateLang = false)
		{
			if (!UpdateLang)
				mi_Board.Items.Clear();

			foreach (clBoard brd in Boards)
			{
				MenuItem mi = new MenuItem() { Header = brd.DisplayName, Tag = brd, IsCheckable = true };
				brd.UpdateNameActions.Add(mi, delegate()
				{
					mi.Header = brd.DisplayName;
				}
				);

				mi_Board.Items.Add(mi);
				if (mi.Tag as clBoard == CurBoard)
					mi.IsChecked = true;
				else
					mi.IsChecked = false;

				mi.Checked -= mi_Checked;
				mi.Checked += mi_Checked;
			}
		}
		bool InnerChange = false;
		/// <summary>
		/// Checking an item makes its board current and unchecks every other item, so the menu acts
		/// as a radio group. Setting the board starts the background setup.
		/// </summary>
		private void mi_Checked(object sender, RoutedEventArgs e)
		{
			if (InnerChange) return;
			foreach (MenuItem mi in mi_Board.Items)
			{
				if (mi == sender)
				{

					mi.IsChecked = true;
					CurBoard = mi.Tag as clBoard;
				}
				else
					mi.IsChecked = false;
			}
		}

		/// <summary>
		/// Queued through the dispatcher, so it can be requested from the setup failure path. The
		/// list is rebuilt from Boards each time, and each entry follows name changes. The OK
		/// handler is detached before it is attached.
		/// </summary>
		void ShowDeviceSelectDialog()
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(delegate()
			{
				{
					w_SelectDevice.lb_Select.Items.Clear();
					foreach (clBoard brd in Boards)
					{
						ListBoxItem lbi = new ListBoxItem() { Content = brd.DisplayName, Tag = brd };
						brd.UpdateNameActions.Add(lbi, delegate() { lbi.Content = brd.DisplayName; });
						w_SelectDevice.lb_Select.Items.Add(lbi);
					}
				}

				w_SelectDevice.b_OK.Click -= w_SelectDevice_b_OK_Click;
				w_SelectDevice.b_OK.Click += w_SelectDevice_b_OK_Click;
				MyApp.ShowInCenterOfOwner(this, w_SelectDevice, true);

			}));
		}

		/// <summary>
		/// Nothing happens without a selection. Otherwise the chosen board is set up and the dialog
		/// hidden.
		/// </summary>
		void w_SelectDevice_b_OK_Click(object sender, RoutedEventArgs e)
		{
			if (w_SelectDevice.lb_Select.SelectedItem == null)
				return;
			CurBoard = (w_SelectDevice.lb_Select.SelectedItem as ListBoxItem).Tag as clBoard;
			w_SelectDevice.Hide();
		}

		/// <summary>
		/// Writes a title project with two regions sized to TVSize, replacing SIZE_X and SIZE_Y,
		/// beside the default configuration file; for example 1920 by 1080 gives "1920, 1080". A
		/// file with that name that already exists is returned as it is. Encoding.Unicode writes
		/// UTF-16, which matches the encoding declared in the XML header.
		/// </summary>
		private string CreateTempProjFile()
		{
			string ProjectString = "<?xml version=\"1.0\" encoding=\"utf-16\" standalone=\"yes\"?>" +
				"<TitleProject count=\"2\" size=\"SIZE_X, SIZE_Y\" framerate=\"25\" interlaced=\"True\" name=\"FDPlayer4VJ\">" +
				"<Regions count=\"1\" ZOrderBase=\"0\" visible=\"true\" chief=\"0\" name=\"Play1\">" +
				"<!--Анимированный Логотип с прозрачностью.-->" +
				"<region CLSID=\"4ef3e730-bb08-456a-90f9-b315723c089a\" visible=\"true\" name=\"АнимЛого\">" +
				"<!--Имя элемента.-->" +
				"<Name value=\"АнимЛого\" />" +
				"<!--Левая верхняя точка охватывающего прямоугольника элемента на экране телевизора.-->" +
				"<Location value=\"0, 0\" />" +
				"<!--Размер охватывающего прямоугольника элемента на экране телевизора.-->" +
				"<Size value=\"SIZE_X, SIZE_Y\" />" +
				"<!--Масштабирование картинки к размерам элемента или экрана.-->" +
				"<Stretch value=\"3\" />" +
				"</region>" +
				"</Regions>" +
				"<Regions count=\"1\" ZOrderBase=\"0\" visible=\"true\" chief=\"0\" name=\"Play2\">" +
				"<!--Анимированный Логотип с прозрачностью.-->" +
				"<region CLSID=\"4ef3e730-bb08-456a-90f9-b315723c089a\" visible=\"true\" name=\"АнимЛого\">" +
				"<!--Имя элемента.-->" +
				"<Name value=\"АнимЛого\" />" +
				"<!--Левая верхняя точка охватывающего прямоугольника элемента на экране телевизора.-->" +
				"<Location value=\"0, 0\" />" +
				"<!--Размер охватывающего прямоугольника элемента на экране телевизора.-->" +
				"<Size value=\"SIZE_X, SIZE_Y\" />" +
				"<!--Масштабирование картинки к размерам элемента или экрана.-->" +
				"<Stretch value=\"3\" />" +
				"</region>" +
				"</Regions>" +
				"</TitleProject>";
			string DefConfFileName;
			MyApp.GetDefaultConfFile(out DefConfFileName);
			string FileName = String.Format("{0}_{1}.SLTitleProj", DefConfFileName, MyApp.ProjectName);
			if (File.Exists(FileName))
				return FileName;
			var f = new StreamWriter(FileName, false, Encoding.Unicode);
			ProjectString = ProjectString.Replace("SIZE_X", TVSize.X.ToString());
			ProjectString = ProjectString.Replace("SIZE_Y", TVSize.Y.ToString());
			f.WriteLine(ProjectString);
			f.Close();
			return FileName;
		}

		/// <summary>
		/// With CreateNewList the list is rebuilt from the enumerator. Otherwise only the display
		/// names of boards with a matching RegName are updated, which runs their refresh actions so
		/// the menu, the dialog and the status text follow; boards are neither added nor removed in
		/// that mode.
		/// </summary>
		void EnumerateBoards(bool CreateNewList = false)
		{
			var en = new SLTMPlaybackLib.SLTMEnumVideoPlayer4TEClass();
			int c = en.Count;
			Trace("EnumerateBoards: Count = {0}", c);
			if (CreateNewList)
			{
				Boards.Clear();
				for (int i = 0; i < c; i++)
				{
					clBoard b = new clBoard();
					b.VPi = en.get_index(i);
					b.DisplayName = en.get_Name(i);
					b.RegName = en.get_RegName(i);
					b.Guid = en.get_type(i);
					Boards.Add(b);
					Trace("EnumerateBoards: Add board {0}, {1}", b.RegName, b.Guid);
				}
				return;
			}
			for (int i = 0; i < c; i++)
			{
				foreach (var b in Boards)
				{
					if (b.RegName == en.get_RegName(i))
					{
						b.DisplayName = en.get_Name(i);
						Trace("EnumerateBoards: Update board name: {0} to {1}", b.RegName, b.DisplayName);
					}
				}
			}
		}

		/// <summary>
		/// Native names get an upper-case first letter, e.g. "français" becomes "Français". The
		/// current language's item is passed to mi_LanguageClick so that it is checked and its
		/// culture applied.
		/// </summary>
		private void FillLanguages()
		{
			mi_Lang.Items.Clear();
			foreach (System.Globalization.CultureInfo ci in Translator.AvilableLanguages)
			{
				MenuItem mi = new MenuItem() { IsCheckable = true };
				string LangName = ci.NativeName.Substring(1);
				LangName = Char.ToUpper(ci.NativeName[0]) + LangName;
				mi.Header = LangName;
				mi.Tag = ci;
				mi.Click += mi_LanguageClick;
				mi_Lang.Items.Add(mi);
				if (ci == Translator.CurrentLanguage)
					mi_LanguageClick(mi, null);
			}
		}

        /// <summary>
        /// Меняет язык на дочерний относительно проецта экзешника
        /// в C# основным языком является английский - поэтому дата формат будет отображаться только на этом языке
        /// для того что бы показать например российский формат дат (день.месяц.год) нужно назначить текущей культурой (шнадцатиричный код языка)
        /// Идентификаторы языков (коды локали) описаны в документе Locale ID (LCID) Chart http://msdn.microsoft.com/en-us/goglobalru/bb964664#E
        /// русский код 0419
        /// </summary>
        /// <param name="cultureInfo">Текущая культура языка</param>
        private void SetChildCulture(System.Globalization.CultureInfo cultureInfo)
        {
            // Takes the first installed specific culture whose parent is the chosen one. Only
            // CurrentCulture, which drives formatting, is changed; with no match it stays as it
            // was.
            foreach (System.Globalization.CultureInfo specci in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.InstalledWin32Cultures))            // перебираем все культуры
            {
                if (!specci.IsNeutralCulture && specci.Parent.LCID == cultureInfo.LCID)                                                      // выбираем подкультуры для текущей культуры!
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = specci;                                                          // устанавливаем культуру
                    return;
                }
            }
        }
        /// <summary>
        /// Enumerating the boards again refreshes their display names. While no board is set, the
        /// status text is rewritten in the new language.
        /// </summary>
        public void mi_LanguageClick(object sender, RoutedEventArgs e)
        {
            foreach (MenuItem mi in mi_Lang.Items)
            {
                if (mi == sender)
                {
                    mi.IsChecked = true;
                    Translator.CurrentLanguage = mi.Tag as System.Globalization.CultureInfo;
                    SetChildCulture(Translator.CurrentLanguage);
                    EnumerateBoards();
                    if (CurBoard == null)
                        tbl_Status_FileName.Text = ts_BoardIsNotDefined;
                }
                else
                    mi.IsChecked = false;
            }
        }

		/// <summary>
		/// A second instance has SaveConfigAllowed cleared and closes without saving.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (SaveConfigAllowed)
				SaveConfig();
			CloseAll();
		}

		/// <summary>
		/// Rebuilds the XML document from scratch in a fixed order: tabs, then settings, then
		/// bindings, then the save. The registry value is taken from DefaultConfFile, not from the
		/// FileName argument.
		/// </summary>
		private void SaveConfig(string FileName = "")
		{
			MyApp.xdoc = null;
			foreach (clTab ti in tc_Buttons.Items)
				ButtonsCollection.AddTabItemToXML(ti);

			ButtonsCollection.AddSettingsToXML();
			ButtonsCollection.AddPseudoClicksToXML();
			ButtonsCollection.SaveXML(FileName);

			if (MyApp.SLKey != null)
			{
				try
				{
					MyApp.SLKey.SetStringValue("ConfFile", ButtonsCollection.DefaultConfFile, 1u);
				}
				catch (Exception e)
				{
					MyApp.ShowDebug(MyApp.DbgType.Exception, "Can't write to registry: {0} -> {1}, exception {2}", 1, MyApp.SLKey, ButtonsCollection.DefaultConfFile, e.Message);
				}
			}

			string DefConfFileRealName;

			if (FileName != "" && FileName != MyApp.GetDefaultConfFile(out DefConfFileRealName))
				Title = String.Format("{0}: {1}", MyApp.ProjectName, new FileInfo(FileName).Name);
			else
				Title = MyApp.InstanceName;
		}

		/// <summary>
		/// AbsClosing is set before the translator is closed. Mail slots, the board manager, GPI
		/// and MIDI are closed next, and then the dispatcher is shut down; an error is logged.
		/// </summary>
		void CloseAll()
		{
			AbsClosing = true;
			if(Trans!=null)
				Trans.CloseAbsoluteley();
			try
			{
				MyApp.CloseMailSlots();
				if (TitleMgr != null)
					TitleMgr.Uninit();
				if (GPILibrary != null)
					GPILibrary.CloseGPIObjects();
				clMidi.CloseAll(false);
				Application.Current.Dispatcher.InvokeShutdown();
				int WTcount, CPTcount;
				System.Threading.ThreadPool.GetAvailableThreads(out WTcount, out CPTcount);
			}
			catch (Exception e)
			{
				MyApp.ShowDebug(MyApp.DbgType.Exception, "CloseAll(): {0}", 1, e.Message); 
			}
		}

		private void mi_Settings_Click(object sender, RoutedEventArgs e)
		{
			clSmartButton b = GetTargetButton(sender as FrameworkElement);
			if (b == null)
				return;
			w_ButtonSettingsWindow.b = b;
			MyApp.ShowInCenterOfOwner(this, w_ButtonSettingsWindow, true);
		}
		/// <summary>
		/// Walks up the logical parents of a menu item to its ContextMenu and returns the control
		/// the menu opened on. It returns null when no menu is found or the target is not a button.
		/// </summary>
		public static clSmartButton GetTargetButton(FrameworkElement fe)
		{
			while (!(fe is ContextMenu) && fe != null)
				fe = fe.Parent as FrameworkElement;
			if (fe == null)
				return null;
			return (fe as ContextMenu).PlacementTarget as clSmartButton;
		}

		/// <summary>
		/// After the layout dialog has been shown, buttons on all tabs at every bound position
		/// refresh their hotkey and tooltip text.
		/// </summary>
		private void mi_ButtonsLayout_Click(object sender, RoutedEventArgs e)
		{
			MyApp.ShowInCenterOfOwner(this, w_ButtonLayoutDialog, true);
			foreach (clPseudoClick pc in PseudoClicks.Items)
			{
				if (pc.Position != null)
				{
					foreach (clSmartButton b in ButtonsCollection.GetAllButtonsByPosition(pc.Position.Value))
						b.UpdateHotkeyAndTooltipText();
				}
			}
		}

		/// <summary>
		/// Writes to the debug log with type Any and level 0.
		/// </summary>
		public static void Trace(String Text, params object[] list)
		{
			MyApp.ShowDebug(MyApp.DbgType.Any, Text, 0, list);
		}

		/// <summary>
		/// The preview event runs before focused controls handle the key. Every binding whose
		/// hotkey is pressed fires, with the focus check.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			foreach (clPseudoClick pc in PseudoClicks.Items)
			{
				if (pc.Hotkey.IsPressed)
					FindButtonsAndTabsByPC(pc, true);
			}
		}

		/// <summary>
		/// Aborts every claimed interface that is not already in Arm. WaitingForStop keeps only the
		/// last one; others that were playing or loading are reported by the poll's
		/// Playing-or-Loading-to-Arm check. A pending prepare on an aborted interface is dropped,
		/// so it cannot raise OnInterfacePrepared.
		/// </summary>
		void StopPlaying()
		{
            if (CurBoard == null)
                return;
			foreach(clInterface i in CurBoard.Interfaces)            
			{
				if (i.b != null && i.Status != SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm)
				{
					try
					{
						i.Subj.Abort(0.0d);
					}
					catch (Exception ex)
					{
						MyApp.ShowDebug(MyApp.DbgType.Exception, "Interface {0} abort: {1}", 3, CurBoard.Interfaces.IndexOf(i), ex.Message);
					}
					WaitingForStop = i;
					if (WaitingForBePrepared == i) WaitingForBePrepared = null;
				}
			}
		}

		/// <summary>
		/// One-shot: the timer stops itself before stopping playback. StartPlaying arms it for
		/// pictures only.
		/// </summary>
		void dt_AutoStop_Tick(object sender, EventArgs e)
		{
			dt_AutoStop.Stop();
			StopPlaying();
		}
		DispatcherTimer dt_AutoStop = new DispatcherTimer();
		/// <summary>
		/// Pending handshake targets read by dt_CheckState_Tick; each holds one interface or null.
		/// </summary>
		clInterface QueuedForStart;
		clInterface WaitingForStart;
		clInterface WaitingForBePrepared;
		clInterface WaitingForStop;
		/// <summary>
		/// Clears pending starts, then aborts every other busy claimed interface. An interface not
		/// yet in Arm is queued, and the poll starts it when it gets there. Pictures loop and are
		/// stopped by dt_AutoStop after ImageShowDuration seconds, so 5 gives a 5 s timer; other
		/// files play once. A start error is logged and shown, and the method returns before the
		/// button state changes.
		/// </summary>
		void StartPlaying(clInterface interf)
		{
			MyApp.ShowDebug(MyApp.DbgType.AppOperation, "StartPlaying: {0}, interf {1}", 5, interf.b.FileName, CurBoard.Interfaces.IndexOf(interf));

			QueuedForStart = WaitingForStart = null;
			foreach (clInterface i in CurBoard.Interfaces)
			{
				if (i != interf && i.b != null && i.Status != SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm)
				{
					try
					{
						i.Subj.Abort(0.0d);
					}
					catch (Exception ex)
					{
						MyApp.ShowDebug(MyApp.DbgType.Exception, "Interface {0} abort: {1}", 3, CurBoard.Interfaces.IndexOf(interf), ex.Message);
					}
					WaitingForStop = i;
					if (WaitingForBePrepared == i) WaitingForBePrepared = null;
				}
			}

			if (interf.Status != SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm)
			{
				QueuedForStart = interf;
				return;
			}

			WaitingForStart = interf;


			if (interf.b.FileType == eFileType.Picture)
			{
				interf.Subj.Loopped = true;
				dt_AutoStop.Interval = TimeSpan.FromSeconds(interf.b.ImageShowDuration);
				dt_AutoStop.Start();
			}
			else
				interf.Subj.Loopped = false;

			Volume = interf.b.VolumeDb;

			try
			{
				interf.Subj.Start(0.0d, 0.0d);
			}
			catch (Exception ex)
			{
				MyApp.ShowDebug(MyApp.DbgType.Exception, "Interface {0} start: {1}", 3, CurBoard.Interfaces.IndexOf(interf), ex.Message);
                System.Windows.MessageBox.Show(ex.Message, ts_CantStartPlaying);
				return;
			}

			Trace("Started: {0}", interf.b.FileName);
			interf.b.State = ButtonState.Playing;

			// The status shows only the file name. The stall clock and the picture start time are
			// reset for the progress timer.
			tbl_Status_FileName.Text = new FileInfo(interf.b.FileName).Name;
			dt_UpdateProgressBar.Start();
			dtLastTimeChange = DateTime.Now;
			dtStartTime = DateTime.Now;
		}

		private void mi_NewTab_Click(object sender, RoutedEventArgs e)
		{
			clTab Tab = new clTab(CalcDefTabHeader());
			tc_Buttons.Items.Add(Tab);
			tc_Buttons.SelectedItem = Tab;
		}

		/// <summary>
		/// Collects the numbers after the translated tab prefix and returns that prefix with the
		/// smallest unused number from 1; for example "Tab 1" and "Tab 3" give "Tab 2". The number
		/// is read as the second space-separated word.
		/// </summary>
		private string CalcDefTabHeader()
		{
			var hdrs = new List<int>();
			int Max = 0;
			foreach (clTab t in tc_Buttons.Items)
			{
				if ((t.Header as string).IndexOf(ts_Tab.Translation) == 0)
				{
					String Text = t.Header as string;
					String[] tSs = Text.Split(new Char[] { ' ' });
					if (tSs.Count() > 1)
					{
						int h;
						if (Int32.TryParse(tSs[1], out h) && !hdrs.Contains(h))
							hdrs.Add(h);
						if (h > Max)
							Max = h;
					}
				}
			}
			int j = 1;
            while (hdrs.Contains(j))
                j++;
			return ts_Tab.Translation + j.ToString();
		}

		private void mi_DeleteTab_Click(object sender, RoutedEventArgs e)
		{
			clTab Tab = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as clTab;
			if (Tab == null) // В обычном случае (выделяем вкладку нажатием - выделяем) PlacementTarget не срабатывает 
				Tab = tc_Buttons.SelectedItem as clTab;
			var res = System.Windows.MessageBox.Show(this, (string)ts_DoYoureallywanttodeletetab + " " + Tab.Header + "?", ts_DeleteTab, MessageBoxButton.YesNo);
			if (res == MessageBoxResult.Yes)
				DeleteTab(Tab);
		}

		/// <summary>
		/// Selects the previous tab, or the last one when the first tab is deleted and others
		/// remain, then removes the tab and empties its grid. Entries in PseudoClicks are left in
		/// place.
		/// </summary>
		private void DeleteTab(clTab tab)
		{
			if (tc_Buttons.Items.IndexOf(tab) > 0)
				tc_Buttons.SelectedIndex = tc_Buttons.Items.IndexOf(tab) - 1;
			else
				if (tc_Buttons.Items.Count > 1)
					tc_Buttons.SelectedIndex = tc_Buttons.Items.Count - 1;

			tc_Buttons.Items.Remove(tab);

			// RemoveAt(i--) keeps i at 0, so every child is removed.
			for (int i = 0; i < tab.gr_ButtonsGrid.Children.Count; i++)
				tab.gr_ButtonsGrid.Children.RemoveAt(i--);

		}

		private void mi_Properties_Click(object sender, RoutedEventArgs e)
		{
			clTab Tab = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as clTab;
			if (Tab == null) // В обычном случае (выделяем вкладку нажатием - выделяем) PlacementTarget не срабатывает 
				Tab = tc_Buttons.SelectedItem as clTab;
			if (Tab == null)
				return;
			w_TabPropertiesWindow.Tab = Tab;
			MyApp.ShowInCenterOfOwner(this, w_TabPropertiesWindow, true);
		}

		private void mi_Exit_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Cancel or an empty name leaves the configuration unchanged; a loaded file becomes
		/// DefaultConfFile.
		/// </summary>
		private void mi_LoadSettingsFile_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = String.Format("{0}(*.cfg)|*.cfg", ts_ConfFiles);
			dlg.FileName = ButtonsCollection.DefaultConfFile;
			var res = dlg.ShowDialog();
			if (dlg.FileName == "" || (res.HasValue && !res.Value))
				return;
			LoadConfig(dlg.FileName);
			ButtonsCollection.DefaultConfFile = dlg.FileName;
		}

		/// <summary>
		/// Saves under the chosen name unless it is empty, then makes it DefaultConfFile.
		/// </summary>
		private void mi_SaveSettingsFile_Click(object sender, RoutedEventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = String.Format("{0}(*.cfg)|*.cfg", ts_ConfFiles);
			dlg.FileName = ButtonsCollection.DefaultConfFile;
			dlg.ShowDialog();
			if (dlg.FileName == "")
				return;
			SaveConfig(dlg.FileName);
			ButtonsCollection.DefaultConfFile = dlg.FileName;
		}

		/// <summary>
		/// Stop and Take go through the same binding path as hotkeys.
		/// </summary>
		private void b_Stop_Click(object sender, RoutedEventArgs e)
		{
			FindButtonsAndTabsByPC(b_Stop.PseudoClick, true);
		}

		/// <summary>
		/// Take skips the focus check, so every prepared interface starts.
		/// </summary>
		private void b_Take_Click(object sender, RoutedEventArgs e)
		{
			FindButtonsAndTabsByPC(b_Take.PseudoClick, false);
		}


		/// <summary>
		/// The session name becomes "&lt;name&gt;.cfg", and the load is blank, so the board is
		/// reset and one default tab created even when that file exists.
		/// </summary>
		private void mi_NewSession_Click(object sender, RoutedEventArgs e)
		{
			w_EnterSessionName.tb_SessName.Text = "";
			MyApp.ShowInCenterOfOwner(this, w_EnterSessionName, true);
			if (w_EnterSessionName.BoxResult == MessageBoxResult.OK)
			{
				ButtonsCollection.DefaultConfFile = String.Format("{0}.cfg", w_EnterSessionName.tb_SessName.Text);
				LoadConfig(ButtonsCollection.DefaultConfFile, true);
			}
		}

		/// <summary>
		/// Empties the file, texts and every binding of the button under the context menu. A GPI
		/// name of "" raises no duplicate check.
		/// </summary>
		private void mi_Clear_Click(object sender, RoutedEventArgs e)
		{
			clSmartButton b = GetTargetButton(sender as FrameworkElement);
			if (b == null)
				return;
			b.FileName = "";
			b.Text = "";
			b.ImageFile = "";
			b.HotKey.sKeys = "";
			b.PseudoClick.GPIName = "";
			b.PseudoClick.MidiControl.IsEmpty=true;
		}

		/// <summary>
		/// The MIDI handler is attached again after the settings dialog, since a device may now be
		/// present.
		/// </summary>
		private void mi_MidiSettings_Click(object sender, RoutedEventArgs e)
		{
			MyApp.ShowInCenterOfOwner(this, w_MidiSettings, true);
			if (clMidi.IsMidiPresent)
				clMidi.OnMessageReceived = MidiMessageReceived;
		}

		private void mi_SaveConfig_Click(object sender, RoutedEventArgs e)
		{
			SaveConfig();
		}

		private void mi_About_Click(object sender, RoutedEventArgs e)
		{
			ShowAboutBox();
		}

		/// <summary>
		/// Uses the LCID of the first specific culture that shares the current language's
		/// two-letter code, else the UI culture. Strings come from assembly attributes and
		/// translated texts. Any failure is swallowed, and the box simply does not appear.
		/// </summary>
		private void ShowAboutBox()
		{
			try
			{
				int LCID = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
				foreach (System.Globalization.CultureInfo ci in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
					if (ci.TwoLetterISOLanguageName == Translator.CurrentLanguage.TwoLetterISOLanguageName)
					{
						LCID = ci.LCID;
						break;
					}

				RaldaRex.IShowAboutDlgDispatch AD = new RaldaRex.ShowAboutDlgClass() as RaldaRex.IShowAboutDlgDispatch;
				RaldaRex.ISLAboutSetString AD1 = AD as RaldaRex.ISLAboutSetString;
				if (AD1 != null)
				{
					object[] CustomAtr = System.Windows.Application.ResourceAssembly.GetCustomAttributes(false);
					AD1.SetString(0, ts_Aboutprogram);
					AD1.SetString(1, CustomAtr.OfType<System.Reflection.AssemblyTitleAttribute>().First().Title);
					AD1.SetString(2, (string)ts_Version + " " + CustomAtr.OfType<System.Reflection.AssemblyFileVersionAttribute>().First().Version);
					AD1.SetString(3, ts_4VJ);
					AD1.SetString(4, "Copyright (C) 2015");
					AD1.SetString(5, CustomAtr.OfType<System.Reflection.AssemblyCompanyAttribute>().First().Company + ". " + (string)ts_Allrightsreserved);
					AD1.SetString(6, "Tester");
	
				}
				// Показываем окошко на выбранном языке.
				int ParentHWND = 0;

				AD.ShowAboutDlg2(this.windowHwnd.Handle.ToInt64(),
					System.Runtime.InteropServices.Marshal.GetHINSTANCE(base.GetType().Module).ToInt64(), 32512, ParentHWND, LCID);
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Stores the settings in a hidden holder button; its IsEnabled flag marks that a paste is
		/// pending.
		/// </summary>
		private void mi_CopySettings_Click(object sender, RoutedEventArgs e)
		{
			clSmartButton b = GetTargetButton(sender as FrameworkElement);
			if (b == null)
				return;
			sbCopyPaste.CopyPropsFrom(b, true);
			sbCopyPaste.IsEnabled = true;
		}


		clSmartButton sbCopyPaste = new clSmartButton() { IsEnabled = false };
		/// <summary>
		/// The target keeps its own cell position, and the paste works once before the flag is
		/// cleared.
		/// </summary>
		private void mi_PasteSettings_Click(object sender, RoutedEventArgs e)
		{
			clSmartButton b = GetTargetButton(sender as FrameworkElement);
			if (b == null)
				return;
			Point pos = b.Position;
			b.CopyPropsFrom(sbCopyPaste, true);
			b.Position = pos;
			sbCopyPaste.IsEnabled = false;
		}

		/// <summary>
		/// The paste item is enabled only while a copy is pending.
		/// </summary>
		private void cm_BtnContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			mi_PasteSettings.IsEnabled = sbCopyPaste.IsEnabled;
		}
	}
}
