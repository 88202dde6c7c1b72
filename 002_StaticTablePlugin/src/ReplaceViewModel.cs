using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    /// <summary>
    /// One text replacement offered in the on-air dialog: the layout element it fills (DesignName)
    /// and the values to choose from. In the replaces file it reads
    /// &lt;Replace DesignName="Team_1_Name"&gt;&lt;Value&gt;text or game value name&lt;/Value&gt;...&lt;/Replace&gt;;
    /// a value that names a game value is offered as that value.
    /// </summary>
    public class ReplaceViewModel : ViewModelBase, ICloneable
    {
        private static readonly string s_designName = "DesignName";
        private static readonly string s_value = "Value";
        private static readonly PropertyChangedEventArgs _pcea_selectedDesignValue = new PropertyChangedEventArgs(nameof(SelectedDesignValue));

        public string DesignName { get; private set; }

        public List<string> DesignValues { get; private set; } = new List<string>();

        public string SelectedDesignValue
        {
            get => _selectedDesignValue;
            set
            {
                _selectedDesignValue = value;
                OnPropertyChanged(_pcea_selectedDesignValue);
            }
        }
        private string _selectedDesignValue;

        public void Load(XElement element, Dictionary<string, string> translations)
        {
            DesignName = (string)element.Attribute(s_designName);
            DesignValues = element.Elements(s_value)
                .Select(e => translations != null && translations.TryGetValue(e.Value, out var translated) ? translated : e.Value)
                .ToList();
            SelectedDesignValue = DesignValues.FirstOrDefault();
        }

        public object Clone()
        {
            return new ReplaceViewModel
            {
                DesignName = DesignName,
                DesignValues = new List<string>(DesignValues),
                SelectedDesignValue = SelectedDesignValue
            };
        }
    }
}
