using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 异步任务接口
    /// </summary>
    public interface IAsyncTask : IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, IDisposable
    {
        /// <summary> 任务名称 </summary>
        string Name { get; }

        /// <summary> 任务当前状态 </summary>
        AsyncTaskState State { get; }

        /// <summary> 成功完成状态 </summary>
        bool IsSuccessCompleted { get; }

        /// <summary> 指示可在执行中是否能被取消 </summary>
        bool CanContinue { get; }

        /// <summary> 指示任务是否已被取消 </summary>
        bool IsCancelled { get; }

        /// <summary>
        /// 取消异步任务
        /// </summary>
        void Cancel();

        /// <summary>
        /// 等待任务结束，并获取它的结果
        /// </summary>
        bool WaitDone();

        /// <summary>
        /// 等待任务结束，并获取它的结果
        /// </summary>
        /// <param name="millisecondsTimeout">等待时间，以毫秒为单位，或者为：Timeout.Infinite -1，永久等待</param>
        /// <returns>任务是否意外结束</returns>
        bool WaitDone(int millisecondsTimeout);

        /// <summary>
        /// 等待异步任务结束，并获取相关的结果参数
        /// </summary>
        /// <param name="millisecondsTimeout">等待时间，以毫秒为单位，或者为：Timeout.Infinite -1，永久等待</param>
        /// <returns>相关的结果参数，如果等待超时，则抛出异常</returns>
        IAsyncTaskCompletedEventArgs WaitResult(int millisecondsTimeout);

        /// <summary>
        /// Object to lock on when using the task from more than one thread.
        /// </summary>
        object SyncRoot { get; }

        /// <summary>
        /// 异步任务进度改变通知事件
        /// </summary>
        event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;
    }


    /// <summary>
    /// 异步任务接口
    /// </summary>
    public interface IAsyncTask2 : IAsyncTask, System.IDisposable,
        System.IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents
    {
        /// <summary>
        /// 获取任务执行结果
        /// </summary>
        object Result { get; }

        /// <summary>
        /// 获取任务执行中发生的错误编号
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// 获取任务执行中发生的错误描述
        /// </summary>
        string ErrorText { get; }

        /// <summary>
        /// 获取任务执行中发生的异常
        /// </summary>
        System.Exception Error { get; }
    }
}
