/*
 * Holds the ordered list of actions that a GPI event can trigger, and runs them. Init rebuilds the
 * list with a reserved Idle entry first, then seven reserved built-in commands, then the user
 * actions stored in settings, and a reserved Wait entry last. NewAction and RemoveAction change
 * the list and the settings together. Execute schedules the chosen action's command through
 * AppTimer.
 */
namespace DalriFen
{
    using System.Collections.Generic;
    using Common;
    using EvveVex;

    public class GpiActions
    {
        #region TRANSLITS

        static private   SetsGpi Sets = Settings.Instance.GPI;

        static private TransString mWait  = "#Resume schedule/Autodetect";
        static private TransString mNone  = "#No action";
        static private TransString mStart = "#Start prepared";
        static private TransString mVideo1= "#Video input 1";
        static private TransString mDefault=
                                      "#Default picture";
        static private TransString mLogo  = "#Logotype On/Off";
        static private TransString mTitles= "#Titles On/Off";
        static private TransString mPause = "#Pause schedule";
        static private TransString mFirst = "#Show 1st frame";
        static private TransString mTitle = "#Enter title";
        static private TransString mCommand=
                                      "#Enter command";

        #endregion TRANSLITS

        static public GpiActions Instance = new GpiActions();

        public ItemList<SetsGpiAction> Actions;
        public SetsGpiAction  WaitAction;
        public SetsGpiAction  IdleAction;

        public GpiActions()
        {
            Actions = new ItemList<SetsGpiAction>();
        }

        public void Init()
        {
            Actions.Clear();
            // Idle is kept so that Find has an entry to fall back to.
            IdleAction = AddAction("Idle", mNone, "");
            AddAction("Start", mStart, "Shedule.Start");
            AddAction("Video1", mVideo1, "Player.PureVideo 1");
            AddAction("Default", mDefault, "Player.Default 1");
            AddAction("Logo", mLogo, "Player.TurnLogotip");
            AddAction("Titles",mTitles, "Player.TurnTitling");
            AddAction("Pause", mPause,  "Shedule.SetPause 1");
            AddAction("First", mFirst,  "Shedule.ShowFirst");
            foreach (SetsGpiAction a in Sets.Actions)
                Actions.Add(a);
            WaitAction = AddAction("Wait", mWait, "");
        }

        private SetsGpiAction AddAction(string name, string title, string command)
        {
            SetsGpiAction a = new SetsGpiAction
            {
                Str      = name,
                Reserved = true
            };
            a.Title.Str    = title;
            a.Command.Str  = command;
            Actions.Add(a);
            return a;
        }

        public SetsGpiAction NewAction()
        {
            SetsGpiAction a = new SetsGpiAction
            {
                Str  = Actions.FreeName("Action1", Incrementor.None)
            };
            a.Title.Str   = mTitle;
            a.Command.Str = mCommand;
            // Inserting before the last item keeps Wait at the end, where Init placed it.
            Actions.Insert(Actions.Count - 1, a);
            Sets.Actions.Add(a);
            return a;
        }

        public void RemoveAction(SetsGpiAction action)
        {
            // Built-in entries made by AddAction are marked Reserved and are never removed, so
            // only user actions can go.
            if (action.Reserved)
                return;
            Actions.Remove(action);
            Sets.Actions.Remove(action);
        }

        public SetsGpiAction Find(string name)
        {
            // An unknown name resolves to Idle, which Execute ignores.
            return Actions.Find(name) ?? IdleAction;
        }

        public  void   Execute(SetsGpiAction action, string gpi, double delay)
        {
            // Idle and Wait carry an empty command and are skipped.
            if (action == IdleAction || action == WaitAction)
                return;
            // The description sent with the command names the GPI and the action: gpi "3" and
            // action "Logo" give "GPI event {3}, action Logo".
            string _gpi    = gpi;
            string _action = action.Str;
            string cto = "GPI event {" + _gpi + "}, action " + _action;
            // The lambda reads the command text when the timer fires, not when Execute is called,
            // so an edit made during the delay takes effect.
            AppTimer.DoOnce(() => AirCommands.Instance.Command(cto, action.Command.Str, true, true), delay);
        }
    }
}
