/*
 * Photo entry that adds an id, orientation, coordinates and resolution to media records.
 */
using System.Drawing;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PhotoRecord : MediaRecord
    {
        public long Id;

        public PhotoOrientation Orientation;

        public double Longitude;

        public double Latitude;

        public Size Resolution;
    }
}
