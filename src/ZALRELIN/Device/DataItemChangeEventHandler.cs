/*
 * Event handler signature: a sender plus DataItemChangeEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void DataItemChangeEventHandler(object sender, DataItemChangeEventArgs e);
}
