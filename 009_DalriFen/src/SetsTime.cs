/*
 * Holds the time options: display rates, how late items may be, the limits for time-jump warnings,
 * the time-server flag and the date format choice. The constructor sets the rates to 100,
 * LateHours to 4 within 1 to 24, system date format on, and the four warning limits. The two
 * static DateTimeString overloads read the global Settings.Instance.Time, not the instance they
 * sit on, so they follow whatever settings are current.
 */
using System;
using System.Windows;
using EvveVex;
using Common;
using System.Windows.Threading;

namespace DalriFen
{
    public class SetsTime : Item
    {
        [AutoInit] public Item<bool>             ShowBlockRemains;
        [AutoInit] public Item<bool>             UseTimeServer;
        [AutoInit] public Item<bool>             UseSystemDateFormat;
        [AutoInit] public Item<int>              DurationRate;
        [AutoInit] public Item<int>              FadeRate;
        [AutoInit] public ItemRange<int>         LateHours;
        [AutoInit] public Item<TimeSpan>         LateHighliteLimit;
        [AutoInit] public Item<TimeSpan>         TimeChangeLess;
        [AutoInit] public Item<TimeSpan>         TimeChangeMore;
        [AutoInit] public Item<TimeSpan>         TimeBreakLess;
        [AutoInit] public Item<TimeSpan>         TimeBreakMore;
        [AutoInit] public Item<DateTimeOffset>   TestTimeStart;

        public SetsTime ()
        {
            DurationRate.Val = 100;
            FadeRate.Val = 100;
            LateHours.SetRange(4, 1, 24);
            UseSystemDateFormat.Val = true;
            // Change limits compare against the expected time, and break limits compare against
            // the previous time. A backward break warns past 0.5 s, but a forward break only past
            // 10 s.
            TimeChangeLess.Val = TimeSpan.FromSeconds(2);
            TimeChangeMore.Val = TimeSpan.FromSeconds(2);
            TimeBreakLess.Val = TimeSpan.FromSeconds(0.5);
            TimeBreakMore.Val = TimeSpan.FromSeconds(10);

            Comment = "Time options";

            UseTimeServer.Comment = "Take time from SLTimeServer";
            UseSystemDateFormat.Comment = "Use current system date format else universal date format";
            ShowBlockRemains.Comment = "Above \"Block remain time\" show block play time else last item play time";
            DurationRate.Comment = "Timecode display rate";
            FadeRate.Comment = "Crossfade display rate";
            LateHours.Comment = "Allow Wait time be late for % hours";
            LateHighliteLimit.Comment = "Highlight items late more than %";
            TestTimeStart.Comment = "Test time start value";
            TimeChangeLess.Comment = "Show warning if time is less than expected for more than %";
            TimeChangeMore.Comment = "Show warning if time is more than expected for more than %";
            TimeBreakLess.Comment = "Show warning if time is less than previous for more than %";
            TimeBreakMore.Comment = "Show warning if time is more than previous for more than %";
        }

        /// <summary>
        /// With the system format on, "g" gives short date and short time in
        /// TranslationManager.StartingCulture; otherwise HmString formats the value.
        /// </summary>
        public static string DateTimeString (DateTime time)
        => Settings.Instance.Time.UseSystemDateFormat.Val ? time.ToString("g", TranslationManager.StartingCulture) : time.HmString();

        /// <summary>
        /// Both branches use full "F" format. When the system format is off, ToString("F") uses the
        /// current thread culture rather than StartingCulture.
        /// </summary>
        public static string DateTimeString (DateTimeOffset time)
        => Settings.Instance.Time.UseSystemDateFormat.Val ? time.ToString("F", TranslationManager.StartingCulture) : time.ToString("F");
    }
}
