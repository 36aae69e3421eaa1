/*
 * Install request payload naming a package file path and an install location under
 * installedappinfo, with no paging param.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class AppQuery : IQQuery
    {
        public MediaAction action;

        public AppQuery(MediaAction action, string packagePath, AppInstallLocation location)
            : base("installedappinfo")
        {
            this.action = action ;
            // AppNode is a struct, so item already exists and its fields can be set here without
            // creating it first.
            this.item.sourcedir = packagePath;
            this.item.location = (int)location;
        }

        [XmlElement("installedappinfo")]
        public AppNode item;
        public struct AppNode
        {
            public string sourcedir;
            [DefaultValue(0)]
            public int location;
        }
    }
}
