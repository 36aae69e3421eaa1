/*
 * Readable-sync account collection; Add creates one, optionally named, and Find matches an account
 * name.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactAccountList : ICollection<IContactAccount>, IMobileReadSync, IEnumerable<IContactAccount>, System.Collections.IEnumerable
    {
        IContactAccount Add();
        IContactAccount Add(string name);
        void RemoveAt(int index);
        IContactAccount Find(string accountName);
        IContactAccount this[int index] { get; }
    }
}
