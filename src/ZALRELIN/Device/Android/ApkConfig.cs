/*
 * Keeps a per-package table of Android app data paths, read from an XML file whose root is
 * AppInfoConfig. Load runs once for the shared instance. It first calls TryUpdateConfig, which
 * reads the local file, compares its Version with the version string fetched from
 * ApksInfoVersionURL, and calls DownloadRemote to replace the file when the remote one is newer or
 * the local one is missing or unreadable. Load then deserializes the file into textVersion. Search
 * walks that list for one package, preferring an exact version, then the narrowest wildcard
 * version, then an entry with no version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using ZALRELIN.Device.Android;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using System.Diagnostics;

namespace ZALRELIN.Device.Android {
	public class ApkConfigs{
		/// <summary>
		/// Created lazily by GetInstance; every caller shares its loaded flag and table.
		/// </summary>
		private static ApkConfigs instance;
		private ApkConfigs(){

		}

		public static ApkConfigs GetInstance() {
			if (instance == null) {
				instance = new ApkConfigs();
			}
			return instance;
		}

		#region Xml and property

		/// <summary>
		/// 试图更新配置文件
		/// </summary>
		/// <returns>true为成功</returns>
		bool TryUpdateConfig() {

			// Same type and root name as in Load, so both read the same document shape.
			XmlSerializer xs = new XmlSerializer(typeof(TextVersion), new XmlRootAttribute("AppInfoConfig"));
			if (File.Exists(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath)) {
				bool readFile = true;
				using (Stream s = File.OpenRead(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath)) {
					try {
						textVersion = xs.Deserialize(s) as TextVersion;
					} catch (Exception) {
						// An unreadable or malformed file is handled like a missing one and
						// downloaded again below.
						readFile = false;
					}
				}
				if (readFile) {
					string localConfigVersion = textVersion.Version;
					// If this yields null or empty, the local file is kept and the method returns
					// true.
					string configVersionString = HttpHelper.Instance.Get(ZalrelinConfig.AppConfig.Backup.ApksInfoVersionURL, 10000);
					// 更新配置文件
					if (!string.IsNullOrEmpty(configVersionString)) {
						// A malformed version string, local or remote, throws here, and Load's
						// outer catch turns that into a false result. Comparison is by component,
						// so "1.10" is newer than "1.9".
						Version localVersion = new Version(localConfigVersion);
						Version remoteVersion = new Version(configVersionString);
						if (remoteVersion>localVersion) {
							// 需要更新配置
							Trace.WriteLine(string.Format("Download Xmlconfig Ok, Version={0}",configVersionString));
							return this.DownloadRemote(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath);
						}
					}
				} else {
					// 需要下载
					return this.DownloadRemote(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath);
				}
				// Reached when the local file parsed and the remote version is missing, equal or
				// older.
				return true;
			} else {
				return this.DownloadRemote(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath);
			}
		}


		/// <summary>
		/// 下载配置文件
		/// </summary>
		/// <param name="destPath">下载路径，路径中需要保证目录存在</param>
		/// <returns>true为成功</returns>
		bool DownloadRemote(string destPath) {
			bool success = false;

			// The folder named by ApksInfoConfig is created first, with no error if it already
			// exists; the file itself is written to destPath.
			string configFolder = ZalrelinConfig.AppConfig.Backup.ApksInfoConfig;
			// 确保有config目录
			Directory.CreateDirectory(configFolder);

			string source = ZalrelinConfig.AppConfig.Backup.ApksInfoURL;

			try {
				using (WebClient wc = new WebClient()) {
					wc.DownloadFile(source, destPath);
				}
				success = true;
			} catch (Exception e) {
				Console.WriteLine(e.Message);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// XML shape of the whole config: a Version string plus the list of Apk entries.
		/// </summary>
		public class TextVersion {
			string xmlVersion;
			List<ApkConfig> apkList;

			public TextVersion() {
				this.apkList = new List<ApkConfig>();
			}

			public TextVersion(List<ApkConfig> apkList)
				: this() {
				this.apkList = apkList;
			}

			[XmlElement("Version")]
			public string Version {
				get { return xmlVersion; }
				set { xmlVersion = value; }
			}

			/// <summary>
			/// An empty array name falls back to the member name, so the Apk elements are read
			/// inside an ApkList element under the root.
			/// </summary>
			[XmlArray(""), XmlArrayItem("Apk")]
			public List<ApkConfig> ApkList {
				get { return apkList; }
				set { apkList = value; }
			}

		}

		#endregion


		/// <summary>
		/// 读文件，试图更新，查找
		/// </summary>
		/// <returns>是否成功进行查找（无数据的查找为失败）</returns>
		public bool Load() {
			try {
				// Once a load has succeeded, later calls return true at once without checking for
				// a newer file.
				if (!loaded) {
					// When the update step fails, nothing is read and loaded stays false, so the
					// next call tries again.
					if (this.TryUpdateConfig()) {
						XmlSerializer xs = new XmlSerializer(typeof(TextVersion), new XmlRootAttribute("AppInfoConfig"));
						using (Stream sm = File.OpenRead(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath)) {
							try {
								// Reads the file again even when TryUpdateConfig already parsed
								// it, since a download may have replaced it in between.
								textVersion = xs.Deserialize(sm) as TextVersion;
								loaded = true;
							} catch (Exception ex) {
								Console.WriteLine(ex.Message);
								loaded = false;
							}
						}
					}
				}
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
				loaded = false;
			}
			return loaded;
		}

		/// <summary>
		/// 根据包名与版本定位数据
		/// </summary>
		/// <param name="packetName">包名</param>
		/// <param name="version">版本号，可以为空</param>
		/// <returns>返回找到的路径集,没有找到为null</returns>
		public ApkConfig Search(string packetName, string version) {
			ApkConfig appdataItem = null;

			// Uses textVersion as it stands; before any successful Load it holds an empty list, so
			// the result is null.
			foreach (ApkConfig item in textVersion.ApkList) {
				// Package names match ignoring case; entries for other packages are skipped.
				if (string.Equals(item.ApkPackName, packetName, StringComparison.InvariantCultureIgnoreCase)) {
					#region 精确匹配
					// An entry with no version is a fallback for any version; it is kept, but a
					// later exact or wildcard match replaces it.
					if (string.IsNullOrEmpty(item.Version)) {
						appdataItem = item;
						continue;
					}

					Version sourceVersionInfo, destVersionInfo;
					// Parsing fails for non-numeric text or fewer than two parts, and a null
					// string raises an ArgumentException-derived error. Both catches then fall
					// back to plain string equality, so "beta" only matches "beta".
					try {
						sourceVersionInfo = new Version(item.Version);
						destVersionInfo = new Version(version);
					} catch (FormatException ex) {
						Trace.WriteLine(string.Format("Search Appdata Exception:{0}, package name :{1} Version:{2}", ex, packetName, version));
						if (string.Equals(item.Version, version)) {
							appdataItem = item;
							break;
						} else {
							continue;
						}
					} catch (ArgumentException ex) {
						Trace.WriteLine(string.Format("Search Appdata Exception:{0}, package name :{1} Version:{2}", ex, packetName, version));
						if (string.Equals(item.Version, version)) {
							appdataItem = item;
							break;
						} else {
							continue;
						}
					}
					// All four parts must be equal, with unset parts being -1 on both sides: "4.2"
					// matches "4.2" but not "4.2.0". This is the best possible hit, so the loop
					// stops.
					if (sourceVersionInfo.Major == destVersionInfo.Major && sourceVersionInfo.Minor == destVersionInfo.Minor && sourceVersionInfo.Build == destVersionInfo.Build && sourceVersionInfo.Revision == destVersionInfo.Revision) {
						appdataItem = item;
						break;
					}
					#endregion

					// Wildcard case. Between two wildcard hits the narrower one wins: with "4.2"
					// held and this entry "4.2.1", Contains(4.2.1, 4.2) is false, so "4.2.1"
					// replaces it. In the opposite order, Contains(4.2, 4.2.1) is true and "4.2.1"
					// is kept.
					if (Contains(sourceVersionInfo, destVersionInfo)) {
						if (appdataItem == null) {
							appdataItem = item;
							continue;
						}

						if (!string.IsNullOrEmpty(appdataItem.Version)) {
							if (!Contains(sourceVersionInfo, new Version(appdataItem.Version))) {
								appdataItem = item;
							}
						} else {
							appdataItem = item;
						}
					}
				}
			}

			return appdataItem;
		}

		public string Version {
			get { return this.textVersion.Version; }
		}
		/// <summary>
		/// Set only by Load and never cleared, so once a load succeeds the table is not reloaded
		/// for this instance.
		/// </summary>
		bool loaded = false;
		TextVersion textVersion = new TextVersion();
		bool Contains(Version version, Version destVersion) {
			if (version.Major == destVersion.Major) {
				if (version.Minor == destVersion.Minor) {
					if (version.Build == destVersion.Build) {
						if (version.Revision == destVersion.Revision) {
							return true;
						} else if (version.Revision == -1) {
							return true;
						}
					} else if (version.Build == -1) {
						if (version.Revision == -1) {
							return true;
						}
					}
				} else if (version.Minor == -1) {
					if (version.Build == -1 && version.Revision == -1) {
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// One package entry: its name, an optional version string, and the device paths of its data.
	/// </summary>
	public class ApkConfig {
		string apkPackName;
		string version;
		List<ApkDataPath> appDataPathList;

		public ApkConfig() {
			this.appDataPathList = new List<ApkDataPath>();
		}

		public ApkConfig(string packageName, string version)
			: this() {
			this.apkPackName = packageName;
			this.version = version;
		}

		[XmlElement("ApkPackName")]
		public string ApkPackName {
			get { return apkPackName; }
			set { apkPackName = value; }
		}
		[XmlElement("Version")]
		public string Version {
			get { return version; }
			set { version = value; }
		}
		[XmlArray("Paths"), XmlArrayItem("Path")]
		public List<ApkDataPath> AppDataPathList {
			get { return appDataPathList; }
			set { appDataPathList = value; }
		}

	}

	/// <summary>
	/// One data location for a package with the StoreMedium it lives on, read from the DevicePath
	/// and Kind elements.
	/// </summary>
	public class ApkDataPath {
		string path;
		StoreMedium storeKind;


		public ApkDataPath() {

		}

		public ApkDataPath(string path, StoreMedium kind) {
			this.path = path;
			this.storeKind = kind;

		}
		[XmlElement("DevicePath")]
		public string Path {
			get { return path; }
			set { path = value; }
		}
		[XmlElement("Kind")]
		public StoreMedium Kind {
			get { return storeKind; }
			set { storeKind = value; }
		}
	}



}
