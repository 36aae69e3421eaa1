/*
 * Combines sync, prepare-save, playlist, category and capacitability interfaces with an IAudioList
 * of music.
 */
namespace ZALRELIN.Device
{
	public interface IMusicManager: IMobileListSync, IMobilePrepareSaveSync, IPlaylistManager, IMediaCategoryManager, IMediaCapacitability
	{
		IAudioList Musics { get;}
	}
}
