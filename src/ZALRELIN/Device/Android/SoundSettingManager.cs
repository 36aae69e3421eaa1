/*
 * Keeps a local copy of the device's sound settings and syncs it through IQ packets. Load fetches
 * the settings, and Save sends the whole local record as an update. A successful reply to either
 * replaces the record when it carries one, bumps the sync version and marks the state Loaded; a
 * failed reply marks NetError. The volume, ringtone, silent and vibrate properties touch only the
 * local record, so edits reach the device on the next Save.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class SoundSettingManager:
        ISoundSetting,
        IMobileSync,
        IMobileReadSync,
        IMobileWriteSync
    {
        private AndroidDevice device;
        private SyncState syncState;
        private int syncVersion;

        /// <summary>
        /// Starts as an empty node, so the properties can be read and set before any Load. Each
        /// successful response that carries settings replaces it whole rather than merging field by
        /// field.
        /// </summary>
        SoundSettingNode Record = new SoundSettingNode();

        internal SoundSettingManager(AndroidDevice device)
        {
            this.device = device;
        }



        #region IMobileSync 成员

        /// <summary>
        /// Marks Loading before sending; the state changes again only when OnLoad runs.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Loading;
            return
                device.Session.SendIQPacket(
                new IQPacket(IQPacketType.get, new IQQuery("soundsetting")),
                new IQResponseEventHandler(OnLoad),
                callback,
                userState);
        }

        private void OnLoad(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                SoundSettingResponse response = e.GetResponse<SoundSettingResponse>();
                // A response without settings keeps the current record but still counts as a
                // successful sync.
                if (response.soundsetting != null)
                {
                    Record = response.soundsetting;
                }

                // The version rises once per successful Load or Save. For example, it goes from 0
                // to 2 after one successful Load and one successful Save.
                ++syncVersion;
                syncState = SyncState.Loaded;
            }
            else
            {
                syncState = SyncState.NetError;
            }
        }


        /// <summary>
        /// Sends the full local record with MediaAction.update, not just the fields that changed.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Saveing;
            return
                device.Session.SendIQPacket(
                new IQPacket(IQPacketType.set, new SoundSettingQuery(MediaAction.update, Record)),
                new IQResponseEventHandler(OnSave),
                callback,
                userState);
        }

        /// <summary>
        /// Handles the reply exactly as OnLoad does, so a successful save also leaves the state
        /// Loaded.
        /// </summary>
        private void OnSave(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                SoundSettingResponse response = e.GetResponse<SoundSettingResponse>();
                if (response.soundsetting != null)
                {
                    Record = response.soundsetting;
                }

                ++syncVersion;
                syncState = SyncState.Loaded;
            }
            else
            {
                syncState = SyncState.NetError;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        #endregion

        #region ISoundSetting 成员

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Sound; }
        }

        public int RingerVolume
        {
            get
            {
                return Record.ringervol;
            }
            set
            {
                Record.ringervol = value;
            }
        }

        public int MediaVolume
        {
            get
            {
                return Record.mediavol;
            }
            set
            {
                Record.mediavol = value;
            }
        }

        public string CallRingtone
        {
            get
            {
                return Record.callringtone;
            }
            set
            {
                Record.callringtone = value;
            }
        }

        /// <summary>
        /// Maps to the record's smsringtone field.
        /// </summary>
        public string NotifyRingtone
        {
            get
            {
                return Record.smsringtone;
            }
            set
            {
                Record.smsringtone = value;
            }
        }

        public string AlarmRingtone
        {
            get
            {
                return Record.alarmringtone;
            }
            set
            {
                Record.alarmringtone = value;
            }
        }

        /// <summary>
        /// Maps to the record's slient field.
        /// </summary>
        public bool Silent
        {
            get
            {
                return Record.slient;
            }
            set
            {
                Record.slient = value;
            }
        }

        /// <summary>
        /// Maps to the record's callvibrate field, so only call vibration is exposed.
        /// </summary>
        public bool Vibrate
        {
            get
            {
                return Record.callvibrate;
            }
            set
            {
                Record.callvibrate = value;
            }
        }

        #endregion
    }
}
