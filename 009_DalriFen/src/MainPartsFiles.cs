/*
 * Builds browsable pages of media entries from three sources: a watched directory, a MAM folder of
 * clips or playlists, or an Rpm list. PageItem wraps one entry and its marks and durations.
 * PageItemList fills itself from its source and keeps a PageItemDictionary keyed by name, so a
 * relist can reuse earlier items and a typed name can be searched. Check walks the list one item
 * per call and starts a CheckTask, whose Notify writes the result back and appends the row index
 * to Update. PageItemListSet keeps its pages parallel by index to a settings list, and PagesCount
 * stamps pages from a shared change counter.
 */
using Common;
using EvveVex;
using DrateBex;
using SylaFen;
using System;
using System.Collections.Generic;

namespace DalriFen
{
  /// <summary>
  /// One page entry. A media file, an Rpm fragment, or, when both are null, a playlist built from
  /// PlaylistInfo.
  /// </summary>
  public class PageItem
  {
    public MediaFileInfo File;
    public RpmInfo Rpm;
    public bool Checked;
    public bool Clip;
    public String Title;
    public String Commands;
    public String FindTextText;
    public TimeSpan MarkIn;
    public TimeSpan MarkOut;
    public TimeSpan Duration;
    public TimeSpan FullDuration;
    public StringWithNumbers StrNum;

    /// <summary>
    /// Title wins when set, so clip and playlist names override the file or fragment name.
    /// </summary>
    public String Name { get { return Title ?? (File?.Name ?? Rpm?.Name); } }
    public String Path { get { return File?.Path ?? Rpm?.Path; } }
    public String Full { get { return File?.File ?? Rpm?.FullName; } }
    public String Type { get { return File?.TypeStr() ?? (Rpm != null ? "rpmfragment" : "playlist"); } }
    public Object Icon { get { return File?.FileIcon(
      true) ?? Rpm?.GIcon() ?? SLOnAirIcons.Icons.Script; } }
    public String RpmId { get { return Rpm != null ? Rpm.IdStr : ""; } }
    public DateTime Start { get { return Rpm?.In ?? DateTime.MinValue; } }
    public DateTime Finish { get { return Rpm?.Out ?? DateTime.MinValue; } }
    /// <summary>
    /// Created and Modified fall back to DateTime.MinValue when there is no file or no file info.
    /// </summary>
    public DateTime Created { get { return (File?.PInfo.FileInfo)?.CreationTime ?? DateTime.MinValue; } }
    public DateTime Modified { get { return (File?.PInfo.FileInfo)?.LastWriteTime ?? DateTime.MinValue; } }
    public bool? Logo { get { return Rpm?.Logo; } }
    public bool? Titles { get { return Rpm?.Title; } }
    public bool UserLock { get { return Rpm?.UserLock ?? false; } }

    /// <summary>
    /// File and Rpm stay null, so Type reports "playlist", Icon falls back to the script icon and
    /// all durations stay zero.
    /// </summary>
    public PageItem(PlaylistInfo info)
    {
      Title = info.Name;
      Commands = info.Commands;
      // StrNum is built last because Name depends on Title, File and Rpm. It is the key under
      // which PageItemList stores the item.
      StrNum = new StringWithNumbers(Name);
    }
    public PageItem(ClipInfo info)
    {
      File = new MediaFileInfo(info.File);
      ClipFrom(info);
      StrNum = new StringWithNumbers(Name);
    }
    /// <summary>
    /// The order matters: MarkOut is derived from FullDuration and MarkIn from MarkOut, so each
    /// bound must be set before the one below it. Duration is then the span between the two marks.
    /// </summary>
    public void ClipFrom(ClipInfo info)
    {
      Title = info.Name;
      FullDuration = TimeSpan.FromSeconds(info.Duration.Maxv(0));
      MarkOut = TimeSpan.FromSeconds(info.MarkOut).Minv(FullDuration);
      MarkIn = TimeSpan.FromSeconds(info.MarkIn).Minv(MarkOut);
      Duration = MarkOut - MarkIn;
      Clip = true;
    }
    /// <summary>
    /// Resets to the whole file and clears Clip. File must be non-null.
    /// </summary>
    public void ClipFromFile()
    {
      MarkIn = TimeSpan.Zero;
      FullDuration = MarkOut=Duration = File.Duration;
      Clip = false;
    }
    /// <summary>
    /// Same reset as ClipFromFile, taken from the Rpm fragment. Rpm must be non-null.
    /// </summary>
    public void ClipFromRpm()
    {
      MarkIn = TimeSpan.Zero;
      FullDuration = MarkOut=Duration = Rpm.Duration;
      Clip = false;
    }
    public PageItem(System.IO.FileInfo info)
    {
      File = new MediaFileInfo(info.FullName);
      ClipFromFile();
      StrNum = new StringWithNumbers(Name);
    }
    /// <summary>
    /// The fragment is copied into a new RpmInfo through From with the separate flag. Checked is
    /// set at once, because Check only queues items that have a File.
    /// </summary>
    public PageItem(RpmInfo rpm, bool separate)
    {
      Rpm = new RpmInfo();
      Rpm.From(rpm, separate);
      ClipFromRpm();
      Checked = true;
      StrNum = new StringWithNumbers(Name);
    }
    /// <summary>
    /// File is copied through the MediaFileInfo copy constructor, but Rpm is the same object as in
    /// other. FindTextText is not carried over, and StrNum is rebuilt from the copied fields.
    /// </summary>
    public PageItem(PageItem other)
    {
      if (other.File != null) File = new MediaFileInfo(other.File);
      Rpm = other.Rpm;
      Title = other.Title;
      Commands = other.Commands;
      MarkIn = other.MarkIn;
      MarkOut = other.MarkOut;
      Duration = other.Duration;
      FullDuration = other.FullDuration;
      Checked = other.Checked;
      Clip = other.Clip;
      StrNum = new StringWithNumbers(Name);
    }
    public int CompareNameTo(StringWithNumbers name)
    {
      return StrNum.CompareTo(name);
    }
    /// <summary>
    /// Invalidates a super file and clears Checked, so the next Check walk queues the item again.
    /// </summary>
    public void MarkSuper()
    {
      if (File != null && File.IsSuper) File.Invalidate();
      Checked = false;
    }
    public String XmlString()
    {
      return PageItemAttribute.XmlString(this);
    }
    /// <summary>
    /// Case-insensitive substring match on Name. An empty text or an empty name never matches. The
    /// matched text is kept in FindTextText and cleared on a miss.
    /// </summary>
    public bool FindText(String text)
    {
      String name = Name;
      if (!text.IsEmpty() && !name.IsEmpty() && name.IndexOf(text,StringComparison.OrdinalIgnoreCase)>=0)
      {
        FindTextText = text;
        return true;
      }
      FindTextText = null;
      return false;
    }
  }
  /// <summary>
  /// Sorted by the StringWithNumbers ordering, so iteration and Values follow that order.
  /// </summary>
  public class PageItemDictionary : SortedDictionary<StringWithNumbers, PageItem>
  {
    public PageItemDictionary() : base() { }
    /// <summary>
    /// Returns the first item whose key is not below key. If every key is below, it returns the
    /// last item, and it returns null when empty. Keys a, b, d with key c give d; key z also gives
    /// d.
    /// </summary>
    public PageItem LessIndex(StringWithNumbers key)
    {
      PageItem result = null;
      foreach (KeyValuePair<StringWithNumbers, PageItem> pair in this)
      {
        result = pair.Value;
        if (pair.Key.CompareTo(key) >= 0) break;
      }
      return result;
    }
    /// <summary>
    /// Length of the common case-insensitive prefix, or 0 if either side is null. "ClipA" against
    /// "clipB" gives 4.
    /// </summary>
    int SameLength(String a, String b)
    {
      if (a == null || b == null) return 0;
      int m = a.Length.Minv(b.Length);
      StringComparer c = StringComparer.OrdinalIgnoreCase;
      for (int i = 0; i < m; i++)
      {
        if (c.Compare(a.Substring(i, 1), b.Substring(i, 1)) != 0) return i;
      }
      return m;
    }
    /// <summary>
    /// Keeps the items that share the longest prefix with text, in dictionary order. With no shared
    /// prefix it falls back to LessIndex. A single candidate, or a prefix covering all of text,
    /// returns the first candidate. Otherwise it compares the remaining tails and returns the first
    /// candidate whose tail is not below the tail of text, or null if none is.
    /// </summary>
    public PageItem Search(String text)
    {
      if (text.IsEmpty()) return null;
      List<PageItem> l = new List<PageItem>();
      int n = 0;
      foreach (PageItem value in Values)
      {
        int s = SameLength(value.Name, text);
        if (s > n)
        {
          n = s;
          l.Clear();
        }
        if (s == n) l.Add(value);
      }
      if (n == 0) return LessIndex(new StringWithNumbers(text));
      if (l.Count == 1 || n == text.Length) return l[0];
      StringWithNumbers w = new StringWithNumbers(text.Substring(n));
      foreach (PageItem i in l)
      {
        StringWithNumbers y = new StringWithNumbers(i.Name.Substring(n));
        if (y.CompareTo(w) >= 0) return i;
      }
      return null;
    }
  }
  /// <summary>
  /// One page. The list order is the display order, and Dictionary indexes the same items by name.
  /// </summary>
  public class PageItemList : List<PageItem>
  {
    public SetsPage Sets;
    public MainPartFiles.PageSet PageSet;
    public SylaFen.Folder MamFolder;
    public bool RunIndexer;
    /// <summary>
    /// Cursor of the Check walk. -1 means the walk starts before the first row; a value at or past
    /// Count means the walk is done.
    /// </summary>
    public int CheckIndex;
    public long ChangeCount;
    /// <summary>
    /// Row indexes appended by CheckTask.Notify after an item changed. Nothing here clears it.
    /// </summary>
    public List<int> Update;

    /// <summary>
    /// Rebuilt on every listing. The previous instance is handed over as history, so unchanged
    /// items are reused instead of rechecked.
    /// </summary>
    PageItemDictionary Dictionary;
    /// <summary>
    /// False until the page has been listed since the last invalidation. CheckChange relists while
    /// it is false.
    /// </summary>
    bool Checked;
    PageItemSorter Sorter;

    public PageItemList(SetsPage sets, MainPartFiles.PageSet set)
    {
      Sets = sets;
      PageSet = set;
      CheckIndex = -1;
      Update = new List<int>();
      Dictionary = new PageItemDictionary();
      Sorter = new PageItemSorter(this);
    }
    public bool IsSchedules
    {
      get
      {
        return PageSet == MainPartFiles.PageSet.Schedule;
      }
    }
    /// <summary>
    /// Builds the folder only when it is missing or reports an error text. The name is passed by
    /// ref and written back, because the folder constructor may change it.
    /// </summary>
    public void CreateMam()
    {
      if (MamFolder == null || !MamFolder.ErrText.IsEmpty())
      {
        String s = Sets.MamName.Str;
        MamFolder = new SylaFen.Folder(Sets.MamId.Str.ToIInt(0), ref s);
        Sets.MamName.Str = s;
        MamFolder.Filter = Sets.MamFilter.Str;
        GetMam();
        ListMam(false);
      }
    }
    public void GetMam()
    {
      if (IsSchedules) MamFolder.GetPlaylists();
      else MamFolder.GetClips();
    }
    public void Close()
    {
      if (MamFolder != null) MamFolder.Close();
    }
    /// <summary>
    /// Opens the folder's settings with owner as the parent window. It stores the resulting filter,
    /// reloads, and relists with history so existing items are reused.
    /// </summary>
    public void CallMamSettings(IntPtr owner)
    {
      MamFolder.CallSettings(owner);
      Sets.MamFilter.Str = MamFolder.Filter;
      GetMam();
      ListMam(true);
    }
    /// <summary>
    /// The page path is lower-cased and reduced to its directory with a trailing backslash before
    /// asking the pool whether it is connected.
    /// </summary>
    public bool CheckDirectoryConnected()
    {
      var s = Sets.Path.Str.NotNull().ToLowerInvariant();
      var d = new PathInfo(s).Directory.With('\\');
      return Directory.IsConnected((PathInfo)d);
    }
    public bool CheckDirectoryIsNew()
    {
      // LastDirectoryInfo is typed Object, so this is a reference comparison: only a different
      // Info object counts as new.
      if (LastDirectoryInfo == Directory.Info) return false;
      return true;
    }
    public bool CheckUse(DirectoryPool.Directory dir)
    {
      return dir.CheckUse(Directory.Info);
    }
    /// <summary>
    /// Only directories this page uses can trigger a relist.
    /// </summary>
    public bool CheckDirectoryChange(DirectoryPool.Directory dir)
    {
      if (!CheckUse(dir)) return false;
      return CheckChange(null);
    }
    /// <summary>
    /// Returns true only when the page was relisted. Custom pages never relist. Rpm pages skip only
    /// when a non-null, unchanged list arrives and the page is already checked, so a null rpm
    /// always relists (to an empty page). Directory pages skip for MAM, skip when disconnected, and
    /// otherwise relist when the directory object is new, its update counter moved, or the page is
    /// unchecked.
    /// </summary>
    public bool CheckChange(RpmList rpm)
    {
      if (PageSet == MainPartFiles.PageSet.Custom) return false;
      if (PageSet == MainPartFiles.PageSet.Rpm)
      {
        if (rpm != null && !rpm.Changed && Checked) return false;
        ListRpm(rpm, Sets.Filter.Str);
      }
      else
      {
        if (Sets.IsMam) return false;
        if (!CheckDirectoryConnected()) return false;
        else 
        {
          if (!CheckDirectoryIsNew() && Directory.Info.LastUpdate == LastUpdate && Checked) return false;
          ListFiles(true);
          LastUpdate = Directory.Info.LastUpdate;
        }
      }
      Checked = true;
      return true;
    }
    /// <summary>
    /// Only directory and MAM pages. Passing false drops history, so every item is rebuilt and
    /// checked again.
    /// </summary>
    public void Refresh(RpmList rpm)
    {
      if (PageSet == MainPartFiles.PageSet.Custom) return;
      if (PageSet == MainPartFiles.PageSet.Rpm) return;
      if (MamFolder != null) GetMam();
      ListFiles(false);
      Checked = true;
    }
    /// <summary>
    /// The rpm flag applies to Rpm pages and the files flag to all others. Clearing Checked makes
    /// the next CheckChange relist.
    /// </summary>
    public void Invalidate(bool rpm,bool files)
    {
      if (PageSet == MainPartFiles.PageSet.Custom) return;
      if (PageSet == MainPartFiles.PageSet.Rpm)
      {
        if (!rpm) return;
      }
      else
      {
        if (!files) return;
      }
      Clear();
      Dictionary.Clear();
      Checked = false;
    }
    /// <summary>
    /// Only pages bound to a title object are cleared.
    /// </summary>
    public void InvalidateTitles()
    {
      if (Sets.Object.Str.IsEmpty()) return;
      Clear();
      Dictionary.Clear();
      Checked = false;
    }
    int LastUpdate;
    public void SortItems()
    {
      Sorter.Sort();
      // An unfinished walk restarts from the top, because sorting moved the rows. A finished walk
      // (index at or past Count) stays finished.
      if (CheckIndex < Count) CheckIndex = -1;
    }
    public void SetSort(String attr,bool reverse)
    {
      Sorter.SetSort(attr, reverse);
      SortItems();
    }
    /// <summary>
    /// An empty path or "*.*" lists every fragment with separate false. Any other path keeps only
    /// fragments whose Path equals it, with separate true. CheckChange passes the page filter as
    /// path.
    /// </summary>
    public void ListRpm(RpmList rpm,String path)
    {
      Clear();
      Dictionary.Clear();
      if (rpm == null) return;
      if (path.IsEmpty() || path == "*.*")
      {
        foreach (RpmInfo i in rpm.Values) AddItem(new PageItem(i,false));
      }
      else
      {
        foreach (RpmInfo i in rpm.Values) if (i.Path == path) AddItem(new PageItem(i, true));
      }
      SortItems();
    }
    private void ListMam(bool history)
    {
      // With history the old Dictionary becomes the source of reusable items; without it a fresh
      // empty one is used.
      PageItemDictionary d = history ? Dictionary : new PageItemDictionary();
      Dictionary = new PageItemDictionary();
      Clear();
      if (IsSchedules)
      {

        // Playlists are always rebuilt. Only clips go through the reuse path.
        foreach (PlaylistInfo i in MamFolder.Playlists)
        {
          AddItem(new PageItem(i));
        }
      }
      else
      {
        String f = Sets.Filter.Str;
        foreach (ClipInfo i in MamFolder.Clips)
        {
          if (FilterList.CheckExtInFilter(i.Ext, f))
          {
            AddItem(i, d);
          }
        }
      }
      CheckIndex = -1;
      // With LateSort the list stays in source order until Check finishes its walk.
      if (!Sorter.LateSort)Sorter.Sort();
    }
    bool ShowHidden;
    DirectoryPoolInfo Directory;
    Object LastDirectoryInfo;
    public void ListFiles(bool history)
    {
      if (Sets.IsMam)
      {
        ListMam(history);
      }
      else
      {
        ShowHidden = Settings.Instance.General.ShowHiddenFiles.Val;
        PageItemDictionary d = history ? Dictionary : new PageItemDictionary();
        Dictionary = new PageItemDictionary();
        Clear();
        if (!CheckDirectoryConnected()) return;
        // A different directory object discards history and resets RunIndexer, so nothing from the
        // old folder is reused and the indexer can be requested again.
        if (CheckDirectoryIsNew())
        {
          RunIndexer = false;
          history = false;
          d = null;
          LastDirectoryInfo = Directory.Info;
        }
        IEnumerable<DirectoryPool.File> f = Directory.Files.GetFiles(Sets.Filter.Str);
        foreach (var i in f) AddItem(i.Info, d);
        CheckIndex = -1;
        if (!Sorter.LateSort) Sorter.Sort();
      }
    }
    private void AddItem(System.IO.FileInfo f, PageItemDictionary old)
    {
      // Hidden files are skipped unless the general setting shows them. Duplicate names are
      // skipped as well.
      if (!ShowHidden && (f.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) return;
      StringWithNumbers n = new StringWithNumbers(f.Name);
      if (Dictionary.ContainsKey(n)) return;
      PageItem p;
      if (old != null && old.TryGetValue(n, out p))
      {
        // The reused item is removed from old, so it cannot be taken twice. A changed file clears
        // Checked so the walk rechecks it.
        old.Remove(n);
        if (p.File != null)
        {
          String k = null;
          if (p.File.Changed(ref k))
          {
            p.Checked = false;
          }
        }
      }
      else
      {
        p = new PageItem(f);
      }
      AddItem(p);
    }
    private void AddItem(ClipInfo info, PageItemDictionary old)
    {
      // The clip's file path is the lookup key. A reused clip takes fresh marks through ClipFrom
      // before the change test.
      StringWithNumbers n = new StringWithNumbers(info.File);
      if (Dictionary.ContainsKey(n)) return;
      PageItem p;
      if (old != null && old.TryGetValue(n, out p))
      {
        old.Remove(n);
        p.ClipFrom(info);
        if (p.File != null)
        {
          String k = null;
          if (p.File.Changed(ref k)) p.Checked = false;
        }
      }
      else
      {
        p = new PageItem(info);
      }
      AddItem(p);
    }
    private void AddItem(PageItem p)
    {
      // Keeps the list and Dictionary in step. A repeated StrNum overwrites the dictionary entry
      // while the list keeps both rows.
      Add(p);
      Dictionary[p.StrNum] = p;
    }
    /// <summary>
    /// Requests indexing once per listing, for the directory of the first unindexed MPEG file on a
    /// non-MAM page. RunIndexer is set even when the setting is off, so later items do not ask
    /// again until ListFiles resets it.
    /// </summary>
    public void CheckIndexator(PageItem item)
    {
      if (item.File == null) return;
      if (!item.File.IsMpeg) return;
      if (!RunIndexer && item.File.NoIndex && !Sets.IsMam)
      {
        if (Settings.Instance.Prepare.RunMpegIndexator.Val)
        {
          var path = new PathInfo(item.File.File).Directory;
          String mess;
          AutoMpegIndexer.AddFolder(path, Settings.Instance.Prepare.IndexatorBandWidth.Val, out mess);
          Log.Mess(mess);
        }
        RunIndexer = true;
      }
    }
    /// <summary>
    /// Items are copied through the copy constructor, so the pages do not share PageItem objects
    /// (Rpm fragments are still shared).
    /// </summary>
    public void CopyFrom(PageItemList other)
    {
      Clear();
      Dictionary.Clear();
      foreach (var i in other) AddItem(new PageItem(i));
    }
    public void SetPath(String path)
    {
      // A new path lists a different folder, so history is dropped.
      if (path == Sets.Path.Str) return;
      Sets.Path.Str = path;
      ListFiles(false);
    }
    public void SetFilter(String filter)
    {
      // A new filter keeps history, so items still matching are reused.
      if (filter == Sets.Filter.Str) return;
      Sets.Filter.Str = filter;
      ListFiles(true);
    }
    public void SetObject(String tobj)
    {
      if (tobj == Sets.Object.Str) return;
      Sets.Object.Str = tobj;
      // A known title replaces the filter with that title's filters before relisting from scratch.
      var t = AirPlayer.Instance.FindTitleName(tobj);
      if (t != null) Sets.Filter.Str= t.Filters.AllFilters;
      ListFiles(false);
    }
    /// <summary>
    /// Only stores the value and clears Checked. The relist happens on the next CheckChange.
    /// </summary>
    public void SetServer(String server)
    {
      if (server == Sets.Path.Str) return;
      Sets.Path.Str = server;
      Sets.Filter.Str = null;
      Checked = false;
    }
    public void SetStorage(String storage)
    {
      if (storage == Sets.Filter.Str) return;
      Sets.Filter.Str = storage;
      Checked = false;
    }
    private static bool NeedsCheck(PageItem p)
    {
      return !p.Checked && p.File != null && p.File.IsDirectoryConnected();
    }
    /// <summary>
    /// change reports that something on the page changed, and list that the rows were relisted or
    /// reordered. A relist ends the call at once.
    /// </summary>
    public void Check(RpmList rpm, out bool change, out bool list)
    {
      change = false;
      list = false;
      if (CheckChange(rpm))
      {
        change = true;
        list = true;
        return;
      }
      if (CheckIndex >= Count) return;
      while(true)
      {
        // Each call advances to the next unchecked item and starts at most one CheckTask for it;
        // already checked items and items that cannot be checked are skipped without waiting.
        if (CheckIndex < 0 || !NeedsCheck(this[CheckIndex])) 
        {
          CheckIndex++;
          if (CheckIndex >= Count)
          {
            // The deferred sort happens here, once the walk has passed the last row. CheckIndex is
            // left at Count, so later calls return early.
            if (Sorter.LateSort)
            {
              SortItems();
              change = true;
              list = true;
            }
            return;
          }
        }
        if (NeedsCheck(this[CheckIndex]))
        {
          new CheckTask(this, CheckIndex);
          change = true;
          return;
        }
      }
    }
    /// <summary>
    /// One Strip per matching row, built from the row index and 1. Each item's FindTextText is
    /// updated along the way.
    /// </summary>
    public Strip[] FindText(String text)
    {
      List<Strip> list = new List<Strip>();
      int i = 0;
      foreach (PageItem t in this)
      {
        if (t.FindText(text)) list.Add(new Strip(i, 1));
        i++;
      }
      return list.ToArray();
    }
    public String TypeString()
    {
      return PageItemAttribute.TypeString(PageSet);
    }
    public String XmlString()
    {
      return PageItemAttribute.XmlString(this);
    }
    /// <summary>
    /// Row index of the Search result, or -1 when nothing is found.
    /// </summary>
    public int LessIndex(String name)
    {
      return IndexOf(Dictionary.Search(name));
    }
  }
  /// <summary>
  /// Background check of one item's file. The constructor schedules it, Execute runs the checker
  /// and Notify applies the result to the list.
  /// </summary>
  public class CheckTask : BackWorkerTask
  {
    public PageItemList List;
    public int Index;
    public PageItem Item;

    MediaFileChecker Checker;
    public CheckTask(PageItemList list,int index)
    {
      List = list;
      Index = index;
      Item = List[Index];
      // With no file or a disconnected directory the task is not scheduled and Checker stays null.
      if (Item.File == null) return;
      if (!Item.File.IsDirectoryConnected()) return;
      Checker = new MediaFileChecker(Item.File, AirPlayer.Instance.FindTitleName(List.Sets.Object.Str));
      Action = "Page check " + Item.Full;
      BackWorker.SetTask(this, TimeSpan.FromSeconds(10));
    }
    public override void Execute()
    {
      Checker.Check();
    }
    public override void Notify()
    {
      // The list may have been relisted or re-sorted while the task ran. The result is applied
      // only if the same item is still at Index.
      if (Index >= List.Count) return;
      if (List[Index] != Item) return;
      if (Checker.NoServer)
      {
        // Without a server the item stays unchecked, so a later walk retries it.
        Item.Checked = false;
        List.Update.Add(Index);
        MediaInfoCreator.Instance.Invalidate();
      }
      else
      {
        // The file info is replaced from the checker. Non-clip items then take their durations
        // from the checked file.
        Item.File = new MediaFileInfo(Checker);
        Item.File.WavCompare(Settings.Instance.Prepare.GetWavDifference());
        if (!Item.Clip) Item.ClipFromFile();
        List.CheckIndexator(Item);
        Item.Checked = true;
        List.Update.Add(Index);
      } 
    }
  }
  /// <summary>
  /// Sets and this list are parallel by index. Every change below inserts, removes or reorders both
  /// at the same position.
  /// </summary>
  public class PageItemListSet : List<PageItemList>
  {
    public ItemList<SetsPage> Sets;
    public MainPartFiles.PageSet PageSet;
    public String DefName;

    public int PageIndex;
    public PageItemList CurrentPage;

    public PageItemListSet(ItemList<SetsPage> sets, MainPartFiles.PageSet set,String defname) : base()
    {
      Sets = sets;
      PageSet = set;
      DefName = defname;
      // A missing settings list gets one default page, so CurrentPage always exists.
      if (Sets.Count == 0) Sets.Add(new SetsPage() { Str = defname });
      foreach (SetsPage i in Sets) Add(new PageItemList(i, PageSet));
      SetPage(0);
    }
    public void SetPage(int index)
    {
      // Clamps the index into range: with 3 pages, index 5 selects 2.
      PageIndex = index.Limit(0, Count - 1);
      CurrentPage = this[PageIndex];
    }
    public void NewPage()
    {
      // MAM pages start empty. Other pages copy the settings and items of the current page. The
      // new page is inserted after the current one and selected.
      bool clear = CurrentPage.Sets.IsMam;
      SetsPage s = new SetsPage();
      if (!clear) s.SetFrom(CurrentPage.Sets);
      s.Str = Sets.FreeName(DefName, Incrementor.None);
      Sets.Insert(PageIndex + 1, s);
      PageItemList p = new PageItemList(s, PageSet);
      if (!clear) p.CopyFrom(CurrentPage);
      Insert(PageIndex + 1, p);
      SetPage(PageIndex + 1);
    }
    public void NewMamPage(int id,String name)
    {
      SetsPage s = new SetsPage();
      s.MamId.Str = id.ToIString();
      s.MamName.Str = name;
      s.Str = Sets.FreeName(SM.New+"MAM "+DefName, Incrementor.None);
      Sets.Insert(PageIndex + 1, s);
      PageItemList p = new PageItemList(s, PageSet);
      Insert(PageIndex + 1, p);
      SetPage(PageIndex + 1);
    }
    public void DeletePage()
    {
      // The last remaining page is never deleted. SetPage(PageIndex) then selects the following
      // page, or the new last one when the last page was removed.
      if (Count == 1) return;
      CurrentPage.Close();
      Sets.RemoveAt(PageIndex);
      RemoveAt(PageIndex);
      SetPage(PageIndex);
    }
    public void MoveUp()
    {
      if (PageIndex == 0) return;
      // The same settings and page objects are moved, so CurrentPage still points at the moved
      // page.
      Sets.RemoveAt(PageIndex);
      Sets.Insert(PageIndex - 1, CurrentPage.Sets);
      RemoveAt(PageIndex);
      Insert(PageIndex - 1, CurrentPage);
      SetPage(PageIndex - 1);
    }
    public void MoveDown()
    {
      if (PageIndex == Count - 1) return;
      Sets.RemoveAt(PageIndex);
      Sets.Insert(PageIndex + 1, CurrentPage.Sets);
      RemoveAt(PageIndex);
      Insert(PageIndex + 1, CurrentPage);
      SetPage(PageIndex + 1);
    }
    public void SortPages()
    {
      // Culture-aware, case-sensitive comparison of page names. Sets is then rebuilt in the new
      // order, and the current page is reselected at its new index.
      StringComparer q = StringComparer.Create(System.Globalization.CultureInfo.InstalledUICulture, false);
      this.InsertionSort((a, b) => q.Compare(a.Sets.Str, b.Sets.Str));
      Sets.Clear();
      foreach (PageItemList i in this) Sets.Add(i.Sets);
      SetPage(IndexOf(CurrentPage));
    }
    public void SetPageName(String name)
    {
      // Clearing the name first keeps the page's own old name out of the FreeName check over Sets.
      CurrentPage.Sets.Str = null;
      CurrentPage.Sets.Str = Sets.FreeName(name, Incrementor.None);
    }
    public void Invalidate(bool rpm,bool files)
    {
      foreach (PageItemList i in this) i.Invalidate(rpm, files);
    }
    public void InvalidateTitles()
    {
      foreach (PageItemList i in this) i.InvalidateTitles();
    }
    public void CheckUse(DirectoryPool.Directory dir)
    {
      foreach (PageItemList i in this) i.CheckUse(dir);
    }
  }
  /// <summary>
  /// Flattens all pages of all sets into Pages. Count stamps every page with a new counter value,
  /// and Change stamps one page.
  /// </summary>
  public class PagesCount
  {
    List<PageItemListSet> SetList;
    public List<PageItemList> Pages;
    public long ChangeCount;

    public PagesCount(List<PageItemListSet> list)
    {
      SetList = list;
      Pages = new List<PageItemList>();
    }
    public void Count()
    {
      Pages.Clear();
      ChangeCount++;
      foreach (PageItemListSet i in SetList) foreach (PageItemList j in i)
        {
          Pages.Add(j);
          j.ChangeCount = ChangeCount;
        }
    }
    public void Change(PageItemList page)
    {
      ChangeCount++;
      page.ChangeCount = ChangeCount;
    }
  }
  public class RepeatList<T> : List<T>
  {
    /// <summary>
    /// True when Include reports that the item is not in the list.
    /// </summary>
    public bool Repeat(T item)
    {
      return !this.Include(item);
    }
  }
}
