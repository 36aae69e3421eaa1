namespace ZALRELIN.Device.Android.Protocols
{
    using System;

    /// <summary>
    /// 数据项传输状态
    /// </summary>
    public enum TransferState
    {
        /// <summary>
        /// 未传输
        /// </summary>
        None,
        /// <summary>
        /// 正在等待传输
        /// </summary>
        Waiting,
        /// <summary>
        /// 正在传输中
        /// </summary>
        Transing,
        /// <summary>
        /// 已经成功传输完成
        /// </summary>
        Finished,
        /// <summary>
        /// 传输失败
        /// </summary>
        Failed,
        /// <summary>
        /// 传输已经被取消
        /// </summary>
        Cancelled,
    }

    /// <summary>
    /// 传输状态改变事件类
    /// </summary>
    internal delegate void TransferStateChangedEventHandler(Object sender, TransferStateChangedEventArgs e);
}
