/*
 * Delegate signature for handlers of progress changes from cancelable tasks.
 */
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace MobileTrans
{
	public delegate void CancelableTaskProgressChangedEventHandler(object sender, CancelableTaskProgressChangedEventArgs e);
}
