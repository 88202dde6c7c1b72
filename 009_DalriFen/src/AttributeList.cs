/*
 * Describes the sortable and exportable properties of a PageItem as named attribute objects, each
 * pairing a string projection with a comparison. The same objects serve two uses: XmlString turns
 * an item into a "file" element from their Value projections, and PageItemSorter orders a
 * PageItemList by one of them. The sorter reads the stored sort name and direction from the list's
 * settings and resolves the name through GetAttribute. On Sort it orders by name first and then by
 * the chosen attribute with an insertion sort. Folders are exported separately as a "folder"
 * element built from the list's settings.
 */
using EvveVex;
using Common;
using DrateBex;
using SLOnAirIcons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Windows.Threading;

namespace DalriFen
{
    public class PageItemAttribute
    {
        /// <summary>
        /// Name does not use a plain text compare: it calls CompareNameTo with the other item's
        /// StrNum.
        /// </summary>
        public static PageItemAttribute AttrName = new PageItemAttribute { Name = "name", Value = t => t.Name, Compare = (t1,t2) => t1.CompareNameTo(t2.StrNum) };
        public static PageItemAttribute AttrPath = new PageItemAttribute { Name = "path", Value = t => t.Path, Compare = (t1, t2) => t1.Path.OCompareNoCase(t2.Path) };
        public static PageItemAttribute AttrFullName = new PageItemAttribute { Name = "fullname", Value = t => t.Full, Compare = (t1, t2) => t1.Full.OCompareNoCase(t2.Full) };
        public static PageItemAttribute AttrType = new PageItemAttribute { Name = "type", Value = t => t.Type, Compare = (t1, t2) => t1.Type.OCompareNoCase(t2.Type) };
        public static PageItemAttribute AttrIcon = new PageItemAttribute { Name = "icon", Value = t => IconStr(t), Compare = (t1, t2) => IconStr(t1).OCompareNoCase(IconStr(t2))};
        /// <summary>
        /// Value shows the formatted timecode, but Compare works on the raw Duration, so the order
        /// is numeric rather than by text. LateCompare marks this attribute for
        /// PageItemSorter.LateSort.
        /// </summary>
        public static PageItemAttribute AttrDuration = new PageItemAttribute { Name = "duration", Value = t => Timecode.MakeTime(t.Duration), Compare = (t1, t2) => t1.Duration.CompareTo(t2.Duration), LateCompare = true };
        public static PageItemAttribute AttrMarkIn = new PageItemAttribute { Name = "markin", Value = t => Timecode.MakeTime(t.MarkIn), Compare = (t1, t2) => t1.MarkIn.CompareTo(t2.MarkIn), LateCompare = true  };
        public static PageItemAttribute AttrMarkOut = new PageItemAttribute { Name = "markout", Value = t => Timecode.MakeTime(t.MarkOut), Compare = (t1, t2) => t1.MarkOut.CompareTo(t2.MarkOut), LateCompare = true };
        public static PageItemAttribute AttrFullDuration = new PageItemAttribute { Name = "fullduration", Value = t => Timecode.MakeTime(t.FullDuration), Compare = (t1, t2) => t1.FullDuration.CompareTo(t2.FullDuration), LateCompare = true };
        /// <summary>
        /// Sorting uses the DateTime-like Created value itself, not the SecString text, so the
        /// order follows time.
        /// </summary>
        public static PageItemAttribute AttrCreated = new PageItemAttribute { Name = "created", Value = t => t.Created.SecString(), Compare = (t1, t2) => t1.Created.CompareTo(t2.Created), LateCompare = true };
        public static PageItemAttribute AttrModified = new PageItemAttribute { Name = "modified", Value = t => t.Modified.SecString(), Compare = (t1, t2) => t1.Modified.CompareTo(t2.Modified), LateCompare = true };
        public static PageItemAttribute AttrId = new PageItemAttribute { Name = "id", Value = t => t.RpmId, Compare = (t1, t2) => t1.RpmId.OCompareNoCase(t2.RpmId) };
        /// <summary>
        /// Start and Finish, unlike the other time values, leave LateCompare false, so LateSort
        /// reports false when sorting by them.
        /// </summary>
        public static PageItemAttribute AttrStart = new PageItemAttribute { Name = "start", Value = t => t.Start.SecString(), Compare = (t1, t2) => t1.Start.CompareTo(t2.Start) };
        public static PageItemAttribute AttrFinish = new PageItemAttribute { Name = "finish", Value = t => t.Finish.SecString(), Compare = (t1, t2) => t1.Finish.CompareTo(t2.Finish) };
        /// <summary>
        /// Logo, Titles and UserLock are nullable flags. Str shows them as On, Off or null. Comp
        /// orders them unset, then false, then true.
        /// </summary>
        public static PageItemAttribute AttrLogo = new PageItemAttribute { Name = "logo", Value = t => Str(t.Logo), Compare = (t1, t2) => Comp(t1.Logo, t2.Logo) };
        public static PageItemAttribute AttrTitles = new PageItemAttribute { Name = "titles", Value = t => Str(t.Titles), Compare = (t1, t2) => Comp(t1.Titles, t2.Titles) };
        public static PageItemAttribute AttrUserlock = new PageItemAttribute { Name = "userlock", Value = t => Str(t.UserLock), Compare = (t1, t2) => Comp(t1.UserLock, t2.UserLock) };

        /// <summary>
        /// Lists all seventeen attributes declared above; GetAttribute searches only this array, so
        /// a new attribute must be added here to be found by name.
        /// </summary>
        public static PageItemAttribute[] All = { AttrName, AttrPath, AttrFullName, AttrType, AttrIcon, AttrDuration,
            AttrMarkIn, AttrMarkOut, AttrFullDuration, AttrCreated, AttrModified, AttrId,
            AttrStart, AttrFinish, AttrLogo, AttrTitles, AttrUserlock  };

        /// <summary>
        /// The key used both by GetAttribute and as the XML attribute name in XmlString.
        /// </summary>
        public string Name;
        public Func<PageItem, string> Value;
        public Comparison<PageItem> Compare;
        /// <summary>
        /// True for the duration, mark and file-date attributes; read only through
        /// PageItemSorter.LateSort.
        /// </summary>
        public bool LateCompare;

        /// <summary>
        /// Swapping the arguments gives descending order from the same comparison; PageItemSorter
        /// passes this instead of Compare when Reverse is set.
        /// </summary>
        public int CompareReverse(PageItem t1, PageItem t2)
        {
            return Compare(t2,t1);
        }

        /// <summary>
        /// Maps the item's icon to a fixed key string by reference equality with the Icons members.
        /// An unmatched icon gives an empty string, which XAdd leaves out of the XML. AttrIcon
        /// sorts on these strings, so the icon order is by key text.
        /// </summary>
        static string IconStr(PageItem p)
        {
            if (p.Icon == Icons.AlphaFilm) return "iconTitleFilm";
            if (p.Icon == Icons.AlphaPicture) return "iconTitle";
            if (p.Icon == Icons.Film) return "iconFilm";
            if (p.Icon == Icons.FilmList) return "iconFilms";
            if (p.Icon == Icons.FilmWav) return "iconFilmWav";
            if (p.Icon == Icons.G_FilmNoWav) return "iconFilmNoWav";
            if (p.Icon == Icons.G_FilmErr) return "iconFilmErr";
            if (p.Icon == Icons.Picture) return "iconPict";
            if (p.Icon == Icons.G_R_Red) return "iconRpmErr";
            if (p.Icon == Icons.G_R_Green) return "iconRpmNorm";
            if (p.Icon == Icons.G_R_Yellow) return "iconRpmGrab";
            if (p.Icon == Icons.G_R_Blue) return "iconRpmFuture";
            if (p.Icon == Icons.G_R_Broken) return "iconRpmBroken";
            if (p.Icon == Icons.G_R_Red_L) return "iconRpmErrLock";
            if (p.Icon == Icons.G_R_Green_L) return "iconRpmNormLock";
            if (p.Icon == Icons.G_R_Yellow_L) return "iconRpmGrabLock";
            if (p.Icon == Icons.G_R_Blue_L) return "iconRpmFutureLock";
            if (p.Icon == Icons.G_R_Broken_L) return "iconRpmBrokenLock";
            if (p.Icon == Icons.Script) return "iconScript";
            if (p.Icon == Icons.G_TScript) return "iconTitleScript";
            if (p.Icon == Icons.Time) return "iconClock";
            if (p.Icon == Icons.G_TScriptErr) return "iconTitleErr";
            if (p.Icon == Icons.G_TScriptErrGreen) return "iconTitleErrGreen";
            if (p.Icon == Icons.G_FilmErrGreen) return "iconFilmErrGreen";
            if (p.Icon == Icons.Wav) return "iconSound";
            if (p.Icon == Icons.FilmLang) return "iconFilmLang";
            return "";
        }

        static string Str(bool? value)
        {
            // True gives "On", false gives "Off", and an unset value gives null.
            return value == true ? "On" : value == false ? "Off" : null;
        }

        static int Comp(bool a,bool b)
        {
            // False sorts before true. For example, Comp(false, true) is -1, Comp(true, false) is
            // 1, and equal values give 0.
            return a ? b ? 0 : 1 : b ? -1 : 0 ;
        }

        static int Comp(bool? a, bool? b)
        {
            // An unset value sorts before any set one. For example, Comp(null, false) is -1; when
            // both values are set, the bool overload decides.
            return a != null ? b != null ? Comp(a.Value, b.Value) : 1 : b != null ? -1 : 0;
        }

        public static PageItemAttribute GetAttribute(string name)
        {
            // Exact, case-sensitive match on Name. An unknown or differently cased name returns
            // null, which leaves PageItemSorter with no attribute, so Sort does nothing.
            return All.FirstOrDefault(t=>t.Name==name);
        }

        /// <summary>
        /// Values that IsEmpty reports as empty are skipped, so the element carries only attributes
        /// that have content.
        /// </summary>
        static void XAdd(XElement el,PageItem p, PageItemAttribute a)
        {
            string value = a.Value(p);
            if (value.IsEmpty())
                return;
            el.AddAttribute(a.Name, value);
        }

        /// <summary>
        /// The type, full name and duration come first, then the RPM block, then the file block,
        /// and finally the icon; the XML attributes appear in this order.
        /// </summary>
        public static string XmlString(PageItem p)
        {
            XElement el = new XElement("file");
            XAdd(el, p, AttrType);
            XAdd(el, p, AttrFullName);
            XAdd(el, p, AttrDuration);
            // The id, start, finish and flag attributes are written only for items that have an
            // Rpm part.
            if (p.Rpm != null)
            {
                XAdd(el, p, AttrId);
                XAdd(el, p, AttrStart);
                XAdd(el, p, AttrFinish);
                XAdd(el, p, AttrLogo);
                XAdd(el, p, AttrTitles);
                XAdd(el, p, AttrUserlock);
            }
            // File dates, marks and full duration are written only for items backed by a File.
            if (p.File != null)
            {
                XAdd(el, p, AttrCreated);
                XAdd(el, p, AttrModified);
                XAdd(el, p, AttrMarkIn);
                XAdd(el, p, AttrMarkOut);
                XAdd(el, p, AttrFullDuration);
            }
            XAdd(el, p, AttrIcon);
            return el.ToString();
        }

        /// <summary>
        /// Maps the list's PageSet to the folder type label; any value not named here falls to the
        /// default "TitleObjects".
        /// </summary>
        public static string TypeString(MainPartFiles.PageSet p)
        {
            switch(p)
            {
                case MainPartFiles.PageSet.Rpm: return "RPM";
                case MainPartFiles.PageSet.Pict: return "Pictures";
                case MainPartFiles.PageSet.Film: return "Movies";
                case MainPartFiles.PageSet.Sound: return "Sounds";
                case MainPartFiles.PageSet.AlphaPict: return "AlphaPictures";
                case MainPartFiles.PageSet.AlphaFilm: return "AlphaMovies";
                case MainPartFiles.PageSet.TitleScript: return "TitleScripts";
                case MainPartFiles.PageSet.Custom: return "Custom";
                case MainPartFiles.PageSet.Schedule: return "Shedules";
                default: return "TitleObjects";
            }
        }

        /// <summary>
        /// Folder variant of XAdd with an explicit attribute name; it also drops empty values.
        /// </summary>
        static void XAdd(XElement el, string name,string value)
        {
            if (value.IsEmpty())
                return;
            el.AddAttribute(name, value);
        }

        /// <summary>
        /// Builds the "folder" element from the list's settings strings, skipping those that are
        /// empty.
        /// </summary>
        public static string XmlString(PageItemList p)
        {
            XElement el = new XElement("folder");
            XAdd(el, "type", TypeString(p.PageSet));
            XAdd(el, "name", p.Sets.Str);
            XAdd(el, "path", p.Sets.Path.Str);
            XAdd(el, "object", p.Sets.Object.Str);
            XAdd(el, "filter", p.Sets.Filter.Str);
            XAdd(el, "mamid", p.Sets.MamId.Str);
            XAdd(el, "mamname", p.Sets.MamName.Str);
            XAdd(el, "mamfilter", p.Sets.MamFilter.Str);
            XAdd(el, "sortattribute", p.Sets.SortAttribute.Str);
            return el.ToString();
        }
        
    }

    public class PageItemSorter
    {
        /// <summary>
        /// The list being sorted; its Sets store the sort choice that GetAttr reads and SetSort
        /// writes.
        /// </summary>
        PageItemList List;
        PageItemAttribute Attr;
        bool Reverse;

        public PageItemSorter(PageItemList list)
        {
            List = list;
            GetAttr();
        }

        /// <summary>
        /// Loads the persisted sort. An empty name leaves Attr null, so no sorting is done, while
        /// Reverse still takes the stored direction.
        /// </summary>
        void GetAttr()
        {
            Attr = null;
            string name;
            List.Sets.GetSort(out name,out Reverse);
            if (name.IsEmpty())
                return;
            Attr = PageItemAttribute.GetAttribute(name);
        }

        /// <summary>
        /// Writes the choice to the list settings before updating the local state, so a new sorter
        /// built later on the same list picks it up through GetAttr.
        /// </summary>
        public void SetSort(string attr, bool reverse)
        {
            List.Sets.SetSort(attr, reverse);
            Reverse = reverse;
            Attr = PageItemAttribute.GetAttribute(attr);
        }

        /// <summary>
        /// A null Attr means no sort was chosen, so the list keeps its current order.
        /// </summary>
        public void Sort()
        {
            if (Attr == null)
                return;
            // The name pass is skipped when name is itself the sort key, since the insertion sort
            // below does that ordering.
            if (Attr != PageItemAttribute.AttrName)
                List.Sort(PageItemAttribute.AttrName.Compare); // alphabetically first
            List.InsertionSort(Reverse? Attr.CompareReverse: Attr.Compare); // simple sorting algorhitm is the best for "almost sorted" lists
        }

        /// <summary>
        /// True only when an attribute is chosen and it is flagged LateCompare.
        /// </summary>
        public bool LateSort
        {
            get { return Attr!=null && Attr.LateCompare; }
        }

    }
}
