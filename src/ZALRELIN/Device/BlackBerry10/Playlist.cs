/*
 * Playlist keeps its persisted data in a ListRecord (an id and a name) held by the DataItem base
 * class and exposes it through IPlaylist. Id and Title read and write that record directly. Kind,
 * Category and Attributes return fixed values. Items returns a PlaylistItems collection that is
 * created in the parameterless constructor.
 */
using System;
using System.IO;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Description of Playlist.
    /// </summary>
    internal class Playlist : DataItem<Playlist.ListRecord>, IPlaylist
    {
        /// <summary>
        /// These are the playlist's stored fields as plain public fields; id backs both Id
        /// properties and name backs Title.
        /// </summary>
        public class ListRecord : DataRecord
        {
            public int id;
            public string name;

            public ListRecord()
            {
            }
        }

        /// <summary>
        /// This is assigned only in the parameterless constructor. The two-argument constructor
        /// reaches it by chaining through this(), so no construction path leaves it null.
        /// </summary>
        PlaylistItems items;

        public Playlist()
        {
            // The collection is built with this playlist as its argument, once per instance, and
            // is never replaced afterwards.
            this.items = new PlaylistItems(this);
        }

        /// <summary>
        /// Writes into Record, which the base class must already have created.
        /// </summary>
        public Playlist(int id, string name)
            : this()
        {
            this.Record.id = id;
            this.Record.name = name;
        }

        /// <summary>
        /// Returns the int id boxed, so comparisons must use a boxed int.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return this.Record.id;
            }
        }

        #region IPlaylist Members

        /// <summary>
        /// The setter changes the same record field that the IObjectIdKeyDataItem.Id view returns.
        /// For example, after Id = 7 that view yields a boxed 7, so the key seen through the
        /// interface changes along with it.
        /// </summary>
        public int Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }

        /// <summary>
        /// Title reads and writes the record's name field directly, with no check for null, empty
        /// or duplicate names.
        /// </summary>
        public string Title
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }

        /// <summary>
        /// Every playlist here reports itself as Normal.
        /// </summary>
        public PlaylistKind Kind
        {
            get
            {
                return PlaylistKind.Normal;
            }
        }

        public MediaAttributes Attributes
        {
            // No attribute flags are set.
            get { return (MediaAttributes)0; }
        }

        /// <summary>
        /// The category is fixed and does not depend on the record, so every instance reports
        /// Playlist.
        /// </summary>
        public MediaFolderCategory Category
        {
            get
            {
                return MediaFolderCategory.Playlist;
            }
        }

        /// <summary>
        /// The interface view and the typed property return the same object.
        /// </summary>
        IPlaylistItems IPlaylist.Items
        {
            get
            {
                return this.items;
            }
        }

        public PlaylistItems Items
        {
            get
            {
                return this.items;
            }
        }

        #endregion

        #region IMobileFileInfo 成员

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobileSyncObject<IPlaylist> 成员

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IPlaylist 成员

        public bool IsSmart
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsFolder
        {
            get { throw new NotImplementedException(); }
        }

        public bool Shuffled
        {
            get { throw new NotImplementedException(); }
        }

        public bool ShuffleItems
        {
            get { throw new NotImplementedException(); }
        }

        public object ParentId
        {
            get { throw new NotImplementedException(); }
        }

        public int PlayOrder
        {
            get { throw new NotImplementedException(); }
        }

        public DateTime AddedTime
        {
            get { throw new NotImplementedException(); }
        }

        public DateTime ModifiedTime
        {
            get { throw new NotImplementedException(); }
        }

        public byte[] SmartCriteria
        {
            get { throw new NotImplementedException(); }
        }

        public byte[] SmartInfo
        {
            get { throw new NotImplementedException(); }
        }
        #endregion
    }
}
