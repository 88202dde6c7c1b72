/*
 * Translates the text of WPF windows at run time and lets the user edit and save those
 * translations. Strings marked with a leading '#' are collected from the logical trees of open
 * windows and from trees passed to AddTree; static TransString fields are found by reflection. A
 * "<AppName>.<culture>.xlng" file in the executable's directory is read into Entries.
 * FindTranslations matches Entries to the collected descriptors and fills the list view,
 * TranslateAll writes the chosen text back into the controls, and SaveXML writes edited
 * translations back to a file. The collected windows, strings and current language are static and
 * shared by every instance, and a language change must run FillWinsAndEntries, FindTranslations
 * and TranslateAll in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Animation;
using Sanford.Multimedia.Midi;
using System.Windows.Media.Effects;
using System.IO.Pipes;
using System.Windows.Threading;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Globalization;
using System.Linq;
using System.Xml.XPath;

namespace MivaRia
{
	/// <summary>
	/// Interaction logic for Translator.xaml
	/// </summary>
	public partial class Translator : Window
	{
		// ThisWinOnly не равен null, когда надо перевести только одно окно. 
		static clWinDescr ThisWinOnly = null;
		/// <summary>
		/// Backing delegate for HotkeysPressed; it is invoked only after the Alt+Shift+F1 handler's
		/// ShowDialog call returns.
		/// </summary>
		KeyEventHandler HotkeysPressedHandler;
		/// <summary>
		/// Explicit accessors only forward to the private delegate, so subscribers are stored in
		/// HotkeysPressedHandler.
		/// </summary>
		public event KeyEventHandler HotkeysPressed
		{
			add
			{
				HotkeysPressedHandler += value;
			}
			remove
			{
				HotkeysPressedHandler -= value;
			}
		}

		public Window w_Main;
		/// <summary>
		/// Reused as the edit dialog for one row: its content is set to sp_NewTranslation on each
		/// edit, and its Closing handler hides it instead of closing while it has an Owner.
		/// </summary>
		Window w_NewTranslation = new Window()
		{
			WindowStartupLocation = WindowStartupLocation.CenterOwner,
			ShowInTaskbar = false,
			WindowStyle = WindowStyle.ToolWindow,
			Width = 280,
			Height = 160,
			Title = "Element properties",
		}; 
		/// <summary>
		/// Only the first instance in this list is used by the CurrentLanguage setter to reload and
		/// retranslate.
		/// </summary>
		static List<Translator> Instances = new List<Translator>(); // Список окон, для которых созданы экземпляры Translator в которых пользователь может выбрать язык
		static List<clWinDescr> Wins = new List<clWinDescr>(); // Список окон, которые будут автоматически переведены
		static List<clWinDescr> AdditionalWins = new List<clWinDescr>(); // Окна, добавленные через AddTree
		/// <summary>
		/// Per-instance guard so AddTree ignores a root element it has already collected.
		/// </summary>
		public List<FrameworkElement> AddedElems = new List<FrameworkElement>(); // Список элементов, уже добавленных через AddTree


		/// <summary>
		/// Window_Closing cancels every close except the one started by CloseAbsoluteley, so the
		/// window can be shown again.
		/// </summary>
		bool AbsClose = false;
		string XMLName = "";
		/// <summary>
		/// SaveXML keeps a path set here by a caller, but recomputes it when FName is empty or
		/// still equals the last automatic name.
		/// </summary>
		public string FName = "";
		string AutoFName = "";
		static List<clElemDescr> TransStrings = new List<clElemDescr>(); // Фразы, которые нужно переводить (например в строки переменные в кодеvar ts  = new TransString()) 
		/// <summary>
		/// Rebuilt from scratch by FindTranslations each time; it is the ItemsSource of lv_Main.
		/// </summary>
		ObservableCollection<cl_LVItem> lv_Coll = new ObservableCollection<cl_LVItem>(); // Список фраз, которые выводятся на форме
		static CultureInfo _CurrentLanguage = null; // Язык на котором выведено окно в данный момент
		static List<CultureInfo> _AvilableLanguages = new List<CultureInfo>(); // Список языков файлы переводов на которые доступны
		/// <summary>
		/// Every element in a translation file uses this tag, nested as root item_, then one item_
		/// per window with str_ set to the window type name, then one item_ per string with str_,
		/// Key and Translation.
		/// </summary>
		static XName nentry = "item_"; // 
		static XName ndef = "Default"; // Теги для текстового файла, в котором содержится перевод
		static XName ntra = "Translation"; //
		static XName nstr = "str_";
		static XName nkey = "Key";
		/// <summary>
		/// Filled by ReadXML and cleared whenever the file is missing or cannot be parsed.
		/// </summary>
		List<Entry> Entries = new List<Entry>(); // Список строк, которые будут переведены на основании файла с переводом

		static string _AppName = null;
		static string _WorkDir = null;
		
		/// <summary>
		/// While true, SetLanguage skips its own language lookup, so the CurrentLanguage setter can
		/// call it without re-entering itself.
		/// </summary>
		static bool InnerChange = false; // Признак, что изменения в связи со сменой языка сделаны через доп. окна, (выбор языка, Cancel, ..)

		bool IsTranslationChanged
		{
			get { return _IsTranslationChanged; }
			// The OK button is enabled only while an edit has changed a translation, so there is
			// nothing to save otherwise.
			set
			{
				_IsTranslationChanged = value;
				b_Ok.IsEnabled = _IsTranslationChanged;
			}
		}
		bool _IsTranslationChanged = false;
		/// <summary>
		/// Text of the translation box when the edit dialog opened; the OK handler compares against
		/// it to decide whether anything changed.
		/// </summary>
		string OldTranslation;
		CultureInfo OldLang;

		public Translator(Window MainWindow, bool SetKeyboardHandler=true)
		{
			InitializeComponent(); 
			w_Main = MainWindow;

			// The instance must be registered, and its controls built, before CurrentLanguage is
			// assigned below, because the setter calls SetLanguage on the first registered
			// instance.
			Instances.Add(this);
			// While owned by this window, closing the editor only hides it so the same window can
			// be shown again; Window_Closing clears Owner first so a real close can go through.
			w_NewTranslation.Closing += (object s, CancelEventArgs e) => { if (w_NewTranslation.Owner == null) return; w_NewTranslation.Hide(); e.Cancel = true; };
			w_NewTranslation.IsVisibleChanged += (object s, DependencyPropertyChangedEventArgs e) =>
			{
				if (w_NewTranslation.Visibility == System.Windows.Visibility.Visible)
					tb_Translation.Focus();
			};

			// Assigning the default language runs the setter and so loads the default-language
			// file and applies it to all collected windows.
			CurrentLanguage = DefaultLanguage;

			if (SetKeyboardHandler)
				Keyboard.AddKeyDownHandler(MainWindow,
					(object s, KeyEventArgs e) =>
					{
						// Alt+Shift+F1 on the main window opens this window modally, but only when
						// it is not already visible.
						if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0 && (Keyboard.Modifiers & ModifierKeys.Shift) != 0 && Keyboard.IsKeyDown(Key.F1) && !IsVisible)
						{
							ShowDialog();
							if (HotkeysPressedHandler != null)
								HotkeysPressedHandler(s, e);
						}
					}
				);
		}

		/// <summary>
		/// Добавляет окно с его дочерними контролами в список Wins автоматически, чтобы не пользоватья методом AddWin
		/// </summary>
		/// <param name="fe">Фокусный контрол окна</param>
		public void AddTree(FrameworkElement fe)
		{
			// A root already collected by this instance is ignored.
			if (AddedElems.Contains(fe))
				return;
			// Collects every '#'-marked string under fe into a new descriptor, marked as added
			// manually.
			clWinDescr NewWin = new clWinDescr(fe) { IsAddedManually = true };
			FindChilds(NewWin);
			AddedElems.Add(fe);
			clWinDescr ParentWin = null;

			foreach (clWinDescr Win in AdditionalWins)
			{
				// Two trees count as identical when their roots have the same type and their
				// collected elements match type for type in the same order; for example, two
				// copies of one control with three marked strings each match pairwise.
				if (Win.Elem.GetType() == fe.GetType() && Win.Elems.Count == NewWin.Elems.Count)
				{
					// Сравнить два дерева
					bool IsIdentical = true;
					for (int i = 0; i < Win.Elems.Count; i++)
					{
						if (Win.Elems[i].Elem.GetType() != NewWin.Elems[i].Elem.GetType())
						{
							IsIdentical = false;
							break;
						}
					}
					if (IsIdentical)
					{
						// Linking each new element into IdentElems of its counterpart makes
						// SetTranslation on the stored tree also write into the new tree.
						for (int i = 0; i < Win.Elems.Count; i++)
							Win.Elems[i].IdentElems.Add(NewWin.Elems[i]);
						NewWin.IsAutoTranslated = true;
						ParentWin = Win;
					}
				}
			}

			// A matched tree is not stored on its own; only trees that matched nothing become new
			// entries.
			if (!NewWin.IsAutoTranslated)
				AdditionalWins.Add(NewWin);
			// Applies the current language to the matching stored tree, which now reaches the new
			// copy through IdentElems.
			if (ParentWin != null)
				TranslateWind(ParentWin);
		}

		/// <summary>
		/// Находит в тексте программы строки, которые затем собирает в список с помощью метода FindChilds
		/// </summary>
		/// <param name="UpdateExisting">Не обнолять существующий список</param>
		public void GetDefaultStrings(bool UpdateExisting)
		{
			// When UpdateExisting is true, Wins and TransStrings are kept and only windows opened
			// since the last call are added.
			if (!UpdateExisting)
			{
				Wins.Clear();
				// Scans every class in the first module of the executing assembly for static
				// fields of type TransString, public or not.
				Module TheModule = Assembly.GetExecutingAssembly().GetModules(true)[0];
				Type[] Types = TheModule.FindTypes(Module.FilterTypeName, "*");
				foreach (Type CurType in Types)
				{
					if (CurType.IsClass)
					{
						clDecription Descr = new clDecription() { TypeName = CurType.Name };
						FieldInfo[] info = CurType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
						foreach (FieldInfo CurElem in info)
						{
							if (CurElem.FieldType == typeof(TransString))
							{
								// Static fields are read with a null target; the field name and
								// declaring class name together identify the string.
								TransString ts = CurElem.GetValue(null) as TransString;
								clElemDescr ed = new clElemDescr(ts, CurElem.Name);
								ed.Parent = Descr.TypeName;
								// IsDescrExists compares TransString descriptors by field name and
								// parent class, so repeated scans do not add the same field twice.
								if (!IsDescrExists(TransStrings, ed))
									TransStrings.Add(ed);
							}
						}
					}
				}
			}

			WindowCollection Wnds = System.Windows.Application.Current.Windows;
			
			// Every window currently open in the application is added once, compared by reference,
			// and its marked strings collected.
			foreach (Window win in Wnds)
			{
				clWinDescr ed = new clWinDescr(win);
				if (!IsWinExists(Wins, ed))
				{
					Wins.Add(ed);
					FindChilds(ed);
				}
			}
		}

		/// <summary>
		/// Проверяет, что текущее окно уже находится в списке окон, которые будут переведены
		/// </summary>
		/// <param name="Wins">Список окон</param>
		/// <param name="wind">Окно</param>
		/// <returns></returns>
		bool IsWinExists(List<clWinDescr> Wins, clWinDescr wind)
		{
			// Windows are matched by element reference, not by type, so two open windows of the
			// same type get separate descriptors.
			foreach (clWinDescr win in Wins)
			{
				if (win.Elem == wind.Elem)
					return true;
			}
			return false;		
		}
		/// <summary>
		/// Вычисляет имя файла с переводом, основываясь на имени выполняемого файла и языка перевода
		/// </summary>
		/// <param name="DesiredLang">Желаемый язык перевода</param>
		/// <returns>Имя XML файла</returns>
		string CalcXMLName(string DesiredLang="")
		{
			// Language choice order: the explicit argument, then the selection in cb_NewLang, then
			// cb_Lang, then the two-letter code of the current culture.
			string Lang;
			if (DesiredLang == "")
			{
				if (cb_NewLang.SelectedItem != null)
					Lang = ((cb_NewLang.SelectedItem as ComboBoxItem).Tag as CultureInfo).Name;
				else if (cb_Lang.SelectedItem != null)
					Lang = ((cb_Lang.SelectedItem as ComboBoxItem).Tag as CultureInfo).Name;
				else
					Lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			}
			else
				Lang = DesiredLang;
			// For AppName "Player" and language "de" this gives "Player.de.xlng"; the result has
			// no directory, so callers prefix WorkDir.
			return string.Format("{0}.{1}.xlng", AppName, Lang);
		}

		void FindTranslations()
		{
			// Count taken once before the loops; Entries is not changed inside this method.
			int EntriesCount = Entries.Count;
			// Заполняем список компонентов перевода (взятых из кода) их текущим переводом
			foreach (clElemDescr cTransString in TransStrings)
			{
				// A TransString field matches an entry whose Parent is the field's class name and
				// whose Element is the field name; the match sets both the descriptor history and
				// the field's Translation.
				foreach (Entry cEntry in Entries)
					if (cTransString.Parent == cEntry.Parent && cTransString.ts_Name == cEntry.Element)
					{
						cTransString.Translation.Add(cEntry.Translation);
						cTransString.ts.Translation = cEntry.Translation;
					}
			}

			// Заполняем ListView - lv_Main
			string LText;
			// Descriptor of the window whose type equals w_Main's type, used to hide main-window
			// elements that also appear in manually added trees.
			clWinDescr MainDescr = MainWindowDescr;
			List<DependencyObject> ExceptedList = new List<DependencyObject>();
			List<clWinDescr> WinsToDelete = new List<clWinDescr>();

			// Trees collected by AddTree are merged into Wins here so they are listed and saved
			// with the other windows.
			foreach (clWinDescr w in AdditionalWins)
			{
				if (!Wins.Contains(w))
					Wins.Add(w);
			}

			lv_Coll.Clear();

			foreach (clWinDescr cWind in Wins)
			{
				LText = cWind.TypeName;
				// Descriptors with a null Parent are skipped now and removed from Wins after the
				// loop.
				if (cWind.Parent == null)
				{
					WinsToDelete.Add(cWind);
					continue;
				}

				foreach (clElemDescr fe in cWind.Elems)
				{
					// Elements without English text are skipped unless they come from AddTree;
					// whole auto-translated windows are skipped because they follow their linked
					// originals.
					if (fe.EngText == "" && !cWind.IsAddedManually)
						continue;
					if (cWind.IsAutoTranslated)
						continue;

					// An element that a manually added tree shares with the main window descriptor
					// is marked auto-translated, so it is listed only under the main window.
					if (cWind.IsAddedManually && MainDescr != null)
						foreach (clElemDescr elemDescr in MainDescr.Elems)
							if (elemDescr.Elem == fe.Elem)
								ExceptedList.Add(elemDescr.Elem);

					if (ExceptedList.Contains(fe.Elem))
						fe.IsAutoTranslated = true;

					bool IsFound = false;
					for (int n = 0; n < EntriesCount; n++)
					{
						Entry e = Entries[n]; 
						// An entry matches when the element type name equals Element, the entry's
						// Parent contains the window type name, and the English text equals Key;
						// for example, Parent "MainWindow", Element "Button", Key "Play" matches a
						// Button reading "Play" in MainWindow.
						if (fe.TypeName == e.Element && e.Parent.IndexOf(LText) != -1 && fe.EngText == e.Key)
						{
							fe.Translation.Add(e.Translation);
							fe.Parent = LText;
							IsFound = true;
							// Only for AddTree windows is the found translation also copied into
							// structurally matching elements of the other trees of the same type.
							if (!cWind.IsAddedManually)
								break;

							SetElemsInDynamicWinDescrs(cWind, fe, e);
							break;
						}
					}
					if (!IsFound)
					{
						if (fe.ts != null)
							fe.ts.Translation = "";
						// Adding an empty string leaves the history intact but makes the current
						// value empty, so the element reads as untranslated.
						fe.Translation.Add("");
					}
					if (fe.Elem == null && fe.ts == null)
						continue;
					// Elements that follow another element's translation are not listed, so each
					// string appears once for editing.
					if (fe.IsAutoTranslated || cWind.IsAutoTranslated)
						continue;
					lv_Coll.Add(new cl_LVItem(fe));
				}
			}
			
			//Чистим от удаленных именнованных окон
			for (int i=0; i < WinsToDelete.Count; i++)
				Wins.Remove(WinsToDelete[i]);

			// Strings declared in code are listed after all window elements.
			foreach (clElemDescr cTransStr in TransStrings)
				lv_Coll.Add(new cl_LVItem(cTransStr));	

			lv_Main.ItemsSource = lv_Coll;
			CalcNewWidth(lv_Main, GetMaxWidths(lv_Main, GetPropsAsStrings()));

			// Handlers are removed before being added so repeated calls do not attach them twice.
			lv_Main.SelectionChanged -= lv_Main_SelectionChanged;
			lv_Main.MouseDoubleClick -= lv_Main_MouseDoubleClick;
			lv_Main.KeyDown -= lv_Main_KeyDown;
			lv_Main.SelectionChanged += new SelectionChangedEventHandler(lv_Main_SelectionChanged);
			lv_Main.MouseDoubleClick += new MouseButtonEventHandler(lv_Main_MouseDoubleClick);
			lv_Main.KeyDown += new KeyEventHandler(lv_Main_KeyDown);
		}

		
		clWinDescr MainWindowDescr
		{
			get
			{
				// First descriptor whose element has the main window's type, or null when no such
				// window was collected.
				foreach (clWinDescr elemDescr in Wins)
					if (elemDescr.Elem.GetType() == w_Main.GetType())
						return elemDescr;
				return null;
			}
		}

		void SetElemsInDynamicWinDescrs(clWinDescr wind_in, clElemDescr elem_in, Entry e)
		{
			clWinDescr mwd = MainWindowDescr;

			foreach (clWinDescr exceptWe in Wins)
			{
				// Looks at every other manually added tree whose root type equals the edited
				// tree's root type.
				if (exceptWe.IsAddedManually && exceptWe != wind_in && wind_in.Elem.GetType() == exceptWe.Elem.GetType())
				{
					foreach (clElemDescr exceptEd in exceptWe.Elems)
					{
						// An element counts as the same one when its type and its path of parent
						// types and child indexes up to its root both match.
						if (exceptEd.Elem != null && exceptEd.Elem.GetType() == elem_in.Elem.GetType() &&
							ParentTreeIsIdentical(elem_in.Elem, wind_in.Elem, exceptEd.Elem, exceptWe.Elem))
						{
							// The copy takes the translation, is named after the source window
							// type and is marked auto-translated so it is neither listed nor saved
							// on its own.
							exceptEd.Translation.Add(e.Translation);
							exceptEd.Parent = wind_in.Elem.GetType().Name;
							exceptEd.IsAutoTranslated = true;

							// Main-window descriptors for either element are marked too, so
							// neither appears as a separate row.
							foreach (clElemDescr ed3 in mwd.Elems)
							{
								if (ed3.Elem == exceptEd.Elem || ed3.Elem == elem_in.Elem)
									ed3.IsAutoTranslated = true;
							}
						}
					}
					// The whole other tree is marked auto-translated, so FindTranslations and
					// SaveXML skip it.
					exceptWe.IsAutoTranslated = true;
				}
			}	
		}

		bool ParentTreeIsIdentical(DependencyObject fe1, DependencyObject MainParent1, DependencyObject fe2, DependencyObject MainParent2)
		{
			// Each list holds one step per level from the element up to, but not including, its
			// root.
			List<clParentType> ParentTypes1 = new List<clParentType>();
			FindParents(fe1, ref ParentTypes1, MainParent1);
			List<clParentType> ParentTypes2 = new List<clParentType>();
			FindParents(fe2, ref ParentTypes2, MainParent2);

			if (ParentTypes1.Count != ParentTypes2.Count)
				return false;
			// Steps are compared in order by type and by index within the parent; for example, a
			// Button at index 2 of a StackPanel at index 0 matches only another such Button in the
			// same position.
			for (int n = 0; n < ParentTypes1.Count; n++)
				if (ParentTypes1[n].type != ParentTypes2[n].type || ParentTypes1[n].index != ParentTypes2[n].index)
					return false;
			return true;
		}

		void FindParents(DependencyObject depobj, ref List<clParentType> Parents, DependencyObject MainParent)
		{
			FrameworkElement fe = depobj as FrameworkElement;
			// The walk stops at a non-FrameworkElement, an element without a logical parent, or
			// the given root.
			if (fe == null || fe.Parent == null || fe == MainParent)
				return;

			clParentType pt = new clParentType() { type = fe.GetType() };

			// The index comes from a parent's Children collection for panels or from its Items
			// collection for items controls; when neither applies it keeps the default 0.
			PropertyInfo pi = fe.Parent.GetType().GetProperty("Children");
			if (pi != null)
			{
				UIElementCollection uie = pi.GetValue(fe.Parent, null) as UIElementCollection;
				if (uie != null)
					pt.index = uie.IndexOf(fe);
			}

			// Checked after Children, so for a parent that has both, the Items index wins.
			pi = fe.Parent.GetType().GetProperty("Items");
			if (pi != null)
			{
				ItemCollection ic = pi.GetValue(fe.Parent, null) as ItemCollection;
				if (ic != null)
					pt.index = ic.IndexOf(fe);
			}

			Parents.Add(pt);
			FindParents(fe.Parent as FrameworkElement, ref Parents, MainParent);
		}


		/// <summary>
		/// Defaults: lv_Main and this window; MaxWidths may be null, in which case widths are
		/// measured inside the handler.
		/// </summary>
		public void CalcNewWidth(ListView lv = null, double[] MaxWidths = null, Window ThisWindow = null)
		{
			if (lv == null)
				lv = lv_Main;
			if (ThisWindow == null)
				ThisWindow = this;
			double OldWidth = lv.ActualWidth;
			bool IsUpdated = false;
			// The sizing runs on the next layout pass; IsUpdated lets it run only once per call,
			// while the handler itself stays attached to the list.
			lv.LayoutUpdated += (object sender, EventArgs e) =>
			{
				if (IsUpdated)
					return;
				
				double ListWidth = 0;
				GridView gv = lv.View as GridView;
                

				if (MaxWidths == null)
				{
					Typeface tf = new Typeface(lv.FontFamily, lv.FontStyle, lv.FontWeight, lv.FontStretch);
                    
					MaxWidths = GetMaxWidths(lv, GetPropsAsStrings());
					
                    string str = "";
					foreach (cl_LVItem item in lv.Items)
					{
						// Measures the three visible strings of each row: element name, English
						// text and translation.
						for (int j = 0; j < 3; j++)
						{
							if (j == 0)
								str = item.ElemName;
							else if (j == 1)
								str = item.EngText;
							else
								str = item.Translation;

							FormattedText ft = new FormattedText(str, CurrentLanguage, System.Windows.FlowDirection.LeftToRight, tf, lv.FontSize, lv.Foreground);
							
							if (MaxWidths[j] < ft.Width)
								MaxWidths[j] = ft.Width;
						}
					}
				}

				// Each column gets its widest text plus 15; for widths 80, 120 and 100 the columns
				// become 95, 135 and 115, giving ListWidth 345 and a window width of 405.
				for (int i = 0; i < MaxWidths.Count(); i++)
				{
					GridViewColumn gvc = gv.Columns[i];
					gvc.Width = MaxWidths[i] + 15;
					ListWidth += MaxWidths[i] + 15;
				}
				
				// The list grows or shrinks by the difference between the new total and its width
				// before the layout pass.
				lv.Width += ListWidth - OldWidth;
				IsUpdated = true;
				
				ThisWindow.Width = ListWidth + 60;
				
				Window ParentWindow = ThisWindow.Owner;
				if (ParentWindow == null)
					ParentWindow = w_Main;
				if (ParentWindow == null)
					return;

				try
				{
					// Centers the window horizontally over its owner or the main window; for an
					// owner at X 100 and width 800 and a window of 405, Left is 297.5.
					// PointToScreen throws when the owner is not shown, which is ignored here.
					Point TopLeft = ParentWindow.PointToScreen(new Point(0, 0));
					ThisWindow.Left = TopLeft.X + (ParentWindow.Width - ThisWindow.Width) / 2;
				}
				catch (Exception) { }
			};
		}

		void lv_Main_KeyDown(object sender, KeyEventArgs e)
		{
			// F2 opens the same editor as a double-click.
			if (e.Key == Key.F2)
				lv_Main_MouseDoubleClick(sender, null);
		}

		void lv_Main_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ListView lv = lv_Main;
			if (lv.SelectedItems.Count == 0) 
				return;
			// Only the first selected row is edited.
			cl_LVItem lvi = lv.SelectedItems[0] as cl_LVItem;
			if (lvi == null) 
				return;

			w_NewTranslation.Owner = this;
			object o2 = sp_NewTranslation.Parent;
			// A WPF element can have only one logical parent, so the panel is detached from a
			// Button holding it before it becomes the editor's content.
			if (o2 is Button)
				(o2 as Button).Content = null;

			w_NewTranslation.Content = sp_NewTranslation;
			tbl_Element.Text = lvi.ElemName;
			// Leading and trailing spaces are shown as '\b' characters in the read-only English
			// text box.
			tb_EngText.Text = ReplaceSpaces(lvi.EngText);

			Typeface tf = new Typeface(tb_EngText.FontFamily, tb_EngText.FontStyle,
				tb_EngText.FontWeight, tb_EngText.FontStretch);

			w_NewTranslation.UpdateLayout();

			FormattedText ft = new FormattedText(tb_EngText.Text, CultureInfo.CurrentCulture,System.Windows.FlowDirection.LeftToRight, tf, tb_EngText.FontSize, tb_EngText.Foreground);
			tb_Translation.Text = lvi.Translation;

			// Both text boxes are 100 wide for English text narrower than 70; otherwise twice the
			// text width, so text 120 wide gives boxes of 240 and a dialog of 340.
			if (ft.Width < 70)
				tb_Translation.Width = tb_EngText.Width = 100;
			else
				tb_Translation.Width = tb_EngText.Width = ft.Width * 2;
			w_NewTranslation.Width = tb_Translation.Width + 100;
			// The OK handler sets Tag to true; it stays false when the dialog is dismissed any
			// other way, and the row is then left unchanged.
			w_NewTranslation.Tag = false;

			MyApp.RunInSameThread(() =>
			{
				// The editor is not opened a second time while it is already visible.
				if (w_NewTranslation.Visibility != System.Windows.Visibility.Visible)
				{
					OldTranslation = tb_Translation.Text;
					w_NewTranslation.ShowDialog();
					if ((bool)w_NewTranslation.Tag)
						lvi.Translation = tb_Translation.Text;
				}
			});

		}

		string ReplaceSpaces(string s)
		{
			string Result = "";
			int L = s.Length;
			int Start = 0;
			// Each leading space adds one '\b'; the loop stops at the first other character.
			for (Start = 0; Start < L; Start++)
			{
				if (s[Start] != ' ')
					break;
				Result += '\b';
			}
			// Each trailing space adds one more '\b' after the leading ones.
			for (int i = L - 1; i >= 0; i--)
			{
				if (s[i] != ' ')
					break;
				Result += '\b';
			}
			// The trimmed text goes between the two groups; "  Hi " becomes two '\b', "Hi", one
			// '\b'. A string of only spaces yields twice its length in '\b'.
			return Result.Insert(Start, s.Trim()); 
		}

		void lv_Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 0) return;
			cl_LVItem litem = e.AddedItems[0] as cl_LVItem;
			// Shows the window or class that owns the selected string.
			tb_ParentName.Text = litem.Elem.Parent;
		}

		static void TranslateWind(clWinDescr WinToTranslate)
		{
			// Limits TranslateAll to one window; TranslateAll resets this to null when done.
			ThisWinOnly = WinToTranslate;
			TranslateAll();
		}

		public static void TranslateAll()
		{
			// First pass: elements with a translation, or backed by a TransString, are written
			// now; those with neither are collected for a lookup among the strings declared in
			// code.
			List<clElemDescr> WithoutTranslations = new List<clElemDescr>(); // Компоненты страницы, у которых нет перевода, попробуем назначить им перевод по совпадающим названиям в TransStrings
			foreach (clWinDescr cWind in Wins)
				foreach (clElemDescr fe in cWind.Elems)
					if (fe.EngText != "")
						if (fe.Translation.ToString() == "" && fe.ts == null)
						{
							if (ThisWinOnly == null || ThisWinOnly == cWind)
								WithoutTranslations.Add(fe);
						}
						else
						{
							if (ThisWinOnly == null || ThisWinOnly == cWind)
								SetTranslation(fe, (CurrentLanguage.LCID == DefaultLanguage.LCID));
						}
			foreach (clElemDescr elemDescr in WithoutTranslations)
			{
				// In the default language the English text is written and no lookup is done.
				if (CurrentLanguage.LCID == DefaultLanguage.LCID)
				{
					SetTranslation(elemDescr, true);
					continue;
				}
				bool IsSet = false;
				foreach (clElemDescr cTranslation in TransStrings)
					if (elemDescr.Default == cTranslation.ts.Default)
					{
						if (ThisWinOnly != null || elemDescr.Parent == cTranslation.Parent)
						{
							// The match is recorded so SaveXML does not write this element under
							// its window as well.
							elemDescr.Translation.Add((string)cTranslation.Translation);
							elemDescr.IsTranslatedByTransString = true;
							SetTranslation(elemDescr, (CurrentLanguage.LCID == DefaultLanguage.LCID), cTranslation.Translation);
							IsSet = true;
						}
					}
				// Without a match the element falls back to its English text.
				if (!IsSet)
					SetTranslation(elemDescr, true);
			}

			ThisWinOnly = null;
		}

		static void SetTranslation(clElemDescr elem, bool DefaultLang = false, string NewTranslation = null)
		{
			// Linked copies from AddTree are updated first with the same arguments.
			foreach (clElemDescr elemDescr in elem.IdentElems)
				SetTranslation(elemDescr, DefaultLang, NewTranslation);

			if (NewTranslation != null)
				elem.Translation.Add(NewTranslation);
			// The English text is used in the default language, otherwise the current translation;
			// an empty choice leaves the control untouched.
			string str = DefaultLang ? elem.EngText : elem.Translation;
			if (str == "" || str == null) 
				return;

			Window win = elem.Elem as Window;
			TextBlock tbl = elem.Elem as TextBlock;
			ComboBox cb = elem.Elem as ComboBox;
			TextBox tb = elem.Elem as TextBox;
			GridViewColumn gvc = elem.Elem as GridViewColumn;
			HeaderedContentControl hcc = elem.Elem as HeaderedContentControl;
			HeaderedItemsControl hic = elem.Elem as HeaderedItemsControl;
			ContentControl cc = elem.Elem as ContentControl;
			// Types are tried in this order and only the first one that matches is written, with
			// Window before ContentControl and headered controls before ContentControl so a header
			// is set rather than content. TextIsChanged skips text that no longer equals a known
			// value, so text set by code or the user is kept.
			if (win != null && !elem.TextIsChanged(win.Title as string))
				win.Title = str;
			else if (tbl != null && !elem.TextIsChanged(tbl.Text as string))
				tbl.Text = str;
			else if (tb != null && !elem.TextIsChanged(tb.Text as string))
			{
				tb.Text = str;
				// The new TextBox text is added to the history so a later pass still recognises it
				// as known text.
				elem.Translation.Add(str);
			}
			else if (cb != null && !elem.TextIsChanged(cb.Text as string))
				cb.Text = str;
			else if (hcc != null && !elem.TextIsChanged(hcc.Header as string))
				hcc.Header = str;
			else if (hic != null && !elem.TextIsChanged(hic.Header as string))
				hic.Header = str;
			else if (cc != null && !elem.TextIsChanged(cc.Content as string))
				cc.Content = str;
			else if (gvc != null && !elem.TextIsChanged(gvc.Header as string))
				gvc.Header = str;
		}

		#region Globalization
		/// <summary>
		/// Цель - получить язык, который указан в настройка ОС.
		/// Сравнивается LCID языка из настроек с LCID языков из списка.
		/// Есть еще LCID языка в котором работвет .NET, но эта информация для нас бесполезна, так как в нап не одно окно
		/// </summary>
		public static CultureInfo InstalledLanguage
		{
			// First available language whose LCID equals the installed UI culture or its parent;
			// an installed "de-DE" matches an available "de". Null when none matches.
			get
			{
				foreach (CultureInfo lang in AvilableLanguages)
				{
					if (lang.LCID == CultureInfo.InstalledUICulture.LCID ||
					   lang.LCID == CultureInfo.InstalledUICulture.Parent.LCID)
						return lang;
				}
				return null;
			}
		}

		public static CultureInfo DefaultLanguage
		{
			get
			{
				// LCID 9 is the neutral English culture, which AvilableLanguages adds when no
				// English file was found.
				foreach (CultureInfo lang in AvilableLanguages)
				{
					if (lang.LCID == 9)
						return lang;
				}
				return null;
			}
		}

		/// <summary>
		/// Свойство, которое возвращает, какой сейчас установлен язык
		/// </summary>
		public static CultureInfo CurrentLanguage
		{
			get
			{
				// Defaults lazily to the English culture on first read.
				if (_CurrentLanguage == null)
					_CurrentLanguage = DefaultLanguage;
				return _CurrentLanguage;
			}
			set
			{
				_CurrentLanguage = value;
				// InnerChange makes the nested SetLanguage call skip its own lookup and reload
				// directly; only the first registered instance is called, and with none registered
				// only the field changes.
				InnerChange = true;
				foreach (Translator Instance in Instances)
				{
					Instance.SetLanguage(_CurrentLanguage.Name);
					break;
				}
				InnerChange = false;
			}
		}

		/// <summary>
		/// Свойство, которое возвращает, язык выполняемого файла настройки прог о языков, поддерживаемых ОС
		/// </summary>
		public static CultureInfo[] AvilableLanguages
		{
			get
			{
				// The list is built once and cached; b_Ok_Click clears it so a newly saved file is
				// picked up. Each call returns a new array.
				if (_AvilableLanguages.Count != 0)
					return _AvilableLanguages.ToArray();
				if (WorkDir == null)
					_AppName = AppName;
				DirectoryInfo d = new DirectoryInfo(WorkDir);
				FileInfo[] xlngs = d.GetFiles(string.Format("{0}.*.xlng", AppName), SearchOption.TopDirectoryOnly);
				string s = "";
				bool IsEnFound = false;
				foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
				{
					foreach (FileInfo fi in xlngs)
					{
						s = fi.Name;
						// The culture name is the part between the first and last dot, so
						// "Player.de-DE.xlng" yields "de-DE", compared without regard to case
						// against every known culture.
						s = s.Substring(s.IndexOf('.') + 1);
						s = s.Substring(0, s.LastIndexOf('.'));
						if (s.ToLower() == ci.Name.ToLower())
						{
							if (_AvilableLanguages == null)
								_AvilableLanguages = new List<CultureInfo>();
							_AvilableLanguages.Add(ci);
							if (ci.Name.ToLower() == "en")
								IsEnFound = true;
						}
					}
				}
				// English is always present, with or without its own file, so DefaultLanguage has
				// a value.
				if (!IsEnFound)
					_AvilableLanguages.Add(CultureInfo.GetCultureInfo("en"));
				return _AvilableLanguages.ToArray();
			}
		}

		/// <summary>
		/// Читает XML файл перевода 
		/// </summary>
		/// <param name="fname">Имя файла</param>
		/// <returns></returns>
		bool ReadXML(string fname)
		{
			XDocument xDoc = null;
			// Entries is cleared first; on failure it may hold entries from before the error,
			// which FillWinsAndEntries then clears.
			Entries.Clear();
			try
			{
				xDoc = XDocument.Load(fname);
				XElement xRoot = xDoc.Elements().First();
				foreach (XElement xWind in xRoot.Elements())
				{
					// Each child of the root describes one window or class; its first attribute,
					// the str_ name written by SaveXML, becomes the Parent of every entry below
					// it.
					if (!FindEntries(xWind, ref Entries, xWind.FirstAttribute.Value))
					{
						MyApp.ShowDebug(MyApp.DbgType.AppOperation, "Format error in " + fname, 1);
						return false;
					}
				}
			}
			catch (Exception e)
			{
				MyApp.ShowDebug(MyApp.DbgType.Exception, "Can't read {0}; [{1}]", 1, fname, e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// В процессе чтения файла, составляет список переводов
		/// </summary>
		/// <param name="xe">Элемент XML</param>
		/// <param name="Entries">Ссылка на список переводов</param>
		/// <param name="Parent">Родительский контрол</param>
		/// <returns></returns>
		bool FindEntries(XElement xe, ref List<Entry> Entries, string Parent)
		{
			// Depth-first: nested elements are read before the element itself, and any invalid one
			// makes the whole read fail.
			foreach (XElement xel in xe.Elements())
				if (!FindEntries(xel, ref Entries, Parent))
					return false;

			XAttribute xa_Default = xe.Attribute(ndef);
			XAttribute xa_Translation = xe.Attribute(ntra);
			XAttribute xa_Str = xe.Attribute(nstr);
			XAttribute xa_Key = xe.Attribute(nkey);
			Entry e = null;
			// An element needs Key or str_; Key wins, so a window element with only str_ becomes
			// an entry keyed by its window name.
			if (xa_Key != null)
				e = new Entry(xa_Key.Value);
			else if (xa_Str != null)
				e = new Entry(xa_Str.Value);
			else
				return false;

			// Element is set only when str_ differs from Key; Default falls back to Key, and
			// Translation stays equal to Key when the attribute is missing.
			if (xa_Str != null && xa_Str.Value != e.Key)
				e.Element = xa_Str.Value;
			if (xa_Default != null)
				e.Default = xa_Default.Value;
			else if (xa_Key != null)
				e.Default = xa_Key.Value;
			if (xa_Translation != null)
				e.Translation = xa_Translation.Value;

			e.Parent = Parent;
			Entries.Add(e);
			return true;
		}

		/// <summary>
		/// Removes every descriptor with empty English text; n is stepped back after each removal
		/// so the next element is not skipped.
		/// </summary>
		void ClearEmptyElems(clWinDescr wind)
		{
			bool IsAnyDeleted = false;
			int n = 0;
			do
			{
				IsAnyDeleted = false;
				for (; n < wind.Elems.Count; n++)
					if (wind.Elems[n].EngText == "")
					{
						wind.Elems.RemoveAt(n);
						n--;
						IsAnyDeleted = true;
					}
			} while (IsAnyDeleted);
		}

		/// <summary>
		/// Рекурсивно обходит все дочерние компоненты и наполняет списко строк
		/// </summary>
		/// <param name="Descr">Текущий компонент, для которого выполняется операция</param>
		/// <param name="ParentD">Описатель, в который добавляются найденные компоненты</param>
		void FindChilds(clDecription Descr, clDecription ParentD=null)
		{
			GridView gv;
			// ListView column headers starting with '#' are collected as strings of the enclosing
			// window.
			if (Descr.Elem is ListView)
			{
				gv = (Descr.Elem as ListView).View as GridView;
				if (gv != null)
					foreach (GridViewColumn gvc in gv.Columns)
					{
						string Header = gvc.Header as string;
						if (Header != null && Header.Length > 0 && Header[0] == '#') 
							if (ParentD != null)
							{
								clElemDescr cd = new clElemDescr(gvc);
								AddChildString(cd, ParentD, Header);
							}
					}
			}

			// A plain string tooltip is replaced by a ToolTip object holding the same text, so
			// there is an element whose content can be translated.
			if (Descr.Elem is FrameworkElement && (Descr.Elem as FrameworkElement).ToolTip != null && (Descr.Elem as FrameworkElement).ToolTip is String)
			{
				FrameworkElement fe = Descr.Elem as FrameworkElement;
				String Tooltip = fe.ToolTip as String;
				fe.ToolTip = new ToolTip() { Content = Tooltip };
				clElemDescr cd = new clElemDescr(fe.ToolTip as ToolTip);
				Descr.Elems.Add(cd);
				AddChildString(cd, ParentD, Tooltip);
			}

			if (Descr.Elem is FrameworkElement)
			{
				clElemDescr ContextMenu = null;
				if ((Descr.Elem as FrameworkElement).ContextMenu != null)
					ContextMenu = new clElemDescr((Descr.Elem as FrameworkElement).ContextMenu);
				// Strings in a context menu go to the window, and the element owning the menu is
				// added there too.
				if (ContextMenu != null)
				{
					FindChilds(ContextMenu, ParentD);
					if (ParentD != null && !IsDescrExists(ParentD.Elems, Descr))
					{
						(ParentD.Elems as List<clElemDescr>).Add(Descr as clElemDescr);
						if (ParentD is clWinDescr)
							Descr.Parent = ParentD.Elem.GetType().Name;
					}
				}
			}

			// A window's own title is collected when it is marked.
			if (Descr is clWinDescr && Descr.Elem is Window)
			{
				clElemDescr cd = new clElemDescr(Descr.Elem);
				AddChildString(cd, Descr, (Descr.Elem as Window).Title);
			}

			System.Collections.IEnumerable DescrElems = LogicalTreeHelper.GetChildren(Descr.Elem);
			try
			{
				foreach (object MayBeAChild in DescrElems)
				{
					// A child that is not a FrameworkElement, such as plain string content, is
					// treated as the text of the current element.
					FrameworkElement fe = MayBeAChild as FrameworkElement;
					if (fe == null)
					{
						AddChildString(Descr, ParentD, MayBeAChild as string);
						continue;
					}

					clElemDescr nDescr = new clElemDescr(fe);
					if (ParentD != null)
					{
						// From the second level down, Descr is replaced by the window descriptor,
						// so all elements found anywhere in the tree land in one flat list under
						// that window.
						Descr = ParentD;
						if (ParentD is clWinDescr)
							nDescr.Parent = ParentD.Elem.GetType().Name;
					}
					// Exceptions while walking the children are caught, so one failing child ends
					// the walk of that level only.
					FindChilds(nDescr, Descr);
				}
			}
			catch (Exception) { }
		
		}

		/// <summary>
		/// Добавляет строку для дочерних компонентов
		/// </summary>
		static void AddChildString(clDecription Descr, clDecription ParentD , string s)
		{
			// Only text starting with '#' is collected; "#Play" gives EngText "Play" and Default
			// "#Play".
			if (s != null && s != "" && s[0] == '#')
			{
				Descr.EngText = s.Remove(0, 1);
				Descr.Default = s;
				// Added at most once per element reference, and named after the window type when
				// the destination is a window.
				if (ParentD != null && !IsDescrExists(ParentD.Elems as List<clElemDescr>, Descr))
				{
					(ParentD.Elems as List<clElemDescr>).Add(Descr as clElemDescr);
					if (ParentD is clWinDescr)
						Descr.Parent = ParentD.Elem.GetType().Name;
				}
			}
		}

		/// <summary>
		/// Определяет, присутствует ли уже данный описатель в списке. Сравнивает или компоненты или TransStrings
		/// </summary>
		/// <param name="list">Список</param>
		/// <param name="Descr">Текущий компонент</param>
		/// <returns></returns>
		static bool IsDescrExists(List<clElemDescr> list, clDecription Descr)
		{
			clElemDescr ed = Descr as clElemDescr;
			foreach (clElemDescr cDescr in list)
			{
				// Two TransString descriptors are the same when field name and owner match; other
				// descriptors are the same only when they refer to the same element.
				if (cDescr.ts != null && ed != null && ed.ts != null)
				{
					if (cDescr.ts_Name != ed.ts_Name || cDescr.Parent != ed.Parent) continue;
					return true;
				}
				else if (cDescr.Elem == Descr.Elem)
					return true;
			}
			
			return false;
		}

		public void CloseAbsoluteley()
		{
			// The flag must be set before Close so Window_Closing lets this close go through.
			AbsClose = true;
			w_NewTranslation.Close();
			Close();
		}
		
		void Window_Closing(object sender, CancelEventArgs e)
		{
			// Clearing Owner first makes the editor's own Closing handler stop cancelling its
			// close.
			w_NewTranslation.Owner = null;
			w_NewTranslation.Hide();
			Hide();
			if (!AbsClose)
				e.Cancel = true;
		}

		void SaveXML()
		{
			clTSOperations TSO = new clTSOperations();
			XElement xe = new XElement(nentry);
			// The default path is WorkDir plus the name built from the selected language.
			if (FName == "" || FName == AutoFName)
				FName = AutoFName = WorkDir + CalcXMLName("");
			// The root's str_ holds the saved path up to its first dot.
			xe.Add(new XAttribute(nstr, FName.Substring(0,FName.IndexOf('.'))));
			// One group per collected window not marked auto-translated, holding only strings with
			// a translation that did not come from a TransString.
			foreach (clDecription wind in Wins)
			{
				if (wind.IsAutoTranslated)
					continue;
				XElement xwin = new XElement(nentry);
				xwin.Add(new XAttribute(nstr, wind.TypeName));
				foreach (clElemDescr cd in wind.Elems)
				{
					if (cd.IsAutoTranslated) continue;
					if (cd.Translation.ToString() == "") 
						continue;
					if (cd.IsTranslatedByTransString)
						continue;
					AddXElem(xwin, cd);
				}
				// TransStrings owned by a class of the same name are written in that window's
				// group and removed from TSO so they are not written twice.
				foreach (clElemDescr ts in TSO.GetByParentAndRemove(wind.TypeName))
                        AddXElem(xwin, ts);
				if (xwin.Elements().Count() != 0)
					xe.Add(xwin);
			}
			XElement xElemT;
			// Remaining TransStrings are grouped by owner class until none is left; groups with no
			// written strings are left out.
			while (TSO.First!=null)
			{
				xElemT = new XElement(nentry);
				xElemT.Add(new XAttribute(nstr, TSO.First.Parent));
				foreach (clElemDescr ts in TSO.GetByParentAndRemove(TSO.First.Parent))
					AddXElem(xElemT, ts);
				if (xElemT.Elements().Count() != 0)
					xe.Add(xElemT);
			}
			
			try
			{
				XDocument xd = new XDocument();
				xd.Add(xe);
				xd.Save(FName);
			}
			catch (Exception e)
			{
				// A save failure is only reported through the debug output; the method returns
				// normally.
				MyApp.ShowDebug(MyApp.DbgType.Exception, "Cannot save language file {0} : {1}", 3, FName, e.Message);
			}
			
		}

		static void AddXElem(XElement xe, clElemDescr elem)
		{
			// Attributes match what FindEntries reads back: str_ is the type or field name, Key
			// the English text, Translation the current translation.
			XElement xce = new XElement(nentry);
			xce.Add(new XAttribute(nstr, elem.TypeName));
			xce.Add(new XAttribute(nkey, elem.EngText));
			xce.Add(new XAttribute(ntra, elem.Translation.ToString()));
			// An entry is written only when both texts are non-empty.
			if (elem.EngText != "" && elem.Translation != "")
				xe.Add(xce);
		}

		void w_NewTranslation_OK_Click(object sender, RoutedEventArgs e)
		{
			if (lv_Main.SelectedItems.Count == 0)
				return;
			cl_LVItem lvi = lv_Main.SelectedItems[0] as cl_LVItem;
			// Setting the row's translation also adds it to the element's history.
			lvi.Translation = tb_Translation.Text;
			
			w_NewTranslation.Tag = true;
			
			w_NewTranslation.Close();
			// Moves the selection to the next row so repeated edits go down the list.
			if (lv_Main.SelectedIndex < lv_Main.Items.Count - 1)
				lv_Main.SelectedIndex += 1;
			// All collected windows are retranslated at once so the edit shows in the interface.
			TranslateAll();
			if (OldTranslation != tb_Translation.Text)
				IsTranslationChanged = true;
			
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (Visibility != System.Windows.Visibility.Visible)
				return;

			// Each time the window is shown the OK button starts disabled, column widths are
			// recalculated and the language lists refilled.
			IsTranslationChanged = false;

			CalcNewWidth(lv_Main, GetMaxWidths(lv_Main, GetPropsAsStrings()));
			FillLangComboBoxes();
		}

		void FillLangComboBoxes()
		{
			cb_Lang.Items.Clear();
			cb_Lang.Items.Add(new ComboBoxItem() { Content = "Saved languages:", IsEnabled = false });
			cb_Lang.Items.Add(new Separator());
			foreach (CultureInfo ci in AvilableLanguages)
			{
				// The saved list excludes English and selects the row of the current language.
				if (ci == DefaultLanguage)
					continue;
				ComboBoxItem cbi = new ComboBoxItem() { Content = ci.NativeName, Tag = ci, FontWeight = FontWeights.Bold };
				cb_Lang.Items.Add(cbi);
				if (CurrentLanguage.LCID == ci.LCID)
					cb_Lang.SelectedItem = cbi;
			}

			cb_NewLang.Items.Clear();
			cb_NewLang.Items.Add(new ComboBoxItem() { Content = "Available languages:", IsEnabled = false });
			cb_NewLang.Items.Add(new Separator());
			// The installed UI culture is offered first when no file exists for it.
			if (!AvilableLanguages.Contains(CultureInfo.InstalledUICulture))
				cb_NewLang.Items.Add(new ComboBoxItem() { Content = CultureInfo.InstalledUICulture.NativeName, Tag = CultureInfo.InstalledUICulture, FontWeight = FontWeights.Bold });
			foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
			{
				// Lists every other culture without a file, skipping those whose native name
				// contains a parenthesis.
				if (!AvilableLanguages.Contains(ci) && !ci.NativeName.Contains('(') && ci != CultureInfo.InstalledUICulture)
				{
					ComboBoxItem cbi = new ComboBoxItem() { Content = ci.NativeName, Tag = ci };
					cb_NewLang.Items.Add(cbi);
				}
			}

			// With no saved language selected, the default-language file is read only to collect
			// windows; Entries is then cleared so the list shows no translations.
			if (cb_Lang.SelectedItem == null)
			{
				FillWinsAndEntries(DefaultLanguage.Name);
				Entries.Clear();
				FindTranslations();
			}
		}

		private void b_Ok_Click(object sender, RoutedEventArgs e)
		{
			SaveXML();
			_AvilableLanguages.Clear();
			// The list was cleared above, so reading the property rescans the directory and
			// includes the file just saved.
			CultureInfo[] cit = AvilableLanguages;
			Close();
		}

		private void tb_Translation_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			tb_Translation.SelectAll();
		}

		/// <summary>
		/// Свойство, которое возвращает имя приложения без расширения
		/// </summary>
		public static string AppName
		{
			get
			{
				if (_AppName != null)
					return _AppName;
				// Derived from the first command-line argument: for a path ending in
				// \Tools\Player.exe, WorkDir ends with \Tools\ and AppName is "Player", cut at the
				// first dot.
				_AppName = Environment.GetCommandLineArgs()[0];
				_WorkDir = _AppName.Substring(0, _AppName.LastIndexOf('\\') + 1);
				_AppName = _AppName.Substring(_AppName.LastIndexOf('\\') + 1);
				_AppName = _AppName.Substring(0, _AppName.IndexOf('.'));
				return _AppName;
			}
		}

		public static string WorkDir
		{
			get
			{
				// Null until AppName has been read once.
				return _WorkDir;
			}
		}

		/// <summary>
		/// Устанавливает на форме выбранный язык
		/// </summary>
		/// <param name="sLang"></param>
		internal void SetLanguage(string sLang)
		{
			// When called from outside, the language is looked up by name without regard to case,
			// falling back to English. Each assignment runs the setter, which reloads through the
			// first instance; when that is this instance, the nested call stores the new language
			// in OldLang, so the check below returns.
			OldLang = CurrentLanguage;
			if (!InnerChange)
			{
				CurrentLanguage = DefaultLanguage;
				foreach (CultureInfo ci in AvilableLanguages)
					if (ci.Name.ToLower() == sLang.ToLower())
					{
						CurrentLanguage = ci;
						break;
					}

				// Choosing the language already in use does nothing.
				if (CurrentLanguage.LCID == OldLang.LCID) return;
			}
			FillWinsAndEntries();
			FindTranslations();
			TranslateAll();
			
		}

		void FillWinsAndEntries(string DesiredName="")
		{
			// Находим имя xml - файла и чтение его
			if (DesiredName == "")
				DesiredName = CurrentLanguage.Name;
				
			// A missing or unreadable file leaves Entries empty, so every string shows its English
			// text.
			XMLName = CalcXMLName(DesiredName);
			string fname = WorkDir + XMLName;
			if (!File.Exists(fname) || !ReadXML(fname))
				Entries.Clear();

			// The first call does the full reflection scan; later calls only add windows opened
			// since.
			GetDefaultStrings(Wins.Count != 0);
		}

		clWinDescr GetWinByName(string sType)
		{
			foreach (clWinDescr win in Wins)
			{
				// First collected window with this type name, or null.
				if (win.TypeName == sType)
					return win;
			}
			return null;
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
				Close();		
		}

		private void sp_NewTranslation_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
				w_NewTranslation.Close();		
		}

		private void cb_Lang_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb.SelectedItem == null)
				return;
			// Picking a saved language clears the new-language choice, because CalcXMLName prefers
			// cb_NewLang.
			if (cb == cb_Lang)
				cb_NewLang.SelectedItem = null;
			CultureInfo ci = (cb.SelectedItem as ComboBoxItem).Tag as CultureInfo;
			// Header rows carry no culture and are ignored; a selection reloads the file and the
			// list but does not retranslate the interface.
			if (ci != null)
			{
				FillWinsAndEntries(ci.Name);
				FindTranslations();
			}
		}

		IEnumerable<clPropsAsStrings> GetPropsAsStrings()
		{
			// Yields lazily, one array per row in column order: element name, English text,
			// translation.
			foreach (cl_LVItem lvi in lv_Main.Items)
				yield return new clPropsAsStrings() { Arr = new string[] { lvi.ElemName, lvi.EngText, lvi.Translation } };
		}

		public class clPropsAsStrings
		{
			public string[] Arr;
		}

		public static double[] GetMaxWidths(ListView lv, IEnumerable<clPropsAsStrings> PropsAsStrings)
		{
            string s = "";
			Typeface tf = new Typeface(lv.FontFamily, lv.FontStyle, lv.FontWeight, lv.FontStretch);
			GridView gv = lv.View as GridView;
            
            int n=gv.Columns.Count;
			// Each column starts at its header width, or 0 without a header, and grows to its
			// widest row text.
			double[] MaxWidths = new double[n];

			foreach (GridViewColumn gvc in gv.Columns)
			{
				if (gvc.Header == null)
					MaxWidths[gv.Columns.IndexOf(gvc)] = 0;
				else
				{
					FormattedText ft = new FormattedText(gvc.Header as string, CurrentLanguage, System.Windows.FlowDirection.LeftToRight, tf, lv.FontSize, lv.Foreground);
					MaxWidths[gv.Columns.IndexOf(gvc)] = ft.Width;
				}
			}

			foreach (clPropsAsStrings pas in PropsAsStrings)
			{
				for (int i = 0; i < n; i++)
				{
					// A row with fewer strings than columns stops at its last string; a null
					// string is measured as empty.
					if (pas.Arr.Count() <= i)
						break;
					s = pas.Arr[i];
					if (s == null)
						s = "";
					FormattedText ft = new FormattedText(s, CurrentLanguage, System.Windows.FlowDirection.LeftToRight, tf, lv.FontSize, lv.Foreground);
					if(MaxWidths[i] < ft.Width)
						MaxWidths[i] = ft.Width;
				}
			}

			return MaxWidths;
		}

		// Содержит имена тэгов в XML файле
		public class Entry
		{
			public string Key;
			public string Translation;
			public string Element;
			public string Default;
			public string Parent;

			public Entry(string key)
			{
				Key = key;
				// Translation starts equal to the key, so an entry without a Translation attribute
				// maps text to itself.
				Translation = key;
			}
		};

		/// <summary>
		/// Описывает один компонент в XAML описании 
		/// </summary>
		class clDecription
		{
			/// <summary>
			/// Base descriptor: Elem is the described element, Elems holds the strings collected
			/// under a window, and Default keeps the original '#'-prefixed text.
			/// </summary>
			public DependencyObject Elem = null;
			public string EngText = "";
			public virtual string TypeName { get; set; }

			/// <summary>
			/// Assigned from an empty string through the implicit conversion, so the history starts
			/// empty.
			/// </summary>
			public clMultiString Translation  = "";
			public string Parent = "";

			public override string ToString()
			{
				return "";
			}

			public clDecription() { }
			public clDecription(DependencyObject Elem) 
			{
				this.Elem = Elem;
			}

			public string Default = null;

			public List<clElemDescr> Elems = new List<clElemDescr>();

			public bool IsAutoTranslated = false;
		}

		public class clMultiString
		{
			/// <summary>
			/// Keeps every non-empty translation ever added, in order, plus the last value added.
			/// </summary>
			List<string> UsedTranslations = new List<string>();
			string CurValue = "";

			public static bool operator == (clMultiString ms, string s)
			{
				// Compares with the history, not only the current value: after adding "Play" then
				// "Spielen", the value reads "Spielen" but == "Play" is true.
				return ms.UsedTranslations.Contains(s);
			}

			public static bool operator != (clMultiString ms, string s)
			{
				return !ms.UsedTranslations.Contains(s);
			}

			public override bool Equals(object o)
			{
				string s = null;
				if (o is clMultiString)
					s = (o as clMultiString).CurValue;
				else if (o is String)
					s = o as String;
				if (s != null)
					return UsedTranslations.Contains(s);
				return false;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			public void Add(String s)
			{
				// An empty string is never stored in the history, but it still becomes the current
				// value.
				if (s != "" && !UsedTranslations.Contains(s))
					UsedTranslations.Add(s);
				CurValue = s;
			}

			public static implicit operator String(clMultiString MS)
			{
				// Reads as empty while the history is empty, whatever the last value was.
				if (MS.UsedTranslations.Count == 0)
					return "";
				return MS.CurValue;
			}

			public static implicit operator clMultiString(String s)
			{
				clMultiString ms = new clMultiString();
				ms.Add(s);
				return ms;
			}

			public override string ToString()
			{
				return (string)this;
			}
		}
	
		/// <summary>
		/// Описывает один компонент в XAML описании которой хранится в TransString
		/// </summary>
		class clElemDescr : clDecription
		{
			public TransString ts;
			public string ts_Name;
			public List<clElemDescr> IdentElems = new List<clElemDescr>();
			public bool IsTranslatedByTransString = false;

			public override string TypeName
			{
				get
				{
					// Type name of the element, or the TransString field name, or an empty string.
					if (Elem != null)
						return Elem.GetType().Name;
					else if (ts != null)
						return ts_Name;
					return "";
				}
			}

			public override string ToString()
			{
				return string.Format("{0}: {1} => {2}", TypeName, EngText, Translation.ToString());
			}

			public clElemDescr(DependencyObject Elem) : base(Elem) { }
			public clElemDescr(TransString ts, string ts_Name) : base(null) 
			{
				this.ts = ts;
				this.ts_Name = ts_Name;
				// The English text of a declared string is its TransString's Default.
				EngText = ts.Default;
			}

			internal bool TextIsChanged(string sNew)
			{
                // Функция определяет, что текст элеманта был изменен либо в коде, либо порльзователем в окне изменения перевода
				if (sNew == null)
					return true;
				// Text is unchanged while it equals the '#' original, the English text or any
				// translation ever used, so switching languages repeatedly keeps working.
				if (Default != sNew && EngText != sNew && Translation != sNew)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Описывает окно программы
		/// </summary>
		class clWinDescr : clDecription
		{
			string _TypeName = "";
			public override string TypeName
			{
				get
				{
					// The stored name is used only when no element is attached.
					if (Elem == null)
						return _TypeName;
					return Elem.GetType().Name;
				}
				set
				{
					_TypeName = value;
				}

			}

			public clWinDescr() { }
			public clWinDescr(DependencyObject Elem) : base(Elem) { }
			public bool IsAddedManually = false;

			public override string ToString()
			{
				return string.Format("{0}: {1} => {2}", TypeName, EngText, Translation.ToString());
			}
		}

		class clParentType
		{
			/// <summary>
			/// One step of an element's path: its type and its index within its parent.
			/// </summary>
			public Type type;
			public int index;
		}
		/// <summary>
		/// Класс для ListView контрола
		/// </summary>
		class cl_LVItem : System.ComponentModel.INotifyPropertyChanged
		{
			public string ElemName { get; set; }
			public string EngText { get; set; }
			public string Translation { get {return _Translation;}
				set {
					// Setting a translation also adds it to the descriptor's history; an empty
					// property name tells bindings that every property changed.
					_Translation = value;
					if (Elem != null)
						Elem.Translation.Add(value);	
					NotifyPropertyChanged();
					}}

            public clElemDescr Elem = null;

			string _Translation = "";

			public cl_LVItem(string Elem, string EngText, string Translation)
			{
				ElemName = Elem;
				this.EngText = EngText;
				this.Translation = Translation;
			}

			/// <summary>
			/// Конструктор для заполнения элемента ListView
			/// </summary>
			/// <param name="elem">Элемента из списка компонентов, которые надо будет перевести</param>
			public cl_LVItem(clElemDescr elem)
			{
				// The row shows the element's type name, or the field name for a declared string.
				Elem = elem;
				if (elem.Elem != null)
					ElemName = elem.Elem.GetType().Name;
				else if (elem.ts != null)
					ElemName = elem.ts_Name;
				EngText = elem.EngText;
				Translation = elem.Translation;
			}

			public event PropertyChangedEventHandler PropertyChanged;

			private void NotifyPropertyChanged()
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(""));
			}
		}

		class clTSOperations
		{
			/// <summary>
			/// A copy of the TransStrings list taken at creation, so removals here do not touch the
			/// shared list.
			/// </summary>
			List<clElemDescr> Items = new List<clElemDescr>();
			public clTSOperations()
			{
				Items.AddRange(TransStrings);
			}
			public List<clElemDescr> GetByParentAndRemove(string sParent)
			{
				List<clElemDescr> l = new List<clElemDescr>();
				foreach (clElemDescr cd in Items)
				{
					if (cd.Parent == sParent)
						l.Add(cd);
				}
				// Matches are removed after the loop because the list cannot change while it is
				// being enumerated.
				foreach (clElemDescr cd in l)
					Items.Remove(cd);
				return l;
			}

			public clElemDescr First 
			{
				get
				{
					// The first remaining string, or null once all have been taken, which ends the
					// loop in SaveXML.
					if (Items.Count > 0)
						return Items[0];
					return null;
				}
			}
		}
		#endregion
	
	}
}
