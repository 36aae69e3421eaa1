/*
 * Named list of a contact's address properties, with no members of its own.
 */
namespace ZALRELIN.Device
{
	public interface IContactAddressPropertyList : INamedPropertyList<IAddressProperty>
	{
	}
}
