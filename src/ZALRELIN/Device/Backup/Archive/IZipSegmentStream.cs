/*
 * Lets a stream report the index of the archive segment it covers.
 */
namespace ZALRELIN.Device.Backup.Archive
{
   public interface IZipSegmentStream
   {
      int SegmentIndex{get;}
   }
}
