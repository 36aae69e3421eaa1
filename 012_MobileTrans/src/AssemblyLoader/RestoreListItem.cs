/*
 * Wraps a backup file as a restore list entry. It derives a display name from the backup type,
 * connects the backup's device, and shows the creation time as a time of day, a day count or a
 * short date. BackupDateComparer sorts these entries newest first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZALRELIN.Device;

namespace AssemblyLoader
{
	internal class BackupDateComparer : IComparer<MobileTrans.RestoreListItem>
	{
		public BackupDateComparer()
			: base()
		{
		}
		//第一个参数 < 第二个参数 返回小于零的数
		//第一个参数 = 第二个参数 返回等于零的数
		//第一个参数 > 第二个参数 返回大于零的数
		public int Compare(MobileTrans.RestoreListItem x, MobileTrans.RestoreListItem y)
		{
			// Compares y to x rather than x to y, so a sort puts the most recently created backup
			// first.
			return y.BackupFileInfo.CreationTime.CompareTo(x.BackupFileInfo.CreationTime);
		}
	}
}

namespace MobileTrans
{
	public class RestoreListItem : AssemblyLoader.IDeviceHolder
	{
		private IBackupFileInfo _bkFileInfo;
		private IMobileDevice _device = null;
		public string backupName;
		public string backupTime;
		private Color _devColor = Color.FromArgb(0x77,0x77,0x77);
		public RestoreListItem()
			: base()
		{
		}
		

		/// <summary>
		/// Sets _bkFileInfo before GetDisplayDateTime runs, because that method reads the creation
		/// time from it. A file type without a case below leaves backupName null.
		/// </summary>
		public RestoreListItem(IBackupFileInfo file, BackupFileType fileType)
			: this()
		{
			switch (fileType)
			{
				case BackupFileType.SyroMex:
				{
						// For "_ws" names, cuts the last underscore and the nine characters before
						// it; a name with fewer than nine characters before its last underscore
						// keeps its name without extension.
						backupName = file.Name.Contains("_ws") == false || file.Name.LastIndexOf('_') < 9 ? Path.GetFileNameWithoutExtension(file.Name) : file.Name.Substring(0, file.Name.LastIndexOf('_') - 9);
					break;
				}
				case BackupFileType.iTunesBackup:
				{
					backupName = file.Name;
					break;
				}
				case BackupFileType.BlackBerry:
				{
					backupName = Path.GetFileNameWithoutExtension(file.Name);
					break;
				}
			}
			_bkFileInfo = file;
			_device = file.Device;
			bool result = _device.Connect();
			backupTime = GetDisplayDateTime(file.FilePath);
		}

		public IMobileDevice Device
		{
			get
			{
				return _device;
			}
		}

		public IBackupFileInfo BackupFileInfo
		{
			get
			{
				return _bkFileInfo;
			}
		}

		private string GetDisplayDateTime(string fileName)
		{
			string result = string.Empty;
			CultureInfo culture = CultureInfo.CurrentCulture;
			DateTime t = _bkFileInfo.CreationTime;

			DateTime now = DateTime.Now;
			
			// A backup created on today's date shows only its time, in the current culture's long
			// time format.
			if (t.Date == now.Date)
			{
				result = t.ToString(culture.DateTimeFormat.LongTimePattern);
			}
			else
			{
				TimeSpan span = now - t;

				int span_day = span.Days;
				if (span_day <= 30)
				{
					// A backup from an earlier date but less than a full day old has Days 0 and is
					// shown as 1. For example, 23:00 yesterday seen at 01:00.
					if (span_day == 0)
					{
						span_day = 1;
					}

					if (span_day > 0)
					{
						result = span_day.ToString();
					}
					else
					{
						// Reached only when Days is negative, meaning the creation time is more
						// than a full day ahead of now.
						result = t.ToString(culture.DateTimeFormat.ShortDatePattern);
					}
				}
				else
				{
					result = t.ToString(culture.DateTimeFormat.ShortDatePattern);
				}
			}
			
			return result;
		}
	}
}
