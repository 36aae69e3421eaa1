using System;

namespace ZALRELIN.Device.BlackBerry10
{
    partial class Contact
    {
        /// <summary>
        /// The record and every property list are copied into new lists so the clone can be edited
        /// on its own. The group list is given the source contact, not the new one, as owner.
        /// </summary>
        public virtual Object Clone()
        {
            return new Contact(owner)
            {
                Record = Record.Clone() as ContactRecord,
                groups = new GroupPropertyList(this, groups),
                emails = new NormalPropertyList(emails),
                addresses = new AddressPropertyList(addresses),
                numbers = new NormalPropertyList(numbers),
                ims = new IMPropertyList(ims),
                organizations = new OrganizationPropertyList(organizations),
                websites = new NormalPropertyList(websites),
                nicknames = new StringPropertyList(nicknames),
                notes = new StringPropertyList(notes),
                dates = new DatePropertyList(dates),
                sip = new NormalPropertyList(sip)
            };
        }

        /// <summary>
        /// A backup file is read-only.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
