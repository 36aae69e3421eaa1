/*
 * Declares one device node with its identifiers, class guid, VID and PID, class, subclass and
 * protocol numbers, mounted and CD-ROM drives, status, Capacility and child nodes. It also
 * declares refresh, state change, eject, relocate and identity checks. OldPID is the only settable
 * member, and ChangeId takes a new id and pid together.
 */
using System;
using System.IO;

namespace ZALRELIN.Device
{
	public interface IDeviceNodeInfo
	{
		string Id { get; }

		string SerialNumber { get; }

		string HardwareId { get; }

		string WpdName { get; }

		string FriendlyName { get; }

		string Description { get; }

		string BusDescription { get; }

		string DevicePath { get; }

		string DriverKey { get;}

		Guid ClassGuid { get; }

		int VID { get; }

		int PID { get; }

		int OldPID { get; set;}

		int ClassId { get; }

		int SubClassId { get; }

		int ProtocolId { get; }

		DriveInfo[] MountDrives { get; }

		DriveInfo[] CDROMDrives { get; }

		DeviceNodeStatus Status { get; }

		DeviceNodeCapacility Capacility { get;}

		IDeviceNodeInfoList Children { get; }

		void Refresh(bool rescan);

		bool ChangeState(DeviceNodeStateChange stateChange);

		bool Eject();

		void ChangeId(string id, int pid);

		/// <summary>
		/// The IsCompatible overloads narrow step by step, from a guid with class, subclass and
		/// protocol down to a single class id, with a separate string form for a compatible id.
		/// </summary>
		bool IsCompatible(Guid classGuid, int classId, int subClassId, int protId);

		bool IsCompatible(int classId, int subClassId, int protId);

		bool IsCompatible(int classId, int subClassId);

		bool IsCompatible(int classId);

		bool IsCompatible(string compatibleId);

		bool Relocate();

		bool IsSame(string instanceId);
	}

	public interface IDeviceNodeInfoList: System.Collections.ICollection
	{
		IDeviceNodeInfo Find(string Id);

		IDeviceNodeInfo Find(int classId, int subClassId, int protId);

		IDeviceNodeInfo Find(Guid classGuid);

		IDeviceNodeInfo this[int index] { get; }
	}
}
