/*
 * Declares a syncable collection of favorite folders. Folders are created from a default folder
 * id, an optional subclass and a name, found by object id, and removed by value or index.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IFavoriteFolders.
	/// </summary>
	public interface IFavoriteFolders: ICollection, IMobileListSync
	{
		IFavoriteFolder Add(object defaultFolderId, string name);

		IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name);

		IFavoriteFolder Find(object id);

		bool Contains(IFavoriteFolder value);

		void Clear();

		bool Remove(IFavoriteFolder value);

		void RemoveAt(int index);

		IFavoriteFolder this[int index] { get;}
	}
}
