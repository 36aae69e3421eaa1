/*
 * Event handler signature: a sender plus CancelableProgressChangedEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void CancelableProgressChangedEventHandler(object sender, CancelableProgressChangedEventArgs e);
}
