/*
 * Declares one playlist entry with a media id, a settable order and a settable media.
 */
namespace ZALRELIN.Device
{
	public interface IPlaylistItem: IObjectIdKeyDataItem, IDataItem
	{
		object MediaId { get; }

		int Order {get; set; }

		IPlayableMedia Media { get; set; }
	}
}
