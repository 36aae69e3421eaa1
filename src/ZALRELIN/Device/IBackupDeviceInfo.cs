using System;
using System.Drawing;
namespace ZALRELIN.Device
{
    /// <summary>
    /// 备份设备信息接口。
    /// 描述备份出来的设备信息。
    /// </summary>
    public interface IBackupDeviceInfo
    {
        /// <summary>
        /// 拷贝信息
        /// </summary>
        /// <param name="source">来源的设备信息</param>
        void Assign(IDeviceInfo source);

        /// <summary>
        /// 保存设备信息
        /// </summary>
        /// <returns>返回用于异步操作的对象</returns>
        IAsyncTask Save(SyncCompletedHandler completed, object userState);

        /// <summary>
        /// 设备ID
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// 识别码
        /// </summary>
        string PSN { get; set; }

        /// <summary>
        /// 系统显示名称
        /// </summary>
        string DisplayName { get; set; }
        /// <summary>
        /// 备注姓名
        /// </summary>
        string CustomName { get; set; }

        /// <summary>
        /// 别名
        /// </summary>
        string Alias { get; set; }

        /// <summary>
        /// 制造厂商
        /// </summary>
        string Manufacturer { get; set; }

        /// <summary>
        /// 商标名称
        /// </summary>
        string Brand { get; set; }

        /// <summary>
        /// 产品型号
        /// </summary>
        string Model { get; set; }

        /// <summary>
        /// 运营商
        /// </summary>
        string Carrier { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        string PhoneNumber { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// WiFi地址
        /// </summary>
        string WiFiAddress { get; set; }

        /// <summary>
        /// 国际移动施备身份码
        /// </summary>
        string IMEI { get; set; }

        /// <summary>
        /// 国际移动用户识别码
        /// </summary>
        string IMSI { get; set; }

        /// <summary>
        /// 操作系统平台
        /// </summary>
        MobilePlatformID OSPlatform { get; set; }

        /// <summary>
        /// 操作系统平台版本号
        /// </summary>
        string OSVersion { get; set; }

        /// <summary>
        /// 操作系统平台版本代码
        /// </summary>
        string OSVersionCode { get; set; }

        /// <summary>
        /// 固件版本
        /// </summary>
        string FirmwareVersion { get; set; }

        /// <summary>
        /// Icon values are stored as strings.
        /// </summary>
        string SmallIcon { get; set; }
        string LargeIcon { get; set; }

        /// <summary>
        /// 分辨率显示代码
        /// </summary>
        Size ScreenSize { get; set; }

        /// <summary>
        /// 语言代码
        /// </summary>
        string Language { get; set; }

        /// <summary>
        /// 国家代码
        /// </summary>
        string Country { get; set; }

        /// <summary>
        /// 基带版本号
        /// </summary>
        string Baseband { get; set; }

        /// <summary>
        /// bootloader版本
        /// </summary>
        string Bootloader { get; set; }

        /// <summary>
        /// Battery level is kept as a string.
        /// </summary>
        string BatteryLevel { get; set; }
        bool HasRoot { get; set; }

        /// <summary>
        /// 首次备份日期
        /// </summary>
        DateTime AddedTime { get; }

        /// <summary>
        /// Time of the last change to the saved device info.
        /// </summary>
        DateTime ModifiedTime { get; }
    }
}
