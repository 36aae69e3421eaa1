/*
 * List of a contact's IM properties, built on the normal property list.
 */
namespace ZALRELIN.Device
{
	public interface IContactIMPropertyList : IContactNormalPropertyList<IContactIMProperty>
	{
	}
}
