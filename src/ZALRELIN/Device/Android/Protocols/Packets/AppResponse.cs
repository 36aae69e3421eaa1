/*
 * Response shape for app reads: an array of installedappinfo entries describing each package.
 * Flags such as issystem, isrunning, isextstorage, iscanmove and isbootapp are carried as ints
 * rather than bools, alongside the paging data from IQResponse.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;
    public class AppResponse : IQResponse
    {
        [XmlElement("installedappinfo")]
        public AppNode[] items;
        public class AppNode
        {
            public string packagename;
            public string versionname;
            public string appname;
            public int issystem;
            public string icon;
            public string sourcedir;
            public int versioncode;
            public long size;
            public long installdate;
            public long cachesize;
            public long datasize;
            public string permissions;
            public int memory;
            public int isrunning;
            public int isextstorage;
            public int iscanmove;
            public int uid;
            public int isbootapp;
        
        }
    }
}
