using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The app list of the device; install calls return the item at once, while the install goes on
    /// in the task.
    /// </summary>
    public interface IAppItemList : System.Collections.ICollection, IMobileListSync, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        /// <summary>
        /// 加载应用程序列表
        /// </summary>
        /// <param name="methods">加载方式</param>
        /// <param name="completed">异步完成回调函数</param>
        /// <param name="userState">异步完成回调参数</param>
        IAsyncTask Load(AppsLoadFlags methods, SyncCompletedHandler completed, object userState);

        /// <summary>
        /// 安装应用程序
        /// </summary>
        /// <param name="path">应用程序的安装文件(例如:APK文件)路径</param>
        /// <param name="appInstallMedia">安装目标存储介质</param>
        /// <param name="overwrite">是否覆盖老版本</param>
        /// <param name="callback">安装完成后回调</param>
        /// <param name="userState">该操作附加用户参数,该参数通过SyncCompletedHandler返回</param>
        /// <param name="task">一个异步任务描述,并不一定等到安装完毕才返回,请用callback等待结果</param>
        /// <returns>返回安装的应用的详细信息(先同步返回的)</returns>
        IDeviceAppItem Install(string path, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler callback, object userState, out IAsyncTask task);

        /// <summary>
        /// 安装应用程序
        /// </summary>
        /// <param name="sourceStream">应用程序的安装文件数据流</param>
        /// <param name="destFileName">目标文件名(目标路径默认值是约定的临时安装目录)</param>
        /// <param name="appInstallMedia">安装目标存储介质</param>
        /// <param name="overwrite">是否覆盖老版本</param>
        /// <param name="callback">安装完成后回调</param>
        /// <param name="userState">该操作附加用户参数,该参数通过SyncCompletedHandler返回 </param>
        /// <param name="task"> 一个异步任务描述,并不一定等到安装完毕才返回,请用callback等待结果</param>
        /// <returns>返回安装的应用的详细信息(先同步返回的)</returns>
        IDeviceAppItem Install(Stream sourceStream, string destFileName, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler callback, object userState, out IAsyncTask task);

        /// <summary>
        /// 是否安装应用程序
        /// </summary>
        /// <param name="path">应用程序的安装文件(例如:APK文件)路径</param>
        /// <returns>如果存在指定的资源则返回true,否则返回false</returns>
        bool IsInstalled(string path);

        /// <summary>
        /// 查找指定的应用程序
        /// </summary>
        /// <param name="packageName">应用程序的包名</param>
        /// <returns>返回已经安装应用程序描述类</returns>
        IDeviceAppItem Find(string packageName);

        /// <summary>
        /// 清空应用程序
        /// </summary>
        void Clear();

        /// <summary>
        /// 移除指定的应用程序
        /// </summary>
        /// <param name="value">应用程序描述</param>
        /// <returns>成功返回true，否则返回false</returns>
        bool Remove(IDeviceAppItem value);

        /// <summary>
        /// 移除指定索引的应用程序
        /// </summary>
        /// <param name="index">索引值</param>
        void RemoveAt(int index);

        /// <summary>
        /// 查找指定索引的应用程序
        /// </summary>
        /// <param name="index">索引值</param>
        /// <returns>返回已经安装应用程序描述类</returns>
        IDeviceAppItem this[int index] { get; }
    }
}
