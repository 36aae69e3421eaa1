/*
 * Contact dates list; Add pairs a DateTime with either a label name string or an int label id, and
 * the list supports IList indexing.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactDatePropertyList : INamedPropertyList<IContactDateProperty>, IContactPropertyList<IContactDateProperty>, IList<IContactDateProperty>, ICollection<IContactDateProperty>, IEnumerable<IContactDateProperty>, System.Collections.IEnumerable
    {
        IContactDateProperty Add(string name, DateTime time);
        IContactDateProperty Add(int labelId, DateTime time);
    }
}
