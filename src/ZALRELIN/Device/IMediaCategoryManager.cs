/*
 * Exposes artist, album and genre category lists as IAudioCategoryList.
 */
namespace ZALRELIN.Device
{
	public interface IMediaCategoryManager
	{
		IAudioCategoryList Artists { get; }
		
		IAudioCategoryList Albums { get;}

		IAudioCategoryList Genres { get;}
	}
}
