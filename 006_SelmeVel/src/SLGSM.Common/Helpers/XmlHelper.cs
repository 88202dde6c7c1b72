using System;
using System.Xml.Linq;

namespace SLGSM.Common.Helpers
{
    /// <summary>
    /// Чтение XML
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Значение атрибута, пустая строка если атрибута нет
        /// </summary>
        public static string GetAttributeValue(XElement element, XName name)
        {
            XAttribute attribute = element.Attribute(name);
            return (attribute != null) ? attribute.Value : String.Empty;
        }
    }
}
