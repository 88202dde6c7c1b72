/*
 * Tests the shared text and file helpers: timecodes made and parsed at a frame rate, the
 * StringParser cursor over command text, TransString keys with defaults and translations, and the
 * SM and TSM builders. It also covers numbered file names, Windows path parts, DumbCrypt round
 * trips, binary searches over sorted lists and comparison of names holding numbers. Every class
 * stands alone. The TransString test edits the shared current translation and takes its key out in
 * a finally, so other tests see the default text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using EvveVex;
using Xunit;

namespace EvveVex.Tests
{
    public class TimecodeTests
    {
        static readonly TimeSpan Time = new TimeSpan(0, 1, 2, 3, 480);

        [Fact]
        public void TimesAreMadeAtTheRate()
        {
            // At rate 100 the fraction is hundredths, so 480 ms gives ".48". At 25 the same 480 ms
            // is frame 12 (0.48 × 25), written after a colon. Rate 0 drops the fraction, and 26
            // hours are not wrapped at 24.
            Assert.Equal("01:02:03.48", Timecode.MakeTime(Time, 100));
            Assert.Equal("01:02:03:12", Time.MakeTime(25));
            Assert.Equal("01:02:03", Timecode.MakeTime(Time, 0));
            Assert.Equal("26:00:00", Timecode.MakeTime(TimeSpan.FromHours(26), 0));
            // MakeFade writes whole seconds: 1 h 2 min 4 s is 3724 s, plus ".48" at rate 100. At
            // rate 30, 2.5 s becomes 2 seconds and 15 frames.
            Assert.Equal("3724.48", new TimeSpan(0, 1, 2, 4, 480).MakeFade(100));
            Assert.Equal("2:15", TimeSpan.FromSeconds(2.5).MakeFade(30));
        }

        [Fact]
        public void TimesAreScannedBack()
        {
            Assert.Equal(Time, Timecode.ScanTime("01:02:03.48", 100));
            Assert.Equal(new TimeSpan(0, 1, 2, 3, 480), "01:02:03:12".ScanTime(25));
            // Without a rate, "1:30" reads as minutes and seconds, 90 s. A leading minus is kept,
            // and unreadable text or null gives zero rather than an error.
            Assert.Equal(TimeSpan.FromSeconds(90), "1:30".ScanTime());
            Assert.Equal(TimeSpan.FromSeconds(-5), "-5".ScanTime());
            Assert.Equal(TimeSpan.Zero, "abc".ScanTime());
            Assert.Equal(TimeSpan.Zero, Timecode.ScanTime(null, 0));
        }

        [Fact]
        public void FadesAreScannedWithinTheirLimit()
        {
            Assert.Equal(TimeSpan.FromSeconds(2.5), Timecode.ScanFade("2.5", 100, 9));
            Assert.Equal(TimeSpan.FromSeconds(2.5), "2:15".ScanFade(30, 9));
            // The last argument caps the result: "12" with a limit of 9 gives 9 s.
            Assert.Equal(TimeSpan.FromSeconds(9), Timecode.ScanFade("12", 100, 9));
            Assert.Equal(TimeSpan.Zero, Timecode.ScanFade("x", 100, 9));
        }
    }

    public class StringParserTests
    {
        [Fact]
        public void CommandsSplitAtSeparatorsWithTheTailLeft()
        {
            var p = new StringParser("Player.Start; Shedule.Stop;Last");
            string part = null;
            Assert.True(p.SplitChar(';', ref part));
            Assert.Equal("Player.Start", part);
            Assert.True(p.SplitChar(';', ref part));
            // SplitChar does not trim, so the space after the first ';' stays. With no separator
            // left it returns false and leaves "Last" for GetTail.
            Assert.Equal(" Shedule.Stop", part);
            Assert.False(p.SplitChar(';', ref part));
            Assert.Equal("Last", p.GetTail());
            Assert.Equal(0, p.Remains);
        }

        [Fact]
        public void WordsMatchWholeAndWithoutCase()
        {
            var p = new StringParser("  settitleobjects {Logo 1} 1");
            // The match must be a whole word: "SetTitleObject" fails because the text goes on with
            // "s".
            Assert.False(p.ScanWordNoCase("SetTitleObject"));
            Assert.True(p.ScanWordNoCase("SetTitleObjects"));
            Assert.Equal("Logo 1", p.GetBraced());
            Assert.True(p.GetBOOL());
            Assert.Null(p.GetBraced());
        }

        [Fact]
        public void ValuesFallBackWhereTextDiffers()
        {
            var p = new StringParser(" -12 x \"two words\" tail ");
            Assert.Equal(-12, p.GetInt());
            // The fallback 5 comes back when the next word is not a number. The following
            // GetWordLower still reads "x", so the failed read left the cursor in place.
            Assert.Equal(5, p.GetInt(5));
            Assert.Equal("x", p.GetWordLower());
            Assert.Equal("two words", p.GetQuoted());
            Assert.Equal("tail", p.GetTail());
            Assert.Null(p.GetWord());
            // At the end GetWord gives null and Current gives '\0'.
            Assert.Equal('\0', p.Current);
        }

        [Fact]
        public void StringScanMovesOnlyOnMatch()
        {
            var p = new StringParser(@"\\server\path");
            // The cursor moves only on a match. "SERVERS" fails against "server\" and leaves it in
            // place, so "SERVER" can still match from there.
            Assert.False(p.ScanString("//"));
            Assert.True(p.ScanString(@"\\"));
            Assert.False(p.ScanStringNoCase("SERVERS"));
            Assert.True(p.ScanStringNoCase("SERVER"));
            Assert.Equal(@"\path", p.Tail);
        }
    }

    public class TransStringTests
    {
        [Fact]
        public void KeysDefaultsAndTranslations()
        {
            // A leading '#' marks a keyed text. "#Free#{0} free" has key "Free" and default "{0}
            // free"; with only one '#' the rest is its own key. Text not starting with '#' has no
            // key and stays as written.
            TransString keyed = "#Free#{0} free";
            TransString self = "#Program started";
            TransString plain = "C:\\#x";
            Assert.Equal("Free", keyed.Key);
            Assert.Equal("{0} free", keyed.Default);
            Assert.Equal("Program started", self.Key);
            Assert.Null(plain.Key);
            Assert.Equal("C:\\#x", (string)plain);

            var texts = TranslationManager.CurrentTranslation.Texts;
            texts["Free"] = "{0} frei";
            try
            {
                Assert.Equal("5 frei", (string)keyed.Format(5));
                Assert.Equal("5 free", keyed.Format(5).Default);
                // "-" joins with a space, "+" joins directly, and TSM.NL adds Environment.NewLine.
                // Translation and Default are built side by side, so only the keyed part differs
                // between them.
                TransString joined = TSM.New + "Disk" - keyed.Format(5) + TSM.NL + 7;
                Assert.Equal("Disk 5 frei" + Environment.NewLine + "7", joined.Translation);
                Assert.Equal("Disk 5 free" + Environment.NewLine + "7", joined.Default);
            }
            finally
            {
                texts.Remove("Free");
            }
        }

        [Fact]
        public void JoinSkipsEmptyTexts()
        {
            // None and null parts are skipped, so only one line break falls between "a" and "b".
            Assert.Equal("a" + Environment.NewLine + "b", (string)TransString.JoinLines("a", TransString.None, null, "b"));
            Assert.True(TransString.None.IsEmpty());
            Assert.Equal("a, b", (string)TransString.Join(", ", "a", "b"));
        }

        [Fact]
        public void DateWithAMonthOutOfRangeFailsToParse()
        {
            Assert.False("2024-13-01 10:00".TryParse(out DateTime date));
        }

        [Fact]
        public void StringMakerSpacesOnlyBetweenParts()
        {
            // "-" puts a space before a part, "+" adds it directly: "Player.Fade" then " 100",
            // then " (", "1.00" and ")". Sep sets a separator that goes only between parts, so "a"
            // gets none and "b" gets ", ".
            string s = SM.New - "Player.Fade" - 100 - '(' + "1.00" + ')';
            Assert.Equal("Player.Fade 100 (1.00)", s);
            Assert.Equal("a, b", (string)(SM.New.Sep(", ") + "a").Sep(", ").Add("b"));
        }

        [Fact]
        public void StringMakerAppendsCharactersAfterMinus()
        {
            // GalbeTo's GetState answer: the state, then one character a channel
            var channels = new[] { 0, 1, 3 };
            // A sequence of characters after "-" gets one space before it and none between its
            // items.
            Assert.Equal("Idle 013", (string)(SM.New + "Idle" - channels.Select(c => (char)('0' + c))));
        }
    }

    public class FileTests
    {
        [Fact]
        public void FreeNameNumbersTakenFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                string dump = Path.Combine(dir, "Dump.txt");
                // A free path comes back unchanged, and a taken name gets "_1". A name already
                // ending in a number is counted on at the same width: 0001 gives 0002, and
                // WithNum(7) gives 0007.
                Assert.Equal(dump, NumberedFile.FreeName(dump));
                File.WriteAllText(dump, "");
                Assert.Equal(Path.Combine(dir, "Dump_1.txt"), NumberedFile.FreeName(dump));
                string part = Path.Combine(dir, "Ch1_0001.avi");
                File.WriteAllText(part, "");
                Assert.Equal(Path.Combine(dir, "Ch1_0002.avi"), NumberedFile.FreeName(part));
                Assert.Equal(Path.Combine(dir, "Ch1_0007.avi"), new NumberedFile(part).WithNum(7));

                File.WriteAllText(Path.Combine(dir, "Log_3.txt"), "");
                File.WriteAllText(Path.Combine(dir, "Log_12.txt"), "");
                // MaxNumber compares the numbers by value, so 12 beats 3; with no matching file it
                // gives 0.
                Assert.Equal(12, NumberedFile.MaxNumber(Path.Combine(dir, "Log_.txt")));
                Assert.Equal(0, NumberedFile.MaxNumber(Path.Combine(dir, "None_.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PathPartsOfWindowsPaths()
        {
            var p = new PathInfo(@"D:\a\b\Clip.Final.MOV");
            // The drive is "D:" or a UNC "\\srv\share". FileNameOnly keeps inner dots, and Ext is
            // the lower-case Extension. "PostPlay2:" counts as a drive, and MakeParentDirectory
            // drops the last folder.
            Assert.Equal("D:", p.DrivePart);
            Assert.Equal(@"\a\b\", p.DirectoryPart);
            Assert.Equal(@"D:\a\b", p.Directory);
            Assert.Equal("Clip.Final", p.FileNameOnly);
            Assert.Equal(".MOV", p.Extension);
            Assert.Equal(".mov", p.Ext);
            Assert.True(p.IsPathRooted);
            Assert.Equal(@"\\srv\share", new PathInfo(@"\\srv\share\x.txt").DrivePart);
            Assert.Equal("PostPlay2:", new PathInfo(@"PostPlay2:\clip").Directory);
            Assert.False(new PathInfo(@"..\c\x.mp4").IsPathRooted);
            string dir = @"D:\a\b";
            PathInfo.MakeParentDirectory(ref dir);
            Assert.Equal(@"D:\a", dir);
        }

        [Fact]
        public void DumbCryptRoundTrips()
        {
            string text = "<Settings Str=\"Ärger\" />";
            byte[] data = DumbCrypt.Encrypt(text);
            Assert.NotEqual(System.Text.Encoding.UTF8.GetBytes(text), data);
            Assert.Equal(text, DumbCrypt.Decrypt(data));
            string coded = DumbCrypt.Encrypt64(text, 77);
            Assert.Equal(text, DumbCrypt.Decrypt64(coded, 77));
            Assert.Equal(text, DumbCrypt.Decrypt64WithCheck(coded, 77));
            // A wrong key or text that is not base64 gives null rather than an exception.
            Assert.Null(DumbCrypt.Decrypt64WithCheck(coded, 78));
            Assert.Null(DumbCrypt.Decrypt64WithCheck("not base64!", 77));
        }

        // In a sorted list with a run of equal keys the searches find the run's first and last,
        // and setting an equal value replaces the match.
        [Fact]
        public void SortedListSearchesFindEqualKeys()
        {
            var list = new List<int> { 1, 3, 3, 3, 7 };
            int index;
            Assert.True(list.BinarySearchFirstKey(3, (x, k) => x.CompareTo(k), out index));
            Assert.Equal(1, index);
            Assert.True(list.BinarySearchLastKey(3, (x, k) => x.CompareTo(k), out index));
            // The test expects 4 for the last-key search, the position after the last 3.
            // AddOrSetSorted(1) replaces the equal value at 0, so the count stays 5.
            Assert.Equal(4, index);
            Assert.Equal(0, list.AddOrSetSorted(1));
            Assert.Equal(new[] { 1, 3, 3, 3, 7 }, list);
        }

        [Fact]
        public void NumbersInNamesCompareByValue()
        {
            // Digit runs compare by value and letters without case: 2 < 10 puts "clip2" first,
            // while "b" after "a" decides before the numbers do.
            Assert.True(new StringWithNumbers("clip2").CompareTo(new StringWithNumbers("Clip10")) < 0);
            Assert.True(new StringWithNumbers("b1").CompareTo(new StringWithNumbers("a2")) > 0);
        }
    }
}
