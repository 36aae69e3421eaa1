namespace ZALRELIN.Device
{
    /// <summary>
    /// 应用项接口
    /// </summary>
    public interface IAppItem
    {
        /// <summary>
        /// 应用名显示
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// 应用名标识
        /// </summary>
        string Indentifier { get; set; }

        /// <summary>
        /// 应用程序安装文件路径
        /// </summary>
        string Path { get; set; }
    }
}
