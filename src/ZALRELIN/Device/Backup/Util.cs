/*
 * Static helpers for the backup device code. They convert times while leaving DateTime.MinValue as
 * it is, handle paths with '/' as the separator, and map a path to a storage medium by its root
 * prefix. There is also a native import that returns a string through a BSTR out parameter.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.InteropServices;


namespace ZALRELIN.Device.Backup
{
	public static class Util
	{
		[DllImportAttribute("@executable_path/../MonoBundle/iMobileDevice.dylib", EntryPoint = "GetBerryBackupPath", ExactSpelling = true)]
		public static extern int GetBerryBackupPath([MarshalAsAttribute(UnmanagedType.BStr)] out string outPath);
		/// <summary>
		/// Converts local time to UTC time
		/// </summary>
		public static DateTime LocalToUtc(this DateTime value)
		{
			// DateTime.MinValue is returned untouched in both directions, so an unset time is not
			// shifted by the time zone offset.
			if (value != DateTime.MinValue)
				return value.ToUniversalTime();
			else
				return value;
		}

		public static DateTime UtcToLocal(DateTime value)
		{
			if (value != DateTime.MinValue)
				return value.ToLocalTime();
			else
				return value;
		}

		/// <summary>
		/// Get the directory name portion of a file path
		/// </summary>
		/// <param name="path">File path</param>
		/// <returns>Directory name</returns>
		public static string GetDirectoryName(string path)
		{
			if (!String.IsNullOrEmpty(path))
			{
				int index = path.LastIndexOf('/');
				// Only '/' counts as a separator. "Attachments/ab/a.jpg" gives "Attachments/ab",
				// while "/a.jpg" gives an empty string.
				if (index > 0)
				{
					return path.Substring(0, index);
				}
			}
			return String.Empty;
		}

		public static string PathCombile(string path, string path2)
		{
			path = PathRepaceDirectorySeperatorChars(path);
			path2 = PathRepaceDirectorySeperatorChars(path2);

			if (!String.IsNullOrEmpty(path))
			{
				if (!String.IsNullOrEmpty(path2))
				{
					// A '/' is inserted only when neither side has one at the joint. "Card" and
					// "DCIM" give "Card/DCIM", while "Card/" and "DCIM" are joined as they are.
					if (path[path.Length - 1] != '/')
					{
						if (path2[0] != '/')
						{
							return path + "/" + path2;
						}
					}

					return path + path2;
				}
				else
					return path;
			}

			return path2;
		}

		public static string PathRepaceDirectorySeperatorChars(string path)
		{
			if (!String.IsNullOrEmpty(path))
				return path.Replace('\\', '/');

			return path;
		}

		public static StoreMedium GetStoreMedium(IStorageSpaceInfos storageInfos, string path)
		{
			if (!String.IsNullOrEmpty(path))
			{
				// Roots are tried in the order Card, ExternalCard, Memory. "Phone/Movies" maps to
				// Memory, and an unmatched or empty path maps to Device.
				if (path.StartsWith(storageInfos.Card.RootPath))
					return StoreMedium.Card;
				else if (path.StartsWith(storageInfos.ExternalCard.RootPath))
					return StoreMedium.ExternalCard;
				else if (path.StartsWith(storageInfos.Memory.RootPath))
					return StoreMedium.Memory;
				else return StoreMedium.Device;
			}

			return StoreMedium.Device;
		}
	}
}
