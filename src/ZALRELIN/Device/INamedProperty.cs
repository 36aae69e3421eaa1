/*
 * Adds a settable Name to a contact property.
 */
namespace ZALRELIN.Device
{
	public interface INamedProperty: IContactProperty
	{
		string Name { get; set;}
	}
}
