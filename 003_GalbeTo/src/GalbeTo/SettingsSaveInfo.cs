/*
 * Holds the saved recording settings: general options, output folders, channels, and groups of
 * output files, where each file carries per-input format entries. SettingsSaveInfo.Instance is the
 * shared root that channel and group name allocation and group lookup go through. Channels refer
 * to folders by index into General.Files.Folders and to groups by name. VerifyFolders and
 * RemoveFolder keep those indexes in step, and GetGroup falls back to the first group.
 * GeneralFilesInfo builds folder, file and EDL paths from a channel, a file and a capture time,
 * while FileAndFormat identifies one node of the group, file and format tree.
 */
using Common;
using static GalbeTo.FDExtCaptureFace;
using EvveVex;
using DrateBex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalbeTo
{
    public class SettingsSaveInfo : AppModule
    {
        [AutoInit]
        public GeneralSaveInfo General;
        [AutoInit]
        public ItemCarryNE Files;
        [AutoInit]
        public ItemList<ChannelSaveInfo> Channels;
        [AutoInit]
        public ItemList<GroupSaveInfo> Groups;

        /// <summary>
        /// After the base data is applied, a settings set with no groups gets one group built from
        /// the top-level Files list through SetFromAndPreserveStr, named from the default group
        /// name. Files is then replaced with an empty ItemCarryNE so that list is not carried
        /// forward. This also leaves at least one group for GetGroup's fallback to Groups[0].
        /// </summary>
        protected override void ApplyDataImpl()
        {
            base.ApplyDataImpl();
            if (Groups.Count == 0)
            {
                GroupSaveInfo sInfo = new GroupSaveInfo();
                sInfo.SetFromAndPreserveStr(Files);
                sInfo.SetName(null);
                Groups.Add(sInfo);
            }
            Files = new ItemCarryNE();
        }

        /// <summary>
        /// Seeds Folders with GetFolder() when it is empty, so index 0 always exists afterwards.
        /// Any channel whose FolderIndex is at or past the count is reset to 0; for example, with 2
        /// folders, an index of 3 becomes 0.
        /// </summary>
        public void VerifyFolders()
        {
            if (General.Files.Folders.Count == 0)
                General.Files.Folders.Add(new Item() { Str = General.Files.GetFolder() });
            foreach (ChannelSaveInfo si in Channels)
            {
                if (si.FolderIndex.Val >= General.Files.Folders.Count)
                    si.FolderIndex.Val = 0;
            }
        }

        /// <summary>
        /// An index at or past the count is ignored. Channels above the removed slot shift down so
        /// they still point at the same folder, while channels on the slot itself keep the index.
        /// For example, with A, B, C and removing 1, a channel at 2 becomes 1 (still C), and one at
        /// 1 stays 1, which is now C.
        /// </summary>
        public void RemoveFolder(int i)
        {
            if (i >= General.Files.Folders.Count)
                return;
            General.Files.Folders.RemoveAt(i);
            foreach (ChannelSaveInfo si in Channels)
            {
                if (si.FolderIndex.Val > i)
                    si.FolderIndex.Val--;
            }
        }

        /// <summary>
        /// Appends the Str of each channel whose FolderIndex equals index, in channel order, after
        /// Sep(", ").
        /// </summary>
        public string FolderChannels(int index)
        {
            // Общий список каналов, которые пишутся в определённый каталог
            SM ss = SM.New;
            foreach (ChannelSaveInfo si in Channels)
            {
                if (si.FolderIndex.Val == index)
                    ss = ss.Sep(", ") + si.Str;
            }
            return ss;
        }

        /// <summary>
        /// When no group has that name, the first group is returned, so Groups must hold at least
        /// one entry.
        /// </summary>
        public GroupSaveInfo GetGroup(string name)
        {
            return Groups.Find(name) ?? Groups[0];
        }

        /// <summary>
        /// Compares by reference against each channel's resolved group. Because
        /// ChannelSaveInfo.GetGroup rewrites the channel's Group name, this call also normalises
        /// channel group names, and a channel with an unknown group name counts as using the first
        /// group.
        /// </summary>
        public bool IsGroupUsed(GroupSaveInfo group)
        {
            return Channels.FirstOrDefault(t => t.GetGroup() == group) != null;
        }

        /// <summary>
        /// The shared root read by the SetName methods of groups and channels and by
        /// ChannelSaveInfo.GetGroup.
        /// </summary>
        public static SettingsSaveInfo Instance = new SettingsSaveInfo();
    }

    public class GeneralSaveInfo : Item
    {
        [AutoInit]
        public GeneralFilesInfo Files;
        [AutoInit]
        public Item<int> PreviewRate;
        [AutoInit]
        public ItemFields<SoundIndicator.Parameters> SoundIndicatorParameters;
        [AutoInit]
        public InputGpiInfo StartGpi;
        [AutoInit]
        public InputGpiInfo FinishGpi;
        [AutoInit]
        public InputGpiInfo StartGpiOut;
        [AutoInit]
        public InputGpiInfo FinishGpiOut;
        [AutoInit]
        public InputGpiInfo SplitGpi;
        [AutoInit]
        public Item<bool> RestartChannelOnError;
        [AutoInit]
        public ExternalControlInfo ExtControl;

        public GeneralSaveInfo()
        {
            PreviewRate.Val = 1;
            SoundIndicatorParameters.Val = SoundIndicator.Parameters.Default;
        }
    }

    public class GeneralFilesInfo : Item
    {
        [AutoInit]
        public Item Folder;
        [AutoInit]
        public ItemList<Item> Folders;
        [AutoInit]
        public Item<bool> ChannelSubfolder;
        [AutoInit]
        public Item<bool> FileSubfolder;
        [AutoInit]
        public Item<bool> ChannelPrefix;
        [AutoInit]
        public Item<bool> FilePrefix;
        [AutoInit]
        public Item<bool> SplitByTime;
        [AutoInit]
        public Item<bool> LastHd;
        [AutoInit]
        public Item<bool> WriteEdl;
        [AutoInit]
        public Item<TimeSpan> SplitDuration;
        [AutoInit]
        public ItemWavMode WavMode;

        public GeneralFilesInfo()
        {
            ChannelSubfolder.Val = true;
            FileSubfolder.Val = true;
            ChannelPrefix.Val = true;
            FilePrefix.Val = true;
            SplitByTime.Val = false;
            SplitDuration.Val = TimeSpan.FromHours(1);
        }

        /// <summary>
        /// Returns Folder when it is set, otherwise the default directory with "\GalbeTo\"
        /// appended; VerifyFolders uses it to seed the first folder.
        /// </summary>
        public string GetFolder()
        {
            if (Folder.Str.IsEmpty())
                return CommonWork.DefaultDirectory + "\\GalbeTo\\";
            return Folder.Str;
        }

        /// <summary>
        /// Indexes Folders directly with the channel's FolderIndex, so the index must already be in
        /// range, as VerifyFolders and RemoveFolder maintain.
        /// </summary>
        public string GetFolder(ChannelSaveInfo channel)
        {
            return Folders[channel.FolderIndex.Val].Str;
        }

        string Date(DateTime time)
        {
            return time.ToString("yyyyMMdd");
        }

        string Time(DateTime time)
        {
            return time.ToString("HHmmss");
        }

        /// <summary>
        /// The channel's folder followed by a backslash through With, plus the channel name as a
        /// subfolder when ChannelSubfolder is on.
        /// </summary>
        public string ChannelFolder(ChannelSaveInfo channel)
        {
            SM s = GetFolder(channel).With('\\');
            if(ChannelSubfolder.Val)
                s.Add(channel.Str).Add("\\");
            return s;
        }

        public string FileFolder(ChannelSaveInfo channel, FileSaveInfo file)
        {
            SM s = ChannelFolder(channel);
            if (FileSubfolder.Val)
                s.Add(file.Str).Add("\\");
            return s;
        }

        /// <summary>
        /// The name is folder, optional channel and file prefixes, then date "yyyyMMdd" and time
        /// "HHmmss" joined by "_", then "_0000" when splitting by time, then the plugin's Ext as
        /// stored. For example, channel "Ch1" and file "F1" with every option on at 14:05:09 give
        /// ...\Ch1\F1\Ch1_F1_&lt;date&gt;_140509 plus the extension. A null format leaves off the
        /// extension.
        /// </summary>
        public string FileName(ChannelSaveInfo channel, FileSaveInfo file, FileFormatInfo format, DateTime time)
        {
            // Turning a subfolder level off forces the matching prefix on and writes it back to
            // the setting, so the channel and file names always appear somewhere in the path.
            if (!ChannelSubfolder.Val)
                ChannelPrefix.Val = true;
            if (!FileSubfolder.Val)
                FilePrefix.Val = true;
            SM s = FileFolder(channel, file);
            if (ChannelPrefix.Val)
                s.Add(channel.Str).Add("_");
            if (FilePrefix.Val)
                s.Add(file.Str).Add("_");
            s.Add(Date(time)).Add("_").Add(Time(time));
            if(SplitByTime.Val)
                s.Add("_0000");
            if(format != null)
                s.Add(format.Plugin.Val.Ext);
            return s;
        }

        /// <summary>
        /// The first folder with a trailing backslash; EDL file names and relative names are
        /// measured against it.
        /// </summary>
        public string EdlRoot()
        {
            return Folders[0].Str.With('\\');
        }

        public string EdlFileName(DateTime time)
        {
            return SM.New + EdlRoot() + Date(time) + "_" + Time(time);
        }

        /// <summary>
        /// Cuts the EdlRoot length off the front without checking the prefix. For example, root
        /// "D:\Rec\" (7 characters) turns "D:\Rec\Ch1\a" into "Ch1\a".
        /// </summary>
        public string RelativeFileName(string file)
        {
            string e = EdlRoot();
            return file.Substring(e.Length);
        }

        public int CommonRootLength()
        {
            return EdlRoot().Length;
        }
    }

    public class GroupSaveInfo : ItemList<FileSaveInfo>
    {
        static TransString DefaultGroupName = "Group";

        /// <summary>
        /// A null or empty name becomes the translated default plus "1", and FreeName makes it
        /// unique among Instance.Groups. Clearing Str first keeps this item's current name from
        /// counting as taken.
        /// </summary>
        public void SetName(string name)
        {
            if (name.IsEmpty())
                name = DefaultGroupName.Translation + "1";
            Str = null;
            Str = SettingsSaveInfo.Instance.Groups.FreeName(name, Incrementor.None);
        }
    }

    public class FileSaveInfo : ItemList<FileFormatInfo>
    {
        static TransString DefaultFileName = "F";

        /// <summary>
        /// Same naming scheme as groups, but the name only has to be unique within the given group.
        /// </summary>
        public void SetName(GroupSaveInfo group, string name)
        {
            if (name.IsEmpty())
                name = DefaultFileName.Translation + "1";
            Str = null;
            Str = group.FreeName(name, Incrementor.None);
        }
        
        /// <summary>
        /// Returns the first entry whose Input equals input, or null when none matches.
        /// </summary>
        public FileFormatInfo GetFormat(InputFormat input)
        {
            foreach (FileFormatInfo ff in this)
            {
                if (ff.Input.Val.Equals(input))
                    return ff;
            }
            return null;
        }

        public void AddFormat(FileFormatInfo info)
        {
            Add(info);
            Sort(); // Потому что будет отображаться в этом же порядке
        }

        /// <summary>
        /// Copies the entries out, sorts them descending by Input (the comparison is negated), then
        /// clears and re-adds them in that order.
        /// </summary>
        void Sort()
        {
            List<FileFormatInfo> list = new List<FileFormatInfo>(this);
            list.Sort((a, b) => -a.Input.Val.CompareTo(b.Input.Val));
            Clear();
            foreach (FileFormatInfo info in list)
            {
                Add(info);
            }
        }
    }

    /// <summary>
    /// One output format for a given input. ParamsCash keeps parameter blobs keyed by Guid, read
    /// and written through GetCash and SetCash.
    /// </summary>
    public class FileFormatInfo : Item
    {
        [AutoInit]
        public ItemFields<InputFormat> Input;
        [AutoInit]
        public ItemFields<PluginInfo> Plugin;
        [AutoInit]
        public ItemFields<AVFormat> Format;
        [AutoInit]
        public ItemBase64 Params;
        [AutoInit]
        public ItemFcc Fcc;
        [AutoInit]
        public ItemAudioMode AudioMode;
        [AutoInit]
        public Item FormatText;
        [AutoInit]
        public Item ParamsText;
        [AutoInit]
        public Item FccText;
        [AutoInit]
        public Item AudioModeText;
        [AutoInit]
        public ItemList<PluginParams> ParamsCash;

        /// <summary>
        /// A linear search that returns the first blob with that id, or null when there is none.
        /// </summary>
        public byte[] GetCash(Guid id)
        {
            foreach (PluginParams pp in ParamsCash)
            {
                if (pp.Id.Val == id)
                    return pp.Params.Val;
            }
            return null;
        }

        /// <summary>
        /// Overwrites the first entry with that id, or appends a new one, so entries added only
        /// through here stay one per id.
        /// </summary>
        public void SetCash(Guid id, byte[] Params)
        {
            foreach (PluginParams pp in ParamsCash)
            {
                if (pp.Id.Val == id)
                {
                    pp.Params.Val = Params;
                    return;
                }
            }
            PluginParams ppa = new PluginParams();
            ppa.Id.Val = id;
            ppa.Params.Val = Params;
            ParamsCash.Add(ppa);
        }
    }

    public class PluginParams : Item
    {
        [AutoInit]
        public Item<Guid> Id;
        [AutoInit]
        public ItemBase64 Params;
    }

    /// <summary>
    /// A Group alone marks a group node, Group with File marks a file node, and all three set mark
    /// a format node.
    /// </summary>
    public struct FileAndFormat
    {
        public GroupSaveInfo Group;
        public FileSaveInfo File;
        public FileFormatInfo Format;

        public FileAndFormat(GroupSaveInfo group, FileSaveInfo file, FileFormatInfo format)
        {
            Group = group;
            File = file;
            Format = format;
        }

        /// <summary>
        /// Unboxes a tag that must hold a FileAndFormat; any other boxed type throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public FileAndFormat(object tag)
        {
            Group = ((FileAndFormat)tag).Group;
            File = ((FileAndFormat)tag).File;
            Format = ((FileAndFormat)tag).Format;
        }

        /// <summary>
        /// The object casts force reference comparison, so nodes are equal only when they point at
        /// the same three instances.
        /// </summary>
        public bool Equals(FileAndFormat other)
        {
            return
                (object)Group == (object)other.Group && (object)File == (object)other.File && (object)Format == (object)other.Format;
        }

        public bool IsGroup
        {
            get { return File == null; }
        }

        public bool IsFile
        {
            get { return Format == null; }
        }

        /// <summary>
        /// IsGroup is tested first because a group node also has a null Format, which IsFile alone
        /// would report as a file.
        /// </summary>
        public string TreeTitle
        {
            get
            {
                if (IsGroup)
                    return Group.Str;
                if (IsFile)
                    return File.Str;
                return Format.Input.Val.ToString();
            }
        }
    }

    /// <summary>
    /// Group stores the group's name rather than a reference, and FolderIndex is a position in
    /// General.Files.Folders.
    /// </summary>
    public class ChannelSaveInfo : Item
    {
        static TransString DefaultChannelName = "Ch";

        [AutoInit]
        public InputInfo Input;
        [AutoInit]
        public InputInfo AudioInput;
        [AutoInit]
        public Item Tally;
        [AutoInit]
        public Item Group;
        [AutoInit]
        public CPUInfo CPU;
        [AutoInit]
        public Item<bool> Capture;
        [AutoInit]
        public Item<bool> UseAudioInput;
        [AutoInit]
        public Item<int> FolderIndex;

        public ChannelSaveInfo()
        {
            Capture.Val = true;
        }

        public void SetName(string name)
        {
            if (name.IsEmpty())
                name = DefaultChannelName.Translation + "1";
            Str = null;
            Str = SettingsSaveInfo.Instance.Channels.FreeName(name, Incrementor.None);
        }

        /// <summary>
        /// Resolves the stored name, falling back to the first group, and writes the resolved name
        /// back. A channel whose group name no longer matches therefore becomes attached to the
        /// first group.
        /// </summary>
        public GroupSaveInfo GetGroup()
        {
            GroupSaveInfo group = SettingsSaveInfo.Instance.GetGroup(Group.Str);
            Group.Str = group.Str;
            return group;
        }
    }

    public class InputInfo : Item
    {
        [AutoInit]
        public Item Name;
        [AutoInit]
        public Item Id;
    }

    public class CPUInfo : Item
    {
        [AutoInit]
        public ItemCPUPriority Priority;
        [AutoInit]
        public ItemCPUAffinity Affinity;
        [AutoInit]
        public ItemLongHex Affinity64;

        /// <summary>
        /// -1 has every bit of the 64-bit value set.
        /// </summary>
        public CPUInfo()
        {
            Affinity64.Val = -1;
        }
    }

    public class InputGpiInfo : Item
    {
        [AutoInit]
        public Item<bool> Enable;
        [AutoInit]
        public Item<bool> ActiveState;
        [AutoInit]
        public Item Name;
        
        public InputGpiInfo()
        {
            ActiveState.Val = true;
        }
    }

    public class ExternalControlInfo : Item
    {
        [AutoInit]
        public Item<bool> ZeroPeriodSubstitute;
        [AutoInit]
        public Item<bool> CommonChannelSubstitute;
        [AutoInit]
        public Item<int> ZeroPeriodNumber;
        [AutoInit]
        public Item<int> CommonChannelNumber;

        /// <summary>
        /// ZeroPeriodSubstitute starts on with ZeroPeriodNumber at 500, and the common channel
        /// options keep their default values.
        /// </summary>
        public ExternalControlInfo()
        {
            ZeroPeriodSubstitute.Val = true;
            ZeroPeriodNumber.Val = 500;
        }
    }
}
