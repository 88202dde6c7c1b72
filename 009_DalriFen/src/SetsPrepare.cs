/*
 * Holds the settings for preparing video files and checking schedules. The constructor switches on
 * gluing, schedule checks, title rechecks, the schedule limit, the no-up check and the extension
 * warning. It also gives each ItemRange a starting value and limits. In every three-argument
 * SetRange call the first value lies between the other two. Reprep treats the MPEG and AVI flags
 * as one switch, and GetWavDifference turns the WAV check flag and its tolerance into one value.
 */
using Common;
using EvveVex;
using System;

namespace DalriFen
{
    public class SetsPrepare : Item
    {
        [AutoInit] public Item<bool>           ReprepMpeg;
        [AutoInit] public Item<bool>           ReprepAvi;
        [AutoInit] public Item<bool>           GlueFiles;
        [AutoInit] public Item<bool>           CheckSchedule;
        [AutoInit] public Item<bool>           CheckScheduleTitles;
        [AutoInit] public Item<bool>           CheckScheduleNoUp;
        [AutoInit] public Item<bool>           CheckScheduleLimit;
        [AutoInit] public Item<bool>           RunMpegIndexator;
        [AutoInit] public Item<bool>           NoChangeDuration;
        [AutoInit] public Item<bool>           CheckWavDifference;
        [AutoInit] public Item<bool>           LoadReset;
        [AutoInit] public Item<bool>           AllowChangeExtension;
        [AutoInit] public Item<bool>           ChangeExtensionReport;

        [AutoInit] public ItemRange<int>       ReprepGuardSeconds;
        [AutoInit] public ItemRange<int>       ReprepIntervalMinutes;
        [AutoInit] public ItemRange<int>       IndexatorBandWidth;
        [AutoInit] public ItemRange<int>       LoadResetTimeoutSec;
        [AutoInit] public ItemRange<int>       CheckScheduleLimitHours;
        [AutoInit] public ItemRange<TimeSpan>  GlueDuration;
        [AutoInit] public ItemRange<TimeSpan>  WavDifference;

        public bool Reprep
        {
            // Reads true when either kind of file is set to reprepare. Setting it writes the same
            // value to both flags, so setting false after ReprepMpeg alone was on clears it.
            get => ReprepMpeg.Val || ReprepAvi.Val;
            set => ReprepMpeg.Val = ReprepAvi.Val = value;
        }

        public SetsPrepare ()
        {
            GlueFiles.Val       = true;
            CheckSchedule.Val   = true;
            CheckScheduleTitles.Val    = true;
            // The guard time is 10 s within 5 to 600 s, and the interval is 5 min within 1 to 60
            // min.
            ReprepGuardSeconds.SetRange(10, 5, 600);
            ReprepIntervalMinutes.SetRange(5, 1, 60);
            IndexatorBandWidth.SetRange(5000, 100, 100000);
            // GlueDuration may go down to zero. Its starting value is 1 s and its maximum 9 s.
            GlueDuration.SetRange(TimeSpan.FromSeconds(1), TimeSpan.Zero, TimeSpan.FromSeconds(9));
            // The WAV tolerance starts at 20 ms, within 10 ms to 10 s.
            WavDifference.SetRange(TimeSpan.FromSeconds(0.02), TimeSpan.FromSeconds(0.01), TimeSpan.FromSeconds(10));
            LoadResetTimeoutSec.SetRange(30, 10, 10000);
            ChangeExtensionReport.Val = true;
            CheckScheduleLimitHours.SetRange(24, 1, 1000);
            CheckScheduleLimit.Val = true;
            CheckScheduleNoUp.Val = true;

            Comment = "Video files preparation settings";
            ReprepMpeg.Comment = "Prepare MPEG files periodically";
            ReprepAvi.Comment="Prepare other video files periodically";
            GlueFiles.Comment="Prepare file together with adjacent if duration less than GlueDuration";
            CheckSchedule.Comment="Check files in schedule periodically";
            CheckScheduleTitles.Comment="Check again title objects files even if the files have not changed";
            CheckScheduleNoUp.Comment="Don't check files above position of execution";
            CheckScheduleLimit.Comment="Don't check files further CheckScheduleLimitHours";
            CheckScheduleLimitHours.Comment="CheckScheduleLimit hours";
            RunMpegIndexator.Comment="Automatical MPEG file indexing";
            NoChangeDuration.Comment="Disable auto update of movie playback duration";
            CheckWavDifference.Comment="Check satellite WAV files differ less than WavDifference";
            ReprepGuardSeconds.Comment="Start prepare video files at the latest % seconds";
            ReprepIntervalMinutes.Comment="Prepare video files every % minutes";
            IndexatorBandWidth.Comment="Limit read data rate % (KB/s) for MPEG indexator";
            GlueDuration.Comment="GlueDuration duration";
            WavDifference.Comment="WavDifference duration";
            LoadReset.Comment="Restart preparation if load time is more than LoadResetTimeoutSec";
            LoadResetTimeoutSec.Comment="LoadReset timeout duration";
            AllowChangeExtension.Comment="Load file with other extension if original is absent";
            ChangeExtensionReport.Comment="Show warning if file is loaded with other extension";
        }
        /// <summary>
        /// Gives zero when the WAV check is off. With the check on and the default range value it
        /// gives 0.02 s.
        /// </summary>
        public TimeSpan GetWavDifference ()
        => CheckWavDifference.Val ? WavDifference.Val : TimeSpan.Zero;

    }
}
