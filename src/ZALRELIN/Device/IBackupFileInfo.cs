using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 备份文件信息接口
    /// </summary>
    public interface IBackupFileInfo
    {
        /// <summary>
        /// 备份文件名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 备份文件路径
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// 备份时间
        /// </summary>
        DateTime CreationTime { get; }

        /// <summary>
        /// 设备描述
        /// </summary>
        IMobileDevice Device { get; }

        /// <summary>
        /// 是否打开密码
        /// </summary>
        bool IsEncryption { get; }

        /// <summary>
        /// 删除
        /// </summary>
        void Delete();
    }
}
