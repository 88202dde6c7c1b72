using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace EvveVex
{
    /// <summary>
    /// Settings trees as XML: an element for each item, named as its member, with the item's Str in
    /// the attribute "Str" and its comment as an XML comment before it.
    /// </summary>
    public static class ItemToXml
    {
        private const string StrName = "Str";

        public static string ToXmlString(this IItem item)
        {
            return ToXml(XmlConvert.EncodeLocalName(item.GetType().Name), item).ToString();
        }

        public static XElement ToXml(string name, IItem item)
        {
            var element = new XElement(XmlConvert.EncodeLocalName(name));
            if (item.Str != null)
                element.SetAttributeValue(StrName, item.Str);
            foreach (MemberName<IItem> member in item.GetMembers())
            {
                var carry = member.Item as ItemCarryNE;
                if (carry != null && carry.IsEmpty)
                    continue;
                if (!string.IsNullOrEmpty(member.Item.Comment))
                    element.Add(new XComment(member.Item.Comment));
                element.Add(ToXml(member.Name.Str, member.Item));
            }
            return element;
        }

        // The tree of the text, with no types
        public static ItemCarry Parse(string xml)
        {
            return FromXml(XElement.Parse(xml));
        }

        public static ItemCarry FromXml(XElement element)
        {
            var item = new ItemCarry();
            item.Str = (string)element.Attribute(StrName);
            foreach (XElement child in element.Elements())
                item.AddMember(XmlConvert.DecodeName(child.Name.LocalName), FromXml(child));
            return item;
        }

        /// <summary>
        /// Sets the item from the text; false, with the error, where the text can't be read. Parts
        /// read before an error stay set.
        /// </summary>
        public static bool Parse(IItem item, string xml, out Exception error)
        {
            try
            {
                item.SetFrom(Parse(xml));
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e;
                return false;
            }
        }
    }
}
