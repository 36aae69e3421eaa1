/*
 * Describes the space on three storage media for a backup kept on the local disk. Each
 * StorageSpaceInfo holds total, available and used bytes, a root path and a mount state.
 * StorageSpaceInfos creates one info each for Memory, Card and ExternalCard, with the roots Phone,
 * Card and ExternalCard. Loading reads the drive holding the backup archive and gives all three
 * media the same figures; it fails when that drive is not ready. Reset sets the inherited sync
 * state to None and raises the sync version.
 */
using System;
using System.IO;
using IO = System.IO;

namespace ZALRELIN.Device.Backup
{
	public class StorageSpaceInfo : IStorageSpaceInfo
	{
		private Int64 total;
		private Int64 available;
		private Int64 used;
		private StoreMedium storeMedium;
		private StorageMountState mountState;
		private string rootPath = String.Empty;

		public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
		{
			this.storeMedium = storeMedium;
			this.rootPath = rootPath;
			// Every info starts as Mounted, and nothing here changes that.
			this.mountState = StorageMountState.Mounted;
		}

		/// <summary>
		/// Negative inputs are clamped to 0 and Used is derived: total 100 and available 30 give
		/// used 70. The mount state is left untouched.
		/// </summary>
		public void Load(StoreMedium storeMedium, Int64 total, Int64 available, string rootPath)
		{
			this.storeMedium = storeMedium;
			this.total = Math.Max(0, total);
			this.available = Math.Max(0, available);
			this.used = this.total - this.available;
			this.rootPath = rootPath;
		}

		#region IStorageSpaceInfo
		/// <summary>
		/// Each setter stores its value on its own; setting Total or Available does not recompute
		/// Used.
		/// </summary>
		public Int64 Total
		{
			get { return this.total; }
			set { this.total = value; }
		}

		public Int64 Available
		{
			get { return this.available; }
			set { this.available = value; }
		}

		public Int64 Used
		{
			get { return this.used; }
			set { this.used = value; }
		}

		public StoreMedium StoreMedium
		{
			get { return this.storeMedium; }
		}

		public string RootPath
		{
			get { return this.rootPath; }
			set { this.rootPath = value; }
		}

		public StorageMountState MountState
		{
			get { return this.mountState; }
		}

		public bool CanWrite
		{
			get { return true; }
		}
		#endregion
	}

	internal class StorageSpaceInfos : ReadSync, IStorageSpaceInfos
	{
		private BackupDevice device;
		private StorageSpaceInfo memory;
		private StorageSpaceInfo card;
		private StorageSpaceInfo externalCard;

		public StorageSpaceInfos(BackupDevice device)
		{
			this.device = device;
			// Each medium has the root of its name, as Util.GetStoreMedium maps them by root path.
			this.memory = new StorageSpaceInfo(StoreMedium.Memory, "Phone");
			this.card = new StorageSpaceInfo(StoreMedium.Card, "Card");
			this.externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
		}

		private void OnMousetedChanged()
		{
			EventHandler eh = MountedChanged;
			if (eh != null)
				eh(this, EventArgs.Empty);
		}

		internal void Reset()
		{
			// syncState and syncVersion are inherited from the ReadSync base.
			syncState = SyncState.None;
			syncVersion++;
		}

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			// The root of the archive's directory names the drive, such as C:\ on Windows or / on
			// Unix.
			FileInfo file = new FileInfo(device.Archive.FullName);
			DirectoryInfo dir = file.Directory.Root;

			DriveInfo driveInfo = new DriveInfo(dir.Name);
			// When the drive is not ready, the figures stay as they were and false is returned.
			if (driveInfo.IsReady)
			{
				this.card.Available = driveInfo.AvailableFreeSpace;
				this.card.Total = driveInfo.TotalSize;
				this.card.Used = driveInfo.TotalSize - driveInfo.AvailableFreeSpace;
				
				this.memory.Available = driveInfo.AvailableFreeSpace;
				this.memory.Total = driveInfo.TotalSize;
				this.memory.Used = driveInfo.TotalSize - driveInfo.AvailableFreeSpace;

				this.externalCard.Available = driveInfo.AvailableFreeSpace;
				this.externalCard.Total = driveInfo.TotalSize;
				this.externalCard.Used = driveInfo.TotalSize - driveInfo.AvailableFreeSpace;

				return true;
			}
			return false;
		}

		public IStorageSpaceInfo Memory
		{
			get { return this.memory; }
		}

		public IStorageSpaceInfo Card
		{
			get { return this.card; }
		}

		public IStorageSpaceInfo ExternalCard
		{
			get { return this.externalCard; }
		}
   
		public event EventHandler MountedChanged;
	}
}
