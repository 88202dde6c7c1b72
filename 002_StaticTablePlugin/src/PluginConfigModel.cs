/*
 * Holds the plugin's settings and stores them as attributes of one XML element, with each text
 * replacement kept as a child "Replace" element holding a key and a value. Load resets every
 * setting from the element and falls back to defaults when an attribute is missing or does not
 * parse, so a partial or older element still gives a usable model. Clone gives a copy that keeps
 * the same Id but has its own replacement dictionary. The two replacement helpers keep that
 * dictionary in step with a set of view models, either by pruning keys the view models lack or by
 * pushing saved values into them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TablesManagerNS;

namespace StaticTablePlugin
{
    public class PluginConfigModel : ICloneable
    {
        /// <summary>
        /// Attribute names shared by Save and Load; renaming one means elements written earlier no
        /// longer load that setting and get its default instead.
        /// </summary>
        private static readonly string s_maxPlayersCount = "MaxPlayersCount";
        private static readonly string s_useGroups = "UseGroups";
        private static readonly string s_groupsFile = "GroupsFile";
        private static readonly string s_usePlayerSelection = "UsePlayerSelection";
        private static readonly string s_title = "Title";
        private static readonly string s_databaseAddr = "DatabaseAddr";
        private static readonly string s_xamlFile = "XamlFile";
        private static readonly string s_xamlCellFile = "CellXaml";
        private static readonly string s_showPreview = "ShowPreview";
        private static readonly string s_useReplaces = "UseReplaces";
        private static readonly string s_replacesFile = "ReplacesFile";
        private static readonly string s_useCSV = "UseCSV";
        private static readonly string s_csvFile = "CSVFile";
        private static readonly string s_delimiter = "Delimiter";
        private static readonly string s_quote = "Quote";
        private static readonly string s_useSQL = "UseSQL";
        private static readonly string s_sqlFile = "SQLFile";

        private static readonly string s_showRuntimeConfigurationOnStart = "ShowRuntimeConfigurationOnStart";

        private static readonly string s_useAppearanceSelection = "UseAppearanceTypeSelection";
        private static readonly string s_appearanceSelectionFile = "AppearanceTypeSelectionFile";


        /// <summary>
        /// Name of the child element, and of its two attributes, used for each replacement entry.
        /// </summary>
        private static string s_xmlElementReplace = "Replace";

        private static string s_xmlFieldKey = "Key";

        private static string s_xmlFieldValue = "Value";

        /// <summary>
        /// Used by the constructor and by Load whenever the attribute is absent or not a valid
        /// unsigned number.
        /// </summary>
        private static readonly UInt32 s_maxPlayersCountDefault = 1;
        /// <summary>
        /// Public defaults, also applied by Load when the stored delimiter or quote is empty.
        /// </summary>
        public static readonly string s_delimiterDefault = ",";
        public static readonly string s_quoteDefault = "\"";
        
        public bool UsePlayerSelection { get; set; }

        public UInt32 MaxPlayersCount { get; set; }

        public string Title { get; set; }
        public string GroupsFile { get; set; }
        public bool ShowPreview { get; set; }
        public String DatabaseAddr { get; set; }
        public String XamlFile { get; set; }
        public String XamlCellFile { get; set; }

        public bool UseGroups { get; set; }
        /// <summary>
        /// A fresh Guid is made per constructor call; Save and Load never touch it, so loading
        /// keeps the object's existing Id and only Clone carries it over.
        /// </summary>
        public Guid Id { get; private set; }
        /// <summary>
        /// Replacement values by key; Save writes one child element per entry and Load rebuilds it
        /// from those children.
        /// </summary>
        private readonly Dictionary<string, string> _replaces = new Dictionary<string, string>();

        /// <summary>
        /// Hands out the live dictionary, so changes a caller makes through it are what the next
        /// Save writes.
        /// </summary>
        public Dictionary<string, string> Replaces => _replaces;
        public bool UseReplaces { get; set; }
        public string ReplacesFile { get; set; }
        public bool UseCSV { get; set; }
        public string CSVFile { get; set; }

        public string Delimiter { get; set; } = s_delimiterDefault;

        public string Quote { get; set; } = s_quoteDefault;

        public bool ShowRuntimeConfigurationOnStart { get; set; }

        public bool UseAppearanceTypeSelection { get; set; }

        public string AppearanceTypeSelectionFile { get; set; }

        public bool UseSQL { get; set; }
        public string SQLConfigFile { get; set; }

        public PluginConfigModel()
        {
            MaxPlayersCount = s_maxPlayersCountDefault;
            DatabaseAddr = TablesManager.s_databaseAddrDefault;
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Bools are written with ToString as "True" or "False", which Boolean.TryParse in Load
        /// reads back.
        /// </summary>
        public void Save(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException($"{nameof(element)} is null");
            }
            element.SetAttribute(s_maxPlayersCount, MaxPlayersCount.ToString());
            element.SetAttribute(s_title, Title);
            element.SetAttribute(s_groupsFile, GroupsFile);
            element.SetAttribute(s_usePlayerSelection, UsePlayerSelection.ToString());
            element.SetAttribute(s_showPreview, ShowPreview.ToString());
            element.SetAttribute(s_databaseAddr, DatabaseAddr);
            element.SetAttribute(s_xamlFile, XamlFile);
            element.SetAttribute(s_xamlCellFile, XamlCellFile);
            element.SetAttribute(s_useGroups, UseGroups.ToString());
            element.SetAttribute(s_useReplaces, UseReplaces.ToString());
            element.SetAttribute(s_replacesFile, ReplacesFile);
            element.SetAttribute(s_showRuntimeConfigurationOnStart, ShowRuntimeConfigurationOnStart.ToString());
            element.SetAttribute(s_useAppearanceSelection, UseAppearanceTypeSelection.ToString());
            element.SetAttribute(s_appearanceSelectionFile, AppearanceTypeSelectionFile);
            element.SetAttribute(s_useCSV, UseCSV.ToString());
            element.SetAttribute(s_csvFile, CSVFile);
            element.SetAttribute(s_delimiter, Delimiter);
            element.SetAttribute(s_quote, Quote);
            element.SetAttribute(s_useSQL, UseSQL.ToString());
            element.SetAttribute(s_sqlFile, SQLConfigFile);

            foreach (var replace in _replaces)
            {
                // The child is created through OwnerDocument, so the element must belong to a
                // document.
                var replaceElement = element.OwnerDocument.CreateElement(s_xmlElementReplace);
                replaceElement.SetAttribute(s_xmlFieldKey, replace.Key);
                replaceElement.SetAttribute(s_xmlFieldValue, replace.Value);
                element.AppendChild(replaceElement);
            }
        }

        public void Load(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException($"{nameof(element)} is null");
            }
            UInt32 tempUInt32;
            bool tempBool;
            // GetAttribute returns an empty string for a missing attribute, so "", "-3" or a value
            // above UInt32.MaxValue all fail to parse and give 1.
            if (!UInt32.TryParse(element.GetAttribute(s_maxPlayersCount), out tempUInt32)) tempUInt32 = s_maxPlayersCountDefault;
            MaxPlayersCount = tempUInt32;
            Title = element.GetAttribute(s_title);
            GroupsFile = element.GetAttribute(s_groupsFile);
            DatabaseAddr = element.GetAttribute(s_databaseAddr);
            // An empty or missing address falls back to the TablesManager default rather than
            // staying empty.
            if (string.IsNullOrEmpty(DatabaseAddr)) DatabaseAddr = TablesManager.s_databaseAddrDefault;
            XamlFile = element.GetAttribute(s_xamlFile);
            XamlCellFile = element.GetAttribute(s_xamlCellFile);
            // Boolean.TryParse ignores case, so "true" and "TRUE" both count; any other text, or
            // none, gives false.
            if (!Boolean.TryParse(element.GetAttribute(s_usePlayerSelection), out tempBool)) tempBool = false;
            UsePlayerSelection = tempBool;
            if (!Boolean.TryParse(element.GetAttribute(s_showPreview), out tempBool)) tempBool = false;
            ShowPreview = tempBool;
            
            if (!Boolean.TryParse(element.GetAttribute(s_useGroups), out tempBool)) tempBool = false;
            UseGroups = tempBool;

            if (!Boolean.TryParse(element.GetAttribute(s_showRuntimeConfigurationOnStart), out tempBool)) tempBool = false;
            ShowRuntimeConfigurationOnStart = tempBool;

            if (!Boolean.TryParse(element.GetAttribute(s_useReplaces), out tempBool)) tempBool = false;
            UseReplaces = tempBool;
            ReplacesFile = element.GetAttribute(s_replacesFile);

            if (!Boolean.TryParse(element.GetAttribute(s_useCSV), out tempBool)) tempBool = false;
            UseCSV = tempBool;
            CSVFile = element.GetAttribute(s_csvFile);

            Delimiter = element.GetAttribute(s_delimiter);
            // The delimiter is kept as a whole string and may be longer than one character; only
            // an empty one is replaced by ",".
            Delimiter = string.IsNullOrEmpty(Delimiter) ? s_delimiterDefault : Delimiter;
            Quote = element.GetAttribute(s_quote);
            Quote = string.IsNullOrEmpty(Quote) ? s_quoteDefault : Quote;

            if (!Boolean.TryParse(element.GetAttribute(s_useAppearanceSelection), out tempBool)) tempBool = false;
            UseAppearanceTypeSelection = tempBool;
            AppearanceTypeSelectionFile = element.GetAttribute(s_appearanceSelectionFile);

            if (!Boolean.TryParse(element.GetAttribute(s_useSQL), out tempBool)) tempBool = false;
            UseSQL = tempBool;
            SQLConfigFile = element.GetAttribute(s_sqlFile);

            // Cleared first so Load replaces earlier entries instead of merging into them.
            _replaces.Clear();

            // SelectNodes with a plain name picks only direct child elements named "Replace".
            foreach (XmlElement replaceElement in element.SelectNodes(s_xmlElementReplace))
            {
                string key = replaceElement.GetAttribute(s_xmlFieldKey);
                string val = replaceElement.GetAttribute(s_xmlFieldValue);
                // With duplicate keys the first child wins; a child without a Key attribute is
                // stored under the empty key.
                if (!_replaces.ContainsKey(key)) _replaces.Add(key, val);
            }
        }

        /// <summary>
        /// Drops every replacement whose key is not a key of the given dictionary. Keys are
        /// gathered first because removing from a Dictionary while enumerating its Keys throws
        /// InvalidOperationException. Example: replaces {A, B} and view models keyed {A} leave only
        /// A.
        /// </summary>
        public void RemoveReplaceIfNotExistIn(Dictionary<string, ReplaceViewModel> replacesViewModels)
        {
            List<string> keysForRemove = new List<string>();
            foreach (var replace in _replaces.Keys)
            {
                if (!replacesViewModels.ContainsKey(replace))
                {
                    keysForRemove.Add(replace);
                }
            }
            foreach (var key in keysForRemove)
            {
                _replaces.Remove(key);
            }
        }
        /// <summary>
        /// Looks each view model up by its DesignName, not its dictionary key; view models with no
        /// saved value keep their current SelectedDesignValue.
        /// </summary>
        public void SetupSelectedDesignValuesInViewModels(Dictionary<string, ReplaceViewModel> replacesViewModels)
        {
            foreach (var kvp in replacesViewModels)
            {
                string selectedValue;
                if (_replaces.TryGetValue(kvp.Value.DesignName, out selectedValue))
                {
                    kvp.Value.SelectedDesignValue = selectedValue;
                }
            }
        }

        /// <summary>
        /// The constructor makes a new Guid, which is then overwritten so the copy shares the
        /// original's Id.
        /// </summary>
        public object Clone()
        {
            var res = new PluginConfigModel();
            res.MaxPlayersCount = MaxPlayersCount;
            res.Title = Title;
            res.GroupsFile = GroupsFile;
            res.UsePlayerSelection = UsePlayerSelection;
            res.ShowPreview = ShowPreview;
            res.DatabaseAddr = DatabaseAddr;
            res.XamlFile = XamlFile;
            res.XamlCellFile = XamlCellFile;
            res.UseGroups = UseGroups;
            res.Id = Id;

            res.ShowRuntimeConfigurationOnStart = ShowRuntimeConfigurationOnStart;

            res.UseReplaces = UseReplaces;
            res.ReplacesFile = ReplacesFile;

            res.UseCSV = UseCSV;
            res.CSVFile = CSVFile;
            res.Delimiter = Delimiter;
            res.Quote = Quote;

            res.UseAppearanceTypeSelection = UseAppearanceTypeSelection;
            res.AppearanceTypeSelectionFile = AppearanceTypeSelectionFile;
            
            res.UseSQL = UseSQL;
            res.SQLConfigFile = SQLConfigFile;
            // Entries go into the copy's own dictionary, so adding or removing replacements on one
            // object does not affect the other.
            foreach (var replace in Replaces)
            {
                res.Replaces.Add(replace.Key, replace.Value);
            }
            
            return res;
        }
    }
}
