/*
 * Models one contact stored on a connected Android device and moves it between local edits and the
 * device's query packets. A Contact wraps a ContactRecord of single-valued fields plus eleven
 * property lists, such as groups, numbers, emails and addresses, and each item in those lists has
 * its own record and change state. Device data arrives as a ContactNode: it fills the record and
 * the lists, and then each list accepts its changes. Saving builds a set packet from the current
 * ItemState. The response handler then swaps local ids for device ids and accepts or rejects the
 * pending changes. Edits inside any list reach the contact through SubItemChanged.
 */
namespace ZALRELIN.Device.Android
{
    #region Serialization Data
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;
    using Protocols;
    using Protocols.Packets;
    using Serialization;

    /// <summary>
    /// DataItem supplies Record, OriginalRecord, ItemState and the accept, reject and modify calls
    /// this class relies on. Single-valued fields live in Record. Multi-valued fields live in the
    /// lists declared below. Both Save and Serialize branch on ItemState.
    /// </summary>
    internal class Contact : DataItem<Contact.ContactRecord>, IContact, IDataItem, IIntIdKeyDataItem, IAccount, IMobileItemSync
    {
        /// <summary>
        /// Every property record constructor in this class draws its starting id from this one
        /// generator through NewLocalId. The generator is also the lock object that guards those
        /// draws.
        /// </summary>
        private static readonly Random localIdSource = new Random();

        /// <summary>
        /// A random local id for a new entry. The generator is shared, so entries made in quick
        /// succession get different ids.
        /// </summary>
        private static int NewLocalId()
        {
            // System.Random is not thread-safe. Locking on the instance means that only one thread
            // advances its sequence at a time.
            lock (localIdSource)
            {
                // Next() returns a value from 0 up to int.MaxValue minus 1, so a local id is never
                // negative. It can be 0.
                return localIdSource.Next();
            }
        }

        #region ContactRecord
        /// <summary>
        /// ContactRecord holds the contact's single-valued fields. Most field names match the
        /// ContactNode fields they are copied to and from. The exceptions are logicid
        /// (node.contactid), favorited (node.stared), picture (node.icon), pictureData
        /// (node.icondata) and the pronunciation fields (node.phonetic*).
        /// </summary>
        internal class ContactRecord : DataRecord
        {
            /// <summary>
            /// This is the device row id once the contact has been loaded or added. For a Delete,
            /// GetSaveTask reads a value of 0 as "no row on the device".
            /// </summary>
            public int id;
            public string sourceid;
            /// <summary>
            /// FromNode fills nameid from the device, and OnAddContact replaces it with the nameid
            /// the device returns after an add.
            /// </summary>
            public int nameid;
            public int logicid;
            public int version;
            public string accountname;
            public string accounttype;
            public string fullName;
            /// <summary>
            /// name keeps first, middle and last names plus FullInternal. FromNode and ToNode read
            /// and write FullInternal, while the public FullName property goes through name.Full
            /// instead.
            /// </summary>
            public ContactName name;
            public bool dirty;

            /// <summary>
            /// FromNode and ToNode never touch formalName, createTime or modifyTime, so these three
            /// values stay in memory and are not carried in the contact node.
            /// </summary>
            public string formalName;
            public string picture;
            /// <summary>
            /// pictureData holds the raw image bytes. In the node they travel as base64 text in
            /// icondata.
            /// </summary>
            public byte[] pictureData;
            public string ringTone;
            public DateTime createTime;
            public DateTime modifyTime;
            public string prefix;
            public string suffix;
            public string givenPronunciation;
            public string familyPronunciation;
            public string middlePronunciation;

            public bool favorited;

            /// <summary>
            /// The id comes from a Random created here, not from NewLocalId. FromNode overwrites it
            /// for contacts loaded from the device, and OnAddContact overwrites it with the device
            /// id after a successful add.
            /// </summary>
            public ContactRecord()
            {
                Random r = new Random();
                id = r.Next();
            }

            /// <summary>
            /// FromNode copies the node field by field. The node's name goes into both
            /// name.FullInternal and fullName, so the two start out equal after loading. The
            /// manager argument is not read in this method.
            /// </summary>
            internal void FromNode(ContactManager manager, ContactResponse.ContactNode node)
            {
                this.id = node.id;
                this.sourceid = node.sourceid;
                this.nameid = node.nameid;
                this.logicid = node.contactid;
                this.accountname = node.accountname;
                this.accounttype = node.accounttype;
                this.version = node.version;
                this.name.FullInternal = node.name;
                this.name.First = node.givenname;
                this.name.Middle = node.middlename;
                this.name.Last = node.familyname;
                this.fullName = node.name;
                this.prefix = node.prefix;
                this.suffix = node.suffix;
                this.givenPronunciation = node.phoneticgiven;
                this.middlePronunciation = node.phoneticmiddle;
                this.familyPronunciation = node.phoneticfamily;
                this.ringTone = node.ringtone;
                this.picture = node.icon;
                // When icondata is null, pictureData is left as it was. When the text is not valid
                // base64, Convert.FromBase64String throws FormatException. The catch writes the
                // message to Trace, and pictureData again keeps its earlier value because the
                // assignment never completes.
                if (node.icondata != null)
                {
                    try
                    {
                        this.pictureData = Convert.FromBase64String(node.icondata);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                }
                // Both flags arrive as integers and any nonzero value counts as set. For example,
                // stared = 2 gives favorited = true, and it is written back later as 1.
                this.dirty = node.dirty != 0;
                this.favorited = node.stared != 0;
            }

            /// <summary>
            /// The copy itself comes from DataRecord.Clone. The cast assumes the base returns an
            /// object of this record's runtime type.
            /// </summary>
            public override object Clone()
            {
                ContactRecord record = (ContactRecord)base.Clone();
                return record;
            }

            /// <summary>
            /// The id is always set. The other fields are filled only for Add and Modified, so a
            /// Delete node, an UnChanged node or a node for any other state carries the contact id
            /// and nothing else.
            /// </summary>
            public ContactResponse.ContactNode ToNode(DataItemState state)
            {
                ContactResponse.ContactNode node = new ContactResponse.ContactNode();
                node.id = this.id;

                switch (state)
                {
                    case DataItemState.Add:
                    case DataItemState.Modified:
                        node.sourceid = this.sourceid;
                        node.nameid = this.nameid;
                        node.contactid = this.logicid;
                        node.accountname = this.accountname;
                        node.accounttype = this.accounttype;
                        node.version = this.version;
                        node.name = this.fullName;
                        node.givenname = this.name.First;
                        node.middlename = this.name.Middle;
                        node.familyname = this.name.Last;
                        // name.FullInternal is assigned after fullName, so name.FullInternal is the
                        // value sent as node.name.
                        node.name = this.name.FullInternal;
                        node.prefix = this.prefix;
                        node.suffix = this.suffix;
                        node.phoneticgiven = this.givenPronunciation;
                        node.phoneticmiddle = this.middlePronunciation;
                        node.phoneticfamily = this.familyPronunciation;
                        node.ringtone = this.ringTone;
                        node.icon = this.picture;
                        // A contact without picture bytes sends no icondata at all. Serialize
                        // compares this encoded string between the original and current records to
                        // decide whether the picture changed.
                        if (this.pictureData != null)
                        {
                            try
                            {
                                node.icondata = Convert.ToBase64String(this.pictureData);
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(e.Message);
                            }
                        }                        
                        // The booleans go back to the integer form FromNode accepts: true is sent
                        // as 1 and false as 0.
                        node.dirty = this.dirty ? 1 : 0;
                        node.stared = this.favorited ? 1 : 0;
                        break;
                }

                return node;
            }            
        }
        #endregion

        #region Fields
        /// <summary>
        /// owner is the manager this contact belongs to. Its Labels table receives every label name
        /// seen, its Groups resolve GroupProperty names, and its Device.Session carries the packets
        /// that Save starts.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// The group list is the only list given the contact as owner. It passes that owner on to
        /// GroupProperty items so they can look up group names through the manager.
        /// </summary>
        private GroupPropertyList groups;
        private NormalPropertyList emails;
        private NormalPropertyList numbers;
        private IMPropertyList ims;
        private NormalPropertyList sip;
        private AddressPropertyList addresses;
        private OrganizationPropertyList organizations;
        private DatePropertyList dates;
        private NormalPropertyList websites;
        private StringPropertyList nicknames;
        private StringPropertyList notes;
        #endregion

        #region Constructor
        /// <summary>
        /// This constructor creates the eleven empty lists and then hooks their change events. The
        /// node constructor and Clone both run it first.
        /// </summary>
        internal Contact(ContactManager owner)
        {
            this.owner = owner;
            this.groups = new GroupPropertyList(this);
            this.emails = new NormalPropertyList();
            this.numbers = new NormalPropertyList();
            this.ims = new IMPropertyList();
            this.sip = new NormalPropertyList();
            this.addresses = new AddressPropertyList();
            this.organizations = new OrganizationPropertyList();
            this.websites = new NormalPropertyList();
            this.nicknames = new StringPropertyList();
            this.notes = new StringPropertyList();
            this.dates = new DatePropertyList();
            // HookSubChanged has to run after every list exists, because it subscribes to each
            // one. Clone replaces the lists afterwards and calls HookSubChanged again for the new
            // instances.
            HookSubChanged();
        }

        /// <summary>
        /// Loading first copies the record fields and then copies each non-null node array into its
        /// list. Each list accepts its changes straight after being filled, so the loaded items
        /// stand as unchanged rather than as pending additions. A list whose array is null stays
        /// empty and is not accepted.
        /// </summary>
        internal Contact(ContactManager owner, ContactResponse.ContactNode node)
            : this(owner)
        {
            this.Record.FromNode(owner, node);
            if (node.groups != null)
            {
                foreach (var group in node.groups)
                {
                    // Group items keep the contact as their owner so that GroupProperty.Name can
                    // reach owner.Owner.Groups.
                    this.groups.Add(new GroupProperty(this, group));
                }
                groups.AcceptChanges();
            }
            if (node.numbers != null)
            {
                foreach (var number in node.numbers)
                {
                    this.numbers.Add(new NormalProperty(number));
                    // Each named entry registers its label name with the manager under the type
                    // that matches its list: Phone here, then Email, IM, Address, Organization,
                    // SpecialDate and Sip. Websites, nicknames and notes have no name and register
                    // nothing. The returned label is only held in a local.
                    var label = owner.Labels.CheckAdd(number.name, PropertyLabelType.Phone);
                }
                numbers.AcceptChanges();
            }
            if (node.emails != null)
            {
                foreach (var email in node.emails)
                {
                    this.emails.Add(new NormalProperty(email));
                    var label = owner.Labels.CheckAdd(email.name, PropertyLabelType.Email);
                }
                emails.AcceptChanges();
            }
            if (node.ims != null)
            {
                foreach (var im in node.ims)
                {
                    this.ims.Add(new IMProperty(im));
                    var label = owner.Labels.CheckAdd(im.name, PropertyLabelType.IM);
                }
                ims.AcceptChanges();
            }
            if (node.addresses != null)
            {
                foreach (var address in node.addresses)
                {
                    this.addresses.Add(new AddressProperty(address));
                    var label = owner.Labels.CheckAdd(address.name, PropertyLabelType.Address);
                }
                addresses.AcceptChanges();
            }
            if (node.organizations != null)
            {
                foreach (var org in node.organizations)
                {
                    this.organizations.Add(new OrganizationProperty(org));
                    var label = owner.Labels.CheckAdd(org.name, PropertyLabelType.Organization);
                }
                organizations.AcceptChanges();
            }
            if (node.websites != null)
            {
                foreach (var website in node.websites)
                {
                    // Websites are built from NamelessItem nodes, so their name stays null and
                    // primary stays 0.
                    this.websites.Add(new NormalProperty(website));
                }
                websites.AcceptChanges();
            }
            if (node.nicknames != null)
            {
                foreach (var nickname in node.nicknames)
                {
                    this.nicknames.Add(new StringProperty(nickname));
                }
                nicknames.AcceptChanges();
            }
            if (node.notes != null)
            {
                foreach (var note in node.notes)
                {
                    this.notes.Add(new StringProperty(note));
                }
                notes.AcceptChanges();
            }
            if (node.dates != null)
            {
                foreach (var date in node.dates)
                {
                    this.dates.Add(new DateProperty(date));
                    var label = owner.Labels.CheckAdd(date.name, PropertyLabelType.SpecialDate);

                }
                dates.AcceptChanges();
            }
            if (node.sip != null)
            {
                foreach (var s in node.sip)
                {
                    this.sip.Add(new NormalProperty(s));
                    var label = owner.Labels.CheckAdd(s.name, PropertyLabelType.Sip);
                }
                sip.AcceptChanges();
            }
        }
#endregion

        /// <summary>
        /// HookSubChanged attaches SubItemChanged to all eleven lists. Using += twice on the same
        /// list would attach the handler twice, so it is called once for each set of list
        /// instances: once in the base constructor and once in Clone for the replacement lists.
        /// </summary>
        private void HookSubChanged()
        {
            groups.ItemChanged += SubItemChanged;
            emails.ItemChanged += SubItemChanged;
            numbers.ItemChanged += SubItemChanged;
            ims.ItemChanged += SubItemChanged;
            sip.ItemChanged += SubItemChanged;
            addresses.ItemChanged += SubItemChanged;
            organizations.ItemChanged += SubItemChanged;
            websites.ItemChanged += SubItemChanged;
            nicknames.ItemChanged += SubItemChanged;
            notes.ItemChanged += SubItemChanged;
            dates.ItemChanged += SubItemChanged;
        }

        /// <summary>
        /// SubItemChanged turns a change inside a list into a change of the contact, but only while
        /// the contact is UnChanged. A contact in Add or Delete state keeps that state. For
        /// example, editing a phone on a not-yet-added contact does not turn the add into an
        /// update. Actions not listed here are ignored.
        /// </summary>
        private void SubItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.AcceptChanges:
                case DataItemAction.RejectChanges:
                case DataItemAction.Item_ItemProperyChanged:
                    if (this.ItemState == DataItemState.UnChanged)
                    {
                        SetModified();
                    }
                    break;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Clone builds a contact with the same owner and a cloned record. It then replaces every
        /// list the constructor made with a new list filled from the current one, and finally hooks
        /// the replacement lists. The lists created by the constructor are dropped along with their
        /// subscriptions.
        /// </summary>
        public virtual object Clone()
        {
            Contact contact = new Contact(this.owner);
            contact.Record = (ContactRecord)this.Record.Clone();
            contact.groups = new GroupPropertyList(this, groups);
            contact.emails = new NormalPropertyList(emails);
            contact.addresses = new AddressPropertyList(addresses);
            contact.numbers = new NormalPropertyList(numbers);
            contact.ims = new IMPropertyList(ims);
            contact.organizations = new OrganizationPropertyList(organizations);
            contact.websites = new NormalPropertyList(websites);
            contact.nicknames = new StringPropertyList(nicknames);
            contact.notes = new StringPropertyList(notes);
            contact.dates = new DatePropertyList(dates);
            contact.sip = new NormalPropertyList(sip);            
            // Without this call, edits to the cloned lists would never reach the clone's
            // SubItemChanged, so the clone would not become Modified.
            contact.HookSubChanged();
            return contact;
        }

        #endregion

        #region Task
        /// <summary>
        /// Save gets the task for the current state and starts it on the owner device's session.
        /// The returned task is null when nothing is sent, which covers an UnChanged contact and a
        /// Delete of a contact whose id is 0. In that Delete case the completion callback has
        /// already run.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = this.GetSaveTask(completed, userState);
            if (task != null)
            {
                task.Start(owner.Device.Session);
            }
            return task;
        }
        /// <summary>
        /// GetSaveTask chooses the packet from ItemState. Add sends an add handled by OnAddContact,
        /// Modified sends an update handled by OnUpdateContact, and Delete sends a remove with no
        /// response handler. Any other state returns null.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (this.ItemState)
            {
                case DataItemState.Add:
                    return GetSaveTask(MediaAction.add, OnAddContact, completed, userState);
                case DataItemState.Delete:
                    // An id of 0 means the device has no row to remove. The delete is accepted
                    // locally and reported to completed as a Success with code 0 and an empty
                    // message, and the method then returns null.
                    if (this.Id != 0)
                    {
                        return GetDeleteTask(null, completed, userState);
                    }
                    else
                    {
                        this.AcceptChanges();
                        if (completed != null)
                        {
                            // This callback runs synchronously inside GetSaveTask, before the
                            // caller receives the null task.
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Success, 0, string.Empty, SyncItemAction.Delete));
                        }
                    }
                    break;
                case DataItemState.Modified:
                    return GetSaveTask(MediaAction.update, OnUpdateContact, completed, userState);
            }
            return null;
        }

        /// <summary>
        /// GetDeleteTask wraps ToNode() in a remove query. While the contact is in Delete state,
        /// the record part of that node holds only the contact id, and the list parts hold whatever
        /// GetSubChanges returns for that state.
        /// </summary>
        private IQQueryTask GetDeleteTask(IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            IQPacket packet = new IQPacket(IQPacketType.set, new ContactQuery(MediaAction.remove, ToNode()));
            IQQueryTask task = new DataItemIQQueryTask(this, packet, callback, completed, userState);
            return task;
        }

        /// <summary>
        /// Add and update pass the contact itself to ContactXmlQuery, not a prebuilt node.
        /// DataItemIQQueryTask receives both the response callback and the caller's completed
        /// handler.
        /// </summary>
        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            IQPacket packet = new IQPacket(IQPacketType.set, new ContactXmlQuery(action, this));
            IQQueryTask task = new DataItemIQQueryTask(this, packet, callback, completed, userState);
            return task;
        }

        /// <summary>
        /// After a successful response, OnAddContact reads only the first returned node, because
        /// the loop breaks after one pass. If that node carries both an oldid and an id, the
        /// contact takes the device id, nameid and account fields, and each list swaps its local
        /// item ids for the device ids. Then everything accepts its changes. Any other response
        /// state rejects the changes in every list and in the contact.
        /// </summary>
        private void OnAddContact(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                ContactResponse response = e.GetResponse<ContactResponse>();
                if (response.items != null)
                {
                    foreach (ContactResponse.ContactNode node in response.items)
                    {
                        // Both ids must be nonzero before anything is copied. When they are not,
                        // the local ids stay in place, but the accept calls below still run.
                        if (node.oldid != 0 && node.id != 0)
                        {
                            this.Id = node.id;
                            this.NameId = node.nameid;
                            this.AccountName = node.accountname;
                            this.AccountType = node.accounttype;                            
                            // Each cast relies on every list class in this file implementing
                            // IPropertyCollection. The node arrays and the lists are paired by
                            // kind, for example node.numbers with PhoneNumbers.
                            UpdateContactProperty(node.groups, (IPropertyCollection)this.Groups);
                            UpdateContactProperty(node.numbers, (IPropertyCollection)this.PhoneNumbers);
                            UpdateContactProperty(node.emails, (IPropertyCollection)this.Emails);
                            UpdateContactProperty(node.ims, (IPropertyCollection)this.IMAddresses);
                            UpdateContactProperty(node.sip, (IPropertyCollection)this.Sips);
                            UpdateContactProperty(node.organizations, (IPropertyCollection)this.Organizations);
                            UpdateContactProperty(node.nicknames, (IPropertyCollection)this.NickNames);
                            UpdateContactProperty(node.websites, (IPropertyCollection)this.Websites);
                            UpdateContactProperty(node.notes, (IPropertyCollection)this.Notes);
                            UpdateContactProperty(node.addresses, (IPropertyCollection)this.Addresses);
                            UpdateContactProperty(node.dates, (IPropertyCollection)this.Dates);
                        }
                        break;
                    }
                }
                // The lists are accepted while the contact is still in its Add state, and the
                // contact is accepted last. SubItemChanged acts on a list's AcceptChanges action
                // only when the contact is UnChanged, so accepting the contact first could turn
                // those list events into SetModified.
                groups.AcceptChanges();
                emails.AcceptChanges();
                numbers.AcceptChanges();
                ims.AcceptChanges();
                sip.AcceptChanges();
                addresses.AcceptChanges();
                organizations.AcceptChanges();
                websites.AcceptChanges();
                nicknames.AcceptChanges();
                notes.AcceptChanges();
                dates.AcceptChanges();
                this.AcceptChanges();
            }
            else
            {
                // Rejecting follows the same order as accepting: the lists first, then the
                // contact. This keeps SubItemChanged from seeing an UnChanged contact while the
                // lists roll back.
                groups.RejectChanges();
                emails.RejectChanges();
                numbers.RejectChanges();
                ims.RejectChanges();
                sip.RejectChanges();
                addresses.RejectChanges();
                organizations.RejectChanges();
                websites.RejectChanges();
                nicknames.RejectChanges();
                notes.RejectChanges();
                dates.RejectChanges();
                RejectChanges();
            }
        }
      

        /// <summary>
        /// OnUpdateContact looks for the returned node whose id equals this contact's id, applies
        /// its icon and remaps the list ids. It then accepts all changes whenever the response
        /// state is a response. For any other state it neither accepts nor rejects, so the edits
        /// stay pending.
        /// </summary>
        private void OnUpdateContact(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                ContactResponse response = e.GetResponse<ContactResponse>();
                if (response.items != null)
                {
                    foreach (ContactResponse.ContactNode node in response.items)
                    {
                        if (node.id == this.Id)
                        {
                            // An empty or null icon leaves the picture as it is. The value "."
                            // stands for no picture and clears the record's picture to null. Any
                            // other text replaces the picture path.
                            if (!string.IsNullOrEmpty(node.icon))
                            {
                                if (node.icon == ".")
                                {
                                    node.icon = null;
                                }
                                this.Record.picture = node.icon;
                            }
                            // Property ids are remapped here for every list.
                            UpdateContactProperty(node.groups, (IPropertyCollection)this.Groups);
                            UpdateContactProperty(node.numbers, (IPropertyCollection)this.PhoneNumbers);
                            UpdateContactProperty(node.emails, (IPropertyCollection)this.Emails);
                            UpdateContactProperty(node.ims, (IPropertyCollection)this.IMAddresses);
                            UpdateContactProperty(node.sip, (IPropertyCollection)this.Sips);
                            UpdateContactProperty(node.organizations, (IPropertyCollection)this.Organizations);
                            UpdateContactProperty(node.nicknames, (IPropertyCollection)this.NickNames);
                            UpdateContactProperty(node.websites, (IPropertyCollection)this.Websites);
                            UpdateContactProperty(node.notes, (IPropertyCollection)this.Notes);
                            UpdateContactProperty(node.addresses, (IPropertyCollection)this.Addresses);
                            UpdateContactProperty(node.dates, (IPropertyCollection)this.Dates);
                            break;
                        }
                    }
                }
                groups.AcceptChanges();
                emails.AcceptChanges();
                numbers.AcceptChanges();
                ims.AcceptChanges();
                sip.AcceptChanges();
                addresses.AcceptChanges();
                organizations.AcceptChanges();
                websites.AcceptChanges();
                nicknames.AcceptChanges();
                notes.AcceptChanges();
                dates.AcceptChanges();
                this.AcceptChanges();
            }
        }

        /// <summary>
        /// UpdateContactProperty walks the returned sub-nodes. Each one with a nonzero oldid names
        /// a local id the device replaced, and the list's UpdateId moves the matching item to the
        /// new id. For example, oldid 812 with id 15 renames item 812 to 15. A null array, an oldid
        /// of 0 or an oldid not found in the list changes nothing.
        /// </summary>
        private void UpdateContactProperty(DataSubNode[] props, IPropertyCollection propList)
        {
            if (props != null)
            {
                foreach (var prop in props)
                {
                    if (prop.oldid != 0)
                    {
                        propList.UpdateId(prop.oldid, prop.id);
                    }
                }
            }
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Serialize writes the contact as a new child of Node. A Modified contact writes its
        /// current node together with a node built from OriginalRecord. A Delete writes the current
        /// record's node. Any other state writes ToNode(), which builds from the same current
        /// record.
        /// </summary>
        public void Serialize(XmlElement Node)
        {
            SimpleXmlSerializer simpleXml = new SimpleXmlSerializer();
            if (this.ItemState == DataItemState.Modified)
            {
                // Both nodes are built under the same ItemState from the same lists, so their list
                // arrays come from the same GetSubChanges results. Only the record fields differ.
                ContactResponse.ContactNode oldNode = this.ToNode(this.OriginalRecord);
                ContactResponse.ContactNode newNode = this.ToNode(this.Record);
                // The comparison uses the base64 strings. If the picture bytes changed, the old
                // node's icon is cleared before the two nodes are handed to the serializer. If
                // neither record has bytes, both strings are null and the icon is left alone.
                if (newNode.icondata != oldNode.icondata)
                {
                    oldNode.icon = null;
                }
                simpleXml.SerializeToNewChild(Node, typeof(ContactResponse.ContactNode), newNode, oldNode);
            }
            else if (this.ItemState == DataItemState.Delete)
            {
                ContactResponse.ContactNode node = this.ToNode(this.Record);
                XmlElement element = simpleXml.SerializeToNewChild(Node, node);
            }
            else
            {
                XmlElement element = simpleXml.SerializeToNewChild(Node, this.ToNode());
            }
        }
        #endregion

        public ContactResponse.ContactNode ToNode()
        {
            return ToNode(this.Record);
        }

        /// <summary>
        /// This overload combines the given record with the contact's current lists. For each list,
        /// only the items that GetSubChanges returns for the contact's state are converted, and
        /// each item uses its own ItemState, so one node can carry per-item add, update and remove
        /// markers. A list with no qualifying items leaves its node array null rather than empty.
        /// </summary>
        public ContactResponse.ContactNode ToNode(ContactRecord record)
        {
            DataItemState state = this.ItemState;
            ContactResponse.ContactNode node = record.ToNode(state);
            if (this.groups != null)
            {
                List<ContactResponse.GroupItem> groups = new List<ContactResponse.GroupItem>();
                foreach (var group in this.groups.GetSubChanges(state))
                {
                    groups.Add(group.Record.ToNode(group.ItemState));
                }
                if (groups.Count > 0)
                {
                    node.groups = groups.ToArray();
                }
            }
            if (this.numbers != null)
            {
                List<ContactResponse.TextItem> numbers = new List<ContactResponse.TextItem>();
                foreach (var number in this.numbers.GetSubChanges(state))
                {
                    numbers.Add(number.Record.ToNode(number.ItemState));
                    // Building the outgoing node registers label names with the manager, just as
                    // loading does. A label first used locally therefore reaches the label table
                    // the first time the contact is serialized.
                    var label = owner.Labels.CheckAdd(number.Name, PropertyLabelType.Phone);
                }
                if (numbers.Count > 0)
                {
                    node.numbers = numbers.ToArray();
                }
            }
            if (this.emails != null)
            {
                List<ContactResponse.TextItem> emails = new List<ContactResponse.TextItem>();
                foreach (var email in this.emails.GetSubChanges(state))
                {
                    emails.Add(email.Record.ToNode(email.ItemState));
                    var label = owner.Labels.CheckAdd(email.Name, PropertyLabelType.Email);
                }
                if (emails.Count > 0)
                {
                    node.emails = emails.ToArray();
                }
            }
            if (this.ims != null)
            {
                List<ContactResponse.TextItem> ims = new List<ContactResponse.TextItem>();
                foreach (var im in this.ims.GetSubChanges(state))
                {
                    ims.Add(im.Record.ToNode(im.ItemState));
                    var label = owner.Labels.CheckAdd(im.Name, PropertyLabelType.IM);
                }
                if (ims.Count > 0)
                {
                    node.ims = ims.ToArray();
                }
            }
            if (this.addresses != null)
            {
                List<ContactResponse.AddressItem> addresses = new List<ContactResponse.AddressItem>();
                foreach (var address in this.addresses.GetSubChanges(state))
                {
                    addresses.Add(address.Record.ToNode(address.ItemState));
                    var label = owner.Labels.CheckAdd(address.Name, PropertyLabelType.Address);
                }
                if (addresses.Count > 0)
                {
                    node.addresses = addresses.ToArray();
                }
            }
            if (this.organizations != null)
            {
                List<ContactResponse.OrganizationItem> orgs = new List<ContactResponse.OrganizationItem>();
                foreach (var org in this.organizations.GetSubChanges(state))
                {
                    orgs.Add(org.Record.ToNode(org.ItemState));
                    var label = owner.Labels.CheckAdd(org.Name, PropertyLabelType.Organization);
                }
                if (orgs.Count > 0)
                {
                    node.organizations = orgs.ToArray();
                }
            }
            if (this.websites != null)
            {
                List<ContactResponse.NamelessItem> websites = new List<ContactResponse.NamelessItem>();
                foreach (var website in this.websites.GetSubChanges(state))
                {
                    // Websites use ToNode2, which sends only the id, the value and the Add or
                    // Remove marker. The name is not carried.
                    websites.Add(website.Record.ToNode2(website.ItemState));
                }
                if (websites.Count > 0)
                {
                    node.websites = websites.ToArray();
                }
            }
            if (this.nicknames != null)
            {
                List<ContactResponse.NamelessItem> nicknames = new List<ContactResponse.NamelessItem>();
                foreach (var nickname in this.nicknames.GetSubChanges(state))
                {
                    // Nicknames and notes go through StringRecord.ToNode, which never sets a name
                    // field.
                    nicknames.Add(nickname.Record.ToNode(nickname.ItemState));
                }
                if (nicknames.Count > 0)
                {
                    node.nicknames = nicknames.ToArray();
                }
            }
            if (this.notes != null)
            {
                List<ContactResponse.NamelessItem> notes = new List<ContactResponse.NamelessItem>();
                foreach (var note in this.notes.GetSubChanges(state))
                {
                    notes.Add(note.Record.ToNode(note.ItemState));
                }
                if (notes.Count > 0)
                {
                    node.notes = notes.ToArray();
                }
            }
            if (this.dates != null)
            {
                List<ContactResponse.TextItem> dates = new List<ContactResponse.TextItem>();
                foreach (var date in this.dates.GetSubChanges(state))
                {
                    dates.Add(date.Record.ToNode(date.ItemState));
                    var label = owner.Labels.CheckAdd(date.Name, PropertyLabelType.SpecialDate);
                }
                if (dates.Count > 0)
                {
                    node.dates = dates.ToArray();
                }
            }
            if (this.sip != null)
            {
                List<ContactResponse.TextItem> sip = new List<ContactResponse.TextItem>();
                foreach (var s in this.sip.GetSubChanges(state))
                {
                    sip.Add(s.Record.ToNode(s.ItemState));
                    var label = owner.Labels.CheckAdd(s.Name, PropertyLabelType.Sip);
                }
                if (sip.Count > 0)
                {
                    node.sip = sip.ToArray();
                }
            }
            return node;
        }
#region IContact Members

        public ContactManager Owner
        {
            get
            {
                return this.owner;
            }
        }
        /// <summary>
        /// OnAddContact uses this setter to install the device-assigned id. Like the other setters
        /// in this region, it writes only the current Record and leaves ItemState and
        /// OriginalRecord untouched.
        /// </summary>
        public int Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }
        /// <summary>
        /// Setting the account fields does not change ItemState. An edit made through these setters
        /// on an UnChanged contact goes out only after something else marks the contact modified.
        /// </summary>
        public string AccountName
        {
            get
            {
                return this.Record.accountname;
            }
            set
            {
                this.Record.accountname = value;
            }
        }

        public string AccountType
        {
            get
            {
                return this.Record.accounttype;
            }
            set
            {
                this.Record.accounttype = value;
            }
        }

        public int NameId
        {
            get
            {
                return this.Record.nameid;
            }
            set
            {
                this.Record.nameid = value;
            }
        }

        public string GivenName
        {
            get
            {
                return this.Record.name.First;
            }
            set
            {
                this.Record.name.First = value;
            }
        }
        public string MiddleName
        {
            get
            {
                return this.Record.name.Middle;
            }
            set
            {
                this.Record.name.Middle = value;
            }
        }
        public string FamilyName
        {
            get
            {
                return this.Record.name.Last;
            }
            set
            {
                this.Record.name.Last = value;
            }
        }
        /// <summary>
        /// FullName goes through name.Full, while FromNode and ToNode use name.FullInternal.
        /// Whatever links the two is defined in ContactName.
        /// </summary>
        public string FullName
        {
            get
            {
                return this.Record.name.Full;
            }
            set
            {
                this.Record.name.Full = value;
            }
        }

        /// <summary>
        /// FormalName stays local, because ContactRecord.ToNode does not copy formalName into the
        /// node.
        /// </summary>
        public string FormalName
        {
            get
            {
                return this.Record.formalName;
            }
            set
            {
                this.Record.formalName = value;
            }
        }

        public string Picture
        {
            get
            {
                return this.Record.picture;
            }
            set
            {
                this.Record.picture = value;
            }
        }
        /// <summary>
        /// Bytes set here are base64-encoded into icondata when the record is converted to a node
        /// for an Add or a Modified contact.
        /// </summary>
        public byte[] PictureData
        {
            get
            {
                return this.Record.pictureData;
            }
            set
            {
                this.Record.pictureData = value;
            }
        }

        public string RingTone
        {
            get
            {
                return this.Record.ringTone;
            }
            set
            {
                this.Record.ringTone = value;
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return this.Record.createTime;
            }
            set
            {
                this.Record.createTime = value;
            }
        }
        public DateTime ModifiedTime
        {
            get
            {
                return this.Record.modifyTime;
            }
            set
            {
                this.Record.modifyTime = value;
            }
        }

        public string Prefix
        {
            get
            {
                return this.Record.prefix;
            }
            set
            {
                this.Record.prefix = value;
            }
        }
        public string Suffix
        {
            get
            {
                return this.Record.suffix;
            }
            set
            {
                this.Record.suffix = value;
            }
        }

        public string GivenPronunciation
        {
            get
            {
                return this.Record.givenPronunciation;
            }
            set
            {
                this.Record.givenPronunciation = value;
            }
        }
        public string FamilyPronunciation
        {
            get
            {
                return this.Record.familyPronunciation;
            }
            set
            {
                this.Record.familyPronunciation = value;
            }
        }
        public string MiddlePronunciation
        {
            get
            {
                return this.Record.middlePronunciation;
            }
            set
            {
                this.Record.middlePronunciation = value;
            }
        }


        /// <summary>
        /// Favorited is sent as the node's stared flag, with 1 for true and 0 for false.
        /// </summary>
        public bool Favorited
        {
            get
            {
                return this.Record.favorited;
            }
            set
            {
                this.Record.favorited= value;
            }
        }

        /// <summary>
        /// The getters return the live list instances typed as interfaces. Edits made through them
        /// raise ItemChanged on the same objects that HookSubChanged subscribed to.
        /// </summary>
        public IContactGroupPropertyList Groups
        {
            get
            {
                return this.groups;
            }
        }
        public IContactNormalPropertyList Emails
        {
            get
            {
                return this.emails;
            }
        }
        public IContactNormalPropertyList PhoneNumbers
        {
            get
            {
                return this.numbers;
            }
        }
        public IContactIMPropertyList IMAddresses
        {
            get
            {
                return this.ims;
            }
        }
        public IContactAddressPropertyList Addresses
        {
            get
            {
                return this.addresses;
            }
        }
        public IContactOrganizationPropertyList Organizations
        {
            get
            {
                return this.organizations;
            }
        }
        public IContactNormalPropertyList Websites
        {
            get
            {
                return this.websites;
            }
        }
        public IContactStringPropertyList NickNames
        {
            get
            {
                return this.nicknames;
            }
        }
        public IContactStringPropertyList Notes
        {
            get
            {
                return this.notes;
            }
        }
        public IContactDatePropertyList Dates
        {
            get
            {
                return this.dates;
            }
        }
        public IContactNormalPropertyList Sips
        {
            get
            {
                return this.sip;
            }
        }
        #endregion

        #region ContactProperty Sub Item Lists
        /// <summary>
        /// PropertyList is the base for every list in this file. T is the concrete item that Add()
        /// creates and TI is the interface handed to callers. owner is set only by the constructors
        /// that take it, and among the list classes here only GroupPropertyList passes one.
        /// </summary>
        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : class, IDataItem, TI, new()
            where TI : class, IContactProperty
        {
            protected Contact owner;
            public PropertyList()
            {
            }
            public PropertyList(Contact owner)
            {
                this.owner = owner;
            }
            public PropertyList(IEnumerable<TI> collection)
                : base(collection)
            {
            }
            public PropertyList(Contact owner, IEnumerable<TI> collection)
                : this(collection)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Add() creates an item with its parameterless constructor and appends it. The
            /// property record constructors in this file draw the new item's local id from
            /// NewLocalId.
            /// </summary>
            new public virtual T Add()
            {
                T item = new T();
                this.Add(item);
                return item;
            }

            /// <summary>
            /// The explicit interface members forward to the class's own Add, Find and
            /// RejectChanges, so callers holding the interface reach the same list state.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return Find(id);
            }

            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }
        }

        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
            where T : class, TI, new()
            where TI : class, INamedProperty
        {
            public NamedPropertyList()
            {
            }
            public NamedPropertyList(IEnumerable<TI> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// FindByName scans in list order and compares names with ordinal string equality. It
            /// returns the first match, or null if there is none. Because label ids are stored as
            /// text, FindByName("7") finds an item added with Add(7).
            /// </summary>
            public TI FindByName(string name)
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// The item is in the list before its name is set, so the name change happens on an
            /// item the list already holds.
            /// </summary>
            public TI Add(string name)
            {
                TI item = Add();                
                item.Name = name;
                return item;
            }
            /// <summary>
            /// A label id becomes its decimal text. Add(7) gives an item named "7", and a negative
            /// id such as -2 gives "-2".
            /// </summary>
            public TI Add(int labelId)
            {
                return Add(labelId.ToString());
            }

            TI INamedPropertyList<TI>.Add(string name)
            {
                return Add(name);
            }

            TI INamedPropertyList<TI>.Add(int labelId)
            {
                return Add(labelId);
            }
        }

        internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
            where T : class, TI, new()
            where TI : class, IContactNormalProperty
        {
            public NormalPropertyList()
            {
            }
            public NormalPropertyList(IEnumerable<TI> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Add(name, value) creates the item through Add(name) and then sets Value, so the item
            /// is appended before either field is assigned.
            /// </summary>
            public TI Add(string name, string value)
            {
                TI item = Add(name);
                item.Value = value;
                return item;
            }

            public TI Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }

        }

        /// <summary>
        /// GroupPropertyList links the contact to groups. It keeps its owner so that items made
        /// through Add(int) can resolve their group names.
        /// </summary>
        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList, IPropertyCollection
        {
            public GroupPropertyList(Contact owner)
                : base(owner)
            {
            }
            public GroupPropertyList(Contact owner, IEnumerable<IContactGroupProperty> collection)
                : base(owner, collection)
            {
            }
            /// <summary>
            /// The new GroupProperty gets this list's owner and the target group id. Its own Id is
            /// a fresh local id until the device returns a real one.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                IContactGroupProperty item = new GroupProperty(this.owner, groupid);
                this.Add((GroupProperty)item);
                return item;
            }

            /// <summary>
            /// Contains matches on GroupId, the group's identity, not on the property's own Id. It
            /// returns false for an empty list.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (GroupProperty item in this)
                {
                    if (item.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }

            #region IPropertyCollection Members

            /// <summary>
            /// Find locates the item by its current Id. If no item has the old id, the call does
            /// nothing. The other list classes implement UpdateId the same way.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                GroupProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
            #endregion
        }

        /// <summary>
        /// This non-generic list backs emails, numbers, sip and websites. Its explicit members let
        /// callers holding IContactNormalPropertyList add name and value pairs.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList<IContactNormalProperty>, IContactNormalPropertyList, IPropertyCollection
        {
            public NormalPropertyList()
            {
            }
            public NormalPropertyList(IEnumerable<IContactNormalProperty> collection)
                : base(collection)
            {
            }

            #region IPropertyCollection Members

            public void UpdateId(int oldid, int newid)
            {
                NormalProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion

            #region IContactNormalPropertyList<IContactNormalProperty> Members

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }

            #endregion
        }

        /// <summary>
        /// IMPropertyList holds IMProperty items. Add(name, value) here fills the record's name,
        /// while the provider stays null until it is set or loaded.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<IMProperty, IContactIMProperty>, IContactIMPropertyList, IPropertyCollection
        {
            public IMPropertyList()
            {
            }
            public IMPropertyList(IEnumerable<IContactIMProperty> collection)
                : base(collection)
            {
            }

            #region IPropertyCollection Members

            public void UpdateId(int oldid, int newid)
            {
                IMProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion

            #region IContactNormalPropertyList<IContactIMProperty> Members

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }

            #endregion
        }
        
        /// <summary>
        /// AddressPropertyList has no name-and-value Add. Callers use Add(name) or Add() and then
        /// set the address fields on the returned item.
        /// </summary>
        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList, IPropertyCollection
        {
            public AddressPropertyList()
            {
            }
            public AddressPropertyList(IEnumerable<IAddressProperty> collection)
                : base(collection)
            {
            }

            #region IPropertyCollection Members

            public void UpdateId(int oldid, int newid)
            {
                AddressProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion
        }

        /// <summary>
        /// StringPropertyList backs nicknames and notes. Its items have only an id and a value,
        /// with no name.
        /// </summary>
        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList, IPropertyCollection
        {
            public StringPropertyList()
            {
            }
            public StringPropertyList(IEnumerable<IContactStringProperty> collection)
                : base(collection)
            {
            }
            /// <summary>
            /// This Add(value) builds the item directly instead of going through Add(), but the
            /// StringRecord constructor still draws a local id from NewLocalId.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                StringProperty item = new StringProperty(value);
                base.Add(item);
                return item;
            }
            #region IPropertyCollection Members

            public void UpdateId(int oldid, int newid)
            {
                StringProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion
        }

        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList, IPropertyCollection
        {
            public OrganizationPropertyList()
            {
            }
            public OrganizationPropertyList(IEnumerable<IOrganizationProperty> collection)
                : base(collection)
            {
            }
            /// <summary>
            /// This Add builds the item from name, company and title. Department, job and the other
            /// organization fields start null.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title)
            {                
                OrganizationProperty item = new OrganizationProperty(name, company, title);
                base.Add(item);
                return item;
            }

            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }
            #region IPropertyCollection Members

            public void UpdateId(int oldid, int newid)
            {
                OrganizationProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion
        }

        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList, IPropertyCollection
        {
            public DatePropertyList()
            {
            }

            public DatePropertyList(IEnumerable<IContactDateProperty> collection)
                : base(collection)
            {
            }
            /// <summary>
            /// This Add builds the item with its value already set. The DateRecord primary flag
            /// starts false.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime value)
            {
                IContactDateProperty iitem = new DateProperty(name, value);
                base.Add((DateProperty)iitem);
                return iitem;
            }

            public IContactDateProperty Add(int labelId, DateTime value)
            {
                return Add(labelId.ToString(), value);
            }
            #region IPropertyCollection Members

            public void UpdateId(int oldid, int newid)
            {
                DateProperty item = this.Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion
        }
        #endregion

        #region GroupProerty 
        /// <summary>
        /// GroupProperty records the contact's membership in one group. Its record holds the
        /// membership's own id and the target group id. Name is looked up through the contact's
        /// manager on every read, so renaming a group is reflected without touching this item.
        /// </summary>
        internal class GroupProperty : DataItem<GroupProperty.GroupRecord>, IContactGroupProperty
        {
            private Contact owner;
            public GroupProperty()
            {
            }
            internal GroupProperty(Contact owner, int groupid)
            {
                this.owner = owner;
                this.Record.groupid = groupid;
            }
            internal GroupProperty(Contact owner, ContactResponse.GroupItem node)
            {
                this.owner = owner;
                this.Record.FromNode(node);
            }

            #region ICloneable Members

            /// <summary>
            /// MemberwiseClone copies the owner reference, so the copy resolves names through the
            /// same contact. The record is cloned separately, so the copy does not share the
            /// original's record object.
            /// </summary>
            public virtual object Clone()
            {
                GroupProperty group = (GroupProperty)base.MemberwiseClone();
                group.Record = (GroupRecord)this.Record.Clone();
                return group;
            }

            #endregion

            #region IContactGroupProperty Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }
            public int GroupId
            {
                get
                {
                    return this.Record.groupid;
                }
                set
                {
                    this.Record.groupid = value;
                }
            }

            /// <summary>
            /// Name returns an empty string when the item has no owner, which is true of items made
            /// by the parameterless constructor, including PropertyList.Add(). It also returns an
            /// empty string when the manager has no group with this GroupId.
            /// </summary>
            public string Name
            {
                get
                {
                    if (this.owner == null)
                    {
                        return string.Empty;
                    }
                    var group = this.owner.Owner.Groups.Find(this.GroupId);
                    return group == null ? string.Empty : group.Name;
                }
            }
            #endregion
            public class GroupRecord : DataRecord
            {
                public int id;
                public int groupid;
                public GroupRecord()
                {
                    this.id = NewLocalId();
                }

                public void FromNode(ContactResponse.GroupItem node)
                {
                    this.id = node.id;
                    this.groupid = node.groupid;
                }


                /// <summary>
                /// Add sets the Add marker and falls through to fill the group id. Delete sets the
                /// Remove marker and sends only the id. Any other state, including UnChanged, gives
                /// a node with just the id and the default state. The other property records below
                /// follow the same pattern.
                /// </summary>
                public ContactResponse.GroupItem ToNode(DataItemState state)
                {
                    ContactResponse.GroupItem node = new ContactResponse.GroupItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            // goto case reuses the Modified body, so an added item carries both
                            // the Add marker and its data.
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.id = this.id;
                            node.groupid = this.groupid;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        #region NormalProperty
        /// <summary>
        /// NormalProperty is the item type for emails, phone numbers, sip addresses and websites: a
        /// name or label, a value and an integer primary flag.
        /// </summary>
        internal class NormalProperty : DataItem<NormalProperty.NormalRecord>, IContactNormalProperty, INamedProperty, IContactProperty
        {
            public NormalProperty()
            {
            }
            public NormalProperty(ContactResponse.TextItem node)
            {
                this.Record.FromNode(node);
            }
            /// <summary>
            /// This constructor is used for website nodes, which have no name, so name stays null
            /// and primary stays 0.
            /// </summary>
            public NormalProperty(ContactResponse.NamelessItem node)
            {
                this.Record.id = node.id;
                this.Record.value = node.value;
            }
            public NormalProperty(string name, string value)
            {
                this.Record.name = name;
                this.Record.value = value;
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                NormalProperty item = (NormalProperty)base.MemberwiseClone();
                item.Record = (NormalRecord)this.Record.Clone();
                return item;
            }

            #endregion

            #region IContactNormalProperty Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }

            public string Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }
            public int Primary
            {
                get
                {
                    return this.Record.primary;
                }
                set
                {
                    this.Record.primary = value;
                }
            }
            #endregion
            /// <summary>
            /// NormalRecord is the stored form of a NormalProperty. Its id starts as a local random
            /// value and is replaced by the device id through UpdateId or FromNode.
            /// </summary>
            public class NormalRecord : DataRecord
            {
                public int id;
                public string name;
                public string value;
                public int primary;

                public NormalRecord()
                {
                    this.id = NewLocalId();
                }

                public void FromNode(ContactResponse.TextItem node)
                {
                    this.id = node.id;
                    this.name = node.name;
                    this.value = node.value;
                    this.primary = node.primary;
                }

                public ContactResponse.TextItem ToNode(DataItemState state)
                {
                    ContactResponse.TextItem node = new ContactResponse.TextItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.name = this.name;
                            node.value = this.value;
                            node.primary = this.primary;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }

                /// <summary>
                /// ToNode2 is the nameless form used for websites. It keeps only the id, the value
                /// and the Add or Remove marker, and drops name and primary.
                /// </summary>
                public ContactResponse.NamelessItem ToNode2(DataItemState state)
                {
                    ContactResponse.NamelessItem node = new ContactResponse.NamelessItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.value = this.value;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        #region IMProperty
        /// <summary>
        /// IMProperty matches NormalProperty but adds ServiceProvider, which is kept in its own
        /// record type with a provider field.
        /// </summary>
        internal class IMProperty : DataItem<IMProperty.NormalRecord>, IContactIMProperty
        {
            public IMProperty()
            {
            }
            public IMProperty(ContactResponse.TextItem node)
            {
                this.Record.FromNode(node);
            }
            public IMProperty(ContactResponse.NamelessItem node)
            {
                this.Record.id = node.id;
                this.Record.value = node.value;
            }
            public IMProperty(string name, string value)
            {
                this.Record.name = name;
                this.Record.value = value;
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                IMProperty item = (IMProperty)base.MemberwiseClone();
                item.Record = (NormalRecord)this.Record.Clone();
                return item;
            }

            #endregion

            #region IContactIMProperty Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }
            public string ServiceProvider
            {
                get
                {
                    return this.Record.provider;
                }
                set
                {
                    this.Record.provider = value;
                }
            }
            public string Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }
            public int Primary
            {
                get
                {
                    return this.Record.primary;
                }
                set
                {
                    this.Record.primary = value;
                }
            }
            #endregion
            public class NormalRecord : DataRecord
            {
                public int id;
                public string name;
                public string provider;
                public string value;
                public int primary;
                public NormalRecord()
                {
                    this.id = NewLocalId();
                }

                public void FromNode(ContactResponse.TextItem node)
                {
                    this.id = node.id;
                    this.name = node.name;
                    // The provider is loaded from the node's name as well, so right after loading
                    // Name and ServiceProvider hold the same text.
                    this.provider = node.name;
                    this.value = node.value;
                    this.primary = node.primary;
                }


                public ContactResponse.TextItem ToNode(DataItemState state)
                {
                    ContactResponse.TextItem node = new ContactResponse.TextItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.name = this.name;
                            // When the name is null or empty, the provider is sent in its place.
                            // For example, a null name with provider "jabber" sends node.name
                            // "jabber". When both are empty, the empty or null name is sent.
                            if (String.IsNullOrEmpty(node.name))
                            {
                                node.name = this.provider;
                            }
                            node.value = this.value;
                            node.primary = this.primary;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }

                public ContactResponse.NamelessItem ToNode2(DataItemState state)
                {
                    ContactResponse.NamelessItem node = new ContactResponse.NamelessItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.value = this.value;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        #region String Record
        /// <summary>
        /// StringProperty is a bare value with an id, used for nicknames and notes.
        /// </summary>
        internal class StringProperty : DataItem<StringProperty.StringRecord>, IContactStringProperty
        {
            public StringProperty()
            {
            }
            public StringProperty(string value)
            {
                Record.value = value;
            }
            public StringProperty(ContactResponse.NamelessItem node)
            {
                Record.FromNode(node);
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                StringProperty item = (StringProperty)MemberwiseClone();
                item.Record = (StringRecord)Record.Clone();
                return item;
            }

            #endregion

            #region IContactStringProperty Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }
            public string Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }
            #endregion
            public class StringRecord : DataRecord
            {
                public int id;
                public string value;

                public StringRecord()
                {
                    this.id = NewLocalId();
                }

                public void FromNode(ContactResponse.NamelessItem node)
                {
                    this.id = node.id;
                    this.value = node.value;
                }

                /// <summary>
                /// Add sets its marker and the value directly instead of falling through. It ends
                /// up with the same fields as Modified plus the Add marker.
                /// </summary>
                public ContactResponse.NamelessItem ToNode(DataItemState state)
                {
                    ContactResponse.NamelessItem node = new ContactResponse.NamelessItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            node.value = this.value;
                            break;
                        case DataItemState.Modified:
                            node.value = this.value;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        #region AddressProperty
        /// <summary>
        /// AddressProperty is a labelled postal address. Its fields map one to one onto
        /// AddressItem, except that extendedData travels as the node's neighborhood.
        /// </summary>
        internal class AddressProperty : DataItem<AddressProperty.AddressRecord>, IAddressProperty, INamedProperty, IContactProperty
        {
            public AddressProperty()
            {
            }

            public AddressProperty(string name)
            {
                this.Record.name = name;
            }
            public AddressProperty(ContactResponse.AddressItem node)
            {
                this.Record.FromNode(node);
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                AddressProperty item = (AddressProperty)base.MemberwiseClone();
                item.Record = (AddressRecord)this.Record.Clone();
                return item;
            }

            #endregion

            #region IAddressProperty Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }

            public string Address
            {
                get
                {
                    return this.Record.address;
                }
                set
                {
                    this.Record.address = value;
                }
            }
            public string Country
            {
                get
                {
                    return this.Record.country;
                }
                set
                {
                    this.Record.country = value;
                }
            }

            public string Province
            {
                get
                {
                    return this.Record.province;
                }
                set
                {
                    this.Record.province = value;
                }
            }

            public string City
            {
                get
                {
                    return this.Record.city;
                }
                set
                {
                    this.Record.city = value;
                }
            }
            public string Street
            {
                get
                {
                    return this.Record.street;
                }
                set
                {
                    this.Record.street = value;
                }
            }
            public string PostalCode
            {
                get
                {
                    return this.Record.postcode;
                }
                set
                {
                    this.Record.postcode = value;
                }
            }
            public string POBox
            {
                get
                {
                    return this.Record.pobox;
                }
                set
                {
                    this.Record.pobox = value;
                }
            }
            public string ExtendedData
            {
                get
                {
                    return this.Record.extendedData;
                }
                set
                {
                    this.Record.extendedData = value;
                }
            }
            #endregion
            public class AddressRecord : DataRecord
            {
                public int id;
                public string name;
                public string address;
                public string country;
                public string province;
                public string city;
                public string street;
                public string postcode;
                public string pobox;
                public string extendedData;

                public AddressRecord()
                {
                    this.id = NewLocalId();
                }

                public void FromNode(ContactResponse.AddressItem node)
                {
                    id = node.id;
                    name = node.name;
                    address = node.address;
                    country = node.country;
                    province = node.province;
                    city = node.city;
                    street = node.street;
                    postcode = node.postcode;
                    pobox = node.pobox;
                    // The node's neighborhood is stored under extendedData and exposed as
                    // ExtendedData. ToNode writes it back to neighborhood.
                    extendedData = node.neighborhood;
                }

                public ContactResponse.AddressItem ToNode(DataItemState state)
                {
                    ContactResponse.AddressItem node = new ContactResponse.AddressItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.name = this.name;
                            node.address = this.address;
                            node.country = this.country;
                            node.province = this.province;
                            node.city = this.city;
                            node.street = this.street;
                            node.postcode = this.postcode;
                            node.pobox = this.pobox;
                            node.neighborhood = this.extendedData;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        #region OrganizationProperty
        /// <summary>
        /// OrganizationProperty is a labelled organization entry. job travels as the node's
        /// jobdescription and pronunciation as phoneticname.
        /// </summary>
        internal class OrganizationProperty : DataItem<OrganizationProperty.OrganizationRecord>, IOrganizationProperty
        {
            public OrganizationProperty()
            {                
            }
            public OrganizationProperty(string name, string company, string title)
            {
                this.Record.name = name;
                this.Record.company = company;
                this.Record.title = title;
            }

            public OrganizationProperty(ContactResponse.OrganizationItem node)
            {
                this.Record.FromNode(node);
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                OrganizationProperty item = (OrganizationProperty)base.MemberwiseClone();
                item.Record = (OrganizationRecord)this.Record.Clone();
                return item;
            }

            #endregion

            #region IOrganizationProperty Members

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }
            public string Department
            {
                get
                {
                    return this.Record.department;
                }
                set
                {
                    this.Record.department = value;
                }
            }
            public string Company
            {
                get
                {
                    return this.Record.company;
                }
                set
                {
                    this.Record.company = value;
                }
            }

            public string Job
            {
                get
                {
                    return this.Record.job;
                }
                set
                {
                    this.Record.job = value;
                }
            }

            public string Title
            {
                get
                {
                    return this.Record.title;
                }
                set
                {
                    this.Record.title = value;
                }
            }
            public string Symbol
            {
                get
                {
                    return this.Record.symbol;
                }
                set
                {
                    this.Record.symbol = value;
                }
            }

            public string CompanyPronunciation
            {
                get
                {
                    return this.Record.pronunciation;
                }
                set
                {
                    this.Record.pronunciation = value;
                }
            }
            public string OfficeLocation
            {
                get
                {
                    return this.Record.officelocation;
                }
                set
                {
                    this.Record.officelocation = value;
                }
            }
            #endregion

            /// <summary>
            /// OrganizationRecord holds every organization field the node carries. Its id starts as
            /// a local random value until the device assigns one.
            /// </summary>
            public class OrganizationRecord : DataRecord
            {
                public int id;
                public string name;
                public string company;
                public string department;
                public string job;
                public string title;
                public string symbol;
                public string pronunciation;
                public string officelocation;
                public OrganizationRecord()
                {
                    this.id = NewLocalId();
                }

                public void FromNode(ContactResponse.OrganizationItem node)
                {
                    this.id = node.id;
                    this.name = node.name;
                    this.company = node.company;
                    this.department = node.department;
                    this.job = node.jobdescription;
                    this.title = node.title;
                    this.symbol = node.symbol;
                    this.pronunciation = node.phoneticname;
                    this.officelocation = node.officelocation;
                }

                public ContactResponse.OrganizationItem ToNode(DataItemState state)
                {
                    ContactResponse.OrganizationItem node = new ContactResponse.OrganizationItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.name = name;
                            node.company = company;
                            node.department = department;
                            node.jobdescription = job;
                            node.title = title;
                            node.symbol = symbol;
                            node.phoneticname = pronunciation;
                            node.officelocation = officelocation;
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        #region DateProperty
        /// <summary>
        /// DateProperty is a labelled date, such as a special date. Its value is kept as a DateTime
        /// and sent as yyyy-MM-dd text.
        /// </summary>
        internal class DateProperty : DataItem<DateProperty.DateRecord>, IContactDateProperty
        {
            public DateProperty()
            {            
            }
            public DateProperty(string name, DateTime value)
            {
                this.Record.name = name;
                this.Record.value = value;
            }
            public DateProperty(ContactResponse.TextItem node)
            {
                this.Record.FromNode(node);
            }
            #region ICloneable Members

            public virtual object Clone()
            {
                DateProperty item = (DateProperty)base.MemberwiseClone();
                item.Record = (DateRecord)this.Record.Clone();
                return item;
            }

            #endregion

            #region IContactDateProperty Members

            public DateTime Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }

            public int Id
            {
                get
                {
                    return this.Record.id;
                }
                set
                {
                    this.Record.id = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }
            #endregion

            public class DateRecord : DataRecord
            {
                public int id;
                public string name;
                public DateTime value;
                /// <summary>
                /// primary is read as nonzero means true and written as 1 or 0. DateProperty
                /// exposes no property for it, so it only round-trips what the device sent.
                /// </summary>
                public bool primary;
                public DateRecord()
                {
                    this.id = NewLocalId();
                }
                public void FromNode(ContactResponse.TextItem node)
                {
                    this.id = node.id;
                    this.name = node.name;
                    this.primary = node.primary != 0;
                    // The exact yyyy-MM-dd form is tried first. AssumeUniversal without
                    // AdjustToUniversal returns the parsed instant converted to local time, so the
                    // ToUniversalTime call below brings it back to midnight UTC of the parsed day.
                    if (!DateTime.TryParseExact(node.value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out value))
                    {
                        // The fallback accepts other invariant-culture formats. If this parse also
                        // fails, TryParse leaves value at DateTime.MinValue, and no error is
                        // raised.
                        DateTime.TryParse(node.value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out value);
                    }
                    this.value = this.value.ToUniversalTime();
                }

                public ContactResponse.TextItem ToNode(DataItemState state)
                {
                    ContactResponse.TextItem node = new ContactResponse.TextItem();
                    node.id = this.id;
                    switch (state)
                    {
                        case DataItemState.Add:
                            node.state = DataUpdateState.Add;
                            goto case DataItemState.Modified;
                        case DataItemState.Modified:
                            node.name = this.name;
                            node.primary = this.primary ? 1 : 0;
                            // The date is written back from the stored value in yyyy-MM-dd format.
                            // A value that came from FromNode is UTC midnight, so the same
                            // calendar day goes out that came in.
                            node.value = this.value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case DataItemState.Delete:
                            node.state = DataUpdateState.Remove;
                            break;
                    }
                    return node;
                }
            }
        }
        #endregion

        /// <summary>
        /// IPropertyCollection gives OnAddContact and OnUpdateContact one way to remap ids across
        /// all list types. Each list class in this file implements it, which is what makes their
        /// casts succeed.
        /// </summary>
        internal interface IPropertyCollection
        {
            void UpdateId(int oldid, int newid);
        }
    }
    #endregion
}
