namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of ILongIdKeyDataItem.
	/// </summary>
	public interface ILongIdKeyDataItem
	{
		/// <summary>
		/// Key for items identified by a long id.
		/// </summary>
		long Id { get; }
	}
}
