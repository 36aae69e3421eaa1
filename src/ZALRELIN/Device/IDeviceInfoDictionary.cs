/*
 * Declares a read-only dictionary of device details with string keys and object values, exposing
 * keys, values, lookups and a dictionary enumerator.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	public interface IDeviceInfoDictionary : ICollection
	{
		ICollection Keys { get; }
		ICollection Values { get; }
		
		IDictionaryEnumerator GetEnumerator();

		bool ContainsKey(string key);

		bool ContainsValue(object value);

		bool TryGetValue(string key, out object value);

		object this[string key] { get; }
	}
}
