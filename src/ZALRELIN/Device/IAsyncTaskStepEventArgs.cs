namespace ZALRELIN.Device
{
    /// <summary>
    /// 步骤开始通知接口
    /// </summary>
    public interface IAsyncTaskStepEventArgs : IAsyncTaskCompletedEventArgs, ICancelEventArgs
    {
        /// <summary>
        /// Task that raised this step; Cancel from ICancelEventArgs stops the later steps.
        /// </summary>
        IAsyncTaskExecution ParentTask { get; }

        /// <summary>
        /// 步骤名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 步骤类别
        /// </summary>
        TaskStep Value { get; }

        /// <summary>
        /// 步骤描述
        /// </summary>
        string ValueName { get; }

        /// <summary>
        /// 用户附加信息
        /// </summary>
        object UserValue { get; set; }

        /// <summary>
        /// 指示事件是否已被处理
        /// </summary>
        bool Handled { get; set; }
    }
}
