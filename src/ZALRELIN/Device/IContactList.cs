/*
 * Synchronizable contact list; Add creates an empty contact or one from given, middle and family
 * names, and FindByNumber searches by number.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactList : ICollection<IContact>, IMobileListSync, IEnumerable<IContact>, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        IContact Add();
        IContact Add(string givenName, string middleName, string familyName);
        void RemoveAt(int index);
        IContact Find(int id);
        IContact FindByNumber(string number);
        IContact this[int index] { get; }
    }
}
