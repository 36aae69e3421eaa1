/*
 * Holds the videos of one folder. Add joins the folder path with the file name, gives the video
 * the next id and copies the folder's storage medium to it. An insert, change or removal marks the
 * folder as modified if it was in its original state.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// The videos in one folder, with ids counted per folder from 1, continuing after the highest
    /// id already in the list.
    /// </summary>
    internal class VideoList : ObjectKeyMediaList<Video, IVideo>, IVideoList
    {
        private VideoFolder folder;
        private long maxId;

        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }

        public IVideo Add(String destFileName)
        {
			return this.Add(destFileName, MediaCategoryType.Video);
        }

		public IVideo Add(String destFileName, MediaCategoryType category)
		{
			// The file name is joined to the folder path: "Card/DCIM" and "clip.mp4" give
			// "Card/DCIM/clip.mp4".
			string path = Util.PathCombile(this.folder.Path, destFileName);
			foreach (Video existing in this)
			{
				if (existing.Id is long && (long)existing.Id > this.maxId)
					this.maxId = (long)existing.Id;
			}
			Video video = new Video(this.folder, ++this.maxId, path, category);
			// The video takes the folder's stored medium instead of working one out from its own
			// path.
			video.StoreMedium = this.folder.StoreMedium;
			base.Add(video);
			return video;
		}

		protected override void OnItemChanged(DataItemChangeEventArgs e)
		{
			base.OnItemChanged(e);
			switch (e.Action)
			{
				case DataItemAction.Changed:
				case DataItemAction.Inserted:
				case DataItemAction.Removed:
					// Only a folder in the Original state is switched to modified; a folder in any
					// other state keeps its state.
					if (this.folder.ItemState == DataItemState.Original)
						this.folder.SetModified();
					break;
			}
		}

        void IVideoList.Clear()
        {
            base.Clear();
        }

        Boolean IVideoList.Remove(IVideo value)
        {
            return base.Remove(value);
        }

        void IVideoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IVideo IVideoList.this[int index]
        {
            get { return base[index]; }
        }

    }
}
