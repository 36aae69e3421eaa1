/*
 * Describes an entry in a backup archive as a file-system item with names, creation time,
 * existence, nesting depth and deletion.
 */
using System;

namespace ZALRELIN.Device.Backup.Archive
{
   public interface IArchiveFileSystemInfo
   {
      string Name { get; }

      string FullName { get; }

      string Extension { get; }

      DateTime CreationTime
      {
         get;
         set;
      }

      bool Exists { get; }

      int Depth { get; }

      void Delete();
   }
}
