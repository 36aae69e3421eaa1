/*
 * Event handler signature: a sender plus DeviceShutdowningEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void DeviceShutdowningEventHandler(object sender, DeviceShutdowningEventArgs e);
}
