/*
 * Groups one StorageSpaceInfo each for phone memory, card and external card, created with their
 * labels as root paths and never replaced. It reports itself as a read-only sync source that is
 * always Ready, and its Load throws.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10 {
    class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync {

        private BlackBerry10Device device;

        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard; //外置存储卡
        private int syncVersion = 0;

        public StorageSpaceInfos(BlackBerry10Device device) {
            this.device = device;
            memory = new StorageSpaceInfo(StoreMedium.Memory, "Phone");
            card = new StorageSpaceInfo(StoreMedium.Card, "Card");
            externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
        }


        public event EventHandler MountedChanged;

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        void OnMousetedChanged() {
            var h = MountedChanged;
            if (h != null) {
                h(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing; the three infos keep their values.
        /// </summary>
        internal void Reset() {

        }

        #region IStorageSpaceInfos Members

        public IStorageSpaceInfo Memory {
            get { return this.memory; }
        }

        public IStorageSpaceInfo Card {
            get { return this.card; }
        }

        public IStorageSpaceInfo ExternalCard {
            get { return this.externalCard; }
        }

        #endregion

        #region IMoblieReadSync Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
            throw new NotImplementedException();
        }

        public SyncState SyncState {
            get { return SyncState.Ready; }
        }


        public MobileSyncSupports SyncSupports {
            get { return MobileSyncSupports.Read; }
        }

        /// <summary>
        /// Each read returns the current value and then increments it, so successive reads give 0,
        /// 1, 2 and so on; reading it changes state.
        /// </summary>
        public int SyncVersion {
            get { return syncVersion++; }
        }

        #endregion
    }
}
