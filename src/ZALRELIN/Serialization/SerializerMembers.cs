/*
 * Reflection helpers that give both serializers one list of members and one way to get, set, type
 * and name each of them. Of builds the ordered list. The accessors take its entries and treat any
 * MemberInfo that is not a FieldInfo as a PropertyInfo. The attribute lookups include inherited
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// The members PListSerializer and SimpleXmlSerializer write, as XmlSerializer picks them:
    /// public fields and public read/write properties, base class first, [XmlIgnore] left out.
    /// </summary>
    internal static class SerializerMembers
    {
        public static List<MemberInfo> Of(Type type)
        {
            // The recursion puts base members first and stops at object, ValueType or a type with
            // no base, so a struct starts from an empty list.
            List<MemberInfo> list = type.BaseType == null || type.BaseType == typeof(object) || type.BaseType == typeof(ValueType)
                ? new List<MemberInfo>() : Of(type.BaseType);
            // DeclaredOnly keeps inherited members out at this level; without it they would be
            // added again here and so moved behind the derived ones.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            List<MemberInfo> own = new List<MemberInfo>();
            foreach (FieldInfo field in type.GetFields(flags))
            {
                if (!field.IsInitOnly)
                    own.Add(field);
            }
            foreach (PropertyInfo prop in type.GetProperties(flags))
            {
                // GetGetMethod and GetSetMethod with no argument return only public accessors, so
                // a property with a private setter is left out, as is an indexer.
                if (prop.GetGetMethod() != null && prop.GetSetMethod() != null && prop.GetIndexParameters().Length == 0)
                    own.Add(prop);
            }
            foreach (MemberInfo m in own)
            {
                if (m.IsDefined(typeof(XmlIgnoreAttribute), true))
                    continue;
                // A redeclared name replaces the base entry and moves to the end: base X, Y with
                // derived X gives Y, X. An ignored member skips this step, so a base member of the
                // same name stays.
                list.RemoveAll(x => x.Name == m.Name);
                list.Add(m);
            }
            return list;
        }

        public static Type TypeOf(MemberInfo m)
        {
            FieldInfo field = m as FieldInfo;
            return field != null ? field.FieldType : ((PropertyInfo)m).PropertyType;
        }

        public static object GetValue(MemberInfo m, object obj)
        {
            FieldInfo field = m as FieldInfo;
            return field != null ? field.GetValue(obj) : ((PropertyInfo)m).GetValue(obj, null);
        }

        public static void SetValue(MemberInfo m, object obj, object value)
        {
            FieldInfo field = m as FieldInfo;
            if (field != null)
                field.SetValue(obj, value);
            else
                ((PropertyInfo)m).SetValue(obj, value, null);
        }

        public static T Attr<T>(MemberInfo m) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(m, typeof(T), true);
        }

        /// <summary>
        /// True when the member has a [DefaultValue] and value equals it; such values are not written.
        /// </summary>
        public static bool IsDefault(MemberInfo m, object value)
        {
            DefaultValueAttribute attr = Attr<DefaultValueAttribute>(m);
            if (attr == null)
                return false;
            object def = attr.Value;
            Type type = TypeOf(m);
            // Converts a default of another type, such as [DefaultValue(0)] on a long member to
            // 0L, because Equals on boxed values of different types gives false.
            if (def != null && !type.IsInstanceOfType(def))
                def = type.IsEnum ? Enum.ToObject(type, def) : Convert.ChangeType(def, type, CultureInfo.InvariantCulture);
            return Equals(value, def);
        }

        /// <summary>
        /// The name given by [XmlElement], else the member's own.
        /// </summary>
        public static string ElementName(MemberInfo m)
        {
            XmlElementAttribute attr = Attr<XmlElementAttribute>(m);
            return attr != null && !string.IsNullOrEmpty(attr.ElementName) ? attr.ElementName : m.Name;
        }
    }
}
