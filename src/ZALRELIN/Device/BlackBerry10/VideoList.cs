/*
 * VideoList holds the Video items of one VideoFolder. VideoManager.OnLoad fills it through the
 * base Add, and the explicit IVideoList members forward to the DataItemList base.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    using IO = System.IO;

    internal class VideoList : DataItemList<Video, IVideo>, IVideoList
	{
		private VideoFolder folder;

		public VideoList(VideoFolder folder)
		{
			this.folder = folder;
		}


		public IVideo Add(string destFileName)
		{
			throw new NotImplementedException();
		}

        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

		#region IVideoList Members

		void IVideoList.Clear()
		{
			base.Clear();
		}

		bool IVideoList.Remove(IVideo value)
		{
			return base.Remove(value);
		}

		void IVideoList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		/// <summary>
		/// Returns the base element at index, typed as IVideo; an out-of-range index fails in the
		/// base indexer.
		/// </summary>
		IVideo IVideoList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}
}
