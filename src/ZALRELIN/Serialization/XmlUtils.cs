using System;
using System.Xml;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Small helpers over System.Xml. Element names are compared without regard to case.
    /// </summary>
    public static class XmlUtils
    {
        public static bool SameText(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first child element with that name, or null.
        /// </summary>
        public static XmlNode FindChildNode(XmlNode parent, string name)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && SameText(child.Name, name))
                    return child;
            }
            return null;
        }

        /// <summary>
        /// The attribute's value, or null when the node has no such attribute.
        /// </summary>
        public static string GetXmlNodeAttribute(XmlNode node, string name)
        {
            XmlAttribute attr = node.Attributes == null ? null : node.Attributes[name];
            return attr == null ? null : attr.Value;
        }

        public static void SetXmlNodeAttribute(XmlElement node, string name, string value)
        {
            node.SetAttribute(name, value);
        }

        /// <summary>
        /// The decimal number in text, or def when text is null or no whole number.
        /// </summary>
        public static int StrToIntDef(string text, int def)
        {
            int value;
            return int.TryParse(text, out value) ? value : def;
        }
    }
}
