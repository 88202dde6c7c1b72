/*
 * Covers EvveVex application helpers. AppInfo numbers running copies with named mutexes and reads
 * "#N" arguments. AppTimer runs jobs on the WPF dispatcher, and AppWork saves window places
 * between starts. RunUntil pumps a dispatcher frame on the test thread, so timer jobs get to run.
 * A polling AppTimer ends that frame once a condition holds or a deadline passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using EvveVex;
using Xunit;

namespace EvveVex.Tests
{
    public class AppTests
    {
        [Fact]
        public void CopiesTakeTheLowestFreeNumber()
        {
            // A random product name keeps the mutex names from clashing with other runs.
            string product = "EvveVexTest" + Guid.NewGuid().ToString("N");
            Mutex first, second, asked, again;
            // Asking for 0 takes the lowest free copy number and returns that copy's mutex; while
            // 1 is held, the next call gets 2.
            Assert.Equal(1, AppInfo.TakeNumber(product, 0, out first));
            Assert.Equal(2, AppInfo.TakeNumber(product, 0, out second));
            // Copy 1 runs: a start that asks for it gets no number
            Assert.Equal(0, AppInfo.TakeNumber(product, 1, out asked));
            Assert.Null(asked);
            // Releasing and disposing the mutex of copy 1 frees that number, so the next start
            // gets 1 again rather than 3.
            first.ReleaseMutex();
            first.Dispose();
            Assert.Equal(1, AppInfo.TakeNumber(product, 0, out again));
            again.Dispose();
            second.Dispose();

            // "#N" asks for copy N and is no argument of the program
            Assert.Equal(3, AppInfo.CopyNumber("#3"));
            // "#x" is not a number, so it gives 0 and stays among the arguments.
            Assert.Equal(0, AppInfo.CopyNumber("#x"));
            // "#2" is removed from the arguments; "#x" is kept.
            Assert.Equal(new[] { "prog.exe", "/close", "#x" }, AppInfo.Args(new[] { "prog.exe", "#2", "/close", "#x" }));
        }

        // Runs the dispatcher until the test gives true or the time is over
        static void RunUntil(Func<bool> done, double seconds = 5)
        {
            // PushFrame blocks until Continue turns false; the polling job checks every 0.01 s and
            // sets it from the condition and the deadline.
            var frame = new DispatcherFrame();
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            AppTimer.DoWhile(() => frame.Continue = !done() && DateTime.UtcNow < end, 0.01);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Each yield ends one step, so the three entries are written in three separate dispatcher
        /// turns.
        /// </summary>
        static IEnumerable<object> Steps(List<string> log)
        {
            log.Add("1");
            yield return null;
            log.Add("2");
            yield return null;
            log.Add("3");
        }

        [Fact]
        public void TimersRunInStepsAndStop()
        {
            var log = new List<string>();
            AppTimer each = AppTimer.DoEach(Steps(log));
            // The first step waits for the dispatcher
            Assert.Empty(log);
            // DoEach marks itself cancelled once the sequence ends.
            RunUntil(() => each.IsCancelled);
            Assert.Equal(new[] { "1", "2", "3" }, log);

            int count = 0;
            AppTimer forever = AppTimer.DoForever(() => count++, 0.01);
            // Paused right after creation, the job must not run at all during the 0.15 s wait.
            forever.IsPaused = true;
            bool waited = false;
            AppTimer.DoOnce(() => waited = true, 0.15);
            RunUntil(() => waited);
            Assert.Equal(0, count);

            forever.IsPaused = false;
            RunUntil(() => count >= 3);
            // After cancelling, the count must stay the same through another 0.15 s wait.
            forever.IsCancelled = true;
            int stopped = count;
            waited = false;
            AppTimer.DoOnce(() => waited = true, 0.15);
            RunUntil(() => waited);
            Assert.Equal(stopped, count);
        }

        [Fact]
        public void WindowPlacesAreSavedAndLoaded()
        {
            string folder = Path.Combine(Path.GetTempPath(), "EvveVexTest" + Guid.NewGuid().ToString("N"));
            try
            {
                AppWork.Start(folder);
                WindowPlace place = AppWindows.Instance.Place("MainWindow");
                place.Left.Val = 40;
                place.Width.Val = 800;
                place.Height.Val = 600;
                place.Maximized.Val = true;
                AppWork.Save();
                // The settings file goes into a subfolder named after AppInfo.Variant.
                Assert.True(File.Exists(Path.Combine(folder, AppInfo.Variant, AppWork.SaveFileName)));

                // The next start of the program reads them back
                place.Width.Val = 0;
                AppWindows.Instance.Place("MainWindow").Height.Val = 0;
                AppWork.Start(folder);
                place = AppWindows.Instance.Place("MainWindow");
                Assert.True(place.IsSet);
                Assert.Equal(40, place.Left.Val);
                Assert.Equal(800, place.Width.Val);
                Assert.True(place.Maximized.Val);
                // A place that was never saved reads as not set.
                Assert.False(AppWindows.Instance.Place("Other").IsSet);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
