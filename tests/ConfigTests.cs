/*
 * Two tests of how settings load: ConfigTests builds a ZalrelinConfig from a settings file, first
 * the shipped one and then a temporary one with its own paths. The shipped file is expected to
 * leave its paths empty, so they resolve under ZalrelinConfig.MyAppDataPath and
 * ZalrelinConfig.AppPath, while a temporary file's paths are kept as written. The second test sets
 * values on one config and reads the same file again, so it relies on each set reaching the file
 * before the next read.
 */
using System;
using System.IO;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;

namespace Tests
{
	public class ConfigTests
	{
		/// <summary>
		/// Every test reads through here, so both tests get the same platform, number and names.
		/// </summary>
		static ZalrelinConfig Read (string file)
		{
			return new ZalrelinConfig (file, MobilePlatformID.All, 1125, "Test", "1.0");
		}

		// The settings file that ships beside the program reads whole: its empty paths fall under
		// the data folder in the user's home, adb beside the program, logs off.
		[Fact]
		public void ShippedSettingsGiveDefaultsUnderTheDataFolder ()
		{
			// BaseDirectory is where the test binaries run, so this reads the settings file copied
			// beside them.
			var config = Read (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "setting.wapp"));
			string data = ZalrelinConfig.MyAppDataPath;
			Assert.StartsWith (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), data);
			Assert.Equal (new [] { Path.Combine (data, "Backup") }, config.Backup.BackupDirectories);
			// With no latest directory given, the first backup directory is expected to stand in
			// for it.
			Assert.Equal (config.Backup.BackupDirectories [0], config.Backup.LastestDiretory);
			Assert.Equal (Path.Combine (ZalrelinConfig.AppPath, "adb"), config.Drivers.ADBPath);
			Assert.Equal (Path.Combine (data, "config", "ApksInfo.xml"), config.Backup.ApksInfoConfigPath);
			Assert.False (config.Logger.AdbLog);
			Assert.Equal (1, config.Converter.MaxSimultaneousTasks);
			Assert.True (new Uri (config.Drivers.DriversDBUrl).IsLoopback);
			Assert.Equal (string.Empty, config.System.BusinesslimitDeviceNum);
			Assert.Equal (new DateTime (1971, 1, 1), config.RestoreTime.RestoreiTunesTime);
		}

		// Paths set in a settings file of one's own win, and a value set is in the file at once.
		[Fact]
		public void OwnSettingsOverridePathsAndSetValuesAreSaved ()
		{
			// A new GUID folder per run keeps the file apart from other runs and from the shipped
			// settings.
			string dir = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ()), file = Path.Combine (dir, "setting.wapp");
			Directory.CreateDirectory (dir);
			// The file gives two backup directories, an adb path and adb logging, and no System
			// section, so IsFirstStart is expected to hold on this first read.
			File.WriteAllText (file, "<Settings><Backup><BackupDirectories><Directory>" + dir + "/a</Directory><Directory>" + dir + "/b</Directory></BackupDirectories>"
				+ "</Backup><Drivers><ADBPath>" + dir + "/fake-adb</ADBPath></Drivers><Logger><AdbLog>true</AdbLog></Logger></Settings>");
			var config = Read (file);
			Assert.Equal (new [] { dir + "/a", dir + "/b" }, config.Backup.BackupDirectories);
			Assert.Equal (dir + "/a", config.Backup.LastestDiretory);
			Assert.Equal (dir + "/fake-adb", config.Drivers.ADBPath);
			Assert.True (config.Logger.AdbLog);
			Assert.True (config.System.IsFirstStart);

			config.Backup.BlackBerryBackupPath = dir + "/bb";
			config.System.RunTimeCount = 3;
			config.System.LastStartTime = config.System.CurrentStartTime;
			// A second config on the same file sees the set values only if each setter wrote the
			// file.
			var again = Read (file);
			Assert.Equal (dir + "/bb", again.Backup.BlackBerryBackupPath);
			Assert.Equal (3, again.System.RunTimeCount);
			Assert.Equal (config.System.CurrentStartTime, again.System.LastStartTime);
			Assert.False (again.System.IsFirstStart);
			// A path from the file survives saves made through other sections.
			Assert.Equal (dir + "/fake-adb", again.Drivers.ADBPath);
			Directory.Delete (dir, true);
		}
	}
}
