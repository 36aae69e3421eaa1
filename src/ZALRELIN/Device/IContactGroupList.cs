/*
 * Synchronizable contact group collection; Add creates a group, optionally named, and Find looks
 * one up by int id or by name.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactGroupList : ICollection<IContactGroup>, IMobileListSync, IEnumerable<IContactGroup>, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        IContactGroup Add();
        IContactGroup Add(string name);
        void RemoveAt(int index);
        IContactGroup Find(int id);
        IContactGroup Find(string name);
        IContactGroup this[int index] { get; }
    }
}
