namespace ZALRELIN.Device
{
    /// <summary>
    /// 应用程序数据缓存目录集合接口
    /// </summary>
    public interface IAppdataDirectoryList : System.Collections.ICollection, IDataItemList, System.Collections.IEnumerable
    {
        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="completed">完成回调函数</param>
        /// <param name="userState">回调参数</param>
        IAsyncTask Clear(SyncCompletedHandler completed, object userState);

        /// <summary>
        /// 添加数据缓存目录
        /// </summary>
        /// <param name="directory">目录</param>
        /// <param name="storeMedium">存储介质</param>
        IAppdataDirectory Add(string directory, StoreMedium storeMedium);

        /// <summary>
        /// 删除数据缓存目录
        /// </summary>
        bool Remove(IAppdataDirectory value);

        /// <summary>
        /// 删除指定序号的数据缓存目录
        /// </summary>
        void RemoveAt(int index);

        /// <summary>
        /// 指定序号的数据缓存目录
        /// </summary>
        IAppdataDirectory this[int index] { get; }
    }
}
