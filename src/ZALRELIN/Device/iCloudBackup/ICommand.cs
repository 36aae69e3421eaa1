namespace ZALRELIN.Device.iCloudBackup
{
	/// <summary>
	/// Represent a command.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// Normally performs the command.
		/// </summary>
		void Execute();
	}
}
