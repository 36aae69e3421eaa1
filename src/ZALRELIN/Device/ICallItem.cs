using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 通话记录项
    /// </summary>
    public interface ICallItem : IDataItem, IIntIdKeyDataItem,IMobileItemSync
    {
        /// <summary>
        /// 被呼叫方号码
        /// </summary>
        string Number { get; }
        /// <summary>
        /// 通话日期时间
        /// </summary>
        DateTime Time { get; }
        /// <summary>
        /// 持续时间
        /// </summary>
        TimeSpan Duration { get; }
        /// <summary>
        /// 离去电类型
        /// </summary>
        CallType CallType { get; }

        /// <summary>
        /// 联系人编号
        /// </summary>
        int ContactId { get; }

        /// <summary>
        /// 联系人名
        /// </summary>
        string ContactName { get; }
    }
}
