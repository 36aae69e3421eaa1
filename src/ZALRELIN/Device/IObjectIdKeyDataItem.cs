/*
 * Exposes a read-only Id typed as object, for items keyed that way.
 */
namespace ZALRELIN.Device
{
	public interface IObjectIdKeyDataItem
	{
		object Id { get;}
	}
}
