/*
 * Carries one track's fields as a mutable record; the empty constructor leaves strings null,
 * numbers zero and dates at DateTime.MinValue until a caller sets them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// Plain data holder for a track entry; most fields are kept as strings as read.
    /// </summary>
    public class Media
    {
        #region Constructors

        public Media()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Zero is only the default after construction; when filled through SafeGetInt,
        /// int.MinValue marks a NULL or unconvertible column instead.
        /// </summary>
        public int TrackID { get; set; }

        public string Name { get; set; }

        public string Artist { get; set; }

        public string AlbumArtist { get; set; }

        public string Album { get; set; }

        public string Genre { get; set; }

        public string Kind { get; set; }

        /// <summary>
        /// If read with SafeGetLong, long.MinValue marks a NULL column here and in TotalTime, so
        /// check for it before doing arithmetic.
        /// </summary>
        public long Size { get; set; }

        public long TotalTime { get; set; }

        public string DiscNumber { get; set; }

        public string DiscCount { get; set; }

        /// <summary>
        /// These counts are kept as strings, so a NULL column read through SafeGetStr shows up as
        /// an empty string, not null.
        /// </summary>
        public string TrackNumber { get; set; }

        public string TrackCount { get; set; }

        public int Year { get; set; }

        /// <summary>
        /// DateTime.MinValue is the "no value" sentinel used by the date converters.
        /// </summary>
        public DateTime DateModified { get; set; }

        public DateTime DateAdded { get; set; }

        public string BitRate { get; set; }

        public string SampleRate { get; set; }

        public string ReleaseDate { get; set; }

        public string AlbumRating { get; set; }

        public string AlbumRatingComputed { get; set; }

        public string ArtworkCount { get; set; }

        public string PersistentID { get; set; }

        public string TrackType { get; set; }

        public string Purchased { get; set; }

        public string Location { get; set; }

        public string FileFolderCount { get; set; }

        public string LibraryFolderCount { get; set; }

        #endregion
    }
}
