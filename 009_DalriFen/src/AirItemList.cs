/*
 * Holds a schedule as an ordered list of AirItem rows, split into blocks that each open with a
 * wait row and close with a summary row; the list keeps a closing summary that several methods
 * refuse to delete. Editing methods change rows and then, in a fixed order, stamp IncChange,
 * repaint through Control, rerun Calculate, write the autosave with Save and refresh SetNextLabel.
 * Calculate lays out start times and block totals from the Wait index and the player's remaining
 * times, and uses Glueter to decide crossfade overlap and gluing. Tick is called again and again
 * while running: it takes due rows through Player, advances Wait, then scans ahead to drive
 * preparation and sealing through Prep. Loading and saving convert between rows and command text,
 * XML or a printable list.
 */
namespace DalriFen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using System.Windows.Controls;

    using Common;
    using EvveVex;
    using DrateBex;
    using static DalriFen.MainPartFiles;

    /// <summary>
    /// Список блоков
    /// Помимо списка содержит указатели на текущие и выбранные элементы
    /// </summary>
    public class AirItemList : List<AirItem>
    {
        /// <summary>
        /// Column flags passed to Control.MarkItem as an int mask so only the changed cells are
        /// repainted; values can be combined, for example Col.Start | Col.Length is 4 | 16 = 20,
        /// the mask Calculate sends when both a row's start and its length change.
        /// </summary>
        [Flags]
        enum Col
        {
            Run     = 1 << 0,
            State   = 1 << 1,
            Start   = 1 << 2,
            Wait    = 1 << 3,
            Length  = 1 << 4,
            Cross   = 1 << 5,
            Logo    = 1 << 6,
            Title   = 1 << 7,
            Icon    = 1 << 8,
            Name    = 1 << 9,
            Sel     = 1 << 10,
        }

        /// <summary>
        /// Паременные для типа описывающего склейку
        /// </summary>
        public struct Glueter
        {
            /// <summary>
            /// Склейка разрешена в настройках
            /// </summary>
            public bool Do;

            /// <summary>
            /// Минимальная склеиваемая длительность
            /// </summary>
            public TimeSpan MinDuration;

            /// <summary>
            /// Суммарная длительность предыдущих элементов участвующих в склейке
            /// </summary>
            public TimeSpan Summ;

            /// <summary>
            /// Предыдущий элемент
            /// </summary>
            public AirItem Prev;

            /// <summary>
            /// Заголовок, состояние или длительность склейки изменились
            /// </summary>
            public bool Update;

            /// <summary>
            /// Начать построение склейки
            /// </summary>
            public Glueter(bool ddo, TimeSpan minduration)
            {
                // Summ and Prev start empty, so the first item passed to Cross has no predecessor
                // and can neither overlap nor glue; Calculate and CalculateOffset build a new
                // instance on each pass, with Do and MinDuration taken from the GlueFiles and
                // GlueDuration settings.
                Do = ddo;
                MinDuration = minduration;
                Summ = TimeSpan.Zero;
                Prev = null;
                Update = false;
            }

            /// <summary>
            /// Разорвать склейку
            /// </summary>
            // метод, сбрасывающий настройки склейки
            public void Break()
            {
                // Called at every wait and summary row and for every item that cannot cross, so
                // neither overlap nor gluing ever reaches across a block boundary; Update is left
                // untouched here.
                Summ = TimeSpan.Zero;
                Prev = null;
            }
            /// <summary>
            /// Добавить очередной блок в склейку
            /// </summary>
            /// <returns>Разница в длительности кросфэйда или 0, если склейки нет</returns>
            // метод, составляющий склейку
            public TimeSpan Cross(AirItem item)
            {
                // Update is reset on each call, so a caller reading it right after Cross learns
                // only whether this item's Glued flag has just changed and needs a repaint.
                Update = false;
                // пустое событие или блок не могущий участвовать в кросфэйде
                if (!(
                        (item.IsBack() || item.IsSound() || item.TObj != null)
                        && !item.Errors() && item.IsChecked
                        && item.File != null && !item.File.IsSuper
                     ))
                {
                    // An item that cannot take part (not a background, sound or title object, in
                    // error, unchecked, without a file, or with a super file) ends the chain, so
                    // the next eligible item starts again with no predecessor and zero overlap.
                    Break(); // сброс
                    if (item.Glued) // если блок был отмечен для склейки
                    {
                        item.Glued = false;
                        Update = true;
                    }
                    return TimeSpan.Zero;  // вернуть длительность перекрытия = нулю.
                }

                bool v = false;                 // v - признак склейки
                // fade stays zero unless Prev is checked, has no errors and is of the same kind as
                // item: both backgrounds, both sounds, or both bound to the same TObj instance.
                TimeSpan fade = TimeSpan.Zero;

                if (Prev != null && Prev.IsChecked  && !Prev.Errors()
                    && ( (Prev.IsBack() && item.IsBack()) || (Prev.IsSound() && item.IsSound()) || (item.TObj != null && Prev.TObj == item.TObj))
                   )
                {
                    // The overlap is bounded by the item's own fade and by the part of Prev left
                    // after Prev's own fade, so it cannot reach back before Prev's fade-in has
                    // ended.
                    fade = Common.NumericExtensions.Minv(item.FadeDuration, Prev.Duration - Prev.FadeDuration);
                    // Gluing needs the setting, CanGlue on both items, and either the chain so far
                    // or this item being shorter than MinDuration; a glued item gets zero overlap.
                    // With MinDuration 5 s and same-kind items A 3 s, B 4 s, C 10 s, D 2 s: B
                    // glues (Summ 3 s), C does not (Summ 7 s and C is 10 s) and restarts Summ at
                    // 10 s, and D glues because it is only 2 s long.
                    if (Do && Prev.CanGlue() && item.CanGlue() && (Summ < MinDuration || item.Duration < MinDuration) )
                    {
                        v = true;
                        fade = TimeSpan.Zero;
                    }
                    else
                    {
                        // Resetting Summ here means the chain length is measured again from the
                        // current item whenever a join is not glued.
                        Summ = TimeSpan.Zero;
                    }
                }

                // Prev and Summ advance for every eligible item, glued or not, so the next call
                // always compares against the item just handled.
                Prev = item;
                Summ += item.Duration;

                // Glued is written only when it differs, which keeps Update false for unchanged
                // items and avoids needless repaints and Prep.GlueUpdate calls in Calculate.
                if (v != item.Glued)
                {
                    item.Glued = v;
                    Update = true;
                }

                return fade;
            }
        }

        /// <summary>
        /// An index range kept in RpmWarn: Low is included and High is excluded, since AddRpmRepeat
        /// loops from Low while below High; DoNewItem stores Selected and Selected + 1 to cover
        /// exactly one row.
        /// </summary>
        public struct Pair
        {
            public int Low, High;
        }

        public AirItemList()
        {
            // Player, Sets and Commands come from their shared Instance properties, so every list
            // works with the same player. Control is not set here and must be assigned before any
            // method that repaints rows runs.
            Player = AirPlayer.Instance;
            Sets = Settings.Instance;
            Commands = AirCommands.Instance;
            InsertMode = true;
            Report = true;
            SaveChanged = true;

            // -1 means no error or warning row is known; NextErr, NextWarn and CheckErrorsExist
            // return early while these stay negative.
            FirstErr = CurrentErr = -1;
            FirstWarn = CurrentWarn = -1;

            // Prep receives this list so it works on the same rows and indices; RpmWarn starts
            // empty and grows only through AddRpmWarn.
            Prep = new Preps(this);
            RpmWarn = new List<Pair>();
        }

        //Контрол на котором показывается расписания
        public GridList Control;

        // Плэер, через который осуществляются все передачи
        public AirPlayer Player;

        // Различные настройки, в том числе и плэера
        private Settings Sets;

        // Обработка команд
        AirCommands Commands;

        // Как сохранять (только имя файла)
        public string SaveName;

        // Как сохранять (полностью сгенерированное тело xml)
        public string SaveString;

        // Выбранное событие
        public int Selected;

        // Текущее событие
        public int Wait;

        // Начало текущего блока
        public int WaitBlock;

        // Первое событие в котором есть ошибка
        public int FirstErr;

        // Последнее событие в котором есть ошибка
        public int CurrentErr;

        // Первое событие в котором есть предупреждение
        public int FirstWarn;

        // Последнее событие в котором есть предупреждение
        public int CurrentWarn;

        // Номер команды, начиная с которой произошли изменения
        public int ChangeCount;

        // Менеджер подготовок
        public Preps Prep;

        // Выбранное событие
        public AirItem SelItem;

        // Текущее ожидание
        public AirItem WaitItem;

        // Расписание загружено на второй вход
        public bool Second;

        // Вставлять события вместо добавления
        public bool InsertMode;

        // Фокус идет за текущим
        public bool LockRun;

        // Расписание является активным
        public bool ActiveRun;

        // Расписание можно редактировать
        public bool ActiveEdit;

        // Принудительная передача
        public bool ForceTake;

        // Показывать заглавные кадры во время ожиданий
        public bool EnableShowFirst;

        // Укороченное отображение имен rpm-файлов
        public bool ShortRpmName;
        
        // Пишем в лог
        public bool Report;

        // Проверка выполнена
        public bool IsChecked;

        // Сохранения в файл данных
        public bool SaveChanged;

        // Процесс на панели расписания
        public bool InProgress;

        // Началась вставка событий
        public bool InsertStarted;

        // Оставшееся время передачи блока. Вычисляется в процессе счета
        public TimeSpan BlockRemains;

        // Пройденное время передачи блока - вычисляется в Calculate
        public TimeSpan BlockProgress;

        // Общая длительность текущего блока
        public TimeSpan BlockDuration;

        // Время последней передачи
        public DateTimeOffset LastTake;

        // Время последней конечной подготовки
        public DateTimeOffset LastBackPrepare;

        // Время начала расписания
        public DateTimeOffset StartTime;

        public DateTimeOffset LastDebug;

        // Выполняется Tick
        private bool InTick = false;

        // Расписание остановлено на ошибке
        private bool StoppedOnError = false;

        // Требуется проверка RPM
        public bool RpmCheck;

        // Диапазоны событий для проверки повторов RPM
        public List<Pair> RpmWarn;

        /// <summary>
        /// CalcAdMarks stops scanning at the first row that starts later than the current time plus
        /// this span.
        /// </summary>
        private static TimeSpan AdLimit = TimeSpan.FromSeconds(600); // 600 секунд

        /// <summary>
        /// Shared by every list because it is static; the preparation scan in Tick rechecks one
        /// Error or Invalid row while it is set and then clears it, so each setting of the flag
        /// allows a single recheck.
        /// </summary>
        public static bool ListCheck;

        /// <summary>
        /// Messages shown or logged while loading and while simulating; mFrom is formatted with the
        /// current and total counts in InsertItems, mSimulated with the hours simulated and the
        /// total hours in EvaluateIterator.
        /// </summary>
        private static TransString mFrom = "#{0} from {1}";
        private static TransString mLoading = "#Loading file";
        private static TransString mSimulated = "#Schedule execution simulated {0} hour(s) of {1} hour(s)";
        private static TransString mSimTitle = "#Restore state";
        private static TransString mSimBreak = "#Restore interrupted";

        //Событие изменения выделения, возникает даже если контрол не активен
        public event Action<AirItem> SelItemChanged;

        // Строка для конкретно-отладочных сообщений
        static private String _Warning;

        /// <summary>
        /// Добавить пару в список для проверки собитий
        /// </summary>
        public void AddRpmWarn(int l, int h)
        {
            // Ranges accumulate until AddRpmRepeat reads them; they are not removed there, and
            // their bounds are clamped to the list size only at that point.
            RpmWarn.Add(new Pair() { Low = l, High = h });
        }

        #region Inner calls

        /// <summary>
        /// Обновить строку 
        /// </summary>
        public void MarkItem(int index)
        {
            // Passes -1 as the column argument, the form ClearLate also uses for a whole row,
            // whereas MarkCell passes a Col mask for specific cells.
            Control.MarkItem(index, -1);
        }

        /// <summary>
        /// Обновить строку в заданной колонке
        /// </summary>
        private void MarkCell(int index, Col col)
        {
            // The Col value goes as its int flag mask, so combined flags repaint several cells of
            // one row in a single call.
            Control.MarkItem(index, (int)col);
        }

        /// <summary>
        /// Обновить все элементы
        /// </summary>
        public void ResetItems()
        {
            // Rebinds the whole list to the grid from position 0; used after bulk removals in
            // which row indices shift.
            Control.SetItems(this, 0);
        }

        /// <summary>
        /// Установить состояние строки
        /// </summary>
        public void SetState(int index, StateEnum state)
        {
            // Out-of-range indices and unchanged states are ignored, so Player.ChangeCount grows
            // only on a real state change and only the State cell is repainted.
            if (index < 0 || index >= Count) return;
            if (this[index].State == state) return;
            this[index].State = state;
            MarkCell(index, Col.State);
            Player.ChangeCount++;
        }

        /// <summary>
        /// Отобразить строку
        /// </summary>
        public void SetVisible(int index)
        {
            Control.ViewItem(index);
        }

        /// <summary>
        /// Отобразить выбранную строку
        /// </summary>
        public void MarkSelected()
        {
            // MarkSelected and MarkCurrent repaint the row at the stored index; callers use them
            // both before and after changing Selected or Wait so that the old and the new rows are
            // refreshed.
            MarkItem(Selected);
        }

        /// <summary>
        /// Отобразить текущую строку
        /// </summary>
        public void MarkCurrent()
        {
            MarkItem(Wait);
        }

        /// <summary>
        /// Перейти к выбранной строке
        /// </summary>
        public void SetVisibleSelected()
        {
            SetVisible(Selected);
        }

        /// <summary>
        /// Перейти к текущей строке
        /// </summary>
        public void SetVisibleCurrent()
        {
            SetVisible(Wait);
        }

        /// <summary>
        /// Обновить строки
        /// </summary>
        public void UpdateAll()
        {
            // The grid refresh is scheduled through AppTimer.DoOnce with a 0.1 argument rather
            // than run inline.
            AppTimer.DoOnce(() => Control.UpdateAll(), 0.1);
        }
        #endregion

        // Найти следующую строку с ошибкой
        public int NextError(int index)
        {
            // The start is clamped at 0, so a negative index scans from the top; there is no
            // wraparound, and -1 means no error row at or after index, unlike NextErr, which
            // cycles.
            for (int a = Common.NumericExtensions.Maxv<int>(index, 0); a < Count; a++)
            {
                if (this[a].Errors())
                    return a;
            }

            return -1;
        }

        /// <summary>
        /// WaitBlock is recomputed by Calculate, so this returns the wait row of the block found by
        /// the last Calculate; it stays row 0 when no summary span contains the current pause time.
        /// </summary>
        public AirItem CurrentBlock()
        {
            return this[WaitBlock];
        }

        /// <summary>
        /// number counts wait rows from zero. With wait rows at 0, 5 and 9, number 0 gives 0,
        /// number 2 gives 9 and number 3 gives -1; a negative number returns the first wait row.
        /// </summary>
        public int BlockPositionFromNumber(int number)
        {
            for (int a = 0; a < Count; a++)
            {
                if (this[a].IsWait())
                {
                    number--;

                    if (number < 0)
                        return a;
                }
            }

            return -1;
        }

        public int BlockPosition(int position)
        {
            // Walks up from position, clamped to the last row, to the nearest wait row at or above
            // it; a negative position skips the loop and returns -1.
            for (int a = Common.NumericExtensions.Minv<int>(position, Count - 1); a >= 0; a--)
            {
                if (this[a].IsWait())
                    return a;
            }

            return -1;
        }

        public int SummaryPosition(int position)
        {
            // Finds the first summary at or after position; a negative position starts at row 0,
            // and -1 means none follows.
            for (int a = Common.NumericExtensions.Maxv<int>(position, 0); a < Count; a++)
            {
                if (this[a].IsSummary())
                    return a;
            }

            return -1;
        }

        // Контроль изменений
        public void IncChange(int position)
        {
            // Each edit gets a new serial number, and the block containing position stores it on
            // its wait row, so a block's ChangeCount is the number of the latest edit inside it.
            // EraseList passes -1, for which BlockPosition finds no block and only the counter
            // grows.
            ChangeCount++;
            int b = BlockPosition(position);

            if (b >= 0)
                this[b].ChangeCount = ChangeCount;
        }

        public void BlockList(out string ret)
        {
            // Gathers the index of every wait row, in list order, into ret.
            SM b = SM.New;
            int a = 0;

            foreach (var i in this)
            {
                if (i.IsWait())
                {
                    b = b.Sep(" ") + a;
                }

                a++;
            }

            ret = b;
        }

        // Список состояний событий
        public void StateList(out string ret)
        {
            SM str = SM.New;
            int ind = 0;

            foreach (var item in this)
            {
                // The runtime State wins; CheckState from checking is used only when no runtime
                // state is set.
                StateEnum state = item.State == StateEnum.None ? item.CheckState : item.State;

                // Loading and ready-like states, including sealed and the glue variants, collapse
                // to one tag each; states not listed, such as None, Taked or Complete, add
                // nothing, so the output names only the indices that carry a tag.
                switch (state)
                {
                    case StateEnum.Loading:
                    case StateEnum.GlueLoading:
                        str = str.Sep(" ") - ind + ":LOAD";
                        break;

                    case StateEnum.Ready:
                    case StateEnum.GlueReady:
                    case StateEnum.Sealed:
                    case StateEnum.GlueSealed:
                        str = str.Sep(" ") - ind + ":READY";
                        break;

                    case StateEnum.Error:
                        str = str.Sep(" ") - ind + ":ERROR";
                        break;

                    case StateEnum.Invalid:
                        str = str.Sep(" ") - ind + ":INVAL";
                        break;

                    case StateEnum.Warning:
                         str = str.Sep(" ") - ind + ":WARN";
                         break;

                    case StateEnum.Play:
                        str = str.Sep(" ") - ind + ":PLAY";
                        break;
                }

                ind++;
            }

            ret = str;
        }

        public void NoEdit()
        {
        }

        public void GetStartTime()
        {
            // StartTime is the base Calculate uses for rows above Wait and the start SetItem gives
            // to every inserted row except timed waits.
            StartTime = Player.GetTime(false);
        }

        // метод визуализации
        public void SetShortRpmName(bool on)
        {
            // Only redraws rows; nothing is recalculated or saved.
            ShortRpmName = on;
            UpdateAll();
        }

        public void SetActiveRun(bool active)
        {
            // ResetCurrent reruns SetCurrent at the same Wait without pausing, which releases
            // preparations and clears row states; LastTake goes to MinValue so Tick's 500 ms hold
            // after a take does not delay the first file preparation.
            ActiveRun = active;
            ResetCurrent();
            LastTake = DateTimeOffset.MinValue;
        }

        public void SetActiveEdit(bool active)
        {
            // Reapplying the current selection lets SetSelected scroll to it and raise
            // SelItemChanged now that ActiveEdit may be true.
            ActiveEdit = active;
            SetSelected(Selected);
        }

        // Очистить список
        public void EraseList(bool save = true)
        {
            NoEdit();
            // Preparations are released, and a running list paused unless restoring, before the
            // rows are cleared, so nothing keeps working on removed rows.
            Prep.Release();
            if (ActiveRun && !Player.Restore) Player.SetPause(true, true);
            Clear();

            // The emptied list is seeded with a manual wait and a summary, the smallest valid
            // list: Wait, Selected and many loops expect a wait row at the top and a summary at
            // the end.
            Add(new AirItem(CmdEnum.WaitManual, 0));
            Add(new AirItem(CmdEnum.Summary, 0));
            this[0].Title = "* * * * *";

            Wait = Selected = 0;

            StoppedOnError = false;

            ResetItems();
            SetSelected(0);
            GetStartTime();

            // BlockPosition(-1) finds no block, so only the change counter advances.
            IncChange(-1);
            Calculate();

            // Restore passes false so erasing does not overwrite the autosave file with an empty
            // list before the saved content is inserted.
            if (save) Save();

            Report = true;

            // The error and warning cursors are cleared because the rows they pointed to are gone.
            FirstErr = FirstWarn = CurrentErr = CurrentWarn = -1;

            SetNextLabel();
        }

        // устанавливает в выделенную позицию индекс
        public void SetSelected(int index)
        {
            // The old selected row is repainted before the index moves and the new one after, so
            // both rows show the change; the index is clamped to the list, so any value is
            // accepted.
            MarkSelected(); 

            Selected = Common.NumericExtensions.Limit(index, 0, Count - 1);

            SelItem = this[Selected];

            MarkSelected();

            // Отправить уведомление о том, что произошло обновление
            if (ActiveEdit)
            {
                // Scrolling and the SelItemChanged event happen only while ActiveEdit is set;
                // otherwise Selected and SelItem still change, silently.
                SetVisible(Selected);

                if (SelItemChanged != null)
                    SelItemChanged(SelItem);
            }
        }

        // Установить текущую позицию
        public void SetCurrent(int index, bool pause = true)
        {
            // Moving Wait first releases preparations and resets every non-error row state through
            // ClearState, then pauses a running list when pause is true, so no preparation made
            // for the old position survives the jump.
            using (new Dump("AirItemList.SetCurrent"))
            {
                Prep.Release();

                ClearState();

                if (ActiveRun && pause) Player.SetPause(true, true);

                MarkCurrent();
                // The index is clamped, and a summary target moves one row on, so SetCurrent on a
                // block's summary lands on the next block's wait. With rows 0 wait, 1 item, 2
                // summary, 3 wait, SetCurrent(2) gives Wait 3; a final summary stays put because
                // the clamp holds it at Count - 1.
                Wait = Common.NumericExtensions.Limit(index, 0, Count - 1);

                if (this[Wait].IsSummary())
                    Wait = Common.NumericExtensions.Limit(Wait + 1, 0, Count - 1);

                MarkCurrent();

                if (LockRun) SetVisibleCurrent();

                TDelay.Delay(1);

                // Report is turned on again so preparation errors at the new position are
                // reported.
                Report = true;

                SetNextLabel();

                // Clearing the latch lets Tick log and raise the alarm again if the new position
                // stops on an error.
                StoppedOnError = false;
            }
        }

        public void ResetCurrent()
        {
            // Reapplies the current position without pausing; SetActiveRun uses it to reset states
            // when running is switched.
            SetCurrent(Wait, false);
        }

        private int Flag(bool? value)
        {
            // Encodes a three-way value for the AddItem command text: null gives 0, false gives 1,
            // true gives 2.
            return !value.HasValue ? 0 : value.Value ? 2 : 1;
        }

        /// <summary>
        /// Сменить режим паузы
        /// </summary>
        public void SetItemWaitType(int index, bool value)
        {
            if (index < 0 || index >= Count) return;
            // Manual and follow waits switch by changing Cmd, timed waits by switching WaitActive;
            // any other command is left alone but still goes through the change, repaint,
            // recalculation and save steps below.
            switch (this[index].Cmd)
            {
                case CmdEnum.WaitManual:
                case CmdEnum.WaitFollow:
                    this[index].Cmd = value ? CmdEnum.WaitFollow : CmdEnum.WaitManual;
                    break;
                case CmdEnum.WaitTime:
                    this[index].WaitActive = value;
                    break;
            }

            // The usual order after an edit: stamp the block, repaint the row, recompute times,
            // write the autosave, then refresh the next-take label.
            IncChange(index);
            MarkItem(index);
            Calculate();
            Save();
            SetNextLabel();
        }

        /// <summary>
        /// Установить отсчет времени до блока
        /// </summary>
        public void SetItemWaitDuration(int index, bool value)
        {
            if (index < 0 || index >= Count) return;
            // Rows for which CheckDuration is false are left untouched, and nothing is
            // recalculated or saved.
            if (!this[index].CheckDuration()) return;

            this[index].WaitDuration = value;

            IncChange(index);
            MarkItem(index);
            Calculate();
            Save();
        }

        /// <summary>
        /// Установить режим показа логотипа
        /// </summary>
        public void SetItemLogo(int index, bool? value)
        {
            if (index < 0 || index >= Count) return;
            // null passed to SetLogo, and to SetTitles below, is a separate value from false; Flag
            // encodes the three values apart.
            if (!this[index].CheckLogo()) return;
            this[index].SetLogo(value);

            IncChange(index);
            MarkItem(index);
            Calculate();
            Save();
        }

        /// <summary>
        /// Установить кадр титровальщика
        /// </summary>
        public void SetItemTitles(int index, bool? value)
        {
            if (index < 0 || index >= Count) return;
            if (!this[index].CheckTitles()) return;
            this[index].SetTitles(value);

            IncChange(index);
            MarkItem(index);

            Calculate();
            Save();
        }

        /// <summary>
        /// Установить старт ждущего переход
        /// </summary>
        public void SetItemWaitStart(int index, TimeSpan value)
        {
            if (index < 0 || index >= Count) return;
            // Only timed waits accept a start time here; for other rows the call does nothing.
            if (this[index].Cmd != CmdEnum.WaitTime) return;

            // Only the time of day matters: it is stored as DateTimeOffset.MinValue plus value and
            // Calculate rebases it with RelativeTime. A value of 18:30 becomes 18:30 on the first
            // date and is later placed at the 18:30 inside the day that begins LateHours before
            // the running time.
            this[index].StartTime = DateTimeOffset.MinValue + value;

            IncChange(index);
            MarkItem(index);

            Calculate();
            Save();
            SetNextLabel();
        }

        /// <summary>
        /// Установить точки захвата файла
        /// </summary>
        public void SetItemInOut(int index, TimeSpan vin, TimeSpan vout)
        {
            if (index < 0 || index >= Count) return;

            AirItem item = this[index];
            // EditInOut must allow in and out points for this row; otherwise the call is ignored.
            if (!item.EditInOut()) return;

            // Если это бэкграунд, отменяем подготовку
            if (index >= Wait && item.IsBack() && index <= Prep.Back) Prep.ReleaseBack(false);
            else if (index >= Wait && item.IsSound() && index <= Prep.Sound) Prep.ReleaseSound();

            item.SetInOut(vin, vout, true);

            IncChange(index);
            MarkItem(index);

            Calculate();
            Save();
        }

        public void SetItemDuration(int ARow, TimeSpan value)
        {
            if (ARow < 0 || ARow >= Count) return;

            // No editability check is made here, unlike the in/out and pause setters;
            // SetFileDuration receives the value as it is.
            this[ARow].SetFileDuration(value);

            IncChange(ARow);
            MarkItem(ARow);
            Calculate();
            Save();
        }

        public void SetItemFade(int ARow, TimeSpan value)
        {
            if (ARow < 0 || ARow >= Count) return;
            // For timed waits this field holds Preload: Tick jumps to an active timed wait once
            // its StartTime minus Preload has passed, so a 5 s value moves the jump 5 s earlier.
            if (this[ARow].Cmd == CmdEnum.WaitTime) this[ARow].Preload = value;
            else
            {
                this[ARow].SetFade(value);
            }

            IncChange(ARow);
            MarkItem(ARow);
            Calculate();
            Save();
        }

        public void SetItemStart(int ARow, TimeSpan value)
        {
            if (ARow < 0 || ARow >= Count) return;
            
            // Stored as a time of day on the first date. For rows at or after Wait that are
            // neither sealed nor forced, Calculate overwrites StartTime from the running layout,
            // so the edit holds only where Calculate keeps the row's own time.
            this[ARow].StartTime = DateTimeOffset.MinValue + value;

            IncChange(ARow);
            MarkItem(ARow);
            Calculate();
            Save();
        }

        public void SetItemWaitDecrease(int ARow, TimeSpan value)
        {
            if (ARow < 0 || ARow >= Count) return;
            if (!this[ARow].EditPause()) return;

            // A negative decrease is raised to zero, so the pause rows it applies to can only be
            // shortened by it.
            this[ARow].WaitAllDecrease = Common.NumericExtensions.Maxv(value, TimeSpan.Zero);

            IncChange(ARow);
            MarkItem(ARow);
            Calculate();
            Save();
        }

        public void SetItemName(int ARow, string value)
        {
            if (ARow < 0 || ARow >= Count) return;
            // Names change only on rows for which EditPause is false; no Calculate follows.
            if (this[ARow].EditPause()) return;
            this[ARow].SetItemName(value);

            IncChange(ARow);
            MarkItem(ARow);
            Save();
        }

        /// <summary>
        /// Установить флаг пропуска блока
        /// </summary>
        public void SetItemSkipBlock(int index, bool value)
        {
            if (index < 0 || index >= Count) return;
            // Only rows with CheckFade accept the flag; the block's change number is left as it
            // was.
            if (!this[index].CheckFade()) return;
            this[index].SkipBlock = value;

            MarkItem(index);
            Calculate();
            Save();
        }

        /// <summary>
        /// Добавить новое событие через команду
        /// </summary>
        public void NewItem(string from, bool insert, bool? logo, bool? titles, string text)
        {
            // With insert and the final row selected, the command targets the row above it: with
            // Count 10 and Selected 9 the command carries index 8.
            int index = Selected;
            if (Selected == Count - 1 && insert) index--;

            // Точку с запятой заменяем на "\a"
            StringBuilder sb = new StringBuilder(text);
            // The text travels inside a command string, so each ';' becomes '\a' here and
            // DoNewItem turns every '\a' back into ';'; a '\a' already in the text therefore also
            // comes back as ';'.
            for (int i = sb.Length - 1; i >= 0; i--)
                if (sb[i] == ';')
                    sb[i] = '\a';

            // Fields in order: the Second flag, the target index, the insert flag, Flag(logo),
            // Flag(titles) and the escaped text. The row is not added here; the request goes
            // through Commands.Command.
            string command = SM.New + "Shedule.AddItem" - Second.ToInt() - index - insert.ToInt() - Flag(logo) - Flag(titles) - sb;

            Commands.Command(from, command, true, true);
        }

        /// <summary>
        /// Добавить новое событие
        /// </summary>
        public void DoNewItem(int index, bool insert, bool? logo, bool? titles, string text)
        {
            NoEdit();
            // The target row is selected first because SetItem places the new row relative to
            // Selected and SelItem.
            if (index != Selected) SetSelected(index);

            // "\a" заменяем обратно на точку с запятой
            StringBuilder sb = new StringBuilder(text);
            for (int i = sb.Length - 1; i >= 0; i--)
                if (sb[i] == '\a')
                    sb[i] = ';';

            // Создаем item и заполняем
            AirItem item = new AirItem(CmdEnum.None, 0);
            // When FromString cannot parse the text nothing is inserted; only the selection may
            // have moved.
            if (item.FromString(sb.ToString(), null))
            {
                item.SetLogo(logo);
                item.SetTitles(titles);
                bool rpmchanged;
                // The row is fully checked, file included, before insertion; the result does not
                // stop the insertion.
                CheckItemFull(item, true, out rpmchanged);

                SetProgress(true);

                // Rows from the selection down are marked before the insertion shifts them;
                // SetProgress brackets the edit so the grid shows work in progress.
                Control.MarkBelow(Selected);
                SetItem(item, insert);
                SetSelected(Selected);
                // SetItem leaves Selected on the new row, so the range Selected to Selected + 1
                // queues exactly that row for the RPM repeat check.
                if (item.Cmd == CmdEnum.RPM)
                {
                    RpmCheck = true; AddRpmWarn(Selected, Selected + 1);
                }
                Calculate();
                Save();
                SetNextLabel();
                SetProgress(false);
            }
        }

        public bool Waiting()
        {
            // Both helpers index this[Wait] directly and expect Wait to lie inside the list.
            return this[Wait].IsWait();
        }

        public bool WaitingTime()
        {
            return this[Wait].Cmd == CmdEnum.WaitTime;
        }

        public void PauseChanged()
        {
            // When play resumes while Wait is on a manual or follow wait, Wait steps past it;
            // Tick's first check rejects a WaitManual row, so without this step play could not
            // continue from it.
            Player.ChangeCount++;
            if (Player.Paused) return;
            var item = this[Wait];
            if (item.Cmd == CmdEnum.WaitManual || item.Cmd == CmdEnum.WaitFollow) Wait++;
            SetNextLabel();
        }

        // Отпустить паузу
        public void ReleasePause()
        {
            // Clears the running pause and bumps ChangeCount; Take calls it after unpausing.
            Player.Pause.SetNone();
            Player.ChangeCount++;
        }

        // Перейти к концу блока
        // mode 0 - до повтора блока, 1 - до повтора расписания или переключения
        public void SkipBlock(int mode)
        {
            // Scans from Wait itself for the first row that ends the skip and moves there with
            // SetCurrent without pausing. Mode 0 stops at RepeatBlock, RepeatScript, SwitchShedule
            // or Summary; mode 1 passes RepeatBlock; any mode of 2 or more stops only at a
            // Summary, which SetCurrent then steps past to the next block's wait.
            for (int index = Wait; index < Count; index++)
            {
                bool skip = false;
                switch (this[index].Cmd)
                {
                    case CmdEnum.RepeatBlock:
                        skip = mode <= 0;
                        break;

                    case CmdEnum.RepeatScript:
                    case CmdEnum.SwitchShedule:
                        skip = mode <= 1;
                        break;

                    case CmdEnum.Summary:
                        skip = true;
                        break;
                }

                if (skip)
                {
                    SetCurrent(index, false);
                    break;
                }
            }
        }

        public void PrevBlock()
        {
            // Searches strictly above Wait for the nearest wait row; nothing happens when there is
            // none.
            for (int i = Wait - 1; i >= 0; i--)
            {
                if (this[i].IsWait())
                {
                    SetCurrent(i, false);
                    break;
                }
            }
        }

        // Показывает первый бэкграунд до ближайшего ожидания
        public void ShowFirst()
        {
            // Show is cleared before the search, so it stays false when no background gets shown.
            Player.Show = false;

            // The scan stops at a later manual wait, at a title-object or shout wait, or at the
            // first background, which is shown only if it is Ready. A manual wait at Wait itself
            // does not stop the scan, and the final row is never examined.
            for (int index = Wait; index < Count - 1; index++)
            {
                AirItem item = this[index];

                if (item.Cmd == CmdEnum.WaitManual && index > Wait)
                    break;

                if (item.Cmd == CmdEnum.TObjWait || item.Cmd == CmdEnum.WaitShout || item.Cmd == CmdEnum.GpiWaitShout)
                    break;

                if (item.IsBack())
                {
                    if (item.Ready())
                        Player.ShowFirst(item);
                    break;
                }
            }
        }

        // Взять в эфир
        public void Take()
        {
            // Play resumes and the pause is released, then ForceTake makes Tick take the row at
            // Wait even if it is a manual wait, not yet due or in error; Tick resets ForceTake
            // before returning.
            Player.SetPause(false, true);
            // Unless the KeepWaitOnStart setting is on, the player's wait duration is dropped
            // through NoWaitDuration.
            if (!Sets.General.KeepWaitOnStart.Val) Player.NoWaitDuration();
            ReleasePause();

            ForceTake = true;
            Tick();

            Calculate();
            Report = true;
        }

        // Изменение ожидания
        public void CheckWaitItem()
        {
            // WaitItem tracks the wait row at Wait; it becomes null off the list or on a non-wait
            // row, and the log line is written only when a different wait row becomes current.
            if (Wait < 0 || Wait >= Count)
            {
                WaitItem = null;
                return;
            }

            var item = this[Wait];
            if (item == WaitItem) return;
            if (!item.IsWait())
            {
                WaitItem = null;
                return;
            }

            WaitItem = item;

            Log.MessTimeCurrent(SM.New + "Script wait: " + Second.ToInt() - Wait + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
        }

        /// <summary>
        /// Returns true, which makes Tick set Prep.NoSeal, only while a pause is playing and it is
        /// a shout wait, a title-object pause while titling is off (unless skipdt), or, outside
        /// restore, a title-object wait or an unassigned timed title-object load that counts its
        /// duration.
        /// </summary>
        private bool PauseNoSeal(bool skipdt)
        {
            if (!Player.Pause.Play())
                return false;

            if (Player.Pause.Cmd == CmdEnum.WaitShout || Player.Pause.Cmd == CmdEnum.GpiWaitShout)
                return true;

            if (Player.Pause.IsTObj()
                && !Player.Titling && !skipdt)
                return true;

            // && binds tighter than ||, so TObjWait qualifies alone while TObjLoad also needs a
            // positive Duration, WaitDuration and no TObj; the !Player.Restore test applies to
            // both.
            if ((Player.Pause.Cmd == CmdEnum.TObjWait || Player.Pause.Cmd == CmdEnum.TObjLoad && Player.Pause.Duration > TimeSpan.Zero && Player.Pause.WaitDuration && Player.Pause.TObj == null) && !Player.Restore)
                return true;

            return false;
        }



        /// <summary>
        /// One scheduler step. It first settles a pending skip request, then, when running, takes
        /// every due row from Wait on through Player and advances Wait; it then sets
        /// Player.LastLine and, with the re-entry guard lowered, scans forward from Wait to seal
        /// ready rows and start preparations. Several branches return early and skip the scan; each
        /// early return after the guard is raised leaves InTick false.
        /// </summary>
        public void Tick()
        {
            using (Dump.Of(this.Tick))
            {
                // Запрет на повторный вход
                if (InTick) return;
                // Checked before InTick is set, so an invalid player never leaves the guard
                // raised.
                if (!Player.Valid) return;

                InTick = true;

                if (Player.SkipRequest != null)
                {
                    // The request is granted only if the requested row lies in the current block
                    // above Wait: the scan goes up from Wait - 1, stops at the first wait row and
                    // never looks at row 0. On success the block is skipped and this tick ends;
                    // otherwise the request is dropped with a log line.
                    for (int index = Wait - 1; index > 0; index--)
                    {
                        if (this[index].IsWait())
                            break;
                        if (this[index] == Player.SkipRequest)
                        {
                            Log.MessTimeCurrent("Skip block request granted");
                            Player.SkipRequest = null;
                            SkipBlock(0);
                            InTick = false;
                            return;
                        }
                    }
                    Log.MessTimeCurrent("Skip block request failed");
                    Player.SkipRequest = null;
                }

                // Settings are read once, so every step of this pass uses the same values.
                bool skiperr = Settings.Instance.General.SkipErrors.Val; // Пропускать события с ошибками
                bool alarmwd = Settings.Instance.General.AlarmWatchDogErrors.Val; // Запустить тревожный сигнал при остановке на ошибке
                bool skipdt = Settings.Instance.General.SkipDisabledTitles.Val; // Пропустить подготовку, если движок титров отключен

                // Разрешить подготовку
                Prep.EnablePrepare();

                // Checked before taking, so a pause started earlier already blocks sealing in this
                // pass.
                if (PauseNoSeal(skipdt))
                    Prep.NoSeal = true;

                // Если расписание запущено и не достигнут конец
                if (!Player.Paused && Wait < Count - 1)
                {
                    AirItem item = this[Wait];
                    SM pos = SM.New + Second.ToInt() - Wait;

                    // ForceTake bypasses every check. Otherwise the row must not be a manual wait,
                    // must be free of errors unless errors are skipped, must not be a title object
                    // in title configuration, must be a wait row while sealing is blocked, and
                    // must be due within 20 ms: with StartTime 12:00:00.000 a CurrentTime of
                    // 11:59:59.985 passes.
                    if (ForceTake || (
                            item.Cmd != CmdEnum.WaitManual
                             && (!item.ErrNoWarn() || skiperr)
                             && (!Player.InTitleConfig || !item.IsTObj())
                             && (!Prep.NoSeal || item.IsWait())
                             && Player.CurrentTime > item.StartTime - TimeSpan.FromMilliseconds(20)
                    ))
                    {
                        // The row at Wait is passed over rather than played when it is a wait, a
                        // skipped error, a SkipInOut row, a comment or a mark; Wait then moves on
                        // and item is reloaded, so the loop below starts at the next row.
                        if (
                             (
                               item.IsWait() || (item.ErrNoWarn() && skiperr)
                                || item.SkipInOut()
                                || item.Cmd == CmdEnum.Comment
                              )
                            || item.IsMark()
                        )
                        {
                            //пропуск

                            if (!Player.Restore)
                            {
                                if (!ForceTake) Log.MessTimeCurrent(SM.New + "Script skip: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                else Log.Mess(SM.New + "Skip: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                // Only errors that are not mere warnings are reported to the
                                // player.
                                if (item.ErrNoWarn())
                                {
                                    Player.ErrorReport(item);
                                }

                                if (!Player.Restore)
                                {
                                    // ProgramGuide is told about each passed row; MarkStart rows
                                    // also send a mark notice, and comments are reported when
                                    // ReportComments is on.
                                    ProgramGuide.Instance.Check(item, Wait);

                                    if (item.Cmd == CmdEnum.MarkStart) MarkNotify(Wait);

                                    if (item.Cmd == CmdEnum.Comment && Sets.Log.ReportComments.Val)
                                        Player.CommentReport(item);
                                }
                            }

                            // An error row releases all preparations before moving on.
                            if (item.Error()) Prep.Release();
                            // An active timed wait is forced on the player when it is passed.
                            if (item.Cmd == CmdEnum.WaitTime && item.WaitActive) Player.Force(item);
                            Wait++;
                            Calculate();

                            item = this[Wait];
                            SetNextLabel();
                        }

                        // After a forced take the row now at Wait, unless it is a wait or summary,
                        // gets a start of now plus the pause delay and is marked Forced; Calculate
                        // keeps that start instead of recomputing it until it is more than 0.2 s
                        // in the past.
                        if (ForceTake && !item.IsWait() && !item.IsSummary())
                        {
                            item.StartTime = Player.CurrentTime + Player.TimePauseDelay();
                            item.Forced = true;
                        }

                        // Each pass handles the row at Wait and ends with Wait++ or leaves through
                        // break or return; the final row is never processed here.
                        while (Wait < Count - 1)
                        {
                            item = this[Wait];
                            pos = SM.New + Second.ToInt() - Wait;

                            // Looks only at the next wait row. If it is an active timed wait whose
                            // StartTime minus Preload has passed while playing, force is set and
                            // repeat and switch rows are not acted on; they then go through the
                            // generic handling below.
                            bool force = false;
                            for (int index = Wait + 1; index < Count; index++)
                            {
                                if (this[index].IsWait())
                                {
                                    AirItem ex = this[index];

                                    if (ex.Cmd == CmdEnum.WaitTime && ex.WaitActive && !Player.Paused && ex.StartTime - ex.Preload < Player.CurrentTime)
                                        force = true;
                                    break;
                                }
                            }

                            if (!force)
                            {
                                // RepeatBlock jumps back to the nearest wait row above it, or to
                                // row 0, without pausing, and returns, so the preparation scan
                                // waits for the next tick.
                                if (item.Cmd == CmdEnum.RepeatBlock)
                                {
                                    if (!Player.Restore)
                                    {
                                        Log.MessTimeGet(SM.New + pos + " Repeat block jump");
                                    }

                                    for (int i = Wait - 1; i >= 0; i--)
                                    {
                                        if (this[i].IsWait())
                                        {
                                            SetCurrent(i, false);
                                            ForceTake = false;

                                            InTick = false;
                                            return;
                                        }
                                    }

                                    SetCurrent(0, false);
                                    ForceTake = false;

                                    InTick = false;
                                    return;
                                }
                                else if (item.Cmd == CmdEnum.RepeatScript)
                                {
                                    if (!Player.Restore)
                                    {
                                        Log.MessTimeGet(SM.New + pos + " Repeat script jump");
                                    }

                                    // RepeatScript restarts at row 0 the same way.
                                    SetCurrent(0, false);
                                    ForceTake = false;
                                    
                                    InTick = false;
                                    return;
                                }
                                else if (item.Cmd == CmdEnum.SwitchShedule)
                                {
                                    if (!Player.Restore)
                                    {
                                        Log.MessTimeGet(SM.New + pos + " Switch shedule jump");
                                    }

                                    // SwitchShedule moves past itself, asks AirListManager to
                                    // switch active running off unless restoring, and returns.
                                    Wait++;

                                    if (!Player.Restore)
                                        AirListManager.Instance.SwitchActiveRun(false);

                                    ForceTake = false;
                                    InTick = false;
                                    return;
                                }
                            }

                            // Title objects under title configuration and unskipped errors stop
                            // the loop; SkipInOut rows and summaries fall through to Wait++ with
                            // no action; follow waits are logged and passed.
                            if (Player.InTitleConfig && item.IsTObj())
                            {
                                // Ничего не делать в титровальной конфигурации
                                break;
                            }
                            else if (item.ErrNoWarn() && !skiperr)
                            {
                                break;
                            }
                            else if (item.SkipInOut())
                            {
                            }
                            else if (item.Cmd == CmdEnum.Summary)
                            {
                            }
                            else if (item.Cmd == CmdEnum.WaitFollow)
                            {
                                if (!Player.Restore)
                                {
                                    Log.Mess(SM.New + "Skip: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                    ProgramGuide.Instance.Check(item, Wait);
                                }
                            }
                            else if (item.Cmd == CmdEnum.WaitManual)
                            {
                                // A manual wait pauses the player and stops the loop with Wait
                                // left on the wait row.
                                Player.SetPause(true, false);

                                if (!Player.Restore)
                                {
                                    Log.MessTimeCurrent(SM.New + "Script stop: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                }
                                break;
                            }
                            else if (item.Cmd == CmdEnum.WaitTime)
                            {
                                // A timed wait not yet due within 20 ms stops the loop; once due
                                // it is forced if active, logged and passed.
                                if (Player.CurrentTime < item.StartTime - TimeSpan.FromMilliseconds(20))
                                {
                                    break;
                                }

                                if (item.WaitActive) Player.Force(item);
                                if (!Player.Restore)
                                {
                                    Log.MessTimeCurrent(SM.New + "Skip: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                }
                            }
                            else
                            {
                                // Outside restore, a file row that is neither ready nor sealed,
                                // glue states included, is not taken: sealing is blocked and the
                                // loop stops until its preparation catches up.
                                if (item.IsFile() && !Player.Restore && !item.ReadyOrGlue() && !item.SealedOrGlue())
                                {
                                    Prep.NoSeal = true;
                                    break;
                                }

                                // The same 20 ms lead as in the first check.
                                if (Player.CurrentTime < item.StartTime - TimeSpan.FromMilliseconds(20))
                                {
                                    break;
                                }

                                // Comments and marks are logged and reported but not handed to the
                                // player.
                                if (item.Cmd == CmdEnum.Comment || item.IsMark())
                                {
                                    if (!Player.Restore)
                                    {
                                        if (!ForceTake) Log.MessTimeCurrent(SM.New + "Script skip: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                        else Log.Mess(SM.New + "Skip: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                        ProgramGuide.Instance.Check(item, Wait);

                                        if (item.Cmd == CmdEnum.MarkStart) MarkNotify(Wait);

                                        if (item.Cmd == CmdEnum.Comment && Sets.Log.ReportComments.Val) Player.CommentReport(item);
                                    }
                                }
                                else if (item.State != StateEnum.Invalid)
                                {
                                    // Rows without a file become Ready before the take; during
                                    // restore every row is simply set Ready.
                                    if (!item.IsFile() && !item.ReadyOrGlue() && !item.SealedOrGlue()) item.State = StateEnum.Ready;
                                    if (!Player.Restore)
                                    {
                                        string strflags = item.StrFlags();
                                        if (!strflags.IsEmpty())
                                            Log.MessTimeCurrent(SM.New + "Flags take:  " + strflags);
                                        if (!ForceTake)  Log.MessTimeCurrent(SM.New + "Script take: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                        else Log.Mess(SM.New + "Take: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                    }
                                    else item.State = StateEnum.Ready;

                                    // Player.Take reports through was whether the background
                                    // notice must be sent; LastTake feeds the 500 ms hold before
                                    // the next file preparation.
                                    bool was = false;
                                    Player.Take(item, out was);
                                    MarkCurrent();
                                    if (was) BackNotify(Wait);
                                    LastTake = Player.CurrentTime;

                                    if (!Player.Restore)
                                    {
                                        ProgramGuide.Instance.Check(item, Wait);
                                    }

                                    // Checked again because the row just taken may itself have
                                    // started a pause that blocks sealing.
                                    if (PauseNoSeal(skipdt))
                                        Prep.NoSeal = true;
                                }

                                // Outside restore, glued followers are taken in the same tick,
                                // each starting exactly at the end of the one before: a row at
                                // 10:00:00 lasting 4 s gives the next glued row StartTime
                                // 10:00:04. The previous row returns to None and LastTake takes
                                // the follower's start.
                                if (!Player.Restore)
                                    while (Wait + 1 < Count && this[Wait + 1].Glued)
                                    {
                                        item.State = StateEnum.None;
                                        DateTimeOffset end = item.StartTime + item.Duration;
                                        Wait++;
                                        item = this[Wait];
                                        pos = SM.New + Second.ToInt() - Wait;
                                        item.StartTime = end;
                                        string strflags = item.StrFlags();
                                        if (!strflags.IsEmpty())
                                            Log.MessTimeCurrent(SM.New + "Flags take:  " + strflags);
                                        Log.MessTime(Player.Video.StartTime, SM.New + "Glue take: " + pos + " [" + item.ItemString(relative: null, shorten: false) + " ]");
                                        bool was = false;
                                        Player.Take(item, out was);
                                        MarkCurrent();
                                        if (was) BackNotify(Wait);
                                        LastTake = item.StartTime;
                                        ProgramGuide.Instance.Check(item, Wait);
                                    }

                                // Prep is told the last row taken, which after gluing is the last
                                // glued row.
                                Prep.Taken(Wait);
                                TDelay.Delay(1);
                            }

                            // Wait advances after every handled row, summaries and SkipInOut rows
                            // included.
                            Wait++;

                            // The player ticks and times are recomputed before the next row is
                            // judged, so its StartTime reflects the take just made.
                            Player.Tick();
                            Calculate();

                            // A pending titling message is sent once and its flag cleared.
                            if (Player.NeedTitleMessOn)
                            {
                                Player.NeedTitleMessOn = false;
                                Messager.Instance.Titling(true);
                            }

                            SetNextLabel();

                            // Uses the row just handled: a title-object or shout wait ends the
                            // loop and blocks sealing.
                            if (item.Cmd == CmdEnum.TObjWait || item.Cmd == CmdEnum.WaitShout || item.Cmd == CmdEnum.GpiWaitShout)
                            {
                                Prep.NoSeal = true;
                                break;
                            }

                            // A title object taken while titling is off blocks sealing of later
                            // rows unless skipdt is set.
                            if (item.IsTObj() && !item.PTitles && !skipdt)
                                Prep.NoSeal = true;

                            // Stops before an error row when errors are not skipped, leaving Wait
                            // on it.
                            if (Wait < Count - 1 && (this[Wait].ErrNoWarn() && !skiperr))
                            {
                                break;
                            }
                        }
                        // Repaints once after the loop; LockRun keeps the current row in view.
                        Player.ChangeCount++;
                        UpdateAll();
                        if (LockRun) SetVisibleCurrent();
                    }
                    else if (item.Cmd == CmdEnum.WaitManual)
                    {
                        // A manual wait that failed the first check pauses the player once nothing
                        // is left playing.
                        if (Player.RemainsAll() == TimeSpan.Zero)
                        {
                            Player.SetPause(true, true);
                            SetNextLabel();
                        }
                    }
                    else if (item.Cmd == CmdEnum.WaitTime)
                    {
                        // While a timed wait is pending and nothing plays, the first background
                        // ahead is shown when EnableShowFirst is on.
                        if (EnableShowFirst && !Player.Show && Player.RemainsAll() == TimeSpan.Zero)
                        {
                            ShowFirst();
                        }
                    }
                    else if (EnableShowFirst
                        && !Player.Show
                        && !Player.Video.Play()
                        && !Player.Sound.Play()
                        && !Player.Title.Play()
                        && Player.Pause.Play()
                        && (Player.Pause.Cmd == CmdEnum.WaitShout || Player.Pause.Cmd == CmdEnum.GpiWaitShout))
                    {
                        // Also shown during a playing shout pause while no video, sound or title
                        // channel plays.
                        ShowFirst();
                    }

                    // StoppedOnError latches, so the stop is logged and the watchdog alarm raised
                    // only once per stop; it clears as soon as item is not an unskipped error.
                    if (item.ErrNoWarn() && !skiperr)
                    {
                        //Если включена пауза на ошибке
                        if (!StoppedOnError)
                        {
                            StoppedOnError = true;
                            if (!Player.Restore)
                            {
                                Log.MessTimeCurrent(SM.New + "Script stoped on error: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                if (alarmwd) Player.AlarmWatchDog();
                            }
                        }
                    }
                    else StoppedOnError = false;
                }
                else if (!Player.Paused)
                {
                    // At the final row while playing, the player pauses once nothing remains.
                    if (Player.RemainsAll() == TimeSpan.Zero)
                    {
                        Player.SetPause(true, true);
                        SetNextLabel();
                    }
                }
                else if (EnableShowFirst && !Player.Show && Player.RemainsAll() == TimeSpan.Zero)
                {
                    // While paused, the first background ahead is shown if enabled and nothing
                    // remains.
                    ShowFirst();
                }

                // LastLine is true when Wait is the final row, when the row at Wait is a manual
                // wait, or when the next row is one; short-circuiting keeps this[Wait + 1] from
                // being read at the final row. The sealing branch below does nothing while
                // LastLine is set.
                Player.LastLine = !(Wait != Count - 1 && this[Wait].Cmd != CmdEnum.WaitManual)
                      || this[Wait + 1].Cmd == CmdEnum.WaitManual;

                // Both flags drop before the preparation scan, which runs without the re-entry
                // guard except around TestPrepare.
                ForceTake = false;
                InTick = false;

                // During restore nothing is sealed.
                if (Player.Restore) Prep.NoSeal = true;

                // Цикл подготовки
                        bool waittimehit = false;
                        // ct is read once so every row in the scan is judged against the same
                        // moment; player preparation states are refreshed first.
                        DateTimeOffset ct = Player.CurrentTime;
                        Player.GetPrepareStates();
                        // Scans from the current row to the row before the final one; SkipInOut
                        // rows are ignored.
                        for (int index = Wait; index < Count - 1; index++)
                        {
                            AirItem item = this[index];
                            var pos = SM.New + Second.ToInt() - index;
                            using (Dump.Of("AirItemList.Tick loop " + pos))
                            {


                                // Глухая пауза: сквозной переход не связанного события
                                if (item.SkipInOut())
                                {
                                    continue;
                                }


                                // Переход по ожиданию времени
                                if (index > Wait && !waittimehit && item.IsWait())
                                {
                                    // Only the first wait row after Wait is examined. An active
                                    // timed wait is jumped to once StartTime minus Preload has
                                    // passed while playing, from 19:59:55 for a 20:00:00 wait with
                                    // 5 s preload, except when the current row is a wait and the
                                    // row two above plays, or the row above is a wait and the row
                                    // three above plays. The jump forces the wait, moves Wait
                                    // there and ends the scan.
                                    if (item.Cmd == CmdEnum.WaitTime && item.WaitActive && !Player.Paused &&
                                        item.StartTime - item.Preload < ct &&
                                        !(Wait > 2 && this[Wait].IsWait() && this[Wait - 2].Play()) &&
                                        !(Wait > 3 && this[Wait - 1].IsWait() && this[Wait - 3].Play()))
                                    {
                                        Player.Force(item);
                                        SetCurrent(index, false);

                                        if (!Player.Restore)
                                        {
                                            Log.MessTimeCurrent(SM.New + "Wait time jump: " + pos +
                                                                " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                        }
                                        break;
                                    }

                                    // Any later wait row is then ignored for jumping.
                                    waittimehit = true;
                                }


                                //Разрешение/запрет на подготовку
                                if (!Prep.NoSeal)
                                {
                                    // Once NoSeal is set it stays for the rest of the scan.
                                    // Manual, shout and title-object waits set it, and a timed
                                    // wait sets it when it lies below Wait, so sealing never
                                    // passes the next wait; a title object with titling off sets
                                    // it too unless skipdt.
                                    switch (item.Cmd)
                                    {
                                        case CmdEnum.WaitTime:
                                            Prep.NoSeal = index > Wait;
                                            break;

                                        case CmdEnum.TObjWait:
                                        case CmdEnum.WaitManual:
                                        case CmdEnum.WaitShout:
                                        case CmdEnum.GpiWaitShout:
                                            Prep.NoSeal = true;
                                            break;
                                    }

                                    if (item.IsTObj() && !item.PTitles && !skipdt)
                                        Prep.NoSeal = true;
                                }

                                if (!Prep.NoSound)
                                {
                                    // NoSound is raised at the first video, sound or sound-off row
                                    // reached.
                                    switch (item.Cmd)
                                    {
                                        case CmdEnum.Video:
                                        case CmdEnum.Sound:
                                        case CmdEnum.SoundOff:
                                            Prep.NoSound = true;
                                            break;
                                    }
                                }

                                if (!Prep.NoPrep)
                                {
                                    // Shout and title-object waits stop both preparation and
                                    // sealing for every row after them.
                                    switch (item.Cmd)
                                    {
                                        case CmdEnum.TObjWait:
                                        case CmdEnum.WaitShout:
                                        case CmdEnum.GpiWaitShout:
                                            Prep.NoPrep = true;
                                            Prep.NoSeal = true;
                                            break;
                                    }
                                }

                                switch (item.State)
                                {
                                    case StateEnum.Sealed: // на паузе запечатанное событие передается по времени
                                        // A sealed row is still taken through Take2 when due while
                                        // paused.
                                        if (Player.Paused)
                                        {
                                            if (Player.CurrentTime > item.StartTime - TimeSpan.FromMilliseconds(20))
                                            {
                                                Log.Mess(SM.New + "Take on pause: " + pos + " [ " + item.ItemString(relative: null, shorten: false) + " ]");
                                                Player.Take2(item);
                                            }
                                        }

                                        break;

                                    case StateEnum.GlueSealed: // на паузе - переход к следующему событию
                                        // While paused, a glue-sealed row moves Wait one row on
                                        // through SetCurrent with pausing, and index = Count ends
                                        // the scan.
                                        if (Player.Paused)
                                        {
                                            SetCurrent(Wait + 1, true);
                                            index = Count;
                                        }

                                        break;

                                    case StateEnum.Error:
                                    case StateEnum.Invalid:
                                        // With ListCheck set, errors not skipped and outside
                                        // restore, one error row is rechecked: any row below Wait,
                                        // or the row at Wait once 10 s have passed since its
                                        // preparation error, so an error at 12:00:00 is rechecked
                                        // no earlier than 12:00:10.
                                        if (ListCheck && (index > Wait ||
                                                          index == Wait &&
                                                          item.PrepErrorTime + TimeSpan.FromSeconds(10) <
                                                          Player.CurrentTime) && !skiperr && !Player.Restore)
                                        {
                                            item.State = StateEnum.None;
                                            CheckListItem(index, true);
                                            MarkItem(index);

                                            ListCheck = false;

                                            SetNextLabel();
                                        }

                                        // Unless errors are skipped, an error row stops
                                        // preparation and sealing of every later row.
                                        if (!skiperr)
                                        {
                                            Prep.NoPrep = true;
                                            Prep.NoSeal = true;
                                        }
                                        break;

                                    case StateEnum.Taked:
                                    case StateEnum.Taked2:
                                    case StateEnum.Play:
                                    case StateEnum.Complete:
                                        break;

                                    case StateEnum.Ready:
                                        // Не на паузе и не последняя строка
                                        if (!Player.Paused && !Player.LastLine && !Prep.NoSeal && item.CanSeal() &&
                                            ct > item.StartTime - TimeSpan.FromMilliseconds(1000) &&
                                            Player.CanSeal(item))
                                        {
                                            // Sealing needs play running, no LastLine, NoSeal
                                            // clear, CanSeal on the row and the player, and the
                                            // row due within 1000 ms: a row at 12:00:05.000 may
                                            // seal after 12:00:04.000. A row that is the sound
                                            // preparation while an earlier background preparation
                                            // exists waits instead.
                                            if (index == Prep.Sound && (Prep.Back > 0 && Prep.Back < index))
                                            {
                                                // Ждем чтобы запечатать
                                            }
                                            else
                                            {
                                                Warn(item, "Seal");

                                                Player.Seal(item);

                                                BackNotify(index);

                                                Prep.Sealed(index);
                                                TDelay.Delay(1);
                                            }
                                        }

                                        break;

                                    case StateEnum.GlueReady: // Переподготовка фильма по интервалу
                                        // Films are prepared again periodically when the setting
                                        // for their kind (MPEG or other) is on and a background
                                        // preparation has already happened. When paused or the row
                                        // starts more than ReprepGuardSeconds away, and more than
                                        // ReprepIntervalMinutes passed since the last one, the
                                        // background preparation is released and Tick returns,
                                        // leaving the rest of the scan to the next tick.
                                        if (item.Cmd == CmdEnum.Film &&
                                            (item.File != null && item.File.IsMpeg
                                                ? Sets.Prepare.ReprepMpeg.Val
                                                : Sets.Prepare.ReprepAvi.Val)
                                            && LastBackPrepare > DateTimeOffset.MinValue)
                                        {
                                            if (
                                                (Player.Paused ||
                                                 item.StartTime - ct >
                                                 TimeSpan.FromSeconds(Sets.Prepare.ReprepGuardSeconds.Val))
                                                && ct - LastBackPrepare >
                                                TimeSpan.FromMinutes(Sets.Prepare.ReprepIntervalMinutes.Val))
                                            {
                                                Warn(item, "Reprepare");
                                                Log.Mess(SM.New + "Reprepare, from last " +
                                                         Timecode.MakeTime(ct - LastBackPrepare));
                                                Prep.ReleaseBack(false);
                                                LastBackPrepare = ct;
                                                return;
                                            }
                                        }

                                        break;

                                    case StateEnum.Loading: // проверка загрузки файла
                                        // After 10 s of loading one error signal is sent;
                                        // PrepareWaitCount then becomes 1 and the case no longer
                                        // matches, so it is not repeated.
                                        switch (item.PrepareWaitCount)
                                        {
                                            case 0:
                                                if ((Player.CurrentTime - item.StartPrepareTime) >
                                                    TimeSpan.FromSeconds(10))
                                                {
                                                    ErrSignal(item, "Loading 10 seconds");
                                                    item.PrepareWaitCount++;
                                                }
                                                break;
                                        }

                                        // A loading row blocks preparation and sealing of every
                                        // later row.
                                        Prep.NoSeal = true;
                                        Prep.NoPrep = true;

                                        Warn(item, "TestPrepare");
                                        // InTick is raised around TestPrepare so a Tick started
                                        // meanwhile returns at once, and lowered again afterwards.
                                        InTick = true;

                                        // если подготовка завершена
                                        if (Player.TestPrepare(item, Report && !skiperr))
                                        {
                                            // Preparation finished: times are recomputed and the
                                            // row repainted.
                                            Calculate();
                                            MarkItem(index);

                                            // Если произошел отвал
                                            if (item.Error())
                                            {
                                                // PrepErrorTime feeds the 10 s rule for rechecking
                                                // error rows; Report is turned off so later
                                                // TestPrepare calls do not report until something
                                                // sets it again.
                                                item.PrepErrorTime = Player.CurrentTime;
                                                ErrSignal(item, "Prepare error");

                                                Report = false;
                                                Prep.Error(index);
                                            }
                                            else
                                            {
                                                if (item.IsBack())
                                                {
                                                    // A successful background preparation restarts the
                                                    // re-preparation interval and calls Prep.GlueState
                                                    // with GlueReady.
                                                    LastBackPrepare = ct;
                                                    Prep.GlueState(StateEnum.GlueReady);
                                                }
                                            }

                                            // A load that passed the 10 s mark also logs its total
                                            // loading time.
                                            if (item.PrepareWaitCount > 0)
                                            {
                                                ErrSignal(item,
                                                    SM.New + "Loading time " +
                                                    Timecode.MakeTime(Player.CurrentTime - item.StartPrepareTime));
                                            }

                                            SetNextLabel();
                                            Player.ChangeCount++;
                                        }
                                        else
                                        {
                                            // состояние сброшено - ошибка подготовки
                                            if (item.State == StateEnum.None) Prep.Error(index);
                                            // иначе при долгом ожидании сбрасываем загрузку
                                            else
                                            {
                                                // Still loading: with LoadReset on and more than
                                                // LoadResetTimeoutSec seconds since the preparation
                                                // started, the row's preparation is released through
                                                // Prep.Release.
                                                if (Sets.Prepare.LoadReset.Val &&
                                                    Player.CurrentTime - item.StartPrepareTime >
                                                    TimeSpan.FromSeconds(Sets.Prepare.LoadResetTimeoutSec.Val))
                                                {
                                                    ErrSignal(item, SM.New + "Load reset after time " +
                                                                    Timecode.MakeTime(Player.CurrentTime -
                                                                                      item.StartPrepareTime));
                                                    Prep.Release(item);
                                                }
                                            }
                                        }

                                        InTick = false;

                                        break;

                                    case StateEnum.None:
                                        // Nothing is done once an earlier row has blocked
                                        // preparation.
                                        if (Prep.NoPrep) // подготовка запрещена - переходим к следующей строке
                                            break;

                                        // An unchecked row blocks preparation and sealing of
                                        // everything after it.
                                        if (!item.IsChecked) // событие еще не проверено
                                        {
                                            Prep.NoPrep = true;
                                            Prep.NoSeal = true;
                                        }
                                        else if (!item.IsFile() || item.FreeReadyTObjLoad()) // не файл или загрузка титрового объекта
                                        {
                                            // Rows without a file, or free title-object loads, are
                                            // made ready only within eight rows of Wait: with Wait
                                            // 10, rows 10 to 17. A background while
                                            // Player.DeclBack is false, or a foreground while
                                            // DeclFore is false, blocks later rows unless errors
                                            // are skipped.
                                            if ((item.FreeReady() || item.FreeReadyTObjLoad()) && index < Wait + 8)
                                            {
                                                if (item.IsBack() && !Player.DeclBack && !skiperr)
                                                {
                                                    Prep.NoPrep = true;
                                                    Prep.NoSeal = true;
                                                    break;
                                                }

                                                if (item.IsFore() && !Player.DeclFore && !skiperr)
                                                {
                                                    Prep.NoPrep = true;
                                                    Prep.NoSeal = true;
                                                    break;
                                                }

                                                bool rpmchanged;
                                                // A failed check blocks later rows unless errors are
                                                // skipped; success sets Ready only when no title
                                                // object is attached.
                                                if (!CheckItemFull(item, false, out rpmchanged))
                                                {
                                                    MarkItem(index);

                                                    if (!skiperr)
                                                    {
                                                        Prep.NoPrep = true;
                                                        Prep.NoSeal = true;
                                                    }
                                                }
                                                else
                                                {
                                                    if (item.TObj == null)
                                                        SetState(index, StateEnum.Ready);
                                                }
                                            }
                                        }
                                        else if (item.CheckErrNoWarn())
                                        {
                                            // File rows with known errors block later rows unless
                                            // errors are skipped.
                                            if (!skiperr)
                                            {
                                                Prep.NoPrep = true;
                                                Prep.NoSeal = true;
                                            }
                                        }
                                        else if (ct <= LastTake || ct - LastTake >= TimeSpan.FromMilliseconds(500))
                                        {
                                            // File preparation waits at least 500 ms after the
                                            // last take, so a take at 12:00:00.200 holds it until
                                            // 12:00:00.700; a clock at or behind LastTake also
                                            // passes. Both Prep and Player must agree before
                                            // anything starts.
                                            if (Prep.CanPrepare(item, index) && Player.CanPrepare(item, skiperr))
                                            {
                                                if (item.IsBack())
                                                {
                                                    bool rpm;
                                                    // A background is checked again with its file first;
                                                    // a failure leaves the row unprepared for this tick.
                                                    if (!CheckItemFull(item, true, out rpm))
                                                    {
                                                        MarkItem(index);
                                                        SetNextLabel();
                                                        break;
                                                    }

                                                    // A background starts one player preparation that
                                                    // also takes in every glued row after Prep.Back,
                                                    // counting them in GlueCount, and is closed with
                                                    // FinishPrepare.
                                                    Prep.Prepare(item, index);
                                                    Warn(item, "Prepare");
                                                    Player.StartPrepare(item);
                                                    MarkItem(index);

                                                    for (int ind = Prep.Back + 1;
                                                         ind < Count && this[ind].Glued;
                                                         ind++)
                                                    {
                                                        Player.AddPrepare(this[ind]);
                                                        MarkItem(ind);
                                                        Prep.GlueCount++;
                                                    }

                                                    Player.FinishPrepare();
                                                    TDelay.Delay(1);
                                                    SetNextLabel();
                                                }
                                                else
                                                {
                                                    // Other files get a single Player.Prepare call.
                                                    Prep.Prepare(item, index);
                                                    Player.Prepare(item);
                                                    MarkItem(index);
                                                    TDelay.Delay(1);
                                                }
                                            }
                                        }
                                        break;

                                    case StateEnum.Warning:
                                        break;
                                }
                            }
                        }
            }
        }

        /// <summary>
        /// Найти время относительно базового
        /// </summary>
        /// <param name="time"> Исходное время</param>
        /// <param name="basetime">Базовое время</param>
        /// <param name="late">Максимально допустимый отрыв назад</param>
        /// <returns>Время после базового</returns>
        public DateTimeOffset RelativeTime(DateTimeOffset time, DateTimeOffset basetime, TimeSpan late)
        {
            // Keeps the time of day of time on basetime's date, then shifts by one day so the
            // result lies between basetime - late and that plus 24 h. With basetime 23:00, late 2
            // h and time 01:00, the same-day 01:00 is before 21:00, so next day's 01:00 is
            // returned; a time of 22:00 stays on the same day.
            var value = basetime - basetime.TimeOfDay + time.TimeOfDay;
            var day = TimeSpan.FromHours(24);
            if (value < basetime - late)
                value += day;
            else if (value > basetime - late + day)
                value -= day;
            return value;
        }

        /// <summary>
        /// Рассчитать время всех событий
        /// </summary>
        public void Calculate()
        {
            // Recomputes every row's times in two passes. Rows above Wait keep their recorded
            // StartTime and only rebuild summary totals; rows from Wait on are laid out from the
            // current time and the player's remaining channel times. Changed cells are repainted,
            // BlockRemains, BlockProgress, BlockDuration and WaitBlock are set for the block whose
            // span holds the current pause time, and CalcStopTimes runs last.
            Glueter glue = new Glueter(Sets.Prepare.GlueFiles.Val, Sets.Prepare.GlueDuration.Val);
            TimeSpan late = TimeSpan.FromHours(Sets.Time.LateHours.Val);
            DateTimeOffset start = StartTime;
            TimeSpan duration = TimeSpan.Zero;

            BlockRemains = TimeSpan.Zero;
            BlockProgress = TimeSpan.Zero;
            BlockDuration = TimeSpan.Zero;
            WaitBlock = 0;

            AirItem item;
            DateTimeOffset now = Player.CurrentTime;
            // now + pausedelay equals CurrentPauseTime, the moment tested against each summary's
            // span.
            TimeSpan pausedelay = Player.CurrentPauseTime - now;

            // Пройденные события
            for (int index = 0; index < Wait; index++)
            {
                item = this[index];
                // Only rows that count their duration move the time on; others start together with
                // the next row.
                TimeSpan dwell = item.WaitDuration ? item.Duration : TimeSpan.Zero;

                // Ждущие события фиксируются
                if (item.IsWait())
                {
                    glue.Break();
                    duration = TimeSpan.Zero;

                    // A passed timed wait no longer counts its duration and is rebased to the
                    // running start, which then continues from it.
                    if (item.Cmd == CmdEnum.WaitTime)
                    {
                        item.WaitDuration = false;
                        start = item.StartTime = RelativeTime(item.StartTime, start, late);
                    }
                }
                // Итоговое время рассчитывается на случай возврата к прошлым блокам
                else if (item.IsSummary())
                {
                    glue.Break();

                    // A summary's StartTime is the block's end and its Duration the block total,
                    // so returning to an old block shows correct figures.
                    if (item.StartTime != start || item.Duration != duration)
                    {
                        item.StartTime = start;
                        item.Duration = duration;
                        MarkCell(index, Col.Start | Col.Length);
                    }

                    // The block holding the current pause time is the one whose summary spans
                    // StartTime - Duration to StartTime. For a block ending 12:30 and lasting 30
                    // min, a pause time of 12:10 gives BlockRemains from now to 12:30 and
                    // BlockProgress as the rest; WaitBlock becomes the wait row above that
                    // summary.
                    if (now + pausedelay <= item.StartTime && now + pausedelay >= item.StartTime - item.Duration)
                    {
                        BlockDuration = item.Duration;
                        BlockRemains = item.StartTime - now;
                        BlockProgress = BlockDuration - BlockRemains;

                        for (int i = index - 1; i >= 0; i--)
                        {
                            if (this[i].IsWait())
                            {
                                WaitBlock = i;
                                break;
                            }
                        }
                    }

                    // For a summary followed by a timed wait, LateTime is the gap from the block
                    // end to that wait: ending 12:58 before a 13:00 wait gives +2 min, ending
                    // 13:05 gives -5 min when LateHours is 1.
                    if (index < Count - 1 && this[index + 1].Cmd == CmdEnum.WaitTime)
                    {
                        DateTimeOffset wtime = RelativeTime(this[index + 1].StartTime, item.StartTime, late);
                        TimeSpan l = wtime - item.StartTime;
                        if (l != item.LateTime)
                        {
                            item.LateTime = l;
                            MarkCell(index, Col.Name);
                        }
                    }
                }
                else
                {
                    if (item.Play())
                    {
                        MarkCell(index, Col.State);
                    }

                    // A passed row's own StartTime is trusted, and the block total grows by dwell
                    // minus any crossfade overlap.
                    start = item.StartTime + dwell;
                    duration += dwell;
                    duration -= glue.Cross(item);
                    if (glue.Update) MarkCell(index, Col.Cross);
                }
            }

            // Окончания текущих передач
            DateTimeOffset time = now + Player.Remains();
            // Each channel's end is now plus its remaining time while it plays, and every end is
            // raised to at least CurrentPauseTime, so while paused upcoming rows start no earlier
            // than the pause time.
            DateTimeOffset backend = now + (Player.Video.Play() ? Player.Video.Remains : TimeSpan.Zero);
            DateTimeOffset soundend = now + (Player.Sound.Play() ? Player.Sound.Remains : TimeSpan.Zero);
            DateTimeOffset foreend = now + (Player.Title.Play() ? Player.Title.Remains : TimeSpan.Zero);
            DateTimeOffset pauseend = now + (Player.Pause.Play() ? Common.NumericExtensions.Minv(Player.Pause.Remains, Player.Pause.Duration) : TimeSpan.Zero);
            DateTimeOffset pausetime = Player.CurrentPauseTime;
            time = Common.NumericExtensions.Maxv(time, pausetime);
            backend = Common.NumericExtensions.Maxv(backend, pausetime);
            soundend = Common.NumericExtensions.Maxv(soundend, pausetime);
            foreend = Common.NumericExtensions.Maxv(foreend, pausetime);
            pauseend = Common.NumericExtensions.Maxv(pauseend, pausetime);
            // The first non-summary row at or after Wait restarts the layout at time.
            bool started = false;
            bool logo = Player.Logo;
            bool titles = Player.Titling;

            // Предстоящие события
            for (int index = Wait; index < Count; index++)
            {
                item = this[index];
                TimeSpan dwell = item.WaitDuration ? item.Duration : TimeSpan.Zero;
                TimeSpan cross = TimeSpan.Zero;

                if (!started && !item.IsSummary())
                {
                    start = time;
                    started = true;
                }

                if (item.IsWait())
                {
                    glue.Break();

                    if (item.Cmd == CmdEnum.WaitTime)
                    {
                        // A timed wait is rebased near the running time, and a timed wait in row 0
                        // also sets the list StartTime. An active wait starts at its own time even
                        // when earlier rows run late, a passive one at whichever is later, and
                        // every channel end is reset to that start.
                        DateTimeOffset wtime = RelativeTime(item.StartTime, time, late);
                        if (item.StartTime != wtime)
                        {
                            item.StartTime = wtime;
                            MarkCell(index, Col.Start);
                        }

                        if (index == 0) StartTime = item.StartTime;

                        if (item.WaitActive) start = item.StartTime;
                        else start = Common.NumericExtensions.Maxv(item.StartTime, time);

                        backend = soundend = foreend = pauseend = time = start;

                        // lateness is how far the wait's start lies from now; the current wait
                        // less than 200 ms overdue while playing shows zero, so -150 ms becomes 0
                        // while -250 ms is kept.
                        TimeSpan lateness = item.StartTime - now;
                        if (index == Wait && !Player.Paused && lateness < TimeSpan.Zero && lateness > -TimeSpan.FromMilliseconds(200))
                            lateness = TimeSpan.Zero;

                        if (lateness != item.LateTime)
                        {
                            item.LateTime = lateness;
                            MarkCell(index, Col.Length);
                        }

                        // For timed waits WaitDuration mirrors whether the player is paused.
                        if (item.WaitDuration != Player.Paused)
                        {
                            item.WaitDuration = Player.Paused;
                            MarkCell(index, Col.State);
                        }
                    }
                    else
                    {
                        // Other waits sit at the running time with zero length.
                        time = start;
                        if (item.StartTime != time || item.Duration > TimeSpan.Zero)
                        {
                            item.StartTime = time;
                            item.Duration = TimeSpan.Zero;
                            MarkCell(index, Col.Start | Col.Length);
                        }
                    }

                    // Each block's total starts again from zero.
                    duration = TimeSpan.Zero;
                }
                else if (item.IsSummary())
                {
                    glue.Break();

                    if (item.StartTime != start || item.Duration != duration)
                    {
                        item.StartTime = start;
                        item.Duration = duration;
                        MarkCell(index, Col.Start | Col.Length);
                    }

                    if (now + pausedelay <= item.StartTime && now + pausedelay >= item.StartTime - item.Duration)
                    {
                        BlockDuration = item.Duration;
                        // Same span test as for passed rows, but BlockRemains is kept between zero
                        // and BlockDuration.
                        BlockRemains = Common.NumericExtensions.Limit(item.StartTime - now, TimeSpan.Zero, BlockDuration);
                        BlockProgress = BlockDuration - BlockRemains;

                        for (int i = index - 1; i >= 0; i--)
                        {
                            if (this[i].IsWait())
                            {
                                WaitBlock = i;
                                break;
                            }
                        }
                    }

                    if (index < Count - 1 && this[index + 1].Cmd == CmdEnum.WaitTime)
                    {
                        DateTimeOffset wtime = RelativeTime(this[index + 1].StartTime, item.StartTime, late);
                        TimeSpan l = wtime - item.StartTime;
                        if (l != item.LateTime)
                        {
                            item.LateTime = l;
                            MarkCell(index, Col.Name);

                            // Отметить события, не успевающие до ожидания
                            for (int i = index - 1; !this[i].IsWait(); i--)
                            {
                                // When the gap changes, the rows of the block are marked walking
                                // up to its wait row: -2 ticks means the row starts after the
                                // timed wait, -1 tick that it ends after it, zero that it fits.
                                // These tick values are markers, not durations, and the walk
                                // relies on the block beginning with a wait row.
                                TimeSpan over = this[i].StartTime > wtime
                                    ? TimeSpan.FromTicks(-2)
                                    : this[i].StartTime + this[i].Duration > wtime
                                        ? TimeSpan.FromTicks(-1)
                                        : TimeSpan.Zero;

                                if (this[i].LateTime != over)
                                {
                                    this[i].LateTime = over;
                                    MarkCell(i, Col.Start);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An explicit Logo or Titles value becomes the running state for later rows;
                    // rows without one record the running state in PLogo and PTitles.
                    if (item.Logo.HasValue) logo = item.Logo.Value;
                    else if (item.PLogo != logo)
                    {
                        item.PLogo = logo;
                        MarkCell(index, Col.Logo);
                    }

                    if (item.Titles.HasValue) titles = item.Titles.Value;
                    else if (item.PTitles != titles)
                    {
                        item.PTitles = titles;
                        MarkCell(index, Col.Title);
                    }

                    // A sealed row keeps its StartTime and the layout snaps to it; Cross is still
                    // called so the glue chain continues, but its overlap is not applied.
                    if (item.Sealed())
                    {
                        start = time = item.StartTime;
                        glue.Cross(item);
                    }
                    else
                    {
                        // Otherwise the row starts earlier by the crossfade overlap; a change in
                        // gluing is passed to Prep.GlueUpdate and the Cross cell repainted.
                        cross = glue.Cross(item);
                        time -= cross;
                        if (glue.Update)
                        {
                            Prep.GlueUpdate(index);
                            MarkCell(index, Col.Cross);
                        }
                    }

                    if (item.Forced)
                    {
                        // A forced start is kept until it is more than 0.2 s in the past; then the
                        // flag clears and the row follows the layout again.
                        if (item.StartTime < Player.CurrentTime - TimeSpan.FromSeconds(0.2)) item.Forced = false;
                        else start = time = item.StartTime;
                    }

                    if (item.StartTime != time)
                    {
                        item.StartTime = time;
                        MarkCell(index, Col.Start);
                    }

                    // Pause rows: PauseAllFinish lasts until the latest channel end, never below
                    // zero; a TObjWait lasts its Duration while playing, else its WaitAllDecrease.
                    // The decrease is then subtracted: 5 s to the latest end with 2 s decrease
                    // gives Duration 3 s and WaitAllLate 3 s; with 7 s decrease, Duration 0 and
                    // WaitAllLate -2 s. A TObjWait not playing therefore gets zero.
                    if (item.EditPause())
                    {
                        if (item.Cmd == CmdEnum.PauseAllFinish)
                            dwell = Common.NumericExtensions.Maxv(Common.NumericExtensions.Maxv(Common.NumericExtensions.Maxv(Common.NumericExtensions.Maxv(backend, soundend), foreend), pauseend) - time, TimeSpan.Zero);
                        else if (item.Cmd == CmdEnum.TObjWait)
                            dwell = item.Play() ? item.Duration : item.WaitAllDecrease;

                        TimeSpan waitlate = dwell - item.WaitAllDecrease;
                        dwell = Common.NumericExtensions.Maxv(waitlate, TimeSpan.Zero);

                        if (dwell != item.Duration)
                        {
                            item.Duration = dwell;
                            MarkCell(index, Col.Length);
                        }

                        if (waitlate != item.WaitAllLate)
                        {
                            item.WaitAllLate = waitlate;
                            MarkCell(index, Col.Length);
                        }
                    }

                    // Channel ends use the full Duration even for rows whose dwell is zero, so a
                    // non-blocking row still occupies its channel for a later PauseAllFinish.
                    if (item.IsBack()) backend = time + item.Duration;
                    else if (item.IsFore()) foreend = time + item.Duration;
                    else if (item.IsSound()) soundend = time + item.Duration;
                    else if (item.IsPause()) pauseend = time + item.Duration;

                    // The cursor moves by dwell only; the block total adds dwell minus the
                    // crossfade overlap.
                    time += dwell;
                    start = time;
                    duration += dwell - cross;
                }
            }

            // Stop times depend on the start times just set.
            CalcStopTimes();
        }

        /// <summary>
        /// Установить смещения событий без обработки времени
        /// </summary>
        public void CalculateOffset()
        {
            // Lays out each block from zero without the clock or player state and stores every
            // row's offset from its block start in BlockOffset; a summary gets the block length.
            // It follows Calculate's rules except that a TObjWait always counts WaitAllDecrease
            // and no decrease is subtracted.
            Glueter glue = new Glueter(Sets.Prepare.GlueFiles.Val, Sets.Prepare.GlueDuration.Val);
            TimeSpan start = TimeSpan.Zero;
            TimeSpan backend = TimeSpan.Zero;
            TimeSpan soundend = TimeSpan.Zero;
            TimeSpan foreend = TimeSpan.Zero;
            TimeSpan pauseend = TimeSpan.Zero;
            int index = 0;

            foreach (AirItem item in this)
            {
                TimeSpan dwell = item.WaitDuration ? item.Duration : TimeSpan.Zero;

                if (item.IsWait())
                {
                    glue.Break();
                    // Every wait row starts a new block at zero with all channel ends cleared.
                    start = backend = soundend = foreend = pauseend = TimeSpan.Zero;

                    item.BlockOffset = TimeSpan.Zero;
                }
                else if (item.IsSummary())
                {
                    glue.Break();
                    item.BlockOffset = start;
                }
                else
                {
                    start -= glue.Cross(item);
                    if (glue.Update)
                    {
                        Prep.GlueUpdate(index);
                        MarkCell(index, Col.Cross);
                    }

                    item.BlockOffset = start;

                    if (item.EditPause())
                    {
                        if (item.Cmd == CmdEnum.PauseAllFinish)
                            dwell = Common.NumericExtensions.Maxv(Common.NumericExtensions.Maxv(Common.NumericExtensions.Maxv(Common.NumericExtensions.Maxv(backend, soundend), foreend), pauseend) - start, TimeSpan.Zero);
                        else if (item.Cmd == CmdEnum.TObjWait)
                            dwell = item.WaitAllDecrease;
                    }

                    if (item.IsBack()) backend = start + item.Duration;
                    else if (item.IsFore()) foreend = start + item.Duration;
                    else if (item.IsSound()) soundend = start + item.Duration;
                    else if (item.IsPause()) pauseend = start + item.Duration;

                    start += dwell;
                }

                index++;
            }
        }

        /// <summary>
        /// Расчитывает рекламные переходы
        /// </summary>
        public void CalcAdMarks()
        {
            // Finds the next ad break ahead within AdLimit: an ad MarkStart sets the start and id,
            // a later one replaces them, and the first other ad mark sets the end and stops.
            // Manual or shout waits and rows beyond the limit end the scan, and missing values
            // stay MinValue. When paused or at the last row SetAMark is not called, so earlier
            // marks remain.
            int count = Count - 1;
            int mid = 0;

            if (Player.Paused || Wait >= count)
                return;

            DateTimeOffset ss = DateTimeOffset.MinValue;
            DateTimeOffset se = DateTimeOffset.MinValue;
            DateTimeOffset trim = Player.CurrentTime + AdLimit;
            for (int index = Wait; index < count; index++)
            {
                AirItem item = this[index];

                if (item.Cmd == CmdEnum.WaitManual || item.Cmd == CmdEnum.WaitShout || item.Cmd == CmdEnum.GpiWaitShout)
                {
                    break;
                }

                if (item.StartTime > trim)
                {
                    break;
                }

                if (!item.IsAdMark())
                    continue;

                // Рекламный переход:
                if (item.Cmd == CmdEnum.MarkStart)
                {
                    ss = item.StartTime;
                    mid = item.MarkId;
                }
                else
                {
                    se = item.StartTime;
                    break;
                }
            }
            Player.SetAMark(ss, se, mid);
        }
        #region UIChanges

        /// <summary>
        /// Очистить состояние передач
        /// </summary>
        public void ClearState()
        {
            // Preparations are released only while running; every row not in error goes back to
            // None.
            if (ActiveRun)
            {
                Prep.Release();
            }

            foreach (AirItem item in this)
                if (!item.Error()) item.State = StateEnum.None;

            UpdateAll();
            TDelay.Delay(1);

            SetNextLabel();
            Player.ChangeCount++;
        }

        /// <summary>
        /// Очистить отставания и опережения для ожиданий по времени
        /// </summary>
        public void ClearLate()
        {
            // Only rows with a nonzero LateTime are reset and repainted.
            int index = 0;
            foreach (AirItem item in this)
            {
                if (item.LateTime != TimeSpan.Zero)
                {
                    item.LateTime = TimeSpan.Zero;
                    Control.MarkItem(index, -1);
                }
                index++;
            }
        }

        /// <summary>
        /// Выполнить проверку файлов
        /// </summary> 
        public void CheckState(bool file)
        {
            // KickTheDog calls bracket the long loop. With file set, super files and files with
            // check errors are invalidated so their data is read again; every row is then
            // rechecked and times recomputed.
            Player.KickTheDog(1000);
            Prep.Release();
            for (int i = 0; i < Count; i++)
            {
                AirItem item = this[i];

                // Сбросить сведения о файле для повторной проверки
                if (file && item.File != null && (item.File.IsSuper || item.CheckError()))
                {
                    item.File.Invalidate();
                }

                CheckListItem(i, file);
            }

            Player.ChangeCount++;
            Calculate();
            UpdateAll();
            Player.KickTheDog(0);
            TDelay.Delay(1);
        }

        /// <summary>
        /// Выполнить проверку состава аудиодорожек
        /// </summary>
        public void CheckWavState()
        {
            // Files with a wav mode or a language list are invalidated and their rows marked
            // unchecked with no error text; the list flag drops too, so CheckUnchecked picks them
            // up one by one later.
            Player.KickTheDog(1000);
            Prep.Release();
            foreach (AirItem item in this)
                if (item.File != null && (item.File.WavMode != WavModeEnum.No || item.File.Langs.Count > 0))
                {
                    item.File.Invalidate();
                    item.IsChecked = false;
                    item.ErrorText = null;

                    IsChecked = false;
                }
            Player.ChangeCount++;
            UpdateAll();
            Player.KickTheDog(0);
            TDelay.Delay(1);
        }

        /// <summary>
        /// Обновить состояние подготовок
        /// </summary>
        public void CheckTObj(TObjFace info)
        {
            // With info null every title-object row is rechecked; otherwise only rows whose Target
            // matches info.Name. Their file data is invalidated and state reset before the check.
            Prep.ResetTitles(info);

            for (int i = 0; i < Count; i++)
            {
                AirItem item = this[i];
                if (item.IsTObj())
                {
                    if (info == null || item.Target == info.Name)
                    {
                        if (item.File != null) item.File.Invalidate();
                        item.State = StateEnum.None;
                        CheckListItem(i, true);
                    }
                }
            }

            Player.ChangeCount++;
            Calculate();
            UpdateAll();
            TDelay.Delay(1);
        }

        /// <summary>
        /// Обновить состояние событий RPM
        /// </summary>
        public void CheckRpm(RpmList list)
        {
            // Only RPM rows from this list's server whose PostPlay2 matches the setting, or is
            // unset, are rechecked without file checks; RpmCheck is raised afterwards.
            string server = list.Sets.Server.Str;

            bool postmode2 = list.Sets.PostPlay2.Val;

            Player.KickTheDog(1000);

            for (int i = 0; i < Count; i++)
            {
                AirItem item = this[i];

                if (item.Rpm != null && item.Rpm.Server == server && (item.Rpm.PostPlay2 == postmode2 || !item.Rpm.PostPlay2.HasValue))
                {
                    CheckListItem(i, false);
                }
            }

            Player.ChangeCount++;
            Calculate();
            UpdateAll();
            Player.KickTheDog(0);
            TDelay.Delay(1);
            RpmCheck = true;
        }

        /// <summary>
        /// Рассчитать времена остановки титров с учетом бэкграундов
        /// </summary>
        public void CalcStopTimes()
        {
            // A passed OffTime is cleared first. Nothing more happens unless running, outside
            // restore and with titling on; InitCalcStop runs before the titling test.
            if (Messager.Instance.OffTime <= Player.CurrentTime)
            {
                Messager.Instance.OffTime = DateTimeOffset.MinValue;
            }

            DateTimeOffset bstart = DateTimeOffset.MinValue;

            if (!ActiveRun)
            {
                return;
            }

            if (Player.Restore)
            {
                return;
            }

            Player.InitCalcStop();

            if (!Player.Titling) // пока титровальщик не задействован...
            {
                return; // ... бессмысленно что-то считать.
            }

            // While playing and not in an untimed pause, timed rows ahead are scanned up to an
            // untimed row or a passed timed wait. With the background on, rows that turn titles
            // off schedule a stop of all titles at their start and the earliest becomes bstart;
            // title-object off or abort rows schedule a stop at StartTime plus FadeDuration.
            if (!Player.Paused && (!Player.Pause.Play() || !Player.Pause.IsUntimed()))
            {
                for (int index = Wait; index < Count - 1; index++)
                {
                    AirItem item = this[index];

                    // Событие без времени - дальше не считаем
                    if (item.IsUntimed())
                        break;

                    // Ожидание по времени уже прошло
                    if (item.Cmd == CmdEnum.WaitTime && item.StartTime < Player.CurrentTime)
                        break;

                    if (Player.EnBack) // если включен бэкграунд -
                    {
                        if (item.Titles == false) // событие выключает титры
                        {
                            Player.SetCalcStopAll(item.StartTime, TimeSpan.FromMilliseconds(100)); // 100 мс
                            if (bstart == DateTimeOffset.MinValue || item.StartTime < bstart)
                                bstart = item.StartTime;
                        }
                    }

                    if (item.Cmd == CmdEnum.TObjOff || item.Cmd == CmdEnum.TObjAbort)
                        Player.SetCalcStop(item.Target, item.StartTime + item.FadeDuration, item.FadeDuration);
                    else if (item.Cmd == CmdEnum.TObjGroupOff || item.Cmd == CmdEnum.TObjGroupAbort)
                        Player.SetCalcStopGroup(item.Target, item.StartTime + item.FadeDuration, item.FadeDuration);
                }
            }

            // With the background on, titling is turned off at bstart, or everything is exited
            // when no row turns titles off; without it all titles stop at the current OffTime.
            if (Player.EnBack) // если бэкграунд включен
            {
                if (bstart != DateTimeOffset.MinValue)
                {
                    // выключить титры к началу ближайшего выключения
                    Messager.Instance.TitlingOff(bstart);
                }
                else
                {
                    //... иначе - выключить всё.
                    Messager.Instance.Exit();
                }
            }
            else
            {
                Player.SetCalcStopAll(Messager.Instance.OffTime, TimeSpan.FromMilliseconds(100));
            }
        }
        #endregion

        #region Items
        #region SubFunctions
        /// <summary>
        /// Keeps a stored index on the same row after RemoveAt(place): only indices after place
        /// move up by one. With Wait 5, removing row 3 gives 4, while removing row 5 leaves 5, now
        /// on the row that followed.
        /// </summary>
        private void DecIndex(ref int index, int place)
        {
            if (index > place) index--;
        }
        /// <summary>
        /// For an insert at place, indices at or after place grow by one: Wait 5 becomes 6 for an
        /// insert at 5. SetItem passes place + 1 so a Wait equal to place stays and points at the
        /// new row.
        /// </summary>
        private void IncIndex(ref int index, int place)
        {
            if (index >= place) index++;
        }
        #endregion

        /// <summary>
        /// Удаляет элемент, который расположен под курсором
        /// </summary>
        public void DeleteItem()
        {
            // Late marks are cleared, the block stamped and rows below the selection marked before
            // anything is removed.
            ClearLate();
            Report = true;
            RpmCheck = true;
            IncChange(Selected);
            Control.MarkBelow(Selected);

            // From the first row, rows 0 and 1 are removed, each in turn at row 0, only when at
            // least four rows exist and row 2 is a wait, so only a first block with a single row
            // between its wait and the next wait can go.
            if (Selected == 0)
            {
                if (Count < 4) return; // Нельзя удалить единственный блок в списке
                if (!this[2].IsWait()) return;
                LogDelete(Selected, Selected);
                RemoveAt(Selected);
                DecIndex(ref Wait, Selected);
                Prep.DecIndex(Selected);
                RemoveAt(Selected);
                DecIndex(ref Wait, Selected);
                Prep.DecIndex(Selected);

                SetSelected(Selected);
                Save();
                SetNextLabel();
                Control.UpdateItems();
            }
            else
            {
                // Не удаляем последний - он нужен для учета длительности последнего блока
                if (Selected == Count - 1) return;
                // The final row and summaries are never deleted.
                if (SelItem.Cmd == CmdEnum.Summary) return;

                Prep.Changed(Selected);
                int reportindex = Selected;
                // Deleting a wait that follows a summary also removes that summary, joining the
                // two blocks; the log still names the index originally selected.
                if (SelItem.IsWait() && this[Selected - 1].IsSummary())
                {
                    Selected--;
                    RemoveAt(Selected);
                    DecIndex(ref Wait, Selected);
                    Prep.DecIndex(Selected);
                }

                LogDelete(Selected, reportindex);
                RemoveAt(Selected);
                DecIndex(ref Wait, Selected);
                Prep.DecIndex(Selected);

                SetSelected(Selected);
                Save();
                SetNextLabel();
            }
        }

        /// <summary>
        /// Удалить элемент
        /// </summary>
        public void DeleteItem(int index)
        {
            // Selects the row first, since DeleteItem always acts on Selected.
            NoEdit();
            if (Selected != index) SetSelected(index);
            DeleteItem();
            Control.UpdateItems();
        }

        /// <summary>
        /// Удалить элементы выше указанного
        /// </summary>
        public void DeleteItemsAbove(int index)
        {
            NoEdit();
            if (Selected != index) SetSelected(index);
            // Rows 0 and 1 have nothing above to delete; selecting the final row erases the whole
            // list.
            if (Selected <= 1)
                return;

            // Если вообще всё - просто зачищаем лист.
            if (Selected == Count - 1)
            {
                EraseList();
            }
            else
            {
                // Preparations are released only when the cut lies below Wait.
                if (Selected > Wait) Prep.Release();

                index = Selected;
                // Если это не блок, а событие - открутить до блока (включая сам блок)
                if (!this[index].IsWait())
                {
                    // From a non-wait row, rows between it and its block's wait are removed first,
                    // moving Selected up; then everything above that wait goes, so it becomes row
                    // 0. With rows 0 wait, 1 a, 2 summary, 3 wait, 4 b, 5 c, 6 summary and
                    // Selected 5, row 4 is removed, then rows 0 to 2, leaving wait, c, summary
                    // with Selected 1.
                    index--;
                    while (!this[index].IsWait())
                    {
                        RemoveAt(index);
                        DecIndex(ref Wait, index);
                        Prep.DecIndex(index);
                        DecIndex(ref Selected, index);
                        index--;
                    }
                }

                // Удаление собранных выше элементов
                if (index > 0)
                {
                    for (int i = 0; i < index; i++)
                    {
                        // Each removed top row lowers Wait and Selected by one, never below zero.
                        DecIndex(ref Wait, 0);
                        Prep.DecIndex(0);
                        DecIndex(ref Selected, 0);
                    }

                    RemoveRange(0, index);
                }

                ResetItems();
                SetSelected(Selected);
                IncChange(Selected - 1);
                Save();
                SetNextLabel();
                RpmCheck = true;
            }
        }

        /// <summary>
        /// Удаляет элементы ниже указанного включительно
        /// </summary>
        public void DeleteItemsBelow(int index)
        {
            NoEdit();
            if (Selected != index) SetSelected(index);

            // If Wait lies below the selection the list moves there with pausing; otherwise Prep
            // is told about the cut.
            if (Wait > Selected) SetCurrent(Selected, true);
            else
            {
                Prep.Below(Selected);
            }

            // The final row is kept unless the selection is itself a summary, which then becomes
            // the last row. With seven rows and row 4 selected, only row 5 is removed.
            index = this[Selected].IsSummary() ? Count - 1 : Count - 2;
            while (index > Selected)
            {
                RemoveAt(index);
                index--;
            }

            // Wait is clamped to the shortened list.
            Wait = Common.NumericExtensions.Limit(Wait, 0, Count - 1);

            ResetItems();

            SetSelected(Selected);

            IncChange(Selected);
            Save();
            SetNextLabel();

            RpmCheck = true;
        }

        /// <summary>
        /// Удалить элементы
        /// </summary>
        public void DeleteItems(int finish)
        {
            if (finish <= Selected)
                return;
        }
        #endregion

        #region AddEvents
        /// <summary>
        /// Устновить ожидание по времени
        /// </summary>
        public void SetWaitTime(TimeSpan cross)
        {
            // These add a wait through NewItem with the current InsertMode; the timed-wait text
            // carries the given cross value in brackets.
            NewItem("Button ", InsertMode, null, null, String.Format("wait time 0 [{0}]", Timecode.MakeFade(cross)));
        }

        /// <summary>
        /// Установить ожидание ручного выполнения
        /// </summary>
        public void SetWaitManual()
        {
            NewItem("Button ", InsertMode, null, null, "wait operator");
        }

        /// <summary>
        /// Установить слепое ожидание
        /// </summary>
        public void SetWaitFollow()
        {
            NewItem("Button ", InsertMode, null, null, "wait follow");
        }

        /// <summary>
        /// Вставить событие в позицию выделения
        /// </summary>
        public void SetItem(AirItem item, bool insert)
        {
            // A row with a file makes the list unchecked. Rows other than timed waits start at the
            // list StartTime until Calculate places them; while Player.DeclBack is false, titles
            // and logo settings are dropped.
            if (item.File != null) IsChecked = false;
            Report = true;
            if (item.Cmd != CmdEnum.WaitTime) item.StartTime = StartTime;
            if (!Player.DeclBack)
            {
                item.Titles = null;
                item.Logo = null;
            }

            int place;
            // Placement: on a summary the row goes before it; on a wait it goes after it, or
            // replaces it when a wait is added without insert; on another row it goes after it
            // with insert, or replaces it through DeleteItem otherwise.
            if (SelItem.IsSummary())
            {
                place = Selected;
            }
            else if (SelItem.IsWait())
            {
                // Замена ожидания
                if (item.IsWait() && !insert)
                {
                    // A replaced wait returns here, with no IncChange and no Prep update.
                    this[Selected] = SelItem = item;
                    ClearLate();
                    return;
                }
                place = Selected + 1;
            }
            else if (insert)
            {
                place = Selected + 1;
            }
            else
            {
                DeleteItem();
                place = Selected;
            }

            // Новый блок получает свою итоговую строку
            if (item.IsWait())
            {
                // A new wait first gets a summary at place to close the block above. With rows 0
                // wait, 1 a, 2 summary and row 1 selected, adding a wait gives 0 wait, 1 a, 2
                // summary (new), 3 wait (new), 4 summary.
                ClearLate();
                Insert(place, new AirItem(CmdEnum.Summary, 0));
                IncIndex(ref Wait, place + 1);
                Prep.IncIndex(place);
                place++;
            }

            if (place >= Wait)
            {
                Prep.Insert(item, place);
            }

            // If the row at Wait is sealed and the new row goes exactly there, Wait moves past the
            // new row so the sealed row stays current; otherwise Wait would point at the inserted
            // row.
            int shift = Wait == place && this[Wait].Sealed() ? 1 : 0;
            Insert(place, item);
            IncIndex(ref Wait, place + 1);
            Wait += shift;
            Prep.IncIndex(place);
            Selected = place;
            SelItem = item;
            IncChange(place);
        }

        private string CmdNum(int num)
        {
            // These helpers build parts of the command text: a zero number, mark-in or fade adds
            // nothing, and a zero duration is written as "0".
            return num > 0 ? num.ToString() : "";
        }

        private string CmdMarkIn(TimeSpan value)
        {
            return value.Ticks > 0 ? (string)(SM.New + " <" + Timecode.MakeTime(value) + '>') : "";
        }

        private string CmdDuration(TimeSpan value)
        {
            return value.Ticks > 0 ? Timecode.MakeTime(value) : "0";
        }

        private string CmdFade(TimeSpan value)
        {
            return value.Ticks > 0 ? (string)(SM.New + " [" + Timecode.MakeFade(value) + ']') : "";
        }

        /// <summary>
        /// Добавить произвольное событие
        /// </summary>
        public void SetCustom(AirItem item)
        {
            // Reuses the item's own command text, so the row is rebuilt by parsing in DoNewItem.
            NewItem("CustomPage ", InsertMode, null, null, item.ItemString(null, false));
        }

        /// <summary>
        /// Добавить команду
        /// </summary>
        public void SetCmd(string cmd, int num, TimeSpan duration, TimeSpan fade, bool? logo, bool? titles, string title, bool insert = false)
        {
            // The insert argument forces insertion even while InsertMode is off.
            string text = SM.New + cmd + CmdNum(num) - CmdDuration(duration) + CmdFade(fade) - title;
            NewItem("Button ", insert || InsertMode, logo, titles, text);
        }

        /// <summary>
        /// Добавить файл
        /// </summary>
        public void SetFile(PageSet type, string filename, TimeSpan markin, TimeSpan duration, TimeSpan fade, bool? logo, bool? titles, string title)
        {
            SM cmd = "";
            switch (type)
            {
                // A schedule file replaces the whole list through ReadFromFile instead of being
                // added as a row.
                case PageSet.Schedule:
                    ReadFromFile(filename);
                    return;

                case PageSet.Pict:
                    cmd = "picture";
                    break;

                case PageSet.AlphaPict:
                    cmd = "title";
                    break;

                case PageSet.Film:
                    cmd = "movie";
                    break;

                case PageSet.AlphaFilm:
                    cmd = "titleMovie";
                    break;

                case PageSet.Sound:
                    cmd = "sound";
                    break;

                case PageSet.TitleScript:
                    cmd = "titleScript";
                    break;

                default:
                    cmd = type.ToString();
                    break;
            }

            // With a title the command word gets the "ex" suffix and the quoted title goes before
            // the file name.
            bool ex = !title.IsEmpty();
            cmd = cmd + (ex ? "ex" : null) + CmdMarkIn(markin) - CmdDuration(duration) + CmdFade(fade) - (ex ? title.Quoted() : null) - filename;
            NewItem("FilePage ", InsertMode, logo, titles, cmd);
        }

        /// <summary>
        /// Добавить команду вспышки
        /// </summary>
        public void SetShoutCmd(string cmd, string text)
        {
            NewItem("FilePage ", InsertMode, null, null, cmd + " " + text);
        }

        /// <summary>
        /// Добавить команду группы титровых объектов
        /// </summary>
        public void SetTObjGroup(string text)
        {
            NewItem("FilePage ", InsertMode, null, null, text);
        }

        /// <summary>
        /// Добавить фрагмент RPM
        /// </summary>
        public void SetRpm(string name, string id, TimeSpan duration, bool? logo, bool? titles)
        {
            // RPM fragments are added as "rpmfragment" with duration, name and id.
            string text = string.Format("rpmfragment {0} {1} {2}", CmdDuration(duration), name, id);
            NewItem("FilePage ", InsertMode, logo, titles, text);
        }

        /// <summary>
        /// Добавить команду титрового объекта
        /// </summary>
        public void SetTObj(string cmd, string id, string name, TimeSpan markin, TimeSpan duration, TimeSpan fade, string title = null)
        {
            // Shared by all title-object and mark commands; id goes in braces, and a title, when
            // given, selects the "ex" form as in SetFile.
            bool ex = !title.IsEmpty();
            string text = SM.New + cmd + (ex ? "ex" : null) - '{' + id + '}' + CmdMarkIn(markin) - CmdDuration(duration) + CmdFade(fade) - (ex ? title.Quoted() : null) - name;
            NewItem("FilePage ", InsertMode, null, null, text);
        }

        public void SetTObjLoad(string id, string name, TimeSpan markin, TimeSpan duration, TimeSpan fade, string title)
        {
            // The wrappers below differ only in the command word; those without timing pass zero,
            // which the helpers omit or write as "0".
            SetTObj("titleObjLoad", id, name, markin, duration, fade, title);
        }

        public void SetTObjOn(string id, TimeSpan duration, TimeSpan fade)
        {
            SetTObj("titleObjOn", id, "", TimeSpan.Zero, duration, fade, null);
        }

        public void SetTObjOff(string id, TimeSpan duration, TimeSpan fade)
        {
            SetTObj("titleObjOff", id, "", TimeSpan.Zero, duration, fade, null);
        }

        public void SetTObjAbort(string id, TimeSpan duration, TimeSpan fade)
        {
            SetTObj("titleObjAbort", id, "", TimeSpan.Zero, duration, fade, null);
        }

        public void SetTObjGroupOn(string id, TimeSpan duration, TimeSpan fade)
        {
            SetTObj("titleObjGroupOn", id, "", TimeSpan.Zero, duration, fade, null);
        }

        public void SetTObjGroupOff(string id, TimeSpan duration, TimeSpan fade)
        {
            SetTObj("titleObjGroupOff", id, "", TimeSpan.Zero, duration, fade, null);
        }

        public void SetTObjGroupAbort(string id, TimeSpan duration, TimeSpan fade)
        {
            SetTObj("titleObjGroupAbort", id, "", TimeSpan.Zero, duration, fade, null);
        }

        public void SetTObjReset(string id)
        {
            SetTObj("titleObjReset", id, "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, null);
        }

        public void SetTObjWait(string id)
        {
            SetTObj("titleObjWait", id, "", TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, null);
        }

        // Начало метки
        public void SetMarkStart(string id, string name)
        {
            SetTObj("markstart", id, name, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, null);
        }

        // Конец метки
        public void SetMarkStop(string id, string name)
        {
            SetTObj("markstop", id, name, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, null);
        }
        #endregion

        #region LIST
        /// <summary>
        /// Установить сообщение - коммент
        /// </summary>
        public void SetComment()
        {
            SetCmd("comment", 0, TimeSpan.Zero, TimeSpan.Zero, (bool?)null, (bool?)null, null);
        }

        /// <summary>
        /// Установить "команду" паузы
        /// </summary>
        public void SetPause()
        {
            SetCmd("pause", 0, TimeSpan.FromSeconds(1), TimeSpan.Zero, null, null, null);
        }

        /// <summary>
        /// Добавить переключение видео
        /// </summary>
        public void SetVideoThrough(int num)
        {
            SetCmd("video", num, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.1), null, null, null);
        }

        /// <summary>
        /// Добавить видео по умолчанию
        /// </summary>
        public void SetVideoDefault(int num)
        {
            SetCmd("default", num, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.1), null, null, null);
        }

        /// <summary>
        /// Добавить выключение звука
        /// </summary>
        public void SetSoundOff()
        {
            SetCmd("soundOff", 0, TimeSpan.Zero, TimeSpan.Zero, null, null, null);
        }
        #endregion

        /// <summary>
        /// Отключение титра
        /// </summary>
        public void SetTitleOff(TimeSpan duration, TimeSpan fade, bool insert = false)
        {
            SetCmd("titleOff", 0, duration, fade, null, null, null, insert: insert);
        }

        #region File

        /// <summary>
        /// Читает плэйлист из файла и пишет все возможные коды ошибок
        /// </summary>
        private bool ReadFile(string name, out string value, bool report = false)
        {
            // Reads with the system default encoding; any exception is logged, optionally shown,
            // and reported as false with value null.
            value = null;
            try
            {
                value = File.ReadAllText(name, Encoding.Default);
                return true;
            }
            catch (Exception e)
            {
                string text = string.Format(" Read file error\n{0}\n{1}", name, e.Message);
                Log.MessTimeCurrent(text);
                if (report) NotifyWindow.Error(text);
            }

            return false;
        }

        /// <summary>
        /// Записать строку в файл и генерировать и залогировать все возможные ошибки
        /// </summary>
        private bool WriteFile(string name, string value, Encoding en, bool report = false)
        {
            // Any exception is logged, optionally shown, and turned into false; callers decide
            // whether that matters.
            try
            {
                File.WriteAllText(name, value, en);
                return true;
            }
            catch (Exception e)
            {
                string text = string.Format(" Save file error\n{0}\n{1}", name, e.Message);
                Log.MessTimeCurrent(text);
                if (report) NotifyWindow.Error(text);
            }

            return false;
        }
        #endregion
        #region SerIteration
        /// <summary>
        /// Сохраняет расписание в файл
        /// </summary>
        public void SaveToFile(string name, bool report)
        {
            NoEdit();
            PathInfo path = name;

            // relative is the target directory with a trailing backslash, passed to the writers
            // for building file paths.
            string relative = path.Directory.With('\\');
            var sb = new StringBuilder();
            var enc = Encoding.Default;

            // The format follows the extension: .csv gives the print list and .airx XML in UTF-16,
            // anything else the command list; both text formats use the default encoding.
            if (path.Ext == ".csv")
                GetPrintList(sb, relative);
            else if (path.Ext == ".airx")
            {
                GetXmlList(sb, relative);
                enc = Encoding.Unicode;
            }
            else
                GetCmdList(sb, relative);

            WriteFile(name, sb.ToString(), enc, report);
        }

        // Загрузить расписание из файла
        public void ReadFromFile(string name)
        {
            // A missing file is only logged and the list is left as it was; otherwise the list is
            // erased, which also writes the autosave, and refilled.
            if (!File.Exists(name))
            {
                Log.MessTimeCurrent(SM.New + "File not exist" - name);
                return;
            }

            EraseList();
            InsertFromFile(name, true);
            AppTimer.DoOnce(UpdateAll, 0.1);
        }

        /// <summary>
        /// Вставить из файла
        /// </summary>
        public void InsertFromFile(string name, bool erase = false)
        {
            NoEdit();
            string list;
            if (!ReadFile(name, out list)) return;

            PathInfo path = name;
            // During restore no progress text is passed, so ProgressItems inserts inline without a
            // dialog.
            string progress = Player.Restore ? null : name;
            string relative = path.Directory.With('\\');

            // Only .airx is read as XML; every other file is parsed as command lines.
            if (path.Ext == ".airx") InsertXMLList(list, relative, erase, progress);
            else InsertCmdList(list, relative, erase, progress);

            Player.ChangeCount++;
            TDelay.Delay(1);
            Save();
            SetNextLabel();
            RpmCheck = true;
        }

        /// <summary>
        /// Читает расписание в формате xml
        /// </summary>
        public void ReadFromXml(string xml)
        {
            EraseList();
            InsertFromXml(xml, true);
        }

        /// <summary>
        /// Вставить из xml
        /// </summary>
        public void InsertFromXml(string xml, bool erase = false)
        {
            NoEdit();
            // An empty progress text is not null, so an XML string of 100 or more elements still
            // shows the progress dialog.
            InsertXMLList(xml, null, erase, "");
            Player.ChangeCount++;
            TDelay.Delay(1);
            Save();
            SetNextLabel();
            RpmCheck = true;
        }

        /// <summary>
        /// Выбрать список в простом формате
        /// </summary>
        public void GetPrintList(StringBuilder sb, string relative = null)
        {
            // Rows whose print string is empty are left out.
            foreach (AirItem item in this)
            {
                string str = item.ItemPrintString(relative);
                if (!str.IsEmpty()) sb.AppendLine(str);
            }
        }

        /// <summary>
        /// Собрать список в формате команд
        /// </summary>
        public void GetCmdList(StringBuilder sb, string relative = null)
        {
            // Summaries become blank lines; explicit Logo and Titles values are written as
            // separate lines before their row, which ParseCmd reads back and applies to the next
            // row.
            bool updir = Settings.Instance.General.EnableUpRelativePaths.Val;

            foreach (AirItem item in this)
            {
                if (item.IsSummary())
                    sb.AppendLine();
                else
                {
                    if (item.Logo == true)
                        sb.AppendLine("logoOn");
                    else if (item.Logo == false)
                        sb.AppendLine("logoOff");

                    if (item.Titles == true)
                        sb.AppendLine("titlingOn");
                    else if (item.Titles == false)
                        sb.AppendLine("titlingOff");

                    sb.AppendLine(item.ItemString(relative, updir));
                }
            }
        }

        /// <summary>
        /// Собрать список в XML 
        /// </summary>
        public void GetXmlList(StringBuilder sb, string relative = null)
        {
            // Same layout as the command list, but logo and titles are not written separately and
            // rows with empty XML are left out.
            bool updir = Settings.Instance.General.EnableUpRelativePaths.Val;

            foreach (AirItem item in this)
            {
                if (item.IsSummary())
                {
                    sb.AppendLine();
                }
                else
                {
                    string xml = item.ItemXMLString(relative, updir, prefix: null);

                    if (!xml.IsEmpty())
                        sb.AppendLine(xml);
                }
            }
        }

        /// <summary>
        /// Парсер кода комманд сериализированного в строку
        /// </summary>
        private IEnumerable<AirItem> ParseCmd(string[] ss, string relative)
        {
            // Lazy: rows are produced only while the caller enumerates. Lines are trimmed and the
            // flag lines matched by prefix regardless of case; pending logo and titles values
            // apply to the next line that parses and are then cleared. Lines that do not parse
            // produce nothing and keep pending values.
            AirItem item = new AirItem(CmdEnum.None, 0);
            bool? logo = null, titles = null;

            foreach (string l in ss)
            {
                string s = l.Trim(); string sl = s.ToLowerInvariant();

                if (sl.StartsWith("logoon"))
                    logo = true;
                else if (sl.StartsWith("logooff"))
                    logo = false;
                else if (sl.StartsWith("titlingon"))
                    titles = true;
                else if (sl.StartsWith("titlingoff"))
                    titles = false;
                else if (item.FromString(s, relative))
                {
                    item.SetLogo(logo);
                    item.SetTitles(titles);
                    yield return item;
                    titles = logo = null;
                    item = new AirItem(CmdEnum.None, 0);
                }
            }
        }

        /// <summary>
        /// Парсер XML-кода сериализированного в строку
        /// </summary>
        private IEnumerable<AirItem> ParseXml(List<XElement> ss, string relative)
        {
            // Lazy like ParseCmd; each element that parses yields its item and a fresh one is
            // started.
            AirItem item = new AirItem(CmdEnum.None, 0);
            foreach (XElement l in ss)
            {
                if (item.FromXml(l, relative))
                {
                    yield return item;
                    item = new AirItem(CmdEnum.None, 0);
                }
            }
        }

        /// <summary>
        /// Вставить события с отчетом о ходе
        /// </summary>
        private IEnumerable<object> InsertItems(IEnumerable<AirItem> items, bool erase, int count, string text)
        {
            // Lazy, so nothing is inserted until ProgressItems enumerates it. When erasing, a
            // leading wait replaces the manual wait in row 0; every other row goes through SetItem
            // with insert, which leaves the selection on the new row, so rows keep their file
            // order. Progress is reported per inserted row against count.
            IsChecked = false;
            int index = 0;
            var progress = new ProgressInfo { Total = count };

            foreach (AirItem item in items)
            {
                if ((index == 0) && erase && item.IsWait())
                {
                    this[0] = SelItem = item; // ожидание занимает место первой строки
                }
                else
                {
                    SetItem(item, true);
                }

                index++;
                InsertStarted = true;
                progress.Current = index;
                progress.Message = ((SM.New + text).SepLine() + mFrom.Format(index, count));
                yield return progress;
            }
        }

        /// <summary>
        /// Passes through every (pack + 1)th progress object after recalculating, scrolling and
        /// refreshing; with pack 20 the dialog is updated after items 21, 42 and so on. The closing
        /// refresh runs only when enumeration reaches the end.
        /// </summary>
        private IEnumerable<object> InsertUpdateItems(IEnumerable<object> insert, int pack)
        {
            var cnt = 0;

            foreach (object str in insert)
            {
                cnt++;
                if (cnt > pack)
                {
                    cnt = 0;
                    Calculate();
                    SetVisibleSelected();
                    Control.UpdateItems();
                    yield return str;
                }
            }

            Calculate();
            SetVisibleSelected();
            Control.UpdateItems();
        }

        private void SetProgress(bool on)
        {
            // Repaints the selected row and the grid so the in-progress state shows.
            InProgress = on;
            MarkSelected();
            Control.UpdateItems();
        }

        private void ProgressItems(IEnumerable<object> items, string name, int count)
        {
            // Loads without a name or under 100 lines run inline. Larger ones use the progress
            // dialog with a pack size of count / 50 kept between 20 and 100: 1000 lines give 20,
            // 3000 give 60, 10000 give 100.
            if (name == null || count < 100)
            {
                foreach (object o in items) { }
                Calculate();
                Control.UpdateItems();
            }
            else
            {


                TDelay.Delay(10000);

                SetProgress(true);

                if (!ProgressDialog.Show(mLoading, InsertUpdateItems(items, Common.NumericExtensions.Limit(count / 50, 20, 100))))
                {
                    // When the dialog reports an interruption, a Loading.Break command is sent
                    // through Commands.
                    Commands.Command("LoadProgressDialog", "Loading.Break", true, true);
                }

                SetProgress(false);
                TDelay.Delay(1);
            }

            // DoCheck runs on both paths after insertion.
            Control.DoCheck();
        }

        /// <summary>
        /// Вставить элементы из текстового списка
        /// </summary>
        public void InsertCmdList(string list, string relative = null, bool erase = false, string progress = null)
        {
            // count is the number of lines, including lines that produce no row, so the total may
            // exceed the rows inserted.
            string[] ss = list.SplitLines();
            ProgressItems(InsertItems(ParseCmd(ss, relative), erase, ss.Length, progress), progress, ss.Length);
        }

        /// <summary>
        /// Вспомогательная функция, вставляющая xml список 
        /// </summary>
        public void InsertXMLList(string list, string relative = null, bool erase = false, string progress = null) 
        {
            List<XElement> xelems = null;

            try
            {
                // A parse error is logged with the progress text and nothing is inserted.
                xelems = XmlFragments.Parse(list, 0);
            }
            catch (Exception e)
            {
                Log.MessTimeCurrent(SM.New + "XML parse error" - progress + SM.NL + e.Message);
                return;
            }

            TransString message;
            // A failed instance check is only logged; insertion goes ahead.
            if (!MediaFileChecker.CheckScheduleInstance(xelems, out message))
                Log.Mess(message.Default);

            ProgressItems(InsertItems(ParseXml(xelems, relative), erase, xelems.Count, progress), progress, xelems.Count);
        }
        #endregion
        /// <summary>
        /// Сохранить расписание в файл сохранения
        /// </summary>
        public void Save()
        {
            // Nothing is written when settings forbid saving or no save name exists. The autosave
            // is always XML without relative paths, in UTF-16; SaveString keeps the text and
            // SaveChanged flags it.
            if (!Sets.CanSave)
                return;

            if (SaveName.IsEmpty())
                return;

            StringBuilder sb = new StringBuilder();
            GetXmlList(sb);
            SaveString = sb.ToString();
            SaveChanged = true;

            WriteFile(SaveName, SaveString, Encoding.Unicode);
        }

        /// <summary>
        /// Восстановить расписание из файла сохранения
        /// </summary>
        public void Restore()
        {
            // Returns silently when there is no save name or the file cannot be read.
            if (SaveName.IsEmpty())
                return;

            string value;
            if (!ReadFile(SaveName, out value))
                return;

            Restore(value);
        }

        /// <summary>
        /// Восстановить расписание из строки
        /// </summary>
        public void Restore(string list)
        {
            // KickTheDog calls bracket the reload. The list is erased without saving, so the saved
            // file is not overwritten, then the XML is inserted inline with no progress dialog and
            // SaveString takes the input.
            Player.KickTheDog(10000);
            EraseList(false);
            InsertXMLList(list, null, true, null);
            SaveString = list;
            SaveChanged = true;
            Player.KickTheDog(0);
        }

        #region Evaluate
        /// <summary>
        /// Вычислить состояние
        /// </summary>
        public void Evaluate()
        {
            // The info timer is paused during the simulation. A false result means the dialog was
            // interrupted, which is logged and shown; the player state is restored either way and
            // preparations released.
            MainWindow.Info.Instance.PauseTimer(true);

            bool b = ProgressDialog.Show(mSimTitle, EvaluateIterator());

            if (!b)
            {
                Log.Mess(mSimBreak.Default);
                NotifyWindow.Error(mSimBreak);
            }

            Player.RestoreState(b);

            Prep.Release();

            MainWindow.Info.Instance.PauseTimer(false);
        }

        public IEnumerable<object> EvaluateIterator()
        {
            // Total is the number of started hours since the restore time: 5.3 hours give 6.
            double hours = (Player.CurrentTime.DateTime - Player.RestoreCurrentTime.DateTime).TotalHours;
            var progress = new ProgressInfo { Total = (int)Math.Ceiling(hours) };

            Player.GetTime(true);
            Autoloader.Instance.CheckRestore(Player.CurrentTime.DateTime, Player.RestoreCurrentTime.DateTime);

            // When not paused, the clock is set back to the restore time and Tick is replayed,
            // each step setting the clock to the start of the row at Wait, until that start
            // reaches the real time, a manual wait, an unskipped error, a pause, or a step that
            // leaves Wait unchanged. A jump back recalculates, and one progress step is yielded
            // per simulated hour.
            if (!Player.Paused)
            {
                DateTimeOffset current = Player.CurrentTime;

                Player.CurrentTime = Player.RestoreCurrentTime;
                Player.CurrentPauseTime = Player.RestoreCurrentTime;

                Player.ShiftBlockTime = current + TimeSpan.FromSeconds(60);

                DateTimeOffset report = Player.CurrentTime + TimeSpan.FromHours(1);

                Calculate();
                Tick();

                while (!Player.Paused && Wait < Count - 1 && this[Wait].StartTime < current)
                {
                    if ((this[Wait].Cmd == CmdEnum.WaitManual) || (this[Wait].Errors() && !Sets.General.SkipErrors.Val))
                    {
                        break;
                    }

                    Player.CurrentTime = this[Wait].StartTime;

                    int oldWait = Wait;
                    Tick();


                    if (Wait == oldWait)
                        break;
                    if (Wait < oldWait)
                        Calculate();

                    if (Player.CurrentTime >= report)
                    {
                        progress.Current++;

                        var msg = mSimulated.Format(progress.Current, hours.ToFixed(1));
                        Log.Mess(msg.Default);

                        progress.Message = msg;
                        report += TimeSpan.FromHours(1);

                        yield return progress;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Делает активным все ожидания.
        /// </summary>
        public void MakeWaitsActive()
        {
            // Every timed wait becomes active; times are not recalculated.
            foreach (AirItem item in this)
                if (item.Cmd == CmdEnum.WaitTime)
                    item.WaitActive = true;
            UpdateAll();
        }

        /// <summary>
        /// Проверяет являются ли ошибки частичными и выполняет проверку
        /// </summary>
        public void CheckPartialErrors()
        {
            // While running, preparations are released first; the final row is never rechecked.
            if (ActiveRun)
            {
                Prep.Release();
                Player.ReleaseFrom();
            }

            for (int i = 0; i < Count - 1; i++)
            {
                if (this[i].File != null && this[i].File.PartialError)
                    CheckListItem(i, true);
            }
        }

        /// <summary>
        /// Проверяет наличие флагов ошибок
        /// </summary>
        public bool CheckErrorsExist()
        {
            // Returns false only when CheckErrors found no error; otherwise file rows with check
            // errors are rechecked and true is returned whatever the new results.
            if (FirstErr < 0) return false;

            // Перепроверить события с ошибками файлов
            for (int i = 0; i < Count - 1; i++)
            {
                if (this[i].File != null && this[i].CheckError())
                    CheckListItem(i, true);
            }

            return true;
        }

        // Отметить повторы RPM-фрагментов
        public void CheckRpmRepeatItem(Dictionary<Guid, AirItem> basa, AirItem item)
        {
            // The dictionary is filled across calls and can span lists. The first row with an id
            // is stored with ScriptRepeat false; each later row with that id marks itself and the
            // stored row, so with one id at rows 3, 7 and 9 all three end up marked. Flags clear
            // only when an id is first seen, so a reused dictionary keeps earlier marks.
            if (item.Rpm == null) return;

            AirItem i;
            if (basa.TryGetValue(item.Rpm.Id, out i))
            {
                i.ScriptRepeat = true;
                item.ScriptRepeat = true;
            }
            else
            {
                item.ScriptRepeat = false;
                basa.Add(item.Rpm.Id, item);
            }
        }

        /// <summary>
        /// Проверяет повторы RPM-фрагментов
        /// </summary>
        public void CheckRpmRepeatList(Dictionary<Guid, AirItem> basa)
        {
            foreach (AirItem item in this)
                CheckRpmRepeatItem(basa, item);
        }

        /// <summary>
        /// Проверяет период события
        /// </summary>
        public bool CheckPeriodical(int index)
        {
            // Indices past the end give false. With the schedule limit on, rows starting more than
            // the set hours ahead are not checked and give false.
            if (index >= Count) return false;

            var sprep = Settings.Instance.Prepare;
            if (sprep.CheckScheduleLimit.Val)
            {
                int hours = Settings.Instance.Prepare.CheckScheduleLimitHours.Val;
                if (this[index].StartTime > Player.CurrentTime + TimeSpan.FromHours(hours)) return false;
            }

            CheckListItem(index, true);
            MarkItem(index);
            Player.ChangeCount++;

            return true;
        }


        // Проверяет первое непроверенное событие, начиная с текущего
        public bool CheckUnchecked()
        {
            // IsChecked caches a full pass: once a pass finds nothing, later calls return at once
            // until something clears the flag. At most one row is checked per call, searching from
            // Wait down, then from the top.
            if (IsChecked) return false;

            IsChecked = true;

            // Up to down:
            for (int index = Wait; index < Count; index++)
            {
                if (!this[index].IsChecked)
                {
                    IsChecked = false;
                    CheckUnchecked(index);
                    return true;
                }
            }

            for (int i = 0; i < Wait; i++)
            {
                if (!this[i].IsChecked)
                {
                    IsChecked = false;
                    CheckUnchecked(i);
                    return true;
                }
            }

            return false;
        }


        // Проверить событие, для файлов запускается AirCheckTask
        public void CheckUnchecked(int n)
        {
            if (n >= Count) return;

            AirItem item = this[n];

            TObjFace tobj = null;
            // A row whose target title object is unknown is marked Invalid and counted as checked
            // at once; for title-object loads the found object is attached.
            if (item.Target != null)
            {
                if (!Player.CheckTitleNames(item.Target))
                {
                    item.ErrorText = "Title object not found";
                    item.CheckState = StateEnum.Invalid;
                    item.IsChecked = true;
                    Player.ChangeCount++;
                    MarkItem(n);
                    return;
                }

                tobj = Player.FindTitleName(item.Target);
                if (item.IsTObjLoad()) item.TObj = tobj;
            }

            // Rows without a file are checked here synchronously; rows with a file wait until
            // their directory is connected, staying unchecked so a later call retries them, and
            // are otherwise handed to a new AirCheckTask.
            if (item.File == null)
            {
                bool rpmchanged;
                CheckItemFull(item, false, out rpmchanged);
                item.IsChecked = true;
                Player.ChangeCount++;
                MarkItem(n);
            }
            else
            {
                // Wait for server connection
                if (!item.File.IsDirectoryConnected())
                    return;

                new AirCheckTask(this, n, tobj);
            }
        }


        // Проверка элемента списка
        public bool CheckListItem(int n, bool file)
        {
            AirItem state = this[n];
            // A snapshot taken before the check is compared after it; false means neither the
            // checked data nor IsChecked changed.
            AirItemCheckStruct struct_backup = new AirItemCheckStruct(state);

            Warn(state, SM.New + "Check" - n);

            bool lastIsChecked = state.IsChecked;
            bool rpmchanged;
            CheckItemFull(state, file, out rpmchanged);

            bool changed = struct_backup.Changed() || rpmchanged;

            if (!changed && lastIsChecked == state.IsChecked)
                return false;

            if (state.Cmd == CmdEnum.RPM) RpmCheck = true;
            Player.ChangeCount++;

            // Changes are signalled with a description; while running, Prep learns of the change
            // and a ready or error row returns to None so it is prepared again.
            if (changed) ErrSignal(state, struct_backup.ChangeString(rpmchanged));

            MarkItem(n);
            if (ActiveRun)
            {
                Prep.Changed(n);
                if (state.Ready() || state.Errors()) state.State = StateEnum.None;
            }

            return true;
        }


        // Полная проверка события
        public bool CheckItemFull(AirItem item, bool file, out bool rpmchanged)
        {
            // Any row left unchecked also marks the whole list unchecked.
            bool ret = Player.CheckItemFull(item, file, out rpmchanged);
            if (!item.IsChecked) IsChecked = false;
            return ret;
        }

        // Передает события из отмеченных диапазонов на проверку повторов RPM
        public void AddRpmRepeat()
        {
            foreach (AirItemList.Pair pair in RpmWarn)
            {
                // Ranges are clamped to 0..Count with High excluded: a pair 5..6 with Count 4
                // becomes 4..4 and adds nothing.
                int low = Common.NumericExtensions.Limit(pair.Low, 0, Count);
                int high = Common.NumericExtensions.Limit(pair.High, 0, Count);

                for (int i = low; i < high; i++)
                    AirListManager.Instance.AddRpmRepeat(this[i]);
            }
        }

        /// <summary>
        /// Выполняет проверку элементов типа RPM
        /// </summary>
        public void CheckRpm()
        {
            // Every RPM row is rechecked without file checks.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Cmd == CmdEnum.RPM)
                    CheckListItem(i, false);
            }
        }

        /// <summary>
        /// Сдвинуть время
        /// </summary>
        public void TimeShift(int index, TimeSpan shift)
        {
            // Only timed waits from index on move; other rows follow through Calculate.
            for (int i = index; i < Count - 1; i++)
            {
                if (this[i].Cmd == CmdEnum.WaitTime)
                    this[i].StartTime += shift;
            }

            Calculate();
            UpdateAll();
            Save();
        }

        /// <summary>
        /// Переименовать файл
        /// </summary>
        public bool RenameFile(string oldname, string newname)
        {
            // Non-file and RPM rows are skipped and names compared ignoring case. Rows in a state
            // other than None, Taked or Taked2 are not renamed and make the result false.
            bool noerror = false;
            for (int i = 0; i < Count; i++)
            {
                AirItem item = this[i];

                if (!item.IsFile() || item.Cmd == CmdEnum.RPM)
                    continue;

                if (!oldname.EqualsNoCase(item.FileStr()))
                    continue;

                switch (item.State)
                {
                    case StateEnum.None:
                    case StateEnum.Taked:
                    case StateEnum.Taked2:
                        break;

                    default:
                        noerror = true;
                        continue;
                }

                item.SetFile(newname);
                MarkItem(i);
                IsChecked = false;
            }

            SetSelected(Selected);

            return !noerror;
        }

        /// <summary>
        /// Переименовать файл в строке
        /// </summary>
        public int RenameFileAtLine(int line, string oldname, string newname)
        {
            // Results: -1 when the line is out of range or not a renameable file, 0 when the name
            // differs, -2 when the row's state forbids renaming, 1 after renaming.
            if (line < 0 || line >= Count) return -1;

            AirItem item = this[line];

            if (!item.IsFile() || item.Cmd == CmdEnum.RPM) return -1;

            if (!oldname.EqualsNoCase(item.FileStr())) return 0;

            switch (item.State)
            {
                case StateEnum.None:
                case StateEnum.Taked:
                case StateEnum.Taked2:
                    break;

                default:
                    return -2;
            }

            item.SetFile(newname);

            MarkItem(line);

            if (line == Selected) SetSelected(Selected);

            IsChecked = false;

            return 1;
        }
        #region Replacement
        // Количество обменов
        public int CountReplace(string file, string target)
        {
            // Counts rows that CanReplace for target and whose file name matches ignoring case.
            int count = 0;
            foreach (AirItem item in this)
            {
                if(item.CanReplace(target))
                    if (file.EqualsNoCase(item.FileStr()))
                        count++;
            }

            return count;
        }

        /// <summary>
        /// Заменить файл на новый во всех совпадающих событиях
        /// </summary>
        public void ReplaceFile( string oldname, string newname, TimeSpan duration, string target, string title)
        {
            // While running, preparations are released. Every non-error row returns to None, not
            // only the replaced ones; matched rows get the new file with in point and in/out flag
            // reset, plus the given duration and title.
            if (ActiveRun)
            {
                Prep.Release();
                Player.ReleaseFrom();
            }

            foreach (AirItem item in this)
            {
                if (!item.Error())
                    item.State = StateEnum.None;

                if (item.CanReplace(target))
                    if (oldname.EqualsNoCase(item.FileStr()))
                    {
                        item.SetFile(newname);
                        item.In = TimeSpan.Zero;
                        item.InOutSetted = false;
                        item.SetFileDuration(duration);
                        item.Title = title;
                    }
            }

            Calculate();
            UpdateAll();
            Save();
            SetSelected(Selected);
            TDelay.Delay(1);
            IsChecked = false;
        }

        /// <summary>
        /// Удалить события с файлом
        /// </summary>
        public void DeleteFile(string oldname, string target = null)
        {
            if (ActiveRun)
            {
                Prep.Release();
                Player.ReleaseFrom();
            }

            // Walks from the end so removals do not shift rows still to be visited; Selected and
            // Wait are adjusted with DecIndex.
            for (int i = Count - 1; i >= 0; i--)
            {
                AirItem item = this[i];
                if (item.CanReplace(target))
                    if (oldname.EqualsNoCase(item.FileStr()))
                    {
                        RemoveAt(i);
                        DecIndex(ref Selected, i);
                        DecIndex(ref Wait, i);
                    }
            }

            Calculate();
            UpdateAll();
            Save();
            SetSelected(Selected);
            TDelay.Delay(1);
        }
        #endregion

        /// <summary>
        /// Получить ошибки
        /// </summary>
        public void CheckErrors(out bool err, out bool warn)
        {
            // Finds the first error and the first warning and stops once both are known; error RPM
            // rows above Wait are not counted. Cursors reset when nothing is found, and while
            // running the alarm follows the error result.
            FirstErr = FirstWarn = -1;

            for (int index = 0; index < Count; index++)
            {
                if (FirstErr < 0 && this[index].ErrNoWarn() && !(this[index].Cmd == CmdEnum.RPM && index < Wait))
                {
                    FirstErr = index;
                    if (FirstWarn >= 0)
                        break;
                }

                if (FirstWarn < 0 && this[index].Warning())
                {
                    FirstWarn = index;
                    if (FirstErr >= 0)
                        break;
                }
            }

            err = FirstErr >= 0;
            warn = FirstWarn >= 0;

            if (!err) CurrentErr = -1;
            if (!warn) CurrentWarn = -1;

            if (ActiveRun) Player.SetAlarm(err);
        }

        /// <summary>
        /// Найти следующую строку с ошибкой
        /// </summary>
        public int NextErr()
        {
            // Cycles through error rows from the one after CurrentErr, then back to FirstErr: with
            // errors at rows 2 and 5, calls give 2, 5, 2.
            if (FirstErr < 0) return -1;

            for (int i = CurrentErr + 1; i < Count; i++)
            {
                if (this[i].ErrNoWarn())
                {
                    CurrentErr = i;
                    return i;
                }
            }

            CurrentErr = FirstErr;
            return CurrentErr;
        }

        /// <summary>
        /// Найти следующую строку с предупреждением
        /// </summary>
        public int NextWarn()
        {
            // Works like NextErr for warning rows.
            if (FirstWarn < 0) return -1;

            for (int i = CurrentWarn + 1; i < Count; i++)
            {
                if (this[i].Warning())
                {
                    CurrentWarn = i;
                    return i;
                }
            }

            CurrentWarn = FirstWarn;
            return CurrentWarn;
        }

        /// <summary>
        /// Установить надпись о следующей передаче
        /// </summary>
        public void SetNextLabel()
        {
            // Only while running: the label gets the row at Wait and the first background at or
            // after it, or null.
            if (!ActiveRun)
                return;

            AirItem next = this[Wait];
            AirItem back = null;
            for (int i = Wait; i < Count; i++)
            {
                if (this[i].IsBack())
                {
                    back = this[i];
                    break;
                }
            }

            Player.SetNextLabel(next, back);
        }

        /// <summary>
        /// Перейти к строке с ошибкой
        /// </summary>
        public void SetVisibleError()
        {
            if (FirstErr >= 0) SetVisible(NextErr());
        }

        /// <summary>
        /// Перейти к строке с предупреждением
        /// </summary>
        public void SetVisibleWarning()
        {
            if (FirstWarn >= 0) SetVisible(NextWarn());
        }

        /// <summary>
        /// Проверить наличие аттрибутов
        /// </summary>
        public bool CheckAttributes()
        {
            foreach (AirItem item in this)
                if (item.Attributes.Count > 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Отправить уведомление о бэкграунде
        /// </summary>
        public void BackNotify(int index)
        {
            using (Dump.Of(SM.New + "AirItemList.BackNotify" - index))
            {
                // Row 0 and the final row never notify.
                if (index < 1 || index >= Count - 1)
                    return;

                AirItem item = this[index];
                if (item.IsBack() && Player.NeedBackNotify())
                {
                    // Вычислить предыдущие комментарии
                    SM prevcomments = "";
                    // Comment rows directly above the background are collected nearest first, so
                    // they appear in reverse list order; comment rows directly below follow after
                    // one "<after/>" line.
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (this[i].Cmd != CmdEnum.Comment)
                            break;
                        prevcomments += this[i].ItemXMLString(null, false, null) + SM.NL;
                    }

                    // Все комментарии за активным бэкграундом, через "после"
                    bool commentisadded = false;
                    for (int i = index + 1; i <= Count - 1; i++)
                    {
                        if (this[i].Cmd != CmdEnum.Comment)
                            break;
                        if (!commentisadded)
                        {
                            prevcomments += "<after/>" + SM.NL;
                            commentisadded = true;
                        }
                        prevcomments += this[i].ItemXMLString(null, false, null) + SM.NL;
                    }

                    // Добавить комментарии перед текущим заголовком.
                    if (item.Items.Count > 0)
                    {
                        // With items of its own the background carries the comments and writes
                        // itself into the buffer; the comments are appended to the buffer in every
                        // case.
                        item.Items.Comments = prevcomments;
                        item.AddItemTo(Player.BackNotifyBuf, 0, null);
                    }

                    Player.BackNotifyBuf.Append(prevcomments);

                    // Следующая передача - следующий бэкграунд
                    item.Items.Next = null;
                    // The next background from ProgramGuide is added with the "next_" prefix,
                    // nested in this item when it has more than one item, else appended on its
                    // own.
                    int num = 0;
                    AirItem next = ProgramGuide.NextBack(index, ref num);
                    if (next != null)
                    {
                        var nextnotify = NextNotify(next, "next_");

                        if (item.Items.Count > 1)
                        {
                            item.Items.Next = nextnotify;
                            item.AddSelfAndItemTo(Player.BackNotifyBuf, 1, "next_");
                        }
                        else
                        {
                            Player.BackNotifyBuf.Append(nextnotify);
                        }
                    }
                    else
                    {
                        if (item.Items.Count > 1)
                        {
                            item.AddSelfAndItemTo(Player.BackNotifyBuf, 1, "next_");
                        }
                    }

                    // For pending searches, later backgrounds are visited one by one; each search
                    // matched by a file's Slini is reported with that row and removed. The loop
                    // ends when searches run out, no background follows, or NextBack does not
                    // advance, which nextindex detects; the parameter index is reused as the
                    // moving cursor.
                    int nextindex = index;
                    var s = Player.SearchBackNotify().ToList();
                    while (s.Count > 0)
                    {
                        next = ProgramGuide.NextBack(index, ref index);
                        if (next == null) break;
                        if (index <= nextindex) break;
                        nextindex = index;

                        if (next.File != null)
                        {
                            for (int a = 0; a < s.Count; a++)
                            {
                                string str = null;
                                if (next.File.Slini.Check(s[a], ref str))
                                {
                                    Player.AddSearchNotify(s[a], str, next);
                                    s.RemoveAt(a);
                                    a--;
                                }
                            }
                        }
                    }

                    Player.BackNotify();
                }
            }
        }

        // Уведомление о следующей передаче
        private string NextNotify(AirItem next, string prefix)
        {
            // Writes the row header, then the file's items when it has any, otherwise the row's
            // own items, all with the prefix.
            if (next == null) return null;

            StringBuilder sb = new StringBuilder();
            next.AddTo(sb, null, false, prefix);
            if (next.File != null && next.File.Items.Count > 0)
            {
                next.AddCheckItemTo(sb, 0, prefix);
            }
            else if (next.Items.Count > 0)
            {
               next.AddItemTo(sb, 0, prefix);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Produces the same output as NextNotify.
        /// </summary>
        private string SearchNotify(AirItem next, string prefix)
        {
            if (next == null) return null;

            StringBuilder sb = new StringBuilder();
            next.AddTo(sb, null, false, prefix);
            if (next.File != null && next.File.Items.Count > 0)
            {
                next.AddCheckItemTo(sb, 0, prefix);
            }
            else if (next.Items.Count > 0)
            {
                next.AddItemTo(sb, 0, prefix);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Убрать предупреждения и вернуть длительность файлов
        /// </summary>
        public void ClearWarnings()
        {
            // Rows with a Warning check state lose it and their text, and file rows get the file's
            // duration back.
            foreach (AirItem item in this)
            {
                if (item.CheckState == StateEnum.Warning)
                {
                    item.CheckState = StateEnum.None;
                    item.ErrorText = "";
                    if (item.File != null) item.SetFileDuration(item.File.Duration);
                }
            }

            UpdateAll();
            Player.ChangeCount++;
        }

        /// <summary>
        /// Написать в лог о удалении строки
        /// </summary>
        public void LogDelete(int index, int reportindex)
        {
            // Logs the text of the row at index under reportindex, which DeleteItem uses when it
            // removes a summary before the chosen wait.
            Log.Mess(SM.New + "Deleted" - Second.ToInt() - reportindex - this[index].ItemString(null, false));
        }

        /// <summary>
        /// DEBUG
        /// </summary>
        public void Warn(AirItem item, string what)
        {
            // Stores the latest debug line in a static shared by all lists; each call replaces the
            // previous one, and ErrSignal writes it out at most once.
            _Warning = SM.New + "DebugInfo1: " + Timecode.MakeTime(Player.CurrentTime.TimeOfDay) - item.ItemString(null, false) - what;
        }

        public void ErrSignal(AirItem item, string what)
        {
            // A pending Warn line is flushed to Trace before this signal is logged, then cleared.
            if (_Warning != null)
            {
                Common.Trace.WriteLine(_Warning);
                _Warning = null;
            }
            string s = SM.New + "DebugInfo2: " + Timecode.MakeTime(Player.CurrentTime.TimeOfDay) - item.ItemString(null, false) - what;
            Log.DebugInfo(s);
        }

        /// <summary>
        /// Отправить уведомление о метке
        /// </summary>
        private void MarkNotify(int index)
        {
            // Same bounds as BackNotify. The closing mark is found through ProgramGuide; an
            // unclosed mark is only logged, otherwise the mark is sent with its length in seconds
            // from start row to closing row.
            if (index < 1 || index >= Count - 1)
                return;

            SM wait = SM.New + Second.ToInt() - index;

            AirItem item = this[index];
            if (item.Cmd == CmdEnum.MarkStart && Player.NeedBackNotify())
            {
                int num = 0;
                AirItem next = ProgramGuide.CloseMark(index, ref num);

                if (next == null)
                {
                    Log.Mess(SM.New + "Unclosed mark:" - wait - "[" - item.ItemString(null, false) - "]");
                    return;
                }

                TimeSpan dur = next.StartTime - item.StartTime;
                SM count = SM.New + Second.ToInt() - num;

                Player.MarkNotify(item.Mark, dur.TotalSeconds);

                Log.Mess(SM.New + "Mark Start:" - wait - "[" - item.ItemString(null, false) - "]");
                Log.Mess(SM.New + "Mark Stop:" - count - "[" - next.ItemString(null, false) - "]");
                Log.Mess(SM.New + "Mark duration:" - Timecode.MakeTime(dur));
            }
        }

        /// <summary>
        /// Скопировать время начала выделенной строки в буфер обмена
        /// </summary>
        public void CopyStart()
        {
            if (Selected < 0 || Selected >= Count)
                return;
            // Only the time of day is copied, not the date.
            Clipboard.SetText(Timecode.MakeTime(this[Selected].StartTime.TimeOfDay, 0));
        }

        /// <summary>
        /// Скопировать продолжительность выделенной строки в буфер обмена
        /// </summary>
        public void CopyDuration()
        {
            if (Selected < 0 || Selected >= Count)
                return;
            Clipboard.SetText(Timecode.MakeTime(this[Selected].Duration, 0));
        }

        /// <summary>
        /// Уведомление об изменении каталога
        /// </summary>
        public void DirectoryChanged(DirectoryPool.Directory obj)
        {
            // For each file row whose file reports a change for this directory: if the file exists
            // now it is marked unchecked, and its check state cleared when it was missing before,
            // so CheckUnchecked revisits it; the change is signalled, the row repainted and, while
            // running, Prep told and ready or error states reset. ChangeCount grows even when
            // nothing changed.
            for (int index = 0; index < Count; index++)
            {
                AirItem state = this[index];
                if (state.File == null)
                    continue;

                bool existbefore = state.File.Exist;
                string rep = null;
                if (state.File.CheckChanged(obj, ref rep))
                {
                    AirItemCheckStruct istruct = new AirItemCheckStruct(state);

                    if (state.CheckFileExist())
                    {
                        if (!existbefore)
                            state.CheckState = StateEnum.None;

                        state.IsChecked = false;
                        IsChecked = false;
                    }

                    ErrSignal(state, istruct.ChangeString(false, rep));

                    MarkItem(index);
                    if (ActiveRun)
                    {
                        Prep.Changed(index);
                        if (state.Ready() || state.Errors())
                            state.State = StateEnum.None;
                    }
                }
            }

            Player.ChangeCount++;
        }
    }
}
