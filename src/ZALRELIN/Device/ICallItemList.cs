using System.Collections;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 通话记录集合接口
    /// </summary>
    public interface ICallItemList : ICollection, IMobileListSync, IEnumerable,IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        /// <summary>
        /// 添加通话记录项
        /// </summary>
        /// <param name="number">号码</param>
        /// <param name="time">时间</param>
        /// <param name="duration">持续时间</param>
        /// <param name="calltype">离去电类型</param>
        /// <returns>返回添加的记录</returns>
        ICallItem Add(string number, System.DateTime time, System.TimeSpan duration, CallType calltype);

        /// <summary>
        /// 清空
        /// </summary>
        void Clear();

        /// <summary>
        /// 删除一个通话记录
        /// </summary>
        bool Remove(ICallItem value);

        /// <summary>
        /// 删除一个通话记录
        /// </summary>
        void RemoveAt(int index);

        /// <summary>
        /// 查找指定ID的通话记录
        /// </summary>
        /// <param name="id"> ID </param>
        ICallItem Find(int id);

        /// <summary>
        /// 获取集合中的指定索引处的元素
        /// </summary>
        ICallItem this[int index] { get; }
    }
}
