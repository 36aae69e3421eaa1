/*
 * Entry point for call features on an Android device. It owns the CallItemList, listens for
 * incoming-call messages, and offers clear-all, prepare-save and hang-up requests over the device
 * session. Packets that match the calllog message path are parsed into CallInMsgBody and raised as
 * CallInNotification with the caller's number and name. Subscribers are added and removed with a
 * compare-and-swap loop, so the handler list can change from any thread without a lock.
 */
using System;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Xml;
namespace ZALRELIN.Device.Android {
    internal class CallManager : ICallManager, IMobilePrepareSaveSync {
        /// <summary>
        /// Fixed capability set returned by Capacitabilities.
        /// </summary>
        private const CallCapacitabilities capacitabilities = CallCapacitabilities.DeleteNormalProperty
                    | CallCapacitabilities.GetList | CallCapacitabilities.AddNormalProperty;

        private AndroidDevice device;
        private CallItemList list;

        public CallManager(AndroidDevice device) {
            this.device = device;
            list = new CallItemList(this);
            // The handler is registered in the constructor, so device.Session must already exist
            // when the manager is created.
            device.Session.PacketDispatcher.AddHandler("/msg/body[@ns='calllog']", OnCallIn);
        }

        internal void Reset() {
            list.Reset();
        }

        /// <summary>
        /// A null packet, or a body without an item, raises no event.
        /// </summary>
        private void OnCallIn(object sender, XmlElement packet) {
            if (packet == null)
                return;

            MsgResponsePacket responsePacket = new MsgResponsePacket(packet, typeof(CallInMsgBody));
            CallInMsgBody body = responsePacket.Body as CallInMsgBody;

            if (body != null && body.item != null) {
                string number = body.item.number;
                string name = body.item.name;
                OnCallInNotification(new CallInEventArgs(number, name));
            }
        }

        private void OnCallInNotification(CallInEventArgs e) {
            // Copying the delegate to a local first means an unsubscribe between the check and the
            // call cannot leave a null reference.
            CallInEventHandler h = callIn;
            if (h != null)
                h(this, e);
        }



        /// <summary>
        /// Sends one remove query for the whole call log. The local list changes only when
        /// OnClearAll sees the response.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState) {
            return Session.SendIQPacket(
                new IQPacket(IQPacketType.set, new MediaIQQuery("calllog", MediaAction.remove)),
                OnClearAll, completed, userState);
        }

        private void OnClearAll(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.response) {
                list.ListClear();
                list.SyncState = SyncState.Synchronized;
            } else {
                list.SyncState = SyncState.SyncExceptionError;
            }
        }




        /// <summary>
        /// Save needs no preparation. Load reloads only when the list is not already Synchronized.
        /// ClearAll empties the call log on the device. Any other purpose throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
            switch (purpose) {
                case PurposeOfPrepareSave.Save:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Load:
                    if (list.SyncState == SyncState.Synchronized)
                        return new DummyAsyncTask(true, completed, userState);
                    else
                        return list.Load(completed, userState);
                case PurposeOfPrepareSave.ClearAll:
                    return ClearAll(completed, userState);
            }

            throw new ArgumentOutOfRangeException("Purpose");
        }

        public Session Session {
            get {
                return device.Session;
            }
        }

        public ICallItemList CallLog {
            get {
                return list;
            }
        }

        public CallCapacitabilities Capacitabilities {
            get {
                return capacitabilities;
            }
        }

        /// <summary>
        /// Sends the hang-up with no response handler and a null user state.
        /// </summary>
        public IAsyncTask Hangup(SyncCompletedHandler completed) {
            return Session.SendIQPacket(IQPacketType.set,
                new CallQuery(MediaAction.hangup),
                completed, null);
        }

        private CallInEventHandler callIn;

        /// <summary>
        /// Each accessor reads the current delegate, combines it with value, and swaps the result
        /// in only if the field still holds what was read. If another thread changed it in between,
        /// the accessor retries.
        /// </summary>
        public event CallInEventHandler CallInNotification {
            add {
                CallInEventHandler h = callIn, t;
                do {
                    t = h;
                    h = System.Threading.Interlocked.CompareExchange<CallInEventHandler>(ref callIn, t + value, t);
                } while (h != t);
            }
            remove {
                CallInEventHandler h = callIn, t;
                do {
                    t = h;
                    h = System.Threading.Interlocked.CompareExchange<CallInEventHandler>(ref callIn, t - value, t);
                } while (h != t);
            }
        }

    }
}
