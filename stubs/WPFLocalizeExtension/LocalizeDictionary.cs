// Stand-in for WPFLocalizeExtension (LocalizeDictionary and its resource provider), which no package
// registry serves. Keys are "Assembly:Dictionary:Key"; values come from the assembly's .resx resources
// through a ResourceManager, in the culture set here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Current culture of the localized values, and their lookup.
    /// </summary>
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private static readonly LocalizeDictionary _instance = new LocalizeDictionary();
        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        public static LocalizeDictionary Instance
        {
            get { return _instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ResxLocalizationProvider DefaultProvider { get; } = new ResxLocalizationProvider();

        /// <summary>
        /// Culture of the localized values; a change refreshes the values bound through the indexer.
        /// </summary>
        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                if (value != null && !value.Equals(_culture))
                {
                    _culture = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
                }
            }
        }

        /// <summary>
        /// Localized value of a key "Assembly:Dictionary:Key" in the current culture, or null.
        /// </summary>
        public string this[string key]
        {
            get { return DefaultProvider.GetString(key, _culture); }
        }
    }

    /// <summary>
    /// Reads the .resx resources of an assembly.
    /// </summary>
    public class ResxLocalizationProvider
    {
        private readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();
        private ObservableCollection<CultureInfo> _availableCultures;

        /// <summary>
        /// The invariant culture, the neutral resources' language and the cultures with a satellite
        /// assembly of the program beside it.
        /// </summary>
        public ObservableCollection<CultureInfo> AvailableCultures
        {
            get
            {
                if (_availableCultures == null)
                {
                    _availableCultures = new ObservableCollection<CultureInfo> { CultureInfo.InvariantCulture };
                    Assembly assembly = Assembly.GetEntryAssembly();
                    if (assembly != null)
                    {
                        NeutralResourcesLanguageAttribute neutral = assembly.GetCustomAttribute<NeutralResourcesLanguageAttribute>();
                        if (neutral != null)
                        {
                            _availableCultures.Add(CultureInfo.GetCultureInfo(neutral.CultureName));
                        }
                        string satellite = assembly.GetName().Name + ".resources.dll";
                        foreach (string dir in Directory.GetDirectories(Path.GetDirectoryName(assembly.Location)))
                        {
                            CultureInfo culture = CultureInfo.GetCultures(CultureTypes.AllCultures)
                                .FirstOrDefault(c => c.Name.Length > 0 && String.Equals(c.Name, Path.GetFileName(dir), StringComparison.OrdinalIgnoreCase));
                            if (culture != null && File.Exists(Path.Combine(dir, satellite)) && !_availableCultures.Contains(culture))
                            {
                                _availableCultures.Add(culture);
                            }
                        }
                    }
                }
                return _availableCultures;
            }
        }

        internal string GetString(string key, CultureInfo culture)
        {
            string[] parts = (key ?? String.Empty).Split(':');
            if (parts.Length != 3)
            {
                return null;
            }
            ResourceManager manager = GetManager(parts[0], parts[1]);
            return manager == null ? null : manager.GetString(parts[2], culture);
        }

        private ResourceManager GetManager(string assemblyName, string dictionary)
        {
            string id = assemblyName + ":" + dictionary;
            lock (_managers)
            {
                ResourceManager manager;
                if (!_managers.TryGetValue(id, out manager))
                {
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                        ?? Assembly.Load(assemblyName);
                    string resource = assembly.GetManifestResourceNames()
                        .FirstOrDefault(n => n.EndsWith("." + dictionary + ".resources", StringComparison.Ordinal));
                    if (resource != null)
                    {
                        manager = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
                    }
                    _managers.Add(id, manager);
                }
                return manager;
            }
        }
    }
}
