// Stand-in for WPFLocalizeExtension's LocExtension, which no package registry serves: the localized
// string of a key "Assembly:Dictionary:Key", in code or as a XAML markup extension that follows
// LocalizeDictionary.Instance.Culture.
using System;
using System.Windows.Data;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    [MarkupExtensionReturnType(typeof(object))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension()
        {
        }

        public LocExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>
        /// The value of the key in the current culture; false when the key has none.
        /// </summary>
        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            resolvedValue = LocalizeDictionary.Instance[Key];
            return resolvedValue != null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Binding binding = new Binding("[" + Key + "]") { Source = LocalizeDictionary.Instance, Mode = BindingMode.OneWay };
            return binding.ProvideValue(serviceProvider);
        }
    }
}
