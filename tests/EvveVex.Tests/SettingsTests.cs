/*
 * Builds a small settings tree, Root, with typed Item members and a list of Entry items. It checks
 * XML round trips, carrying of unknown members, range limits, parse errors, change handlers,
 * FreeName numbering and SaveFileXml partitions. [AutoInit] members exist before the constructor
 * body runs, so Root sets its defaults there. ApplyDataImpl counts how often a partition hands
 * data to the module. Filled gives every member a value other than its default, so a round trip
 * shows each one came back.
 */
using System;
using System.IO;
using Common;
using EvveVex;
using Xunit;

namespace EvveVex.Tests
{
    /// <summary>
    /// ItemFields stores this struct's fields, so both values must survive the round trip.
    /// </summary>
    public struct Levels
    {
        public double Red;
        public int Count;
    }

    public class Entry : Item
    {
        [AutoInit] public Item<bool> Enabled;
    }

    public class Root : AppModule
    {
        [AutoInit] public Item<int> Rate;
        [AutoInit] public Item Folder;
        [AutoInit] public ItemEnum<DayOfWeek> Day;
        [AutoInit] public ItemRange<int> Guard;
        [AutoInit] public ItemFields<Levels> Levels;
        [AutoInit] public ItemList<Entry> Entries;
        [AutoInit] public ItemCarryNE Old;

        public int Applied;

        public Root()
        {
            // [AutoInit] members exist before this body runs
            Rate.Val = 25;
            // The tests below show 10 as the starting value and 600 as the upper bound: a read of
            // 9999 becomes 600.
            Guard.SetRange(10, 5, 600);
            // The comment is written into the XML as <!--Frames per second-->.
            Rate.Comment = "Frames per second";
        }

        protected override void ApplyDataImpl()
        {
            Applied++;
        }
    }

    public class SettingsTests
    {
        static Root Filled()
        {
            var root = new Root();
            root.Rate.Val = 30;
            // Folder is set to the empty string so the round trip can tell it apart from the null
            // of an unset item.
            root.Folder.Str = "";
            root.Day.Val = DayOfWeek.Friday;
            root.Guard.Val = 42;
            root.Levels.Val = new Levels { Red = 0.5, Count = 3 };
            root.Entries.Add(new Entry { Str = "A" });
            root.Entries.Add(new Entry { Str = "B" });
            // Only the second entry is enabled, so each entry's value must be restored separately.
            root.Entries[1].Enabled.Val = true;
            return root;
        }

        [Fact]
        public void SettingsTreeSurvivesXml()
        {
            string xml = Filled().ToXmlString();
            var back = new Root();
            // Parse returns false and the exception on failure; its message serves as the
            // assertion message.
            Assert.True(ItemToXml.Parse(back, xml, out Exception error), error?.Message);

            Assert.Equal(30, back.Rate.Val);
            Assert.Equal("", back.Folder.Str);
            Assert.Equal(DayOfWeek.Friday, back.Day.Val);
            Assert.Equal(42, back.Guard.Val);
            Assert.Equal(0.5, back.Levels.Val.Red);
            Assert.Equal(3, back.Levels.Val.Count);
            Assert.Equal(new[] { "A", "B" }, new[] { back.Entries[0].Str, back.Entries[1].Str });
            Assert.False(back.Entries[0].Enabled.Val);
            Assert.True(back.Entries[1].Enabled.Val);
            Assert.Contains("<!--Frames per second-->", xml);
            // An empty ItemCarryNE is left out
            Assert.DoesNotContain("<Old", xml);
        }

        [Fact]
        public void NullAndEmptyStringsStayApart()
        {
            var back = new Root();
            // A Folder that was never set stays null after saving and reading back.
            ItemToXml.Parse(back, new Root().ToXmlString(), out _);
            Assert.Null(back.Folder.Str);
        }

        [Fact]
        public void UnknownMembersAreCarriedAndSavedAgain()
        {
            // Future and its child Inner are not members of Root; they must be kept while parsing
            // and written again by ToXmlString.
            string xml = "<Root><Rate Str=\"7\" /><Future Str=\"x\"><Inner Str=\"y\" /></Future></Root>";
            var root = new Root();
            ItemToXml.Parse(root, xml, out _);
            Assert.Equal(7, root.Rate.Val);
            // This overload parses without a target and gives a bare ItemCarry tree in which
            // members are looked up by name.
            ItemCarry again = ItemToXml.Parse(root.ToXmlString());
            ItemCarry future = again.FindOrCreateMember("Future");
            Assert.Equal("x", future.Str);
            Assert.Equal("y", future.FindOrCreateMember("Inner").Str);
        }

        [Fact]
        public void RangeKeepsReadValuesInside()
        {
            var root = new Root();
            ItemToXml.Parse(root, "<Root><Guard Str=\"9999\" /></Root>", out _);
            Assert.Equal(600, root.Guard.Val);
            Assert.Equal(10, new Root().Guard.Val);
        }

        [Fact]
        public void BadXmlGivesError()
        {
            var root = new Root();
            // "abc" cannot be read as an int, so Parse fails with an error; unfinished XML fails
            // too.
            Assert.False(ItemToXml.Parse(root, "<Root><Rate Str=\"abc\" /></Root>", out Exception error));
            Assert.NotNull(error);
            Assert.False(ItemToXml.Parse(root, "<Root", out error));
        }

        [Fact]
        public void ChangedHandlersRunUntilTheirOwnerLeaves()
        {
            var item = new Item<bool>();
            int calls = 0;
            Action handler = () => calls++;
            // Setting the same value twice calls the handler only once.
            item.ChangedList.Add(handler);
            item.Val = true;
            item.Val = true;
            Assert.Equal(1, calls);
            // Remove takes the handler's target object, so every handler of that owner is removed
            // together.
            item.ChangedList.Remove(handler.Target);
            item.Val = false;
            Assert.Equal(1, calls);
        }

        [Fact]
        public void FreeNameCountsUp()
        {
            var list = new ItemList<Entry>();
            // On an empty list the name is free as given. Once Group1 and Group2 are taken,
            // counting goes on from 3. The taken "Ch" gets 1 appended.
            Assert.Equal("Group1", list.FreeName("Group1", Incrementor.None));
            list.Add(new Entry { Str = "Group1" });
            list.Add(new Entry { Str = "Group2" });
            list.Add(new Entry { Str = "Ch" });
            Assert.Equal("Group3", list.FreeName("Group1", Incrementor.None));
            Assert.Equal("Ch1", list.FreeName("Ch", Incrementor.None));
            Assert.Same(list[1], list.Find("Group2"));
        }

        [Fact]
        public void SaveFileGivesModulesTheirDataBack()
        {
            // The file lies in a new folder named by a GUID, and the whole folder is deleted in
            // finally.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.DirectorySeparatorChar.ToString() + "SaveData.xml");
            try
            {
                var save = new SaveFileXml(file);
                // Load returns false while the file does not exist yet.
                Assert.False(save.Load());
                var root = new Root();
                save.GetPartition(root.Assembly).Add(root);
                // Adding the module applies data once even though nothing was loaded.
                Assert.Equal(1, root.Applied);
                root.Rate.Val = 50;
                root.Entries.Add(new Entry { Str = "E" });
                // Save writes the values set after Add, including the new list entry.
                save.Save();

                var load = new SaveFileXml(file);
                Assert.True(load.Load());
                var back = new Root();
                load.GetPartition(back.Assembly).Add(back);
                Assert.Equal(50, back.Rate.Val);
                Assert.Equal("E", back.Entries[0].Str);
                // Data is applied once when the module is added after Load.
                Assert.Equal(1, back.Applied);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
