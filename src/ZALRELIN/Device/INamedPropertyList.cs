/*
 * Adds creation of named properties from a label id or a name.
 */
namespace ZALRELIN.Device
{
	public interface INamedPropertyList<T>: IContactPropertyList<T>
		where T: INamedProperty
	{
		T Add(int labelId);
		
		T Add(string name);
	}
}
