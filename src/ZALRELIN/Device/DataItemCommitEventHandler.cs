/*
 * Event handler signature: a sender plus DataItemCommitEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void DataItemCommitEventHandler(object sender, DataItemCommitEventArgs e);
}
