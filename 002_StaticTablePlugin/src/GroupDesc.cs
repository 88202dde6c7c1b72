using System.Xml.Linq;

namespace StaticTablePlugin
{
    /// <summary>
    /// Group descriptor class.
    /// Keep group configuration.
    /// </summary>
    internal class GroupDesc
    {
        /// <summary>
        /// Default group (stub)
        /// </summary>
        private static GroupDesc _defaultGroup = new GroupDesc();
        /// <summary>
        /// One shared instance whose properties are settable, so a change made through DefaultGroup
        /// is seen by every user.
        /// </summary>
        public static GroupDesc DefaultGroup { get { return _defaultGroup; } }

        /// <summary>
        /// Begin of the range of the 'ColumnName' values
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        /// End of the range of the 'ColumnName' values. Inclusive.
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// Column namle
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Column value. Backup parameter. Can be absent if parameter 'Sorted' <> 0
        /// </summary>
        public string ColumnValue { get; set; }

        /// <summary>
        /// 0 - default (no sorting, group in the configuration order)
        /// 1 - sorted, use ColumnValue sorting parameters
        /// 
        /// Correct sortig is a different and not simple story.
        /// All the sorting values can be sorted as a string values, as a integer values or as a string with integer tails.
        /// We need 3 special "keys" to control sorting procedure:
        ///                             as string           as integer          as integer tail
        /// SortByStr                   +                                       +
        /// SortByInt                                       +                   
        /// SortedStartPos                                                      +
        /// All this keys are optional. 
        /// If absent: "Sort as string" is applied (SortByStr == "")
        /// 
        /// SortedStartPos has sence in combination with SortByInt
        /// </summary>
        public int Sorted { get; set; }

        /// <summary>
        /// Integer start position if 'SortByStr' parameter presents.
        /// </summary>
        public int SortedStartPos { get; set; }

        /// <summary>
        /// Sort by string parameter. Can be absent if parameter 'Sorted' == 0
        /// </summary>
        public string SortByStr { get; set; }

        /// <summary>
        /// Sort by integer parameter
        /// </summary>
        public string SortByInt { get; set; }

        /// <summary>
        /// Parsing method.
        /// 
        /// Load group configuration from group description xml element
        /// </summary>
        /// <param name="groupElement"> Group description element. </param>
        public void Load(XElement groupElement)
        {
            if (null == groupElement)
            {
                throw new System.ArgumentNullException("Group element must not be null");
            }

            // Reused for every integer attribute. Each value is copied out before the next
            // TryParse overwrites it.
            int tmpInt;

            XAttribute attr = groupElement.Attribute(s_min);
            if (null == attr)
            {
                throw new ConfigFormatException(
                    "There is no '{0}' attribute", s_min);
            }
            // Any integer is accepted, including negatives. Min and Max are not compared with each
            // other here.
            if (!int.TryParse(attr.Value, out tmpInt))
            {
                throw new ConfigFormatException(
                    "'{0}' attribute has invalid value", s_min);
            }
            Min = tmpInt;

            attr = groupElement.Attribute(s_max);
            if (null == attr)
            {
                throw new ConfigFormatException(
                    "There is no '{0}' attribute", s_max);
            }
            if (!int.TryParse(attr.Value, out tmpInt))
            {
                throw new ConfigFormatException(
                    "'{0}' attribute has invalid value", s_max);
            }
            Max = tmpInt;

            attr = groupElement.Attribute(s_columnName);
            if (null == attr)
            {
                throw new ConfigFormatException(
                    "There is no '{0}' attribute", s_columnName);
            }
            ColumnName = attr.Value;

            // Sorted is optional. A missing or non-integer value becomes 0 instead of an error,
            // and any nonzero value, negative included, turns sorting on.
            attr = groupElement.Attribute(s_sorted);
            if (!int.TryParse(attr?.Value ?? "0", out tmpInt))
            {
                tmpInt = 0;
            }
            Sorted = tmpInt;

            // The sort keys are read only when sorting is on. Otherwise SortedStartPos, SortByInt
            // and SortByStr keep their earlier values (0 or null on a new object).
            if (0 != Sorted)
            {
                attr = groupElement.Attribute(s_sortedStartPos);
                if (null != attr && int.TryParse(attr.Value, out tmpInt))
                {
                    // A negative start position is clamped, so "-3" becomes 0. A missing or
                    // non-integer value also gives 0.
                    SortedStartPos = tmpInt < 0 ? 0 : tmpInt;
                }
                else
                {
                    SortedStartPos = 0;
                }

                // SortByInt takes precedence. When it is present, SortByStr is not read at all and
                // keeps its earlier value.
                attr = groupElement.Attribute(s_sortByInt);
                if (null != attr)
                {
                    SortByInt = attr.Value;
                }
                else
                {
                    SortByInt = "";
                    attr = groupElement.Attribute(s_sortByStr);
                    if (null != attr)
                    {
                        SortByStr = attr.Value;
                    }
                    else
                    {
                        SortByStr = "";
                    }
                }
            }

            // ColumnValue may be left out only when Sorted is nonzero and no non-empty SortByInt
            // or SortByStr was given. In that case it becomes an empty string.
            attr = groupElement.Attribute(s_columnValue);
            if (null == attr)
            {
                // With Sorted == 0 the sort keys are not looked at, so null left in them from a
                // new object is harmless here.
                if ((0 == Sorted) || (SortByInt != "") || (SortByStr != ""))
                {
                    throw new ConfigFormatException(
                        "There is no '{0}' attribute", s_columnValue);
                }
                else
                {
                    ColumnValue = "";
                }
            }
            else
            {
                ColumnValue = attr.Value;
            }
        }

        /// <summary>
        /// Attribute names are matched exactly, case included.
        /// </summary>
        private static readonly string s_min = "Min";
        private static readonly string s_max = "Max";
        private static readonly string s_columnName = "ColumnName";
        private static readonly string s_columnValue = "ColumnValue";
        private static readonly string s_sorted = "Sorted";
        private static readonly string s_sortedStartPos = "SortedStartPos";
        private static readonly string s_sortByStr = "SortByStr";
        private static readonly string s_sortByInt = "SortByInt";
    }
}
