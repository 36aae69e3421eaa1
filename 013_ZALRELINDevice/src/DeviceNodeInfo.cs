using System;
using System.IO;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The node of a device that has no hardware on the host bus, such as a backup file: it keeps
	/// the ids it is given, mounts no drives, has no children and cannot change state or be ejected.
	/// </summary>
	public class DeviceNodeInfo : IDeviceNodeInfo
	{
		private static readonly DriveInfo[] NoDrives = new DriveInfo[0];

		public string Id { get; private set; }

		public string SerialNumber { get; }

		public string HardwareId { get; }

		public string WpdName { get; }

		public string FriendlyName { get; }

		public string Description { get; }

		public string BusDescription { get; }

		public string DevicePath { get; }

		public string DriverKey { get; }

		public Guid ClassGuid { get; }

		public int VID { get; }

		public int PID { get; private set; }

		public int OldPID { get; set; }

		public int ClassId { get; }

		public int SubClassId { get; }

		public int ProtocolId { get; }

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

		public IDeviceNodeInfoList Children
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

		public void ChangeId(string id, int pid)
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

		public bool IsCompatible(string compatibleId)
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
