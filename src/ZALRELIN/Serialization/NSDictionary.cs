using System;
using System.Collections.Generic;
using System.IO;
using Claunia.PropertyList;
using ZALRELIN.PropertyList;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A property-list dictionary. Its values are string, bool, long, double, DateTime, byte[],
    /// NSArray or NSDictionary. It reads binary and XML plists and saves binary ones (plist-cil).
    /// </summary>
    public class NSDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// The value for key, or null when the dictionary has none.
        /// </summary>
        public new object this[string key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        /// <summary>
        /// The value for key as text; null when the dictionary has none.
        /// </summary>
        public string TryGetString(string key)
        {
            object value = this[key];
            return value != null ? value.ToString() : null;
        }

        /// <summary>
        /// Sets key to value, a null value too.
        /// </summary>
        public void TrySetValue(string key, object value)
        {
            this[key] = value;
        }

        public void TrySetString(string key, string value)
        {
            this[key] = value;
        }

        /// <summary>
        /// Sets key to value unless value is null.
        /// </summary>
        public void TrySetNotNullString(string key, string value)
        {
            if (value != null)
                this[key] = value;
        }

        /// <summary>
        /// Reads a binary or XML plist; null when its root is not a dictionary.
        /// </summary>
        public static NSDictionary FromStream(Stream stream)
        {
            return PropertyListConverter.ToValue(PropertyListParser.Parse(stream)) as NSDictionary;
        }

        public static NSDictionary FromFile(string path)
        {
            using (Stream stream = File.OpenRead(path))
            {
                return FromStream(stream);
            }
        }

        /// <summary>
        /// Writes the dictionary to stream as a binary plist.
        /// </summary>
        public void Save(Stream stream)
        {
            BinaryPropertyListWriter.Write(stream, PropertyListConverter.ToNSObject(this));
        }
    }
}
