/*
 * Declares an int-keyed media category with a title and type, and a read-only indexed list of such
 * categories.
 */
namespace ZALRELIN.Device
{
	public interface IMediaCategory: IIntIdKeyDataItem
	{
		string Title { get; }
		
		MediaCategoryType CategoryType { get; }
	}

	public interface IMediaCategoryList: System.Collections.ICollection
	{
		bool Contains(IMediaCategory value);

		IMediaCategory this[int index] { get; }
	}
}
