using System;
using System.IO;
using System.Xml;
using BlackBerryId;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Reads and unpacks the program's BlackBerry backup container: a zip whose plain Manifest.xml
	/// (&lt;Backup BlackBerryId="" Pin="" OSVersion=""/&gt;) describes the device, and whose other
	/// entries, the A/, S/ and M/ trees, are AES-256 encrypted with the backup's secret key. The
	/// BlackBerry ID service exchanges the account password for that key.
	/// </summary>
	class DecryptHelper
	{
		const string ManifestName = "Manifest.xml";

		private volatile bool isCancel;

		/// <summary>
		/// 1 for a BB10 backup (OS 10 or later), 2 for an older BlackBerry backup, 0 for a file
		/// that is not one.
		/// </summary>
		public static int IsBlackBerry10(string bbbFilePath)
		{
			XmlElement manifest = ReadManifest(bbbFilePath);
			Version version;
			if (manifest == null || !Version.TryParse(manifest.GetAttribute("OSVersion"), out version))
			{
				return 0;
			}
			return version.Major >= 10 ? 1 : 2;
		}

		/// <summary>
		/// The backup's description from its manifest; null if it has none.
		/// </summary>
		public static BB10BackupFileInfo ParseBB10Packet(string bbbFilePath)
		{
			XmlElement manifest = ReadManifest(bbbFilePath);
			if (manifest == null)
			{
				return null;
			}
			return new BB10BackupFileInfo(bbbFilePath, manifest.GetAttribute("BlackBerryId"),
				manifest.GetAttribute("Pin"), manifest.GetAttribute("OSVersion"));
		}

		private static XmlElement ReadManifest(string bbbFilePath)
		{
			try
			{
				using (ZipFile zip = new ZipFile(bbbFilePath))
				{
					ZipEntry entry = zip.GetEntry(ManifestName);
					if (entry == null)
					{
						return null;
					}
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					using (Stream stream = zip.GetInputStream(entry))
					{
						doc.Load(stream);
					}
					return doc.DocumentElement;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Signs in to the BlackBerry ID service with the backup's account and the password, hands
		/// the secret key obtained out (and tells getSecretKeyFinish), then unpacks with it. 0 on
		/// success, else a BBDecryptErrorCode.
		/// </summary>
		public int DoDecrypt(BB10BackupFileInfo fileInfo, string password, ref string secretKey, EventHandler getSecretKeyFinish)
		{
			string key;
			try
			{
				key = BlackBerryIdService.RequestSecretKey(fileInfo.BlackBerryId, password);
			}
			catch (IOException)
			{
				return (int)BBDecryptErrorCode.NetWorkError;
			}
			if (key == null)
			{
				return (int)BBDecryptErrorCode.UserNameOrPswError;
			}
			secretKey = key;
			if (getSecretKeyFinish != null)
			{
				getSecretKeyFinish(this, EventArgs.Empty);
			}
			return DoDecrypt(fileInfo, secretKey);
		}

		/// <summary>
		/// Unpacks the A/S/M trees with the secret key into a new folder, which becomes the backup's
		/// UnzipDirPath. 0 on success, else a BBDecryptErrorCode (Unknow when cancelled).
		/// </summary>
		public int DoDecrypt(BB10BackupFileInfo fileInfo, string secretKey)
		{
			string dirPath = BlackBerry10Utils.GetUnzipDirPath(fileInfo.FilePath, true);
			int result = BlackBerry10Utils.HasEnoughSpace(dirPath, fileInfo.PackageSize)
				? Unpack(fileInfo.FilePath, secretKey, dirPath) : (int)BBDecryptErrorCode.NoEnoughSpace;
			if (result != 0)
			{
				Directory.Delete(dirPath, true);
				return result;
			}
			fileInfo.UnzipDirPath = dirPath;
			fileInfo.Decompressed = true;
			return 0;
		}

		private int Unpack(string bbbFilePath, string secretKey, string dirPath)
		{
			try
			{
				using (ZipFile zip = new ZipFile(bbbFilePath))
				{
					zip.Password = secretKey;
					foreach (ZipEntry entry in zip)
					{
						if (isCancel)
						{
							return (int)BBDecryptErrorCode.Unknow;
						}
						if (!entry.IsFile || entry.Name == ManifestName)
						{
							continue;
						}
						string path = Path.Combine(dirPath, entry.Name);
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						using (Stream input = zip.GetInputStream(entry))
						using (Stream output = File.Create(path))
						{
							input.CopyTo(output);
						}
					}
				}
				return 0;
			}
			catch (ZipException)
			{
				return (int)BBDecryptErrorCode.SecretKeyError;
			}
			catch (Exception)
			{
				return (int)BBDecryptErrorCode.Unknow;
			}
		}

		public void CancelDecrypt()
		{
			isCancel = true;
		}
	}
}
