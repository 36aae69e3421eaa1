/*
 * Exposes whether work was cancelled, plus a settable reference to the task in progress.
 */
namespace ZALRELIN.Device.Android
{
    public interface ICancelTaskMgr
    {
        bool IsCancelled { get; }

        IAsyncTask WorkingTask { get; set; }
    }
}
