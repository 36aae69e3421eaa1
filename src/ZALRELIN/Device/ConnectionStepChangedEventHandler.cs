/*
 * Event handler signature: a sender plus ConnectionStepChangedEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void ConnectionStepChangedEventHandler(object sender, ConnectionStepChangedEventArgs e);
}
