/*
 * Holds the favorite albums read from the backup's photo database, and is refreshed only by
 * loading. OnLoad clears the list and maps each album category to the first real album seen in it.
 * It then turns each virtual album of a mapped category into a Favorite, filled with FavoriteItems
 * for its photos. Favorites and items share the PhotoManager's single database, which GetPhotoDB
 * returns whatever folder id is passed.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class FavoriteFolders : ReadSyncDataItemList<Favorite, IFavoriteFolder>, IFavoriteFolders
    {
        internal PhotoManager photoMgr;

        public FavoriteFolders(PhotoManager photoMgr)
        {
            this.photoMgr = photoMgr;
        }
        
        /// <summary>
        /// folderId is not used; every folder resolves to the manager's one database.
        /// </summary>
        internal IPhotoDB GetPhotoDB(int folderId)
        {
            return this.photoMgr.PhotoDB; 
        }

        #region IMobileWriteSync Members


        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }



        #endregion

        #region IFavoriteFolders Members

        /// <summary>
        /// defaultFolderId must be a boxed int; a boxed long or any other type makes the cast throw
        /// InvalidCastException. The new favorite is flagged as new by its constructor.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            Favorite fav = new Favorite(this, (int)defaultFolderId, name);
            this.Add(fav);
            return fav;
        }

        IFavoriteFolder IFavoriteFolders.Find(object id)
        {
            // Accepts any boxed integral id, such as a boxed int or a boxed long.
            return this.Find(Convert.ToInt64(id));
        }

        /// <summary>
        /// Linear search returning the first favorite with that id, or null. Favorites added by
        /// name keep id 0 until assigned, so a search for 0 can return one of them.
        /// </summary>
        public IFavoriteFolder Find(long id)
        {
            foreach (Favorite fav in this)
            {
                if (fav.Id == id)
                    return fav;
            }
            return null;
        }

        #endregion

        public IPhotoDB PhotoDB
        {
            get { return this.photoMgr.PhotoDB; }
        }

        #region IMobileListSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Refresh; }
        }

        #endregion

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Reading this property also creates the database object on first use.
            IPhotoDB photoDB = this.photoMgr.PhotoDB;
            base.ListClear();
            IAlbumInfo[] albums = photoDB.GetAlbums();
            // Maps each category to the id of the first real album in it; later real albums of the
            // same category are ignored because of the ContainsKey check.
            Dictionary<AlbumCategory, int> defalbums = new Dictionary<AlbumCategory, int>();
            foreach (IAlbumInfo album in albums)
            {
                if (album.Kind == AlbumKind.Real)
                {
                    if (!defalbums.ContainsKey(album.Category))
                    {
                        defalbums.Add(album.Category, album.Id);
                    }
                }
            }
            // A second pass, so every real album is mapped before any virtual one is matched,
            // whatever their order in the array.
            foreach (IAlbumInfo album in albums)
            {
                if (album.Kind == AlbumKind.Virtual)
                {
                    int deFolderId;
                    // Virtual albums whose category has no real album are skipped entirely, along
                    // with their photos.
                    if (defalbums.ContainsKey(album.Category))
                    {
                        deFolderId = defalbums[album.Category];
                        Favorite fav1 = new Favorite(this, deFolderId, album);
                        base.ListAdd(fav1);
                        IPhotoInfo[] photos = photoDB.GetPhotos(fav1.Id);
                        foreach (IPhotoInfo photo in photos)
                        {
                            // A photo is kept only if its own category has a real album, and that
                            // album's id becomes the item's folder id. This may differ from the
                            // favorite's default folder. Example: a photo whose category maps to
                            // real album 12 gets folder id 12.
                            if (defalbums.TryGetValue(photo.Category, out deFolderId))
                            {
                                FavoriteItem item = new FavoriteItem(fav1, deFolderId, photo.Id);
                                fav1.Items.ListAdd(item);
                                item.AcceptChanges();
                            }
                        }
                        // Each item is accepted as it is added, then the item list, then the
                        // favorite itself.
                        fav1.Items.AcceptChanges();
                        fav1.AcceptChanges();
                    }
                }
            }
            return true;
        }

        #region IFavoriteFolders Members


        bool IFavoriteFolders.Contains(IFavoriteFolder value)
        {
            return base.Contains(value);
        }

        void IFavoriteFolders.Clear()
        {
            base.Clear();
        }

        bool IFavoriteFolders.Remove(IFavoriteFolder value)
        {
            return base.Remove(value);
        }

        void IFavoriteFolders.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteFolder IFavoriteFolders.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
