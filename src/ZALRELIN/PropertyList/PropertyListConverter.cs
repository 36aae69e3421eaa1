using System;
using System.Collections.Generic;
using ZALRELIN.Serialization;
using PL = Claunia.PropertyList;

namespace ZALRELIN.PropertyList
{
    /// <summary>
    /// Turns a plist-cil object tree into the plain values NSDictionary holds and back: string,
    /// bool, long, double, DateTime, byte[], NSArray and NSDictionary. The binary writer keeps a
    /// date's clock time whatever its DateTimeKind (to the millisecond; XML plists keep seconds),
    /// and a date reads back as UTC from binary and XML plists alike.
    /// </summary>
    internal static class PropertyListConverter
    {
        public static object ToValue(PL.NSObject obj)
        {
            PL.NSDictionary dict = obj as PL.NSDictionary;
            if (dict != null)
            {
                NSDictionary result = new NSDictionary();
                foreach (KeyValuePair<string, PL.NSObject> item in dict)
                    result.Add(item.Key, ToValue(item.Value));
                return result;
            }
            PL.NSArray array = obj as PL.NSArray;
            if (array != null)
            {
                NSArray result = new NSArray();
                foreach (PL.NSObject item in array)
                    result.Add(ToValue(item));
                return result;
            }
            PL.NSNumber number = obj as PL.NSNumber;
            if (number != null)
            {
                if (number.isBoolean())
                    return number.ToBool();
                return number.isInteger() ? (object)number.ToLong() : number.ToDouble();
            }
            PL.NSDate date = obj as PL.NSDate;
            if (date != null)
            {
                // The XML reader gives local time, the binary one UTC.
                return date.Date.Kind == DateTimeKind.Local ? date.Date.ToUniversalTime() : date.Date;
            }
            return obj.ToObject();
        }

        public static PL.NSObject ToNSObject(object value)
        {
            NSDictionary dict = value as NSDictionary;
            if (dict != null)
            {
                PL.NSDictionary result = new PL.NSDictionary();
                foreach (KeyValuePair<string, object> item in dict)
                    result.Add(item.Key, ToNSObject(item.Value));
                return result;
            }
            NSArray array = value as NSArray;
            if (array != null)
            {
                PL.NSArray result = new PL.NSArray();
                foreach (object item in array)
                    result.Add(ToNSObject(item));
                return result;
            }
            return PL.NSObject.Wrap(value);
        }
    }
}
