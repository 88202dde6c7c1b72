/*
 * Saves the settings tree through SaveFileXml and loads it into a fresh object. This covers a
 * channel, one group holding one file and one format, and a general flag. It also checks how
 * GeneralFilesInfo.FileName builds a path from folders, subfolders, prefixes, a timestamp and the
 * format's extension.
 */
using System;
using System.IO;
using EvveVex;
using GalbeTo;
using Xunit;

namespace GalbeTo.Tests
{
    /// <summary>
    /// Settings: channels, groups of files and their formats saved with the program's save
    /// file and loaded back; the file names a capture writes to.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ChannelsAndGroupsAreSavedAndLoadedBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "GalbeToSettings" + Guid.NewGuid().ToString("N") + ".xml");
            // The shared Instance is saved. A new SettingsSaveInfo is what receives the load.
            var saved = SettingsSaveInfo.Instance;
            var save = new SaveFileXml(path);
            // Adding to the partition is what loads it, and a first load makes one default group.
            save.GetPartition(saved.Assembly).Add(saved);
            // The first load makes the first group
            Assert.Single(saved.Groups);

            var channel = new ChannelSaveInfo();
            // A null name gives the default, which reads back as Ch1.
            channel.SetName(null);
            saved.Channels.Add(channel);
            channel.Input.Id.Str = "FD422 #0/In0";
            channel.FolderIndex.Val = 1;
            var file = new FileSaveInfo();
            // The default file name given within the first group is F1.
            file.SetName(saved.Groups[0], null);
            saved.Groups[0].Add(file);
            var format = new FileFormatInfo();
            format.Format.Val = new FDExtCaptureFace.AVFormat { Width = 1920, Height = 1080, FrameRate = 25 };
            format.Plugin.Val = new FDExtCaptureFace.PluginInfo { Id = Guid.NewGuid(), Ext = ".cap" };
            format.Params.Val = new byte[] { 1, 2, 3 };
            file.AddFormat(format);
            saved.General.Files.SplitByTime.Val = true;
            save.Save();

            var loaded = new SettingsSaveInfo();
            var load = new SaveFileXml(path);
            Assert.True(load.Load());
            // The partition fills the object when it is added after Load. File.Delete comes only
            // after that.
            load.GetPartition(loaded.Assembly).Add(loaded);
            File.Delete(path);

            Assert.Equal("Ch1", Assert.Single(loaded.Channels).Str);
            Assert.Equal("FD422 #0/In0", loaded.Channels[0].Input.Id.Str);
            Assert.Equal(1, loaded.Channels[0].FolderIndex.Val);
            // Capture was never set and still reads true.
            Assert.True(loaded.Channels[0].Capture.Val);
            Assert.True(loaded.General.Files.SplitByTime.Val);
            var group = Assert.Single(loaded.Groups);
            Assert.Equal(saved.Groups[0].Str, group.Str);
            var lf = Assert.Single(group);
            Assert.Equal("F1", lf.Str);
            var lformat = Assert.Single(lf);
            Assert.Equal(1080, lformat.Format.Val.Height);
            Assert.Equal(format.Plugin.Val.Id, lformat.Plugin.Val.Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, lformat.Params.Val);
        }

        [Fact]
        public void CaptureFileNamesFollowFoldersPrefixesAndSplitting()
        {
            var files = new GeneralFilesInfo();
            files.Folders.Add(new Item { Str = "D:\\Rec" });
            var channel = new ChannelSaveInfo { Str = "Ch1" };
            var file = new FileSaveInfo { Str = "F1" };
            var format = new FileFormatInfo();
            format.Plugin.Val = new FDExtCaptureFace.PluginInfo { Ext = ".cap" };
            var time = new DateTime(2024, 1, 2, 12, 30, 45);

            // Default settings: the folder, then channel and file subfolders, the name Ch1_F1_
            // plus the time as yyyyMMdd_HHmmss, then the extension.
            Assert.Equal("D:\\Rec\\Ch1\\F1\\Ch1_F1_20240102_123045.cap", files.FileName(channel, file, format, time));
            files.SplitByTime.Val = true;
            files.ChannelPrefix.Val = false;
            files.FilePrefix.Val = false;
            // With splitting on, a _0000 counter follows the time. With prefixes off, the name
            // begins with the time.
            Assert.Equal("D:\\Rec\\Ch1\\F1\\20240102_123045_0000.cap", files.FileName(channel, file, format, time));
            // Without its subfolder a name keeps its prefix
            files.ChannelSubfolder.Val = false;
            // Without the channel subfolder, the channel prefix comes back even though
            // ChannelPrefix is off. A null format adds no extension.
            Assert.Equal("D:\\Rec\\F1\\Ch1_20240102_123045_0000", files.FileName(channel, file, null, time));
        }
    }
}
