/*
 * Holds the state of one clip on a server: the parts of its name, its id, its capture state, its
 * logo and title flags, its locks and its in and out times. It is filled from a FragmentStorage
 * info record, from a COM error, or by copying another instance, and SetFullName splits the name
 * each time. Changed looks the clip up again in RpmManager's lists, copies the fresh data and
 * reports whether anything compared differs. Icon and GIcon map State to icon resources.
 */
using Common;
using EvveVex;
using System;
using System.IO;
using System.Runtime.InteropServices;
using DrateBex;
using Win = System.Windows;
using SO = SLOnAirIcons;

namespace DalriFen {
  public class RpmInfo {
    public string Server;
    public string FullName;
    public string Name;
    public string Path;
    public string ShortName;
    public string ErrorText;
    public Guid Id;
    public RpmState State;
    /// <summary>
    /// Null means neither the use flag nor the not-use flag was set.
    /// </summary>
    public bool? Logo;
    public bool? Title;
    public bool? PostPlay2;
    public bool UserLock;
    public bool AppLock;
    public TimeSpan Duration;
    public DateTime In;
    public DateTime Out;
    /// <summary>
    /// Changed compares this only as zero versus non-zero.
    /// </summary>
    public int WasPlayed;
    public bool Valid;
    /// <summary>
    /// Kept so that Changed re-splits the copied name the same way.
    /// </summary>
    bool Separate;
    public RpmInfo() { }
    /// <summary>
    /// The "B" format gives the Guid as hyphenated hex digits inside braces.
    /// </summary>
    public string IdStr { get { return Id.ToString("B"); } }
    /// <summary>
    /// Copies every field from other, but splits the name according to separate rather than other's
    /// own setting.
    /// </summary>
    public void From(RpmInfo other, bool separate) {
      Server = other.Server; Id = other.Id;
      SetFullName(other.FullName, separate); // Changed other - is separated and separate is old
      ErrorText = other.ErrorText;
      State = other.State;
      Logo = other.Logo;
      Title = other.Title;
      PostPlay2 = other.PostPlay2;
      UserLock = other.UserLock;
      AppLock = other.AppLock;
      Duration = other.Duration;
      In = other.In;
      Out = other.Out;
      WasPlayed = other.WasPlayed;
      Valid = other.Valid;
    }
    /// <summary>
    /// Marks the entry invalid and stores the error report; all other fields keep their previous
    /// values.
    /// </summary>
    public void From(DrateBex.ComWrappers.ErrInfo err) {
      Valid = false;
      ErrorText = err.ErrorReport();
      State = RpmState.Error;
    }
    public void From(string server, bool pp2, FragmentStorage.FInfo info, bool separate) {
      Valid = true;
      ErrorText = null;
      Server = server;
      PostPlay2 = pp2;
      // A server is written as a \\server\ prefix so that SetFullName splits it back out into
      // Server.
      if(!Server.IsEmpty()) SetFullName( SM.New+ @"\\"+Server+@"\"+ info.Name, separate);
      else SetFullName(info.Name, separate);
      Id = info.Id;
      // File times are UTC and are converted to local time.
      In = DateTime.FromFileTimeUtc(info.FiletimeIn).ToLocalTime();
      Out = DateTime.FromFileTimeUtc(info.FiletimeOut).ToLocalTime();
      // The tests run in order and the first match wins: begin skipped plus broken gives
      // RedBroken, either end skipped gives Broken, broken alone gives Error, both ends captured
      // gives Ready, only the beginning captured gives Capture, and anything else gives Future.
      State =  info.FS_BEGINSKIPPED && info.FS_BROKEN  ? RpmState.RedBroken :
               info.FS_BEGINSKIPPED || info.FS_ENDSKIPPED  ? RpmState.Broken :
               info.FS_BROKEN  ? RpmState.Error :
               info.FS_BEGINCAPTURED && info.FS_ENDCAPTURED  ? RpmState.Ready :
               info.FS_BEGINCAPTURED  ? RpmState.Capture :
               RpmState.Future;
      // The use flag wins over the not-use flag; with neither set the value is null.
      Logo = info.FF_USELOGO ? true : info.FF_NOTUSELOGO ? false : (bool?) null;
      Title = info.FF_USETITLE ? true : info.FF_NOTUSETITLE ? false : (bool?) null;
      UserLock = info.FF_USERLOCKED;
      AppLock = info.FF_APPLOCKED;
      Duration = info.Duration;
      WasPlayed = (int)info.WasPlayed;
    }
    /// <summary>
    /// "\\SRV\Store\Clip1" gives Server SRV and Name Store\Clip1 with ShortName Clip1; with
    /// separate, Path becomes Store and Name becomes Clip1. Server changes only for names that
    /// begin with a double backslash. A name with no backslash, or whose first backslash is its
    /// last character, stays whole.
    /// </summary>
    public void SetFullName(string name, bool separate) {
      FullName = name;
      Separate = separate;
      StringParser p = new StringParser(name);
      if (p.ScanString(@"\\")) {
        p.SplitChar('\\', ref Server);
      }
      Path = null;
      Name = p.GetTail();
      ShortName = Name;
      int i = Name.IndexOf('\\');
      if (i >= 0 && i+1<Name.Length) {
        ShortName = Name.Substring(i + 1);
        if(separate) {
          Path = Name.Substring(0, i);
          Name = Name.Substring(i+1);
        }
      }
    }
    public string GetName(bool Short) {
      return Short ? ShortName : Name;
    }
    public bool Changed() {
      RpmList list;
      RpmInfo other;
      if (PostPlay2.HasValue) {
        list = RpmManager.Instance.FindServer(Server, PostPlay2.Value); // not default
        if (list == null) goto Lse;
        list.Open();
        // With a known PostPlay2, only the matching list is searched: no list gives "Server not
        // found" and no clip gives "Clip not found".
        if (!list.TryGetValue(Id, out other)) goto Lnf;
      } else {
        // With PostPlay2 unknown, the PostPlay2 list is tried first and then the other one. A clip
        // found in neither is reported as "Server not found".
        list = RpmManager.Instance.FindServer(Server, true);
        if (list != null) {
          list.Open();
          if (list.TryGetValue(Id, out other)) goto Lok;
        }
        list = RpmManager.Instance.FindServer(Server, false);
        if (list != null) {
          list.Open();
          if (list.TryGetValue(Id, out other)) goto Lok;
        }
        goto Lse;
      }
      Lok:
      bool ch = Valid != other.Valid || In != other.In || Out != other.Out || State != other.State || FullName != other.FullName || Logo != other.Logo || Title != other.Title || UserLock != other.UserLock || AppLock != other.AppLock || Duration != other.Duration || (WasPlayed == 0) != (other.WasPlayed == 0);
      // Fields are refreshed even when nothing differed, and this entry's own Separate is kept.
      From(other, Separate);   // changed by user - keep save this, not full path
      return ch;
      Lse: ErrorText = "Server not found";
      // An error counts as a change only the first time; an entry that is already invalid reports
      // no change.
      if (!Valid) return false;
      Valid = false;
      return true;
      Lnf: ErrorText = "Clip not found";
      if (!Valid) return false;
      Valid = false;
      return true;
    }
    /// <summary>
    /// Returns the server list's current PostPlay2 setting, not the stored flag, and null when
    /// invalid or when the server is gone. It reads PostPlay2.Value, which throws if PostPlay2 is
    /// null.
    /// </summary>
    public bool? GetPostPlay2() {
      if (!Valid) return null;
      RpmList rpm = RpmManager.Instance.FindServer(Server, PostPlay2.Value);
      if (rpm == null) return null;
      return rpm.Sets.PostPlay2.Val;
    }
    /// <summary>
    /// RedBroken shares the Broken icon, and any other value falls back to red.
    /// </summary>
    public object Icon() {
      switch (State) {
        case RpmState.Error: return SO.Icons.R_Red;
        case RpmState.Ready: return SO.Icons.R_Green;
        case RpmState.Capture: return SO.Icons.R_Yellow;
        case RpmState.Future: return SO.Icons.R_Blue;
        case RpmState.Broken: return SO.Icons.R_Broken;
        case RpmState.RedBroken: return SO.Icons.R_Broken;
      }
      return SO.Icons.R_Red;
    }
    /// <summary>
    /// Uses the same mapping with the G_ icons, choosing the locked variants when UserLock is set.
    /// </summary>
    public object GIcon() {
      if (UserLock) switch (State) {
          case RpmState.Error: return SO.Icons.G_R_Red_L;
          case RpmState.Ready: return SO.Icons.G_R_Green_L;
          case RpmState.Capture: return SO.Icons.G_R_Yellow_L;
          case RpmState.Future: return SO.Icons.G_R_Blue_L;
          case RpmState.Broken: return SO.Icons.G_R_Broken_L;
          case RpmState.RedBroken: return SO.Icons.G_R_Broken_L;
        } else switch (State) {
          case RpmState.Error: return SO.Icons.G_R_Red;
          case RpmState.Ready: return SO.Icons.G_R_Green;
          case RpmState.Capture: return SO.Icons.G_R_Yellow;
          case RpmState.Future: return SO.Icons.G_R_Blue;
          case RpmState.Broken: return SO.Icons.G_R_Broken;
          case RpmState.RedBroken: return SO.Icons.G_R_Broken;
        }
      return SO.Icons.G_R_Red;
    }
  }
}
