namespace ZALRELIN.Device
{
    /// <summary>
    /// 亮度设置接口
    /// </summary>
    public interface IBrightnessSetting : IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        /// <summary>
        /// 获取亮度值,范围1~255
        /// </summary>
        int Brightness { get; set; }

        /// <summary>
        /// 获取屏幕超时值,范围15~1800,以秒计量
        /// </summary>
        int ScreenTimeout { get; set; }
    }
}
