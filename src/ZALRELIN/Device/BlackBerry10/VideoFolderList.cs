/*
 * VideoFolderList holds a VideoManager's folders and gives each new folder the next id from a
 * running counter. Lookups by path or category are linear scans that return the first match or
 * null. The explicit interface members forward to the DataItemList base.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
	internal class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
	{
		private VideoManager owner;
		/// <summary>
		/// Starts at 0, so the first folder gets id 1; Clear never resets it, so ids keep rising
		/// across reloads.
		/// </summary>
		private long maxId;

		public VideoFolderList(VideoManager owner)
		{
			this.owner = owner;
		}


		public IVideoFolder Add(string path, MediaFolderCategory category)
		{
			// The path argument is not passed on; the folder receives only the incremented id and
			// the category.
			VideoFolder folder = new VideoFolder(this.owner, this.maxId += 1, category);
			this.Add(folder);
			return folder;
		}


		#region IVideoFolderList Members

		public IVideoFolder Find(string path)
		{
			foreach (IVideoFolder folder in this)
			{
				// Compares case-insensitively under the current culture, so "DCIM" and "dcim"
				// match.
				if (string.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
					return folder;
			}
			return null;
		}

		public VideoFolder Find(MediaFolderCategory id)
		{
			foreach (VideoFolder folder in this)
			{
				if (folder.Category == id) return folder;
			}
			return null;
		}

		public IVideoFolder CameraFolder
		{
			get
			{
				return null;
			}
		}

		void IVideoFolderList.Clear()
		{
			base.Clear();
		}

		bool IVideoFolderList.Remove(IVideoFolder value)
		{
			return base.Remove(value);
		}

		void IVideoFolderList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IVideoFolder IVideoFolderList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}
}
