/*
 * Contact property holding a string value and an int Primary marker.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IContactNormalProperty : INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        string Value { get; set; }
        int Primary { get; set; }
    }
}
