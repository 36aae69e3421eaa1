namespace ZALRELIN.Device
{
    /// <summary>
    /// 异步任务结束通知事件附加参数接口
    /// </summary>
    public interface IAsyncTaskCompletedEventArgs
    {
        /// <summary>
        /// 所属任务
        /// </summary>
        IAsyncTask Task { get; }

        /// <summary>
        /// 任务完成状态
        /// </summary>
        TaskCompletedStatus Status { get; }

        /// <summary>
        /// 指示异步任务是否成功完成
        /// </summary>
        bool IsSuccessCompleted { get; }

        /// <summary>
        /// 指示异步任务是否已被取消
        /// </summary>
        bool Cancelled { get; }

        /// <summary>
        /// 异步任务的执行结果
        /// </summary>
        object Result { get; }

        /// <summary>
        /// 异步任务执行中可能发生的异常
        /// </summary>
        System.Exception Error { get; }

        /// <summary>
        /// 异步任务执行中可能发生的错误编号
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// 异步任务执行中可能发生的错误描述
        /// </summary>
        string ErrorText { get; }

        /// <summary>
        /// 任务创建时附加的用户自定义关联参数
        /// </summary>
        object UserState { get; }
    }
}
