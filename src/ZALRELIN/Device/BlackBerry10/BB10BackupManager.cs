/*
 * Process-wide registry of backup files. The lazily created Instance owns packetList, which
 * GetPacketsTask fills from disk and AddPacket extends with single files. Decryption is started
 * through two task types, one taking a password and one taking a secret key. LoadPacketState
 * reports how the last directory scan ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.BlackBerry10
{
    public class BB10BackupManager
    {
        private static BB10BackupManager manager;

        private BB10BackupManager()
        {            
        }

        public static BB10BackupManager Instance
        {
            get{
                if (manager == null)
                {
                    manager = new BB10BackupManager();

                }
                return manager;
            }
        }

        internal List<IBBBackupFileInfo> packetList;
        private SyncState packetSyncState;

        /// <summary>
        /// 从系统指定目录读取备份数据
        /// </summary>
        public IAsyncTask GetBackupPackets(SyncCompletedHandler handler, object userState)
        {
            // The task receives the static instance, then prunes and refills its packetList.
            GetPacketsTask task = new GetPacketsTask(manager, handler, userState);
            task.Start();
            return task;
        }

        public IAsyncTask StartDecrypt(string password, IBBBackupFileInfo fileInfo, EventHandler getSecretKeyFinish, DecryptCompletedHandler handler, object userState)
        {
            DecryptByPswTask task = new DecryptByPswTask(fileInfo, password,getSecretKeyFinish, handler, userState);
            task.Start();
            return task;
        }

        public IAsyncTask StartDecrypt(IBBBackupFileInfo fileInfo, string secretKey,SyncCompletedHandler handler, object userState)
        {
            DecryptBySTKTask task = new DecryptBySTKTask(fileInfo, secretKey,handler, userState);
            task.Start();
            return task;
        }

        public IBBBackupFileInfo AddPacket(string bbbFilePath)
        {
            // The test is whether the lower-cased extension contains "bbb", so both .bbb and .BBB
            // pass; the file must also exist.
            if (!System.IO.Path.GetExtension(bbbFilePath).ToLower().Contains("bbb"))
            {
                return null;
            }
            if (!File.Exists(bbbFilePath))
            {
                return null;
            }
            IBBBackupFileInfo fileInfo = null;
            // IsBlackBerry10 returns 1 for a BB10 package and 2 for an older one. Any other value
            // leaves fileInfo null, so nothing is added and null is returned.
            int B =DecryptHelper.IsBlackBerry10(bbbFilePath);
            if (B == 1) //BB10备份文件
            {
                fileInfo = DecryptHelper.ParseBB10Packet(bbbFilePath);
            }
            else if (B == 2) //bb7之前的备份
            {
                // This is not BB10 Backup file
                fileInfo = new BackupFileInfo(bbbFilePath);
            }
            if (fileInfo != null)
            {
                // Unlike the scan in GetPacketsTask, this path checks for no duplicates.
                this.packetList.Add(fileInfo);
            }
            return fileInfo;
        }

        public IBBBackupFileInfo[] BackupFileArray
        {
            get
            {
                // ToArray returns a snapshot, so later changes to packetList do not alter an array
                // already handed out.
                return packetList.ToArray();
            }
        }

        public SyncState LoadPacketState
        {
            get { return packetSyncState; }
            internal set { packetSyncState = value; }
        }
    }
}
