/*
 * IM address property: the normal value property plus a service provider string.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IContactIMProperty : IContactNormalProperty, INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        /// <summary>
        /// 服务提供商
        /// </summary>
        string ServiceProvider { get; set; }
    }
}
