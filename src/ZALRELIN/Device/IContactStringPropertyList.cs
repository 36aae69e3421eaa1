namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IContactStringPropertyList.
	/// </summary>
	public interface IContactStringPropertyList : IContactPropertyList<IContactStringProperty>
	{
		/// <summary>
		/// Shorthand that adds an entry and sets its Value in one call.
		/// </summary>
		IContactStringProperty Add(string value);
	}
}
