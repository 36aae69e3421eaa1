/*
 * Group memberships of a contact; Add and Contains both take a group id instead of a property
 * object.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactGroupPropertyList : IContactPropertyList<IContactGroupProperty>, IList<IContactGroupProperty>, ICollection<IContactGroupProperty>, IEnumerable<IContactGroupProperty>, System.Collections.IEnumerable
    {
        IContactGroupProperty Add(int groupid);
        bool Contains(int groupid);
    }
}
