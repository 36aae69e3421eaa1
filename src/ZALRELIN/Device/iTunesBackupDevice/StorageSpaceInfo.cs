/*
 * Holds the space figures for one storage medium, with a root path. Load takes total and
 * available, clamps each to at least 0, and computes used from them. For example, total 100 and
 * available 30 give used 70. The property setters change one field at a time and do not recompute
 * Used. MountState and CanWrite throw NotImplementedException.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	public class StorageSpaceInfo : IStorageSpaceInfo
	{
		private long total;

		private long available;

		private long used;

		private StoreMedium storeMedium;

		private string rootPath = string.Empty;

		public long Total
		{
			get
			{
				return total;
			}
			set
			{
				total = value;
			}
		}

		public long Available
		{
			get
			{
				return available;
			}
			set
			{
				available = value;
			}
		}

		public long Used
		{
			get
			{
				return used;
			}
			set
			{
				used = value;
			}
		}

		public StoreMedium StoreMedium
		{
			get
			{
				return storeMedium;
			}
		}

		public string RootPath
		{
			get
			{
				return rootPath;
			}
			set
			{
				rootPath = value;
			}
		}

		public StorageMountState MountState
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public bool CanWrite
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
		{
			this.storeMedium = storeMedium;
			this.rootPath = rootPath;
		}

		public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
		{
			this.storeMedium = storeMedium;
			this.total = Math.Max(0L, total);
			this.available = Math.Max(0L, available);
			// Used is computed only here, as the clamped total minus the clamped available.
			used = this.total - this.available;
			this.rootPath = rootPath;
		}
	}
}
