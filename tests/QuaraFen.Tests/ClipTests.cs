/*
 * Checks how QuaraFen clips read a camera number from a file name and a time such as "2_03:40.5"
 * into period, offset and order. It also checks when two moments merge and how the two comparers
 * order clips.
 */
using System;
using QuaraFen;
using Xunit;

namespace QuaraFen.Tests
{
    public class ClipTests
    {
        [Theory]
        [InlineData(@"C:\game\goal_CAM12.avi", 12)]
        [InlineData(@"C:\game\goal_cam3_x.avi", 3)]
        [InlineData(@"C:\game\goal.avi", 1)]
        [InlineData(@"C:\game\goal_CAM.avi", 1)]
        public void CameraNumberComesFromTheFileName(string file, int cam)
        {
            // The number after CAM, in either case, is taken. A name without one, or CAM without
            // digits, gives 1.
            Assert.Equal(cam, new Clip(file).Cam);
        }

        [Fact]
        public void PeriodTimeIsParsedIntoPeriodOffsetAndOrder()
        {
            var clip = new ClipInProject();
            clip.SetTime("2_03:40.5");
            clip.SetAbsTime("2_03:40.5");
            Assert.Equal(2, clip.Period);
            // 3 * 60 + 40 = 220. The fraction is dropped.
            Assert.Equal(220, clip.Offset);
            // Order adds 3600 for each period after the first: 3600 + 220 for period 2.
            Assert.Equal(3600 + 220, clip.Order);
            Assert.Equal("2 п. 03:40", clip.GetTime(true));

            // Without a period the first one is taken; hours are read too.
            clip.SetTime("1:02:03");
            clip.SetAbsTime("1:02:03");
            Assert.Equal(1, clip.Period);
            // 3600 + 2 * 60 + 3 = 3723. It is shown as 62:03, counting minutes past the hour.
            Assert.Equal(3723, clip.Offset);
            Assert.Equal(3723, clip.Order);
            Assert.Equal("62:03", clip.GetTime());

            // More than three parts gives nothing.
            clip.SetTime("1_1:2:3:4");
            clip.SetAbsTime("1_1:2:3:4");
            // Four time parts give neither an offset nor an order.
            Assert.Equal(0, clip.Offset);
            Assert.Equal(0, clip.Order);
        }

        [Fact]
        public void OnlyClipsOfTheSameMomentAndTypeMerge()
        {
            var a = new ClipInProject();
            a.SetTime("1_05:12");
            a.ClipAdd(@"goal_CAM2.avi");
            var b = new ClipInProject();
            b.SetTime("1_05:12");
            b.ClipAdd(@"goal_CAM1.avi");
            var other = new ClipInProject { Type = 1 };
            other.SetTime("1_05:12");
            other.ClipAdd(@"goal_CAM3.avi");

            // Clips merge only with the same time and the same Type. A bare time string doesn't
            // merge.
            Assert.True(a.Merge(b));
            Assert.False(a.Merge(other));
            Assert.False(a.Merge("1_05:12"));
            Assert.Equal(new[] { 2, 1 }, Array.ConvertAll(a.Clips, c => c.Cam));
            // Merged files keep their arrival order (1, 2), not their camera order.
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(a.Clips, c => c.Order));

            // Merged files keep their own order; the camera decides only between equal orders.
            var clips = new[] { new Clip("x_CAM3.avi") { Order = 2 }, new Clip("x_CAM2.avi") { Order = 1 }, new Clip("x_CAM1.avi") { Order = 2 } };
            Array.Sort(clips, new ClipComparer());
            // Orders 2, 1, 2: the order-1 clip (CAM2) comes first, and CAM1 then CAM3 break the
            // tie at order 2.
            Assert.Equal(new[] { 2, 1, 3 }, Array.ConvertAll(clips, c => c.Cam));
        }

        [Fact]
        public void ClipsSortByPeriodThenTimeThenType()
        {
            ClipInProject Make(string time, int type)
            {
                var c = new ClipInProject { Type = type, Title = time + "/" + type };
                c.SetTime(time);
                c.SetAbsTime(time);
                return c;
            }
            var clips = new[] { Make("2_01:00", 0), Make("1_10:00", 1), Make("1_10:00", 0), Make("1_02:00", 0) };
            Array.Sort(clips, new ClipInProjectComparer());
            // Period comes first, so 2_01:00 sorts last. Within 1_10:00, type 0 comes before type
            // 1.
            Assert.Equal(new[] { "1_02:00/0", "1_10:00/0", "1_10:00/1", "2_01:00/0" }, Array.ConvertAll(clips, c => c.Title));
        }
    }
}
