namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs a task as a series of weighted steps. Each step's weight adds to the overall progress,
    /// and a step handler may cancel the steps after it. Do not dispose a step before it has ended.
    /// </summary>
    public interface IAsyncTaskExecution : IAsyncTask, System.IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, System.IDisposable
    {
        /// <summary>
        /// 启动任务
        /// </summary>
        /// <returns>返回true，开始任务成功，否则返回false</returns>
        bool Start();

        /// <summary>
        /// 执行异步子任务
        /// </summary>
        /// <param name="task">异步子任务</param>
        /// <returns>返回true表示执行成功，否则表示执行失败</returns>
        bool ExecuteTask(IAsyncTask task);

        /// <summary>
        /// 执行异步子任务
        /// </summary>
        /// <param name="task">异步子任务</param>
        /// <param name="stepName">步骤名称</param> 
        /// <param name="stepValue">步骤类别</param>
        /// <param name="stepWeight">步骤权重</param>
        /// <returns>返回true表示执行成功，否则表示执行失败</returns>
        bool ExecuteTask(IAsyncTask task, string stepName, TaskStep stepValue, double stepWeight);

        /// <summary>
        /// 执行异步子任务
        /// </summary>
        /// <param name="task">异步子任务</param>
        /// <param name="stepName">步骤名称</param> 
        /// <param name="stepValue">步骤类别</param>
        /// <param name="valueName">步骤详细描述</param>
        /// <param name="stepWeight">步骤权重</param>
        /// <returns>返回true表示执行成功，否则表示执行失败</returns>
        bool ExecuteTask(IAsyncTask task, string stepName, TaskStep stepValue, string valueName, double stepWeight);

        /// <summary>
        /// 等待子任务（非异步方式）
        /// </summary>
        /// <param name="task">异步任务</param>
        /// <returns>异步任务成功结束返回true，否则返回false</returns>
        bool WaitTaskDone(IAsyncTask task);

        /// <summary>
        /// 等待子任务（非异步方式）
        /// </summary>
        /// <param name="task">异步任务</param>
        /// <param name="miliseconds">等待超时毫秒数</param>
        /// <returns>异步任务成功返回true，否则返回false</returns>
        bool WaitTaskDone(IAsyncTask task, int miliseconds);

        /// <summary>
        /// 等待子任务（非异步方式）
        /// </summary>
        /// <param name="task">异步任务</param>
        /// <param name="stepName">步骤名称</param> 
        /// <param name="stepValue">步骤类别</param>
        /// <param name="stepWeight">步骤权重</param>
        /// <returns>异步任务成功返回true，否则返回false</returns>
        bool WaitTaskDone(IAsyncTask task, string stepName, TaskStep stepValue, double stepWeight);

        /// <summary>
        /// 等待子任务（非异步方式）
        /// </summary>       
        /// <param name="task">异步任务</param>
        /// <param name="miliseconds">等待超时毫秒数</param>
        /// <param name="stepName">步骤名称</param> 
        /// <param name="stepValue">步骤类别</param>
        /// <param name="valueName">步骤详细描述</param>
        /// <param name="stepWeight">步骤权重</param>
        /// <returns>异步任务成功返回true，否则返回false</returns>
        bool WaitTaskDone(IAsyncTask task, int miliseconds, string stepName, TaskStep stepValue, string valueName, double stepWeight);

        /// <summary>
        /// 开始步骤（在异步方法中使用）
        /// </summary>     
        /// <param name="stepName">步骤名称</param> 
        /// <param name="stepValue">步骤类别</param>
        /// <param name="valueName">步骤详细描述</param>
        /// <param name="stepWeight">步骤权重</param>
        /// <returns>返回IAsyncStep，如果对step某些属性修改将实时速率到StepChanged事件参数中，可以在Dispose中手动结束步骤，或直接释放步骤（在结束步骤之前不要释放或回收步骤）</returns>
        IAsyncTaskStep OnStepStart(string stepName, TaskStep stepValue, string valueName, double stepWeight);

        /// <summary>
        /// 步骤己完成（当有新步骤耽心时,完成被指示的上一步骤，具体方式处不讨论，应该不在该类中处理）
        /// </summary>
        /// <param name="stepName">步骤名称</param> 
        /// <param name="stepValue">步骤类别</param>
        /// <returns>返回true表示继续任务，否则应当取消任务</returns>
        bool OnStepChanging(string stepName, TaskStep stepValue);

        /// <summary>
        /// 手动更新任务进度
        /// </summary>
        /// <param name="startPercent">起始进度，-1 改为累加进度</param>
        /// <param name="stepWeight">当前步骤权重</param>
        void OnStepChanged(int startPercent, double stepWeight);

        /// <summary>
        /// 手动更新任务进度
        /// </summary>
        /// <param name="stepWeight">当前步骤权重</param>
        void OnStepChanged(double stepWeight);

        /// <summary>
        /// 将该前任务挂起若干事件
        /// </summary>
        /// <param name="miliseconds">如果小于或等于 0，则不挂起该线程</param>
        void Sleep(int miliseconds);

        /// <summary>
        /// 完成当前任务
        /// </summary>
        /// <param name="isSuccess">指示是否成功</param>
        void FireCompleted(bool isSuccess);
    }
}
