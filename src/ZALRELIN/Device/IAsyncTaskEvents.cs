namespace ZALRELIN.Device
{
    /// <summary>
    /// 异步任务接口
    /// </summary>
    public interface IAsyncTaskEvents
    {
        /// <summary>
        /// 异步任务进度改变通知事件
        /// </summary>
        event IProgressChangedEventHandler AsyncProgressChanged;

        /// <summary>
        /// 异步任务结束通知事件
        /// </summary>
        event IAsyncTaskCompletedEventHandler AsyncCompleted;

        /// <summary>
        /// 异步任务状态改变时通知事件
        /// </summary>
        event System.EventHandler StateChanged;

        /// <summary>
        /// 异步任务将要被取消时的通知事件
        /// </summary>
        event System.EventHandler Canceling;

        /// <summary>
        /// 异步任务步骤开始时的通知事件，可通过设置Cancel指示取消后续步骤
        /// </summary>
        event IAsyncTaskStepEventHandler StepChanged;
    }
}
