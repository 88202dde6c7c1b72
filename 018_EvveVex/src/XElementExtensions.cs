/*
 * Adds an attribute to an element, passing the value through NotNull first.
 */
using System.Xml.Linq;

namespace Common
{
    public static class XElementExtensions
    {
        public static void AddAttribute(this XElement e, XName name, string value) => e.Add(new XAttribute(name, value.NotNull()));
    }
}
