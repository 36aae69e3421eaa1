/*
 * Holds a USB device's interface nodes. Each Find overload returns the first child that matches,
 * or null when none does; DeviceManager uses the class, subclass and protocol overload to look for
 * the ADB interface.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.DeviceManagement
{
    /// <summary>
    /// The interfaces of a USB device (UsbDeviceNode.Children).
    /// </summary>
    public class UsbDeviceNodeList : List<IDeviceNodeInfo>, IDeviceNodeInfoList
    {
        public IDeviceNodeInfo Find(string id)
        {
            // Matching is left to each node's IsSame.
            return base.Find(n => n.IsSame(id));
        }

        public IDeviceNodeInfo Find(int classId, int subClassId, int protId)
        {
            return base.Find(n => n.IsCompatible(classId, subClassId, protId));
        }

        public IDeviceNodeInfo Find(Guid classGuid)
        {
            return base.Find(n => n.ClassGuid == classGuid);
        }
    }
}
