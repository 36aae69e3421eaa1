/*
 * Exposes the playlist collection through a single Playlists property.
 */
namespace ZALRELIN.Device
{
	public interface IPlaylistManager
	{
		IPlaylists Playlists { get; }
	}
}
