/*
 * Holds the state saved for restoring the program, made of player state, schedule positions and
 * title object states, together with PostPlay server settings and default command parameters.
 * SetsRestore marks a saved state as usable through its own string value. SetsRPMServer builds its
 * display name from the server name and the PostPlay2 flag. That name's prefixes are the same
 * directory strings that SetsPage keeps unchanged when copying paths. SetsDefParams sets a few
 * timing values on the command parameters and leaves the rest as SetsCmdParams makes them.
 */
using System;
using EvveVex;
using Common;

namespace DalriFen
{
    public class SetsRestore : Item
    {
        [AutoInit] public SetsRestorePlayer     Player;
        [AutoInit] public SetsRestoreSchedules  Schedules;
        [AutoInit] public ItemList<Item>        TitleObjects;

        public SetsRestore ()
        {
            Comment = "Restore state";

            Player.Comment = "Player state";
            Schedules.Comment = "Schedules state";
            TitleObjects.Comment = "Title objects state";
        }
        /// <summary>
        /// Stored in the item's own Str: true writes "Valid" and false writes null, so any other
        /// string also reads as false.
        /// </summary>
        public bool Valid {
            get => Str == "Valid";
            set => Str = value ? "Valid" : null;
        }
    }

    public class SetsRestorePlayer : Item
    {
        [AutoInit] public Item<DateTimeOffset>      CurrentTime;
        [AutoInit] public Item<bool>                Paused;
        [AutoInit] public Item<bool>                Logo;
        [AutoInit] public Item<bool>                Titling;
        [AutoInit] public Item<bool>                AuxActive;
        [AutoInit] public Item                      Video;
        [AutoInit] public Item                      Sound;
        [AutoInit] public Item                      Title;
        [AutoInit] public Item                      Pause;

        public SetsRestorePlayer ()
        {
            Video.Comment = "Video state";
            Sound.Comment = "Sound state";
            Title.Comment = "Fullscreen title state";
            Pause.Comment = "Other commands state";
        }
    }

    public class SetsRestoreSchedules : Item
    {
        [AutoInit] public Item<int>         ActiveSchedule;
        [AutoInit] public Item<int>         EditSchedule;
        [AutoInit] public Item<int>         RunPositionInSchedule0;
        [AutoInit] public Item<int>         RunPositionInSchedule1;
    }

    public class SetsRPM : Item
    {
        [AutoInit] public Item<bool>                  InitOnStart;
        [AutoInit] public Item<bool>                  RepeatHighlight;
        [AutoInit] public Item<bool>                  PlayedHighlight;
        [AutoInit] public Item<bool>                  RepeatWarning;
        [AutoInit] public Item<bool>                  PlayedWarning;
        [AutoInit] public ItemList<SetsRPMServer>     Servers;

        public SetsRPM ()
        {
            Comment = "PostPlay Settings";
            InitOnStart.Comment = "Connect to remote servers at start";
            RepeatHighlight.Comment = "Highlight repeated PostPlay clips";
            PlayedHighlight.Comment = "Highlight played PostPlay clips";
            RepeatWarning.Comment = "Show warning for repeated PostPlay clips";
            PlayedWarning.Comment = "Show warning for played PostPlay clips";
            Servers.Comment = "Servers list";
        }
    }

    public class SetsRPMServer : Item
    {
        [AutoInit] public Item<bool>          PostPlay2;
        [AutoInit] public Item                Server;

        public SetsRPMServer () {}
        /// <summary>
        /// Fills a server entry in one step, for example when adding it to SetsRPM.Servers.
        /// </summary>
        public SetsRPMServer (string server, bool pp2) { Server.Str = server; PostPlay2.Val = pp2; }

        /// <summary>
        /// A null Server shows as "(local)".
        /// </summary>
        public string ServerName => Server.Str ?? "(local)";
        public string VersionName => PostPlay2.Val ? "PostPlay2: " : "RPM: ";
        /// <summary>
        /// For example, a null server with PostPlay2 true gives "PostPlay2: (local)", and "srv1"
        /// with false gives "RPM: srv1".
        /// </summary>
        public string Name => VersionName+ServerName;

        /// <summary>
        /// Compares the raw Server.Str through EqualsNoCase, not ServerName, and also requires the
        /// same PostPlay2 flag.
        /// </summary>
        public bool Is(string server, bool pp2) => Server.Str.EqualsNoCase(server) && PostPlay2.Val == pp2;
    }

    public class SetsDefParams : Item
    {
        [AutoInit] public SetsCmdParams    WaitTime;
        [AutoInit] public SetsCmdParams    Pause;
        [AutoInit] public SetsCmdParams    Video1;
        [AutoInit] public SetsCmdParams    Video2;
        [AutoInit] public SetsCmdParams    Video3;
        [AutoInit] public SetsCmdParams    Video4;
        [AutoInit] public SetsCmdParams    Video5;
        [AutoInit] public SetsCmdParams    Video6;
        [AutoInit] public SetsCmdParams    Default1;
        [AutoInit] public SetsCmdParams    Default2;
        [AutoInit] public SetsCmdParams    AuxOn;
        [AutoInit] public SetsCmdParams    AuxOff;

        public SetsDefParams ()
        {
            // The wait time gets a 5 s Cross value, and both Aux commands get zero duration. All
            // other entries keep the values SetsCmdParams gives them.
            WaitTime.Cross.Val = TimeSpan.FromSeconds(5);
            AuxOn.Duration.Val = TimeSpan.Zero;
            AuxOff.Duration.Val = TimeSpan.Zero;

            Comment = "Default parameters for commands";
        }
    }
}
