/*
 * Keeps two schedule lists, List1 and List2, and tracks which one is playing (ActiveRun/RunIndex)
 * and which one is being edited (ActiveEdit/EditIndex), so that a single object can serve both.
 * Playback steps go to ActiveRun, editing steps go to ActiveEdit, and upkeep such as checks and
 * clears goes to both lists. Loading, inserting, deleting, splitting and replacing are not done on
 * the lists directly. They are sent as command strings through AirCommands, carrying the list
 * index and row, and the matching Do* methods take those same values. Part must be assigned before
 * Init or any method that updates the UI. The static Played and Repeated lists gather clip names
 * from both lists for the RPM repeat warning.
 */
using Common;
using EvveVex;
using DrateBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DalriFen
{
    public class AirListManager
    {
        /// <summary>
        /// Created eagerly when the class is first used. The constructor only wires the lists and
        /// never touches Part, so the UI section can be attached later.
        /// </summary>
        public static AirListManager Instance=new AirListManager();
        /// <summary>
        /// Not set by this class. List_SelItemChanged, EnableReplace, ShowState, ShowInsRepLock,
        /// SetActiveRun and SetActiveEdit all dereference it, so it must be assigned before any of
        /// them run.
        /// </summary>
        public MainPartSchedules Part;
        public AirItemList List1;                           //Основной список [0]
        public AirItemList List2;                           //Дополнительный список видеосюжетов [1]
        /// <summary>
        /// Always refers to List1 or List2. SetActiveRun keeps it in step with RunIndex (0 for
        /// List1, 1 for List2).
        /// </summary>
        public AirItemList ActiveRun;                       //Текущий активный список
        /// <summary>
        /// Always refers to List1 or List2. SetActiveEdit keeps it in step with EditIndex, and most
        /// edit commands and Cmd* handlers act on it.
        /// </summary>
        public AirItemList ActiveEdit;                      //Текущий редактируемый список
        public int RunIndex;                                //Индекс активного списка [0] или [1]
        public int EditIndex;                               //Индекс редактируемого списка
        /// <summary>
        /// Cursor used by CheckPeriodical: the row to check next in the list chosen by
        /// PeriodicalList. It moves forward one row per successful call.
        /// </summary>
        int PeriodicalIndex=0;                              //Индекс проверки периодического блоков/скрипта
        int PeriodicalList=0;                               //Какой список 0 или 1 проверяем
        /// <summary>
        /// Tick count in milliseconds. The int subtraction in CheckRegular still gives the right
        /// elapsed time when Environment.TickCount wraps past int.MaxValue.
        /// </summary>
        int CheckErrorsTime=0;                              //Время последней проверки LostCamera, BadFormat, LowSpeed
        /// <summary>
        /// Kept between CmdTimeShift calls and passed by ref, so the dialog opens with the last
        /// shift and sign that were entered.
        /// </summary>
        TimeSpan TimeShiftValue= TimeSpan.Zero;
        bool TimeShiftSign;
        /// <summary>
        /// Last selection reported by the file manager. A Replace in CmdChangeFile does nothing
        /// while this is null.
        /// </summary>
        SelectionInfo FileManSelected;
        /// <summary>
        /// Null when the selected list row cannot be replaced. EnableReplace and CmdChangeFile both
        /// depend on that null check.
        /// </summary>
        SelectionInfo ListSelected;
        /// <summary>
        /// Shared by both lists. AddRpmRepeat fills it, CheckRpmRepeat clears it before refilling,
        /// and MessRpmRepeat reads it. MessRpmRepeat never clears it, so the names stay until the
        /// next pass that finds warnings.
        /// </summary>
        static List<string> Played=new List<string>();         //Сюжеты, которые были воспроизведены до этого
        static List<string> Repeated=new List<string>();       //Сюжеты, которые повторились
        static TransString mRepeat= "#Multiple occurence of PostPlay clips is schedule";
        static TransString mPlayed= "#PostPlay clips were played before";
        static TransString mClear= "#Are you sure you want to clear schedule?";
        static TransString mReplace= "#Are you sure you want to replace schedule?";
        static TransString mDelAbove= "#Delete items above selected line?";
        static TransString mDelBelow= "#Delete items below selected line?";
        /// <summary>
        /// Shown by CmdSaveList only when saving as .air while the edit list reports attributes.
        /// </summary>
        static TransString mLost = "#When saving in other format then \".airx\" some information is lost\nSave anyway?";
        static TransString mEmpty= "#Save empty schedule?";
        static TransString mLoadAnyway= "#Load schedule anyway?";
        static TransString mAtt= "#Attention";
        Settings Sets;
        AirPlayer Player;
        AirCommands Cmd;
        /// <summary>
        /// Both lists start with List2 as the run list and the edit list (index 1). Init keeps that
        /// choice because it calls SetActiveRun(true) and SetActiveEdit(true).
        /// </summary>
        public AirListManager()
        {
            List1=new AirItemList(){Second=false};
            List2=new AirItemList(){Second=true};
            Sets=Settings.Instance;
            Player = AirPlayer.Instance;
            Cmd = AirCommands.Instance;

            // One handler serves both lists, so a selection change in either list updates the
            // split and replace state.
            List1.SelItemChanged+=List_SelItemChanged;
            List2.SelItemChanged+=List_SelItemChanged;
            ActiveRun=List2;
            ActiveEdit=List2;
            RunIndex=1;
            EditIndex=1;
            List2.ActiveRun=true;
            List2.ActiveEdit=true;
        }
        //------------- Возвращает результат активирования текущей выделенной строки
        public void List_SelItemChanged(AirItem item)
        {
            // Splitting is enabled only for items whose in/out points can be edited. A replace
            // target is kept only when the item allows replacing its own Target; otherwise the
            // selection is cleared, which disables the replace button.
            Part.EnableSplit(item.EditInOut());
            if(item.CanReplace(item.Target))
                SetListSelected(item.File, item.Target, item.Title); 
            else 
                SetListSelected(null, null, null);
        }
        public void SetFileManSelected(MediaFileInfo file,TObjFace obj,string title)
        {
            FileManSelected=SelectionInfo.Create(file,obj,title);
        }
        public void SetListSelected(MediaFileInfo file,string target,string title)
        {
            // Each new list selection re-evaluates the replace button at once, through
            // EnableReplace.
            ListSelected=SelectionInfo.Create(file,target,title);
            EnableReplace();
        }
        public void EnableReplace()
        {
            // The button is enabled only when SelectionInfo.Create produced a non-null selection.
            Part.EnableReplace(ListSelected!=null);
        }
        //void: ShowState();
        public void ShowState()
        {
            Part.ShowState();
        }
        //List_: List(second);
        public AirItemList List(bool second)
        {
            // true selects List2 and false selects List1. Calls such as List(RunIndex==0) use this
            // to reach the list that is not active. For example, with RunIndex 0 this returns
            // List2.
            return second?List2:List1;
        }
        public void Init()
        {
            //----------------------------------- Основной список
            List1.SaveName=Common.SM.New+AppWork.SaveFolder+@"\Shedule1.airx";
            List2.SaveName=Common.SM.New+AppWork.SaveFolder+@"\Shedule2.airx";
            // Runs before SetActiveRun, so it reads LockRun from the List2 that the constructor
            // made active. The lock flag is pushed to both lists either way.
            ShowInsRepLock();
            //---
            SetActiveRun(true, true, false);
            SetActiveEdit(true);
            List1.GetStartTime();
            List2.GetStartTime();
            // Starts the error-check interval, so CheckRegular does not scan for errors until 5
            // seconds after Init.
            CheckErrorsTime=Environment.TickCount;
            EnShowFirst();
            EnableReplace();
            // Both lists are told about every directory pool change, whichever one is active.
            DirectoryPool.Change+=DirectoryPool_Change;
        }
        private void DirectoryPool_Change(DirectoryPool.Directory obj)
        {
            List1.DirectoryChanged(obj);
            List2.DirectoryChanged(obj);
        }
        //------------- Вычисление производных значений
        public void Tick()
        {
            // The order inside matters. The player advances first, then both lists recalculate.
            // Next the run-list-only steps (offset, ad marks, its Tick, waiting item) run, and
            // ActiveRun calculates again so its values reflect those steps. The two controls
            // refresh last.
            using (Dump.Of(Tick))
            {
                Player.Tick();

                List1.Calculate();
                List2.Calculate();

                ActiveRun.CalculateOffset();
                ActiveRun.CalcAdMarks(); //6.09
                ActiveRun.Tick();
                ActiveRun.CheckWaitItem();

                ActiveRun.Calculate();

                List1.Control.UpdateItems();
                List2.Control.UpdateItems();
            }
        }
        
        //------------- Проверки
        public bool CheckRegular()
        {
            //Если файловый менеджер занят, то выход для перепроверки позднее
            if(!BackWorker.Free()) return false;
            // Returns true as soon as one step found work, so each call does at most one of these
            // checks. Unchecked items of the run list come first, then those of the other list.
            if(ActiveRun.CheckUnchecked()) return true;
            if(List(RunIndex==0).CheckUnchecked()) return true;
            // Errors are scanned at most once every 5000 ms. The single | makes both lists run
            // CheckErrorsExist even when List1 already reported errors. The timer restarts only
            // when errors were found, so when a scan finds none, every later call scans again.
            int time=Environment.TickCount-CheckErrorsTime;
            if(time>5000)
            {
                if(List1.CheckErrorsExist()|List2.CheckErrorsExist())
                {
                    CheckErrorsTime=Environment.TickCount;
                    return true;
                }
            }
            return false;
        }
        //void: CheckPeriodical();
        public void CheckPeriodical()
        {
            //Чередуем списки List1 и List2. ActiveRun идет вторым.
            bool NoUp=Settings.Instance.Prepare.CheckScheduleNoUp.Val;
            // Each call checks one row. While CheckPeriodical returns true the index advances.
            // When a list returns false, the check moves to row 0 of the other list. With
            // CheckScheduleNoUp set, it instead goes to the run list starting at its Wait row, so
            // rows above the run position are not revisited. For example, with NoUp off, List1
            // failing at row 3 switches to List2 row 0. With NoUp on and List2 running with Wait
            // 7, the check continues in List2 from row 7.
            if(PeriodicalList!=0)
            {
                if(List2.CheckPeriodical(PeriodicalIndex)) PeriodicalIndex++;
                else if(NoUp)
                {
                    PeriodicalList=ActiveRun.Second.ToInt();
                    PeriodicalIndex=ActiveRun.Wait;
                }
                else
                {
                    PeriodicalList=0;
                    PeriodicalIndex=0;
                }
            }
            else
            {
                if(List1.CheckPeriodical(PeriodicalIndex)) PeriodicalIndex++;
                else if(NoUp)
                {
                    PeriodicalList=ActiveRun.Second.ToInt();
                    PeriodicalIndex=ActiveRun.Wait;
                }
                else
                {
                    PeriodicalList=1;
                    PeriodicalIndex=0;
                }
            }
        }
        

        //------------- Сохранение/загрузка
        //void: Save();
        public void Save()
        {
            // Writes nothing when the settings forbid saving. Otherwise it stores which list runs,
            // which one is edited, and each list's Wait position, which Restore reads back.
            if(!Sets.CanSave) return;
            var SRS=Sets.Restore.Schedules;
            SRS.ActiveSchedule.Val=RunIndex;
            SRS.EditSchedule.Val=EditIndex;
            SRS.RunPositionInSchedule0.Val=List1.Wait;
            SRS.RunPositionInSchedule1.Val=List2.Wait;
            //Сохранение состояния списков при закрытии программы
        }

        //------------- Восстановление после повторного показа главного окна
        //void: Restore(Boolean: shedule,files);
        public void Restore(bool shedule, bool files)
        {
            // The lists reload their contents only when both flags are set. Run and edit selection
            // and positions come back only when the saved restore data is valid.
            if(shedule)
            {
                if(files)
                {
                    List1.Restore();
                    List2.Restore();
                }
                if(Sets.Restore.Valid)
                {
                    var SRS=Sets.Restore.Schedules;
                    // Called with pause false and no title clearing, so restoring does not disturb
                    // the player state.
                    SetActiveRun(SRS.ActiveSchedule.Val!=0, false, false);
                    SetActiveEdit(SRS.EditSchedule.Val!=0);
                    List1.SetCurrent(SRS.RunPositionInSchedule0.Val);
                    List2.SetCurrent(SRS.RunPositionInSchedule1.Val);
                }
            }
            //Ложные вхождения в перезахваты дадут сбой на пустом списке.
            ActiveRun.Evaluate();
        }
        public void RestoreFrom(int position)
        {
            // Moves the run list to the given row and re-evaluates it straight away. The edit list
            // is not touched.
            ActiveRun.SetCurrent(position);
            ActiveRun.Evaluate();
        }

        //------------- Строка настройки и назначения состояния
        public void EnShowFirst()
        {
            // One setting drives both lists, so they never differ in ShowFirst.
            List1.EnableShowFirst = List2.EnableShowFirst = Sets.General.ShowFirst.Val;
        }
        //void: ShowList();
        public void ShowList()
        {
            // Marks the current row of the run list before the UI state is redrawn.
            ActiveRun.MarkCurrent();
            ShowState();
        }
        public void UpdateAll()
        {
            List1.UpdateAll();
            List2.UpdateAll();
        }

        //------------- Назначение состояний INS|REP|LCK
        public void ShowInsRepLock()
        {
            // Redraws the mode indicators, then copies the insert and lock settings into both
            // lists.
            Part.ShowInsRepLock();
            //InsertMode
            var insert=Sets.Misc.InsertMode.Val;
            List1.InsertMode=List2.InsertMode=insert;
            //KeepStartLineVisible
            var Lock=Sets.Misc.KeepStartLineVisible.Val;
            // Reads the previous lock before overwriting it, so the current line is scrolled into
            // view only when the lock turns on, not on every call.
            var old=ActiveRun.LockRun;
            List1.LockRun=List2.LockRun=Lock;
            if(Lock && !old) ActiveRun.SetVisibleCurrent();
        }

        //------------- Активация и деактивация списков, что конкретно должно выполняться, можно узнать в местах вызова метода
        public void SetActiveRun(bool second, bool pause=true, bool checkcleartitles=true)
        {
            // Updates the index first, so the edit-list move, the per-list flags, Part.ShowRun and
            // the ActiveRun field all follow the same choice.
            RunIndex=second.ToInt();
            //После загрузки выполнять не всегда
            if(pause) Player.SetPause(true);
            // Titles and logo are turned off on a switch only when the caller allows it and
            // ClearTitlesOnSwitch is on. The player info panel is refreshed and the change is
            // logged.
            if(checkcleartitles&&Sets.General.ClearTitlesOnSwitch.Val)
            {
                Player.SetTitling(false);
                MainWindow.Info.Instance.ShowPlayer();
                Log.MessTimeGet(Common.SM.New+"Logotype/titles are set off because switch schedule");
            }
            // With MoveEditToActive, the edit list follows the run list, which also updates
            // EditIndex and Part.ShowEdit.
            if(Sets.General.MoveEditToActive.Val) SetActiveEdit(second);
            List1.SetActiveRun(!second);
            List2.SetActiveRun(second);
            ActiveRun=second?List2:List1;
            Part.ShowRun();
            // Unpauses only if the new run list is waiting on a time, the player is not restoring,
            // and UnpauseOnWaitTime is set. Otherwise the pause set above remains.
            if(ActiveRun.WaitingTime()&&!Player.Restore&&Sets.General.UnpauseOnWaitTime.Val) Player.SetPause(false);
            //6.16
            CheckRpmRepeat();
        }
        public void SetActiveEdit(bool second)
        {
            // Same pattern as SetActiveRun: index, field, per-list flags, then the UI, with
            // exactly one list marked as the edit list.
            EditIndex=second.ToInt();
            ActiveEdit=second?List2:List1;
            List1.SetActiveEdit(!second);
            List2.SetActiveEdit(second);
            Part.ShowEdit();
        }
        //void: SetVisibleCurrent();
        public void SetVisibleCurrent()
        {
            ActiveRun.SetVisibleCurrent();
        }
        //void: PauseChanged();
        public void PauseChanged()
        {
            ActiveRun.PauseChanged();
        }
        public void SwitchActiveRun(bool pause=true)
        {
            // Toggles the run list. RunIndex 0 passes second=true and moves to List2, and the
            // reverse. Titles are cleared according to settings, because checkcleartitles keeps
            // its default.
            SetActiveRun(RunIndex==0, pause);
        }

        //--- 6.09
        public void SetShortRpmName(bool on)
        {
            List1.SetShortRpmName(on);
            List2.SetShortRpmName(on);
        }
        //------------- Очистки
        //void: ClearState();
        public void ClearState()
        {
            List1.ClearState();
            List2.ClearState();
        }
        public void ClearWarnings()
        {
            List1.ClearWarnings();
            List2.ClearWarnings();
        }
        public void CheckState(bool file)
        {
            List1.CheckState(file);
            List2.CheckState(file);
        }
        public void CheckWavState()
        {
            List1.CheckWavState();
            List2.CheckWavState();
        }
        public void CheckPartialErrors()
        {
            List1.CheckPartialErrors();
            List2.CheckPartialErrors();
        }
        public void CheckTObj(TObjFace info)
        {
            List1.CheckTObj(info);
            List2.CheckTObj(info);
        }
        public void CheckRpm(RpmList list)
        {
            List1.CheckRpm(list);
            List2.CheckRpm(list);
        }

        //------------- Режим вставки или замены
        public void SetModeInsert(bool insert)
        {
            // The setting is the source of truth. ShowInsRepLock copies it into both lists, and
            // MarkSelected redraws the selection in the new mode.
            Sets.Misc.InsertMode.Val=insert;
            ShowInsRepLock();
            List1.MarkSelected();
            List2.MarkSelected();
        }
        public void SetLockRun(bool on)
        {
            // Stored in settings, then ShowInsRepLock applies it and scrolls to the current line
            // if the lock was just turned on.
            Sets.Misc.KeepStartLineVisible.Val=on;
            ShowInsRepLock();
        }

        //------------- Действия со списком
        public void SkipBlock(int mode)
        {
            // The block actions below affect only the run list; the Set* methods further down
            // affect only the edit list.
            ActiveRun.SkipBlock(mode);
        }
        public void PrevBlock()
        {
            ActiveRun.PrevBlock();
        }
        public void ShowFirst()
        {
            ActiveRun.ShowFirst();
        }
        public void Take()
        {
            ActiveRun.Take();
        }
        public void Release()
        {
            ActiveRun.Prep.Release();
        }
        public void SetWaitManual()
        {
            ActiveEdit.SetWaitManual();
        }
        public void SetWaitTime(TimeSpan cross)
        {
            ActiveEdit.SetWaitTime(cross);
        }
        public void SetWaitFollow()
        {
            ActiveEdit.SetWaitFollow();
        }
        public void SetCustom(AirItem item)
        {
            ActiveEdit.SetCustom(item);
        }
        //6.09 добавлено перенесение InsertFade
        //6.15
        //void: SetCmd(String: cmd;Int: num;TimeSpan: duration,fade;Boolean?: logo,titles;String: title; ?Boolean:insert);
        public void SetCmd(string cmd, int num, TimeSpan duration, TimeSpan fade, bool? logo, bool? titles, string title, bool insert = false)
        {
            // The general command insert used by the fixed-keyword helpers below. Only SetTitleOff
            // passes insert through; the others use its default of false.
            ActiveEdit.SetCmd(cmd, num, duration, fade, logo, titles, title, insert);
        }

        //6.16
        //void: SetFile(MainPartFiles.PageSet:type;String: filename;TimeSpan: markin,duration,fade;Boolean?: logo,titles;String: title);
        public void SetFile(MainPartFiles.PageSet type, string filename, TimeSpan markin, TimeSpan duration, TimeSpan fade, bool? logo, bool? titles, string title)
        {
            ActiveEdit.SetFile(type, filename, markin, duration, fade, logo, titles, title);
        }

        public void SetShoutCmd(string cmd, string text)
        {
            ActiveEdit.SetShoutCmd(cmd, text);
        }

        //6.16
        public void SetTObjGroup(string text)
        {
            ActiveEdit.SetTObjGroup(text);
        }
        //6.16
        //void: SetRpm(String: name,id;TimeSpan: duration;Boolean?: logo,titles);
        public void SetRpm(string name, string id, TimeSpan duration, bool? logo, bool? titles)
        {
            ActiveEdit.SetRpm(name, id, duration, logo, titles);
        }
        //6.16
        //void: SetTObjLoad(String: id,name;TimeSpan: markin,duration,fade;String: title);
        public void SetTObjLoad(string id, string name, TimeSpan markin, TimeSpan duration, TimeSpan fade, string title)
        {
            ActiveEdit.SetTObjLoad(id, name, markin, duration, fade, title);
        }
        //6.16
        //void: SetTObjOn(String: id;TimeSpan: duration,fade);
        public void SetTObjOn(string id, TimeSpan duration, TimeSpan fade)
        {
            ActiveEdit.SetTObjOn(id, duration, fade);
        }
        //6.16
        //void: SetTObjOff(String: id;TimeSpan: duration,fade);
        public void SetTObjOff(string id, TimeSpan duration, TimeSpan fade)
        {
            ActiveEdit.SetTObjOff(id, duration, fade);
        }
        //6.16
        //void: SetTObjAbort(String: id;TimeSpan: duration,fade);
        public void SetTObjAbort(string id, TimeSpan duration, TimeSpan fade)
        {
            ActiveEdit.SetTObjAbort(id, duration, fade);
        }
        //6.16
        public void SetTObjReset(string id)
        {
            ActiveEdit.SetTObjReset(id);
        }
        //6.16
        public void SetTObjWait(string id)
        {
            ActiveEdit.SetTObjWait(id);
        }
        //6.16
        public void SetMarkStart(string id, string name)
        {
            ActiveEdit.SetMarkStart(id, name);
        }
        //6.16
        public void SetMarkStop(string id, string name)
        {
            ActiveEdit.SetMarkStop(id, name);
        }
        //6.16
        public void SetComment()
        {
            // The helpers below pass a fixed command keyword to SetCmd. Where a parameter does not
            // apply to that command, they pass TimeSpan.Zero for duration or fade and null for
            // logo, titles and title.
            SetCmd("comment", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        //6.16
        //void: SetPause(TimeSpan: duration;Boolean?: logo,titles);
        public void SetPause(TimeSpan duration, bool? logo, bool? titles)
        {
            SetCmd("pause", 0, duration, TimeSpan.Zero, logo, titles, null);
        }

        //6.16
        //void: SetVideoThrough(Int: num;TimeSpan: duration,fade;Boolean?: logo,titles;String: title);
        public void SetVideoThrough(int num, TimeSpan duration, TimeSpan fade, bool? logo, bool? titles, string title)
        {
            SetCmd("video", num, duration, fade, logo, titles, title);
        }
        //6.16
        //void: SetVideoDefault(Int: num;TimeSpan: duration,fade;Boolean?: logo,titles);
        public void SetVideoDefault(int num, TimeSpan duration, TimeSpan fade, bool? logo, bool? titles)
        {
            SetCmd("default", num, duration, fade, logo, titles, null);
        }
        public void SetSoundOff()
        {
            SetCmd("soundOff", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        //6.16
        //void: SetTitleOff(TimeSpan: duration,fade;Boolean: insert);
        public void SetTitleOff(TimeSpan duration, TimeSpan fade, bool insert = false)
        {
            SetCmd("titleOff", 0, duration, fade, null, null, null, insert);
        }
        public void SetShout(string text)
        {
            // The five shout helpers differ only in the keyword passed to ActiveEdit.SetShoutCmd.
            SetShoutCmd("shout", text);
        }
        public void SetWaitShout(string text)
        {
            SetShoutCmd("waitshout", text);
        }
        public void SetGpiShout(string text)
        {
            SetShoutCmd("gpishout", text);
        }
        public void SetGpiWaitShout(string text)
        {
            SetShoutCmd("gpiwaitshout", text);
        }
        public void SetMessageShout(string text)
        {
            SetShoutCmd("messageshout", text);
        }
        //6.16
        //void: SetAuxOn(TimeSpan: duration;Boolean?: logo,titles);
        public void SetAuxOn(TimeSpan duration, bool? logo, bool? titles)
        {
            SetCmd("auxOn", 0, duration, TimeSpan.Zero, logo, titles, null);
        }
        //6.16
        //void: SetAuxOff(TimeSpan: duration;Boolean?: logo,titles);
        public void SetAuxOff(TimeSpan duration, bool? logo, bool? titles)
        {
            SetCmd("auxOff", 0, duration, TimeSpan.Zero, logo, titles, null);
        }
        public void SetPauseAllFinish()
        {
            SetCmd("pauseAllFinish", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        public void SetRepBlock()
        {
            SetCmd("repeat block", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        public void SetRepScript()
        {
            SetCmd("repeat script", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        public void SetSwitchShedule()//6.06
        {
            SetCmd("switch shedule", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        public void ReadFromFile(string name, bool ask)
        {
            // Asks for confirmation only when ask is true. The load itself is sent as a FilePage
            // command carrying the current edit index and the file name.
            if(ask&&!ConfirmReplaceScript()) return;
            Cmd.Command("FilePage",Common.SM.New+"Shedule.ReadFromFile"-EditIndex-name, true);
            // Shows whatever names Played and Repeated hold at this moment. It does not reset
            // them.
            MessRpmRepeat();//6.16
        }
        public void DoReadFromFile(bool second, string name)
        {
            // Makes the named list the edit list first, so ActiveEdit below is the one the command
            // targeted.
            if(EditIndex!=second.ToInt()) SetActiveEdit(second);
            ActiveEdit.ReadFromFile(name);
            // With UseLastLoadedFilename, each list remembers its own path, which CmdSaveList
            // later offers as the default.
            if(Sets.General.UseLastLoadedFilename.Val)
            {
                if(second) Sets.Misc.Schedule2Path.Str=name;
                else Sets.Misc.Schedule1Path.Str=name;
            }
        }
        public void InsertFromFile(string name)
        {
            // The row to insert at is taken now from the edit list's selection and carried in the
            // command, so DoInsertFromFile can restore it.
            Cmd.Command("FilePage",Common.SM.New+"Shedule.InsertFromFile"-EditIndex-ActiveEdit.Selected-name, true);
            MessRpmRepeat();//6.16
        }
        public void DoInsertFromFile(bool second, int row, string name)
        {
            if(EditIndex!=second.ToInt()) SetActiveEdit(second);
            // Reselects the recorded row only if the selection has moved, so the insert lands
            // where the command was issued.
            if(ActiveEdit.Selected!=row) ActiveEdit.SetSelected(row);
            ActiveEdit.InsertFromFile(name);
        }
        public void ReadFromXml(string xml)
        {
            // Unlike ReadFromFile, this always asks before replacing the list.
            if(!ConfirmReplaceScript()) return;
            Cmd.Command2("FilePage",Common.SM.New+"Shedule.ReadFromXml"-EditIndex-xml, true);
            MessRpmRepeat();//6.16
        }
        public void DoReadFromXml(bool second, string xml)
        {
            if(EditIndex!=second.ToInt()) SetActiveEdit(second);
            ActiveEdit.ReadFromXml(xml);
        }
        public void InsertFromXml(string xml)
        {
            Cmd.Command2("FilePage",Common.SM.New+"Shedule.InsertFromXml"-EditIndex-ActiveEdit.Selected-xml, true);
            MessRpmRepeat();//6.16
        }
        public void DoInsertFromXml(bool second, int row, string xml)
        {
            if(EditIndex!=second.ToInt()) SetActiveEdit(second);
            if(ActiveEdit.Selected!=row) ActiveEdit.SetSelected(row);
            ActiveEdit.InsertFromXml(xml);
        }
        public void DoDeleteItems(bool second, int row, int row1)
        {
            // Selects row on the named list, then passes row1 to DeleteItems, which handles the
            // removal from that selection.
            if(EditIndex!=second.ToInt()) SetActiveEdit(second);
            if(ActiveEdit.Selected!=row) ActiveEdit.SetSelected(row);
            ActiveEdit.DeleteItems(row1);
        }
        public void MakeWaitsActive()
        {
            ActiveRun.MakeWaitsActive();
        }
        //6.16
        DateTimeOffset LastRpmCheck;
        public void CheckRpmRepeat()
        {
            // Does nothing unless a list has flagged RpmCheck. The flags are cleared only once the
            // one-second throttle lets a check through, so a skipped request stays pending for a
            // later call. LastRpmCheck starts at its default value, so the first request always
            // passes.
            if(!List1.RpmCheck&&!List2.RpmCheck) return;
            DateTimeOffset now=DateTimeOffset.Now;
            if(now-LastRpmCheck<TimeSpan.FromSeconds(1)) return;// Проверять не чаще чем 1 раз в секунду
            LastRpmCheck=now;
            List1.RpmCheck=List2.RpmCheck=false;
            //Названия дополнительных идентификаторов, по которым мы будем искать повторы
            Dictionary<Guid,AirItem> idents=new Dictionary<Guid,AirItem>();
            List1.CheckRpmRepeatList(idents);
            List2.CheckRpmRepeatList(idents);
            List1.UpdateAll();
            List2.UpdateAll();
            // Without warnings, Played and Repeated keep their previous contents. They are rebuilt
            // from both lists only when a warning exists, and the RpmWarn sets are emptied after
            // the message is shown.
            if(List1.RpmWarn.Count==0&&List2.RpmWarn.Count==0) return;
            Played.Clear();
            Repeated.Clear();
            List1.AddRpmRepeat();
            List2.AddRpmRepeat();
            MessRpmRepeat();
            List1.RpmWarn.Clear();
            List2.RpmWarn.Clear();
        }
        //6.16
        public void CheckRpm()
        {
            List1.CheckRpm();
            List2.CheckRpm();
        }
        //------------- Подтверждения
        bool ConfirmReplaceScript()
        {
            return ConfirmDialog.Confirm(mReplace, Sets.General.ConfirmClearReload);
        }
        bool ConfirmClearScript()
        {
            return ConfirmDialog.Confirm(mClear, Sets.General.ConfirmClearReload);
        }
        bool ConfirmDeleteAbove()
        {
            return ConfirmDialog.Confirm(mDelAbove);
        }
        bool ConfirmDeleteBelow()
        {
            return ConfirmDialog.Confirm(mDelBelow);
        }
        bool ConfirmSaveLost()
        {
            return ConfirmDialog.Confirm(mLost);
        }
        public bool ConfirmLoadAnyway(string text)
        {
            return ConfirmDialog.Confirm(Common.SM.New+text+Common.SM.NL+mLoadAnyway);
        }

        //6.16
        //void: AddRpmRepeat(AirItem: item);
        public void AddRpmRepeat(AirItem item)
        {
            // Only RPM items count. Each name is added to Played or Repeated only when the
            // matching warning setting is on.
            if(item.Cmd!=CmdEnum.RPM) return;
            if(item.RpmRepeat&&Sets.RPM.PlayedWarning.Val)                           Played.Include(item.Name());
            if(item.ScriptRepeat&&Sets.RPM.RepeatWarning.Val)                   Repeated.Include(item.Name());
        }
        //6.16
        public void MessRpmRepeat()
        {
            // The repeated-clip section comes first, then the played-before section, separated by
            // SepLine. Each name sits on its own line indented by two spaces. Nothing is shown
            // when both lists are empty.
            TSM text=TSM.New;
            if(Repeated.Count>0)
            {
                text+=mRepeat;
                foreach(var name in Repeated)
                    text+=TSM.NL+"  "+name;
            }
            if(Played.Count>0)
            {
                text=text.SepLine()+mPlayed;
                foreach(var name in Played)
                    text+=TSM.NL+"  "+name;
            }
            if(!((TransString)text).IsEmpty()) NotifyWindow.Message((TransString)text, null);
        }

        //------------- Кнопки
        //6.16 перемещено сюда из кнопок для объединения с клавишами
        public void CmdBreakVideo(RoutedEventArgs e)
        {
            AirPlayItem video=Player.Video;
            // Acts only while the player's video is playing, has editable in/out points and is not
            // glued.
            if(video.Play()&&video.EditInOut()&&!video.Glued)
            {
                // The new item is a copy of the playing video whose In point is moved forward by
                // the progress so far, so it covers only the unplayed rest. For example, In 00:10
                // with progress 00:25 gives In 00:35 and the same Out.
                AirPlayItem split=new AirPlayItem();
                split.Take(video,DateTimeOffset.MinValue,false);
                split.SetInOut(split.In+video.Progress,split.Out,false);
                // 2 means on and 0 leaves the flag unset, matching the encoding used by Flag.
                var logo=Player.Logo?2:0;
                var titles=Player.Titling?2:0;
                Cmd.ButtonCmd(e,"Shedule.Break");
                // Inserted into the run list using the row before its Wait position.
                Cmd.Command("Break",Common.SM.New+"Shedule.AddItem"-RunIndex-(ActiveRun.Wait-1)-1-logo-titles-split.ItemString(null,false),true);
            }
        }
        //6.16
        int Flag(bool? value)
        {
            // Encodes a tri-state flag for command strings: true gives 2, false gives 1, and null
            // gives 0.
            return value==true?2:value==false?1:0;
        }
        //6.16
        public void CmdSplitItem(RoutedEventArgs e)
        {
            int sched=EditIndex;
            int row=ActiveEdit.Selected;
            AirItem item=ActiveEdit.SelItem;
            // Splitting needs a selected item with editable in/out points and a file. It stops
            // silently if the split editor is cancelled.
            if(item==null) return;
            if(!item.EditInOut()) return;
            if(item.File==null) return;
            List<AirItem> items=null;
            if(!SplitEditorWindow.Call(item,out items)) return;
            // The original's logo, titles and fade are captured before it is deleted, so the media
            // parts can inherit them.
            int logo=Flag(item.Logo);
            int titles=Flag(item.Titles);
            TimeSpan fade=item.FadeDuration;
            Cmd.Command2("SplitEditor",Common.SM.New+"Shedule.DeleteItem"-sched-row,true);
            // After the delete, row points one line above, and each AddItem uses the current row.
            // A WaitFollow part advances by 2, a comment or media part by 1, and Summary parts are
            // dropped. For example, with row 5 selected the first media part goes in with row 4
            // (row becomes 5), then a WaitFollow with row 5 (row becomes 7).
            row--;
            foreach(AirItem part in items)
            {
                switch(part.Cmd)
                {
                case CmdEnum.WaitFollow: 
                    Cmd.Command2("SplitEditor",Common.SM.New+"Shedule.AddItem"-sched-row-1-0-0-part.ItemString(null,false), true);
                    row+=2;
                    break;
                case CmdEnum.Comment: 
                    Cmd.Command2("SplitEditor",Common.SM.New+"Shedule.AddItem"-sched-row-1-0-0-part.ItemString(null,false), true);
                    row++;
                    break;
                case CmdEnum.Summary: break;
                default:
                    part.SetFade(fade);
                    Cmd.Command2("SplitEditor",Common.SM.New+"Shedule.AddItem"-sched-row-1-logo-titles-part.ItemString(null,false), true);
                    row++;
                    break;
                }
            }
        }
        //6.16
        public void CmdChangeFile(RoutedEventArgs e)
        {
            if(ListSelected==null) return;
            // Counts matches in the edit list, and across both lists in the sum, so the dialog can
            // show how many rows each choice would change.
            int countReplace=ActiveEdit.CountReplace(ListSelected.File,ListSelected.Target);
            int countReplaceSum=countReplace+List(EditIndex==0).CountReplace(ListSelected.File,ListSelected.Target);
            string state=null;
            string par=null;
            switch(ChangeFile.Call((FrameworkElement)e.Source,ListSelected,FileManSelected,countReplace,countReplaceSum))
            {
            case ChangeFile.ResultEnum.Replace:
                if(FileManSelected==null) return;
                // The command name is Shedule.Replace followed by File or Task, depending on
                // whether the list selection has a target, plus Ex when the file-manager selection
                // carries a title.
                state=Common.SM.New+"Shedule.Replace"+(ListSelected.NoTarget?"File":"Task")+(FileManSelected.NoTitle?null:"Ex");
                par=Common.SM.New+ListSelected.OldInfo-FileManSelected.NewInfo;
                break;
            case ChangeFile.ResultEnum.Delete:
                state=Common.SM.New+"Shedule.Delete"+(ListSelected.NoTarget?"File":"Task");
                par=ListSelected.OldInfo;
                break;
            default: return;
            }
            Cmd.ButtonCmd(e,Common.SM.New+state-EditIndex-par);
            // With ReplaceDeleteBoth on, the same command is sent again for the other list
            // (1-EditIndex).
            if(Sets.Misc.ReplaceDeleteBoth.Val) Cmd.ButtonCmd(e,Common.SM.New+state-(1-EditIndex)-par);
        }
        //6.16
        public void CmdEraseList(RoutedEventArgs e)
        {
            // Confirmation follows the ConfirmClearReload setting. The erase applies to the edit
            // list.
            if(!ConfirmClearScript()) return;
            Cmd.ButtonCmd(e,Common.SM.New+"Shedule.EraseList"-EditIndex);
        }
        //6.16
        public void CmdDeleteAbove(RoutedEventArgs e)
        {
            if(!ConfirmDeleteAbove()) return;
            Cmd.ButtonCmd(e,Common.SM.New+"Shedule.DeleteItemAbove"-EditIndex-ActiveEdit.Selected);
        }
        //6.16
        public void CmdDeleteBelow(RoutedEventArgs e)
        {
            if(!ConfirmDeleteBelow()) return;
            Cmd.ButtonCmd(e,Common.SM.New+"Shedule.DeleteItemBelow"-EditIndex-ActiveEdit.Selected);
        }
        //6.16
        public void CmdTimeShift(RoutedEventArgs e)
        {
            if(!TimeShift.Edit((FrameworkElement)e.Source,ref TimeShiftValue,ref TimeShiftSign)) return;
            // The dialog result becomes signed milliseconds, and the text adds a readable form.
            // For example, 1.5 s with the sign set sends -1500 followed by " (-" and the timecode.
            int msec=(int)TimeShiftValue.TotalMilliseconds;
            if(TimeShiftSign) msec=-msec;
            Cmd.ButtonCmd(e,Common.SM.New+"Shedule.TimeShift"-EditIndex-ActiveEdit.Selected-msec
                          +" ("+(TimeShiftSign?"-":"")+Timecode.MakeTime(TimeShiftValue,100)+")");
        }
        //6.16
        public void CmdSaveList(RoutedEventArgs e)
        {
            // Asks about saving an empty schedule when the edit list count is exactly 2, and stops
            // unless the answer is Yes.
            if(ActiveEdit.Count==2)
            {
                if(System.Windows.MessageBox.Show(mEmpty,mAtt,MessageBoxButton.YesNo,MessageBoxImage.Question)!=MessageBoxResult.Yes) return;
            }
            var file=EditIndex==0?Sets.Misc.Schedule1Path:Sets.Misc.Schedule2Path;
            string path=file.Str;
            PathInfo pi=new PathInfo(path);            
            // The extension last used for this list is listed first in the filter and becomes the
            // default. Anything else defaults to .airx.
            string filter=pi.Ext==".csv"?"*.csv|*.csv|*.airx|*.airx|*.air|*.air"
                        :pi.Ext==".air"?"*.air|*.air|*.airx|*.airx|*.csv|*.csv"
                        :"*.airx|*.airx|*.air|*.air|*.csv|*.csv";
            string def=pi.Ext==".csv"?".csv":pi.Ext==".air"?".air":".airx";
            if(!Common.FileDialog.SaveFile(ref path,filter,def,@"c:")) return;
            file.Str=path;
            pi=new PathInfo(path);
            // A path without a known extension is changed so the file is saved as .air, and its
            // PathInfo is rebuilt.
            if(pi.Ext!=".csv"&&pi.Ext!=".airx"&&pi.Ext!=".air")
            {
                file.Str=file.Str.With('.')+"air";
                pi=new PathInfo(file.Str);
            }
            // Only .air triggers the data-loss confirmation, and only when the edit list reports
            // attributes. .csv and .airx are saved without asking.
            if(pi.Ext!=".csv"&&pi.Ext!=".airx"&&ActiveEdit.CheckAttributes())
            {
                if(!ConfirmSaveLost()) return;
            }
            // The chosen path has already been written back to the per-list setting before the
            // save command is sent.
            Cmd.ButtonCmd(e,Common.SM.New+"Shedule.SaveToFile"-EditIndex-file.Str);
        }
        //6.16
        public void CopyStart()
        {
            // Acts on the edit list only, like the other Copy* helper.
            ActiveEdit.CopyStart();
        }
        //6.16
        public void CopyDuration()
        {
            ActiveEdit.CopyDuration();
        }
    }
}
