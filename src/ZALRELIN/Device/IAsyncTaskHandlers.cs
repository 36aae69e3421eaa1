using System.Runtime.InteropServices;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 异步任务接口
    /// </summary>
    public interface IAsyncTaskHandlers
    {
        /// <summary>
        /// 异步任务进度改变通知事件
        /// </summary>
        [DispId(1)]
        void AsyncProgressChanged(System.Object sender ,IProgressChangedEventArgs e);

        /// <summary>
        /// 异步任务结束通知事件
        /// </summary>
        [DispId(2)]
        void AsyncCompleted(System.Object sender ,IAsyncTaskCompletedEventArgs e);
        /// <summary>
        /// 异步任务状态改变时通知事件
        /// </summary>
        [DispId(3)]
        void StateChanged(System.Object sender, System.EventArgs e);
        /// <summary>
        /// 异步任务将要被取消时的通知事件
        /// </summary>
        [DispId(4)]
        void Canceling(System.Object sender, System.EventArgs e);

        /// <summary>
        /// 异步任务步骤开始时的通知事件，可通过设置Cancel指示取消后续步骤
        /// </summary>
        [DispId(5)]
        void StepChanged(System.Object sender ,IAsyncTaskStepEventArgs e);
    }
}
