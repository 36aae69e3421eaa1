/*
 * Marks playable audio media as an object-keyed, syncable device data item.
 */
namespace ZALRELIN.Device
{
	public interface IAudio : IPlayableMedia, IObjectIdKeyDataItem, IDataItem, IMobileItemSync
	{
	}
}
