using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 联系人的日期属性接口
    /// </summary>
    public interface IContactDateProperty : INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        /// <summary>
        /// 时间
        /// </summary>
        DateTime Value { get; set; }
    }
}
