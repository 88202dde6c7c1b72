/*
 * A WPF control that browses files in pages grouped into ten page sets, one per PageSet value. The
 * user picks a set with the radio buttons and a page with the tabs, and the selected item is sent
 * to the list manager or to the player through command strings. SetPageSet sets up the controls
 * for a set and then calls SetPage. SetPage loads the page's settings into the controls and calls
 * FillList, which refills FileList and calls SetSelection. CanInput is cleared while code changes
 * controls, so their change handlers ignore those edits. AfterInit must run after construction:
 * until it sets Inited, FillList skips SetSelection.
 */
namespace DalriFen
{
	using Common;
	using EvveVex;
	using DrateBex;
	using SLOnAirIcons;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	
	#region MainPartFiles
	public partial class MainPartFiles : UserControl
	{
		/// <summary>
		/// Status text shown in textRpmStatus when RpmManager.FindName finds no server with the
		/// page's path name.
		/// </summary>
		static TransString NoRpm = "#RpmNotFound#PostPlay server not listed in Settings";
		/// <summary>
		/// Confirmation text for buttonDelete_Click, formatted with the current page name as its
		/// argument.
		/// </summary>
		static TransString mDelete = "#Delete page {0}?";
		/// <summary>
		/// Static flag shared by buttonOnOff and buttonLoad. Each MouseDoubleClick handler sets it,
		/// so the Click that WPF raises on the second mouse-up is swallowed once and the flag is
		/// reset there.
		/// </summary>
		static bool dbl = false;
		
		#region PageSet
		///<summary>
		///PageSet
		///</summary>
		public enum PageSet
		{
			///<summary>
			///Pos-play server
			///</summary>
			Rpm,
			///<summary>
			///Pictures
			///</summary>
			Pict,
			///<summary>
			///Movies
			///</summary>
			Film,
			///<summary>
			///Sounds
			///</summary>
			Sound,
			///<summary>
			///TitleAlphaPict
			///</summary>
			AlphaPict,
			///<summary>
			///TitleAlphaFilm
			///</summary>
			AlphaFilm,
			///<summary>
			///TitleScript
			///</summary>
			TitleScript,
			///<summary>
			///TitleObject
			///</summary>
			TitleObj,
			///<summary>
			///CommandList
			///</summary>
			Custom,
			///<summary>
			///Schedule
			///</summary>
			Schedule,
		}
		#endregion

		AirPlayer Player;
		AirCommands Cmd;
		AirListManager ListMan;
		SetsPages Sets;
		/// <summary>
		/// Buttons, MIcons and Filters are parallel ten-entry arrays indexed by (int)PageSet. Their
		/// order must follow the enum, or a set would show another set's button, icon or filter.
		/// </summary>
		RadioButton[] Buttons;
		object[] MIcons;
		FilterList[] Filters;
		/// <summary>
		/// Holds one PageItemListSet per PageSet, added in enum order by SetPages, so
		/// SetList[(int)set] is that set's page list.
		/// </summary>
		List<PageItemListSet> SetList;
		/// <summary>
		/// Counts pages across SetList. Count() recounts everything after pages are added, removed
		/// or moved, while Change(page) updates the count for one edited page.
		/// </summary>
		public PagesCount PCount;
		PageSet CurrentPageSet;
		/// <summary>
		/// SetIndex is always (int)CurrentPageSet. PageIndex is read back from CurrentSet in
		/// SetPage and must match the selected tab's position in tabHeaders.
		/// </summary>
		int SetIndex;
		int PageIndex;
		PageItemListSet CurrentSet;
		PageItemList CurrentPage;
		/// <summary>
		/// Settings of the page on screen (CurrentPage.Sets). Most handlers below write their
		/// values straight into it.
		/// </summary>
		SetsPage PageSets;
		PageItem SelectedItem;
		TObjFace TObj;
		FilterList Filter;
		RpmList Rpm;
		/// <summary>
		/// When Ctl is one of the combos, SetPage leaves that combo's item list and text untouched,
		/// so reloading a page does not overwrite a combo that is being edited.
		/// </summary>
		object Ctl;
		bool Inited;
		/// <summary>
		/// Type-ahead buffer for FileList_ListTextInput. It is dropped when more than two seconds
		/// have passed since LastInputTime.
		/// </summary>
		string LastInput;
		DateTimeOffset LastInputTime;
		/// <summary>
		/// Set to false while code fills controls, so the TextChanged, LostFocus, SelectionChanged
		/// and combo input handlers do not write those values back into the page. SetPage sets it
		/// to true again at its end.
		/// </summary>
		bool CanInput;
		/// <summary>
		/// True for AlphaPict, AlphaFilm, TitleScript and TitleObj, the enum values 4 to 7.
		/// </summary>
		bool Alpha;
		/// <summary>
		/// Set in SetPage: true only for a PostPlay-set page whose path string is empty.
		/// </summary>
		bool Local;
		/// <summary>
		/// SetPage resets this to false, which makes the titled state there equal to Alpha.
		/// </summary>
		bool Fullscreen;
		bool Logotype;
		/// <summary>
		/// Reentrancy guard between the find box and the list selection. Writing a name into
		/// textFind raises textFind_TextChanged, which returns while this flag is set.
		/// </summary>
		bool Searching;
		bool Mam;
		/// <summary>
		/// Points to the most recently constructed control.
		/// </summary>
		public static MainPartFiles Instance;

		///<summary>
		///MainPartFiles
		///</summary>
		public MainPartFiles()
		{
			Instance = this;
			this.InitializeComponent();
			// Applies the saved header placement before the tabs are filled.
			this.SetHeadersPlacement();

			this.Player = AirPlayer.Instance;
			this.Cmd = AirCommands.Instance;
			this.ListMan = AirListManager.Instance;
			// Each ComboHelper is given a combo and the *_Input handler that applies its value to
			// the current page. The instances are not kept in fields.
			new ComboHelper(this.comboFilter, this.comboFilter_Input);
			new ComboHelper(this.comboObject, this.comboObject_Input);
			new ComboHelper(this.comboRpmServer, this.comboRpmServer_Input);
			new ComboHelper(this.comboRpmStorage, this.comboRpmStorage_Input);
			this.Sets = Settings.Instance.Pages;
			var fts = OnAirFileTypes.Instance;
			// The order here must match PageSet, because SetPageSet checks Buttons[(int)set] for
			// the chosen set.
			this.Buttons = new RadioButton[] { this.buttonRpm, this.buttonPictures, this.buttonMovies, this.buttonSounds,
			    this.buttonAPictures, this.buttonAMovies, this.buttonTScripts, this.buttonTObjects, this.buttonCommands, this.buttonSchedules, };
			this.MIcons = new Object[] { SLOnAirIcons.Icons.R_Blue, SLOnAirIcons.Icons.Picture, SLOnAirIcons.Icons.Film, SLOnAirIcons.Icons.Wav,
			    SLOnAirIcons.Icons.AlphaPicture, SLOnAirIcons.Icons.AlphaFilm, SLOnAirIcons.Icons.TScript, SLOnAirIcons.Icons.TitleObjects,
			    SLOnAirIcons.Icons.SigOut1, SLOnAirIcons.Icons.Script, };
			// Rpm, TitleObj and Custom have no filter entry. For those, DefFilter returns null,
			// and SetPage falls back to the title object's filters or to
			// FilterList.AllFilesFilter(). Pict and AlphaPict share the same list.
			this.Filters = new FilterList[] { null, fts.ImagesAndSchedules, fts.Movies, fts.Sounds,
			    fts.ImagesAndSchedules, fts.AMovies, fts.Spt, null, null, fts.Schedules, };
			// Both panels start collapsed. SetPages later calls SetFind, which shows the find
			// panel again if the saved setting asks for it.
			this.borderSettings.Visibility = Visibility.Collapsed;
			this.panelFind.Visibility = Visibility.Collapsed;
			// Must follow the array setup above, since SetPages selects a page set and SetPageSet
			// indexes Buttons, MIcons and Filters.
			this.SetPages();
			// Routes FileList's context menu items to this control's handlers.
			this.FileList.menuTrimEditor.Click += this.menuTrimEditor_Click;
			this.FileList.menuSLBlockEditor.Click += this.menuSLBlockEditor_Click;
			this.FileList.menuSetFolder.Click += this.menuSetFolder_Click;
			this.FileList.menuRefresh.Click += this.menuRefresh_Click;
			this.FileList.menuFind.Click += this.menuFind_Click;
		}

		/// <summary>
		/// Uses one saved Dock value for both the tab strip placement and the DockPanel docking, so
		/// the headers sit on the side the tabs face.
		/// </summary>
		public void SetHeadersPlacement()
		{
			var dock = Settings.Instance.Misc.FilePageHeadersPlacement.Val;
			this.tabHeaders.TabStripPlacement = dock;
			DockPanel.SetDock(this.tabHeaders, dock);
		}

		/// <summary>
		/// Rebuilds SetList from the page settings and then reopens the last used set and page. The
		/// Add calls must stay in enum order. The Custom set gets a new empty list instead of saved
		/// pages.
		/// </summary>
		public void SetPages()
		{
			this.SetList = new List<PageItemListSet>();
			this.PCount = new PagesCount(this.SetList);
			this.SetList.Add(new PageItemListSet(this.Sets.Rpm, PageSet.Rpm, "PostPlay"));
			this.SetList.Add(new PageItemListSet(this.Sets.Pict, PageSet.Pict, "Picture"));
			this.SetList.Add(new PageItemListSet(this.Sets.Film, PageSet.Film, "Movie"));
			this.SetList.Add(new PageItemListSet(this.Sets.Sound, PageSet.Sound, "Sound"));
			this.SetList.Add(new PageItemListSet(this.Sets.AlphaPict, PageSet.AlphaPict, "Picture with Alpha"));
			this.SetList.Add(new PageItemListSet(this.Sets.AlphaFilm, PageSet.AlphaFilm, "Movie with Alpha"));
			this.SetList.Add(new PageItemListSet(this.Sets.TitleScript, PageSet.TitleScript, "Title script"));
			this.SetList.Add(new PageItemListSet(this.Sets.TitleObj, PageSet.TitleObj, "Title Object"));
			this.SetList.Add(new PageItemListSet(new ItemList<SetsPage>(), PageSet.Custom, "Custom commands"));
			this.SetList.Add(new PageItemListSet(this.Sets.Schedule, PageSet.Schedule, "Schedule"));
			// Pages are counted before any page is shown, so PCount.Change later works on counts
			// that already exist.
			this.PCount.Count();
			// Restores the saved set, for example LastSet 3 gives SetList[3], the Sound set. A
			// value of -1 or 10 or more is out of range and opens Schedule with page -1, which
			// keeps that set's own current page.
			int lastSet = this.Sets.LastSet.Val;
			if (lastSet >= 0 && lastSet < this.SetList.Count)
				this.SetPageSet(this.SetList[lastSet].PageSet, this.Sets.LastPage.Val);
			else
				this.SetPageSet(PageSet.Schedule, -1);
			this.SetFind(Settings.Instance.Misc.FindVisible.Val);
		}

		/// <summary>
		/// Finishes setup once the rest of the window exists. It hooks directory change notices,
		/// reloads the commands part and the menu of servers, recounts pages and reads the list
		/// selection. Inited is set last, so FillList calls SetSelection only from then on.
		/// </summary>
		public void AfterInit()
		{
			DirectoryPool.Change += this.DirectoryPool_Change;
			this.RefreshCommands();
			this.RefreshMams();
			this.PCount.Count();
			this.SetSelection();
			this.Inited = true;
		}

		/// <summary>
		/// Every set checks whether it uses the changed directory. The list is refilled and the
		/// count updated only when the page on screen is affected.
		/// </summary>
		void DirectoryPool_Change(DirectoryPool.Directory obj)
		{
			foreach (var set in this.SetList)
				set.CheckUse(obj);
			if (!this.CurrentPage.CheckDirectoryChange(obj))
				return;
			this.FillList();
			this.PCount.Change(this.CurrentPage);
		}

		/// <summary>
		/// Returns the combined filter string of the current set, or null for sets that have no
		/// filter entry.
		/// </summary>
		string DefFilter()
		{
			var filter = this.Filters[this.SetIndex];
			return filter == null ? null : filter.AllFilters;
		}

		/// <summary>
		/// Relies on tabHeaders.Items holding one TabItem per page in CurrentSet order, with
		/// PageIndex in range.
		/// </summary>
		void SetCurrentTabItem()
		{
			this.SetTabItem((TabItem)this.tabHeaders.Items[this.PageIndex], this.CurrentPage.Sets);
		}

		void SetTabItem(TabItem item, SetsPage sets)
		{
			// The header is a text block drawn in the page's ColorInSchedule color, so the tab
			// shows the same color as the color swatch.
			item.Header = SetColor.TextBlock(sets.Str, sets.ColorInSchedule.Val);
		}

		TabItem NewTabItem(SetsPage sets)
		{
			var item = new TabItem();
			this.SetTabItem(item, sets);
			return item;
		}

		/// <summary>
		/// Switches to another page set. CanInput is cleared first, because clearing and refilling
		/// tabHeaders raises SelectionChanged, and tabHeaders_SelectionChanged would otherwise call
		/// SetPage with a half-built tab list. The chosen set is saved in LastSet, the tabs are
		/// rebuilt, per-set visibility is applied and SetPage finishes the job.
		/// </summary>
		public void SetPageSet(PageSet set, int page)
		{
			this.CanInput = false;
			this.CurrentPageSet = set;
			this.SetIndex = (int)set;
			this.Sets.LastSet.Val = this.SetIndex;
			this.Buttons[this.SetIndex].IsChecked = true;
			this.CurrentSet = this.SetList[this.SetIndex];
			this.tabHeaders.Items.Clear();
			foreach (var list in this.CurrentSet)
				this.tabHeaders.Items.Add(this.NewTabItem(list.Sets));
			Rich.SetImageContent(this.labelIcon, this.MIcons[this.SetIndex]);
			// The Custom set shows the commands part instead of the file panel.
			this.selectorCommands.SelectedItem = set != PageSet.Custom ? (object)this.panelFiles : this.partCommands;
			this.propServer.Visibility = set == PageSet.Rpm ? Visibility.Visible : Visibility.Collapsed;
			this.propStorage.Visibility = set == PageSet.Rpm ? Visibility.Visible : Visibility.Collapsed;
			this.propPath.FilterList = this.Filters[this.SetIndex];
			this.propFilter.Visibility = set != PageSet.Rpm ? Visibility.Visible : Visibility.Collapsed;
			// Relies on the enum order: AlphaPict through TitleObj are the values 4 to 7.
			this.Alpha = set >= PageSet.AlphaPict && set <= PageSet.TitleObj;
			this.panelAlpha.Visibility = this.Alpha ? Visibility.Visible : Visibility.Collapsed;
			this.propObject.Visibility = this.Alpha ? Visibility.Visible : Visibility.Collapsed;
			this.buttonNewMam.Visibility = set != PageSet.Rpm ? Visibility.Visible : Visibility.Collapsed;
			this.selectorIcon.SelectedItem = this.labelIcon;
			// For example, a Sound set hides the logo selector and shows buttonSoundOff as its
			// title action, while Pict and Film show the logo and title mode buttons.
			this.selectorLogo.Visibility = set == PageSet.Rpm || set == PageSet.Sound ? Visibility.Hidden : Visibility.Visible;
			this.selectorLogo.SelectedItem = set == PageSet.Schedule ? (object)this.buttonInsert
				: set == PageSet.Pict || set == PageSet.Film ? (object)this.buttonLogoMode : this.buttonLoad;
			this.selectorTitles.Visibility = set == PageSet.Rpm ? Visibility.Hidden : Visibility.Visible;
			this.selectorTitles.SelectedItem = set == PageSet.Schedule ? (object)this.buttonReplace
				: set == PageSet.Pict || set == PageSet.Film ? (object)this.buttonTitleMode
				: set == PageSet.Sound ? (object)this.buttonSoundOff : this.buttonTObjOn;
			// These are only defaults. For alpha sets, SetPage sets the duration, cross and fade
			// visibility again according to the title object state.
			this.textDuration.Visibility = set == PageSet.Schedule || set == PageSet.Sound || set == PageSet.Film || set == PageSet.Rpm
				? Visibility.Hidden : Visibility.Visible;
			this.labelCross.Visibility = set == PageSet.Schedule || set == PageSet.Sound || set == PageSet.Rpm
				? Visibility.Hidden : Visibility.Visible;
			this.textFade.Visibility = set == PageSet.Schedule || set == PageSet.Sound || set == PageSet.Rpm
				? Visibility.Hidden : Visibility.Visible;
			// A negative page means the set's stored PageIndex, which ButtonPageSetClick and the
			// fallback in SetPages rely on.
			this.SetPage(page >= 0 ? page : this.CurrentSet.PageIndex);
		}

		/// <summary>
		/// Shows page index of the current set. It can also be called on its own to reload the
		/// page, which is why CanInput is cleared again below. The index actually used is read back
		/// from CurrentSet after CurrentSet.SetPage, and that value is stored in LastPage and
		/// selected in the tabs. The steps run in order: look up the title object and server,
		/// choose the filter, update the buttons and defaults, then fill the list.
		/// </summary>
		public void SetPage(int index)
		{
			this.CurrentSet.SetPage(index);
			this.PageIndex = this.CurrentSet.PageIndex;
			this.Sets.LastPage.Val = this.PageIndex;
			this.CurrentPage = this.CurrentSet.CurrentPage;
			this.PageSets = this.CurrentPage.Sets;
			this.CanInput = false;
			// Selecting the tab raises SelectionChanged, which is ignored while CanInput is false.
			this.tabHeaders.SelectedIndex = this.PageIndex;
			string objectName = this.PageSets.Object.Str;
			this.Fullscreen = false;
			this.Mam = this.PageSets.IsMam;
			this.FileList.ShowButtons(this.CurrentPageSet == PageSet.Rpm, this.CurrentPageSet != PageSet.Schedule && this.Mam);
			this.textRpmStatus.Visibility = this.CurrentPageSet == PageSet.Rpm || this.Mam ? Visibility.Visible : Visibility.Collapsed;
			this.propPath.Visibility = !(this.CurrentPageSet == PageSet.Rpm || this.Mam) ? Visibility.Visible : Visibility.Collapsed;
			this.propMam.Visibility = this.Mam ? Visibility.Visible : Visibility.Collapsed;
			bool titled = this.Alpha && !this.Fullscreen;
			// A title object is looked up by the page's object name only for alpha sets. It is
			// null for other sets or when no title has that name.
			this.TObj = titled ? this.Player.FindTitleName(objectName) : null;
			// When the title object is a logotype, the alpha panel is hidden and buttonTObjOn is
			// disabled.
			this.Logotype = this.TObj != null && this.Player.IsTitleObjLogotype(objectName);
			this.panelAlpha.Visibility = this.Alpha && !this.Logotype ? Visibility.Visible : Visibility.Collapsed;
			this.buttonTObjOn.IsEnabled = !this.Logotype;
			this.Local = this.CurrentPageSet == PageSet.Rpm && this.PageSets.Path.Str.IsEmpty();
			// Alpha sets override the per-set defaults from SetPageSet. For example, AlphaPict
			// without a title object shows duration, cross and fade, while AlphaFilm without one
			// shows only cross and fade and offers checkAddAfter.
			if (this.Alpha)
			{
				this.selectorIcon.SelectedItem = this.TObj == null ? (object)this.labelIcon : this.buttonOnOff;
				this.selectorLogo.Visibility = titled ? Visibility.Visible : Visibility.Hidden;
				this.selectorTitles.Visibility = titled ? Visibility.Visible : Visibility.Hidden;
				this.textDuration.Visibility = titled || this.CurrentPageSet == PageSet.AlphaPict ? Visibility.Visible : Visibility.Hidden;
				this.labelCross.Visibility = titled || this.CurrentPageSet == PageSet.AlphaPict || this.CurrentPageSet == PageSet.AlphaFilm
					? Visibility.Visible : Visibility.Hidden;
				this.textFade.Visibility = titled || this.CurrentPageSet == PageSet.AlphaPict || this.CurrentPageSet == PageSet.AlphaFilm
					? Visibility.Visible : Visibility.Hidden;
				this.buttonTObjAbort.Visibility = titled ? Visibility.Visible : Visibility.Hidden;
				this.buttonTObjWait.Visibility = titled ? Visibility.Visible : Visibility.Hidden;
				this.selectorOff.SelectedItem = titled ? this.buttonTObjOff : this.buttonClearTitle;
				this.checkAddAfter.Visibility = !titled && (this.CurrentPageSet == PageSet.AlphaPict || this.CurrentPageSet == PageSet.AlphaFilm)
					? Visibility.Visible : Visibility.Hidden;
				if (this.Ctl != this.comboObject)
				{
					// A TitleObj page lists all title objects, called with true. Other alpha pages
					// list only the objects that match the set's default filter.
					if (this.CurrentPageSet == PageSet.TitleObj)
						this.comboObject.ItemsSource = this.Player.GetTObjList(true);
					else
						this.comboObject.ItemsSource = this.Player.GetTObjListFiltered(this.DefFilter());
					this.comboObject.Text = titled ? objectName : "( none )";
				}
			}
			this.textPageName.Text = this.PageSets.Str;
			// A file page with no path gets "c:" as its path. PostPlay, Custom and pages with Mam
			// set are excluded, because their path is unused or means something else.
			if (this.PageSets.Path.Str == null && this.CurrentPageSet != PageSet.Rpm && this.CurrentPageSet != PageSet.Custom && !this.Mam)
				this.PageSets.Path.Str = "c:";
			this.propPath.Path = this.PageSets.Path.Str;
			// On a PostPlay page the path string holds the server name. When it is unset, the name
			// of RpmManager's default settings is used.
			if (this.CurrentPageSet == PageSet.Rpm)
			{
				if (this.PageSets.Path.Str == null)
					this.PageSets.Path.Str = RpmManager.Instance.DefaultSets().Name;
				if (this.Ctl != this.comboRpmServer)
				{
					this.comboRpmServer.ItemsSource = RpmManager.Instance.Names();
					this.comboRpmServer.Text = this.PageSets.Path.Str;
				}
				this.Rpm = RpmManager.Instance.FindName(this.PageSets.Path.Str);
				if (this.Rpm != null)
					this.Rpm.Open();
				// When the server is not found, the status line shows NoRpm. Otherwise it shows
				// the server's State.
				this.textRpmStatus.Trans().Text = this.Rpm == null ? NoRpm : this.Rpm.State;
				if (this.Rpm != null)
					this.Rpm.Open();
			}
			else
				this.Rpm = null;
			// A TitleObj page with a title object uses that object's filters. Any other page uses
			// its set's filter, or the all-files filter when the set has none.
			this.Filter = this.CurrentPageSet != PageSet.TitleObj || this.TObj == null
				? this.Filters[this.SetIndex] ?? FilterList.AllFilesFilter() : this.TObj.Filters;
			if (this.Filter != null)
			{
				// A page with no saved filter starts with the whole filter list's combined string.
				if (this.PageSets.Filter.Str == null)
					this.PageSets.Filter.Str = this.Filter.AllFilters;
				if (this.Ctl != this.comboFilter)
					this.Filter.SetFilter(this.comboFilter, this.PageSets.Filter.Str);
				this.propPath.FilterList = this.Filter;
			}
			this.ShowColor();
			// For a page with Mam set, the page's folder is created here, and its error text
			// replaces the server status text set above.
			if (this.Mam)
			{
				this.CurrentPage.CreateMam();
				this.textRpmStatus.Text = this.CurrentPage.MamFolder.ErrText;
				this.textMam.Text = this.PageSets.MamName.Str;
			}
			// For example, on page 0 of 3, Left is disabled while Right and Delete are enabled.
			// With a single page, Delete is disabled too, which buttonDelete_Click also checks.
			this.buttonLeft.IsEnabled = this.PageIndex > 0;
			this.buttonRight.IsEnabled = this.PageIndex < this.CurrentSet.Count - 1;
			this.buttonDelete.IsEnabled = this.CurrentSet.Count > 1;
			this.textDuration.Text = Timecode.MakeTime(this.PageSets.DefDuration.Val, 0);
			this.textFade.Text = Timecode.MakeFade(this.PageSets.DefFade.Val, 0);
			this.textDurationOff.Text = Timecode.MakeTime(this.PageSets.DefOffDuration.Val, 0);
			this.textFadeOff.Text = Timecode.MakeFade(this.PageSets.DefOffFade.Val, 0);
			this.checkAddAfter.IsChecked = this.PageSets.AddAfter.Val;
			this.SetLogoMode(this.PageSets.Logo.Val);
			this.SetTitleMode(this.PageSets.Title.Val);
			this.SetReplace(this.PageSets.Replace.Val);
			this.SetPropFolder();
			this.SetSortHeaders();
			// The page is checked against the current server, and only a changed page updates its
			// count.
			if (this.CurrentPage.CheckChange(this.Rpm))
				this.PCount.Change(this.CurrentPage);
			// The storage combo always starts with "*.*", followed by the server's storages. Its
			// text comes from the page's Filter string, or "*.*" when that string is null.
			if (this.Rpm != null && this.Ctl != this.comboRpmStorage)
			{
				var storages = new List<string> { "*.*" };
				if (this.Rpm != null)
					storages.AddRange(this.Rpm.Storages);
				this.comboRpmStorage.ItemsSource = storages;
				this.comboRpmStorage.Text = this.PageSets.Filter.Str ?? "*.*";
			}
			// The selection is cleared before FillList, so the new page does not try to reselect
			// an item by a name from the previous page.
			this.SelectedItem = null;
			this.FillList();
			this.CanInput = true;
		}

		public void ResetPage()
		{
			this.SetPage(this.PageIndex);
		}

		/// <summary>
		/// Tri-state logo setting: true shows the Logo icon, false NoLogo and null the gray icon.
		/// Exactly one of the three menu items is checked.
		/// </summary>
		void SetLogoMode(bool? logo)
		{
			Rich.SetImageContent(this.buttonLogoMode, logo == true ? Icons.Logo : logo == false ? Icons.NoLogo : Icons.GrayLogo);
			this.menuLogoOn.IsChecked = logo == true;
			this.menuLogoOff.IsChecked = logo == false;
			this.menuLogoNone.IsChecked = !logo.HasValue;
		}

		void SetTitleMode(bool? title)
		{
			Rich.SetImageContent(this.buttonTitleMode, title == true ? Icons.TitleOn : title == false ? Icons.NoTitle : Icons.GrayTitle);
			this.menuTitleOn.IsChecked = title == true;
			this.menuTitleOff.IsChecked = title == false;
			this.menuTitleNone.IsChecked = !title.HasValue;
		}

		/// <summary>
		/// Marks only one of the two buttons, insert when replace is false and replace when it is
		/// true.
		/// </summary>
		void SetReplace(bool replace)
		{
			Rich.SetIsAltChecked(this.buttonInsert, !replace);
			Rich.SetIsAltChecked(this.buttonReplace, replace);
		}

		public void SetPropFolder()
		{
			this.propPath.Dialog = Settings.Instance.General.UseBrowseForFolder.Val
				? PropFile.DialogEnum.BrowseForFolder : PropFile.DialogEnum.OpenFileDialog;
		}

		/// <summary>
		/// Copies the page's saved sort column and direction into FileList's headers. FillList does
		/// not do this, so it is called only when a page is loaded.
		/// </summary>
		public void SetSortHeaders()
		{
			string attribute;
			bool reverse;
			this.CurrentPage.Sets.GetSort(out attribute, out reverse);
			this.FileList.SetSort(attribute, reverse);
		}

		/// <summary>
		/// Reads the highlighted row into SelectedItem. ElementAtOrDefault gives null for index -1
		/// or an index out of range, which disables Load. A file is passed to ListMan only for the
		/// TitleObj, Film, Sound and AlphaFilm sets. The trim editor needs a movie or sound that is
		/// not IsSuper, and the block editor needs the ".slblock" extension. textFind is not
		/// rewritten while a search is running, so the user's typed text is kept.
		/// </summary>
		public void SetSelection()
		{
			this.SelectedItem = this.CurrentPage.ElementAtOrDefault(this.FileList.listFiles.SelectedIndex);
			this.buttonLoad.IsEnabled = this.SelectedItem != null;
			var file = this.SelectedItem != null && (this.CurrentPageSet == PageSet.TitleObj || this.CurrentPageSet == PageSet.Film
				|| this.CurrentPageSet == PageSet.Sound || this.CurrentPageSet == PageSet.AlphaFilm) ? this.SelectedItem.File : null;
			this.ListMan.SetFileManSelected(file, this.TObj, this.SelectedItem == null ? null : this.SelectedItem.Title);
			this.FileList.menuTrimEditor.IsEnabled = file != null && (file.Type == FileTypeEnum.Movie || file.Type == FileTypeEnum.Sound) && !file.IsSuper;
			this.FileList.menuSLBlockEditor.IsEnabled = file != null && file.Ext == ".slblock";
			if (this.Searching)
				return;
			this.Searching = true;
			this.textFind.Text = this.SelectedItem == null ? null : this.SelectedItem.Name;
			this.Searching = false;
		}

		/// <summary>
		/// Refills FileList from the current page and keeps the selection by name. If the selected
		/// name is no longer in the page, FindIndex returns -1 and that value goes through Maxv(0)
		/// before it is selected.
		/// </summary>
		void FillList()
		{
			string name = this.SelectedItem == null ? null : this.SelectedItem.Name;
			this.FileList.Fill(this.CurrentPage);
			// Pending row updates are cleared after a full fill, so Tick only sees updates that
			// arrive later.
			this.CurrentPage.Update.Clear();
			if (name != null)
			{
				int index = this.CurrentPage.FindIndex(t => t.Name == name);
				this.FileList.SetSelected(index.Maxv(0));
			}
			if (this.Inited)
				this.SetSelection();
		}

		public void CheckRpm()
		{
			if (this.CurrentPageSet == PageSet.Rpm)
				this.Check();
		}

		/// <summary>
		/// Rechecks the current page against the server. A change on a PostPlay page reloads the
		/// whole page through SetPage, which also refreshes the server status and storages. A
		/// change without a server, or a plain update, only refills the list. The return value
		/// reports whether anything changed.
		/// </summary>
		public bool Check()
		{
			bool changed, update;
			this.CurrentPage.Check(this.Rpm, out changed, out update);
			if (changed)
				this.PCount.Change(this.CurrentPage);
			if (changed && this.Rpm != null)
				this.SetPage(this.PageIndex);
			else if (update)
				this.FillList();
			return changed;
		}

		/// <summary>
		/// Redraws FileList rows only when the page has pending updates, so a periodic call costs
		/// little when nothing changed.
		/// </summary>
		public void Tick()
		{
			if (this.CurrentPage.Update.Count > 0)
				this.FileList.Update();
		}

		/// <summary>
		/// Does nothing without a title object. Otherwise the button gets one brush when the object
		/// is on and another when it is off, and the blink state is set from Stopping or InStop
		/// together with Run.
		/// </summary>
		public void SetOnOff()
		{
			if (this.TObj == null)
				return;
			var offBrush = (Brush)this.FindResource("Brush_BackgroundDark");
			var onBrush = (Brush)this.FindResource("Brush_DarkWithCorner");
			Rich.SetApplyBrush(this.buttonOnOff, this.TObj.On ? onBrush : offBrush);
			BlinkAnimation.Set(this.buttonOnOff, this.TObj.Stopping || this.TObj.InStop, this.TObj.Run);
		}

		/// <summary>
		/// Saves the find visibility and keeps the panel, the toolbar button and the context menu
		/// check in step with it.
		/// </summary>
		void SetFind(bool vis)
		{
			Settings.Instance.Misc.FindVisible.Val = vis;
			this.panelFind.Visibility = vis ? Visibility.Visible : Visibility.Collapsed;
			this.buttonSearch.IsChecked = vis;
			this.FileList.menuFind.IsChecked = vis;
		}

		void ChangeFind()
		{
			this.SetFind(!Settings.Instance.Misc.FindVisible.Val);
		}

		/// <summary>
		/// The radio button's Tag string is parsed as an integer and cast to PageSet, so each Tag
		/// must equal its set's enum value. Page -1 reopens that set's stored page.
		/// </summary>
		void ButtonPageSetClick(object sender, RoutedEventArgs e)
		{
			var control = (Control)sender;
			string tag = (string)control.Tag;
			this.SetPageSet((PageSet)tag.ToIInt(0), -1);
		}

		/// <summary>
		/// Marks every set stale. The visible page is reloaded only when rpm is requested and a
		/// PostPlay page is shown.
		/// </summary>
		public void RefreshAll(bool rpm, bool files)
		{
			foreach (var set in this.SetList)
				set.Invalidate(rpm, files);
			if (rpm && this.CurrentPageSet == PageSet.Rpm)
				this.SetPage(this.PageIndex);
		}

		/// <summary>
		/// Only the Schedule set is invalidated, for both flags, and a Schedule page on screen is
		/// reloaded.
		/// </summary>
		public void RefreshScripts()
		{
			foreach (var set in this.SetList)
				if (set.PageSet == PageSet.Schedule)
					set.Invalidate(true, true);
			if (this.CurrentPageSet == PageSet.Schedule)
				this.SetPage(this.PageIndex);
		}

		/// <summary>
		/// The current page is reloaded only when it names a title object, since only such pages
		/// show title data.
		/// </summary>
		public void RefreshTitles()
		{
			foreach (var set in this.SetList)
				set.InvalidateTitles();
			if (!this.PageSets.Object.Str.IsEmpty())
				this.SetPage(this.PageIndex);
		}

		public void RefreshCommands()
		{
			this.partCommands.Refresh();
		}

		/// <summary>
		/// Rebuilds the new-page menu from the server list. Each item keeps the server Id in Tag,
		/// which menuMamItem_Click reads back as an int, and the name in Header. The button is
		/// disabled when the list is empty.
		/// </summary>
		public void RefreshMams()
		{
			var servers = SylaFen.Instance.GetList();
			this.buttonNewMam.IsEnabled = servers.Count > 0;
			this.menuMam.Items.Clear();
			foreach (var server in servers)
			{
				var item = new MenuItem { Header = server.Name, Tag = server.Id };
				item.Click += this.menuMamItem_Click;
				this.menuMam.Items.Add(item);
			}
		}

		void UpdateColor()
		{
			this.ShowColor();
		}

		/// <summary>
		/// Updates both the color swatch and the current tab header from the page's color.
		/// </summary>
		void ShowColor()
		{
			new SetColor(this.PageSets.ColorInSchedule.Val).Set(this.textColor);
			this.SetCurrentTabItem();
		}

		void buttonSettings_Click(object sender, RoutedEventArgs e)
		{
			this.borderSettings.Visibility = this.buttonSettings.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
		}

		void buttonSearch_Click(object sender, RoutedEventArgs e)
		{
			this.ChangeFind();
		}

		/// <summary>
		/// The name is applied on every keystroke, trimmed, and shown in the tab header straight
		/// away.
		/// </summary>
		void textPageName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!this.CanInput)
				return;
			this.CurrentSet.SetPageName(this.textPageName.Text.Trim());
			this.SetCurrentTabItem();
		}

		/// <summary>
		/// Rewrites the text box with the stored name, for example " News " becomes "News".
		/// CanInput is off around this so TextChanged does not apply the name again. The page count
		/// is updated once, when editing ends.
		/// </summary>
		void textPageName_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!this.CanInput)
				return;
			this.CanInput = false;
			this.textPageName.Text = this.CurrentPage.Sets.Str;
			this.CanInput = true;
			this.PCount.Change(this.CurrentPage);
		}

		void propPath_Click()
		{
			this.CurrentPage.SetPath(this.propPath.Path);
			this.FillList();
			this.PCount.Change(this.CurrentPage);
		}

		/// <summary>
		/// With no selected entry the typed text is used as the filter, for example "*.mov". A
		/// selected entry maps to Filter.Filters at the same index, and "*.*" is used when the
		/// index is past the end or there is no Filter.
		/// </summary>
		void comboFilter_Input()
		{
			if (!this.CanInput)
				return;
			string filter = this.comboFilter.SelectedIndex < 0 ? this.comboFilter.Text
				: this.Filter != null && this.comboFilter.SelectedIndex < this.Filter.Filters.Count ? this.Filter.Filters[this.comboFilter.SelectedIndex] : "*.*";
			this.CurrentPage.SetFilter(filter);
			this.FillList();
			this.PCount.Change(this.CurrentPage);
		}

		/// <summary>
		/// SetPage follows, because a different title object changes the filters, the visible
		/// buttons and the combo items.
		/// </summary>
		void comboObject_Input()
		{
			if (!this.CanInput)
				return;
			this.CurrentPage.SetObject(this.comboObject.SelectedIndex < 0 ? this.comboObject.Text : (string)this.comboObject.SelectedItem);
			this.SetPage(this.PageIndex);
			this.PCount.Change(this.CurrentPage);
		}

		void comboRpmServer_Input()
		{
			if (!this.CanInput)
				return;
			// Changing the server reloads the page, so the server is looked up and opened again
			// and the status and storages are refreshed.
			this.CurrentPage.SetServer(this.comboRpmServer.SelectedIndex < 0 ? this.comboRpmServer.Text : (string)this.comboRpmServer.SelectedItem);
			this.SetPage(this.PageIndex);
			this.PCount.Change(this.CurrentPage);
		}

		void comboRpmStorage_Input()
		{
			if (!this.CanInput)
				return;
			this.CurrentPage.SetStorage(this.comboRpmStorage.SelectedIndex < 0 ? this.comboRpmStorage.Text : (string)this.comboRpmStorage.SelectedItem);
			this.SetPage(this.PageIndex);
			this.PCount.Change(this.CurrentPage);
		}

		/// <summary>
		/// The new tab is inserted at PageIndex + 1 while PageIndex still holds the old index, and
		/// SetPage then moves there. Tabs and pages stay aligned only if NewPage puts the page at
		/// that position. CanInput stays off until SetPage re-enables it.
		/// </summary>
		void buttonNew_Click(object sender, RoutedEventArgs e)
		{
			this.CanInput = false;
			this.CurrentSet.NewPage();
			this.tabHeaders.Items.Insert(this.PageIndex + 1, this.NewTabItem(this.CurrentSet.CurrentPage.Sets));
			this.SetPage(this.PageIndex + 1);
			this.PCount.Count();
		}

		/// <summary>
		/// Same as buttonNew_Click, but the page is created for the server whose Id and name the
		/// menu item carries.
		/// </summary>
		void menuMamItem_Click(object sender, RoutedEventArgs e)
		{
			var item = (MenuItem)sender;
			this.CanInput = false;
			this.CurrentSet.NewMamPage((int)item.Tag, (string)item.Header);
			this.tabHeaders.Items.Insert(this.PageIndex + 1, this.NewTabItem(this.CurrentSet.CurrentPage.Sets));
			this.SetPage(this.PageIndex + 1);
			this.PCount.Count();
		}

		/// <summary>
		/// The last page cannot be deleted, and nothing happens unless the user confirms. The tab
		/// at the old PageIndex is removed, and the set's own PageIndex after the delete decides
		/// which page is shown.
		/// </summary>
		void buttonDelete_Click(object sender, RoutedEventArgs e)
		{
			if (this.CurrentSet.Count == 1)
				return;
			if (!ConfirmDialog.Confirm((string)mDelete.Format(this.PageSets.Str), null))
				return;
			this.CanInput = false;
			this.CurrentSet.DeletePage();
			this.tabHeaders.Items.RemoveAt(this.PageIndex);
			this.SetPage(this.CurrentSet.PageIndex);
			this.PCount.Count();
		}

		/// <summary>
		/// The tab is moved the same way MoveUp moves the page. For example, at index 2 the tab
		/// moves to index 1 and SetPage(1) shows it, so tabs and pages stay in the same order.
		/// </summary>
		void buttonLeft_Click(object sender, RoutedEventArgs e)
		{
			if (this.PageIndex == 0)
				return;
			this.CanInput = false;
			this.CurrentSet.MoveUp();
			object tab = this.tabHeaders.Items[this.PageIndex];
			this.tabHeaders.Items.RemoveAt(this.PageIndex);
			this.tabHeaders.Items.Insert(this.PageIndex - 1, tab);
			this.SetPage(this.PageIndex - 1);
			this.PCount.Count();
		}

		/// <summary>
		/// Mirror of buttonLeft_Click. The last page cannot move right, and the tab at PageIndex
		/// moves to PageIndex + 1.
		/// </summary>
		void buttonRight_Click(object sender, RoutedEventArgs e)
		{
			if (this.PageIndex == this.CurrentSet.Count - 1)
				return;
			this.CanInput = false;
			this.CurrentSet.MoveDown();
			object tab = this.tabHeaders.Items[this.PageIndex];
			this.tabHeaders.Items.RemoveAt(this.PageIndex);
			this.tabHeaders.Items.Insert(this.PageIndex + 1, tab);
			this.SetPage(this.PageIndex + 1);
			this.PCount.Count();
		}

		void tabHeaders_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!this.CanInput)
				return;
			this.SetPage(this.tabHeaders.SelectedIndex);
		}

		/// <summary>
		/// Sorting reorders all pages, so the tabs are rebuilt from scratch in the new order and
		/// the set's PageIndex is shown.
		/// </summary>
		void buttonAbc_Click(object sender, RoutedEventArgs e)
		{
			this.CanInput = false;
			this.CurrentSet.SortPages();
			this.tabHeaders.Items.Clear();
			foreach (var list in this.CurrentSet)
				this.tabHeaders.Items.Add(this.NewTabItem(list.Sets));
			this.SetPage(this.CurrentSet.PageIndex);
			this.PCount.Count();
		}

		void buttonRefresh_Click(object sender, RoutedEventArgs e)
		{
			this.CurrentPage.Refresh(this.Rpm);
			this.FillList();
			this.PCount.Change(this.CurrentPage);
		}

		/// <summary>
		/// The new sort is stored in the page's settings, so it comes back through SetSortHeaders
		/// when the page is reopened.
		/// </summary>
		void FileList_SortChanged()
		{
			this.CurrentPage.SetSort(this.FileList.SortAttr, this.FileList.SortReverse);
			this.FillList();
			this.PCount.Change(this.CurrentPage);
		}

		/// <summary>
		/// Before searching, a page not sorted by "name" is switched to name ascending in both the
		/// page and the headers and then refilled. Searching is held true throughout, so the
		/// SetSelection calls inside FillList and Search do not write back into the find box.
		/// </summary>
		void textFind_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.Searching)
				return;
			this.Searching = true;
			if (this.CurrentPage.Sets.SortAttribute.Str != "name")
			{
				this.CurrentPage.SetSort("name", false);
				this.FileList.SetSort("name", false);
				this.FillList();
			}
			this.Searching = true;
			this.Search(this.textFind.Text);
			this.Searching = false;
		}

		/// <summary>
		/// Selects the row that LessIndex returns for the name and updates SelectedItem and the
		/// dependent menus.
		/// </summary>
		public void Search(string name)
		{
			int index = this.CurrentPage.LessIndex(name);
			this.FileList.SetSelected(index);
			this.SetSelection();
		}

		void FileList_SelectedChanged()
		{
			this.SetSelection();
		}

		/// <summary>
		/// Sends the selected item to the list manager. A PostPlay item goes through SetRpm. A
		/// Schedule item with commands is inserted or replaces the list depending on Replace. On a
		/// Schedule page, a schedule file that is not yet Checked is checked first, and a partial
		/// error needs the user's confirmation. A schedule file on any other page is inserted.
		/// Title pages load into the title object, and other files are added with the page
		/// defaults.
		/// </summary>
		void FileList_DoubleClick()
		{
			if (this.SelectedItem == null)
				return;
			var rpm = this.SelectedItem.Rpm;
			if (rpm != null)
			{
				this.ListMan.SetRpm(rpm.FullName, rpm.IdStr, this.SelectedItem.Duration, rpm.Logo, rpm.Title);
			}
			else
			{
				if (this.SelectedItem.Commands != null && this.CurrentPageSet == PageSet.Schedule)
				{
					if (!this.PageSets.Replace.Val)
						this.ListMan.InsertFromXml(this.SelectedItem.Commands);
					else
						this.ListMan.ReadFromXml(this.SelectedItem.Commands);
				}
				if (this.SelectedItem.File == null)
					return;
				var file = this.SelectedItem.File;
				if (this.CurrentPageSet == PageSet.Schedule)
				{
					if (!this.SelectedItem.Checked)
					{
						file.GetScheduleInstance();
						file.ScheduleCompare();
					}
					if (file.PartialError && !this.ListMan.ConfirmLoadAnyway(file.ErrorText))
						return;
					if (!this.PageSets.Replace.Val)
						this.ListMan.InsertFromFile(file.File);
					else
						this.ListMan.ReadFromFile(file.File, true);
				}
				else if (file.Type == FileTypeEnum.Schedule)
				{
					this.ListMan.InsertFromFile(file.File);
				}
				else if (this.CurrentPageSet == PageSet.TitleObj || this.Alpha && !this.Fullscreen)
				{
					var markIn = this.SelectedItem.MarkIn;
					var duration = this.SelectedItem.Duration;
					var fade = this.PageSets.DefFade.Val;
					// A zero duration becomes two fades, for example a 0.5 s fade gives 1 s. A
					// looping title object gets zero for both mark-in and duration.
					if (duration == TimeSpan.Zero)
						duration = fade + fade;
					if (this.TObj != null && this.TObj.Loop)
						duration = markIn = TimeSpan.Zero;
					this.ListMan.SetTObjLoad(this.PageSets.Object.Str, file.File, markIn, duration, fade, this.SelectedItem.Title);
				}
				else
				{
					var markIn = this.SelectedItem.MarkIn;
					// Pictures take the page's default duration and other files their own. Sounds
					// are always added with zero fade.
					var duration = file.Type == FileTypeEnum.Picture ? this.PageSets.DefDuration.Val : this.SelectedItem.Duration;
					var fade = this.CurrentPageSet == PageSet.Sound ? TimeSpan.Zero : this.PageSets.DefFade.Val;
					this.ListMan.SetFile(this.CurrentPageSet, file.File, markIn, duration, fade, this.PageSets.Logo.Val, this.PageSets.Title.Val, this.SelectedItem.Title);
					// For a full-screen alpha picture or movie with AddAfter set, a title-off step
					// using the page's off duration and fade is added after the file.
					if (this.Fullscreen && (this.CurrentPageSet == PageSet.AlphaPict || this.CurrentPageSet == PageSet.AlphaFilm) && this.PageSets.AddAfter.Val)
						this.ListMan.SetTitleOff(this.PageSets.DefOffDuration.Val, this.PageSets.DefOffFade.Val, true);
				}
			}
		}

		/// <summary>
		/// Toggles the title object. The command carries (!On).ToInt(), which is 1 when the object
		/// is off and 0 when it is on. A Click right after a double-click is skipped.
		/// </summary>
		void buttonOnOff_Click(object sender, RoutedEventArgs e)
		{
			if (dbl)
			{
				dbl = false;
			}
			else
			{
				if (this.TObj == null)
					return;
				this.Cmd.ButtonCmd(e, (string)(SM.New + "Player.SetTitleObject {" + this.TObj.Name + "}" - (!this.TObj.On).ToInt()));
			}
		}

		/// <summary>
		/// Sets dbl before anything else, so the Click that follows is skipped even when there is
		/// no title object. Then it sends the abort command.
		/// </summary>
		void buttonOnOff_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dbl = true;
			if (this.TObj == null)
				return;
			this.Cmd.ButtonCmd(e, (string)(SM.New + "Player.AbortTitleObject {" + this.TObj.Name + "}"));
		}

		/// <summary>
		/// Needs a title object and a selected file. When GetTaskInfo rejects the file, its message
		/// is shown in a warning box titled like the main window. Otherwise the object is given the
		/// file as its task.
		/// </summary>
		void buttonLoad_Click(object sender, RoutedEventArgs e)
		{
			if (dbl)
			{
				dbl = false;
			}
			else
			{
				if (!(this.TObj != null && this.SelectedItem != null) || this.SelectedItem.File == null)
					return;
				TimeSpan length;
				string message;
				bool option1, option2, option3, option4;
				if (!this.TObj.GetTaskInfo(this.SelectedItem.File.File, out length, out message, out option1, out option2, out option3, out option4))
					MessageBox.Show(message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				else
					this.Cmd.ButtonCmd(e, (string)(SM.New + "Player.SetTitleObjectTask {" + this.TObj.Name + "}" - this.SelectedItem.File.File));
			}
		}

		/// <summary>
		/// A double-click on Load sends SetTitleObject with 1 instead of loading a task, and marks
		/// the Click that follows to be skipped.
		/// </summary>
		void buttonLoad_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dbl = true;
			if (this.TObj == null)
				return;
			this.Cmd.ButtonCmd(e, (string)(SM.New + "Player.SetTitleObject {" + this.TObj.Name + "} 1"));
		}

		void buttonInsert_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Replace.Val = false;
			this.SetReplace(false);
		}

		void buttonReplace_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Replace.Val = true;
			this.SetReplace(true);
		}

		/// <summary>
		/// The three logo menu handlers store true, false or null in the page, and SetLogoMode
		/// shows the matching icon and check mark.
		/// </summary>
		void menuLogoNone_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Logo.Val = null;
			this.SetLogoMode(null);
		}

		void menuLogoOn_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Logo.Val = true;
			this.SetLogoMode(true);
		}

		void menuLogoOff_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Logo.Val = false;
			this.SetLogoMode(false);
		}

		/// <summary>
		/// Starts the page's title object with the page's default duration and fade.
		/// </summary>
		void buttonTObjOn_Click(object sender, RoutedEventArgs e)
		{
			this.ListMan.SetTObjOn(this.PageSets.Object.Str, this.PageSets.DefDuration.Val, this.PageSets.DefFade.Val);
		}

		void buttonSoundOff_Click(object sender, RoutedEventArgs e)
		{
			this.ListMan.SetSoundOff();
		}

		void menuTitleNone_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Title.Val = null;
			this.SetTitleMode(null);
		}

		void menuTitleOn_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Title.Val = true;
			this.SetTitleMode(true);
		}

		void menuTitleOff_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.Title.Val = false;
			this.SetTitleMode(false);
		}

		/// <summary>
		/// The text is parsed and written back, so the box shows the stored, normalized value. The
		/// CanInput guard keeps the blur caused by a page load from saving anything.
		/// </summary>
		void textDuration_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!this.CanInput)
				return;
			this.PageSets.DefDuration.Val = Timecode.ScanTime(this.textDuration.Text, 0);
			this.textDuration.Text = Timecode.MakeTime(this.PageSets.DefDuration.Val, 0);
		}

		void textFade_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!this.CanInput)
				return;
			// Parsed with ScanFade and then formatted back from the stored value.
			this.PageSets.DefFade.Val = Timecode.ScanFade(this.textFade.Text, 0, 10);
			this.textFade.Text = Timecode.MakeFade(this.PageSets.DefFade.Val, 0);
		}

		/// <summary>
		/// Abort, off and clear-title all use the page's off duration and off fade. Wait only needs
		/// the object name.
		/// </summary>
		void buttonTObjAbort_Click(object sender, RoutedEventArgs e)
		{
			this.ListMan.SetTObjAbort(this.PageSets.Object.Str, this.PageSets.DefOffDuration.Val, this.PageSets.DefOffFade.Val);
		}

		void buttonTObjWait_Click(object sender, RoutedEventArgs e)
		{
			this.ListMan.SetTObjWait(this.PageSets.Object.Str);
		}

		void buttonTObjOff_Click(object sender, RoutedEventArgs e)
		{
			this.ListMan.SetTObjOff(this.PageSets.Object.Str, this.PageSets.DefOffDuration.Val, this.PageSets.DefOffFade.Val);
		}

		void buttonClearTitle_Click(object sender, RoutedEventArgs e)
		{
			this.ListMan.SetTitleOff(this.PageSets.DefOffDuration.Val, this.PageSets.DefOffFade.Val, false);
		}

		void textDurationOff_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!this.CanInput)
				return;
			// Same parse and reformat cycle as textDuration_LostFocus, for the off duration.
			this.PageSets.DefOffDuration.Val = Timecode.ScanTime(this.textDurationOff.Text, 0);
			this.textDurationOff.Text = Timecode.MakeTime(this.PageSets.DefOffDuration.Val, 0);
		}

		void textFadeOff_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!this.CanInput)
				return;
			this.PageSets.DefOffFade.Val = Timecode.ScanFade(this.textFadeOff.Text, 0, 10);
			this.textFadeOff.Text = Timecode.MakeFade(this.PageSets.DefOffFade.Val, 0);
		}

		/// <summary>
		/// The color is changed only when the dialog returns true. The tab header and the swatch
		/// are both refreshed.
		/// </summary>
		void propColor_Click()
		{
			var color = this.PageSets.ColorInSchedule.Val;
			if (!ColorDialog.Show(ref color))
				return;
			this.PageSets.ColorInSchedule.Val = color;
			this.UpdateColor();
		}

		void buttonColorClear_Click(object sender, RoutedEventArgs e)
		{
			// Transparent is stored as the cleared color.
			this.PageSets.ColorInSchedule.Val = Colors.Transparent;
			this.UpdateColor();
		}

		/// <summary>
		/// Type-ahead search. For example, typing "a" and then "b" within two seconds searches for
		/// "ab", while a "c" after a longer pause starts over with "c". "\b" removes the last
		/// character, and an empty buffer becomes null. Nothing happens while a find-box search is
		/// running.
		/// </summary>
		void FileList_ListTextInput(string obj)
		{
			if (this.Searching)
				return;
			var now = DateTimeOffset.Now;
			if (now - this.LastInputTime > TimeSpan.FromSeconds(2))
				this.LastInput = null;
			this.LastInputTime = now;
			if (obj == "\b")
				this.LastInput = this.LastInput.IsEmpty() ? null : this.LastInput.Substring(0, this.LastInput.Length - 1);
			else
				this.LastInput += obj;
			this.Search(this.LastInput);
			this.SetSelection();
		}

		void buttonChangeSide_Click(object sender, RoutedEventArgs e)
		{
			var dock = Settings.Instance.Misc.FilePageHeadersPlacement.Val;
			// Cycles the headers from Top to Right to Left and back to Top. Any other value, such
			// as Bottom, goes to Top.
			Settings.Instance.Misc.FilePageHeadersPlacement.Val = dock == Dock.Top ? Dock.Right : dock == Dock.Right ? Dock.Left : Dock.Top;
			this.SetHeadersPlacement();
		}

		void buttonAddToSchedule_Click(object sender, RoutedEventArgs e)
		{
			// Acts only when the event came from KeyGestureList.Source and the hotkey setting is
			// on. A Custom page adds the selected command; any other page behaves like a
			// double-click.
			if (e.OriginalSource != (object)KeyGestureList.Source || !Settings.Instance.General.EnableNumplusHotkey.Val)
				return;
			if (this.CurrentPageSet == PageSet.Custom)
				this.partCommands.CommandList_Add();
			else
				this.FileList_DoubleClick();
		}

		void checkAddAfter_Click(object sender, RoutedEventArgs e)
		{
			this.PageSets.AddAfter.Val = this.checkAddAfter.IsChecked == true;
		}

		void menuTrimEditor_Click(object sender, RoutedEventArgs e)
		{
			if (SelectedItem == null || SelectedItem.File == null)
				return;
			
			if (!TrimEditorHelper.Confirm())
				return;
			
			var f = SelectedItem.File;
			// The editor gets the whole file, with mark-out at the file's duration in seconds and
			// both marks fixed. It opens only after TrimEditorHelper.Confirm returns true.
			var trim = new SLTrimEditor { MarkOut = f.Duration.TotalSeconds, FixedMarkIn = true, FixedMarkOut = true, Start = -1.0 };
			TrimEditorHelper.ShowWithPosition(trim, f.File);
		}


		void menuSLBlockEditor_Click(object sender, RoutedEventArgs e)
		{
			if (SelectedItem == null || SelectedItem.File == null)
				return;
			
			SLBlockEditor.Run(SelectedItem.File.File);
		}

		/// <summary>
		/// These menu items reuse the folder picker, the refresh button and the find toggle, so
		/// menu and button follow the same path.
		/// </summary>
		void menuSetFolder_Click(object sender, RoutedEventArgs e)
		{
			this.propPath.DoClick();
		}

		void menuRefresh_Click(object sender, RoutedEventArgs e)
		{
			this.buttonRefresh_Click(sender, e);
		}
		
		void menuFind_Click(object sender, RoutedEventArgs e)
		{
			this.buttonSearch_Click(sender, e);
		}

		/// <summary>
		/// Opens the page's settings with the main window handle, then refills the list and updates
		/// the count for the page.
		/// </summary>
		void propMam_Click()
		{
			CurrentPage.CallMamSettings(MainWindow.Info.Instance.GetHandle());
			this.FillList();
			this.PCount.Change(this.CurrentPage);
		}
	}
	#endregion
}
