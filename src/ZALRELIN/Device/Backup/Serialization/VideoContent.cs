/*
 * Root object holding the array of video folder records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class VideoContent
    {
        public VideoFolderRecord[] Folders;
    }
}
