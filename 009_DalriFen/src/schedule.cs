/*
 * Draws one row of a broadcast schedule grid and turns clicks on that row into text commands for
 * the schedule engine. The grid calls Update with a row index, an AirItem and a bit mask, and only
 * the columns whose Col bits are set are redrawn, while the run marker and selection marker are
 * redrawn every time. Each Show method picks content and a background brush from the item's flags
 * and from where the row sits relative to the list's Wait row and Selected row. Click handlers
 * never change the item directly: they send a command through AirCommands carrying List.Second and
 * the row Index, and the change comes back as a later Update. Inline edits show a text box over a
 * button, and the box's LostFocus handler commits the typed value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SLOnAirIcons;
using EvveVex;
using SLTitleRunTimeInterfaces;
using SylaFen;
using Common;

namespace DalriFen { public partial class ScheduleItem: UserControl, EvveVex.GridList.IItemControl
{
  /// <summary>
  /// Settings are cached in static fields, so every row in every list shares the same settings
  /// objects.
  /// </summary>
  private static SetsGeneral Sets = Settings.Instance.General;
  private static SetsTime Time = Settings.Instance.Time;
  private AirItemList List;
  private AirItem Item;
  private AirCommands Cmd;
  private int Index;
  private bool CanInput;

  /// <summary>
  /// Set by Escape in any of the three edit boxes and cleared by the next LostFocus, which then
  /// drops the typed text instead of sending it.
  /// </summary>
  private bool Escape;
  /// <summary>
  /// The edit box currently open, if any; ShowLength, ShowCross and ShowName return early while
  /// their own box is open so a refresh does not overwrite what the user is typing.
  /// </summary>
  private  Control InEdit;

  /// <summary>
  /// Set by ShowState when a playing item is no longer reported by the player, forcing the name
  /// column to be redrawn even when the mask lacks Col.Name.
  /// </summary>
  private bool ShouldName;

  #region Colours
  /// <summary>
  /// Builds a shared, immutable brush for each colour below, so all rows reuse the same few brush
  /// objects.
  /// </summary>
  private static Brush Make(uint color) { return new SolidColorBrush(color.AsColor()).Freezed(); }

  private static readonly Brush SomeWhite = Make(0xFFE0E0E0);
  private static readonly Brush SomeGreen = Make(0xFFC0FFC0);
  private static readonly Brush SomeRed = Make(0xFFFFC0C0);
  private static readonly Brush SomeMoreRed = Make(0xFFFF8080);
  private static readonly Brush SomeYellow = Make(0xFFE0E0C0);
  private static readonly Brush SomeGrey = Make(0xFFA0A0A0);
  private static readonly Brush DirtyGreen = Make(0xFFD0E0D0);

  private static readonly Brush LightYellow = Make(0xFFFFFFC0);
  private static readonly Brush LightOrange = Make(0xFFFFFFE0);
  private static readonly Brush LightMag = Make(0xFFFFD0FF);
  private static readonly Brush LightBlue = Make(0xFFC0FFFF);
  #endregion

  /// <summary>
  /// Bit values must match the mask the grid passes to Update; Run and Sel are never tested there
  /// because those two columns are always redrawn.
  /// </summary>
  [Flags] private enum Col: int { Run = 0x1, State = 0x2, Start = 0x4, Wait = 0x8, Length = 0x10, Cross = 0x20, Logo = 0x40,
    Title = 0x80, Icon = 0x100, Name = 0x200, Sel = 0x400 }

  public ScheduleItem(AirItemList list) { List = list; InitializeComponent();
    Cmd = AirCommands.Instance; ToolTipService.SetPlacement(buttonName, PlacementMode.Bottom);
  }

  public void SetWidths(double[] widths) { wPanel.Widths = widths; }

  private static TransString
  mWhole = "#Whole file",
  mSkipBlock = "#Skip this block on timeout";

  /// <summary>
  /// Index and Item are rebound on every call, since the grid reuses one control for whichever row
  /// it is currently showing.
  /// </summary>
  public void Update(int index, Object item, int mask)
  { Visibility = Visibility.Visible; Index = index; Item = item as AirItem;
    if (this == DItem) Trace.WriteLine(SM.New + "Update" - index - mask);
    CanInput = false; var col = (Col)mask; ShowRun();

    if ((col & Col.State) != 0) ShowState(); if ((col & Col.Start) != 0) ShowStart();
    if ((col & Col.Wait) != 0) ShowWait(); if ((col & Col.Length) != 0) ShowLength();
    if ((col & Col.Cross) != 0) ShowCross(); if ((col & Col.Logo) != 0) ShowLogo();
    if ((col & Col.Title) != 0) ShowTitle(); if ((col & Col.Icon) != 0) ShowIcon();
    // ShowState runs before this test, so a ShouldName it sets is honoured in the same pass.
    if ((col & Col.Name) != 0 || ShouldName) ShowName(); ShowSel();
    CanInput = true;
  }

  private void ShowRun()
  { bool isWait = Index == List.Wait;
    // Only the row equal to List.Wait gets a colour, and only while a run is active: yellow when
    // the player is paused, lime otherwise.
    buttonCurrent.Background = !isWait ? null : !List.ActiveRun ? null
      : List.Player.Paused ? Brushes.Yellow : Brushes.Lime;
    buttonCurrent.SetImageContent(!isWait ? null : List.ActiveRun ? Icons.ArRight : Icons.ArRightGray);
    buttonCurrent.ToolTip = Index.ToString();
  }

  private void ShowState()
  { buttonState.ToolTip = Item.Errors() ? Item.ErrorText : null;
    labelCheck.Visibility = Item.IsChecked ? Visibility.Hidden : Visibility.Visible;
    // A State of None falls back to the result of the last check.
    var state = Item.State == StateEnum.None ? Item.CheckState : Item.State;
    if (state == StateEnum.Play || state == StateEnum.None)
    { TimeSpan offset, duration;

      // While the player still reports this item, the state button is swapped for a progress bar;
      // for a 60 s item at a 20 s offset the bar is set to 40 s remaining out of 60 s.
      if (List.Player.RemainsItem(Item, out offset, out duration))
      { buttonState.Visibility = Visibility.Hidden; barPlay.Visibility = Visibility.Visible;
        barPlay.RightBrush = Item.WaitDuration ? Brushes.Red : Brushes.Yellow;
        barPlay.SetDuration(duration - offset, duration); return;
      }
      else { Item.State = StateEnum.None; ShouldName = true; }
    }
    buttonState.Visibility = Visibility.Visible; barPlay.Visibility = Visibility.Hidden;

    if (Item.IsWait()) // Possible wait_xxx state if called before check
    { buttonState.SetImageContent(AirIcons.CmdIcon(Item)); // NULL - reset
      // A time wait shows a start image with lime, or yellow when paused, while it is active, and
      // a pause image on magenta when it is not.
      if (Item.Cmd == CmdEnum.WaitTime) // All the same !
        { buttonState.Background = Item.WaitActive ? (List.Player.Paused ? Brushes.Yellow : Brushes.Lime) : LightMag;
          buttonState.Content = new Image { Width = 20, Height = 20,
            Source = Item.WaitActive ? Icons.Start : Icons.PauseScript };
        }
      else { buttonState.Background = LightMag; buttonState.Content = null; }
      return;
    }

    buttonState.SetImageContent(null);

    switch (state)
    {
    case StateEnum.Loading:
    case StateEnum.GlueLoading:
      buttonState.Background = Brushes.Yellow; buttonState.Content = "LOAD"; break;
    case StateEnum.Ready:
    case StateEnum.GlueReady:
      buttonState.Background = Brushes.Green; buttonState.Content = "READY"; break;
    case StateEnum.Error: // On REG nothing to do
      // RPM errors on rows already passed (above the Wait row) are greyed without text instead of
      // flagged red.
      if (Item.Cmd == CmdEnum.RPM && Index < List.Wait)
        { buttonState.Background = SomeGrey ; buttonState.Content = null; }
      else { buttonState.Background = Brushes.Red; buttonState.Content = "ERROR"; }
      break;
    case StateEnum.Invalid: buttonState.Background = SomeGrey ; buttonState.Content = "INVAL"; break;
    case StateEnum.Warning: buttonState.Background = Brushes.Yellow; buttonState.Content = "WARN"; break;
    case StateEnum.Sealed:
    case StateEnum.GlueSealed: buttonState.Background = Brushes.Green; buttonState.Content = null; break;
    // An item with no other state is only highlighted when it is the current Wait row: red during
    // a run, grey otherwise.
    default: buttonState.Background = Index == List.Wait ? (List.ActiveRun ? SomeRed : SomeGrey) : null;
      buttonState.Content = null; break;
    }
  }

  private void ShowStart()
  { buttonStart.Content = Item.StrStart();
    buttonStart.ToolTip = SetsTime.DateTimeString(Item.StartTime);
    // Tests run in order: time waits are white, passed rows grey, then a non-wait, non-summary
    // item whose LateTime is below minus LateHighliteLimit turns strong red (limit 5, LateTime -8
    // qualifies), rows below the Wait row stay plain, and the Wait row itself is red when running,
    // else grey.
    buttonStart.Background = Item.Cmd == CmdEnum.WaitTime ? Brushes.White
      : Index < List.Wait ? SomeGrey : !Item.IsWait() && !Item.IsSummary()
      && Item.LateTime < -Time.LateHighliteLimit.Val ? SomeMoreRed
      : Index > List.Wait ? null : List.ActiveRun ? SomeRed : SomeGrey;
  }

  private void ShowWait()
  { buttonNext.Background = !Item.CheckDuration() ? null : Item.WaitDuration
      ? LightMag : LightBlue;
    buttonNext.SetImageContent(!Item.CheckDuration() || Item.WaitDuration ? null : Icons.Next);
  }

  private void ShowLength()
  { if (InEdit == textLength) return; textLength.Visibility = Visibility.Hidden;
    buttonLength.Content = Item.WaitLate() ? Item.StrWaitLate() : Item.StrDuration();
    // The two border marks appear only when the item has in/out points set, showing that only part
    // of the file plays.
    var vis = Item.InOutSetted ? Visibility.Visible : Visibility.Hidden;
    borderL.Visibility = vis; borderR.Visibility = vis;
    buttonLength.Background = Item.Late() || Item.WaitLate () ? Brushes.Red
      : Item.EditInOut() ? Brushes.White : Item.EditDuration() ? LightYellow : null;
    // The tooltip appears only for in/out-editable items: the whole-file text when no points are
    // set, otherwise the In - Out range.
    buttonLength.Trans().ToolTip = ! Item.EditInOut() ? null
      : ! Item.InOutSetted ? mWhole : TSM.New + Item.In.MakeTime() + " - " + Item.Out.MakeTime();
  }

  /// <summary>
  /// True for the selected row while the list is in edit mode; several columns paint it green.
  /// </summary>
  private bool Green() { return Index == List.Selected && List.ActiveEdit; }

  private void ShowCross()
  { if (InEdit == textCross) return; textCross.Visibility = Visibility.Hidden;
    buttonCross.SetImageContent(Item.SkipBlock ? Icons.SkipBlock : null);
    // A skip-block item shows only its icon, a glued item shows ^, anything else shows its fade
    // time.
    buttonCross.Content = Item.SkipBlock ? null : Item.Glued ? "^" : Item.StrFade();
    buttonCross.Trans().ToolTip = Item.SkipBlock ? mSkipBlock : null;
    buttonCross.Background = Item.CheckFade() ? LightMag : Item.EditFade() ? LightYellow
      : Green() ? SomeGreen : null;
  }

  private void ShowLogo()
  { buttonLogo.SetImageContent(Item.IsWait () || Item.IsSummary() ? null : AirIcons.LogoIcon(Item));
    buttonLogo.Background = Item.CheckLogo() ? LightMag : Green() ? SomeGreen : null;
  }

  private void ShowTitle()
  { buttonTitle.SetImageContent(Item.IsWait () || Item.IsSummary() ? null : AirIcons.TitlesIcon(Item));
    buttonTitle.Background = Item.CheckTitles() ? LightMag : Green() ? SomeGreen : null;
  }

  private void ShowIcon()
  { buttonIcon.SetImageContent(Item.IsWait() ? null : Item.IsBack() && Item.File != null ? Item.File.FileIcon(false)
      : AirIcons.CmdIcon(Item));
    buttonIcon.Background = Green() ? SomeGreen : null;
  }

  private void ShowName()
  { if (InEdit == textName) return; textName.Visibility = Visibility.Hidden;
    var sum = Index < List.Wait;
    var rpm = Settings.Instance.RPM;
    // The last row of the list is always drawn as a row of stars instead of an item name.
    buttonName.Content = null; buttonName.Content = Index == List.Count-1 ? "* * * * *"
       : Item.IsSummary() ? Item.StrLate() : Item.Cmd == CmdEnum.PauseAllFinish ?
       Item.StrWaitAllDecrease() : Item.Name3();
    buttonName.ToolTip = ExTooltip.Make(Item.ExFileHint());
    // Editable rows are yellow; a summary running late past the limit is grey above the Wait row
    // and red at or below it; script repeats and RPM repeats are red only when their highlight
    // settings are on.
    buttonName.Background = Item.EditName() || Item.EditPause() ? LightYellow
      : Item.IsSummary() && Item.LateTime < -Time.LateHighliteLimit.Val
        ? sum ? SomeGrey : Brushes.Red : Item.ScriptRepeat && rpm.RepeatHighlight.Val ? Brushes.Red
      : Item.RpmRepeat && rpm.PlayedHighlight.Val ? SomeMoreRed : Green() ? SomeGreen : null;
    ShouldName = false;
  }

  private void ShowSel()
  { buttonSelection.SetImageContent(List.ActiveEdit && Index == List.Selected ? (List.InsertMode
      ? Icons.Insert : Icons.Replace) : null);
    buttonSelection.ToolTip = Index.ToString();
    buttonSelection.Background = Green() ? SomeGreen : null;
  }

  private void buttonCurrent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
  { if (! List.ActiveRun && Sets.SwitchDoubleClick.Val) Cmd.Command("ScheduleDblClick",
      SM.New + "Shedule.SetRunShedule" - List.Second.ToInt(), true, true);
    Cmd.Command("ScheduleDblClick", SM.New + "Shedule.SetRunPosition"-List.Second.ToInt()-Index, true, true);
    // If the run is active and waiting on a time, the pause is also released when
    // UnpauseOnWaitTime is on.
    if (List.ActiveRun && List.WaitingTime() && Sets.UnpauseOnWaitTime.Val) Cmd.Command("ScheduleDblClick",
      "Shedule.SetPause 0", true, true);
  }

  private void buttonSelection_Click(object sender, RoutedEventArgs e)
  { Cmd.Command("ScheduleClick", SM.New + "Shedule.SetEditPosition"-List.Second.ToInt()-Index,true,true);
  }

  /// <summary>
  /// Manual waits always send 1 and follow waits 0; a time wait sends the inverse of its current
  /// active flag; other commands ignore the click.
  /// </summary>
  private void buttonState_Click(object sender, RoutedEventArgs e)
  { bool v; switch (Item.Cmd)
    { case CmdEnum.WaitManual: v = true; break;
      case CmdEnum.WaitFollow: v = false; break;
      case CmdEnum.WaitTime: v = ! Item.WaitActive; break;
      default: return;
    }
    Cmd.Command("ScheduleClick", SM.New + "Shedule.SetItemWaitType" - List.Second.ToInt() - Index - v.ToInt(),true,true);
  }

  private void buttonStart_Click(object sender, RoutedEventArgs e)
  { if (Item.Cmd != CmdEnum.WaitTime) return;
    // List and row are captured before the modal time editor opens, so the command targets the row
    // that was clicked even if Update rebinds this control meanwhile.
    var second = List.Second.ToInt(); var index = Index;
    var start = Item.StartTime.TimeOfDay;
    if (! TimeEdit.Edit(buttonStart, ref start)) return;

    // The new start is sent as milliseconds since midnight, so 10:30 goes out as 37800000.
    Cmd.Command("ScheduleClick", SM.New + "Shedule.SetItemWaitStart"-second-index-(int)start.TotalMilliseconds,true,true);
  }

  private void buttonNext_Click(object sender, RoutedEventArgs e)
  { if (! Item.CheckDuration()) return;
    // The old flag is kept because both the command and the pause-all follow-up depend on which
    // way it is toggled.
    var v = Item.WaitDuration;
    Cmd.Command("SheduleClick", SM.New + "Shedule.SetItemWaitDuration"-List.Second.ToInt()-Index- (!v).ToInt(),true,true);
    if (! Sets.AddWaitAll.Val) return;
    // When the flag was set, a pauseAllFinish item is added at this row and the edit cursor moved
    // to it; otherwise the first pauseAllFinish from the row above downward is deleted and the
    // cursor moved to its place.
    if (v) { Cmd.Command("SheduleClick", SM.New + "Shedule.AddItem"-List.Second.ToInt()-Index - "1 0 0 pauseAllFinish", true,true);
      Cmd.Command("SheduleClick", SM.New + "Shedule.SetEditPosition"-List.Second.ToInt()-Index,true,true);
    }
    else { for (int i = Index-1; i < List.Count; i++)
        if (List[i].Cmd == CmdEnum.PauseAllFinish)
        { Cmd.Command("SheduleClick", SM.New + "Shedule.DeleteItem"-List.Second.ToInt()-i, true,true);
          Cmd.Command("SheduleClick", SM.New + "Shedule.SetEditPosition"-List.Second.ToInt()-i, true,true); break;
    } }
  }

  private void buttonLength_Click(object sender, RoutedEventArgs e)
  { if (Item.EditDuration())
    { InEdit = textLength; textLength.Text = Item.Duration.MakeTime(); textLength.Visibility = Visibility.Visible;
      textLength.Focus(); textLength.SelectAll();
    }
    else { if (Item.File == null) return;

      // Block files open their own editor instead of the trim editor, even when in/out editing is
      // allowed.
      if (Item.File.Ext == ".slblock") { DrateBex.SLBlockEditor.Run(Item.File.File); return; }

      if (! Item.EditInOut()) return;

      if (! TrimEditorHelper.Confirm()) return;
      // A negative start tells the trim editor to run without schedule time, used when
      // ScheduleTimeTrimEditor is off.
      var startTime = Sets.ScheduleTimeTrimEditor.Val ? Item.StartTime.TimeOfDay.TotalSeconds : -1;
      var second = List.Second.ToInt();
      var index = Index;
      var tr = new SLTrimEditor { MarkIn = Item.In.TotalSeconds, MarkOut = Item.Out.TotalSeconds,
        Position = Item.In.TotalSeconds, Start = startTime,
      };
      if (! TrimEditorHelper.ShowWithPosition(tr, Item.File.File)) return;

      // Marks go out in whole milliseconds (12.5 s becomes 12500) followed by a readable (in, out)
      // text.
      Cmd.Command("SheduleEdit", SM.New + "Shedule.SetItemInOut"-second-index
        -(int)(tr.MarkIn*1000) - (int)(tr.MarkOut*1000)-"("+
        TimeSpan.FromSeconds(tr.MarkIn).MakeTime(100)+", "+TimeSpan.FromSeconds(tr.MarkOut).MakeTime(100)+")",true, true);
    }
  }

  private void textLength_LostFocus(object sender, RoutedEventArgs e)
  { if (InEdit == textLength) InEdit = null;
    textLength.Visibility = Visibility.Hidden;
    if (Escape) { Escape = false; return; }
    TimeSpan length = textLength.Text.ScanTime();
    // The button shows the new length at once, before the command's own refresh arrives.
    buttonLength.Content = length.MakeTime();
    Cmd.Command("SheduleEdit", SM.New + "Shedule.SetItemDuration"-List.Second.ToInt()-Index-(int)length.TotalMilliseconds-
      "("+length.MakeTime(100)+")", true, true);
  }

  /// <summary>
  /// Both keys hide the box and are marked handled; only Escape also raises the flag that makes
  /// LostFocus discard the text.
  /// </summary>
  private void textLength_PreviewKeyDown(object sender, KeyEventArgs e)
  { if (e.Key == Key.Escape) { e.Handled = true; Escape = true; textLength.Visibility = Visibility.Hidden; }
    else if (e.Key == Key.Return) { e.Handled = true; textLength.Visibility = Visibility.Hidden; }
  }

  private void buttonCross_Click(object sender, RoutedEventArgs e)
  { if (Item.EditFade())
    { InEdit = textCross; textCross.Text = Item.StrFade(); textCross.Visibility = Visibility.Visible;
      textCross.Focus(); textCross.SelectAll();
    }
    else { if (! Item.CheckFade()) return;
      Cmd.Command("SheduleClick", SM.New + "Shedule.SetItemSkipBlock"-List.Second.ToInt()-Index-(!Item.SkipBlock).ToInt(),
        true, true);
    }
  }

  private void textCross_LostFocus(object sender, RoutedEventArgs e)
  { if (InEdit == textCross) InEdit = null;
    textCross.Visibility = Visibility.Hidden;
    if (Escape) { Escape = false; return; }
    // The second limit passed to ScanFade is 30 for time waits and 9 for all other items.
    TimeSpan cross = textCross.Text.ScanFade(0, Item.Cmd == CmdEnum.WaitTime ? 30 : 9);
    buttonCross.Content = cross.MakeFade();
    Cmd.Command("SheduleEdit", SM.New + "Shedule.SetItemFade"-List.Second.ToInt()-Index-(int)cross.TotalMilliseconds-
      "("+cross.MakeFade(100)+")",true,true);
  }

  private void textCross_PreviewKeyDown(object sender, KeyEventArgs e)
  { if (e.Key == Key.Escape) { e.Handled = true; Escape = true; textCross.Visibility = Visibility.Hidden; }
    else if (e.Key == Key.Return) { e.Handled = true; textCross.Visibility = Visibility.Hidden; }
  }

  private void buttonLogo_Click(object sender, RoutedEventArgs e)
  { if (! List.Player.DeclBack) return; if (! Item.CheckLogo()) return;
    int v = Item.Logo == true ? 1 : Item.Logo == false ? 0 : 2;
    Cmd.Command("SheduleClick", SM.New + "Shedule.SetItemLogo"-List.Second.ToInt()-Index-v,true,true);
  }

  private void buttonTitle_Click(object sender, RoutedEventArgs e)
  { if (! List.Player.DeclBack) return; if (! Item.CheckTitles()) return;
    int v = Item.Titles == true ? 1 : Item.Titles == false ? 0 : 2;
    Cmd.Command("SheduleClick", SM.New + "Shedule.SetItemTitle"-List.Second.ToInt()-Index-v,true,true);
  }

  private void buttonIcon_Click(object sender, RoutedEventArgs e)
  { Cmd.Command("SheduleClick", SM.New + "Shedule.SetEditPosition"-List.Second.ToInt()-Index,true,true);
  }

  private void buttonName_Click(object sender, RoutedEventArgs e)
  { if (Index == List.Selected) // Even if that line is selelected. Then just edit
    { if (Item.EditName()) { InEdit = textName; textName.Text = Item.IsShout() ? Item.Text : Item.Title;
        textName.Visibility = Visibility.Visible; textName.Focus(); textName.SelectAll(); return;
      }
      if (Item.EditPause()) { InEdit = textName; textName.Text = Item.StrWaitAllDecrease();
        textName.Visibility = Visibility.Visible; textName.Focus(); textName.SelectAll(); return;
      }
    }
    // Any other click on the name, including one on an unselected row, just moves the edit cursor
    // to this row.
    Cmd.Command("SheduleClick", SM.New + "Shedule.SetEditPosition"-List.Second.ToInt()-Index,true,true);
  }

  private void textName_LostFocus(object sender, RoutedEventArgs e)
  { if (InEdit == textName) InEdit = null;
    textName.Visibility = Visibility.Hidden;
    if (Escape) { Escape = false; return; }
    // The choice between pause text and a plain name follows EditPause at commit time, matching
    // how buttonName_Click opened the box.
    if (Item.EditPause())
    { TimeSpan length = textName.Text.ScanTime().Maxv(TimeSpan.Zero);
      buttonName.Content = length.MakeTime();
      Cmd.Command("SheduleEdit", SM.New + "Shedule.SetItemWaitDecrease"-List.Second.ToInt()-Index-(int)length.TotalMilliseconds-
        "("+length.MakeTime(100)+")", true, true);
    }
    else Cmd.Command("SheduleEdit", SM.New + "Shedule.SetItemName" - List.Second.ToInt() - Index - textName.Text, true, true);
  }

  private void textName_PreviewKeyDown(object sender, KeyEventArgs e)
  { if (e.Key == Key.Escape) { e.Handled = true; Escape = true; textName.Visibility = Visibility.Hidden; }
    else if (e.Key == Key.Return) { e.Handled = true; textName.Visibility = Visibility.Hidden; }
  }

  private static ScheduleItem DItem;
}
}
