namespace ZALRELIN.Device
{
    /// <summary>
    /// 可取消操作事件附加参数接口
    /// </summary>
    public interface ICancelEventArgs
    {
        /// <summary> 指示是否取消对当前进度的操作 </summary>
        bool Cancel { get; set; }
    }
}
