/*
 * Holds file-type filters as parallel Names and Filters lists, with entry 0 treated as the
 * combined filter of all types. It parses and builds the "Name|Pattern|..." string used by file
 * dialogs. It also fills a file dialog or ComboBox from the lists and tests extensions or patterns
 * against the combined entry.
 */
using System.Collections.Generic;
using EvveVex;
using Common;

namespace DrateBex
{
    public class FilterList
    {
        /// <summary>
        /// Index i of Names pairs with index i of Filters; each method here adds, inserts or clears
        /// both lists together.
        /// </summary>
        public List<string> Names;
        public List<string> Filters;
        public bool AddAllFiles;

        public FilterList()
        { Names = new List<string>(); Filters = new List<string>(); AddAllFiles = true; }

        public string AllFilters
        { get { return (Filters.Count > 0) ? Filters[0] : ""; } }

        public string DialogFilter
        {
            get
            {
                System.Text.StringBuilder build = new System.Text.StringBuilder();
                for (int i = 0; i < Names.Count; i++)
                {
                    if (i > 0) build.Append('|');
                    build.Append(Names[i]); build.Append('|'); build.Append(Filters[i]);
                }
                return build.ToString();
            }
            set
            {
                Names.Clear(); Filters.Clear();
                if (value.IsEmpty()) return;
                // Pieces are read as name/pattern pairs and an odd last piece is dropped, so
                // "Images|*.png;*.jpg" gives one entry. A string with no '|' becomes both name and
                // pattern.
                string[] splt = value.Split('|');
                int len = splt.Length/2;
                if (len == 0) { Names.Add(value); Filters.Add(value); return; }
                for (int i = 0; i < len; i++) { Names.Add(splt[i * 2]); Filters.Add(splt[i * 2 + 1]); }
            }
        }

        public void SetFilter(Microsoft.Win32.FileDialog dialog, string filter)
        {
            dialog.Filter = AddAllFiles?
                  string.Format("{0}|{1}|*.*", DialogFilter, AllFiles)
                : DialogFilter;
            // FilterIndex is 1-based; an unknown filter (IndexOf -1) is clamped to 0 and selects
            // the first entry.
            dialog.FilterIndex = (Filters.IndexOf(filter)).Maxv(0) + 1;
        }

        public void SetFilter(System.Windows.Controls.ComboBox combobox, string filter)
        {// VALUE and TEXT
            combobox.Items.Clear();
            int i;
            for (i = 0; i < Names.Count;i++ )
                combobox.Items.Add(new System.Windows.Controls.ComboBoxItem()
                {
                    Content = Names[i],
                    ToolTip = Filters[i]
                });
            if (filter.IsEmpty())
            {
                combobox.SelectedIndex = 0;
                return;
            }
            int j = Filters.IndexOf(filter);
            combobox.SelectedIndex = j;
            // With no match SelectedIndex is -1, and the raw filter is shown as editable text
            // instead.
            if (j < 0) combobox.Text = filter;
        }

        static public bool CheckExtInFilter(string ext, string filter)
        {
            if (ext == null || filter == null) return false;
            ext = ext.ToLowerInvariant();
            // Only ext is lowercased; it matches when followed by ';' or at the very end, e.g.
            // ".avi" in "*.mp4;*.avi".
            return (filter.Contains(ext + ";") || filter.EndsWith(ext));
        }

        public bool CheckExt(string ext)
        { return CheckExtInFilter(ext, AllFilters); }

        static public TransString AllFiles = "#All files (*.*)";

        public bool CheckFilter(string filter)
        {
            if (filter.IsEmpty()) return false;
            string[] splt = filter.ToLowerInvariant().Split(';');
            string all = AllFilters;
            foreach (string flt in splt)
            {
                // Each lowercased piece is tested with the same "followed by ';' or at the end"
                // rule as CheckExtInFilter.
                if (all.Contains(flt + ";") || all.EndsWith(flt))
                    return true;
            }
            return false;
        }

        public void CorrectAllNames()
        {
            // Requires at least one entry. Any "(...)" tail after position 0 is dropped and the
            // full first pattern appended, so "Movies (*.avi)" with "*.avi;*.mp4" becomes "Movies
            // (*.avi;*.mp4)".
            string n = Names[0];
            int j = n.IndexOf('(');
            if (j > 0) n = n.Substring(0, j);
            Names[0] = string.Format("{0} ({1})", n.Trim(), Filters[0]);
        }

        public void AddFilter(string name, string filter)
        {
            Names.Add(string.Format("{0} ({1})", name, filter));
            Filters.Add(filter);
        }

        public void AddFirstFilter(string name, string filter)
        {
            // The new first entry's pattern is the previous first pattern plus the given one; on
            // an empty list it starts with ';'.
            filter = AllFilters + ';' + filter;
            Names.Insert(0, name);
            Filters.Insert(0, filter);
        }

        public void AddFilterList(FilterList other)
        {
            if (other == this) return;
            Names.AddRange(other.Names);
            Filters.AddRange(other.Filters);
        }

        static public FilterList AllFilesFilter()
        { return new FilterList() { DialogFilter = SM.New + AllFiles + "|*.*", AddAllFiles = false }; }
    }
}
