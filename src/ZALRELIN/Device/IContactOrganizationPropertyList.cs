/*
 * Extends the named list of IOrganizationProperty items with Add overloads that also take company
 * and title strings.
 */
namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IContactOrganizationPropertyList.
	/// </summary>
	public interface IContactOrganizationPropertyList : INamedPropertyList<IOrganizationProperty>
	{
		IOrganizationProperty Add(string name, string company, string title);

		IOrganizationProperty Add(int labelId, string company, string title);
	}
}
