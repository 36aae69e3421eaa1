/*
 * Builds the entries of a backup restore list and sorts them newest first. DateTimeComparer orders
 * RestoreListItem objects by the creation time of their backup file, latest first. Each
 * RestoreListItem derives a display name from the file name according to the backup type, keeps
 * the file and its device, calls Connect on that device, and formats the backup time as a clock
 * time, a day count or a date.
 */
using System;
using ZALRELIN.Device;
using System.Drawing;
using Syromex.GARNOVO;
using System.Collections.Generic;

namespace MobileTrans
{
	internal class DateTimeComparer : IComparer<RestoreListItem>
	{
		public DateTimeComparer ()
		{
		}

		#region IComparer implementation

		public int Compare (RestoreListItem x, RestoreListItem y)
		{
			// The same instance compares equal; otherwise the result is negated, so the later
			// backup sorts first: x created day 2 and y created day 1 give CompareTo = 1, negated
			// to -1, placing x ahead.
			if (x == y) {
				return 0;
			} else {
				//按时间倒序排序
				return -x.BackupFileInfo.CreationTime.CompareTo (y.BackupFileInfo.CreationTime);
			}
		}

		#endregion
	}

	public class RestoreListItem : IListItem
	{
		private IBackupFileInfo backupFileInfo;
		private IMobileDevice device;
		private Color defaultColor = Color.FromArgb (119, 119, 119);


		public string backupName;
		public string backupTime;

		public RestoreListItem ()
		{
		}

		public RestoreListItem (IBackupFileInfo file,  BackupFileType fileType)
			: this ()
		{
			// BlackBerry drops only the extension and iTunesBackup keeps the full name; any other
			// type leaves backupName null.
			switch (fileType) {
				case BackupFileType.SyroMex:
					// The cut drops everything from nine characters before the last underscore, so
					// "Name_x_stamp" with a nine-character segment before the stamp keeps only the
					// leading part; a name shorter than that keeps its name without extension.
					if (file.Name.Contains ("_") && file.Name.LastIndexOf ('_') >= 9) {
						//wsbackup文件以_时间戳命名的插入一个文件夹的
						backupName = file.Name.Substring (0, file.Name.LastIndexOf ('_') - 9);
					} else {
						backupName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
					}
					break;
				case BackupFileType.BlackBerry:
					backupName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
					break;
				case BackupFileType.iTunesBackup:
					backupName = file.Name;
					break;
			}

			backupFileInfo = file;
			device = file.Device;
			bool connected = device.Connect ();

			// GetTimeString reads backupFileInfo, so the field must be assigned above before this
			// call.
			backupTime = GetTimeString (file.FilePath);
		}

		private string GetTimeString (string path)
		{
			string timeStr = string.Empty;
			var ci = System.Globalization.CultureInfo.CurrentCulture;
			DateTime time =backupFileInfo.CreationTime;
			if(time.Date==DateTime.Now.Date){
				timeStr = time.ToString (ci.DateTimeFormat.LongTimePattern);
			}else{
				// Whole elapsed days: a backup from yesterday at 23:00 read at 08:00 today gives 0
				// and is shown as "1"; 1 to 30 show the count; a future time gives a negative
				// count and falls to the short date, as do backups older than 30 days.
				double dayNum = (DateTime.Now-time).Days;
				if (dayNum <= 30) {
					if(dayNum==0){
						dayNum=1;
					}
					if (dayNum>0) {
						timeStr = dayNum.ToString();
					} else {
						timeStr = time.ToString (ci.DateTimeFormat.ShortDatePattern);
					}
				} else {
					timeStr = time.ToString (ci.DateTimeFormat.ShortDatePattern);
				}

			}

			return timeStr;
		}


		public IMobileDevice Device {
			get { return device; }
		}

		public IBackupFileInfo BackupFileInfo {
			get { return backupFileInfo; }
		}
	}
}
