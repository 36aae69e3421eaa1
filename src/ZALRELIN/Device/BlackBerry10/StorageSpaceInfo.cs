/*
 * Holds the total, available and used space plus a root label for one storage medium. Load sets
 * every value at once and derives Used. The individual setters change one value without
 * recomputing the others.
 */
using System;
using System.Linq;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10 {
    public class StorageSpaceInfo : IStorageSpaceInfo {

        private long total;
        private long available;
        private long used;
        private StoreMedium storeMedium;
        private string rootPath = string.Empty;

        /// <summary>
        /// The space values stay 0 until Load or the setters are called.
        /// </summary>
        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath) {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Negative inputs are clamped to 0 before Used is derived. Total 100 and available 30 give
        /// used 70, and a total of -5 is stored as 0.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath) {
            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = this.total - this.available;
            this.rootPath = rootPath;
        }



        #region IStorageSpaceInfo Members

        public long Total {
            get { return this.total; }
            set { this.total = value; }
        }

        public long Available {
            get { return this.available; }
            set { this.available = value; }
        }

        public long Used {
            get { return this.used; }
            set { this.used = value; }
        }

        /// <summary>
        /// There is no setter, so only the constructor and Load change the medium.
        /// </summary>
        public StoreMedium StoreMedium {
            get { return this.storeMedium; }
        }

        public string RootPath {
            get { return this.rootPath; }
            set { this.rootPath = value; }
        }


        public StorageMountState MountState {
            get { throw new NotImplementedException(); }
        }

        public bool CanWrite {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
