namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IContactStringProperty.
	/// </summary>
	public interface IContactStringProperty: IContactProperty
	{
		/// <summary>
		/// Holds the whole text of a single-valued contact field.
		/// </summary>
		string Value {get;set;}
	}
}
