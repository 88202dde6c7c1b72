/*
 * Parses and runs text commands that come from buttons, hotkeys, the command line, title messages
 * and other machines, and answers state queries and the exchange of saved state between machines.
 * Command and Command2 can forward a command through the mirror list before running it. Command
 * splits the text on ';' and passes each part to CommandPart, which dispatches on the "Folder.",
 * "Loading.", "Player." and "Shedule." prefixes and then refreshes the main window. OnQuery builds
 * a single reply that echoes each query and appends the requested values. OnOther collects the
 * state, settings and schedule strings sent by another machine, so that MirrSaveRestore can apply
 * them once CheckGot reports they have all arrived.
 */
using Common;
using EvveVex;
using DrateBex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace DalriFen
{
  // class for all OnAir commands processing
  public class AirCommands
  {
    /// <summary>
    /// Settings, mirror and player singletons. They stay null until Init runs, so every command
    /// path assumes Init has been called.
    /// </summary>
    private Settings Sets;
    private MirrorFace Mirror;
    private AirPlayer Player;

    /// <summary>
    /// Schedule list manager and the folder pages. Both are taken from singletons in Init.
    /// </summary>
    private AirListManager List;
    private MainPartFiles Files;
    /// <summary>
    /// Message bodies received from another machine under the InfoState, InfoSettings,
    /// InfoSchedule1 and InfoSchedule2 subjects. They are kept until MirrSaveRestore parses them.
    /// </summary>
    private string MirrSaveState;
    private string MirrSaveSettings;
    private string MirrSaveSchedule1;
    private string MirrSaveSchedule2;
    /// <summary>
    /// Each flag is set when its matching body arrives in OnOther. ClearGot resets them and
    /// CheckGot reads them to tell whether a full set has been collected.
    /// </summary>
    private bool GotState;
    private bool GotSettings;
    private bool GotSchedule1;
    private bool GotSchedule2;

    /// <summary>
    /// The message last received through OnMirror or OnMirror2. The rename commands use it to
    /// address their reply, and skip the reply while it is null.
    /// </summary>
    private SLMSMessage Message;

    public AirCommands()
    {
    }

    /// <summary>
    /// Fills the fields from singletons and initializes the mirror link under the name "SolreTia"
    /// plus the variant. It returns false when the mirror cannot start, and in that case no
    /// handlers are attached.
    /// </summary>
    public bool Init()
    {
      Sets = Settings.Instance;
      Mirror = MirrorFace.Instance;
      Player = AirPlayer.Instance;
      List = AirListManager.Instance;
      Files = MainWindow.Info.Instance.partFiles;

      // On failure the method returns before subscribing, so no incoming message reaches this
      // class.
      if (!Mirror.Init("SolreTia" + AppInfo.Variant))
        return false;

      // Subscribes the mirror events: OnMirror and OnMirror2 carry commands, OnQuery carries
      // queries, and OnOther carries the save and restore exchange.
      Mirror.OnMirror += OnMirror;
      Mirror.OnMirror2 += OnMirror2;
      Mirror.OnQuery += OnQuery;
      Mirror.OnOther += OnOther;

      // copy messages from machines in list
      Mirror.CheckSendList();

      return true;
    }

    /// <summary>
    /// Guards against a Close call that comes before Init has set Mirror.
    /// </summary>
    public void Close()
    {
      if (Mirror != null)
        Mirror.Close();
    }

    /// <summary>
    /// Subjects of the save and restore exchange. OnOther compares msg.Subject with them by exact
    /// string equality, so the case must match.
    /// </summary>
    private const string getAll = "OnAir1.MirrorSave.GetInfoAll";
    private const string getChanges = "OnAir1.MirrorSave.GetInfoChanges";
    private const string infoState = "OnAir1.MirrorSave.InfoState";
    private const string infoSettings = "OnAir1.MirrorSave.InfoSettings";
    private const string infoSchedule1 = "OnAir1.MirrorSave.InfoSchedule1";
    private const string infoSchedule2 = "OnAir1.MirrorSave.InfoSchedule2";
    private const string setRestore = "OnAir1.MirrorSave.Restore";
    private const string finishRestore = "OnAir1.MirrorSave.RestoreFinished";
    private const string setIdle = "OnAir1.MirrorSave.SetIdle";

    /// <summary>
    /// Remembers the message for rename replies, then runs the body with mirror false so that a
    /// command received from another machine is not sent through the list again.
    /// </summary>
    private void OnMirror(SLMSMessage msg)
    {
      Message = msg;
      Command("Message " + msg.Machine + "/" + msg.Queue, msg.Body,
        mirror: false, titlemess: true);
    }

    /// <summary>
    /// The same as OnMirror, except that it goes through Command2, so the body runs as one command
    /// without being split on ';'.
    /// </summary>
    private void OnMirror2(SLMSMessage msg)
    {
      Message = msg;
      Command2("Message " + msg.Machine + "/" + msg.Queue, msg.Body,
        mirror: false, titlemess: true);
    }

    /// <summary>
    /// Forwards the whole unsplit string first when mirror is true, then runs each ';'-separated
    /// part in order. For example, "Player.TurnAux; ;Shedule.Start" runs two parts, because the
    /// blank middle part is trimmed to empty and skipped.
    /// </summary>
    public void Command(string from, string cmd, bool mirror = true, bool titlemess = true)
    {
      if (mirror)
        // copy command through OnAir list
        Mirror.SendThroughList(cmd);

      // split string to commands
      StringParser c = new StringParser(cmd);
      string c1 = null;
      while (c.SplitChar(';', ref c1))
      {
        // Each part is trimmed before the empty check, so parts made only of spaces are dropped.
        c1 = c1.Trim();
        if (!c1.IsEmpty())
          CommandPart(from, c1, mirror, titlemess);
      }
      // Text after the last ';', or the whole string when it has no ';', is left in the parser and
      // must be taken with GetTail.
      c1 = c.GetTail();
      if (!c1.IsEmpty())
        CommandPart(from, c1, mirror, titlemess);
    }

    /// <summary>
    /// Forwards with SendThroughList2 and runs the whole text as one command. A ';' inside it is
    /// not treated as a separator here.
    /// </summary>
    public void Command2(string from, string cmd, bool mirror = true, bool titlemess = true)
    {
      if (mirror)
        // copy command to everyone in the list
        Mirror.SendThroughList2(cmd);

      CommandPart(from, cmd, mirror, titlemess);
    }

    /// <summary>
    /// Decodes a tri-state flag from its wire value: 2 gives true, 1 gives false, and any other
    /// number, such as 0 or 5, gives null.
    /// </summary>
    bool? Flag(int value) => value switch
    {
      2 => true,
      1 => false,
      _ => null
    };

    /// <summary>
    /// The inverse of Flag(int): null gives 0, true gives 2 and false gives 1. So 0, 1 and 2
    /// survive a round trip, while 5 comes back as 0.
    /// </summary>
    int Flag(bool? value) =>
      value == null ? 0 : (bool)value == true ? 2 : 1;

    /// <summary>
    /// Commands whose first word, lowered, appears here are not logged, and an unknown one among
    /// them is not reported. The entries must stay lowercase to match the lowered word.
    /// </summary>
    private static string[] NoLogList = {
      "player.setvolume", "player.setforefade", "player.setbackfade",
      "shedule.seteditposition" };

    /// <summary>
    /// Runs one command. The prefix picks a group and ScanWordNoCase picks the subcommand; the
    /// arguments are then read from the same parser in the order the command text gives them. An
    /// unmatched prefix or subcommand sets notfound. Afterwards the player, counters and list are
    /// redrawn unless quiet is set or a branch has already returned.
    /// </summary>
    public void CommandPart(string from, string cmd, bool mirror, bool titlemess)
    {
      // Each stage runs inside a using block with a Dump labelled by the stage name, so the Dump
      // spans exactly that stage.
      using (new Dump(SM.New + "AirCommands.CommandPart from" - from))
      {

        // split command name from parameters
        StringParser ss = new StringParser(cmd);

        bool notfound = false;
        bool quiet = false;

        // Reads the first word only to test it against NoLogList. SetIndex(0) then rewinds the
        // parser, because without it the prefix scans below would start after the first word and
        // no command would match.
        bool lenosave = NoLogList.Contains(ss.GetWordLower());
        ss.SetIndex(0);

        using (new Dump(SM.New + "AirCommands.CommandPart Log"))
        {
          // Every other command is logged together with its source, for example "Button" or
          // "Message machine/queue".
          if (!lenosave)
            Log.MessTimeGet(SM.New + from - cmd);
        }

        using (new Dump(SM.New + "AirCommands.CommandPart Do"))
        {

          // Folder ->
          if (ss.ScanStringNoCase("Folder."))
          {
            // Folder.Refresh matches but runs no action. It still counts as found and reaches the
            // display refresh at the end.
            if (ss.ScanWordNoCase("Refresh"))
            {
            }
            else
              notfound = true;
          }  // Folder. Commands

          // Loading ->
          else if (ss.ScanStringNoCase("Loading."))
          {
            if (ss.ScanWordNoCase("Break"))
            {
              ProgressDialog.Cancel();
            }
            else
              notfound = true;
          } // Loading. commands

          // Player ->
          else if (ss.ScanStringNoCase("Player."))
          {
            if (ss.ScanWordNoCase("SetVolume"))
            {
              // Reads the input index and then the level. The volume the player reports
              // afterwards, not the raw argument, is copied into that input's settings line, if
              // one exists.
              int In = ss.GetInt();
              Player.SetVolume(In, ss.GetInt());
              SetsInputLine aline = Sets.Inputs.ALine(In);
              if (aline != null)
                aline.Volume.Val = Player.Volume(In);
              // quiet takes the value of mirror, so a locally issued volume or fade change skips
              // the redraw at the end, while one received from another machine redraws.
              quiet = mirror;
            }
            else if (ss.ScanWordNoCase("SetForeFade"))
            {
              // The argument is in milliseconds, and the setting stores the duration the player
              // holds after the call.
              Player.SetLogoFadeDuration(TimeSpan.FromMilliseconds(ss.GetInt()));
              Sets.Misc.LogoFadeDuration.Val = Player.LogoFadeDuration;
              quiet = mirror;
            }
            else if (ss.ScanWordNoCase("SetBackFade"))
            {
              Player.SetBackFadeDuration(TimeSpan.FromMilliseconds(ss.GetInt()));
              Sets.Misc.BackFadeDuration.Val = Player.BackFadeDuration;
              quiet = mirror;
            }
            else if (ss.ScanWordNoCase("PrepareVideo"))
            {
              Player.PrepareVideoThrough(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("SwitchVideo"))
            {
              Player.SwitchVideoThrough(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("Video"))
            {
              Player.SetVideoThrough(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("PureVideo"))
            {
              // PureVideo clears the logo and titling before it switches the video through.
              Player.SetLogo(false);
              Player.SetTitling(false, true);
              Player.SetVideoThrough(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("Default"))
            {
              Player.SetVideoDefault(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("SetLogotip"))
            {
              // The Messager is told of the new logo state only when titlemess is true. TitleCmd
              // and CmdlineCmd pass false.
              Player.SetLogo(ss.GetBOOL());
              if (titlemess)
                Messager.Instance.Logo(Player.Logo);
            }
            else if (ss.ScanWordNoCase("SetTitling"))
            {
              bool v = ss.GetBOOL();
              Player.SetTitling(v, true);
              if (titlemess)
                Messager.Instance.Titling(Player.Titling);
            }
            else if (ss.ScanWordNoCase("TurnLogotip"))
            {
              // Toggles the logo by negating the player's current state, then reports the result
              // in the same way as SetLogotip.
              Player.SetLogo(!Player.Logo);
              if (titlemess)
                Messager.Instance.Logo(Player.Logo);
            }
            else if (ss.ScanWordNoCase("TurnTitling"))
            {
              Player.SetTitling(!Player.Titling, true);
              if (titlemess)
                Messager.Instance.Titling(Player.Titling);
            }
            else if (ss.ScanWordNoCase("SoundFileStop"))
            {
              Player.SoundStop();
            }
            else if (ss.ScanWordNoCase("ForeTitleStop"))
            {
              // Pauses before stopping the title.
              Player.SetPause(true, true);
              Player.TitleStop();
            }
            else if (ss.ScanWordNoCase("SetAux"))
            {
              Player.SetAux(ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("TurnAux"))
            {
              Player.SetAux(!Player.AuxActive);
            }
            else if (ss.ScanWordNoCase("SetMute"))
            {
              // Mirrors SetVolume: the mute state reported by the player is written back to the
              // input's settings line, if one exists.
              int In = ss.GetInt();
              Player.SetMute(In, ss.GetBOOL());
              SetsInputLine aline = Sets.Inputs.ALine(In);
              if (aline != null)
                aline.Mute.Val = Player.Mute(In);
            }
            else if (ss.ScanWordNoCase("SetAudioBound"))
            {
              // Reads the stored mixer parameters, replaces LowBound with the argument, calls
              // Verify and assigns the result back to the setting before the mixer part is shown
              // again.
              DrateBex.SoundIndicator.Parameters p =
                Sets.Misc.MixerParameters.Val;
              p.LowBound = ss.GetInt();
              p.Verify();
              Sets.Misc.MixerParameters.Val = p;
              MainWindow.Info.Instance.partMixer.Show();
            }
            else if (ss.ScanWordNoCase("SetAudioIndicator"))
            {
              // Everything after the command word is parsed as XML into the mixer parameters
              // setting, and the mixer part is then redrawn.
              ItemToXml.Parse(Sets.Misc.MixerParameters,
                ss.GetTail(), out Exception e);
              MainWindow.Info.Instance.partMixer.Show();
            }
            else if (ss.ScanWordNoCase("SetTitleObject"))
            {
              // The title object name is taken from braces, and the flag follows it.
              string s = ss.GetBraced();
              Player.SetTitleNameOn(s, ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("SetTitleObjects"))
            {
              string s = ss.GetBraced();
              Player.SetTitleNamesOn(s, ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("AbortTitleObject"))
            {
              string s = ss.GetBraced();
              Player.AbortTitleName(s);
            }
            else if (ss.ScanWordNoCase("AbortTitleObjects"))
            {
              string s = ss.GetBraced();
              Player.AbortTitleNames(s);
            }
            else if (ss.ScanWordNoCase("SetTitleButton"))
            {
              int n = ss.GetInt();
              Player.SetTitleObjOn(n, ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("AbortTitleButton"))
            {
              Player.AbortTitleObj(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("ClearTitleButton"))
            {
              // Clearing a button means giving it an empty task with false and a zero delay.
              Player.SetTitleObjTask(ss.GetInt(), "", false, TimeSpan.Zero);
            }
            else if (ss.ScanWordNoCase("ReloadTitleButton"))
            {
              Player.ReloadTitleObj(ss.GetInt(), true);
            }
            else if (ss.ScanWordNoCase("SetTitleObjectTask"))
            {
              string s = ss.GetBraced();
              // The rest of the line after the braced name is the task text. It is applied with
              // true and a 5 ms span.
              Player.SetTitleNameTask(s, ss.GetTail(), true,
                TimeSpan.FromMilliseconds(5));
            }
            else if (ss.ScanWordNoCase("SetWaitVideo"))
            {
              // Each SetWait command sets the WaitDuration flag of one play slot, then calls
              // List.Tick straight away.
              Player.Video.WaitDuration = ss.GetBOOL();
              List.Tick();
            }
            else if (ss.ScanWordNoCase("SetWaitSound"))
            {
              Player.Sound.WaitDuration = ss.GetBOOL();
              List.Tick();
            }
            else if (ss.ScanWordNoCase("SetWaitPause"))
            {
              Player.Pause.WaitDuration = ss.GetBOOL();
              List.Tick();
            }
            else if (ss.ScanWordNoCase("SetWaitTitle"))
            {
              Player.Title.WaitDuration = ss.GetBOOL();
              List.Tick();
            }
            else
              notfound = true;
          }  // Player. Commands

          // Shedule ->
          else if (ss.ScanStringNoCase("Shedule."))
          {
            if (ss.ScanWordNoCase("DeleteTask"))
            {
              // The text gives the file before the task, but DeleteFile receives the task first
              // and the file second.
              bool second = ss.GetBOOL();
              string fi = ss.GetQuoted();
              string tk = ss.GetQuoted();
              List.List(second).DeleteFile(tk, fi);
            }
            else if (ss.ScanWordNoCase("ReplaceTaskEx"))
            {
              // The Ex form reads the time as a single word so that a quoted string can follow it.
              // The plain ReplaceTask below takes the whole tail as the time and passes null for
              // that string.
              bool second = ss.GetBOOL();
              string tk = ss.GetQuoted();
              string fi = ss.GetQuoted();
              string sn = ss.GetQuoted();
              TimeSpan ti = Timecode.ScanTime(ss.GetWord(), 100);
              string plt = ss.GetQuoted();
              List.List(second).ReplaceFile(fi, sn, ti, tk, plt);
            }
            else if (ss.ScanWordNoCase("ReplaceTask"))
            {
              bool second = ss.GetBOOL();
              string tk = ss.GetQuoted();
              string fi = ss.GetQuoted();
              string sn = ss.GetQuoted();
              TimeSpan ti = Timecode.ScanTime(ss.GetTail(), 100);
              List.List(second).ReplaceFile(fi, sn, ti, tk, null);
            }
            else if (ss.ScanWordNoCase("DeleteFile"))
            {
              // This form names only the task and passes no file.
              bool second = ss.GetBOOL();
              string tk = ss.GetQuoted();
              List.List(second).DeleteFile(tk);
            }
            else if (ss.ScanWordNoCase("ReplaceFileEx"))
            {
              // The same as ReplaceFile, but the time is one word and is followed by a quoted
              // string. No task is given, so null is passed in its place.
              bool second = ss.GetBOOL();
              string fi = ss.GetQuoted();
              string sn = ss.GetQuoted();
              TimeSpan ti = Timecode.ScanTime(ss.GetWord(), 100);
              string plt = ss.GetQuoted();
              List.List(second).ReplaceFile(fi, sn, ti, null, plt);
            }
            else if (ss.ScanWordNoCase("ReplaceFile"))
            {
              bool second = ss.GetBOOL();
              string fi = ss.GetQuoted();
              string sn = ss.GetQuoted();
              TimeSpan ti = Timecode.ScanTime(ss.GetTail(), 100);
              List.List(second).ReplaceFile(fi, sn, ti, null, null);
            }
            else if (ss.ScanWordNoCase("RenameFile"))
            {
              // format: Shedule.RenameFile 1|0 "old name" "new name"
              // reply: Shedule.RenameFile 1|0 "old name" "new name"
              // result of rename (1|0)
              bool second = ss.GetBOOL();
              // Old and new names are read as quoted strings, in that order.
              string names = ss.GetQuoted();
              string namen = ss.GetQuoted();
              bool res = List.List(second).RenameFile(names, namen);

              // send reply
              if (Message == null)
                return;
              // The reply echoes the list flag as 0 or 1 and both names quoted, then adds the
              // boolean result as 0 or 1. A null Message returns above, which also skips the
              // unknown-command log and the redraw.
              string rep = SM.New + "Shedule.RenameFile" -
                Common.NumericExtensions.ToInt(second) - names.Quoted() -
                namen.Quoted() - Common.NumericExtensions.ToInt(res);
              Mirror.SendAnswer(Message, rep);
            }
            else if (ss.ScanWordNoCase("RenameFileAtLine"))
            {
              // format: Shedule.RenameFileAtLine 1|0 <line> "old name" "new name"
              // reply: Shedule.RenameFileAtLine 1|0 
              //  <line> "old name" "new name" <result>
              // line - 0..
              // result of rename (1|0)
              bool second = ss.GetBOOL();
              int line = ss.GetInt();
              string names = ss.GetQuoted();
              string namen = ss.GetQuoted();
              // Unlike RenameFile, the result here is an int and is appended as it is.
              int res = List.List(second).RenameFileAtLine(line, names, namen);

              // send reply
              if (Message == null)
                return;
              string rep = SM.New + "Shedule.RenameFileAtLine" -
                Common.NumericExtensions.ToInt(second) - line - names.Quoted() -
                namen.Quoted() - res;
              Mirror.SendAnswer(Message, rep);
            }
            else if (ss.ScanWordNoCase("BreakPlayback"))
            {
              // Received from another machine, BreakPlayback returns at once without a redraw.
              // Issued locally, it does nothing and falls through to the redraw.
              if (mirror == false)
                return;
            }
            else if (ss.ScanWordNoCase("Break"))
            {
              // Stops the video, then tells the list that the pause state may have changed.
              Player.VideoStop();
              List.PauseChanged();
            }
            else if (ss.ScanWordNoCase("Start"))
            {
              List.Take();
            }
            else if (ss.ScanWordNoCase("ShowFirst"))
            {
              // Shows the first item and pauses, then lets the list react to the pause.
              List.ShowFirst();
              Player.SetPause(true, true);
              List.PauseChanged();
            }
            else if (ss.ScanWordNoCase("SetPause"))
            {
              Player.SetPause(ss.GetBOOL(), true);
              List.PauseChanged();
            }
            else if (ss.ScanWordNoCase("SetRunShedule"))
            {
              List.SetActiveRun(ss.GetBOOL(), true, true);
            }
            else if (ss.ScanWordNoCase("TurnRunShedule"))
            {
              List.SwitchActiveRun(true);
            }
            else if (ss.ScanWordNoCase("SetEditPosition"))
            {
              bool b = ss.GetBOOL();
              // Switches the edit list only when its Second flag differs from the requested one,
              // then selects the given index in it.
              if (List.ActiveEdit.Second != b)
                List.SetActiveEdit(b);
              List.ActiveEdit.SetSelected(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("SetRunPosition"))
            {
              bool b = ss.GetBOOL();
              // The flag chooses the list, and the following integer becomes its current position.
              List.List(b).SetCurrent(ss.GetInt(), true);
            }
            else if (ss.ScanWordNoCase("SetItemDuration"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              // The SetItem commands share one shape: a list flag, an item index and a value, with
              // spans given in milliseconds.
              List.List(second).SetItemDuration(ind,
                TimeSpan.FromMilliseconds(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemFade"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemFade(ind,
                TimeSpan.FromMilliseconds(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemWaitDecrease"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemWaitDecrease(ind,
                TimeSpan.FromMilliseconds(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemName"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemName(ind, ss.GetTail());
            }
            else if (ss.ScanWordNoCase("SetItemWaitType"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemWaitType(ind, ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("SetItemWaitStart"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemWaitStart(ind,
                TimeSpan.FromMilliseconds(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemInOut"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              TimeSpan ti = TimeSpan.FromMilliseconds(ss.GetInt());
              // Reads two millisecond values in order, first the in time and then the out time.
              List.List(second).SetItemInOut(ind, ti,
                TimeSpan.FromMilliseconds(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemWaitDuration"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemWaitDuration(ind,
                ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("SetItemLogo"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              // The integer is decoded by Flag, so 2 sets true, 1 sets false and anything else
              // passes null.
              List.List(second).SetItemLogo(ind,
                Flag(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemTitle"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemTitles(ind,
                Flag(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("SetItemSkipBlock"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).SetItemSkipBlock(ind,
                ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("AddItem"))
            {
              // append  via parsing command
              bool second = ss.GetBOOL();
              // AddItem reads the list flag, an index, the skip flag and two tri-state flags in
              // that order, and the rest of the line holds the item text.
              int ind = ss.GetInt();
              bool isyskip = ss.GetBOOL();
              bool? aa = Flag(ss.GetInt());
              bool? bb = Flag(ss.GetInt());
              List.List(second).DoNewItem(ind, isyskip,
                aa, bb, ss.GetTail());
            }
            else if (ss.ScanWordNoCase("SetInsertMode"))
            {
              List.SetModeInsert(ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("SetLockRun"))
            {
              List.SetLockRun(ss.GetBOOL());
            }
            else if (ss.ScanWordNoCase("DeleteItem"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).DeleteItem(ind);
            }
            else if (ss.ScanWordNoCase("DeleteItemAbove"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).DeleteItemsAbove(ind);
            }
            else if (ss.ScanWordNoCase("DeleteItemBelow"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).DeleteItemsBelow(ind);
            }
            else if (ss.ScanWordNoCase("EraseList"))
            {
              bool second = ss.GetBOOL();
              List.List(second).EraseList(true);
            }
            else if (ss.ScanWordNoCase("SaveToFile"))
            {
              // The path is stored as Schedule2Path or Schedule1Path, depending on the list flag,
              // before saving. The mirror flag is passed on to SaveToFile.
              bool second = ss.GetBOOL();
              string name = ss.GetTail();
              if (second)
                Sets.Misc.Schedule2Path.Str = name;
              else
                Sets.Misc.Schedule1Path.Str = name;

              List.List(second).SaveToFile(name, mirror);
            }
            else if (ss.ScanWordNoCase("CheckState"))
            {
              List.CheckState(true);
            }
            else if (ss.ScanWordNoCase("TimeShift"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.List(second).TimeShift(ind,
                TimeSpan.FromMilliseconds(ss.GetInt()));
            }
            else if (ss.ScanWordNoCase("ReadFromFile"))
            {
              bool second = ss.GetBOOL();
              // The rest of the line is passed as the file to read into the chosen list.
              List.DoReadFromFile(second, ss.GetTail());
            }
            else if (ss.ScanWordNoCase("InsertFromFile"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.DoInsertFromFile(second, ind, ss.GetTail());
            }
            else if (ss.ScanWordNoCase("SkipBlock"))
            {
              List.SkipBlock(ss.GetInt());
            }
            else if (ss.ScanWordNoCase("PrevBlock"))
            {
              List.PrevBlock();
            }
            else if (ss.ScanWordNoCase("DeleteItems"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              // Reads the list flag and two integers, and passes them in that order.
              List.DoDeleteItems(second, ind, ss.GetInt());
            }
            else if (ss.ScanWordNoCase("ReadFromXml"))
            {
              bool second = ss.GetBOOL();
              List.DoReadFromXml(second, ss.GetTail());
            }
            else if (ss.ScanWordNoCase("InsertFromXml"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              List.DoInsertFromXml(second, ind, ss.GetTail());
            }
            else
              notfound = true;
          } // Shedule.
          else
            notfound = true;
        }

        // Unknown commands are reported only when their first word is not in NoLogList.
        if (!lenosave)
        {
          if (notfound)
          {
            Log.Mess(" *** Unknown command ***");
          }
        }

        if (quiet)
          return;

        using (new Dump(SM.New + "AirCommands.CommandPart Show"))
        {
          // Redraws the player, the counters and the list after every command that did not set
          // quiet or return early.
          MainWindow.Info.Instance.ShowPlayer();
          MainWindow.Info.Instance.ShowCounters();
          MainWindow.Info.Instance.ShowList();
        }
      } // using cmdpart
    } // cmdpart

    /// <summary>
    /// The source is "Hotkey" when the event came from the key gesture list, and "Button"
    /// otherwise. Both forward through the mirror list.
    /// </summary>
    public void ButtonCmd(RoutedEventArgs e, string cmd)
    {
      Command(e.OriginalSource == KeyGestureList.Source ? "Hotkey" : "Button",
        cmd, mirror: true, titlemess: true);
    }

    /// <summary>
    /// Title messages and command line text run locally only: they are not forwarded and produce no
    /// Messager notices.
    /// </summary>
    public void TitleCmd(string cmd)
    {
      Command("TitleMessage", cmd, mirror: false, titlemess: false);
    }

    public void CmdlineCmd(string cmd)
    {
      Command("CommandLine", cmd, mirror: false, titlemess: false);
    }

    // test the command, produce m if sucess
    private bool Scan(StringParser ss, SM sm, string cmd)
    {
      // Matches cmd only as a whole word, and on success appends it with a space to the reply. For
      // example, with "TitleButton 3" remaining, "Title" fails because the character after it is
      // 'B', which is above ' '. The later "TitleButton" test can then match.
      if (ss.Remains < cmd.Length)
        return false;
      if (ss.Remains > cmd.Length &&
        ss.Tail[cmd.Length] > ' ')
        return false;
      if (!ss.ScanStringNoCase(cmd))
        return false;
      // Skips the spaces after the word so the argument readers start at the first argument.
      ss.SkipSp();
      sm += cmd + ' ';
      return true;
    }

    /// <summary>
    /// Appends the item's query string to the reply.
    /// </summary>
    private void PlayItem(SM sm, AirPlayItem item)
    {
      sm += item.OnQueryString();
    }

    /// <summary>
    /// Appends nothing for a missing title object, so the reply keeps only what was echoed before
    /// it.
    /// </summary>
    private void TObj(SM sm, TObjFace t)
    {
      if (t == null)
        return;
      sm += t.StateString();
    }

    /// <summary>
    /// Builds one reply for a body that may hold several queries. Characters below ' ', such as
    /// line breaks, are copied unchanged, so the reply keeps the same separators. Each recognised
    /// query is echoed with its prefix and word, and its values are appended. For an unrecognised
    /// query, the rest of its text is copied into the reply.
    /// </summary>
    private void OnQuery(SLMSMessage msg)
    {
      StringParser ss = new StringParser(msg.Body);
      SM sm = "";

      while (ss.Remains > 0)
      {
        // A control character ends one query, so it is copied and skipped before the next query is
        // scanned.
        if (ss.Current < ' ')
        {
          // copy {0D} and other symbols <' '
          sm.Add(ss.Current);
          ss.Next();
        }
        else
        {
          bool ok = true;

          // Setting ->
          if (ss.ScanStringNoCase("Setting."))
          {
            // Scan's word check lets "MirrorListen" be tested first without matching
            // "MirrorListenDisable", because there 'D' follows. An unknown setting gets "NOTFOUND"
            // while ok stays true, so its remaining text is dropped rather than echoed.
            sm.Add("Setting.");

            if (Scan(ss, sm, "MirrorListen"))
              sm += Sets.Mirror.Listen.Val.ToInt();

            else if (Scan(ss, sm, "MirrorListenDisable"))
              sm += Sets.Mirror.ListenDisable.Val.ToInt();

            else
              sm += "NOTFOUND";
          } // Setting.

          // Folder ->
          else if (ss.ScanStringNoCase("Folder."))
          {
            PagesCount pc = Files.PCount;
            sm.Add("Folder.");

            // The summary gives the page count and the folder change count.
            if (Scan(ss, sm, "Summary"))
              sm = sm + pc.Pages.Count - pc.ChangeCount;

            else if (Scan(ss, sm, "Info"))
            {
              // The page index is always echoed. The page type, count, change count and XML follow
              // only when the index lies within 0 to Pages.Count - 1.
              int k = ss.GetInt();
              sm += k;
              if (k >= 0 && k < pc.Pages.Count)
              {
                PageItemList pg = pc.Pages[k];
                sm = sm - pg.TypeString() - pg.Count - pg.ChangeCount -
                  pg.XmlString();
              }
            }
            else if (Scan(ss, sm, "FileInfo"))
            {
              // Echoes both indexes. The file XML follows only when the page and the file within
              // it both exist.
              int k = ss.GetInt();
              int j = ss.GetInt();
              sm = sm + k - j;
              if (k >= 0 && k < pc.Pages.Count)
              {
                PageItemList pg = pc.Pages[k];
                if (j >= 0 && j < pg.Count)
                  sm -= pg[j].XmlString();
              }
            }
            else
              ok = false;
          } // Folder ->

          // Player ->
          else if (ss.ScanStringNoCase("Player."))
          {
            sm.Add("Player.");
            if (Scan(ss, sm, "Time"))
            {
              // Replies with the time of day of the player's current time.
              sm.Add(Timecode.MakeTime(Player.CurrentTime.TimeOfDay, 100));
            }
            else if (Scan(ss, sm, "BlockInfo"))
            {
              // Converts the block number to a list position. A negative position means the block
              // is not found, and then only the flag and the number are echoed.
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              sm = sm + second.ToInt() - ind;
              AirItemList lst = List.List(second);
              int ind0 = lst.BlockPositionFromNumber(ind);
              if (ind0 >= 0)
              {
                AirItem ai0 = lst[ind0];
                // ind1 is the summary position for the block; its Duration serves as the block
                // length.
                int ind1 = lst.SummaryPosition(ind0);
                AirItem ai1 = lst[ind1];
                // Elapsed wait is zero outside the active run list. In the active list it is the
                // full duration for blocks before WaitBlock, zero after it, and BlockProgress for
                // WaitBlock itself. For example, with WaitBlock 5, position 3 gives ai1.Duration,
                // position 7 gives zero, and position 5 gives the progress.
                TimeSpan wt = lst != List.ActiveRun ? TimeSpan.Zero :
                  ind0 < lst.WaitBlock ? ai1.Duration :
                  ind0 > lst.WaitBlock ? TimeSpan.Zero :
                  lst.BlockProgress;
                // Fields in order: start time, elapsed wait, duration, change count, block id,
                // position, number of positions from the block to its summary, and the item
                // string.
                sm = sm - Timecode.MakeTime(ai0.StartTime.TimeOfDay, 100) -
                  Timecode.MakeTime(wt, 100) -
                  Timecode.MakeTime(ai1.Duration, 100) -
                  ai0.ChangeCount - ai0.BlockId - ind0 - (ind1 - ind0) -
                  ai0.ItemString();
              }
            }
            else if (Scan(ss, sm, "Block"))
            {
              // Reports on the current block of the running list: start time, progress, duration
              // and item text.
              AirItemList lst = List.ActiveRun;
              AirItem ai0 = lst.CurrentBlock();
              sm = sm + Timecode.MakeTime(ai0.StartTime.TimeOfDay, 100) -
                Timecode.MakeTime(lst.BlockProgress, 100) -
                Timecode.MakeTime(lst.BlockDuration, 100) -
                ai0.ItemString();
            }
            else if (Scan(ss, sm, "Volume"))
            {
              int ind = ss.GetInt();
              sm = sm + ind - Player.Volume(ind);
            }
            else if (Scan(ss, sm, "Mute"))
            {
              int ind = ss.GetInt();
              sm = sm + ind - Player.Mute(ind).ToInt();
            }
            else if (Scan(ss, sm, "LineEnabled"))
            {
              int ind = ss.GetInt();
              sm = sm + ind - Player.LineEnabled(ind).ToInt();
            }
            else if (Scan(ss, sm, "DefaultEnabled"))
            {
              int ind = ss.GetInt();
              sm = sm + ind - (ind == 1 ? Player.EnDef1 :
                ind == 2 ? Player.EnDef2 :
                false).ToInt();
            }
            else if (Scan(ss, sm, "Peak"))
            {
              int ind = ss.GetInt();
              sm = sm + ind - Player.PeakSecond(ind);
            }
            else if (Scan(ss, sm, "AudioBound"))
            {
              int n = Sets.Misc.MixerParameters.Val.LowBound;
              // Reduces LowBound to a level from 0 to 2: 0 at -48 or above, 1 from -72 to -49, and
              // 2 below -72. For example, -60 gives 1.
              sm += (n >= -48 ? 0 : n >= -72 ? 1 : 2);
            }
            else if (Scan(ss, sm, "AudioIndicator"))
            {
              sm += ItemToXml.ToXmlString(Sets.Misc.MixerParameters);
            }
            else if (Scan(ss, sm, "ForeFade"))
            {
              sm += (int)Player.LogoFadeDuration.TotalMilliseconds;
            }
            else if (Scan(ss, sm, "BackFade"))
            {
              sm += (int)Player.BackFadeDuration.TotalMilliseconds;
            }
            else if (Scan(ss, sm, "Logotip"))
            {
              sm += Player.Logo.ToInt();
            }
            else if (Scan(ss, sm, "Titling"))
            {
              sm += Player.Titling.ToInt();
            }
            else if (Scan(ss, sm, "Aux"))
            {
              sm += Player.AuxActive.ToInt();
            }
            else if (Scan(ss, sm, "Video"))
            {
              PlayItem(sm, Player.Video);
            }
            else if (Scan(ss, sm, "Sound"))
            {
              PlayItem(sm, Player.Sound);
            }
            else if (Scan(ss, sm, "Title"))
            {
              PlayItem(sm, Player.Title);
            }
            else if (Scan(ss, sm, "Pause"))
            {
              PlayItem(sm, Player.Pause);
            }
            else if (Scan(ss, sm, "TitleButton"))
            {
              // Echoes the number and a space. The state follows only if the player returns an
              // object for it.
              int n = ss.GetInt();
              sm = sm + n + ' ';
              TObj(sm, Player.GetTitleObj(n));
            }
            else if (Scan(ss, sm, "TitleObject"))
            {
              // A missing braced name sets ok false, so the rest of the query is echoed as
              // unrecognised.
              string s = ss.GetBraced();
              if (s == null)
                ok = false;
              else
                TObj(sm, Player.FindTitleName(s));
            }
            else if (Scan(ss, sm, "TitleObjectList"))
            {
              // Writes the object count, then each object's name in braces.
              int n = SLTMTitleFace.Instance.Objects.Count;
              sm += n;
              for (int i = 0; i < n; i++)
              {
                sm = sm - '{' + SLTMTitleFace.Instance.Objects[i].Name + '}';
              }
            }
            else
              ok = false;
          }  // Player.

          // Shedule ->
          else if (ss.ScanStringNoCase("Shedule."))
          {
            sm += "Shedule.";
            if (Scan(ss, sm, "GetNextErrorLine"))
            {
              bool second = ss.GetBOOL();
              int pos = ss.GetInt();
              // Replies with the flag, the start position and the result of NextError searching
              // from that position.
              sm = sm + second.ToInt() - pos -
                List.List(second).NextError(pos);
            }
            else if (Scan(ss, sm, "EditId"))
            {
              bool second = ss.GetBOOL();
              sm = sm + second.ToInt() - List.List(second).ChangeCount;
            }
            else if (Scan(ss, sm, "BlockPositions"))
            {
              bool second = ss.GetBOOL();
              string s;
              // BlockList and StateList fill the string through an out argument, and it is
              // appended after the flag.
              List.List(second).BlockList(out s);
              sm = sm + second.ToInt() - s;
            }
            else if (Scan(ss, sm, "StatePositions"))
            {
              bool second = ss.GetBOOL();
              string s;
              List.List(second).StateList(out s);
              sm = sm + second.ToInt() - s;
            }
            else if (Scan(ss, sm, "Pause"))
            {
              sm += Player.Paused.ToInt();
            }
            else if (Scan(ss, sm, "Length"))
            {
              bool second = ss.GetBOOL();
              sm = sm + second.ToInt() - List.List(second).Count;
            }
            else if (Scan(ss, sm, "EditPosition"))
            {
              // Replies with the index of the edit list and its selected position.
              sm = sm + List.EditIndex - List.ActiveEdit.Selected;
            }
            else if (Scan(ss, sm, "ActiveShedule"))
            {
              sm += List.RunIndex;
            }
            else if (Scan(ss, sm, "RunPosition"))
            {
              bool second = ss.GetBOOL();
              // The run position reported is the chosen list's Wait value.
              sm = sm + second.ToInt() - List.List(second).Wait;
            }
            else if (Scan(ss, sm, "InsertMode"))
            {
              sm += Sets.Misc.InsertMode.Val.ToInt();
            }
            else if (Scan(ss, sm, "LockRun"))
            {
              // LockRun is answered from the KeepStartLineVisible setting.
              sm += Sets.Misc.KeepStartLineVisible.Val.ToInt();
            }
            else if (Scan(ss, sm, "ItemEx"))
            {
              // ItemEx adds the state as an int, the start date and time of day, and both
              // tri-state flags as 0, 1 or 2. The item string is appended only when it is not
              // empty.
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              sm = sm + second.ToInt() - ind;
              AirItemList lst = List.List(second);
              if (ind >= 0 && ind < lst.Count)
              {
                AirItem ai = lst[ind];
                sm = sm - (int)ai.State - ai.StartTime.DateString() -
                  Timecode.MakeTime(ai.StartTime.TimeOfDay, 100) -
                  Flag(ai.Logo) - Flag(ai.Titles);
                string s = ai.ItemString();
                if (!s.IsEmpty())
                  sm -= s;
              }
            }
            else if (Scan(ss, sm, "Item"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              sm = sm + second.ToInt() - ind;
              AirItemList lst = List.List(second);
              if (ind >= 0 && ind < lst.Count)
              {
                AirItem ai = lst[ind];
                // The Item reply has the flags and the item string, with no state or start time.
                sm = sm - Flag(ai.Logo) - Flag(ai.Titles) - ai.ItemString();
              }
            }
            else if (Scan(ss, sm, "ItemXML"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              sm = sm + second.ToInt() - ind;
              AirItemList lst = List.List(second);
              if (ind >= 0 && ind < lst.Count)
              {
                AirItem ai = lst[ind];
                // The same as Item, but the item is sent as its XML string.
                sm = sm - Flag(ai.Logo) - Flag(ai.Titles) - ai.ItemXMLString();
              }
            }
            else if (Scan(ss, sm, "ItemXMLEx"))
            {
              bool second = ss.GetBOOL();
              int ind = ss.GetInt();
              sm = sm + second.ToInt() - ind;
              AirItemList lst = List.List(second);
              if (ind >= 0 && ind < lst.Count)
              {
                AirItem ai = lst[ind];
                // ItemXMLEx combines the ItemEx fields with the XML string. Its item part is
                // appended even when empty.
                sm = sm - (int)ai.State - ai.StartTime.DateString() -
                  Timecode.MakeTime(ai.StartTime.TimeOfDay, 100) -
                  Flag(ai.Logo) - Flag(ai.Titles) - ai.ItemXMLString();
              }
            }
            else
              ok = false;
          }  // Shedule.

          else
            ok = false;

          // copy all tail
          while (ss.Index < ss.Count && ss.Current >= ' ')
          {
            // Printable text left in the current query is always consumed, but it is copied only
            // when the query was not recognised.
            if (!ok)
              sm.Add(ss.Current);
            ss.Next();
          }
        }
      }

      // All answers go back in one message, addressed to the sender of the query.
      Mirror.SendAnswer(msg, sm);
    }


    // make any unprintable chacters printable
    private string Per(string s)
    {
      // Puts '@' in front of each run of control characters, so "a\r\nb" becomes "a@\r\nb".
      // Because c1 starts as ' ', a leading control character is also marked. Null in gives null
      // out.
      if (s == null) return null;

      StringBuilder sb = new StringBuilder();
      char c1 = ' ';

      foreach (char c0 in s)
      {
        if (c0 < ' ' && c1 >= ' ')
          sb.Append('@');
        sb.Append(c0);
        c1 = c0;
      }

      return sb.ToString();
    }


    /// <summary>
    /// Handles the save and restore exchange by subject. Requests for info answer with state,
    /// settings and schedules; incoming info bodies are stored with their Got flag; Restore applies
    /// what is stored; SetIdle hands off to the player sets.
    /// </summary>
    private void OnOther(SLMSMessage msg)
    {
      AirPlayerSets sets = AirPlayerSets.Instance;

      // Saves first, then sends all four strings. Both lists are then marked unchanged, so a later
      // GetInfoChanges resends a schedule only if it changes after this point.
      if (msg.Subject == getAll)
      {
        // return all info about our current sets

        // must save for now
        sets.Save();

        Mirror.SendAnswer(msg, infoState, sets.RestoreString());
        Mirror.SendAnswer(msg, infoSettings, sets.SettingsString());
        Mirror.SendAnswer(msg, infoSchedule1, List.List1.SaveString);
        Mirror.SendAnswer(msg, infoSchedule2, List.List2.SaveString);

        // as if sended
        List.List1.SaveChanged = false;
        List.List2.SaveChanged = false;
      }
      else if (msg.Subject == getChanges)
      {
        // State and settings are always sent, but each schedule is sent only when its SaveChanged
        // flag is set, and the flag is cleared once it has been sent.
        Mirror.SendAnswer(msg, infoState, sets.RestoreString());
        Mirror.SendAnswer(msg, infoSettings, sets.SettingsString());
        if (List.List1.SaveChanged)
        {
          Mirror.SendAnswer(msg, infoSchedule1, List.List1.SaveString);
          List.List1.SaveChanged = false;
        }
        if (List.List2.SaveChanged)
        {
          Mirror.SendAnswer(msg, infoSchedule2, List.List2.SaveString);
          List.List2.SaveChanged = false;
        }
      }
      else if (msg.Subject == infoState)
      {
        Log.MessTimeGet(SM.New + msg.Subject - msg.Machine + "/" + msg.Queue);
        // Keeps the body for MirrSaveRestore and marks it received. A second message with the same
        // subject replaces the first.
        MirrSaveState = msg.Body;
        GotState = true;
      }
      else if (msg.Subject == infoSettings)
      {
        Log.MessTimeGet(SM.New + msg.Subject - msg.Machine + "/" + msg.Queue);
        MirrSaveSettings = msg.Body;
        GotSettings = true;
      }
      else if (msg.Subject == infoSchedule1)
      {
        Log.MessTimeGet(SM.New + msg.Subject - msg.Machine + "/" + msg.Queue);
        MirrSaveSchedule1 = msg.Body;
        GotSchedule1 = true;
      }
      else if (msg.Subject == infoSchedule2)
      {
        Log.MessTimeGet(SM.New + msg.Subject - msg.Machine + "/" + msg.Queue);
        MirrSaveSchedule2 = msg.Body;
        GotSchedule2 = true;
      }
      else if (msg.Subject == setRestore)
      {
        // Applies the stored state, settings and both schedules without checking the Got flags,
        // then confirms to the sender with the finish subject.
        Log.MessTimeGet(SM.New + msg.Subject - msg.Machine + "/" + msg.Queue);
        MirrSaveRestore(true, true);

        // confirm
        Mirror.SendAnswer(msg, finishRestore);
      }
      else if (msg.Subject == setIdle)
      {
        Log.MessTimeGet(SM.New + msg.Subject - msg.Machine + "/" + msg.Queue);
        // The parameterless MirrSaveIdle is called here, while MirrSaveRestore passes its
        // schedules flag.
        sets.MirrSaveIdle();
      }

    }  // OnOther

    public void SendSyncQuery(string Machine)
    {
    }

    public bool ReceiveSyncAnswer(string fromM, string fromQ, string cmd)
    {
      return false;
    }

    public void SendMirrorSync(string target, DateTimeOffset time)
    {
    }

    public void ClearGot()
    {
      // Resets all four received flags, so CheckGot reports false until a new set arrives.
      GotState = GotSettings = GotSchedule1 = GotSchedule2 = false;
    }

    // check got all
    public bool CheckGot(bool settings, bool schedules) =>
      GotState && (!settings || GotSettings) &&
      (!schedules || (GotSchedule1 && GotSchedule2));

    /// <summary>
    /// Puts the player sets into the idle state, parses the stored state string, and parses the
    /// settings and both schedules only when asked. It then calls the sets' own MirrSaveRestore. It
    /// reads the stored bodies as they are, so callers use CheckGot first to know that they have
    /// arrived.
    /// </summary>
    public void MirrSaveRestore(bool settings,
      bool schedules)
    {
      AirPlayerSets sets = AirPlayerSets.Instance;
      sets.MirrSaveIdle(schedules);

      Sets.ParseRestore(MirrSaveState);
      if (settings)
        Sets.ParseSettings(MirrSaveSettings);
      if (schedules)
      {
        List.List1.Restore(MirrSaveSchedule1);
        List.List2.Restore(MirrSaveSchedule2);
      }

      sets.MirrSaveRestore();

    }

    public void SetGotQuery(string Machine, string Queue)
    {
      // The flags are cleared before the request goes out, so replies that arrive afterwards are
      // not wiped. Each reply sets its flag in OnOther.
      ClearGot();
      Mirror.Send(Machine, Queue, getAll, null, false);
    }

    /// <summary>
    /// Created when the type is first used. Init must still be called on it before any command is
    /// run.
    /// </summary>
    public static AirCommands Instance =
      new AirCommands();

  }  // AirCommands
}
