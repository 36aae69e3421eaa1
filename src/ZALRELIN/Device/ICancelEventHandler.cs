namespace ZALRELIN.Device
{
    /// <summary>
    /// 可取消操作的事件通知处理函数
    /// </summary>
    public delegate void ICancelEventHandler(object sender, ICancelEventArgs e);
}
