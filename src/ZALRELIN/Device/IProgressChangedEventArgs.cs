/*
 * Declares a progress handler delegate and its arguments: a percentage, user state and a read-only
 * Cancel flag.
 */
namespace ZALRELIN.Device
{
	public delegate void IProgressChangedEventHandler(object sender, IProgressChangedEventArgs e);

	public interface IProgressChangedEventArgs
	{
		int ProgressPercentage { get; }

		object UserState { get; }

		bool Cancel { get; }
	}
}
