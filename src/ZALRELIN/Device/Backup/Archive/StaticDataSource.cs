using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
    /// <summary>
    /// Hands a given stream to the zip as an entry's data when the update is committed.
    /// </summary>
    internal class StaticDataSource : IStaticDataSource
    {
        private Stream stream;

        public StaticDataSource(Stream stream)
        {
            this.stream = stream;
        }

        public Stream GetSource()
        {
            return stream;
        }
    }
}
