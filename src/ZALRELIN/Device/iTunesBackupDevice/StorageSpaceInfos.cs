/*
 * Creates three storage entries, for phone memory, card and external card, each with a fixed root
 * name and zero figures. No figures are loaded here: Load throws, and SyncState always reports
 * Loaded with read-only support. SyncVersion returns its current value and then increments it, so
 * successive reads give 0, 1, 2.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	internal class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
	{
		private iTunesBackupDevice device;

		private StorageSpaceInfo memory;

		private StorageSpaceInfo card;

		private StorageSpaceInfo externalCard;

		private int syncVersion;

		public IStorageSpaceInfo Memory
		{
			get
			{
				return memory;
			}
		}

		public IStorageSpaceInfo Card
		{
			get
			{
				return card;
			}
		}

		public IStorageSpaceInfo ExternalCard
		{
			get
			{
				return externalCard;
			}
		}

		public event EventHandler MountedChanged;

		public StorageSpaceInfos(iTunesBackupDevice device)
		{
			this.device = device;
			memory = new StorageSpaceInfo(StoreMedium.Memory, "Phone");
			card = new StorageSpaceInfo(StoreMedium.Card, "Card");
			externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
		}

		private void OnMousetedChanged()
		{
			// Raises MountedChanged with empty arguments, and does nothing when there are no
			// subscribers.
			this.MountedChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void Reset()
		{
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		public SyncState SyncState
		{
			get
			{
				return SyncState.Loaded;
			}
		}

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.Read;
			}
		}

		public int SyncVersion
		{
			get
			{
				return syncVersion++;
			}
		}
	}
}
