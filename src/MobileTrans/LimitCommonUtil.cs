using System;
using ZALRELIN.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace MobileTrans
{
	public class LimitCommonUtil
	{
		public LimitCommonUtil ()
		{
		}

		private static int ExpireTime = 5;
		private static string LimitDevInfo_Isadmin = "LimitDevInfo_Isadmin";
		private static string LimitDevInfo_Email = "LimitDevInfo_Email";
		private static string LimitDevInfo_DeviceInfo = "LimitDevInfo_DeviceInfo";
		private static string LimitDevInfo_ExpiredTime = "LimitDevInfo_ExpiredTime";
		/// <summary>
		/// Decodes the stored setting from Base64, then reads the bytes as big-endian UTF-16, the
		/// reverse of the encoding in SetDeviceInfosFromRegedit. An empty setting yields an empty
		/// string, and malformed Base64 makes Convert.FromBase64String throw.
		/// </summary>
		public static string GetBusinessEmailFromRegedit()
		{
			string pwd = string.Empty;
			string encpwd = ZalrelinConfigAppResource.AppConfigAppResource.System.BusinesslimitDeviceEmail;
			if (encpwd != string.Empty) {
				pwd = Encoding.BigEndianUnicode.GetString (Convert.FromBase64String (encpwd));
			}
			return pwd;
		}
		public static string GetDeviceInfosFromRegedit()
		{
			string pwd = string.Empty;
			// Reads a different configuration object than GetBusinessEmailFromRegedit, but decodes
			// it the same way.
			string encpwd = ZalrelinConfig.AppConfig.System.limitDeviceInfo;
			if (encpwd != string.Empty) {
				pwd = Encoding.BigEndianUnicode.GetString (Convert.FromBase64String (encpwd));
			}
			return pwd;
		}

		/// <summary>
		/// Stores the text as Base64 of its big-endian UTF-16 bytes, so "ab" becomes the bytes 00
		/// 61 00 62 and is saved as "AGEAYg==".
		/// </summary>
		public static void SetDeviceInfosFromRegedit(string devicesInfo)
		{
			ZalrelinConfig.AppConfig.System.limitDeviceInfo = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(devicesInfo));
		}

		/// <summary>
		/// Checks the TransValidate.
		/// </summary>
		/// <returns><c>true</c>, if TransValidate was checked, <c>false</c> otherwise.</returns>
		public static bool CheckTransValidate(){
		
			bool validate = false;
			return validate;
		}
	}
}
