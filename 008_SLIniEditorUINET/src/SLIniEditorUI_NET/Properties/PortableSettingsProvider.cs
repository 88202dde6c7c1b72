/*
 * Reads and writes user settings as one flat XML file. GetPropertyValues loads the file at
 * GetAppSettingsFullName(true) and gives each requested property the text of the root's child
 * element of the same name. SetPropertyValues rebuilds a "settings" root with one child per value
 * and saves it to GetAppSettingsFullName(false). By default the file is ApplicationName plus
 * ".settings" in the executable's folder; derived classes may override these virtual methods.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace SLIniEditorUI_NET.Properties
{
    /// <summary>
    /// Keeps the user settings in one XML file whose place a derived provider chooses; settings
    /// are read from the file GetAppSettingsFullName(true) finds (perhaps an older version's) and
    /// written to the current one.
    /// </summary>
    internal abstract class PortableSettingsProvider : SettingsProvider
    {
        public override string ApplicationName
        {
            get => Application.ProductName;
            // The assigned value is ignored, so the name always follows the product name.
            set { }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // Falls back to the type name so that the base class always gets a non-empty provider
            // name.
            base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
        }

        public virtual string GetAppSettingsFilename()
        {
            return ApplicationName + ".settings";
        }

        public virtual string GetAppSettingsPath()
        {
            return Path.GetDirectoryName(Application.ExecutablePath);
        }

        /// <summary>
        /// findOld is not used here, so reading and writing share this path unless a derived class
        /// overrides it.
        /// </summary>
        public virtual string GetAppSettingsFullName(bool findOld)
        {
            return Path.Combine(GetAppSettingsPath(), GetAppSettingsFilename());
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var file = GetAppSettingsFullName(true);
            // With no file, doc is null and every property keeps its default value.
            var doc = File.Exists(file) ? XDocument.Load(file) : null;
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property) { IsDirty = false };
                var element = doc?.Root?.Element(property.Name);
                if (element != null)
                    value.SerializedValue = element.Value;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var root = new XElement("settings");
            foreach (SettingsPropertyValue value in collection)
            {
                // A setting never read has no serialized value and keeps its default.
                if (value.SerializedValue != null)
                    root.Add(new XElement(value.Name, value.SerializedValue.ToString()));
            }
            // The file is rebuilt on each save, so it holds only the values in this collection.
            new XDocument(root).Save(GetAppSettingsFullName(false));
        }
    }
}
