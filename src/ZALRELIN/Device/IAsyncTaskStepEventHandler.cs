/*
 * Handler signature for step-start notices, receiving IAsyncTaskStepEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void IAsyncTaskStepEventHandler(object sender, IAsyncTaskStepEventArgs e);
}
