/*
 * Keeps the clips of one server keyed by Guid, together with the storage folder names seen, the
 * connection state and a Changed flag. Open starts an RpmThread once, and the thread's
 * ConnectionChanged and ListChanged callbacks both go to Thread_Changed. Fill replaces the
 * contents with a full clip list, and CheckChanged polls the thread. Close clears everything so
 * that Open can start again.
 */
using Common;
using EvveVex;
using System;
using System.IO;
using System.Runtime.InteropServices;
using DrateBex;
using System.Collections.Generic;

namespace DalriFen {
  public class RpmList : Dictionary<Guid, RpmInfo> {
    public SetsRPMServer Sets;
    public TransString State;
    public List<string> Storages;
    public bool Checked;
    public bool Connected;
    public bool Changed;
    RpmThread Thread;
    public RpmList() {
      Storages = new List<string>();
      State = RpmThread.MNotConnected;
    }
    public object ConnectionObject() {
      // Null when the list is not opened or has no connection.
      return Thread == null || Thread.Connection == null ? null : Thread.Connection.ComObject;
    }
    public void Open() {
      // Checked makes repeated calls do nothing until Close resets it.
      if (Checked) return;
      Checked = true;
      Thread = new RpmThread(this);
      Thread.ConnectionChanged = Thread_Changed;
      Thread.ListChanged = Thread_Changed;
      State = Thread.StateString();
      Thread.Active = true;
      Thread.Check();
    }
    public void Close() {
      Clear();
      Storages.Clear();
      Checked = Connected = false;
      if (Thread != null) {
        Thread.Exit();
        Thread = null;
      }
    }

    /// <summary>
    /// Replaces the whole contents, and a null list leaves the dictionary empty. The first fill
    /// after a disconnect logs "connected". Names are split with separate on, so each Path is a
    /// storage folder that goes into Storages through Include.
    /// </summary>
    public void Fill(IEnumerable<FragmentStorage.FInfo> list) {
      Changed = true; //! State changed
      if (!Connected) { Connected = true; Log.Mess(Sets.Name + " connected"); }
      Clear();
      Storages.Clear();
      State = Thread.StateString();
      if (list == null) return;
      string server = Sets.Server.Str;
      bool pp2 = Sets.PostPlay2.Val;
      foreach (var fi in list) {
        var info = new RpmInfo();
        info.From(server, pp2, fi, true);
        this[info.Id] = info;
        Storages.Include(info.Path);
      }
    }
    void Thread_Changed() {
      if (Thread == null) return;
      Changed = true; // after disconnect
      if (!Thread.Connected) {
        State = Thread.StateString();
        // Only the first notice after losing a connection clears the list and logs the error.
        if (!Connected) return;
        Connected = false;
        Clear();
        Storages.Clear();
        Log.Mess(Sets.Name + " connection lost: " + Thread.ErrorText);
      }
    }
    /// <summary>
    /// Changed stays true until RpmManager.ClearChanges resets it.
    /// </summary>
    public bool CheckChanged() {
      if (Thread == null) return false;
      Thread.Check();
      return Changed;
    }
  }
}
