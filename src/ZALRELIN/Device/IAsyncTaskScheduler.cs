namespace ZALRELIN.Device
{
    /// <summary>
    /// Queues schedulable tasks; Start(task) runs a task ahead of the queue, and OnTaskCompleted
    /// must be called when a task ends so the schedule can go on.
    /// </summary>
    public interface IAsyncTaskScheduler
    {
        /// <summary>
        /// 添加任务
        /// </summary>
        bool Add(ISchedulableAsyncTask task);
        /// <summary>
        /// 删除任务
        /// </summary>
        bool Remove(ISchedulableAsyncTask task);
        /// <summary>
        /// 清空任务
        /// </summary>
        void Clear();
        /// <summary>
        /// 挂起任务
        /// </summary>
        void Suspend();
        /// <summary>
        /// 唤醒任务
        /// </summary>
        bool Resume();
        /// <summary>
        /// 优先启动该任务执行，当前忽略调度器的控制
        /// </summary>
        bool Start(ISchedulableAsyncTask task);
        /// <summary>
        /// 启动计划任务
        /// </summary>
        /// <param name="synchronous">同步启动后续任务？</param>
        bool StartSchedule(bool synchronous);
        /// <summary>
        /// 任务完成时调用
        /// </summary>
        /// <param name="task">完成任务</param>
        void OnTaskCompleted(ISchedulableAsyncTask task);
    }
}
