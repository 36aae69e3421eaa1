/*
 * Video media: playable, visual and keyed by an object id, adding no members.
 */
namespace ZALRELIN.Device
{
	public interface IVideo : IPlayableMedia, IVisualMedia, IObjectIdKeyDataItem
	{
	}
}
