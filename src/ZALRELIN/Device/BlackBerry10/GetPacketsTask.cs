/*
 * Scans disk for .bbb backup files and rebuilds the manager's shared packetList. OnWork keeps only
 * packets already decompressed, records their paths in pathList, then searches the default backup
 * folder and a configured folder. FilterBBPacket classifies each file, and AddItem appends new
 * ones or moves a known one to the end. Cancel sets a flag that is checked before each folder
 * scan, and the outcome is written to the manager's LoadPacketState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Diagnostics;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;

namespace ZALRELIN.Device.BlackBerry10
{
    class GetPacketsTask : AsyncTask
    {
        private BB10BackupManager owner;
        private bool isCancel;
        private List<string> pathList;

        public GetPacketsTask(BB10BackupManager manager, SyncCompletedHandler completed, object userState) :
            base(completed, userState)
        {
            this.owner = manager;
            this.isCancel = false;
            pathList = new List<string>();
        }

        protected override bool OnWork(object workUserState)
        {
            Trace.WriteLine("<MT_BB> start load packageList....");

            // Set before scanning so that readers of LoadPacketState see a scan in progress.
            owner.LoadPacketState = SyncState.Loading;

            if (owner.packetList == null)
            {
                owner.packetList = new List<IBBBackupFileInfo>();
            }
            else
            {
                //先把未解压的去掉
                int count = owner.packetList.Count;
                // Walking backwards keeps indexes valid while removing, and inserting kept paths
                // at the front preserves order. For [A decompressed, B not, C decompressed], the
                // loop keeps C, drops B and keeps A, leaving packetList [A, C] and pathList [A,
                // C], so each path's index matches its packet.
                for (int i = count - 1; i >= 0; i--)
                {
                    IBBBackupFileInfo info = owner.packetList[i];
                    if (!info.Decompressed)
                    {
                        owner.packetList.Remove(info);
                    }
                    else
                    {
                        pathList.Insert(0, info.FilePath);
                    }
                }
            }

            //从blackberry目录获取
            GetBB7Files();  

            // A cancelled scan keeps whatever was found so far and marks the result Canceled and
            // the load state Error. OnWork still returns true in both cases.
            if (isCancel)
            {
                this.SyncResult = SyncResult.Canceled;
                owner.LoadPacketState = SyncState.Error; 
            }
            else
            {
                owner.LoadPacketState = SyncState.Loaded;
            }
            Trace.WriteLine("<MT_BB> end load packagelist....");
            Trace.Flush();

            return true;
        }
        /// <summary>
        /// Paths are compared with exact, case-sensitive matching through IndexOf. A new path is
        /// appended to both lists. For a known path, the newly parsed object is dropped and the
        /// existing packet at that index is moved to the end of packetList.
        /// </summary>
        private void AddItem(IBBBackupFileInfo file)
        {
            if (file != null)
            {
                int index = pathList.IndexOf(file.FilePath);
                if (index < 0)
                {
                    pathList.Add(file.FilePath);
                    owner.packetList.Add(file);
                }
                else
                {
                    file = owner.packetList[index];
                    owner.packetList.RemoveAt(index);
                    owner.packetList.Add(file);

                }
            }
        }

        public override void Cancel()
        {
            isCancel = true;
            base.Cancel();
        }

        #region BB10BackupManager 方法

        /// <summary>
        /// Scans the folder from Backup.Util.GetBerryBackupPath if it is non-empty and exists. It
        /// then scans the configured BlackBerryBackupPath if it is set and is not the same string.
        /// Errors while reading the configuration are ignored.
        /// </summary>
        public void GetBB7Files()
        {
            List<BackupFileInfo> list = new List<BackupFileInfo>();
            string path =null;
            Backup.Util.GetBerryBackupPath(out path);
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                //Find path
                this.FilterBBPacket(path);
            }

            try
            {
                if (!string.IsNullOrEmpty(ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath))
                {
                    if (path != ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath)
                    {
                        this.FilterBBPacket(ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath);
                    }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Scans a fixed folder under the user's Personal folder and its immediate subfolders, then
        /// any folder named in the desktop settings file. The fixed folder is passed on so it is
        /// not scanned again.
        /// </summary>
        private void GetBB10Files()
        {
            //首先在Blackberry这个默认目录看下有没有数据包
            if (isCancel)
            {
                return;
            }
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BlackBerry");
            if (Directory.Exists(path))
            {
                //Find path
                this.FilterBBPacket(path);
                //这里把blackberry目录下其它的文件夹也看下
                string[] dirs = Directory.GetDirectories(path);
                foreach (string dir in dirs)
                {
                    this.FilterBBPacket(dir);
                }
            }

            GetBB10FilesFromConfig(path);
        }

        private void GetBB10FilesFromConfig(string defaultPath)
        {
            if (isCancel)
            {
                return;
            }
            try
            {
                // 当安装在c盘时 
                // <Property Name="Onboarding.LocalDataDir" Value="C:\ProgramData\Research In Motion\BlackBerry 10 Desktop" />
                // 
                //目前我在win8 64位机上发现安装在其它盘时，configuration文件不是这个目录下的location下的路径了。
                //其它盘不知道，需要继续验证。
                //目前认为是安装时“Device Software”部分的安装路径。
                //因为运行bb10 的模拟器或真机时，配置文件位置是不一定的

                string directory2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Research In Motion\\BlackBerry 10 Desktop");
                // Falls back to Settings.config.backup when Settings.config is missing; if neither
                // exists, nothing is scanned.
                string file = Path.Combine(directory2, "Settings.config");
                if (!File.Exists(file))
                {
                    file = Path.Combine(directory2, "Settings.config.backup");
                }
                if (File.Exists(file))
                {
                    XmlDocument doc = new XmlDocument();
                    // A null XmlResolver stops the document from fetching external resources while
                    // it loads.
                    doc.XmlResolver = null;
                    doc.Load(file);
                    foreach (XmlNode node in doc.ChildNodes)
                    {
                        if (node.Name == "Configuration")
                        {
                            foreach (XmlNode node2 in node.ChildNodes)
                            {
                                // The walk goes from Configuration to the User section, then
                                // ApplicationOptions, to the BackupFolderLocation entry. A
                                // matching element that has no Name attribute throws here, and the
                                // exception is caught and logged below.
                                if (node2.Name == "ConfigurationSection" && node2.Attributes["Name"].Value == "User")
                                {
                                    foreach (XmlNode node3 in node2.ChildNodes)
                                    {
                                        if (node3.Name == "ConfigurationSection" && node3.Attributes["Name"].Value == "ApplicationOptions")
                                        {
                                            foreach (XmlNode node4 in node3.ChildNodes)
                                            {
                                                if (node4.Name == "Configuration" && node4.Attributes["Name"].Value == "BackupFolderLocation")
                                                {
                                                    string backupPath = node4.Attributes["Value"].Value;
                                                    // The folder is skipped if it does not exist or if
                                                    // its path contains the default path, which covers
                                                    // the default folder and its subfolders. Either way,
                                                    // the search stops at the first
                                                    // BackupFolderLocation.
                                                    if (Directory.Exists(backupPath) && !backupPath.Contains(defaultPath))
                                                    {
                                                        this.FilterBBPacket(backupPath);
                                                    }
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> GetBB10FilesFromConfig Error: " + ex.Message);
            }
        }

        private void FilterBBPacket(string backupDirPath) 
        {
            // Returns at once once cancelled, so a cancel stops further folders but not a folder
            // whose files are already being read.
            if (isCancel)
            {
                return;
            }
            backupDirPath = backupDirPath.Trim('\0');

            if (Directory.Exists(backupDirPath))
            {
                // Only the top folder is searched. The EndsWith test below is needed because a
                // three-letter pattern such as *.bbb can also match longer extensions such as
                // .bbbx.
                string[] files = Directory.GetFiles(backupDirPath, "*.bbb");
                if (files.Length > 0)
                {
                    foreach (string file in files)
                    {
                        if (file.ToLower().EndsWith(".bbb"))
                        {
                            //Find .bbb file
                            int B = DecryptHelper.IsBlackBerry10(file);
                            // 1 marks a BB10 package and 2 an older backup; any other value skips
                            // the file. A null result from parsing is ignored by AddItem.
                            if (B == 1) //BB10备份
                            {
                                AddItem(DecryptHelper.ParseBB10Packet(file));
                            }
                            else if (B == 2) //bb7及之前的备份
                            {
                                BackupFileInfo bf = new BackupFileInfo(file);
                                AddItem(bf);
                            }
                        }
                        
                    }
                }
            }
        }
        #endregion

    }
}
