/*
 * Normal contact property lists: Add pairs a value with a label name or an int label id, and the
 * non-generic form fixes T to IContactNormalProperty.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{

    public interface IContactNormalPropertyList<T> : INamedPropertyList<T>, IContactPropertyList<T>, IList<T>, ICollection<T>, IEnumerable<T>, System.Collections.IEnumerable where T : IContactNormalProperty
    {
        T Add(string name, string value);
        T Add(int labelId, string value);
    }

    public interface IContactNormalPropertyList : IContactNormalPropertyList<IContactNormalProperty>
    {
    }
}
