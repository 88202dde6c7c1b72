/*
 * Holds every server clip list. Index 0 is always the local PostPlay2 list, created first in Init
 * and refused by Remove, followed by one list per configured server. Init opens only that first
 * list; the others open through Open, OpenAll or RpmInfo.Changed. Check polls each list and passes
 * the changed ones to AirListManager.CheckRpm.
 */
using Common;
using EvveVex;
using System;
using DrateBex;
using System.Collections.Generic;

namespace DalriFen {
  public class RpmManager : List<RpmList> {
    public static RpmManager Instance = new RpmManager();
    static SetsRPM Sets = Settings.Instance.RPM;
    static SetsRPMServer LocalPostPlay2 = new SetsRPMServer(null, true);// No local rpms
    public RpmManager() { }
    public void Init() {
      using(Dump.Of(Init)) {
        Close();
        Add(new RpmList() { Sets = LocalPostPlay2 });
        foreach (var s in Sets.Servers) Add(new RpmList() { Sets = s });
        this[0].Open(); // Start only
      }
    }
    public void Close() { // nothing to do if actual
      foreach (var rpm in this) rpm.Close();
      Clear();
    }
    /// <summary>
    /// Always true, so Disabled(false) holds and Add with pp2 false always returns null.
    /// </summary>
    static bool NoRpm { get { return true; } }
    static bool NoPostPlay2 { get { return FragmentStorage.Connection2.NotRegistered; } }
    public SetsRPMServer DefaultSets() { 
      return LocalPostPlay2; // always local !
    }
    public List<string> Names() {
      var ret = new List<string>();
      foreach (var a in this) ret.Add(a.Sets.Name);
      return ret;
    }
    public RpmList FindName(string name) {
      foreach (var a in this) if (a.Sets.Name.EqualsNoCase(name)) return a;
      return null;
    }
    public RpmList FindServer(string server, bool pp2) {
      foreach (var a in this) if (a.Sets.Is(server, pp2)) return a;
      return null;
    }
    /// <summary>
    /// The server name is upper-cased before lookup. Returns null when that kind is disabled or the
    /// server and pp2 pair already exists; otherwise the new list is added to both the settings and
    /// this manager without being opened.
    /// </summary>
    public RpmList Add(string server, bool pp2) {
      server = server.ToUpperInvariant();
      if (Disabled(pp2)) return null; // never null Sets now
      if (FindServer(server, pp2) != null) return null;
      var s = new SetsRPMServer(server, pp2);
      Sets.Servers.Add(s);
      var r = new RpmList() { Sets = s };
      Add(r);
      return r;
    }
    public void Remove(RpmList rpm) {
      // The local list at index 0 cannot be removed.
      if (rpm == this[0]) return;
      base.Remove(rpm);
      rpm.Close();
      Sets.Servers.Remove(rpm.Sets);
    }
    public void OpenAll() {
      foreach (var r in this) r.Open();
    }
    public void Open(string server) {
      foreach (var r in this) if (r.Sets.Server.Str.EqualsNoCase(server))
          r.Open();
    }
    /// <summary>
    /// Changed flags are left set here; ClearChanges is what resets them.
    /// </summary>
    public bool Check() {
      bool changed = false;
      using (Dump.Ofb(Check)) {
        foreach (var r in this) {
          if (r.CheckChanged()) {
            changed = true;
            AirListManager.Instance.CheckRpm(r);
          }
        }
      }
      return changed;
    }
    public void ClearChanges() {
      foreach (var r in this) r.Changed = false;
    }
    bool Disabled(bool pp2) { return pp2 ? NoPostPlay2 : NoRpm; }
    bool Disabled(RpmList r) {
      return Disabled(r.Sets.PostPlay2.Val);
    }
    /// <summary>
    /// Gives one State line per list that is opened but not connected and not disabled, or null
    /// when there is none.
    /// </summary>
    public string GetErrorText() {
      if (Count == 0) return null;
      SM s = SM.New;
      foreach (var r in this) {
        if (r.Checked && !r.Connected && !Disabled(r))
          s.SepLine().Add(r.State);
      }
      return s.Length > 0 ? (string) s : null;
    }
  }
}
