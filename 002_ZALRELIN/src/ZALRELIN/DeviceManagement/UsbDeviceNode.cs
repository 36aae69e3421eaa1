using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.DeviceManagement
{
    /// <summary>
    /// A USB device, or one of its interfaces, as the USB notifier reports it: its USB location is its
    /// id and device path, the device's interfaces are its children. There is no driver to ask, so
    /// a node is working (OK) for as long as the device is plugged in.
    /// </summary>
    public class UsbDeviceNode : IDeviceNodeInfo
    {
        private static readonly DriveInfo[] NoDrives = new DriveInfo[0];

        public UsbDeviceNode(string location, int vid, int pid, string serialNumber, string name,
            int classId, int subClassId, int protocolId, UsbDeviceNodeList children)
        {
            Id = location;
            DevicePath = location;
            VID = vid;
            PID = pid;
            SerialNumber = serialNumber;
            FriendlyName = name;
            ClassId = classId;
            SubClassId = subClassId;
            ProtocolId = protocolId;
            Children = children;
        }

        /// <summary>
        /// The node of the device the notifier reported at location, with its "DeviceInterface"
        /// entries (bInterfaceClass, bInterfaceSubClass, bInterfaceProtocol) as children.
        /// </summary>
        public static UsbDeviceNode FromNotifier(string location, int vid, int pid, string serialNumber, Dictionary<string, object> info)
        {
            object value;
            string name = info != null && info.TryGetValue("USB Product Name", out value) && value != null ? value.ToString() : null;
            UsbDeviceNodeList interfaces = new UsbDeviceNodeList();
            if (info != null && info.TryGetValue("DeviceInterface", out value) && value is List<Dictionary<string, object>>)
            {
                foreach (Dictionary<string, object> intf in (List<Dictionary<string, object>>)value)
                {
                    interfaces.Add(new UsbDeviceNode(location, vid, pid, serialNumber, name,
                        Number(intf, "bInterfaceClass"), Number(intf, "bInterfaceSubClass"), Number(intf, "bInterfaceProtocol"), null));
                }
            }
            return new UsbDeviceNode(location, vid, pid, serialNumber, name, 0, 0, 0, interfaces);
        }

        private static int Number(Dictionary<string, object> info, string key)
        {
            object value;
            int n;
            return info.TryGetValue(key, out value) && value != null && int.TryParse(value.ToString(), out n) ? n : -1;
        }

        public string Id { get; private set; }
        public string SerialNumber { get; private set; }
        public string HardwareId { get { return string.Format("USB\\VID_{0:X4}&PID_{1:X4}", VID, PID); } }
        public string WpdName { get { return null; } }
        public string FriendlyName { get; private set; }
        public string Description { get { return FriendlyName; } }
        public string BusDescription { get { return FriendlyName; } }
        public string DevicePath { get; private set; }
        public string DriverKey { get { return null; } }
        public Guid ClassGuid { get { return Guid.Empty; } }
        public int VID { get; private set; }
        public int PID { get; private set; }
        public int OldPID { get; set; }
        public int ClassId { get; private set; }
        public int SubClassId { get; private set; }
        public int ProtocolId { get; private set; }
        public DriveInfo[] MountDrives { get { return NoDrives; } }
        public DriveInfo[] CDROMDrives { get { return NoDrives; } }
        public DeviceNodeStatus Status { get { return DeviceNodeStatus.OK; } }
        public DeviceNodeCapacility Capacility { get { return DeviceNodeCapacility.None; } }
        public IDeviceNodeInfoList Children { get; private set; }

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
            OldPID = PID;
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
            return string.Equals(compatibleId, string.Format("USB\\Class_{0:X2}&SubClass_{1:X2}&Prot_{2:X2}", ClassId, SubClassId, ProtocolId), StringComparison.OrdinalIgnoreCase);
        }

        public bool Relocate()
        {
            return false;
        }

        public bool IsSame(string instanceId)
        {
            return string.Equals(Id, instanceId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
