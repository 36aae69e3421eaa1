/*
 * Declares playable media with metadata and a double Duration, and a list that adds by file name
 * and category, finds by path or id, and removes entries.
 */
namespace ZALRELIN.Device
{
	public interface IPlayableMedia: IMedia, IBaseMetaInfo
	{
		double Duration { get; }
	}
	
	public interface IPlayableMediaList: System.Collections.ICollection
	{
		IPlayableMedia Add(string destFileName, MediaCategoryType category);

		IPlayableMedia Find(string path);

		IPlayableMedia Find(object id);

		bool Contains(IPlayableMedia value);

		void Clear();

		bool Remove(IPlayableMedia value);

		void RemoveAt(int index);

		IPlayableMedia this[int index] { get; }
	}
}
