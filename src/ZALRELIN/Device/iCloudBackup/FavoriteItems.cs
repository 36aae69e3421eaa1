/*
 * Holds the photos of one favorite album and creates new entries bound to the owning favorite.
 * Lookup by key is a linear scan comparing FavoriteItemId values.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        private Favorite owner;

        internal FavoriteItems(Favorite owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Both arguments must be boxed ints; any other boxed type makes the unboxing casts throw
        /// InvalidCastException.
        /// </summary>
        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            return this.Add((int)folderId, (int)photoId);
        }

        public IFavoriteItem Add(int folderId, int photoId)
        {
            FavoriteItem item = new FavoriteItem(this.owner, folderId, photoId);
            base.Add(item);
            return item;
        }

        /// <summary>
        /// id must be a boxed FavoriteItemId, otherwise the cast throws.
        /// </summary>
        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            return this.FindById((FavoriteItem.FavoriteItemId)id);
        }

        /// <summary>
        /// Returns the first item whose key matches on both photo id and folder id, or null when
        /// none does.
        /// </summary>
        public IFavoriteItem FindById(FavoriteItem.FavoriteItemId id)
        {
            foreach (IFavoriteItem item in this)
            {
                if ((FavoriteItem.FavoriteItemId)item.Id == id)
                    return item;
            }
            return null;
        }

        #region IFavoriteItems Members


        bool IFavoriteItems.Contains(IFavoriteItem value)
        {
            return base.Contains(value);
        }

        void IFavoriteItems.Clear()
        {
            base.Clear();
        }

        bool IFavoriteItems.Remove(IFavoriteItem value)
        {
            return base.Remove(value);
        }

        void IFavoriteItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteItem IFavoriteItems.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
