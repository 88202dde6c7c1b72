/*
 * Tracks which rows of an AirItemList are preloaded in the AirPlayer: one background with a count
 * of glued rows after it, one foreground, one sound, and one row per preloadable title object.
 * Every slot holds a list index, with 0 meaning empty. The Release methods unload the player side
 * and reset row states. Taken and Sealed only forget a slot, and Error forgets it and blocks that
 * kind. DecIndex, IncIndex, Changed, Below, Insert and GlueUpdate keep the indexes right as the
 * list is edited. The No flags block preparation of a kind until EnablePrepare clears them.
 */
using System;
using System.Collections.Generic;
using Common;
using EvveVex;
using System.Windows.Media.Animation;
using DrateBex;
using System.Windows.Media.Effects;
using DalriFen.ComWrappers;
using System.Windows.Threading;

namespace DalriFen
{
    /// <summary>
    /// Preload slot for one title object: Prep is the prepared row, with 0 for none, and No blocks
    /// further preparation of it.
    /// </summary>
    public class TitlePrep
    {
        public int Prep;
        public TObjFace TObj;
        public bool No;
    }

    public class Preps
    {
        public AirItemList List;
        public int Back;
        public int Fore;
        public int Sound;
        public int GlueCount;
        public bool NoBack;
        public bool NoFore;
        public bool NoSound;
        public bool NoPrep;
        public bool NoSeal;
        public List<TitlePrep> Titles;

        public Preps(AirItemList list)
        {
            List = list;
            Titles = new List<TitlePrep>();
        }

        /// <summary>
        /// Sets the glued rows that follow the background. For example, Back=5 and GlueCount=2
        /// touch rows 6 and 7; an empty background slot changes nothing.
        /// </summary>
        public void GlueState(StateEnum state)
        {
            if (Back == 0)
                return;
            for (int i=Back+1; i<=Back+GlueCount; i++)
            {
                List[i].State = state;
                List.MarkItem(i);
            }
        }

        public void ReleaseBack(bool error=false)
        {
            // The player is hidden when no video command is running, even when no background is
            // prepared.
            if (Player.Video.Cmd == CmdEnum.None) Player.Show = false;
            if (Back == 0)
                return;
            Player.ReleaseBack();
            List[Back].State = error?StateEnum.Error:StateEnum.None;
            // Glue rows are reset before GlueCount is cleared, because GlueState reads Back and
            // GlueCount.
            GlueState(StateEnum.None);
            Back = 0;
            GlueCount = 0;
        }

        public void ReleaseFore()
        {
            if (Fore == 0)
                return;
            Player.ReleaseFore();
            List[Fore].State = StateEnum.None;
            Fore = 0;
        }

        public void ReleaseSound()
        {
            if (Sound == 0)
                return;
            Player.ReleaseSound();
            List[Sound].State = StateEnum.None;
            Sound = 0;
        }

        TitlePrep Find(TObjFace tobj)
        {
            return Titles.Find(t=>t.TObj==tobj);
        }

        TitlePrep Find(string name)
        {
            return Titles.Find(t => t.TObj.Name == name);
        }

        /// <summary>
        /// The single AirPlayer instance that all Preps objects release through.
        /// </summary>
        static AirPlayer Player = AirPlayer.Instance;

        void ReleaseTPrep(TitlePrep t)
        {
            if (t.Prep == 0)
                return;
            // The title object's preload is reset before the row state and slot are cleared.
            t.TObj.ResetPreload();
            List[t.Prep].State = StateEnum.None;
            t.Prep = 0;
        }

        public void ReleaseTObj(TObjFace tobj)
        {
            TitlePrep tp = Find(tobj);
            if (tp == null)
                return;
            if (tp.Prep == 0)
                return;
            // Waits, with a one-day limit, for BackWorker before resetting the title's preload.
            BackWorker.Wait(TimeSpan.FromDays(1));
            ReleaseTPrep(tp);
        }

        public void ReleaseTitles()
        {
            using(new Dump("ReleaseTitles"))
            {
                BackWorker.Wait(TimeSpan.FromDays(1));
                foreach (TitlePrep tp in Titles)
                    ReleaseTPrep(tp);
            }
        }

        /// <summary>
        /// Given a title object, only that one is released and the list is kept. Given null, all
        /// titles are released and the list is rebuilt from every SLTMTitleFace object that
        /// CanPreload.
        /// </summary>
        public void ResetTitles(TObjFace tobj)
        {
            if (tobj != null)
            {
                ReleaseTObj(tobj); return;
            }
            ReleaseTitles();
            Titles.Clear();
            foreach (TObjFace item in SLTMTitleFace.Instance.Objects)
                if (item.CanPreload)
                    Titles.Add(new TitlePrep { TObj = item });
        }

        public void Release()
        {
            ReleaseTitles();
            ReleaseBack();
            ReleaseFore();
            ReleaseSound();
        }

        public void Release(AirItem item)
        {
            // A title object is checked first, so an item with a TObj never releases the
            // background, foreground or sound.
            if (item.TObj != null)
                ReleaseTObj(item.TObj);
            else if (item.IsBack())
                ReleaseBack();
            else if (item.IsFore())
                ReleaseFore();
            else if (item.IsSound())
                ReleaseSound();
        }

        public void Taken(int wait)
        {
            // A taken row at or after the background row also clears the background slot. For
            // example, Back=4 and wait=6 clear it. The other slots need an exact match. Nothing is
            // released in the player here.
            if (wait >= Back) { Back = 0; GlueCount = 0; }
            if (wait == Fore) Fore = 0;
            if (wait == Sound) Sound = 0;
            foreach (TitlePrep t in Titles)
                if (wait == t.Prep) t.Prep = 0;
        }

        public void Sealed(int index)
        {
            // A sealed background marks its glue rows GlueSealed before the slot is forgotten.
            if (index == Back) { GlueState(StateEnum.GlueSealed); Back = 0; GlueCount = 0; }
            if (index == Fore) Fore = 0;
            if (index == Sound) Sound = 0;
            foreach (TitlePrep t in Titles)
                if (index == t.Prep) t.Prep = 0;
        }

        public void EnablePrepare()
        {
            NoBack = NoFore = NoSound = NoPrep = NoSeal = false;
            foreach (TitlePrep t in Titles)
                t.No = false;
        }

        public void SetTitlesNo(string target, bool no)
        {
            // Names come from a comma-separated list; names with no matching title are ignored.
            foreach (string name in target.CommaSplit())
            {
                TitlePrep t = Find(name);
                if (t != null)
                    t.No = no;
            }
        }

        public void Error(int index)
        {
            // A failed background is released with its row marked Error. The other kinds are only
            // forgotten and blocked until EnablePrepare.
            if (index == Back) { ReleaseBack(true); NoBack = true; }
            if (index == Fore) { Fore = 0; NoFore = true; }
            if (index == Sound) { Sound = 0; NoSound = true; }
            foreach(TitlePrep t in Titles)
                if (index == t.Prep) { t.Prep = 0; t.No = true; }
        }

        /// <summary>
        /// Each kind is considered once per pass: the first call for a kind sets its No flag, along
        /// with NoPrep and NoSeal, even when it returns true. An earlier row takes over from a
        /// later prepared one. For example, Fore=8 and index=3 release the foreground and return
        /// true, while index=10 returns false. Titles that are not tracked are never prepared.
        /// </summary>
        public bool CanPrepare(AirItem item, int index)
        {
            if (item.IsBack())
            {
                if (NoBack) return false;
                if (index < Back) ReleaseBack();
                NoBack = NoPrep = NoSeal = true;
                return Back == 0;
            }
            if (item.IsFore())
            {
                if (NoFore) return false;
                if (index < Fore) ReleaseFore();
                NoFore = NoPrep = NoSeal = true;
                return Fore == 0;
            }
            if (item.IsSound())
            {
                if (NoSound) return false;
                if (index < Sound) ReleaseSound();
                NoSound = NoPrep = NoSeal = true;
                return Sound == 0;
            }
            if (item.TObj != null)
            {
                TitlePrep t = Find(item.TObj);
                if (t != null)
                {
                    if (t.No) return false;
                    if (index < t.Prep) ReleaseTPrep(t);
                    t.No = NoPrep = NoSeal = true;
                    return t.Prep == 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Records the row after the item was prepared; a title object that is not in Titles is
        /// ignored.
        /// </summary>
        public void Prepare(AirItem item, int index)
        {
            if (item.IsBack()) Back = index;
            else if (item.IsFore()) Fore = index;
            else if (item.IsSound()) Sound = index;
            else if (item.TObj != null)
            {
                TitlePrep t = Find(item.TObj);
                if (t == null)
                    return;
                t.Prep = index;
            }
        }

        public void GlueUpdate(int index)
        {
            // The range covers the background, its glue rows and the row right after them; a
            // change there drops the background preparation.
            if (index >= Back && index <= Back + GlueCount + 1) ReleaseBack();
        }

        /// <summary>
        /// Used after a row is removed at place: later indexes shift down by one, for example
        /// Back=5 with place=3 becomes 4, and an index equal to place is left unchanged.
        /// </summary>
        void DecIndex(ref int index,int place)
        {
            if (index > place) index--;
        }

        void IncIndex(ref int index, int place)
        {
            // Used after a row is inserted at place: indexes at or after it shift up by one, and
            // the index > 0 test keeps empty slots at 0.
            if (index>0 && index >= place) index++;
        }

        public void DecIndex(int place)
        {
            DecIndex(ref Back,place);
            DecIndex(ref Fore, place);
            DecIndex(ref Sound, place);
            foreach (TitlePrep t in Titles)
                DecIndex(ref t.Prep, place);
         }

        public void IncIndex(int place)
        {
            IncIndex(ref Back, place);
            IncIndex(ref Fore, place);
            IncIndex(ref Sound, place);
            foreach (TitlePrep t in Titles)
                IncIndex(ref t.Prep, place);
        }

        public void Changed(int index)
        {
            // A change to the background row or to any of its glue rows releases the background.
            if (Back<= index && Back + GlueCount >= index) ReleaseBack();
            if (Fore == index) ReleaseFore();
            if (Sound == index) ReleaseSound();
            foreach (TitlePrep t in Titles)
                if (index == t.Prep) 
                    ReleaseTPrep(t);
        }

        /// <summary>
        /// Releases every slot whose row lies after index.
        /// </summary>
        public void Below(int index)
        {
            if (Back > index) ReleaseBack();
            if (Fore > index) ReleaseFore();
            if (Sound > index) ReleaseSound();
            foreach (TitlePrep t in Titles)
                if (t.Prep > index) ReleaseTPrep(t);
        }

        public void Insert(AirItem item,int index)
        {
            // Inserting between the background and the end of its glue breaks the glued run, so
            // the background is released.
            if (index > Back && index <= Back + GlueCount) ReleaseBack();
            // A new background file placed at or before the row after the glue would come first,
            // so the current background is released; the foreground and sound follow the same rule
            // at their own rows.
            if (index <= Back + GlueCount + 1 && item.IsBackFile()) ReleaseBack();
            if (index <= Fore && item.IsForeFile()) ReleaseFore();
            if (index <= Sound && item.IsSoundFile()) ReleaseSound();
            // A title-load command releases the preparation of the same title only if it is
            // inserted at or before that title's prepared row.
            if (item.Cmd == CmdEnum.TObjLoad)
                foreach (TitlePrep t in Titles)
                    if (index<=t.Prep && t.TObj.Name == item.Target) ReleaseTPrep(t);
        }


    }
}
