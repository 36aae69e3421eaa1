/*
 * Tracks storage space on an Android device: internal memory, a primary card and an external card,
 * each held in a StorageSpaceInfo. Load requests storage info through the session. OnLoadStorage
 * then fills the entries, decides which card counts as primary, and moves the root used by every
 * directory property onto it. A pushed storageinfo message can change the cards' mount state and
 * raise MountedChanged. The blocking Load waits on the asynchronous one, and Reset makes the next
 * blocking call request again.
 */
using System;
using ZALRELIN.Device;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    internal class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        /// <summary>
        /// Root that IntallAPP_DeviceSDCardPath and every ANDROID_DIRECTORY_* property build on; it
        /// starts as /mnt/sdcard and becomes the primary card's root after a load that reports one.
        /// </summary>
        internal string ANDROID_DIRECTORY_MNT_HEAD = "/mnt/sdcard";

        AndroidDevice device;
        Session session;
        SyncState syncState;
        int syncVersion;
        /// <summary>
        /// memory and externalCard are reloaded in place, but card is replaced by a new object
        /// whenever a load finds a writable card path.
        /// </summary>
        StorageSpaceInfo memory, card, externalCard;
        /// <summary>
        /// Set only by OnLoadStorage; notifications compare against it but do not update it.
        /// </summary>
        StorageMountState mountedState;

        const string storageHandlerKey = "/msg/body[@ns='storageinfo']";

        public StorageSpaceInfos(AndroidDevice device)
        {
            this.device = device;
            memory = new StorageSpaceInfo();
            card = new StorageSpaceInfo();
            externalCard = new StorageSpaceInfo();
            session = device.Session;
            session.PacketDispatcher.AddHandler(storageHandlerKey, OnStorageSpacePacket);
        }

        /// <summary>
        /// Maps the pushed media state to a StorageMountState, keeping the loaded state for
        /// unlisted values. When the result differs from the loaded state, both cards take it and
        /// MountedChanged fires; a shared state is mapped but not applied.
        /// </summary>
        void OnStorageSpacePacket(object sender, XmlElement packet)
        {
            if (packet == null) {
                return;
            }
            MsgResponsePacket message = new MsgResponsePacket(packet, typeof(StorageInfoMsgBody));
            StorageInfoMsgBody body = message.Body as StorageInfoMsgBody;
            if (body != null) {
                StorageMountState mState = mountedState;
                switch (body.media.state) {
                    case MediaMountState.mounted: mState = StorageMountState.Mounted; break;
                    case MediaMountState.unmounted: mState = StorageMountState.Unmount; break;
                    case MediaMountState.shared: mState = StorageMountState.Shared; break;
                }
                if (mountedState != mState && body.media.state != MediaMountState.shared) {
                    if (card != null) {
                        card.MountState = mState;
                    }
                    if (externalCard != null) {
                        externalCard.MountState = mState;
                    }
                    OnMousetedChanged();
                }
            }
        }

        void OnMousetedChanged()
        {
            if (MountedChanged != null) {
                MountedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Marks the data stale so the next blocking Load requests again; values from the last load
        /// stay in place.
        /// </summary>
        internal void Reset()
        {
            syncState = SyncState.None;
            ++syncVersion;
        }

        #region IReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Stays Pending until OnLoadStorage records Succeed or Failed.
            syncState = SyncState.Pending;
            return OthersOperator.GetStorageInfo(session, OnLoadStorage, callback, userState);
        }

        public IAsyncTask WipeSdcard(SyncCompletedHandler callback, object userState)
        {
            // The response handler is empty, so the outcome reaches the caller through callback
            // and the returned task.
            var task = OthersOperator.WipeSdcard(session, (s, e) => { }, callback, userState);
            return task;
        }

        public IAsyncTask CancelWipeSdcard(SyncCompletedHandler callback, object userState)
        {
            // Same pattern as WipeSdcard, for cancelling a wipe.
            var task = OthersOperator.CancelWipeSdcard(session, (s, e) => { }, callback, userState);
            return task;
        }

        void OnLoadStorage(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response) {
                StorageInfoResponse response = e.GetResponse<StorageInfoResponse>();
                if (response.storageinfo != null) {
                    // A nonzero total on the primary card path is read as mounted, and that state
                    // is stored on every entry, memory included.
                    if (response.storageinfo.sdtotal>0)
                    {
                        mountedState = StorageMountState.Mounted;
                    }
                    else
                    {
                        mountedState = StorageMountState.Unmount;
                    }

                    // Memory is always rooted at "/".
                    memory.Load(StoreMedium.Memory, response.storageinfo.memtotal, response.storageinfo.memavailable, "/", mountedState);
                    // Card choice: if both card paths are writable, the one with more available
                    // space becomes card and the other externalCard, with ties going to the
                    // external path. If only one is writable it becomes card, and the other fills
                    // externalCard when its path is non-empty. If neither is writable, card and
                    // externalCard keep their old contents.
                    StorageSpaceInfo bestCard = new StorageSpaceInfo();
                    if (response.storageinfo.pathcanwrite) {
                        if (response.storageinfo.sdextpathcanwrite) {
                            if (response.storageinfo.sdextavail < response.storageinfo.sdavailable) {
                                bestCard.Load(StoreMedium.Card, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, mountedState, response.storageinfo.pathcanwrite);
                                card = bestCard;
                                externalCard.Load(StoreMedium.ExternalCard, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, mountedState, response.storageinfo.sdextpathcanwrite);
                            }
                            else {
                                // Here each entry is tagged by its source path, so the external
                                // path chosen as card keeps StoreMedium.ExternalCard.
                                bestCard.Load(StoreMedium.ExternalCard, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, mountedState, response.storageinfo.sdextpathcanwrite);
                                card = bestCard;
                                externalCard.Load(StoreMedium.Card, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, mountedState, response.storageinfo.pathcanwrite);
                            }
                        }
                        else {
                            bestCard.Load(StoreMedium.Card, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, mountedState, response.storageinfo.pathcanwrite);
                            card = bestCard;
                            if (!string.IsNullOrEmpty(response.storageinfo.sdextpath)) {
                                externalCard.Load(StoreMedium.ExternalCard, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, mountedState, response.storageinfo.sdextpathcanwrite);
                            }
                        }
                    }
                    else if (response.storageinfo.sdextpathcanwrite) {
                        // In this branch tags follow the role instead: the external path is tagged
                        // Card, and the primary path loaded below is tagged ExternalCard.
                        bestCard.Load(StoreMedium.Card, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, mountedState, response.storageinfo.sdextpathcanwrite);
                        card = bestCard;
                        if (!string.IsNullOrEmpty(response.storageinfo.path)) {
                            externalCard.Load(StoreMedium.ExternalCard, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, mountedState, response.storageinfo.pathcanwrite);
                        }
                    }
                    // A card without a root path keeps the previous head, so directory paths stay
                    // where they were.
                    if (!string.IsNullOrEmpty(card.RootPath)) {
                        ANDROID_DIRECTORY_MNT_HEAD = card.RootPath;
                    }
                }
                // A response without storageinfo still counts as success.
                ++syncVersion;
                syncState = SyncState.Succeed;
            }
            else {
                syncState = SyncState.Failed;
            }
        }

        /// <summary>
        /// Probes writability by creating a GUID-named directory under the root and deleting it
        /// recursively; it returns false for an empty root or a failed create.
        /// </summary>
        bool CanWrite(IStorageSpaceInfo storage)
        {
            if (!string.IsNullOrEmpty(storage.RootPath)) {
                string text = Guid.NewGuid().ToString();
                string path = device.FileManager.Path.Combine(storage.RootPath, text);
                if (device.FileManager.CreateDirectory(path)) {
                    device.FileManager.DeleteDirectory(path, true);
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Requests only when the state is not Succeed and waits with no timeout (-1). After one
        /// success it returns true without contacting the device until Reset is called.
        /// </summary>
        public bool Load()
        {
            if (SyncState != SyncState.Succeed) {
                IAsyncTask task = Load(null, null);
                task.WaitDone(-1);
            }
            return SyncState == SyncState.Succeed;
        }

        #region IMobileReadSync 成员

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        #endregion

        #region IMobileSync 成员

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.GetInfo; }
        }
        #endregion

        #region IStorageSpaceInfos 成员

        public IStorageSpaceInfo Memory
        {
            get { return memory; }
        }

        public IStorageSpaceInfo Card
        {
            get { return card; }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get { return externalCard; }
        }

        #endregion

        #region IStorageSpaceInfos 成员

        public event EventHandler MountedChanged;

        #endregion

        /// <summary>
        /// Package cache directory inside the device's app data area.
        /// </summary>
        public string IntallAPP_DeviceDataPath
        {
            get
            {
                return string.Format("/data/data/{0}/cache", AndroidConfiger.ANDROID_PACKAGENAME);
            }
        }
        public string IntallAPP_DeviceSDCardPath
        {
            get
            {
                // Same cache under the current card root; unlike the folder properties below, this
                // path ends with a slash.
                return ANDROID_DIRECTORY_MNT_HEAD + string.Format("/Android/data/{0}/cache/", AndroidConfiger.ANDROID_PACKAGENAME);
            }
        }
        public string ANDROID_DIRECTORY_DCIM
        {
            // Standard media folders under the current card root, for example /mnt/sdcard/DCIM
            // before any load.
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/DCIM"; }
        }
        public string ANDROID_DIRECTORY_MUSIC
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Music"; }
        }
        public string ANDROID_DIRECTORY_PODCASTS
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Podcasts"; }
        }
        public string ANDROID_DIRECTORY_RINGTONES
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Ringtones"; }
        }
        public string ANDROID_DIRECTORY_ALARMS
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Alarms"; }
        }
        public string ANDROID_DIRECTORY_NOTIFICATIONS
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Notifications"; }
        }
        public string ANDROID_DIRECTORY_PICTURES
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Pictures"; }
        }
        public string ANDROID_DIRECTORY_MOVIES
        {
            get { return ANDROID_DIRECTORY_MNT_HEAD + "/Movies"; }
        }
    }

    /// <summary>
    /// Snapshot of one storage area; every value except MountState is set together by Load.
    /// </summary>
    public class StorageSpaceInfo : IStorageSpaceInfo
    {
        #region IStorageSpaceInfo

        #region private
        long total;
        long available;
        long used;
        string rootPath;
        StoreMedium storeMedium;
        StorageMountState mountState;
        bool canWrite;
        #endregion

        public StorageSpaceInfo()
        {

        }

        /// <summary>
        /// Negative totals or availability are clamped to 0, and Used is total minus available, so
        /// 8000 and 3000 give 5000. canWrite defaults to false, which is what memory receives.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath, StorageMountState mountState, bool canWrite = false)
        {

            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = this.total - this.available;
            this.rootPath = rootPath;
            this.mountState = mountState;
            this.canWrite = canWrite;
        }


        public long Total
        {
            get { return this.total; }
        }

        public long Available
        {
            get { return this.available; }
        }

        public long Used
        {
            get { return this.used; }
        }
        
        public StoreMedium StoreMedium
        {
            get { return this.storeMedium; }
        }

        public string RootPath
        {
            get { return this.rootPath; }
        }

        /// <summary>
        /// Writable so that mount notifications can update a card without reloading it.
        /// </summary>
        public StorageMountState MountState
        {
            get { return this.mountState; }
            set { this.mountState = value; }
        }

        public bool CanWrite
        {
            get { return this.canWrite; }
        }

        #endregion      
    }
}
