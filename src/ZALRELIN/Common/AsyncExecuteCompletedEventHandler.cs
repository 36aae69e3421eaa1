/*
 * Callback signature that receives either one output line or the final result of a run program.
 */
namespace ZALRELIN.Common
{
    public delegate void AsyncExecuteCompletedEventHandler(object sender, AsyncExecuteCompletedEventArgs e);
}
