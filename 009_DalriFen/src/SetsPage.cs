/*
 * Holds the view state of a page: its path and filters, a Mam selection, the sort attribute, the
 * view mode and the default timings and flags for items added from it. The sort direction is kept
 * inside SortAttribute as a leading '-'. SetSort writes that prefix and GetSort parses it back.
 * When members are copied from another item, Path is reduced to its directory unless that
 * directory is one of two special prefixes.
 */
using System;
using Common;
using EvveVex;
using System.Windows.Media;

namespace DalriFen
{
    public class SetsPage : Item
    {
        [AutoInit] public Item                 Path;
        [AutoInit] public Item                 Filter;
        [AutoInit] public Item                 Object;
        [AutoInit] public Item                 MamId;
        [AutoInit] public Item                 MamName;
        [AutoInit] public Item                 MamFilter;
        [AutoInit] public Item                 SortAttribute;
        [AutoInit] public Item<int>            ViewMode;
        [AutoInit] public Item<TimeSpan>       DefDuration;
        [AutoInit] public Item<TimeSpan>       DefFade;
        [AutoInit] public Item<TimeSpan>       DefOffDuration;
        [AutoInit] public Item<TimeSpan>       DefOffFade;
        [AutoInit] public Item<bool?>          Logo;
        [AutoInit] public Item<bool?>          Title;
        [AutoInit] public Item<bool>           AddAfter;
        [AutoInit] public Item<bool>           Replace;
        [AutoInit] public Item<Color>          ColorInSchedule;

        public SetsPage () => ColorInSchedule.Val = Colors.Transparent;

        /// <summary>
        /// True whenever MamId holds any non-null string.
        /// </summary>
        public bool IsMam => MamId.Str != null;

        public void GetSort (out string attr, out bool reverse)
        {
            var v = SortAttribute.Str;
            // For example, "-Name" gives attr "Name" with reverse true, "Name" gives reverse
            // false, and an empty value gives attr null.
            if (v.IsEmpty()) { attr = null; reverse = false; }
            else { reverse = v[0] == '-'; attr = reverse ? v.Substring(1) : v; }
        }

        /// <summary>
        /// The inverse of GetSort: SetSort("Date", true) stores "-Date", which GetSort turns back
        /// into "Date" and true.
        /// </summary>
        public void SetSort (string attr, bool reverse)
        => SortAttribute.Str = reverse ? "-"+attr : attr;

        protected override void SetMembersFrom (IItem item)
        {
            base.SetMembersFrom(item);
            var p = new PathInfo(Path.Str);
            // These two directory values match the VersionName prefixes of SetsRPMServer (without
            // the trailing space), so such paths are kept as copied.
            if (p.Directory == "PostPlay2:" || p.Directory == "RPM:") return;
            Path.Str = p.Directory.With('\\');
        }
    }
}
