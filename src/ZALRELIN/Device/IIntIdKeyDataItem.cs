/*
 * Exposes a read-only int Id for items keyed by an integer.
 */
namespace ZALRELIN.Device
{
	public interface IIntIdKeyDataItem
	{
		int Id { get;}
	}
}
