/*
 * Builds a program guide for the playout list by walking it with AirItemListWalker and picking the
 * items that name a program, either through a prefixed comment item or through the file's Slini
 * program. Each program becomes a tab-separated text line, an XMLTV programme element, or both.
 * Programs already played are kept in Recent, pruned by count or by time window, and written ahead
 * of the upcoming ones. Check(item, line) starts at a given line and records the current program
 * as played. CheckFromWait first searches forward for a program item and uses the player's clock
 * as its reference time. The finished buffers are saved on background Writer threads, which retry
 * and then log the outcome.
 */
using System;
using Common;
using EvveVex;
using DrateBex;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;

namespace DalriFen {
  public class ProgramGuide {
    static SetsProgGuide Sets = Settings.Instance.ProgGuide;
    public static ProgramGuide Instance = new ProgramGuide();
    /// <summary>
    /// Programs already reported as played, oldest first; they are written at the top of every new
    /// guide and pruned at the start of each build.
    /// </summary>
    List<ProgramEntry> Recent;
    /// <summary>
    /// Name of the last accepted program; CheckItemIsProgram rejects an item with the same name, so
    /// consecutive items of one program yield a single entry.
    /// </summary>
    string LastProgram;
    /// <summary>
    /// Entry whose stop time is still open; it is written only once the next program's start, or
    /// the end of the walk, fixes its duration.
    /// </summary>
    ProgramEntry Last;
    StringBuilder TxtBuffer;
    XElement XmlBuffer;
    bool FromComment;
    bool FromSlini;
    bool ToText;
    bool ToXml;
    /// <summary>
    /// Reloaded by GetSettings on every run; Check clears ByTime once the time window has been
    /// passed.
    /// </summary>
    bool ByTime;
    bool ByPrograms;
    public class ProgramEntry {
      public DateTimeOffset Time;
      public TimeSpan Duration;
      public string Program;
      public string Category;
      public string Description;
      public string CountryCode;
      public ProgramEntry() { }
      /// <summary>
      /// Duration is reset to zero here, and Check later derives it from the gap to the next
      /// program's start. Category, description and country code come from the file's Slini data,
      /// or are all cleared when there is no file.
      /// </summary>
      public void Set(DateTimeOffset time, TimeSpan duration, string program, MediaFileInfo info) {
        Time = time;
        Duration = TimeSpan.Zero;
        Program = program;
        if (info != null) {
          Category = info.Slini.Category;
          Description = info.Slini.Description;
          CountryCode = info.Slini.CountryCode;
        } else Description = Category = CountryCode = null;
      }
    }
    public ProgramGuide() { Recent = new List<ProgramEntry>(); }
    /// <summary>
    /// A text line is year-month-day, tab, hours:minutes:seconds, tab, name. In XML, start and stop
    /// are written as yyyyMMddHHmmss followed by TimeZ, with stop = time + duration: a 10:00:00
    /// start with a 30-minute duration stops at 10:30:00. ChId, Lang and TimeZ must already have
    /// been set by Check.
    /// </summary>
    void Add(DateTimeOffset time, TimeSpan duration, string program, string category, string description, string countrycode) {
      Trace.WriteLine(SM.New + "Guide add: " + program + "  Time: " + time.TimeOfDay.SecString());
      if (ToText) {
        TxtBuffer.AppendFormat("{0:d4}-{1:d2}-{2:d2}\t{3:d2}:{4:d2}:{5:d2}\t{6}", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, program);
        TxtBuffer.AppendLine();
      }
      if (ToXml) {
        XElement prog = new XElement("programme");
        prog.AddAttribute("channel", ChId);
        prog.AddAttribute("start", String.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6}", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, TimeZ));
        DateTimeOffset end = time + duration;
        prog.AddAttribute("stop", String.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6}", end.Year, end.Month, end.Day, end.Hour, end.Minute, end.Second, TimeZ));
        XElement title = new XElement("title", program.NotNull());
        title.AddAttribute( "lang", Lang);
        prog.Add(title);
        // A rating element is added only when there is a category, and its system attribute only
        // when one is configured.
        if (!category.IsEmpty()) {
          XElement rating = new XElement("rating");
          string rsys = Sets.XmlRatingSystem.Str;
          if (!rsys.IsEmpty())
            rating.AddAttribute("system", rsys);
          rating.Add(new XElement("value", category));
          prog.Add(rating);
        }
        if (!description.IsEmpty()) {
          XElement desc = new XElement("desc", description);
          desc.AddAttribute("lang", Lang);
          prog.Add(desc);
        }
        if (!countrycode.IsEmpty())
          prog.AddAttribute("country-code",  countrycode);
        XmlBuffer.Add(prog);
      }
    }
    void Add(ProgramEntry entry) {
      Add(entry.Time, entry.Duration, entry.Program, entry.Category, entry.Description, entry.CountryCode);
    }
    /// <summary>
    /// Returns true and sets program only for a new name. A program-comment item counts when
    /// comment names are enabled and its title starts with CommentPrefix; the name is the trimmed
    /// rest. Any other item counts when Slini names are enabled and its file has a non-empty Slini
    /// program.
    /// </summary>
    bool CheckItemIsProgram(ref string program) {
      var item = Walker.Item;
      if (item.IsProgramComment()) {
        if (!FromComment) return false;
        StringParser q = new StringParser(item.Title);
        if (!q.ScanString(Sets.CommentPrefix.Str)) return false;
        program = q.Tail.Trim();
      } else {
        if (!FromSlini) return false;
        if (item.File == null) return false;
        if (item.File.Slini.Program.IsEmpty()) return false;
        // With both sources enabled, scan back over the run of program-comment items directly
        // before this one. If any of them carries the prefix, that comment has already named the
        // program and this file is skipped.
        if (FromComment) {
          int i = Walker.Index;
          var list = Walker.List;
          for (int j = i - 1; j >= 0; j--) {
            var item2 = list[j];
            if (!item2.IsProgramComment()) break;
            StringParser q = new StringParser(item2.Title);
            if (q.ScanString(Sets.CommentPrefix.Str)) return false;

          }
        }
        program = item.File.Slini.Program;
      }
      if (program == LastProgram) return false;
      LastProgram = program;
      return true;
    }
    void GetSettings() {
      // FromCommentOrSLIni enables both sources; each of the other two values enables only one.
      FromComment = Sets.NameFrom.Val != NameEnum.FromSLIni;
      FromSlini = Sets.NameFrom.Val != NameEnum.FromComment;
      ByTime = Sets.LimitBy.Val == LimitEnum.ByTime;
      ByPrograms = Sets.LimitBy.Val == LimitEnum.ByPrograms;
      // Seeding with the newest Recent name keeps the current program from being emitted again
      // right after the played ones.
      LastProgram = Recent.Count > 0 ? Recent[Recent.Count - 1].Program : "";
    }
    /// <summary>
    /// Walks forward to the first program item and gives up at the end of the list or at a
    /// jump-repeat that is not a break. A break block is skipped instead.
    /// </summary>
    public void CheckFromWait(bool text, bool xml) {
      using(Dump.Of("ProgramGuide.CheckFromWait")) {
        Trace.WriteLine("Guide request");
        ToText = text;
        ToXml = xml;
        if (!ToText && !ToXml) return;
        GetSettings();
        Walker = new AirItemListWalker(new TickLimit(10000));
        string pr = null;
        // Saved and restored around the search, because CheckItemIsProgram stores the found name
        // and Check(false) must accept that same item again.
        string lp = LastProgram;
        while (!CheckItemIsProgram(ref pr)) {
          if (!Walker.Next()) return;
          if (Walker.IsJumpRepeat) {
            if (!Walker.IsBreak) return;
            if (!Walker.SkipBlock()) return;
          }
        }
        LastProgram = lp;
        // With play false, the reference time is the player's clock and the found entry is not
        // added to Recent.
        Check(false);
      }
    }
    string ChId;
    string TimeZ;
    string Lang;

    public void Check(AirItem item, int line) {
      using(Dump.Of("ProgramGuide.Check(item, line)")) {
        ToText = Sets.WriteTxt.Val;
        ToXml = Sets.WriteXml.Val;
        if (!ToText && !ToXml) return;
        GetSettings();
        Walker = new AirItemListWalker(line, new TickLimit(5000));
        Check(true);
      }
    }
    AirItemListWalker Walker;
    void Check(bool play) {
      string prog = null;
      // If the starting item is not a new program, nothing is built or written.
      if (!CheckItemIsProgram(ref prog)) return;
      Trace.WriteLine("Guide build start");
      Last = null;
      var entry = new ProgramEntry();
      entry.Set(Walker.Item.StartTime, Walker.Item.Duration, prog, Walker.Item.File);
      // start anchors both the before and the after window: the entry's own start when playing,
      // otherwise the player's time.
      DateTimeOffset start = play ? entry.Time : Walker.List.Player.GetTime(false);
      int pb = Sets.ProgramsBefore.Val;
      DateTimeOffset  tb = start - Sets.TimeBefore.Val;
      // ByPrograms keeps at most ProgramsBefore entries, so with pb = 2 and three entries the
      // oldest one goes. ByTime drops entries that start before start minus TimeBefore.
      while (Recent.Count > 0 && ((ByPrograms && Recent.Count > pb) || (ByTime && Recent[0].Time < tb)))
        Recent.RemoveAt(0);
      Last = entry;
      if (ToText) { 
        TxtBuffer = new StringBuilder();
      }
      if (ToXml) {
        ChId = Sets.XmlChId.Str;
        Lang = Sets.XmlLang.Str;
        TimeZ = Sets.TimeZone.Val.ShortOffsetString();
        XmlBuffer = new XElement("tv");
        XmlBuffer.AddAttribute("generator-info-name", AppInfo.DefaultTitle);
        // No source-info-name="string" and url="string"
        XElement chan = new XElement("channel");
        chan.AddAttribute("id", ChId);
        chan.Add(new XElement("display-name", Sets.XmlChName.Str.NotNull()));
        // No rest of channel

        if (Sets.XmlIcon.Val) {
          XElement icon = new XElement("icon");
          icon.AddAttribute("src", Sets.XmlIconUrl.Str);
          chan.Add(icon);
        }
        XmlBuffer.Add(chan);
      }

      // Add old not used
      for (int j = 0; j < Recent.Count; j++)
        Add(Recent[j]);
      // Only a played starting item joins Recent; it is then also the object held in Last.
      if (play)
        Recent.Add(entry);
      int pa = Sets.ProgramsAfter.Val;
      DateTimeOffset ta = start + Sets.TimeAfter.Val;
      DateTimeOffset lastinserted = DateTimeOffset.MinValue;
      int lastpa = 0;
      bool timeok = false;
      // With ByTime the condition is always true, so only a break ends the loop. With ByPrograms,
      // say pa = 3: the current program plus three following ones are emitted, and the fourth
      // program found only supplies the third's stop time.
      while ((ByPrograms ? timeok : true) || pa > 0) {
        if (!Walker.Next()) {
          break;
        }
        // A jump resets LastProgram, so a program that recurs after a jump is listed again.
        if (Walker.IsJump) LastProgram = "";
        // Once an item lies past start plus TimeAfter, the next program ends the walk. Clearing
        // ByTime keeps this test from firing again.
        if(ByTime && Walker.ItemTime > ta) {
          timeok = true;
          ByTime = false;
        }
        if (CheckItemIsProgram(ref prog)) {
          if(timeok) {
            // The program that ends the walk is not emitted; its start time becomes the stop of
            // the last entry.
            Walker.LastTime = Walker.ItemTime;
              break;
            }

            // The previous entry takes its duration from the gap to this program's start, only if
            // it has none yet and this program starts later.
            if (Last.Duration == TimeSpan.Zero && Last.Time < Walker.ItemTime) Last.Duration = Walker.ItemTime - Last.Time;
            Add(Last);
            // If Last is the object stored in Recent, a fresh entry is used so that Set does not
            // overwrite the played record.
            if (Recent.Count > 0 && Last == Recent[Recent.Count - 1])
              Last = new ProgramEntry();
          Last.Set(Walker.ItemTime, Walker.Item.Duration, prog, Walker.Item.File);
          pa--;
          if(ByPrograms && pa == 0)
            timeok = true;
        }
        if (Walker.IsJumpRepeat) {
          // In ByPrograms mode, a full pass through a repeating jump that finds no new program
          // leaves pa unchanged, and the walk stops instead of cycling.
          if(ByPrograms && pa == lastpa) {
            break;
          }
          lastpa = pa;
        }
      }
      if (Last.Duration == TimeSpan.Zero && Last.Time < Walker.LastTime) Last.Duration = Walker.LastTime - Last.Time;
      Add(Last); // Add delayed
      // Last is kept only when it is the played entry stored in Recent.
      if (Recent.Count == 0 || Last != Recent[Recent.Count - 1])
        Last = null;
      Trace.WriteLine("Guide build finish");
      if (ToText) { 
        string text = TxtBuffer.ToString();
        // Writer starts its own thread in its constructor, and the result is reported from Notify.
        new Writer(Sets.GetFileTxt(), text, null);
      }
      if (ToXml) {
        new Writer(Sets.GetFileXml(), null, XmlBuffer);
      }
    }
    /// <summary>
    /// Steps the walker once and then searches forward for the first item where IsBack holds. On
    /// success, ret receives its index and the item is returned; otherwise the result is null and
    /// ret is left untouched.
    /// </summary>
    public static AirItem NextBack(int line, ref int ret) {
      AirItemListWalker walker = new AirItemListWalker(line, new TickLimit(2000));
      if (!walker.Next()) return null;
      if (!walker.Search((AirItem t) => { return t.IsBack(); })) return null;
      ret = walker.Index;
      return walker.Item;
    }
    /// <summary>
    /// Works only for a MarkStart item inside ActiveRun. It searches for a MarkStop with the same
    /// mark name and returns it with its index in ret, or returns null.
    /// </summary>
    public static AirItem CloseMark(int line, ref int ret) {
      AirItemList list = AirListManager.Instance.ActiveRun;
      int last = list.Count;
      if (line < 0 || line >= last) return null;
      AirItem item0 = list[line];
      if (item0.Cmd != CmdEnum.MarkStart) return null;
      string mark = item0.Mark;
      AirItemListWalker walker = new AirItemListWalker(line, new TickLimit(2000));
      if (!walker.Search((AirItem t) => { return t.Cmd == CmdEnum.MarkStop && t.Mark == mark; })) return null;
      ret = walker.Index;
      return walker.Item;
    }
    public enum LimitEnum { ByTime, ByPrograms } // Save to file
    public enum NameEnum { FromComment, FromSLIni, FromCommentOrSLIni } // Save to file
    /// <summary>
    /// Saves Text when Xml is null, otherwise saves Xml as the XML file.
    /// </summary>
    public class Writer : OnceNotifyThread {
      string FileName;
      string Text;
      XElement Xml;
      bool Success;

      public Writer(string filename, string text, XElement xml) : base("ProgramGuide writer thread") {
        FileName = filename;
        Text = text;
        Xml = xml;
        Thread.Start();
      }
      protected override void Execute() {
        // Up to ten attempts are made, each after a 5 ms pause, and a failed attempt waits another
        // 100 ms. Success stays false if all ten fail.
        for (int i = 0; i < 10; i++) {
          Thread.Sleep(5);
          try {
            if (Xml == null)
              File.WriteAllText(FileName, Text, Encoding.Default);
            else
              Xml.Save(FileName);
            Success = true;
          } catch { Thread.Sleep(100); continue; }
          break;
        }
      }
      /// <summary>
      /// Logs the outcome; a failure is also shown in an error window.
      /// </summary>
      protected override void Notify() {
        if (Success) {
          var text = SM.New + (Xml == null ? "Save guide file:" : "Save XMLTV guide file:") - FileName;
          Log.Mess(text);
        } else {
          var text = SM.New + (Xml == null ? "Failed to save guide file:" : "Failed to save XMLTV guide file:") - FileName;
          Log.Mess(text);
          NotifyWindow.Error(text);
        }
      }
    }
  }
}
