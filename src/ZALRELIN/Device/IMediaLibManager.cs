/*
 * Combines list sync, prepare-save, playlists, categories and capacitability for the media
 * library, and adds per-category extensions and encode parameters.
 */
namespace ZALRELIN.Device
{
	public interface IMediaLibManager: IMobileListSync, IMobilePrepareSaveSync, IPlaylistManager, IMediaCategoryManager, IMediaCapacitability
	{
		IPlayableMediaList Medias { get; }

		IMediaCategoryList Categories { get; }

		string[] GetSupportFileExtensions(MediaCategoryType category);

		IEncodeParams GetEncodeParams(MediaType sourceMediaType, MediaCategoryType toCategory);
	}
}
