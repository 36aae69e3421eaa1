/*
 * Narrows file media to items that also carry a media category type.
 */
namespace ZALRELIN.Device
{
	public interface IMedia: IFileMedia
	{
		MediaCategoryType Category { get; }
	}
}
