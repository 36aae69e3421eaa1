/*
 * Root object holding the array of application records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class AppContent
    {
        public AppRecord[] Applications;

    }
}
