/*
 * Declares playlist entries, added by media id, found or removed by entry id, and removable by
 * value or index.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPlaylistItems.
	/// </summary>
	public interface IPlaylistItems: ICollection
    {
		IPlaylistItem Add(object mediaId);

		IPlaylistItem FindById(object id);

		bool Contains(IPlaylistItem value);

		void Clear();

		bool Remove(IPlaylistItem value);

		void RemoveAt(int index);

		bool RemoveById(object id);

		IPlaylistItem this[int index] { get; }
	}
}
