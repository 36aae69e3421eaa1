/*
 * Declares a syncable playlist collection whose playlists are created by name, found by object id
 * and removable by value or index.
 */
namespace ZALRELIN.Device
{
	public interface IPlaylists: System.Collections.ICollection, IMobileListSync
	{
		IPlaylist Add(string name);

		IPlaylist Find(object id);

		bool Contains(IPlaylist value);

		void Clear();

		bool Remove(IPlaylist value);

		void RemoveAt(int index);

		IPlaylist this[int index] { get; }
	}
}
