/*
 * Represents one call-log entry on an Android device and converts it to and from the CallLogNode
 * form exchanged with the device. CallRecord holds the fields. FromNode fills them from a device
 * node, and ToNode builds the node sent back; for a removal that node carries only the id.
 * GetSaveTask picks an add, remove or update query from ItemState and wraps it in an IQ set
 * packet, and Save starts that task on the owner's session. When an add succeeds, OnAddItem copies
 * the device's reply into the record, so the item takes the id the device returns.
 */
using System;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android {
    internal class CallItem : DataItem<CallItem.CallRecord>, ICallItem, IDataItem, IIntIdKeyDataItem, IMobileItemSync {

        /// <summary>
        /// Field store kept in the item's Record. The public properties of CallItem read straight
        /// from these fields.
        /// </summary>
        internal class CallRecord : DataRecord {
            public int id;
            public string number;
            public string name;
            public DateTime time;
            public TimeSpan duration;
            public CallType calltype;
            public int contactid;

            public CallRecord() { }

            /// <summary>
            /// Any node type other than outgoing, incoming or missed becomes CallType.unknown. The
            /// duration arrives in milliseconds, so a node duration of 65000 becomes 1 minute 5
            /// seconds. The time is converted from the device's UTC value by AndroidUtils.
            /// </summary>
            public void FromNode(CallLogNode node) {
                this.id = node.id;
                this.number = node.number;
                this.name = node.name;
                this.time = AndroidUtils.UTCToDateTime(node.time);
                this.duration = TimeSpan.FromMilliseconds(node.duration);
                switch (node.type) {
                    case CallLogType.Outgoing_Type:
                        this.calltype = CallType.outgoing;
                        break;
                    case CallLogType.Incoming_Type:
                        this.calltype = CallType.incoming;
                        break;
                    case CallLogType.MISSED_TYPE:
                        this.calltype = CallType.missed;
                        break;
                    default:
                        this.calltype = CallType.unknown;
                        break;
                }
                this.contactid = node.contactid;

            }

            /// <summary>
            /// Only the id is always set. The other fields are filled only for Added and Modified,
            /// so a Removed item, or one in any other state, produces a node that carries nothing
            /// but its id.
            /// </summary>
            public CallLogNode ToNode(DataItemState state) {
                CallLogNode node = new CallLogNode();
                node.id = this.id;

                switch (state) {
                    case DataItemState.Added:
                    case DataItemState.Modified:
                        node.number = this.number;
                        node.time = AndroidUtils.DateTimeToUTC(time);
                        // The cast to long drops any fraction of a millisecond.
                        node.duration = (long)(this.duration.TotalMilliseconds);
                        node.name = this.name;
                        // Both unknown and OutMissed are sent as Outgoing_Type, because the device
                        // side has no type for them. Any other CallType value maps to
                        // CallLogType.Unknown.
                        switch (this.calltype) {
                            case CallType.outgoing:
                            // Android has no unanswered outgoing type: an outgoing call of no duration.
                            case CallType.OutMissed:
                                node.type = CallLogType.Outgoing_Type;
                                break;
                            case CallType.unknown:
                                node.type = CallLogType.Outgoing_Type;
                                break;
                            case CallType.incoming:
                                node.type = CallLogType.Incoming_Type;
                                break;
                            case CallType.missed:
                                node.type = CallLogType.MISSED_TYPE;
                                break;
                            default:
                                node.type = CallLogType.Unknown;
                                break;
                        }
                        node.contactid = this.contactid;
                        break;
                }

                return node;
            }
        }

        /// <summary>
        /// Supplies the Session that Save starts its task on.
        /// </summary>
        private CallManager owner;

        public CallItem(CallManager owner) {
            this.owner = owner;

        }

        /// <summary>
        /// Builds an item from a node received from the device.
        /// </summary>
        public CallItem(CallManager owner, CallLogNode node) {
            this.owner = owner;
            this.Record.FromNode(node);
        }

        /// <summary>
        /// Builds a locally created call. The id is a random non-negative value until the device's
        /// reply to the add replaces it in OnAddItem. The name and contact id keep their defaults.
        /// </summary>
        public CallItem(CallManager owner, string number, DateTime time, TimeSpan duration, CallType calltype) {
            this.owner = owner;

            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;
            this.Record.id = new Random().Next();
        }

        #region IMobileItemSync 成员

        /// <summary>
        /// Returns null when GetSaveTask has nothing to send, and otherwise starts the task before
        /// returning it.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null) {
                IAsyncTask at = task.Start(owner.Session);
            }
            return task;
        }

        /// <summary>
        /// Returns null for any state other than Added, Removed and Modified. It also returns null
        /// for a Removed item whose removal is settled locally.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState) {
            switch (this.ItemState) {
                case DataItemState.Added:
                    return this.GetSaveTask(MediaAction.add, this.OnAddItem, completed, userState);
                case DataItemState.Removed:
                    // An id of 0 is taken to mean the entry was never stored on the device. The
                    // removal is accepted locally, the completed handler is told of success at
                    // once, and no packet is built.
                    if (this.Id == 0)
                    {
                        this.AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Success, 0, string.Empty, SyncItemAction.Removed));
                    }
                    else
                        return this.GetSaveTask(MediaAction.remove, null, completed, userState);
                    break;
                case DataItemState.Modified:
                    return this.GetSaveTask(MediaAction.update, null, completed, userState);
            }

            return null;
        }

        /// <summary>
        /// The node is built from the current ItemState, so this must run before the state is
        /// accepted. Otherwise a removal or update would go out with the wrong set of fields.
        /// </summary>
        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState) {
            IQPacket packet = new IQPacket(IQPacketType.set,
                new CalllogQuery(action, this.Record.ToNode(this.ItemState))
                );

            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }

        /// <summary>
        /// Runs only for an add. Each returned node with a nonzero id overwrites the whole record,
        /// so if several come back the last one wins. An error response leaves the record
        /// untouched.
        /// </summary>
        private void OnAddItem(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.response) {
                CallLogResponse res = e.GetResponse<CallLogResponse>();
                if (res.items != null) {
                    foreach (CallLogNode node in res.items) {
                        if (node.id != 0) {
                            this.Record.FromNode(node);
                        }
                    }
                }
            }
        }

        #endregion

        #region ICallItem 成员

        /// <summary>
        /// These read-only properties expose the record. Changes go through the constructors or
        /// FromNode.
        /// </summary>
        public int Id {
            get { return Record.id; }
        }

        public string Number {
            get { return Record.number; }
        }

        public DateTime Time {
            get { return Record.time; }
        }

        public TimeSpan Duration {
            get { return Record.duration; }
        }

        public CallType CallType {
            get { return Record.calltype; }
        }

        public int ContactId {
            get { return Record.contactid; }
        }

        public string ContactName {
            get { return Record.name; }
        }

        #endregion

    }
}
