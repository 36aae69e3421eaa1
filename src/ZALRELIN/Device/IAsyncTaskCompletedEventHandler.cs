/*
 * Handler signature for task completion, receiving IAsyncTaskCompletedEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void IAsyncTaskCompletedEventHandler(object sender, IAsyncTaskCompletedEventArgs e);
}
