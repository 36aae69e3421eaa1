namespace ZALRELIN.Device
{
    /// <summary>
    /// Task with a parent; Run(parentTask) lets the parent decide whether the work goes on, and
    /// CancelAll cancels the task and every task attached to it.
    /// </summary>
    public interface IAsyncTaskControl : IAsyncTask, System.IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, System.IDisposable
    {
        /// <summary>
        /// 获取设置本次任务的从属任务
        /// </summary>
        IAsyncTask ParentTask { get; }

        /// <summary>
        /// 开始任务
        /// </summary>
        bool Start();
        
        /// <summary>
        /// 执行异步任务
        /// </summary>
        /// <returns>返回true表示执行成功，否则表示执行失败</returns>
        bool Run();

        /// <summary>
        /// 执行异步任务
        /// </summary>
        /// <param name="parentTask">有父任务则决定是否继续工作</param>
        /// <returns>返回true表示执行成功，否则表示执行失败</returns>
        bool Run(IAsyncTask parentTask);

        /// <summary>
        /// 等待从属任务成功结束
        /// </summary>
        /// <param name="parentTask">从属任务指示器</param>
        /// <param name="millisecondsTimeout">等待超时毫秒数</param>
        /// <returns>返回true表示任务成功结束，否则返回false</returns>
        bool WaitDone(IAsyncTask parentTask, int millisecondsTimeout);

        /// <summary>
        /// 取消此任务及其下所有依附的异步任务
        /// </summary>
        void CancelAll();
    }
}
