namespace ZALRELIN.Device
{
    /// <summary>
    /// 应用程序数据缓存目录接口
    /// </summary>
    public interface IAppdataDirectory : IDataItem
    {
        /// <summary>
        /// 该文件目录关联的文件管理器
        /// </summary>
        IFileManager FileManager { get; }

        /// <summary>
        /// 存储介质
        /// </summary>
        StoreMedium StoreMedium { get; }

        /// <summary>
        /// 目录
        /// </summary>
        string Directory { get; }
    }
}
