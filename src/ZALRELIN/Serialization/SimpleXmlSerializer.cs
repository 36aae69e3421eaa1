using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Writes objects as XML elements of the phone's protocol and reads them back, led by the
    /// XmlSerializer attributes on their members:
    /// - the element is named by the type's [XmlRoot], else the type's name;
    /// - [XmlAttribute] members are attributes, the [XmlText] member is the element's text, every
    ///   other member a child element (named by [XmlElement], else the member's name);
    /// - an array under [XmlElement] is one element an item (named, when the attribute names none,
    ///   by each item's [XmlRoot]); any other array is a wrapper element ([XmlArray]) holding one
    ///   element an item ([XmlArrayItem], else the item type's root name);
    /// - null values and values equal to the member's [DefaultValue] are left out;
    /// - enums are written by their [XmlEnum] name, else their member name; bools as true/false.
    /// A plain member is read from an attribute of its name where the element has one (the phone
    /// answers some such fields as attributes), else from the child element.
    /// </summary>
    public class SimpleXmlSerializer
    {
        public XmlElement SerializeToNewChild(XmlNode parent, object obj)
        {
            return SerializeToNewChild(parent, obj.GetType(), obj, null);
        }

        /// <summary>
        /// Writes the members of type that differ between obj and old, with the [XmlKey] members
        /// always; arrays and nested objects are written whole from obj. With old null it writes
        /// all of obj.
        /// </summary>
        public XmlElement SerializeToNewChild(XmlNode parent, Type type, object obj, object old)
        {
            XmlElement node = NewChild(parent, RootName(type));
            Write(node, type, obj, old);
            return node;
        }

        public object Deserialize(XmlElement node, Type type)
        {
            object obj = Activator.CreateInstance(type, true);
            foreach (MemberInfo m in SerializerMembers.Of(type))
            {
                Type t = SerializerMembers.TypeOf(m);
                XmlAttributeAttribute attr = SerializerMembers.Attr<XmlAttributeAttribute>(m);
                string name = SerializerMembers.ElementName(m);
                object value = null;
                if (attr != null)
                {
                    name = string.IsNullOrEmpty(attr.AttributeName) ? m.Name : attr.AttributeName;
                    if (node.HasAttribute(name))
                        value = Parse(node.GetAttribute(name), t);
                }
                else if (SerializerMembers.Attr<XmlTextAttribute>(m) != null)
                {
                    if (node.HasChildNodes)
                        value = Parse(node.InnerText, t);
                }
                else if (t.IsArray && t != typeof(byte[]))
                {
                    value = ReadArray(node, m, t.GetElementType());
                }
                else if (IsSimple(t) && SerializerMembers.Attr<XmlElementAttribute>(m) == null && node.HasAttribute(name))
                {
                    value = Parse(node.GetAttribute(name), t);
                }
                else
                {
                    XmlElement child = XmlUtils.FindChildNode(node, name) as XmlElement;
                    if (child != null)
                        value = IsSimple(t) ? Parse(child.InnerText, t) : Deserialize(child, t);
                }
                if (value != null)
                    SerializerMembers.SetValue(m, obj, value);
            }
            return obj;
        }

        private void Write(XmlElement node, Type type, object obj, object old)
        {
            foreach (MemberInfo m in SerializerMembers.Of(type))
            {
                Type t = SerializerMembers.TypeOf(m);
                object value = SerializerMembers.GetValue(m, obj);
                if (old != null)
                {
                    // The diff writes a changed plain value even where it equals the default.
                    if (IsSimple(t) && !m.IsDefined(typeof(XmlKeyAttribute), true) && Equals(value, SerializerMembers.GetValue(m, old)))
                        continue;
                }
                else if (SerializerMembers.IsDefault(m, value))
                {
                    continue;
                }
                if (value == null)
                    continue;
                XmlAttributeAttribute attr = SerializerMembers.Attr<XmlAttributeAttribute>(m);
                if (attr != null)
                    node.SetAttribute(string.IsNullOrEmpty(attr.AttributeName) ? m.Name : attr.AttributeName, Format(value));
                else if (SerializerMembers.Attr<XmlTextAttribute>(m) != null)
                    node.AppendChild(node.OwnerDocument.CreateTextNode(Format(value)));
                else if (t.IsArray && t != typeof(byte[]))
                    WriteArray(node, m, (IList)value);
                else
                    WriteValue(node, SerializerMembers.ElementName(m), value);
            }
        }

        private void WriteArray(XmlElement node, MemberInfo m, IList items)
        {
            XmlElementAttribute flat = SerializerMembers.Attr<XmlElementAttribute>(m);
            XmlElement parent = node;
            string itemName = flat != null ? flat.ElementName : null;
            if (flat == null)
            {
                XmlArrayAttribute array = SerializerMembers.Attr<XmlArrayAttribute>(m);
                XmlArrayItemAttribute item = SerializerMembers.Attr<XmlArrayItemAttribute>(m);
                parent = NewChild(node, array != null && !string.IsNullOrEmpty(array.ElementName) ? array.ElementName : m.Name);
                itemName = item != null && !string.IsNullOrEmpty(item.ElementName) ? item.ElementName : RootName(SerializerMembers.TypeOf(m).GetElementType());
            }
            foreach (object value in items)
            {
                if (value != null)
                    WriteValue(parent, string.IsNullOrEmpty(itemName) ? RootName(value.GetType()) : itemName, value);
            }
        }

        private void WriteValue(XmlElement parent, string name, object value)
        {
            XmlElement child = NewChild(parent, name);
            if (IsSimple(value.GetType()))
                child.InnerText = Format(value);
            else
                Write(child, value.GetType(), value, null);
        }

        private Array ReadArray(XmlElement node, MemberInfo m, Type itemType)
        {
            XmlElementAttribute flat = SerializerMembers.Attr<XmlElementAttribute>(m);
            XmlNode parent = node;
            string itemName = null;
            if (flat != null)
            {
                itemName = string.IsNullOrEmpty(flat.ElementName) ? RootName(itemType) : flat.ElementName;
            }
            else
            {
                XmlArrayAttribute array = SerializerMembers.Attr<XmlArrayAttribute>(m);
                parent = XmlUtils.FindChildNode(node, array != null && !string.IsNullOrEmpty(array.ElementName) ? array.ElementName : m.Name);
                if (parent == null)
                    return null;
            }
            List<object> items = new List<object>();
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && (itemName == null || XmlUtils.SameText(child.Name, itemName)))
                    items.Add(IsSimple(itemType) ? Parse(child.InnerText, itemType) : Deserialize((XmlElement)child, itemType));
            }
            if (flat != null && items.Count == 0)
                return null;
            Array result = Array.CreateInstance(itemType, items.Count);
            for (int i = 0; i < items.Count; i++)
                result.SetValue(items[i], i);
            return result;
        }

        private static XmlElement NewChild(XmlNode parent, string name)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            return (XmlElement)parent.AppendChild(doc.CreateElement(name));
        }

        private static string RootName(Type type)
        {
            XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute), true);
            return root != null && !string.IsNullOrEmpty(root.ElementName) ? root.ElementName : type.Name;
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        private static string Format(object value)
        {
            if (value is bool)
                return XmlConvert.ToString((bool)value);
            if (value is double)
                return XmlConvert.ToString((double)value);
            if (value is Enum)
            {
                FieldInfo field = value.GetType().GetField(value.ToString());
                if (field == null)
                    return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
                XmlEnumAttribute xmlEnum = (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
                return xmlEnum != null && xmlEnum.Name != null ? xmlEnum.Name : field.Name;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(string text, Type type)
        {
            if (type.IsEnum)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    XmlEnumAttribute xmlEnum = (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
                    if ((xmlEnum != null && xmlEnum.Name != null ? xmlEnum.Name : field.Name) == text)
                        return field.GetValue(null);
                }
                return Enum.Parse(type, text);
            }
            if (type == typeof(bool))
                return XmlConvert.ToBoolean(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
