namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of ISmsItem.
	/// </summary>
	public interface ISmsItem: IMsgItem
	{
		/// <summary>
		/// Files attached to the message.
		/// </summary>
		IAttachmentList Attachments { get; }
	}
}
