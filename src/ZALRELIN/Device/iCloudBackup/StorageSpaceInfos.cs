using System;
using ZALRELIN.Device.iTunesBackupDevice;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The phone's storage as the backup knows it: memory, card and external card entries whose
    /// sizes the backup does not hold, so they stay 0.
    /// </summary>
    internal class StorageSpaceInfos : IStorageSpaceInfos
    {
        private iCloudBackupDevice device;
        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard;

        public StorageSpaceInfos(iCloudBackupDevice device)
        {
            this.device = device;
            memory = new StorageSpaceInfo(StoreMedium.Memory, "Phone");
            card = new StorageSpaceInfo(StoreMedium.Card, "Card");
            externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
        }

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

        public event EventHandler MountedChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// There is nothing to read: the load succeeds at once.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        public SyncState SyncState
        {
            get { return SyncState.Loaded; }
        }

        public int SyncVersion
        {
            get { return 0; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }
    }
}
