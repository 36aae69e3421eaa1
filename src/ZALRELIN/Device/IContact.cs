using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 联系人接口
    /// </summary>
    public interface IContact : IDataItem, IIntIdKeyDataItem, IAccount, IMobileItemSync
    {
        /// <summary> 名 </summary>
        string GivenName { get; set; }
        /// <summary> 中间名 </summary>
        string MiddleName { get; set; }
        /// <summary> 姓 </summary>
        string FamilyName { get; set; }
        /// <summary> 全名（格式化全名by微软：前缀＋名＋中间名＋姓＋后缀）</summary>
        string FullName { get; set; }
        /// <summary>
        /// 格式化名称
        /// </summary>
        string FormalName { get; set; }
        /// <summary> 头像 </summary>
        byte[] PictureData { get; set; }
        /// <summary> 头像路径 </summary>
        string Picture { get; set; }
        /// <summary> 铃声路径 </summary>
        string RingTone { get; set; }
        /// <summary> 创建时间 </summary>
        DateTime CreateTime { get; set; }
        /// <summary> 修改时间 </summary>
        DateTime ModifiedTime { get; set; }

        /// <summary>
        /// 前缀
        /// </summary>
        string Prefix { get; set; }
        /// <summary>
        /// 后缀
        /// </summary>
        string Suffix { get; set; }
        /// <summary>
        /// 名（拼音）
        /// </summary>
        string GivenPronunciation { get; set; }
        /// <summary>
        /// 姓（拼音）
        /// </summary>
        string FamilyPronunciation { get; set; }
        /// <summary>
        /// 中间名（拼音）
        /// </summary>
        string MiddlePronunciation { get; set; }
        /// <summary>
        /// 最爱
        /// </summary>
        bool Favorited { get; set; }
       
        //属性列表
        /// <summary>
        /// 组
        /// </summary>
        IContactGroupPropertyList Groups { get; }
        /// <summary>
        /// 电话号码
        /// </summary>
        IContactNormalPropertyList PhoneNumbers { get; }
        /// <summary>
        /// 电子邮件
        /// </summary>
        IContactNormalPropertyList Emails { get; }
        /// <summary>
        /// IM账户
        /// </summary>
        IContactIMPropertyList IMAddresses { get; }
        /// <summary>
        /// 地址
        /// </summary>
        IContactAddressPropertyList Addresses { get; }
        /// <summary>
        /// 所属组织
        /// </summary>
        IContactOrganizationPropertyList Organizations { get; }
        /// <summary>
        /// 网址
        /// </summary>
        IContactNormalPropertyList Websites { get; }
        /// <summary>
        /// 昵称
        /// </summary>
        IContactStringPropertyList NickNames { get; }
        /// <summary>
        /// 备注
        /// </summary>
        IContactStringPropertyList Notes { get; }
        /// <summary>
        /// 日期
        /// </summary>
        IContactDatePropertyList Dates { get; }
        /// <summary>
        /// sips地址
        /// </summary>
        IContactNormalPropertyList Sips { get; }


    }
}
