/*
 * Stores a two-level set of text values as child items and converts them to and from one flat
 * string. Reading LiveSet builds the string from the current members; writing it clears all
 * members and rebuilds them from the string.
 */
using Common;
using EvveVex;

namespace DalriFen
{
    public class SetsInputsLive : ItemCarry
    {
        public string LiveSet
        {
            get { return GetLiveSet(); }
            set { SetLiveSet(value); }
        }

        /// <summary>
        /// Each entry becomes Group_Member=value followed by a semicolon and tab; values whose
        /// member name contains "Name" are wrapped in double quotes.
        /// </summary>
        private string GetLiveSet()
        {
            SM s = SM.New;
            foreach (MemberName<IItem> m1 in GetMembers())
            {
                foreach (MemberName<IItem> m2 in m1.Item.GetMembers())
                {
                    string s2 = m2.Name.String.Contains("Name") ? "\"" : null;
                    s += m1.Name.String + '_' + m2.Name.String + '=' + s2 + ((IHashString)m2.Item).Str + s2 + ";\t";
                }
            }

            return s;
        }

        private void SetLiveSet(string value)
        {
            _Members.Clear();

            if (value.IsEmpty()) return;

            string[] items = value.Split(';');

            foreach (string item in items)
            {
                string is1 = null;
                string is2 = null;
                if (!Split(item, '=', ref is1, ref is2)) continue;
                // Quotes are stripped after trimming, so Input1_Name="" yields an empty value,
                // while an unquoted Input1_Vol= is already rejected by Split.
                if (is2.Length >= 2 && is2[0] == '"' && is2[is2.Length - 1] == '"') is2 = is2.Substring(1, is2.Length - 2);

                string s1 = null;
                string s2 = null;
                // The key is cut at its first underscore, so a group name cannot contain one but a
                // member name can.
                if (!Split(is1, '_', ref s1, ref s2)) continue;

                ((HashString)FindOrCreateMember(s1).FindOrCreateMember(s2)).Str = is2;
            }
        }

        /// <summary>
        /// Cuts at the first c and trims both parts, which also drops the tab written after each
        /// semicolon; fails on empty input, a separator at the start or end, or an empty part.
        /// </summary>
        private bool Split(string value, char c, ref string first, ref string second)
        {
            if (value.IsEmpty()) return false;

            int i = value.IndexOf(c);
            if (i < 1 || i == value.Length - 1) return false;

            first = value.Substring(0, i).Trim();
            second = value.Substring(i + 1).Trim();

            return !first.IsEmpty() && !second.IsEmpty();
        }
    }
}
