using System;
using EvveVex;
using Common;
using DrateBex;

namespace DalriFen
{
    /// <summary>
    /// Default parameters of one command kind: duration, cross, logo and titles (null keeps
    /// them as they are) and the item title.
    /// </summary>
    public class SetsCmdParams : Item
    {
        [AutoInit] public Item<TimeSpan>    Duration;
        [AutoInit] public Item<TimeSpan>    Cross;
        [AutoInit] public Item<bool?>       Logo;
        [AutoInit] public Item<bool?>       Titles;
        [AutoInit] public Item              Title;

        public SetsCmdParams ()
        {
            Duration.Val = TimeSpan.FromSeconds(10);
            Duration.Comment = "Duration";
            Cross.Comment = "Cross fade";
            Logo.Comment = "Logo (empty: unchanged)";
            Titles.Comment = "Titles (empty: unchanged)";
            Title.Comment = "Item title";
        }
    }

    /// <summary>
    /// Programme guide export: the text and XMLTV files, their limits and the channel data.
    /// </summary>
    public class SetsProgGuide : Item
    {
        [AutoInit] public Item<bool>                            WriteTxt;
        [AutoInit] public Item                                  FileTxt;
        [AutoInit] public Item<bool>                            WriteXml;
        [AutoInit] public Item                                  FileXml;
        [AutoInit] public ItemEnum<ProgramGuide.LimitEnum>      LimitBy;
        [AutoInit] public Item<TimeSpan>                        TimeBefore;
        [AutoInit] public Item<TimeSpan>                        TimeAfter;
        [AutoInit] public Item<int>                             ProgramsBefore;
        [AutoInit] public Item<int>                             ProgramsAfter;
        [AutoInit] public ItemEnum<ProgramGuide.NameEnum>       NameFrom;
        [AutoInit] public Item                                  CommentPrefix;
        [AutoInit] public Item                                  SLIniDescriptionName;
        [AutoInit] public Item                                  XmlChId;
        [AutoInit] public Item                                  XmlChName;
        [AutoInit] public Item<bool>                            XmlIcon;
        [AutoInit] public Item                                  XmlIconUrl;
        [AutoInit] public Item                                  XmlLang;
        [AutoInit] public Item                                  XmlRatingSystem;
        [AutoInit] public Item<TimeSpan>                        TimeZone;

        public SetsProgGuide ()
        {
            TimeBefore.Val = TimeSpan.FromHours(1);
            TimeAfter.Val = TimeSpan.FromHours(24);
            ProgramsBefore.Val = 1;
            ProgramsAfter.Val = 10;
            CommentPrefix.Str = "#";
            TimeZone.Val = DateTimeOffset.Now.Offset;

            Comment = "Program guide";
            WriteTxt.Comment = "Write text file";
            FileTxt.Comment = "Text file";
            WriteXml.Comment = "Write XML file";
            FileXml.Comment = "XML file";
            LimitBy.Comment = "Limit by time or by programs";
            NameFrom.Comment = "Program name from comment and/or SLIni";
            CommentPrefix.Comment = "Prefix of program comments";
            SLIniDescriptionName.Comment = "SLIni parameter of the description";
            TimeZone.Comment = "XML time zone";
        }

        /// <summary>A null file name falls back to the default directory.</summary>
        public string GetFileTxt() => FileTxt.Str ?? CommonWork.DefaultDirectory + "\\ProgramGuide.txt";
        public string GetFileXml() => FileXml.Str ?? CommonWork.DefaultDirectory + "\\ProgramGuide.xml";
    }

    /// <summary>
    /// GPI: the user's actions and the configured events (inputs and outputs).
    /// </summary>
    public class SetsGpi : Item
    {
        [AutoInit] public ItemList<SetsGpiAction>   Actions;
        [AutoInit] public ItemList<SetsGpiEvent>    Events;

        public SetsGpi ()
        {
            Comment = "GPI settings";
            Actions.Comment = "User actions";
            Events.Comment = "GPI events";
        }
    }

    /// <summary>
    /// A GPI action: its name (Str), title and the remote command it runs. Reserved marks the
    /// built-in actions, which are not saved and cannot be removed.
    /// </summary>
    public class SetsGpiAction : Item
    {
        [AutoInit] public Item      Title;
        [AutoInit] public Item      Command;
        public bool                 Reserved;
    }

    /// <summary>
    /// A GPI event: the line name (Str), its type, active state, pulse and timeout, the action an
    /// input runs and the commands an output offers.
    /// </summary>
    public class SetsGpiEvent : Item
    {
        [AutoInit] public ItemEnum<SLGPIFace.Types> Type;
        [AutoInit] public Item                      Title;
        [AutoInit] public Item                      Action;
        [AutoInit] public Item<bool>                ActiveState;
        [AutoInit] public Item<int>                 PulseMs;
        [AutoInit] public Item<int>                 TimeoutSec;
        [AutoInit] public Item<bool>                CmdPulse;
        [AutoInit] public Item<bool>                CmdOn;
        [AutoInit] public Item<bool>                CmdOff;
        [AutoInit] public Item                      TitleOn;
        [AutoInit] public Item                      TitleOff;

        public SetsGpiEvent ()
        {
            ActiveState.Val = true;
            PulseMs.Val = 200;
            TimeoutSec.Val = 10;
        }
    }

    /// <summary>Split editor: headers of parts and insertions and whether comments are blocks.</summary>
    public class SetsSplitEditor : Item
    {
        [AutoInit] public Item<bool>    DoPart;
        [AutoInit] public Item          PartHeader;
        [AutoInit] public Item<bool>    DoInsert;
        [AutoInit] public Item          InsertHeader;
        [AutoInit] public Item<bool>    CommentsAsBlocks;

        public SetsSplitEditor ()
        {
            Comment = "Split editor";
        }
    }

    /// <summary>
    /// Autoload of schedules from a folder: when to load the next one and when to switch to it.
    /// </summary>
    public class SetsAutoloader : Item
    {
        public enum SuffixEnum { None, Configuration, Custom }

        [AutoInit] public Item<bool>            Enable;
        [AutoInit] public Item                  Folder;
        [AutoInit] public ItemEnum<SuffixEnum>  Suffix;
        [AutoInit] public Item                  CustomSuffix;
        [AutoInit] public Item<int>             PreloadHours;
        [AutoInit] public Item<int>             PreloadMinutes;
        [AutoInit] public Item<bool>            SwitchImmediately;
        [AutoInit] public Item<int>             PreswitchSeconds;

        public SetsAutoloader ()
        {
            PreloadMinutes.Val = 10;
            PreswitchSeconds.Val = 5;
            Comment = "Autoload of schedules";
            Folder.Comment = "Schedules folder";
            Suffix.Comment = "File name suffix";
        }
    }

    /// <summary>CPU affinity mask as stored (-1: every CPU).</summary>
    public class SetsCPU : Item
    {
        [AutoInit] public Item<long>    Affinity;

        public SetsCPU ()
        {
            Affinity.Val = -1L;
            Comment = "CPU";
        }
    }
}
