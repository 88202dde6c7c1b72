/*
 * Implements the schedule tab as a WPF user control: it binds two schedule list views to the list
 * manager's two lists and turns its buttons into actions. Button handlers either send text
 * commands through the command singleton, passing the routed event along, or call list-manager
 * methods directly, often feeding them quick-command presets from the global settings. The list
 * manager keeps a back-reference to this control. The Show methods refresh button highlighting and
 * list markings from settings and player state. They rely on the singleton references captured in
 * the constructor, so they work only after it has run.
 */
using System;
using Common;
using EvveVex;
using DrateBex;
using SylaFen;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;

// Базовый блок вещания

namespace DalriFen
{
    public partial class MainPartSchedules : UserControl
    {

   //-------------------------
   // ССЫЛКИ НА ОБЪЕКТЫ

     private AirPlayer       Player;          // Проигрыватель
     /// <summary>
     /// These references, like Player above, are filled once in the constructor from singleton
     /// instances and are never reassigned in this class.
     /// </summary>
     private AirListManager  ListMan;         // Управление списками
     private AirCommands     Cmd;             // Управление командами
     private Settings        Sets;            // Глобальные настройки
     private SetsDefParams   Defs;            // Быстрые команды



   //-------------------------        
   // инициализация окна расписаний

    public MainPartSchedules()
    {
      InitializeComponent();

     // 1) закладка подключается к синглтонам

      Sets                  = Settings        .Instance;
      // Defs is read through Sets, so it must be taken after Sets is assigned.
      Defs                  = Sets.DefParams;
      ListMan               = AirListManager  .Instance;
      Player                = AirPlayer       .Instance;
      Cmd                   = AirCommands     .Instance;

      // Registers this control with the list manager so that the manager can reach the control
      // later.
      ListMan.Part          = this;

     // 2) Списки расписаний подключаются к спискам

      scheduleList0         .SetList(ListMan.List1);
      scheduleList1         .SetList(ListMan.List2);

     // 3) начальное состояние

      ShowInsRepLock();

      // Both refreshes go through the list views, which were attached above.
      ShowRun    ();
      ShowEdit   ();
    }



   //-------------------------
   // разрешение разрезания

    public void EnableSplit(bool on)
    {
      // Called from outside this class to gate the split button on the current state.
      buttonSplit.IsEnabled = on;
    }



   //-------------------------
   // разрешение замены

    public void EnableReplace(bool on)
    {
      buttonReplaceDelete.IsEnabled = on;
    }



  //-------------------------
  // подробное состояние плеера

    public void ShowState()
    {
      // Forwards to both list views, so either schedule can show player detail no matter which one
      // is running.
      scheduleList0       .ShowState();
      scheduleList1       .ShowState();
    }



  //-------------------------
  // состояние режимов

    public void ShowInsRepLock()
    {
      // Each toggle button's alternate highlight mirrors a settings flag, so a change made by
      // command and not by a click still shows after this is called.
      Rich.SetIsAltChecked(buttonKeepStartLine, Sets.Misc .KeepStartLineVisible .Val);
      Rich.SetIsAltChecked(buttonInsert,        Sets.Misc .InsertMode           .Val);
      // Insert and replace read the same flag with opposite sense, so exactly one of the two is
      // highlighted at any time.
      Rich.SetIsAltChecked(buttonReplace,      !Sets.Misc .InsertMode           .Val);
    }



  //-------------------------
  // разметка активного расписания

    public void ShowRun    ()
    {
      scheduleList0   .ShowRun();
      scheduleList1   .ShowRun();
    }



  //-------------------------
  // разметка редактируемого расписания

    public void ShowEdit   ()
    {
      scheduleList0   .ShowEdit();
      scheduleList1   .ShowEdit();
    }



  //-------------------------
  // разметка плеера

    public void ShowPlayer()
    {
      // Start stays highlighted while playing, and also while paused if time remains in the
      // schedule. It goes dark only when paused with nothing left.
      Rich.SetIsAltChecked(buttonStart, !Player.Paused ||  (Player.RemainsAll() > TimeSpan.Zero));
      // The pause button is animated when playback is running on the last line.
      BlinkAnimation.Set  (buttonPause,  (!Player.Paused && Player.LastLine), Player.Paused);
      // Break lights only when video is playing, in/out editing is active and the clip is not
      // glued.
      Rich.SetIsAltChecked(buttonBreak,  (Player.Video.Play()  && Player.Video.EditInOut() && !Player.Video.Glued));

      // Ends the player refresh by re-marking the current line in the schedule that is running.
      ListMan.ActiveRun.MarkCurrent();
  }



  //--------------------------
  //  команда СТАРТ/СТОП пленки или расписания

    private void buttonStart_Click(object sender, RoutedEventArgs e)
    {
      // A keyboard gesture starts playback only if the Enter hotkey is enabled. A plain click is
      // ignored when double-click start is configured, so that only the double-click handler below
      // fires and a single stray click does nothing.
      if (e.OriginalSource == KeyGestureList.Source)  { if (!Sets.General .EnableEnterHotkey.Val)  return; }
      else                                            { if ( Sets.General .UseDoubleClickForStart.Val)  return; }

      Cmd.ButtonCmd(e, "Shedule.Start");
    }

    private void buttonStart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Mirrors the click handler: double-click starts playback only when that mode is on, so at
      // most one of the two paths sends the command.
      if (!Sets.General .UseDoubleClickForStart.Val)  return;

      Cmd.ButtonCmd(e, "Shedule.Start");
    }



  //--------------------------
  // установка режима ПАУЗА

    private void buttonPause_Click(object sender, RoutedEventArgs e)
    {
      // The argument comes from the negated current pause flag, so each click asks for the
      // opposite of the present state.
      Cmd.ButtonCmd( e, SM.New + "Shedule.SetPause" - (!Player.Paused).ToInt());
    }



  //-------------------------
  // командга ВВОД/ВЫВОД

    private void buttonBreak_Click(object sender, RoutedEventArgs e)
    {
      // In/out handling is left to the list manager, which gets the event as well.
      ListMan.CmdBreakVideo(e);
    }



  //-------------------------
  // выбор расписания

    private void buttonSwitch_Click(object sender, RoutedEventArgs e)
    {      
      // Requests the other schedule: with RunIndex 0 the argument is 1, and with RunIndex 1 it is
      // 0.
      Cmd.ButtonCmd( e, SM.New + "Shedule.SetRunShedule" - (1 - ListMan.RunIndex));
   }



  //--------------------------
  // фиксация стартовой строки

    private void buttonKeepStartLine_Click(object sender, RoutedEventArgs e)
    {
      // Like pause, this sends the inverse of the current keep-start-line setting, making the
      // button a toggle. Its highlight is refreshed by ShowInsRepLock.
      Cmd.ButtonCmd( e, SM.New + "Shedule.SetLockRun" - (!Sets.Misc .KeepStartLineVisible .Val).ToInt());
   }



  //-------------------------
  // тип вставки

    private void buttonInsert_Click(object sender, RoutedEventArgs e)
    {      
      // Insert and replace send fixed values rather than toggling, so pressing the active one
      // again changes nothing.
      Cmd.ButtonCmd( e, "Shedule.SetInsertMode 1");
    }



  //-------------------------
  // тип замены

    private void buttonReplace_Click(object sender, RoutedEventArgs e)
    {
      Cmd.ButtonCmd( e, "Shedule.SetInsertMode 0");
    }



  //-------------------------
  // удаление элемента

    private void buttonDelete_Click(object sender, RoutedEventArgs e)
    {
      // Deletion targets the schedule being edited, by its index, together with that list's
      // current selection.
      Cmd.ButtonCmd( e, SM.New + "Shedule.DeleteItem" - ListMan.EditIndex - ListMan.ActiveEdit.Selected);
    }



  //-------------------------
  // разрезание файла

    private void buttonSplit_Click(object sender, RoutedEventArgs e)
    {
      ListMan.CmdSplitItem(e);
    }



  //-------------------------
  // команда WAIT

    private void buttonItemWaitOperator_Click(object sender, RoutedEventArgs e)
    {
      ListMan.SetWaitManual();
    }



  //-------------------------
  // команда WAIT

    private void buttonItemWaitTime_Click(object sender, RoutedEventArgs e)
    {
      // The wait time passed is the Cross value of the WaitTime preset.
      ListMan.SetWaitTime(Defs.WaitTime.Cross.Val);
    }



  //-------------------------
  // команда FOLLOW

    private void buttonItemWaitFollow_Click(object sender, RoutedEventArgs e)
    {
      ListMan.SetWaitFollow();
    }



  //-------------------------
  // команда WAIT VIDEO1-6

    private void SetVideo(int num, SetsCmdParams def)
    {
      // Forwards one numbered preset to the list manager. Unlike SetDefault, it also passes the
      // preset's title string.
      ListMan.SetVideoThrough(
        num, 
        def.Duration.Val, 
        def.Cross   .Val, 
        def.Logo    .Val, 
        def.Titles  .Val, 
        def.Title   .Str);
    }



    /// <summary>
    /// Each of the six video buttons pairs its number with the preset of the same number.
    /// </summary>
    private void buttonItemVideo1_Click(object sender, RoutedEventArgs e)
    {
      SetVideo(1, Defs.Video1);
    }



    private void buttonItemVideo2_Click(object sender, RoutedEventArgs e)
    {
      SetVideo(2, Defs.Video2);
    }



    private void buttonItemVideo3_Click(object sender, RoutedEventArgs e)
    {
      SetVideo(3, Defs.Video3);
    }



    private void buttonItemVideo4_Click(object sender, RoutedEventArgs e)
    {
      SetVideo(4, Defs.Video4);
    }



    private void buttonItemVideo5_Click(object sender, RoutedEventArgs e)
    {
      SetVideo(5, Defs.Video5);
    }



    private void buttonItemVideo6_Click(object sender, RoutedEventArgs e)
    {
      SetVideo(6, Defs.Video6);
    }



  //-------------------------
  // команда DEFAULT1-2

    private void SetDefault(int num, SetsCmdParams def)
    {
      // Takes the same numeric preset fields as SetVideo but no title string.
      ListMan.SetVideoDefault(
        num,
        def.Duration.Val,
        def.Cross.Val,
        def.Logo.Val,
        def.Titles.Val);
    }



    private void buttonItemDefault1_Click(object sender, RoutedEventArgs e)
    {
      SetDefault(1, Defs.Default1);
    }



    private void buttonItemDefault2_Click(object sender, RoutedEventArgs e)
    {
      SetDefault(2, Defs.Default2);
    }



  //-------------------------
  // команда AUXON

    private void SetAuxOn(SetsCmdParams def)
    {
      // Aux on, aux off and pause each pass only duration, logo and titles from their presets.
      ListMan.SetAuxOn(
        def.Duration.Val, 
        def.Logo    .Val, 
        def.Titles  .Val);
    }



    private void buttonItemAuxOn_Click (object sender, RoutedEventArgs e)
    {
      SetAuxOn(Defs.AuxOn);
    }



  //-------------------------
  // команда AUXOFF

    private void SetAuxOff(SetsCmdParams def)
    {
      ListMan.SetAuxOff(
        def.Duration.Val,
        def.Logo.Val,
        def.Titles.Val);
    }



    private void buttonItemAuxOff_Click(object sender, RoutedEventArgs e)
    {
      SetAuxOff(Defs.AuxOff);
    }



  //-------------------------
  // команда CONTWAIT

    private void SetPause(SetsCmdParams def)
    {
      ListMan.SetPause(
        def.Duration.Val,
        def.Logo.Val,
        def.Titles.Val);
    }



    private void buttonItemPause_Click(object sender, RoutedEventArgs e)
    {
      SetPause(Defs.Pause);
    }





  //-------------------------
  // команда CONTWAIT

    private void buttonItemWaitAll_Click(object sender, RoutedEventArgs e)
    {
      // Unlike buttonItemPause_Click, this uses no preset values.
      ListMan.SetPauseAllFinish();
    }



  //-------------------------
  // команда REPEAT

    private void buttonItemRepeatBlock_Click(object sender, RoutedEventArgs e)
    {
      ListMan.SetRepBlock();
    }



  //-------------------------
  // команда REPEATSCRIPT

    private void buttonItemRepeatScript_Click(object sender, RoutedEventArgs e)
    {
      ListMan.SetRepScript();
    }



  //-------------------------
  // команда SWITCHSHEDULE

    private void buttonItemSwitch_Click(object sender, RoutedEventArgs e)
    {
      ListMan.SetSwitchShedule();
    }

  
  
  //-------------------------
  // замена выделенных файлов

    private void buttonReplaceDelete_Click(object sender, RoutedEventArgs e)
    {
      // The list manager handles replacing the selected files and receives the event.
      ListMan.CmdChangeFile(e);
    }
  
  
  
  //-------------------------
  // Вставка комментария в расписание

    private void buttonItemComment_Click(object sender, RoutedEventArgs e)
    {
      ListMan.SetComment();
    }
  
  
  
  //------------------------
  // Очистка заданного расписания

    private void buttonClearSchedule_Click(object sender, RoutedEventArgs e)
    {
      // Clearing, deleting above or below, time shifting and saving are all handed to list-manager
      // methods that take the event.
      ListMan.CmdEraseList(e);
    }  
  
  
  
  //-------------------------
  // удаление выше и удаление ниже

    private void buttonDeleteAbove_Click(object sender, RoutedEventArgs e)
    {
      ListMan.CmdDeleteAbove(e);
    }



    private void buttonDeleteBelow_Click(object sender, RoutedEventArgs e)
    {
      ListMan.CmdDeleteBelow(e);
    }



  //-------------------------
  // обновление ареального расписания

    private void buttonRefresh_Click(object sender, RoutedEventArgs e)
    {
      // Sends a fixed state-check command rather than refreshing the lists locally.
      Cmd.ButtonCmd( e, "Shedule.CheckState");
    }



  //-------------------------
  // сдвиг времени

    private void buttonTimeShift_Click(object sender, RoutedEventArgs e)
    {
      ListMan.CmdTimeShift(e);
    }



  //-------------------------
  // сохранение расписания
    
    private void buttonSave_Click(object sender, RoutedEventArgs e)
    {
      ListMan.CmdSaveList(e);
    }



  //-------------------------
  // присваивание стартового времени

    private void buttonCopyStart_Click(object sender, RoutedEventArgs e)
    {
      // Copying the start time and copying the duration both act directly on the list manager,
      // with no event or arguments.
      ListMan.CopyStart();
    }



  //-------------------------
  // присваивание длительности

    private void buttonCopyDuration_Click(object sender, RoutedEventArgs e)
    {
      ListMan.CopyDuration();
    }

  }

}
