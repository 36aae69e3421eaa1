/*
 * Names whether a backup device is idle, backing up or restoring.
 */
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup
{
   public enum BackupRestoreMode
   {
      None,
      Backup,
      Restore,
   }
}
