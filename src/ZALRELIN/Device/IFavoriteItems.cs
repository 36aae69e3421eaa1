/*
 * Declares the entries of one favorite folder, added from a folder id and a photo id, and found or
 * removed by entry id, value or index.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IFavoriteItems.
	/// </summary>
	public interface IFavoriteItems: ICollection
	{
		IFavoriteItem Add(object folderId, object photoId);

		IFavoriteItem FindById(object id);

		bool Contains(IFavoriteItem value);

		void Clear();

		bool Remove(IFavoriteItem value);

		void RemoveAt(int index);

		bool RemoveById(object id);

		IFavoriteItem this[int index] { get; }
	}
}
