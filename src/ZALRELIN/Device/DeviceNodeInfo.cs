using System;
using System.IO;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The node of a device that has no hardware on the host bus, such as a backup file: it keeps
	/// the ids it is given, mounts no drives, has no children and cannot change state or be ejected.
	/// UsbDeviceNode, a plugged USB device, is one with its ids, interfaces and hardware id.
	/// </summary>
	public class DeviceNodeInfo : IDeviceNodeInfo
	{
		private static readonly DriveInfo[] NoDrives = new DriveInfo[0];

		public string Id { get; protected set; }

		public string SerialNumber { get; protected set; }

		public virtual string HardwareId { get; }

		public string WpdName { get; }

		public string FriendlyName { get; protected set; }

		public string Description { get; protected set; }

		public string BusDescription { get; protected set; }

		public string DevicePath { get; protected set; }

		public string DriverKey { get; }

		public Guid ClassGuid { get; }

		public int VID { get; protected set; }

		public int PID { get; protected set; }

		public int OldPID { get; set; }

		public int ClassId { get; protected set; }

		public int SubClassId { get; protected set; }

		public int ProtocolId { get; protected set; }

		public DriveInfo[] MountDrives
		{
			get { return NoDrives; }
		}

		public DriveInfo[] CDROMDrives
		{
			get { return NoDrives; }
		}

		public DeviceNodeStatus Status
		{
			get { return DeviceNodeStatus.OK; }
		}

		public DeviceNodeCapacility Capacility
		{
			get { return DeviceNodeCapacility.None; }
		}

		public virtual IDeviceNodeInfoList Children
		{
			get { return null; }
		}

		public void Refresh(bool rescan)
		{
		}

		public bool ChangeState(DeviceNodeStateChange stateChange)
		{
			return false;
		}

		public bool Eject()
		{
			return false;
		}

		public virtual void ChangeId(string id, int pid)
		{
			Id = id;
			PID = pid;
		}

		public bool IsCompatible(Guid classGuid, int classId, int subClassId, int protId)
		{
			return classGuid == ClassGuid && IsCompatible(classId, subClassId, protId);
		}

		public bool IsCompatible(int classId, int subClassId, int protId)
		{
			return IsCompatible(classId, subClassId) && protId == ProtocolId;
		}

		public bool IsCompatible(int classId, int subClassId)
		{
			return IsCompatible(classId) && subClassId == SubClassId;
		}

		public bool IsCompatible(int classId)
		{
			return classId == ClassId;
		}

		public virtual bool IsCompatible(string compatibleId)
		{
			return false;
		}

		public bool Relocate()
		{
			return false;
		}

		public bool IsSame(string instanceId)
		{
			return Id != null && String.Equals(Id, instanceId, StringComparison.OrdinalIgnoreCase);
		}
	}
}
