/*
 * Declares a named contact property with settable company, department, job, title, symbol, company
 * pronunciation and office location strings.
 */
namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IOrganizationProperty.
	/// </summary>
	public interface IOrganizationProperty: INamedProperty
	{
		string Company { get; set;}

		string Department { get; set;}

		string Job { get; set;}

		string Title { get; set;}

		string Symbol { get; set;}

		string CompanyPronunciation { get; set;}

		string OfficeLocation { get; set;}
	}
}
