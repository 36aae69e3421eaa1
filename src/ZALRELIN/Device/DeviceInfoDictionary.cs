using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The raw device properties by name. Enumerating it through IDeviceInfoDictionary gives
	/// KeyValuePair&lt;string, object&gt; items, as a device info's Assign reads them.
	/// </summary>
	public class DeviceInfoDictionary : Dictionary<string, object>, IDeviceInfoDictionary
	{
		public DeviceInfoDictionary()
		{
		}

		public DeviceInfoDictionary(IDictionary<string, object> dictionary)
			: base(dictionary)
		{
		}

		ICollection IDeviceInfoDictionary.Keys
		{
			get { return Keys; }
		}

		ICollection IDeviceInfoDictionary.Values
		{
			get { return Values; }
		}

		IDictionaryEnumerator IDeviceInfoDictionary.GetEnumerator()
		{
			return (IDictionaryEnumerator)((IEnumerable<KeyValuePair<string, object>>)this).GetEnumerator();
		}
	}
}
