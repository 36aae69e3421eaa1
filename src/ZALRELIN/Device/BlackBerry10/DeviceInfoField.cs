/*
 * Holds descriptive values for one BlackBerry 10 device as a plain property bag. Each property
 * reads and writes its own backing field with no validation, conversion or change notification, so
 * whatever a caller stores comes back unchanged. Nothing here fills the values, so a reader
 * elsewhere must set them. Until then every string property is null, ScreenSize is an empty 0 by 0
 * Size and HasRoot is false.
 */
using System.Drawing;

using ZALRELIN.Device;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Description of DeviceInfoField.
	/// </summary>
	[System.Reflection.Obfuscation]
	public class DeviceInfoField
	{
		string id;
		string psn;
		string name;
		string customName;
		string alias;
		string manufacturer;
		string brand;
		string model;
		string carrier;
		string phoneNumber;
		string serialNumber;
		string wifiAddress;
		string imei;
		string imsi;
		/// <summary>
		/// Stays at the enum's zero value until set, because the constructor assigns nothing.
		/// </summary>
		MobilePlatformID osPlatform;
		string osVersion;
		string osVersionCode;
		string firmwareVersion;
		string smallIcon;
		string largeIcon;
		/// <summary>
		/// Size is a struct, so this can never be null; an unset value reads as width 0 and height
		/// 0, which callers should treat as unknown rather than as a real screen.
		/// </summary>
		Size screenSize;
		string language;
		string country;
		string baseband;
		string bootloader;
		/// <summary>
		/// Kept as text rather than a number, so no range such as 0 to 100 is enforced and any
		/// parsing is left to the consumer.
		/// </summary>
		string batteryLevel;
		
		/// <summary>
		/// Backing field for HasRoot; the field and the property have different names but hold the
		/// same flag, which is false until a caller sets it.
		/// </summary>
		bool isJailbreak;
		
		/// <summary>
		/// Leaves every field at its default; values are assigned afterwards through the
		/// properties.
		/// </summary>
		public DeviceInfoField()
		{
		}

        public string Id
        {
            get {
                return id;
            }
            set {
                id = value;
            }
        }

        public string PSN
        {
            get {
                return psn;
            }
            set {
                psn = value;
            }
        }

        /// <summary>
        /// Reads and writes the field called name; CustomName and Alias have their own fields, so
        /// setting one of the three never changes the others.
        /// </summary>
        public string DisplayName
        {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        public string CustomName
        {
            get {
                return customName;
            }
            set {
                customName = value;
            }
        }

        public string Alias
        {
            get {
                return alias;
            }
            set {
                alias = value;
            }
        }

        public string Manufacturer
        {
            get {
                return manufacturer;
            }
            set {
                manufacturer = value;
            }
        }

        public string Brand
        {
            get {
                return brand;
            }
            set {
                brand = value;
            }
        }

        public string Model
        {
            get {
                return model;
            }
            set {
                model = value;
            }
        }

        public string Carrier
        {
            get {
                return carrier;
            }
            set {
                carrier = value;
            }
        }

        public string PhoneNumber
        {
            get {
                return phoneNumber;
            }
            set {
                phoneNumber = value;
            }
        }

        public string SerialNumber
        {
            get {
                return serialNumber;
            }
            set {
                serialNumber = value;
            }
        }

        /// <summary>
        /// Stored as given, with no format checked or normalised.
        /// </summary>
        public string WiFiAddress
        {
            get {
                return wifiAddress;
            }
            set {
                wifiAddress = value;
            }
        }
        
        public string IMEI
        {
            get {
                return imei;
            }
            set {
                imei = value;
            }
        }

        public string IMSI
        {
            get {
                return imsi;
            }
            set {
                imsi = value;
            }
        }

        public MobilePlatformID OSPlatform
        {
            get {
                return osPlatform;
            }
            set {
                osPlatform = value;
            }
        }

        /// <summary>
        /// Free text kept apart from OSVersionCode; setting one never updates the other.
        /// </summary>
        public string OSVersion
        {
            get {
                return osVersion;
            }
            set {
                osVersion = value;
            }
        }

        public string OSVersionCode
        {
            get {
                return osVersionCode;
            }
            set {
                osVersionCode = value;
            }
        }

        public string FirmwareVersion
        {
            get {
                return firmwareVersion;
            }
            set {
                firmwareVersion = value;
            }
        }

        public string SmallIcon
        {
            get {
                return smallIcon;
            }
            set {
                smallIcon = value;
            }
        }

        public string LargeIcon
        {
            get {
                return largeIcon;
            }
            set {
                largeIcon = value;
            }
        }

        /// <summary>
        /// Assigning copies the Size value, so later changes to the caller's variable do not affect
        /// the stored size.
        /// </summary>
        public Size ScreenSize
        {
            get {
                return screenSize;
            }
            set {
                screenSize = value;
            }
        }

        public string Language
        {
            get {
                return language;
            }
            set {
                language = value;
            }
        }

        public string Country
        {
            get {
                return country;
            }
            set {
                country = value;
            }
        }

        public string Baseband
        {
            get {
                return baseband;
            }
            set {
                baseband = value;
            }
        }

        public string Bootloader
        {
            get {
                return bootloader;
            }
            set {
                bootloader = value;
            }
        }

        /// <summary>
        /// Returned exactly as stored, for example "85" or an empty string, with no unit or percent
        /// sign added.
        /// </summary>
        public string BatteryLevel
        {
            get {
                return batteryLevel;
            }
            set {
                batteryLevel = value;
            }
        }

        public bool HasRoot
        {
            get {
                return isJailbreak;
            }
            set {
                isJailbreak = value;
            }
        }
    }
}
