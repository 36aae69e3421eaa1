/*
 * Represents one contact group on a connected Android device and turns its pending local change
 * into a single IQ set request. The nested GroupRecord holds the group's fields and converts to
 * and from the ContactGroupNode wire form. The outer class exposes those fields as properties and,
 * from its DataItem state, decides whether to send an add, remove or update query. Save builds the
 * task through GetSaveTask and starts it on the owning ContactManager's device session. After an
 * add succeeds, OnAddGroup copies the device-assigned id back and accepts the change, while
 * Members is recomputed on every read by scanning the owner's contacts.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    internal class ContactGroup : DataItem<ContactGroup.GroupRecord>, IContactGroup
    {
        public class GroupRecord : DataRecord
        {
            public int id;
            public string systemid;
            public string name;
            public string note;
            public string accountname;
            public string accounttype;
            public string sourceid;
            public int version;
            public bool dirty;

            /// <summary>
            /// A new record gets a random nonnegative id from Random.Next, so a locally created
            /// group has a placeholder id until OnAddGroup replaces it with the device's id;
            /// FromNode overwrites it for groups read from the device.
            /// </summary>
            public GroupRecord()
            {
                System.Random r = new Random();
                this.id = r.Next();
            }

            public void FromNode(ContactGroupNode node)
            {
                this.id = node.id;
                this.systemid = node.systemid;
                this.name = node.name;
                this.note = node.note;
                this.accountname = node.accountname;
                this.accounttype = node.accounttype;
                this.sourceid = node.sourceid;
                this.version = node.version;
                // The node carries dirty as an integer; any nonzero value maps to true, and ToNode
                // writes it back as 0 or 1.
                this.dirty = node.dirty == 0 ? false : true;
            }

            public ContactGroupNode ToNode(DataItemState state)
            {
                ContactGroupNode node = new ContactGroupNode();
                node.id = this.id;
                // Only adds and updates send the full field set; for any other state, such as a
                // delete, the node carries just the id that identifies the group.
                if (state == DataItemState.Added || state == DataItemState.Updated)
                {
                    node.systemid = this.systemid;
                    node.name = this.name;
                    node.note = this.note;
                    node.accountname = this.accountname;
                    node.accounttype = this.accounttype;
                    node.sourceid = this.sourceid;
                    node.version = this.version;
                    node.dirty = this.dirty ? 1 : 0;
                }
                return node;
            }
        }

        private ContactManager owner = null;
        private int memberCount = 0;

        internal ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        internal ContactGroup(ContactManager owner, string name)
        {
            this.owner = owner;
            this.Record.name = name;
        }

        internal ContactGroup(ContactManager owner, ContactGroupNode node)
        {
            this.owner = owner;
            this.Record.FromNode(node);
        }

        #region IContactGroup Members

        public object Clone()
        {
            // The clone gets a fresh record through the name constructor, then copies id, member
            // count and account fields; note, systemid, sourceid, version and dirty are not
            // carried over.
            ContactGroup clone = new ContactGroup(this.owner, this.Name);
            clone.Id = this.Id;
            clone.MemberCount = this.memberCount;
            clone.AccountName = this.AccountName;
            clone.AccountType = this.AccountType;
            return clone;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // GetSaveTask returns null when there is nothing to send, in which case nothing is
            // started and null is passed back to the caller.
            IQQueryTask task = this.GetSaveTask(completed, userState);
            if (task != null)
                task.Start(this.owner.Device.Session);
            return task;
        }

        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (this.ItemState)
            {
                case DataItemState.Added:
                    return this.GetSaveTask(MediaAction.add, new IQResponseEventHandler(OnAddGroup), completed, userState);
                case DataItemState.Deleted:
                    // With id 0 there is nothing to identify on the device, so the deletion is
                    // settled locally and reported at once as a successful Remove without a task,
                    // and the method returns null.
                    if (this.Id != 0)
                        return this.GetSaveTask(MediaAction.remove, null, completed, userState);
                    else
                    {
                        this.AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Success,
                                0, string.Empty, SyncItemAction.Remove));
                    }
                    break;
                case DataItemState.Updated:
                    // An update with id 0 cannot be addressed on the device, so the pending edit
                    // is rolled back and no task is produced.
                    if (this.Id != 0)
                        return this.GetSaveTask(MediaAction.update, null, completed, userState);
                    else
                        this.RejectChanges();
                    break;
                default:
                    break;
            }
            return null;
        }

        #endregion

        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            // ToNode reads ItemState, so the request body matches the state the public GetSaveTask
            // switched on.
            ContactGroupNode node = this.Record.ToNode(this.ItemState);
            IQPacket packet = new IQPacket(IQPacketType.set, new ContactGroupQuery(action, node));
            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }

        void OnAddGroup(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                ContactGroupResponse response = e.GetResponse<ContactGroupResponse>();
                if (response.items != null)
                {
                    foreach (ContactGroupNode node in response.items)
                    {
                        // Only the first returned node is examined because of the break; its id
                        // replaces the local one only when its oldid is nonzero, and only then is
                        // the added state accepted, so an error or empty response leaves the group
                        // still marked Added.
                        if (node.oldid != 0)
                        {
                            this.Id = node.id;
                            this.AcceptChanges();
                        }
                        break;
                    }
                }
            }
        }

        #region IContactGroup Members

        public IContact[] Members
        {
            get
            {
                int id = this.Id;
                List<IContact> members = new List<IContact>();
                // Membership is not stored on the group: every contact of the owner is checked
                // against this group's id on each read, and the inner break keeps a contact from
                // being added twice.
                foreach (Contact c in this.owner.Contacts)
                {
                    foreach (IContactGroupProperty g in c.Groups)
                    {
                        if (g.GroupId == id)
                        {
                            members.Add(c);
                            break;
                        }
                    }
                }
                return members.ToArray();
            }
        }

        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        public string Name
        {
            get { return this.Record.name; }
            set { this.Record.name = value; }
        }

        public string Note
        {
            get { return this.Record.note; }
            set { this.Record.note = value; }
        }

        public string AccountName
        {
            get { return this.Record.accountname; }
            set { this.Record.accountname = value; }
        }

        public string AccountType
        {
            get { return this.Record.accounttype; }
            set { this.Record.accounttype = value; }
        }

        /// <summary>
        /// This is a separately stored value, set by callers and copied by Clone, and is not
        /// derived from Members.
        /// </summary>
        public int MemberCount
        {
            get { return this.memberCount; }
            set { this.memberCount = value; }
        }

        #endregion
    }
}
