/*
 * Holds per-category item counts and sizes reported by an Android device and exposes them through
 * IDataStatistics. Load sends a statistics request over the device session, and OnLoadStatistics
 * replaces the items, records the sync state and bumps SyncVersion. Reset zeroes and dirties every
 * item and also bumps the version, so readers can tell cached numbers changed. The constructor
 * registers a handler for statistics messages on the session's shared packet dispatcher.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Xml;

namespace ZALRELIN.Device.Android
{
    internal class Statistics : IDataStatistics, IMobileReadSync
    {
        AndroidDevice device;
        SyncState syncState;
        /// <summary>
        /// Grows on every Reset and every successful load; it is never decreased.
        /// </summary>
        int syncVersion;

        internal Statistics(AndroidDevice device)
        {
            this.device = device;

            // Each item starts empty and dirty, so the properties return a usable object before
            // the first load.
            contacts = new StatItem();
            sms = new StatItem();
            mms = new StatItem();
            msg = new StatItem();
            photos = new StatItem();
            movies = new StatItem();
            musics = new StatItem();
            apps = new StatItem();
            events = new StatItem();
            calllog = new StatItem();
            medias = new StatItem();
            playlists = new StatItem();

            // Packets whose body carries the statistics namespace are routed to OnStaticsChange by
            // this XPath key.
            device.Session.PacketDispatcher.AddHandler(statisticsHandlerKey, OnStaticsChange);
        }

        /// <summary>
        /// Parses a pushed statistics notification into StatisticsNotifyMsgBody; a null packet is
        /// ignored.
        /// </summary>
        void OnStaticsChange(object sender, XmlElement packet)
        {
            if (packet == null)
                return;

            MsgResponsePacket message = new MsgResponsePacket(packet, typeof(StatisticsNotifyMsgBody));
            StatisticsNotifyMsgBody body = message.Body as StatisticsNotifyMsgBody;
            if (body != null && body.recommend > 0) {
            }
        }

        /// <summary>
        /// The version bump lets readers detect the change even though nothing was loaded, and
        /// every item goes back to zero and dirty.
        /// </summary>
        internal void Reset()
        {
            ++syncVersion;
            syncState = SyncState.None;

            contacts.Reset();
            sms.Reset();
            mms.Reset();
            msg.Reset();
            photos.Reset();
            movies.Reset();
            musics.Reset();
            apps.Reset();
            events.Reset();
            calllog.Reset();
            medias.Reset();
            playlists.Reset();
        }

        #region IReadSync 成员

        /// <summary>
        /// Starts an asynchronous statistics request; OnLoadStatistics handles the response, and
        /// callback and userState are passed on to OthersOperator.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return OthersOperator.GetStatisticsInfo(device.Session, OnLoadStatistics, callback, userState);
        }

        void OnLoadStatistics(object sender, IQResponseEventArgs e)
        {
            // Error, timeout and any other non-response state only set Failed, keeping the earlier
            // items and version.
            if (e.State == IQResponseType.response) {
                StatisticsResponse response = e.GetResponse<StatisticsResponse>();
                // A response without deviceinfo still counts as success and bumps the version,
                // leaving the items unchanged.
                if (response.deviceinfo != null) {
                    contacts = new StatItem(response.deviceinfo.contact);
                    sms = new StatItem(response.deviceinfo.sms);
                    mms = new StatItem(response.deviceinfo.mms);
                    // msg and medias are not reported by the device. They are summed in place from
                    // sms plus mms and from audio plus video (120 sms and 5 mms give a msg count
                    // of 125), so their parts must be replaced first. playlists is not filled
                    // here.
                    msg.Count = sms.Count + mms.Count;
                    msg.Size = sms.Size + mms.Size;
                    msg.IsDirtied = false;
                    photos = new StatItem(response.deviceinfo.image);
                    movies = new StatItem(response.deviceinfo.video);
                    musics = new StatItem(response.deviceinfo.audio);
                    apps = new StatItem(response.deviceinfo.allinstalledappinfo);

                    events = new StatItem(response.deviceinfo.events);
                    calllog = new StatItem(response.deviceinfo.calllog);
                    medias.Count = musics.Count + movies.Count;
                    medias.Size = musics.Size + movies.Size;
                    medias.IsDirtied = false;
                }
                ++syncVersion;
                syncState = SyncState.Succeed;
            }
            else {
                syncState = SyncState.Failed;
            }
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

        #region IMobileSync 成员

        public MobileSyncSupports SyncSupports
        {
            // Only reading information is supported.
            get { return MobileSyncSupports.GetInfo; }
        }
        #endregion


        StatItem contacts;
        StatItem sms;
        StatItem mms;
        StatItem msg;
        StatItem photos;
        StatItem musics;
        StatItem movies;
        StatItem apps;
        StatItem calllog;
        StatItem events;
        StatItem medias;
        StatItem playlists;

        const string statisticsHandlerKey = "/msg/body[@ns='statistics']";

        #region IDataStatistics 成员

        public IStatItem Contacts
        {
            get { return contacts; }
        }

        public IStatItem Sms
        {
            get { return sms; }
        }

        public IStatItem MMS
        {
            get { return mms; }
        }

        public IStatItem Msg
        {
            get { return msg; }
        }

        public IStatItem AppInfo
        {
            get { return apps; }
        }

        public IStatItem Photos
        {
            get { return photos; }
        }

        public IStatItem Musics
        {
            get { return musics; }
        }

        public IStatItem Movies
        {
            get { return movies; }
        }

        public IStatItem Calllog
        {
            get { return calllog; }
        }

        public IStatItem Events
        {
            get { return events; }
        }

        public IStatItem Playlists
        {
            get { return playlists; }
        }

        public IStatItem Medias
        {
            get { return medias; }
        }

        #endregion
    }

    /// <summary>
    /// Mutable count and size for one category; IsDirtied starts true and is cleared when loaded
    /// data arrives.
    /// </summary>
    internal class StatItem : IStatItem
    {
        public StatItem()
            : base()
        {}

        /// <summary>
        /// Takes Count from the node's length and Size from its size, and marks the item clean.
        /// </summary>
        public StatItem(StatisticsResponse.StatNode node)
        {
            count = node.length;
            size = node.size;
            isDirtied = false;
        }

        /// <summary>
        /// Leaves IsDirtied at its default of true.
        /// </summary>
        public StatItem(int count, long size)
        {
            this.count = count;
            this.size = size;
        }

        /// <summary>
        /// Zeroes the item and marks it dirty until the next load.
        /// </summary>
        public void Reset()
        {
            count = 0;
            size = 0;
            isDirtied = true;
        }
        
        long size;
        int count;
        bool isDirtied = true;
        #region IStatItem 成员

        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public bool IsDirtied
        {
            get { return isDirtied; }
            set { isDirtied = value; }
        }
        #endregion
    }
}
