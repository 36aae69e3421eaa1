/*
 * Describes a device's identity, platform, firmware, screen, locale and status values for
 * serialization. Unlike the internal, field-based records beside it, this type is public and uses
 * auto-properties.
 */
using System.Drawing;


namespace ZALRELIN.Device.Backup.Serialization
{
    public class DeviceInfoContent
    {
        public string Id { get; set; }
        public string PSN { get; set; } 
        public string DisplayName { get; set; } 
        public string CustomName { get; set; } 
        public string Alias { get; set; } 
        public string Manufacturer { get; set; }
        public string Brand { get; set; } 
        public string Model { get; set; } 
        public string Carrier { get; set; } 
        public string PhoneNumber { get; set; } 
        public string SerialNumber { get; set; }
        public string WiFiAddress { get; set; } 
        public string IMEI { get; set; } 
        public string  IMSI{ get; set; }
        public MobilePlatformID OSPlatform { get; set; } 
        public string OSVersion { get; set; } 
        public string OSVersionCode { get; set; }
        public string FirmwareVersion { get; set; } 
        public string SmallIcon { get; set; } 
        public string LargeIcon { get; set; } 
        /// <summary>
        /// A System.Drawing.Size, so it serializes as a width and a height.
        /// </summary>
        public Size ScreenSize { get; set; } 
        public string Language { get; set; } 
        public string Country { get; set; }
        public string Baseband { get; set; } 
        public string Bootloader { get; set; } 
        /// <summary>
        /// Kept as a string, not a number.
        /// </summary>
        public string BatteryLevel { get; set; }
        public bool HasRoot { get; set; } 
    }
}
