using System.Collections.Generic;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A property-list array; its items are the values NSDictionary holds.
    /// </summary>
    public class NSArray : List<object>
    {
    }
}
