/*
 * Covers DirectoryPool file lookup. A DirectoryPoolInfo connects to the folder of a given path,
 * and FilePoolInfo finds a file in that folder whatever the case of its name. The pool's file list
 * answers wildcard, companion and same-name queries. NotifyThread is also checked: a droppable
 * call replaces earlier droppable calls that are still waiting. The pool test closes DirectoryPool
 * in finally before deleting its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common;
using Xunit;

namespace EvveVex.Tests
{
    public class PoolTests
    {
        [Fact]
        public void FilesOfADirectoryAndTheirCompanions()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // Each file contains its own name; only the names matter to the queries.
                foreach (string name in new[] { "clip.mxf", "clip_eng.wav", "clip_rus.wav", "clip.wav", "other.avi", "clip.mov" })
                    File.WriteAllText(Path.Combine(dir, name), name);
                var pool = new DirectoryPoolInfo();
                Assert.True(pool.IsConnected(new PathInfo(Path.Combine(dir, "clip.mxf"))));

                var main = new FilePoolInfo();
                // The name is given in upper case but still found, and FullName keeps the spelling
                // that was asked for.
                main.SetFile("CLIP.MXF");
                main.GetInfo(ref pool);
                Assert.True(main.Exist);
                Assert.Equal(Path.Combine(dir, "CLIP.MXF"), main.FullName(ref pool));
                string why = null;
                // IsChangedWhy reports false for a file that was not touched since GetInfo.
                Assert.False(main.IsChangedWhy(ref pool, ref why));

                // "clip_*?.wav" needs an underscore and at least one more character, so clip.wav
                // is left out; the two matches come back in name order.
                Assert.Equal(new[] { "clip_eng.wav", "clip_rus.wav" },
                    pool.Files.GetSatellites(main.Info, "clip_*?.wav").Select(f => f.NameWithExt));
                // Several patterns are split at the semicolon, and the extension matches whatever
                // its case: "*.MOV" finds clip.mov.
                Assert.Equal(new[] { "clip.mov", "other.avi" }, pool.Files.GetFiles("*.avi;*.MOV").Select(f => f.NameWithExt));
                var namesake = pool.Files.GetFileNamesake("clip");
                Assert.Equal(3, pool.Files.GetNamesakes(namesake, true).Count());
                Assert.Equal(2, pool.Files.GetNamesakes(namesake, false).Count());

                var missing = new FilePoolInfo();
                missing.SetFile("gone.wav");
                missing.GetInfo(ref pool);
                Assert.False(missing.Exist);
            }
            finally
            {
                DirectoryPool.Close();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MissingDirectoryIsAnError()
        {
            var pool = new DirectoryPoolInfo();
            // The path's folder does not exist, so connecting fails, the pool's Info carries an
            // error with text, and the file list is empty.
            Assert.False(pool.IsConnected(new PathInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.avi"))));
            Assert.True(pool.Info.IsError);
            Assert.NotNull(pool.Info.ErrorText);
            Assert.Empty(pool.Files.GetFiles(null));
        }

        [Fact]
        public void DroppableCallsRunOnlyTheLast()
        {
            var thread = new NotifyThread("test");
            var hold = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            var executed = new List<int>();
            // The first call blocks the worker on hold, so the next calls queue up behind it.
            thread.Call("hold", () => hold.WaitOne(), null, false);
            for (int i = 1; i <= 3; i++)
            {
                int n = i;
                // The three calls share the name "set" and are droppable, so each one replaces the
                // one before it; only the third runs, and only it has the callback that sets done.
                thread.Call("set", () => executed.Add(n), n == 3 ? (Action)(() => done.Set()) : null, true);
            }
            // The worker is still blocked, so it reports itself busy.
            Assert.True(thread.Busy);
            hold.Set();
            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { 3 }, executed);
            thread.Exit();
        }
    }
}
