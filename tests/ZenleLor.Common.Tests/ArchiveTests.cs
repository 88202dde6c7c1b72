/*
 * Tests the archive helpers in Service and ClipInfo on files made in a temporary folder, which
 * Dispose removes. Touch writes zero-filled files of a chosen size and creates their subfolders,
 * so size alone can tell a changed archive copy apart. The tests cover the hex name built from a
 * clip id and back, the folder tree made for video only, the side files GetFiles gathers with a
 * clip, and the mode ClipInfo sets from a workspace file, an archive file, or both.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZenleLor.Common.Tests
{
    /// <summary>A clip's file set, its archive name and folders, and the workspace/archive compare.</summary>
    public class ArchiveTests : IDisposable
    {
        /// <summary>
        /// Every hex digit differs, so the reversal is plain to see in the expected name.
        /// </summary>
        const long Id = 0x123456789ABCDEF0;
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-arc-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() { Directory.Delete(dir, true); }

        string Touch(string name, int size = 10)
        {
            string f = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllBytes(f, new byte[size]);
            return f;
        }

        [Fact]
        public void ArchiveNameIsTheReversedHexId()
        {
            string name = Service.Id2Fname(Id);

            // The sixteen lowercase hex digits of Id in reverse order; Fname2Id reads that name
            // back from a full path with an extension.
            Assert.Equal("0fedcba987654321", name);
            Assert.Equal(Id, Service.Fname2Id(Path.Combine(dir, name + ".avi")));
            // A name too short to hold an id gives -1.
            Assert.Equal(-1L, Service.Fname2Id("short.avi"));
        }

        [Fact]
        public void ArchiveFoldersAreMadeForTheChosenKindsOnly()
        {
            string arc = Path.Combine(dir, "TVARC");

            Assert.True(Service.CreateArchiveDirectory(arc, true, false));

            // Video only: 16 first-level folders, and 272 folders in all below video, so 256 at
            // the second level, F\A among them; no audio folder is made.
            Assert.Equal(16, Directory.GetDirectories(Path.Combine(arc, "video")).Length);
            Assert.Equal(256, Directory.GetDirectories(Path.Combine(arc, "video"), "*", SearchOption.AllDirectories).Length - 16);
            Assert.True(Directory.Exists(Path.Combine(arc, "video", "F", "A")));
            Assert.False(Directory.Exists(Path.Combine(arc, "audio")));
        }

        [Fact]
        public void FileSetHoldsClipSliniAndPostfixedTracks()
        {
            string clip = Touch("news.avi");
            string slini = Touch("news.slini");
            string eng = Touch("news_eng.wav");
            // news_english.wav and other.avi must be left out; the set is the clip, its .slini
            // file and the track with the _eng postfix.
            Touch("news_english.wav");
            Touch("other.avi");

            var files = Service.GetFiles(clip);

            Assert.Equal(new[] { clip, slini, eng }.OrderBy(x => x), files.OrderBy(x => x));
        }

        [Fact]
        public void MpegNeedsItsSlmFile()
        {
            string clip = Touch("match.mpg");
            // Without match.mpg.slm an MPEG clip yields no files at all, not even itself.
            Assert.Empty(Service.GetFiles(clip));

            string slm = Touch("match.mpg.slm");
            Assert.Equal(new[] { clip, slm }, Service.GetFiles(clip));
        }

        [Fact]
        public void ClipModeComparesWorkspaceWithArchive()
        {
            string name = Service.Id2Fname(Id) + ".avi";
            string pl = Touch(Path.Combine("pl", name), 10);
            string arc = Touch(Path.Combine("arc", name), 10);

            var plOnly = new ClipInfo();
            // A workspace file alone gives mode D, and ToString gives the hex name in upper case.
            Assert.True(plOnly.AddInfoPL(pl));
            Assert.Equal('D', plOnly.mode);
            Assert.Equal(Service.Id2Fname(Id).ToUpper(), plOnly.ToString());
            // The same ClipInfo refuses a second workspace file named from another id.
            Assert.False(plOnly.AddInfoPL(Touch(Path.Combine("pl", Service.Id2Fname(5) + ".avi"))));

            var arcOnly = new ClipInfo();
            Assert.True(arcOnly.AddInfoArc(arc, "dst"));
            Assert.Equal('C', arcOnly.mode);
            Assert.Equal(arc, arcOnly.FileInArc);

            var same = new ClipInfo();
            same.AddInfoPL(pl);
            // The same 10-byte file given as both workspace and archive copy gives N; below, an
            // 11-byte archive copy against a 10-byte workspace copy gives R.
            same.AddInfoArc(pl, "dst");
            Assert.Equal('N', same.mode);

            File.WriteAllBytes(arc, new byte[11]);
            var changed = new ClipInfo();
            changed.AddInfoPL(pl);
            changed.AddInfoArc(arc, "dst");
            Assert.Equal('R', changed.mode);
        }
    }
}
