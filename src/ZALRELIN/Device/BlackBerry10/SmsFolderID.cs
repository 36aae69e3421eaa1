namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// The folder of a message in the BB10 text messaging database (its folder_id).
	/// </summary>
	enum SmsFolderID
	{
		Inbox = 0,
		Outbox = 1,
		Sent = 2,
		Draft = 3
	}
}
