/*
 * Holds the photos of one folder as a typed list and exposes them through IPhotoList. New entries
 * get a path under the folder, and each committed item advances a version counter on the owner's
 * folder list.
 */
namespace ZALRELIN.Device.Android
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using ZALRELIN.Device.Android.Protocols.Packets;

	internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
	{
		private PhotoFolder folder;

		public PhotoList(PhotoFolder folder)
		{
			this.folder = folder;
		}

		#region OnItemCommited

		/// <summary>
		/// After the base handling, bumps the version of the owning device's folder collection, so
		/// a commit in any photo list changes that shared counter.
		/// </summary>
		protected override void OnItemCommited(DataItemCommitEventArgs e)
		{
			base.OnItemCommited(e);

			int version = ((DataItemListInternal)folder.Owner.Folders).IncVersion();
		}

		#endregion

		#region Find/Add

		public IPhoto Add(string destFileName)
		{
			DateTime now = DateTime.Now;

			return this.Add(destFileName, MediaType.Photos, now, now);
		}

		public IPhoto Add(string destFileName, MediaType mediaType,
			DateTime createTime, DateTime modifiedTime)
		{
			string dstPath = AndroidUtils.PathCombile(folder.Path, destFileName);
			string name = System.IO.Path.GetFileNameWithoutExtension(destFileName);
			// The name drops the extension while the path keeps it: "IMG_1.jpg" gives name "IMG_1"
			// and a path made from folder.Path and "IMG_1.jpg".
			Photo item = new Photo(folder, 0, name, dstPath, mediaType, createTime, modifiedTime);

			base.Add(item);

			return item;
		}

		public Photo Find(object id)
		{
			// Linear scan using Equals on each Id. Returns the first match, or null when none
			// matches.
			foreach (Photo p in (this as IEnumerable<IPhoto>))
			{
				if (p.Id.Equals(id))
				{
					return p;
				}
			}

			return null;
		}

		IPhoto IPhotoList.Find(object id)
		{
			return this.Find(id);
		}

		#endregion

		void IPhotoList.Clear()
		{
			base.Clear();
		}

		bool IPhotoList.Remove(IPhoto value)
		{
			return base.Remove(value);
		}

		void IPhotoList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IPhoto IPhotoList.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
