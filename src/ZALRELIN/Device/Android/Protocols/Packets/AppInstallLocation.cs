/*
 * Install location choices auto, inter and sd, numbered 0 to 2.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum AppInstallLocation
    {
        auto = 0,
        inter = 1,
        sd = 2
    }
}
