using System.ComponentModel;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Progress that a handler may cancel by setting Cancel.
	/// </summary>
	public class CancelableProgressChangedEventArgs : ProgressChangedEventArgs
	{
		public CancelableProgressChangedEventArgs(int progressPercentage, object userState)
			: base(progressPercentage, userState)
		{
		}

		public bool Cancel { get; set; }
	}
}
