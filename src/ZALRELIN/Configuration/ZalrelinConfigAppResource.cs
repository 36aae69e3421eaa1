using System.Xml;
using ZALRELIN.Device;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The settings file as it ships with the program, read only: setting a value changes it for
    /// this run alone.
    /// </summary>
    public class ZalrelinConfigAppResource : ZalrelinConfig
    {
        public ZalrelinConfigAppResource(string resourceFile, MobilePlatformID platform, int build, string productName, string version)
            : base(resourceFile, platform, build, productName, version)
        {
        }

        public static ZalrelinConfigAppResource AppConfigAppResource { get; set; }

        protected override void Save(XmlDocument settings, string file)
        {
        }
    }
}
