using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.DeviceManagement
{
    /// <summary>
    /// A USB device, or one of its interfaces, as the USB notifier reports it: its USB location is its
    /// id and device path, the device's interfaces are its children. There is no driver to ask, so
    /// a node is working (OK) for as long as the device is plugged in.
    /// </summary>
    public class UsbDeviceNode : DeviceNodeInfo
    {
        private readonly UsbDeviceNodeList children;

        public UsbDeviceNode(string location, int vid, int pid, string serialNumber, string name,
            int classId, int subClassId, int protocolId, UsbDeviceNodeList children)
        {
            Id = location;
            DevicePath = location;
            VID = vid;
            PID = pid;
            SerialNumber = serialNumber;
            FriendlyName = Description = BusDescription = name;
            ClassId = classId;
            SubClassId = subClassId;
            ProtocolId = protocolId;
            this.children = children;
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

        public override string HardwareId { get { return string.Format("USB\\VID_{0:X4}&PID_{1:X4}", VID, PID); } }
        public override IDeviceNodeInfoList Children { get { return children; } }

        public override void ChangeId(string id, int pid)
        {
            OldPID = PID;
            base.ChangeId(id, pid);
        }

        public override bool IsCompatible(string compatibleId)
        {
            return string.Equals(compatibleId, string.Format("USB\\Class_{0:X2}&SubClass_{1:X2}&Prot_{2:X2}", ClassId, SubClassId, ProtocolId), StringComparison.OrdinalIgnoreCase);
        }
    }
}
