namespace ZALRELIN.Device
{
    /// <summary>
    /// 手机通话管理器接口
    /// </summary>
    public interface ICallManager : IMobilePrepareSaveSync
    {
        /// <summary>
        /// 获取通话记录
        /// </summary>
        ICallItemList CallLog { get; }

        /// <summary>
        /// 挂断来电（如果本设备不支持，虽然返回异步对象，但状态为己完成，操作结果为失败）
        /// </summary>
        /// <param name="completed">异步操作完成的回调函数</param>
        /// <returns>异步操作对象</returns>
        IAsyncTask Hangup(SyncCompletedHandler completed);

        /// <summary>
        /// 来电通知事件
        /// </summary>
        event CallInEventHandler CallInNotification;

        /// <summary>
        /// 通话管理功能
        /// </summary>
        CallCapacitabilities Capacitabilities { get; }
    }
}
