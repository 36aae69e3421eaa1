/*
 * Keeps a device's details, most of them in one string-keyed dictionary that the property
 * accessors read and write, so the same values show through DeviceInfoDict. Each constructor first
 * calls InitDict for subclasses to seed keys, then either copies the USB base info, taking Id, PSN
 * and SerialNumber from its node, or takes a plain id. Subclasses implement Load and set the sync
 * fields. GetExpectInterfaceCompat gives the interface ids that FindExpectInterface looks for on
 * the node and its children, and ExpectInterfaceStatus reports that interface's status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Device details kept in a dictionary (the keys InitDict seeds are the ones a details view shows),
	/// filled from the USB base info and then by the device's Load.
	/// </summary>
	public abstract class DeviceInfo : IDeviceInfo
	{
		/// <summary>
		/// Backing store of the dictionary-kept properties, keyed by the exact strings in their
		/// accessors. The default comparer is case-sensitive, so "BootLoader" and "BaseBand" must
		/// be spelled as written. DeviceInfoDict wraps this same instance, not a copy.
		/// </summary>
		protected Dictionary<string, object> dict = new Dictionary<string, object>();
		/// <summary>
		/// Backing fields of SyncState and SyncVersion; only subclasses change them.
		/// </summary>
		protected SyncState syncState;
		protected int syncVersion;
		private IDeviceNodeInfo deviceNode;

		public event SyncCompletedHandler Loaded;

		public event EventHandler Changed;

		public event BatteryNotifyEventHandler BatteryNotification;

		/// <summary>
		/// InitDict runs before LoadBaseInfo, so base info overwrites any seeded Alias,
		/// Manufacturer, Model or SerialNumber entry. Being a virtual call in a constructor, an
		/// override runs before the derived constructor's body.
		/// </summary>
		protected DeviceInfo(DeviceBaseInfo baseInfo)
		{
			InitDict();
			if (baseInfo != null)
			{
				LoadBaseInfo(baseInfo);
			}
		}

		/// <summary>
		/// No node is kept here, so FindExpectInterface returns null and ExpectInterfaceStatus is
		/// Unknown unless LoadBaseInfo is called later.
		/// </summary>
		protected DeviceInfo(string id)
		{
			InitDict();
			Id = id;
		}

		protected virtual void InitDict()
		{
		}

		/// <summary>
		/// A stored non-string comes back as its ToString, e.g. an int 85 as "85"; a missing key or
		/// a null value gives defaultValue.
		/// </summary>
		protected string GetDictString(string key, string defaultValue)
		{
			object value;
			if (dict.TryGetValue(key, out value) && value != null)
			{
				return value.ToString();
			}
			return defaultValue;
		}

		/// <summary>
		/// A missing key or a value of another type gives default(T) instead of throwing. An absent
		/// ScreenSize reads as an empty Size, and a string stored under OSVersionCode reads as
		/// null.
		/// </summary>
		private T Get<T>(string key)
		{
			object value;
			return dict.TryGetValue(key, out value) && value is T ? (T)value : default(T);
		}

		/// <summary>
		/// baseInfo must not be null. With no node, Id, PSN and SerialNumber keep their values;
		/// with one, PSN and SerialNumber both take the node's serial number.
		/// </summary>
		public void LoadBaseInfo(DeviceBaseInfo baseInfo)
		{
			deviceNode = baseInfo.DeviceNode;
			Alias = baseInfo.Alias;
			Manufacturer = baseInfo.Manufacturer;
			Model = baseInfo.Model;
			OSPlatform = baseInfo.OSPlatform;
			SmallIcon = baseInfo.SmallIcon;
			LargeIcon = baseInfo.LargeIcon;
			IsUnknown = baseInfo.IsUnknown;
			if (deviceNode != null)
			{
				Id = deviceNode.Id;
				PSN = deviceNode.SerialNumber;
				SerialNumber = deviceNode.SerialNumber;
			}
		}

		public abstract IAsyncTask Load(SyncCompletedHandler completed, object userState);

		/// <summary>
		/// Settles the USB serial number (PSN) of the device; nothing to do by default.
		/// </summary>
		public virtual void FixPSN(bool byConnect)
		{
		}

		/// <summary>
		/// The interface the device's driver talks through: the adb interface of an Android phone.
		/// </summary>
		public virtual bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
		{
			// The ids are filled even when false is returned; only the result, true just for
			// Android here, makes FindExpectInterface search.
			classGuid = Guid.Empty;
			classId = 0xFF;
			subClassId = 0x42;
			protId = 0x01;
			return OSPlatform == MobilePlatformID.Android;
		}

		public IDeviceNodeInfo FindExpectInterface()
		{
			Guid classGuid;
			int classId, subClassId, protId;
			if (deviceNode == null || !GetExpectInterfaceCompat(out classGuid, out classId, out subClassId, out protId))
			{
				return null;
			}
			if (deviceNode.IsCompatible(classId, subClassId, protId))
			{
				return deviceNode;
			}
			// A node that doesn't match by itself has its children searched by class, subclass and
			// protocol; the class guid plays no part.
			return deviceNode.Children == null ? null : deviceNode.Children.Find(classId, subClassId, protId);
		}

		public DeviceNodeStatus ExpectInterfaceStatus
		{
			get
			{
				IDeviceNodeInfo node = FindExpectInterface();
				return node == null ? DeviceNodeStatus.Unknown : node.Status;
			}
		}

		protected virtual void OnLoaded(SyncCompletedEventArgs e)
		{
			// The handler is copied first so that a subscriber leaving after the null check cannot
			// make the call fail.
			SyncCompletedHandler handler = Loaded;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnChanged(EventArgs e)
		{
			EventHandler handler = Changed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnBatteryNotification(BatteryNotifyEventArgs e)
		{
			BatteryNotifyEventHandler handler = BatteryNotification;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public SyncState SyncState { get { return syncState; } }

		public int SyncVersion { get { return syncVersion; } }

		public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read; } }

		public IDeviceNodeInfo DeviceNode { get { return deviceNode; } }

		/// <summary>
		/// Each call wraps the live dictionary anew, so later property sets show through an earlier
		/// wrapper.
		/// </summary>
		public IDeviceInfoDictionary DeviceInfoDict { get { return new InfoDictionary(dict); } }

		public string Id { get; protected internal set; }

		public string PSN { get; protected internal set; }

		public string CustomName { get; set; }

		/// <summary>
		/// CustomName wins over Alias, which wins over manufacturer and model. With both of those
		/// null the result is " " trimmed to an empty string.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (!string.IsNullOrEmpty(CustomName)) return CustomName;
				if (!string.IsNullOrEmpty(Alias)) return Alias;
				return (Manufacturer + " " + Model).Trim();
			}
		}

		public string Alias { get { return GetDictString("Alias", null); } protected internal set { dict["Alias"] = value; } }

		public string Manufacturer { get { return GetDictString("Manufacturer", null); } protected internal set { dict["Manufacturer"] = value; } }

		public string Brand { get { return GetDictString("Brand", null); } protected internal set { dict["Brand"] = value; } }

		public string Model { get { return GetDictString("Model", null); } protected internal set { dict["Model"] = value; } }

		public string Carrier { get { return GetDictString("Carrier", null); } protected internal set { dict["Carrier"] = value; } }

		public string PhoneNumber { get { return GetDictString("PhoneNumber", null); } protected internal set { dict["PhoneNumber"] = value; } }

		public string SerialNumber { get { return GetDictString("SerialNumber", null); } protected internal set { dict["SerialNumber"] = value; } }

		/// <summary>
		/// Kept outside dict, like OSPlatform, SmallIcon, LargeIcon, BatteryStatus, HasRoot and
		/// IsUnknown, so DeviceInfoDict doesn't list it.
		/// </summary>
		public string WiFiAddress { get; protected internal set; }

		public string IMEI { get { return GetDictString("IMEI", null); } protected internal set { dict["IMEI"] = value; } }

		public string IMSI { get { return GetDictString("IMSI", null); } protected internal set { dict["IMSI"] = value; } }

		public MobilePlatformID OSPlatform { get; protected internal set; }

		public string OSVersion { get { return GetDictString("OSVersion", null); } protected internal set { dict["OSVersion"] = value; } }

		/// <summary>
		/// Never null: an absent or non-Version entry reads as 0.0.
		/// </summary>
		public Version OSVersionCode { get { return Get<Version>("OSVersionCode") ?? new Version(0, 0); } protected internal set { dict["OSVersionCode"] = value; } }

		public string FirmwareVersion { get { return GetDictString("FirmwareVersion", null); } protected internal set { dict["FirmwareVersion"] = value; } }

		public string SmallIcon { get; protected internal set; }

		public string LargeIcon { get; protected internal set; }

		public Size ScreenSize { get { return Get<Size>("ScreenSize"); } protected internal set { dict["ScreenSize"] = value; } }

		public string Language { get { return GetDictString("Language", null); } protected internal set { dict["Language"] = value; } }

		public string Country { get { return GetDictString("Country", null); } protected internal set { dict["Country"] = value; } }

		public string Bootloader { get { return GetDictString("BootLoader", null); } protected internal set { dict["BootLoader"] = value; } }

		public string Baseband { get { return GetDictString("BaseBand", null); } protected internal set { dict["BaseBand"] = value; } }

		public string BatteryLevel { get { return GetDictString("BatteryLevel", null); } protected internal set { dict["BatteryLevel"] = value; } }

		public BatteryStatus BatteryStatus { get; protected internal set; }

		public bool HasRoot { get; protected internal set; }

		public bool IsUnknown { get; protected internal set; }

		public DeviceDriverInstallState DriverInstallState { get; set; }

		/// <summary>
		/// A read-only view of the details dictionary; it enumerates KeyValuePair&lt;string, object&gt;
		/// items, as a device info's Assign reads them.
		/// </summary>
		private class InfoDictionary : IDeviceInfoDictionary
		{
			private readonly Dictionary<string, object> dict;

			public InfoDictionary(Dictionary<string, object> dict)
			{
				this.dict = dict;
			}

			public ICollection Keys { get { return dict.Keys; } }

			public ICollection Values { get { return dict.Values; } }

			public int Count { get { return dict.Count; } }

			public bool IsSynchronized { get { return false; } }

			public object SyncRoot { get { return ((ICollection)dict).SyncRoot; } }

			/// <summary>
			/// A missing key throws KeyNotFoundException; TryGetValue is the non-throwing way.
			/// </summary>
			public object this[string key] { get { return dict[key]; } }

			/// <summary>
			/// Dictionary's enumerator also implements IDictionaryEnumerator, so the cast succeeds;
			/// Current yields KeyValuePair items and Entry a DictionaryEntry.
			/// </summary>
			public IDictionaryEnumerator GetEnumerator() { return (IDictionaryEnumerator)((IEnumerable<KeyValuePair<string, object>>)dict).GetEnumerator(); }

			IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

			public bool ContainsKey(string key) { return dict.ContainsKey(key); }

			public bool ContainsValue(object value) { return dict.ContainsValue(value); }

			public bool TryGetValue(string key, out object value) { return dict.TryGetValue(key, out value); }

			public void CopyTo(Array array, int index) { ((ICollection)dict).CopyTo(array, index); }
		}
	}
}
