/*
 * Event handler signature: a sender plus DecryptCompletedEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void DecryptCompletedHandler(object sender, DecryptCompletedEventArgs e);
}
