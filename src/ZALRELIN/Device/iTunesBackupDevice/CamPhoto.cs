/*
 * Presents a photo-database entry as a Photo that also meets IVideo, with every video member fixed
 * at an empty value: resolution is Size.Empty, duration and year are zero, and artist, album and
 * genre are empty strings. All real data comes from the Photo base built from the IPhotoInfo.
 */
using System.Drawing;
using ZALRELIN.Device.IOS;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class CamPhoto : Photo, IVideo
    {
        public CamPhoto(Syromex.IOSDatabase.Photos.IPhotoInfo photoInfo)
            :base(photoInfo)
        {
        }

        public System.Drawing.Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        public double Duration
        {
            get { return 0; }
        }

        public string Artist
        {
            get
            {
                return string.Empty;
            }
            // Assigned values are discarded, so reading back still gives an empty string.
            set
            {

            }
        }

        public string Album
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        public string Genre
        {
            get
            {
                return string.Empty;
            }
            set
            {

            }
        }

        public int Year
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }
    }
}
