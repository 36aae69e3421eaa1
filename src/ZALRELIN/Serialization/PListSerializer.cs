using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Writes an object into a property-list dictionary by the members of a declared type and reads
    /// it back. Each member is a key (its name, or the name of its [XmlElement]); a null value, or
    /// one equal to the member's [DefaultValue], is left out. Enums are stored as integers, arrays
    /// as NSArray, other classes and structs as nested dictionaries of their declared type.
    /// </summary>
    public class PListSerializer
    {
        public void Serialize(NSDictionary dict, Type type, object obj)
        {
            foreach (MemberInfo m in SerializerMembers.Of(type))
            {
                object value = SerializerMembers.GetValue(m, obj);
                if (value != null && !SerializerMembers.IsDefault(m, value))
                    dict[SerializerMembers.ElementName(m)] = ToPList(value, SerializerMembers.TypeOf(m));
            }
        }

        public object Deserialize(NSDictionary dict, Type type)
        {
            object obj = Activator.CreateInstance(type, true);
            Deserialize(dict, obj, type);
            return obj;
        }

        /// <summary>
        /// Sets the members of type on obj from dict; a member with no key keeps its value.
        /// </summary>
        public void Deserialize(NSDictionary dict, object obj, Type type)
        {
            foreach (MemberInfo m in SerializerMembers.Of(type))
            {
                object value = dict[SerializerMembers.ElementName(m)];
                if (value != null)
                    SerializerMembers.SetValue(m, obj, FromPList(value, SerializerMembers.TypeOf(m)));
            }
        }

        private object ToPList(object value, Type type)
        {
            if (value is string || value is bool || value is DateTime || value is byte[])
                return value;
            if (value is Enum)
                return Convert.ToInt64(value);
            if (value is float || value is double || value is decimal)
                return Convert.ToDouble(value);
            if (value.GetType().IsPrimitive)
                return Convert.ToInt64(value);
            if (type.IsArray)
            {
                NSArray array = new NSArray();
                foreach (object item in (IList)value)
                    array.Add(ToPList(item, type.GetElementType()));
                return array;
            }
            NSDictionary dict = new NSDictionary();
            Serialize(dict, type, value);
            return dict;
        }

        private object FromPList(object value, Type type)
        {
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            if (type.IsArray && type != typeof(byte[]))
            {
                NSArray list = (NSArray)value;
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(FromPList(list[i], type.GetElementType()), i);
                return array;
            }
            if (value is NSDictionary)
                return Deserialize((NSDictionary)value, type);
            if (value is byte[])
                return value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
