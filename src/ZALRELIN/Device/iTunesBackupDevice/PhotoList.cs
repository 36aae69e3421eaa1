/*
 * Holds the photos of one folder and exposes them through IPhotoList, with lookup by id; removing
 * and clearing go to the base list.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        private PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The id is unboxed to int for each photo, so a non-int id throws InvalidCastException
        /// once there is a photo to compare. An empty list returns null for any id, and an id that
        /// is not found also gives null after a full scan.
        /// </summary>
        public IPhoto Find(object id)
        {
            foreach (Photo photo in this)
            {
                if (photo.Id == ( int )id)
                    return photo;
            }

            return null;
        }

        public IPhoto Add(string destFileName)
        {
            throw new System.NotImplementedException();
        }

        public IPhoto Add(string destFileName, MediaType mediaType, System.DateTime createTime, System.DateTime modifiedTime)
        {
            throw new System.NotImplementedException();
        }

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
            get { return base[index]; }
        }
    }
}
