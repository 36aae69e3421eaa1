/*
 * Represents an ordered user playlist on an Android device. It holds its id and name in a
 * ListRecord and its entries in PlaylistItems. Changes are tracked through the DataItem state
 * (Added, Updated, Removed). Save builds a PlaylistQuery with the matching action, wraps it in an
 * IQ "set" packet and starts it on the device session. When the response comes back, OnAdded or
 * OnUpdate copy server-assigned ids into the playlist and its items and accept the pending
 * changes. Most of the remaining IPlaylist members return fixed values: never smart, never a
 * folder, no dates or ordering flags.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    class Playlist : DataItem<Playlist.ListRecord>, IPlaylist
    {
        public class ListRecord : DataRecord
        {
            public int id;
            public string name;

            public ListRecord()
            {
            }

            public void FromNode(Playlist owner, PlaylistResponse.PlaylistNode node)
            {
                this.id = node.id;
                this.name = node.name;
            }
        }

        AndroidDevice device;
        PlaylistItems items;
        MediaAttributes attrs = MediaAttributes.HasArt | MediaAttributes.Drag | MediaAttributes.Delete | MediaAttributes.Rename;

        internal Playlist(AndroidDevice device, string name)
        {
            this.device = device;
            // A new playlist gets a random local id until the add response replaces it in OnAdded.
            // The Random is seeded from a Guid hash, so playlists created in quick succession get
            // different seeds.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.name = name;
            this.items = new PlaylistItems(this);
        }

        internal Playlist(AndroidDevice device, PlaylistResponse.PlaylistNode node)
        {
            this.device = device;
            this.Record.FromNode(this, node);
            // Members loaded from the device start in the clean state; see the PlaylistItems
            // constructor.
            this.items = new PlaylistItems(this, node.members);
        }

        public PlaylistResponse.PlaylistNode ToNode()
        {
            PlaylistResponse.PlaylistNode node = new PlaylistResponse.PlaylistNode();
            node.id = this.Id;
            // In Removed or clean state the node carries only the id, so a remove request sends no
            // name or members.
            switch (this.ItemState)
            {
                case DataItemState.Added:
                case DataItemState.Updated:
                    node.name = this.Title;
                    // Sends only the entries that GetSubChanges returns for the playlist's state.
                    node.members = this.items.ToNode(this.ItemState);
                    break;
            }
            return node;
        }

        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask saveTask = null;
            switch (this.ItemState)
            {
                case DataItemState.Added:
                    saveTask = this.GetSaveTask(MediaAction.add, this.OnAdded, completed, userState);
                    break;
                case DataItemState.Removed:
                    // Id 0 means there is nothing on the device to delete. The removal is accepted
                    // locally and the callback fires at once with success, and no task is
                    // returned.
                    if (this.Id != 0)
                    {
                        saveTask = this.GetSaveTask(MediaAction.remove, null, completed, userState);
                    }
                    else
                    {
                        this.AcceptChanges();
                        if (completed != null) completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Success, 0, string.Empty, SyncItemAction.Delete));
                    }
                    break;
                case DataItemState.Updated:
                    if (this.Id != 0)
                    {
                        // An update with Id 0 produces no task, so Save returns null.
                        saveTask = this.GetSaveTask(MediaAction.update, this.OnUpdate, completed, userState);
                    }
                    break;
            }
            return saveTask;
        }

        IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            PlaylistResponse.PlaylistNode node = this.ToNode();
            IQPacket packet = new IQPacket(IQPacketType.set, new PlaylistQuery(action, node));
            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }

        void OnAdded(object sender, IQResponseEventArgs e)
        {
            // Only a real response is applied. Any other state leaves the playlist and its items
            // in their changed state.
            if (e.State == IQResponseType.response)
            {
                PlaylistResponse response = e.GetResponse<PlaylistResponse>();
                if (response.items != null)
                {
                    // Only the first returned node is used: its id replaces the random local id,
                    // and then the items and the playlist are marked clean.
                    foreach (PlaylistResponse.PlaylistNode node in response.items)
                    {
                        this.Id = node.id;
                        this.items.AcceptChanges();
                        this.AcceptChanges();
                        break;
                    }
                }
            }
        }

        void OnUpdate(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                PlaylistResponse response = e.GetResponse<PlaylistResponse>();
                if (response.items != null)
                {
                    foreach (PlaylistResponse.PlaylistNode node in response.items)
                    {
                        foreach (PlaylistItemNode itemNode in node.members)
                        {
                            // A non-zero oldid maps a local item id to the server's id. For
                            // example, an item created with random id 12345 that comes back with
                            // oldid 12345 and id 7 gets Id 7.
                            if (itemNode.oldid != 0)
                            {
                                foreach (PlaylistItem item in this.Items)
                                {
                                    if (item.Id == itemNode.oldid)
                                    {
                                        item.Id = itemNode.id;
                                    }
                                }

                            }
                        }
                    }
                }
                // Changes are accepted even when the response has no items, so any new ids that
                // were not returned keep their local values.
                this.Items.AcceptChanges();
                this.AcceptChanges();

            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // Returns null when there is nothing to send, for example in clean state or for a
            // removal handled locally.
            IQQueryTask task = this.GetSaveTask(callback, userState);
            if (task != null)
            {
                task.Start(this.device.Session);
            }
            return task;
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #region IDataItem Members

        /// <summary>
        /// Boxes the int id for the generic id-keyed interface.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }
        #endregion

        #region IPlaylist Members

        public int Id
        {
            get
            {
                return Record.id;
            }
            set
            {
                Record.id = value;

            }
        }

        public string Title
        {
            get
            {
                return Record.name;

            }
            set
            {
                Record.name = value;
            }
        }

        /// <summary>
        /// Always an ordered, user-category, top-level playlist with no smart criteria.
        /// </summary>
        public PlaylistKind Kind
        {
            get { return PlaylistKind.Order; }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return attrs;
            }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.User; }
        }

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
                return items;
            }
        }

        object IPlaylist.ParentId
        {
            get { return 0; }
        }

        public bool IsSmart
        {
            get { return false; }
        }

        public bool IsFolder
        {
            get { return false; }
        }

        public byte[] SmartCriteria
        {
            get { return new byte[0]; }
        }

        public byte[] SmartInfo
        {
            get { return new byte[0]; }
        }

        public DateTime AddedTime
        {
            get { return DateTime.MinValue; }
        }

        public DateTime ModifiedTime
        {
            get { return DateTime.MinValue; }
        }


        public bool Shuffled
        {
            get { return false; }
        }

        public bool Reversed
        {
            get { return false; }
        }

        public int PlayOrder
        {
            get { return 0; }
        }

        public bool ShuffleItems
        {
            get { return false; }
        }
        #endregion
    }
}
