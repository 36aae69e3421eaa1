using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.BlackBerry10
{
	public class BlackBerry10Utils
	{
		public static string DecompressDirName = "MT_BB";

		public BlackBerry10Utils()
		{
		}

		/// <summary>Searches a file with the given name below a directory, and below the sibling "documents" directory if not found.</summary>
		/// <param name="dirPath">The directory to search in.</param>
		/// <param name="fileName">The name of the file.</param>
		/// <returns>The full path of the file, or an empty string if not found.</returns>
		public static string FindFile(string dirPath, string fileName)
		{
			DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
			// Lists every file in the whole tree on each call, so the cost grows with the size of
			// the extracted backup.
			FileInfo[] files = dirInfo.GetFiles("*", SearchOption.AllDirectories);
			string path = FindFile(files, dirPath, fileName);
			if (string.IsNullOrEmpty(path))
			{
				// Falls back to the "documents" directory beside dirPath. A missing directory
				// yields no files.
				string documentsPath = Path.Combine(Path.GetDirectoryName(dirPath), "documents");
				List<FileInfo> documentFiles = new List<FileInfo>();
				DirectoryInfo documentsInfo = new DirectoryInfo(documentsPath);
				if (documentsInfo.Exists)
					documentFiles.AddRange(documentsInfo.GetFiles("*", SearchOption.AllDirectories));
				// An empty dirPath makes the helper copy a renamed file next to where it was
				// found.
				path = FindFile(documentFiles.ToArray(), string.Empty, fileName);
			}
			return path;
		}

		private static string FindFile(FileInfo[] files, string dirPath, string fileName)
		{
			foreach (FileInfo file in files)
			{
				// Names are compared after re-decoding, so a file extracted under a garbled name
				// still matches the UTF-8 name the caller asks for.
				string convertedName = ConvertFileName(file.Name);
				if (convertedName == fileName)
				{
					// When the stored name differs, a copy is made under the readable name and
					// that copy's path is returned. An existing file of that name is overwritten.
					if (convertedName != file.Name)
					{
						if (string.IsNullOrEmpty(dirPath))
							dirPath = Path.GetDirectoryName(file.FullName);
						string targetPath = Path.Combine(dirPath, convertedName);
						File.Copy(file.FullName, targetPath, true);
						return targetPath;
					}
					return file.FullName;
				}
			}
			return string.Empty;
		}

		/// <summary>Converts a file name that was stored as ISO-8859-1 back to UTF-8.</summary>
		public static string ConvertFileName(string srcName)
		{
			// Code page 28591 maps each char below 256 to one byte, so the original UTF-8 bytes
			// come back unchanged before being decoded again.
			byte[] bytes = Encoding.GetEncoding(28591).GetBytes(srcName);
			return Encoding.UTF8.GetString(bytes);
		}

		public static string GetUnzipDirPath(string bbbFilePath, bool hideDir)
		{
			string rootPath = GetMaxFreeSpaceDisc();
			string dirPath = Path.Combine(rootPath, DecompressDirName);
			if (hideDir)
				HideDirectory(dirPath);
			// The "ddhhmmss" stamp repeats every month and uses a 12-hour clock, so two unpacks
			// can land in the same directory.
			dirPath = Path.Combine(dirPath, DateTime.Now.ToString("ddhhmmss") + "/a");
			if (!Directory.Exists(dirPath))
				Directory.CreateDirectory(dirPath);
			return dirPath;
		}

		public static void HideDirectory(string dir)
		{
			if (!Directory.Exists(dir))
				return;
			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(dir);
				if ((dirInfo.Attributes & FileAttributes.Hidden) == 0)
					dirInfo.Attributes |= FileAttributes.Hidden;
			}
			catch
			{
			}
		}

		public static string GetMaxFreeSpaceDisc()
		{
			return ZalrelinConfig.MyAppDataPath;
		}

		private static string GetSysDriveWrittenPath()
		{
			string path = string.Empty;
			try
			{
				string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				path = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", defaultPath);
			}
			catch
			{
			}
			return path;
		}

		/// <summary>Checks whether the drive of the path has more free space than needed, keeping a reserve of 50 MB.</summary>
		public static bool HasEnoughSpace(string filePath, long needSpace)
		{
			string root = Path.GetPathRoot(filePath);
			DriveInfo drive = new DriveInfo(root);
			// 52428800 bytes is 50 MB (50 × 1024 × 1024) kept in reserve. A drive with 60 MB free
			// therefore accepts at most 10 MB.
			if (drive.AvailableFreeSpace - 52428800L > needSpace)
				return true;
			return false;
		}
	}
}
