using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 联系人组属性
    /// </summary>
    public interface IContactGroupProperty : IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        /// <summary>
        /// 组ID
        /// </summary>
        int GroupId { get; set; }
        /// <summary>
        /// 组名
        /// </summary>
        string Name { get; }
    }
}
