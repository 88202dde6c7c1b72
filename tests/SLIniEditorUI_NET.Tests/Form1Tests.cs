/*
 * Exercises Form1 through its non-public methods, looked up by name, against a MediaFiles folder
 * of generated AVI and WAV files made fresh for each test. Call invokes a method on the form,
 * FileList reads its private list view, and Property finds a PropertyBag property through
 * TypeDescriptor, the way the grid edits the settings of the selected files. After FillFileList
 * every file is selected, so the bag shows their combined settings. Saving writes a .slini next to
 * each media file, and saving values reset to default leaves no .slini.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SLIniEditorUI_NET.Tests
{
    /// <summary>The jobs of the main window, run through Form1's own handlers.</summary>
    public class Form1Tests : IDisposable
    {
        readonly MediaFiles _media = new MediaFiles();
        readonly Form1 _form = new Form1();

        public Form1Tests()
        {
            // The list keeps its selection only once its window exists, as in the running program.
            Assert.NotEqual(IntPtr.Zero, FileList.Handle);
        }

        public void Dispose()
        {
            _form.Dispose();
            _media.Dispose();
        }

        /// <summary>
        /// Looks up by name only, so an overloaded name makes GetMethod throw
        /// AmbiguousMatchException, and a wrong argument count throws
        /// TargetParameterCountException.
        /// </summary>
        object Call(string method, params object[] args)
        {
            var m = typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return m.Invoke(_form, args);
        }

        ListView FileList => (ListView)typeof(Form1).GetField("fileList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);

        /// <summary>
        /// Keys found only in .slini files appear as properties named "Custom." plus the key.
        /// </summary>
        PropertyDescriptor Property(string name) => TypeDescriptor.GetProperties(_form.PropertyBag)[name];

        [Fact]
        public void ListFile_LoadsTheExistingFilesIntoTheList()
        {
            var avi = _media.Avi("clip.avi", 64, 48, 50);
            var wav = _media.Wav("sound.wav", 44100, 2, 0.5);
            var list = _media.Path("list.txt");
            // The missing file and the empty line are dropped on loading, and the existing files
            // keep their list order.
            File.WriteAllLines(list, new[] { avi, _media.Path("missing.avi"), "", wav });

            // LoadFromFile returns true and fills Files; FillFileList then builds one row per
            // entry.
            Assert.True((bool)Call("LoadFromFile", list));
            Call("FillFileList", _form.Files);

            Assert.Equal(new[] { avi, wav }, _form.Files);
            Assert.Equal(new[] { "clip.avi", "sound.wav" }, FileList.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));
            // InitialDirectory becomes the media folder.
            Assert.Equal(_media.Dir, _form.InitialDirectory);
        }

        [Fact]
        public void FolderFilter_TakesTheLowercaseExtensionsOfEveryPattern()
        {
            // Every "*.ext" in the filter parts is lowercased and trimmed. The two "*.avi" entries
            // collapse into one ".avi".
            Assert.Equal(new[] { ".avi", ".mp4", ".wav" }, (string[])Call("GetExtFromFilter", "Video|*.AVI; *.mp4|Audio (*.wav)|*.wav;*.avi|"));

            // The program's own filter covers media types but not text lists.
            var mediaExtensions = (string[])Call("GetExtFromFilter", (string)Call("GetFilter"));
            Assert.Contains(".avi", mediaExtensions);
            Assert.Contains(".wav", mediaExtensions);
            Assert.DoesNotContain(".txt", mediaExtensions);
        }

        [Fact]
        public void MediaInfoColumns_ShowTheAviHeaderAndTheSlIniAspect()
        {
            // wide.avi gets a 16:9 aspect from its .slini, so its row is marked "*" in column 2
            // and shows the setting beside the header's 4:3.
            var avi = _media.Avi("clip.avi", 64, 48, 50);
            var wide = _media.Avi("wide.avi", 64, 48, 25);
            File.WriteAllText(_media.Path("wide.slini"), "AspectRatio=16:9\r\n");

            Call("FillFileList", new List<string> { avi, wide });

            var row = FileList.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
            // 50 frames at 25 fps give 0:00:02.000, and 64x48 reduces to 4:3 with pixel aspect
            // 1:1. The last two columns are the audio's 48000 Hz and 2 channels. The marker column
            // is " " because clip.avi has no .slini.
            Assert.Equal(new[] { "AVI", " ", " ", "clip.avi", _media.Dir, "Yes", "1", "64x48", "DIB", "4:3", "1:1", "25.0000", "0:00:02.000", "48000", "2" },
                row.Take(15));
            var wideRow = FileList.Items[1];
            Assert.Equal("*", wideRow.SubItems[2].Text);
            Assert.Equal("16:9", wideRow.SubItems[9].Text);
            Assert.Equal("4:3", wideRow.SubItems[10].Text);
        }

        [Fact]
        public void SettingOfTwoSelectedFiles_IsSavedToBoth_DiscardedAndResetToDefault()
        {
            var a = _media.Avi("a.avi", 64, 48, 10);
            var b = _media.Avi("b.avi", 64, 48, 10);
            Call("FillFileList", new List<string> { a, b });
            // Both files start selected, so an edit in the grid goes to both.
            Assert.Equal(2, FileList.SelectedItems.Count);

            Property("FadeIn").SetValue(_form.PropertyBag, 10);
            Assert.All(FileList.Items.Cast<ListViewItem>(), i => Assert.NotEqual(0, ((MediaFile)i.Tag).IniFile.IsChanged));
            // SaveSelected writes only the changed key. IsDraft clears and the row marker becomes
            // "*".
            Call("SaveSelected");
            Assert.Equal("FadeIn=10", File.ReadAllText(_media.Path("a.slini")).Trim());
            Assert.Equal("FadeIn=10", File.ReadAllText(_media.Path("b.slini")).Trim());
            Assert.False(_form.IsDraft);
            Assert.Equal("*", FileList.Items[1].SubItems[2].Text);

            Property("FadeIn").SetValue(_form.PropertyBag, 20);
            // Discarding goes back to the saved 10, not to the default.
            Call("SelectedDiscardChanges");
            Assert.Equal(10, Property("FadeIn").GetValue(_form.PropertyBag));
            Assert.False(_form.IsDraft);

            // Resetting gives 0 and a draft. SaveAll then leaves neither .slini file, and the
            // marker goes back to " ".
            Call("SelectedToDefault");
            Assert.Equal(0, Property("FadeIn").GetValue(_form.PropertyBag));
            Assert.True(_form.IsDraft);
            Call("SaveAll");
            Assert.False(File.Exists(_media.Path("a.slini")));
            Assert.False(File.Exists(_media.Path("b.slini")));
            Assert.Equal(" ", FileList.Items[0].SubItems[2].Text);
        }

        [Fact]
        public void DifferentValuesOfTheSelection_ShowAsDifferent_UntilOneValueIsSet()
        {
            File.WriteAllText(_media.Path("a.slini"), "FadeIn=5\r\n");
            File.WriteAllText(_media.Path("b.slini"), "FadeIn=7\r\n");
            Call("FillFileList", new List<string> { _media.Avi("a.avi", 64, 48, 10), _media.Avi("b.avi", 64, 48, 10) });

            // Differing values (5 and 7) come back as a string rather than an int, while FadeOut,
            // which is 0 in both, comes back as its number.
            Assert.IsType<string>(Property("FadeIn").GetValue(_form.PropertyBag));
            Assert.Equal(0, Property("FadeOut").GetValue(_form.PropertyBag));

            // Setting one value makes the selection agree again.
            Property("FadeIn").SetValue(_form.PropertyBag, 9);
            Assert.Equal(9, Property("FadeIn").GetValue(_form.PropertyBag));
        }

        [Fact]
        public void SelectNoneInvertAndAll_DecideWhoseSettingsTheGridShows()
        {
            File.WriteAllText(_media.Path("a.slini"), "FadeIn=5\r\n");
            Call("FillFileList", new List<string> { _media.Avi("a.avi", 64, 48, 10), _media.Avi("b.avi", 64, 48, 10) });

            // With nothing selected, invert selects both, showing the mixed FadeIn. After a is
            // deselected by hand, invert leaves only a selected, whose 5 is shown.
            Call("UnSelectAll");
            Assert.Empty(FileList.SelectedItems);
            Call("InvertSelected");
            Assert.Equal(2, FileList.SelectedItems.Count);
            Assert.IsType<string>(Property("FadeIn").GetValue(_form.PropertyBag));

            FileList.Items[0].Selected = false;
            Call("InvertSelected");
            Assert.Equal("a.avi", Assert.Single(FileList.SelectedItems.Cast<ListViewItem>()).SubItems[3].Text);
            Assert.Equal(5, Property("FadeIn").GetValue(_form.PropertyBag));

            Call("SelectAll");
            Assert.Equal(2, FileList.SelectedItems.Count);
        }

        [Fact]
        public void CustomKeysOfFourFiles_AreOneListForTheSelection()
        {
            File.WriteAllText(_media.Path("b.slini"), "Zed=x\r\n");
            File.WriteAllText(_media.Path("c.slini"), "Tag=blue\r\n");
            File.WriteAllText(_media.Path("d.slini"), "Mood=calm\r\n");
            Call("FillFileList", new[] { "a", "b", "c", "d" }.Select(n => _media.Avi(n + ".avi", 64, 48, 10)).ToList());
            Assert.Equal(4, FileList.SelectedItems.Count);
            // The selection's key list is the union over the files. Tag exists only in c.slini,
            // yet Custom.Tag is listed and reads as mixed.
            Assert.IsType<string>(Property("Custom.Tag").GetValue(_form.PropertyBag));

            // With only a and b selected, the new Tag goes to both: a gets a new file, b keeps Zed
            // beside it, and unselected c keeps blue.
            FileList.Items[2].Selected = FileList.Items[3].Selected = false;
            Property("Custom.Tag").SetValue(_form.PropertyBag, "red");
            Call("SaveSelected");

            Assert.Equal("Tag=red", File.ReadAllText(_media.Path("a.slini")).Trim());
            Assert.Equal(new[] { "Tag=red", "Zed=x" }, File.ReadAllLines(_media.Path("b.slini")).OrderBy(l => l));
            Assert.Equal("Tag=blue", File.ReadAllText(_media.Path("c.slini")).Trim());
        }

        /// <summary>
        /// Each value is clamped to the nearest bound: FadeIn 999 becomes 250, FrameRate 500.0
        /// becomes 120.0, and AudioLevel -100 becomes -40. The expected objects are int, double and
        /// float, and Assert.Equal also compares their types.
        /// </summary>
        [Theory]
        [InlineData("FadeIn", 999, 250)]
        [InlineData("FrameRate", 500.0, 120.0)]
        [InlineData("AudioLevel", -100f, -40f)]
        public void ValueOutOfRange_IsClampedToTheRange(string name, object value, object clamped)
        {
            Call("FillFileList", new List<string> { _media.Avi("a.avi", 64, 48, 10) });

            Property(name).SetValue(_form.PropertyBag, value);

            Assert.Equal(clamped, Property(name).GetValue(_form.PropertyBag));
        }

        /// <summary>
        /// Minimal context for converters: it supplies only the bag and the property, with no
        /// container or services.
        /// </summary>
        class Context : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public PropertyDescriptor PropertyDescriptor { get; set; }
            public IContainer Container => null;
            public object GetService(Type serviceType) => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
        }

        [Fact]
        public void EnumAndAspectEditors_WriteTheChosenEntry()
        {
            Call("FillFileList", new List<string> { _media.Avi("a.avi", 64, 48, 10) });
            var bag = _form.PropertyBag;

            foreach (var name in new[] { "FieldOrder", "AspectRatio" })
            {
                var property = Property(name);
                var context = new Context { Instance = bag, PropertyDescriptor = property };
                // The standard values are the editor's drop-down entries. The third one (index 2)
                // is turned back from its text, as a pick in the grid would be.
                var entries = property.Converter.GetStandardValues(context).Cast<object>().ToArray();
                Assert.True(entries.Length > 2);
                var text = entries[2].ToString();
                property.SetValue(bag, property.Converter.ConvertFrom(context, null, text));
            }
            Call("SaveAll");

            var saved = File.ReadAllLines(_media.Path("a.slini")).OrderBy(l => l).ToArray();
            // The third FieldOrder entry is saved as its number 2, and the third AspectRatio entry
            // as 16:9.
            Assert.Equal(new[] { "AspectRatio=16:9", "FieldOrder=2" }, saved);
            Assert.Equal("16:9", Property("AspectRatio").Converter.ConvertToString(new Context { Instance = bag, PropertyDescriptor = Property("AspectRatio") }, Property("AspectRatio").GetValue(bag)));
            // Text that matches no entry is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Property("FieldOrder").Converter.ConvertFrom(new Context { Instance = bag, PropertyDescriptor = Property("FieldOrder") }, null, "Sideways"));
        }
    }
}
