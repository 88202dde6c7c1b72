/*
 * Checks the static helpers in Service and the SLIni settings file against fixed inputs: time
 * codes in both directions, with and without a frame rate, file-name templates, and clip files
 * looked up by name. The .slini case works in its own temp folder. It writes a default.slini
 * beside the clip's file, so the clip's values override the defaults, and then saves, reloads and
 * compares the result.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace ZenleLor.Common.Tests
{
    /// <summary>Time codes, name templates and .slini files.</summary>
    public class ServiceTests
    {
        [Fact]
        public void TimeCodeInMillisecondsAndFrames()
        {
            Assert.Equal("1:02:03.456", Service.Ms2Smpte(3723456));
            Assert.Equal("-0:00:01.500", Service.Ms2Smpte(-1500));
            // 1960 ms is 1 s plus 960 ms; at 25 fps a frame is 40 ms, so 960 / 40 = 24 frames,
            // written as the fourth field.
            Assert.Equal("0:00:01:24", Service.Ms2Smpte(1960, 25));
            // 990 ms are 24.75 frames: rounded up to a whole second.
            Assert.Equal("0:00:02:00", Service.Ms2Smpte(1990, 25));
            Assert.Equal(1960L, Service.Smpte2Ms("0:00:01:24", 25));
            // A leading minus applies to the whole code: 1 h 2 min 3 s is 3723000 ms, negated, and
            // with only three fields there is no frame part.
            Assert.Equal(-3723000L, Service.Smpte2Ms("-1:02:03", 25));
        }

        [Fact]
        public void NameTemplateFillsItsFields()
        {
            var day = new DateTime(2024, 9, 5);

            // With the arguments News, 3, 12, the date and ADVR, [NID] gives 12 and [DD][MM][YY]
            // give 05, 09 and 24 from the date.
            Assert.Equal("12_050924", Service.CreateNameByTemplate("[NID]_[DD][MM][YY]", "News", 3, 12, day, "ADVR"));
            // [block] takes the block name, [NIB] the number 3 padded to two digits and [TN] the
            // last string; the unknown [xx] is kept but upper-cased.
            Assert.Equal("News-03-ADVR-[XX]", Service.CreateNameByTemplate("[block]-[NIB]-[TN]-[xx]", "News", 3, 12, day, "ADVR"));
            // A doubled opening bracket yields the literal field name instead of its value.
            Assert.Equal("[NID]", Service.CreateNameByTemplate("[[NID]", "News", 3, 12, day, "ADVR"));
            Assert.Equal("", Service.CreateNameByTemplate("", "News", 3, 12, day, "ADVR"));
        }

        [Fact]
        public void SliniMergesDefaultsAndSavesOnlyChanges()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-slini-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                File.WriteAllText(Path.Combine(dir, "default.slini"), "Aspect=4:3\r\nCrop=0\r\n");
                string f = Path.Combine(dir, "clip.slini");
                File.WriteAllText(f, "aspect = 16:9\r\nDescr=a=b\r\n");

                var ini = new SLIni(f);
                Assert.Equal("16:9", ini["Aspect"]);
                Assert.Equal("0", ini.GetValue("crop"));
                Assert.Equal("a=b", ini["Descr"]);
                Assert.Equal("", ini["Missing"]);

                // Nothing has changed since loading, so SaveFile reports success without
                // recreating the deleted file.
                File.Delete(f);
                Assert.True(ini.SaveFile());
                Assert.False(File.Exists(f));

                ini["Crop"] = "1";
                ini["Descr"] = "";
                // Changing Crop and blanking Descr gives SaveFile something to write; the reload
                // below shows that the clip's Aspect of 16:9, not the default 4:3, is written too.
                Assert.True(ini.SaveFile());

                var back = new SLIni(f);
                Assert.Equal("1", back["Crop"]);
                Assert.Equal("16:9", back["Aspect"]);
                Assert.Equal("", back["Descr"]);
                // The saved file starts with the UTF-16 little-endian byte-order mark.
                Assert.Equal(Encoding.Unicode.GetPreamble(), File.ReadAllBytes(f).AsSpan(0, 2).ToArray());
                // Equals takes newline-separated key=value text and compares it with the loaded
                // values.
                Assert.True(back.Equals("Aspect=16:9\nCrop=1"));
                Assert.False(back.Equals("Aspect=16:9\nCrop=2"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ClipFilesAreFoundBesideAClipNamedAfterIt()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-files-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string f = Path.Combine(dir, "news.avi");
                Media.WriteAvi(f, 32, 32, 1, 0, 0);
                Media.WriteAvi(Path.Combine(dir, "news2.avi"), 32, 32, 1, 0, 0);

                // Only the exact clip is returned: news2.avi shares the prefix but not the name.
                Assert.Equal(new[] { f }, Service.GetFiles(f));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
