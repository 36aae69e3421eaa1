/*
 * Keeps the descriptive properties of one Android device, mostly in the key/value dictionary
 * inherited from DeviceInfo, and fills them from two sources on the device's session: a
 * "deviceinfo" IQ request and pushed battery messages. Load marks the info as Syncing and sends
 * the request. OnLoadDeviceInfo parses the reply, normalizes brand, manufacturer, model, memory,
 * version and locale, then raises the changed and loaded events and calls the caller's callback.
 * FixPSN reconciles the stored PSN with the serial read from the expected USB interface and the
 * serials adb lists, restarting adb at most once per call. Equality and hashing are keyed on
 * serial number or IMEI.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.Drawing;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;
    using ZALRELIN.Device.Android.Protocols;
    using ZALRELIN.Device.Android.Protocols.Packets;
    using ZALRELIN.Common;


    internal class AndroidDeviceInfo : DeviceInfo, IAndroidDeviceInfo
    {
        private AndroidDevice device;
        /// <summary>
        /// fixedPSN records that a serial was confirmed from the interface or matched in adb's
        /// list; after that FixPSN does nothing unless byConnect is true. fixingPSN makes a FixPSN
        /// call that arrives while another is running return at once.
        /// </summary>
        private bool fixedPSN;
        private bool fixingPSN;

        /// <summary>
        /// Every constructor starts in NotSync and calls RegisterNotification, so each instance
        /// adds its own battery handler to the session dispatcher.
        /// </summary>
        public AndroidDeviceInfo(AndroidDevice device, DeviceBaseInfo baseInfo)
            : base(baseInfo)
        {
            this.device = device;
            this.syncState = SyncState.NotSync;

            this.RegisterNotification();
        }
        public AndroidDeviceInfo(AndroidDevice device, DeviceBaseInfo baseInfo, string imei)
            : base(baseInfo)
        {
            this.device = device;
            this.Id = imei;
            this.syncState = SyncState.NotSync;

            this.SerialNumber = this.IMEI;

            this.RegisterNotification();
        }

        /// <summary>
        /// The IMEI argument becomes Id, SerialNumber and IMEI, and ipAddress is kept as
        /// WiFiAddress; the base is built from an empty string rather than a DeviceBaseInfo.
        /// </summary>
        public AndroidDeviceInfo(AndroidDevice device, string ipAddress, string manufacturer
            , string model, string IMEI, MobilePlatformID platform)
            : base(string.Empty)
        {
            this.device = device;
            this.Id = IMEI;
            this.SerialNumber = IMEI;

            this.WiFiAddress = ipAddress;

            this.Manufacturer = manufacturer;
            this.Model = model;
            this.IMEI = IMEI;
            this.OSPlatform = platform;

            this.syncState = SyncState.NotSync;

            this.RegisterNotification();
        }

        /// <summary>
        /// Two infos match when the other's platform is the same or Unknown: then SerialNumber is
        /// compared ignoring case if this one has a serial, otherwise IMEI is compared exactly. Any
        /// other case, including a different known platform, falls back to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            AndroidDeviceInfo info = obj as AndroidDeviceInfo;
            if (info != null)
            {
                if (info.OSPlatform == this.OSPlatform || info.OSPlatform == MobilePlatformID.Unknown)
                {
                    IDeviceNodeInfo node = info.DeviceNode;
                    if (!string.IsNullOrEmpty(this.SerialNumber))
                    {
                        return string.Compare(this.SerialNumber, info.SerialNumber, true) == 0;
                    }
                    else if (!string.IsNullOrEmpty(this.IMEI))
                    {
                        return this.IMEI.Equals(info.IMEI);
                    }
                }
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes PSN first, then IMEI, then falls back to the base hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(PSN))
            {
                return PSN.GetHashCode();
            }
            else if (!string.IsNullOrEmpty(this.IMEI))
            {
                return this.IMEI.GetHashCode();
            }

            return base.GetHashCode();
        }

        /// <summary>
        /// Asks adb for its USB serials and restarts adb only when at most one device is listed;
        /// with two or more listed it returns false and leaves adb alone. True means KillAllAdbs
        /// returned without throwing.
        /// </summary>
        internal bool FixOffline()
        {
            bool result = false;
            string[] serials = AdbHelper.GetAdbUsbDevices(null);
            if (serials.Length <= 1)
            {
                // DriverInstallState is held at Unknown only while adb is killed, and the finally
                // restores it even if KillAllAdbs throws.
                DeviceDriverInstallState oldState = DriverInstallState;
                try
                {
                    DriverInstallState = DeviceDriverInstallState.Unknown;
                    AdbHelper.KillAllAdbs();
                    result = true;
                }
                finally
                {
                    DriverInstallState = oldState;
                }
            }

            return result;
        }
        /// <summary>
        /// Works out the physical serial (PSN) in up to two passes. Each pass reads the serial from
        /// the expected interface, then tries to match adb's serials against the serial known on
        /// entry. If nothing matched and the interface was locked or adb listed no device, adb is
        /// killed and one more pass runs. Emulated devices are skipped.
        /// </summary>
        public override void FixPSN(bool byConnect)
        {
            if (!fixingPSN)
            {
                if (!fixedPSN || byConnect)
                {
                    if (this.device.ConnectionMode != DeviceConnectionMode.Emulated)
                    {
                        IDeviceNodeInfo node = this.DeviceNode;
                        fixingPSN = true;

                        try
                        {
                            bool retryStartAdb = false;
                            // Snapshot of PSN on entry; every comparison below uses it, not the
                            // value this loop may already have written.
                            string oldSerialNumber = this.PSN;

                            bool locked = false;
                            // This local hides the field: it means the current pass changed PSN,
                            // while this.fixedPSN means a serial has been confirmed.
                            bool fixedPSN = false;
                            while (true)
                            {
                                // 忽略Adb Interface
                                IDeviceNodeInfo adbNode;
                                adbNode = FindExpectInterface();

                                if (adbNode != null)
                                {
                                    if (!string.IsNullOrEmpty(adbNode.DevicePath))
                                    {
                                        string devPath;
                                        devPath = adbNode.DevicePath;

                                        // Lock state is kept across the loop because the retry
                                        // below depends on it.
                                        locked = DeviceHelper.IsInterfaceLocked(devPath);
                                        string sn = DeviceHelper.GetDeviceSerialNumber(devPath);
                                        if (!string.IsNullOrEmpty(sn))
                                        {
                                            // With no serial known on entry, any reported serial
                                            // is taken, even "?", but the field is not set, so adb
                                            // is still consulted. With a known serial, anything
                                            // except "?" is taken and counts as confirmed.
                                            if (string.IsNullOrEmpty(oldSerialNumber))
                                            {
                                                fixedPSN = sn != oldSerialNumber;
                                                this.PSN = sn;
                                            }
                                            else if (!sn.Equals("?"))
                                            {
                                                fixedPSN = sn != oldSerialNumber;
                                                this.fixedPSN = true;
                                                this.PSN = sn;
                                            }
                                        }
                                    }
                                }

                                // Stops early only when this pass changed PSN and a confirmed
                                // serial exists; if the serial read equals the old one, adb
                                // matching still runs.
                                if (fixedPSN && this.fixedPSN)
                                {
                                    break;
                                }

                                bool devFiexed = false;

                                // Length of the serial prefix used for the loose match below. The
                                // scan stops at the first '?' or character above '\x0255'. An
                                // index under 10, which includes 0 when nothing is found, is
                                // widened to the full old length. Example: "ABC123?XYZ" stops at
                                // 6, which becomes 10; "0123456789AB?" keeps 12, so the first 12
                                // characters are compared.
                                int uselessIdxQuestion = 0;
                                if (!string.IsNullOrEmpty(oldSerialNumber))
                                {
                                    bool findQuestion = false;
                                    for (int i = 0; i < oldSerialNumber.Length; i++)
                                    {
                                        char c = oldSerialNumber[i];
                                        if (c == '?' || c > '\x0255')
                                        {
                                            uselessIdxQuestion = i;
                                            break;
                                        }
                                        else if (c == '?')
                                        {
                                            findQuestion = true;
                                        }
                                    }

                                    if (findQuestion == false)
                                    {
                                        if (uselessIdxQuestion < 10)
                                        {
                                            uselessIdxQuestion = oldSerialNumber.Length;
                                        }
                                    }
                                }

                                // Serials adb currently lists for this device, compared against
                                // the serial known on entry.
                                string[] serials = AdbHelper.GetAdbUsbDevices(device);
                                foreach (string ser in serials)
                                {
                                    // Three ways to match, all ignoring case: the same serial; the
                                    // old serial followed by VID and PID as four hex digits each
                                    // (old "ABC", VID 0x1234, PID 0x5678 gives "ABC12345678"); or
                                    // an adb serial longer than the prefix length that shares that
                                    // prefix. An empty old serial gives a prefix of 0, so the
                                    // first non-empty adb serial matches.
                                    if (string.Compare(ser, oldSerialNumber, true) == 0
                                        || string.Compare(ser, oldSerialNumber + string.Format("{0:x4}{1:x4}", node.VID, node.PID), true) == 0
                                        || (ser.Length > uselessIdxQuestion && string.Compare(ser.Substring(0, uselessIdxQuestion), oldSerialNumber.Substring(0, uselessIdxQuestion), true) == 0)
                                        )
                                    {
                                        devFiexed = true;
                                        this.fixedPSN = true;
                                        this.PSN = ser;
                                        break;
                                    }
                                }

                                // The retry runs once per call, and only when no match was found
                                // and the interface was locked or adb listed nothing. After adb is
                                // killed, the loop reads the interface and adb again.
                                if (!retryStartAdb && !devFiexed && (locked || serials.Length == 0))
                                {
                                    retryStartAdb = true;

                                    Trace.WriteLine("Device not found, try to kill adb");
                                    devFiexed = true;
                                    AdbHelper.KillAllAdbs();
                                    continue;
                                }

                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures are only logged; the finally still clears fixingPSN so
                            // later calls can run.
                            Loger.Write("FixPSN Error: ", e);
                        }
                        finally
                        {
                            fixingPSN = false;
                        }
                    }
                }
            }
        }

        internal void Reset()
        {
            // Only the sync state is cleared; stored properties and the PSN flags stay as they
            // are.
            this.syncState = SyncState.NotSync;
        }

        protected override void InitDict()
        {
            // Seeds the dictionary with empty values for the keys shown in device details.
            // AndroidId is not seeded here, and GoogleAccount is not kept in the dictionary at
            // all.
            dict.Add("Manufacturer", string.Empty);
            dict.Add("Brand", string.Empty);
            dict.Add("Model", string.Empty);
            dict.Add("Alias", string.Empty);
            dict.Add("OSVersion", string.Empty);
            dict.Add("Processor", string.Empty);
            dict.Add("MemoryCapacity", string.Empty);
            dict.Add("AvailableMemory", string.Empty);
            dict.Add("ScreenSize", string.Empty);
            dict.Add("BaseBand", string.Empty);
            dict.Add("BootLoader", string.Empty);
            dict.Add("SerialNumber", string.Empty);
            dict.Add("Carrier", string.Empty);
            dict.Add("PhoneNumber", string.Empty);

            dict.Add("IMEI", string.Empty);
            dict.Add("IMSI", string.Empty);

            dict.Add("Language", string.Empty);
            dict.Add("BatteryLevel", string.Empty);
            dict.Add("DaemonVersion", string.Empty);
        }

        #region 侦听通知事件响应
        private void RegisterNotification()
        {
            // The selector picks battery messages, so only those reach OnBatteryNotify.
            device.Session.PacketDispatcher.AddHandler("/msg/body[@ns='battery']"
                , new ReceivePacketHandler(this.OnBatteryNotify));
        }

        private void OnBatteryNotify(object sender, XmlElement packet)
        {
            if (packet == null)
            {
                return;
            }

            MsgResponsePacket responsePacket = new MsgResponsePacket(packet, typeof(BatteryNotifyMsgBody));
            BatteryNotifyMsgBody body = responsePacket.Body as BatteryNotifyMsgBody;
            if (body != null)
            {
                if (body.item != null)
                {
                    string batLevel = body.item.batterylevel;
                    // The device's status value is one higher than the BatteryStatus enum: a
                    // device value of 1 becomes enum value 0. The status is stored even if the
                    // level is missing.
                    BatteryStatus batStatus = (BatteryStatus)(body.item.batterystatus - 1);

                    this.BatteryStatus = batStatus;
                    if (!string.IsNullOrEmpty(batLevel))
                    {
                        int batValue;
                        // A trailing '%' is trimmed before parsing, so "85%" yields 85. The
                        // untrimmed string is stored, and the notification is raised only when
                        // parsing succeeds.
                        if (int.TryParse(batLevel.TrimEnd('%'), out batValue))
                        {
                            this.BatteryLevel = batLevel;
                            OnBatteryNotification(new BatteryNotifyEventArgs((BatteryNotifyType)body.item.batterystate, batStatus, batValue));
                        }
                    }
                }
            }
        }
        #endregion

        public override IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The state becomes Syncing before the send, so it shows a request in progress until
            // OnLoadDeviceInfo sets Synced or SyncFailed.
            this.syncState = SyncState.Syncing;
            return this.device.Session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("deviceinfo"))
                , new IQResponseEventHandler(this.OnLoadDeviceInfo), callback, userState);
        }

        private void OnLoadDeviceInfo(object sender, IQResponseEventArgs e)
        {
            // Only a response-type reply updates properties; any other state marks the sync
            // failed, but the loaded event and callback below still fire.
            if (e.State == IQResponseType.response)
            {
                this.syncState = SyncState.Synced;

                DeviceinfoResponse response = e.GetResponse<DeviceinfoResponse>();
                DeviceinfoResponse.DeviceInfoNode info = response.deviceinfo;
                if (info != null)
                {
                    string brand = info.brand.UpperFirstLetter();
                    string manu = this.Manufacturer;
                    // The stored manufacturer is kept when the device reports "unknown" in any
                    // letter case.
                    if (string.Compare(info.manufacturer, "unknown", true) != 0)
                    {
                        manu = info.manufacturer.UpperFirstLetter();
                    }

                    this.Brand = brand;
                    this.Manufacturer = manu;

                    string model = info.model;
                    if (model != null)
                    {
                        // Strips a leading manufacturer name, ignoring case: manufacturer "Acme"
                        // with model "acme X1" leaves " X1", which Trim turns into "X1". The model
                        // is only written when it differs from the current one.
                        if (model.ToLower().StartsWith(manu.ToLower()))
                        {
                            model = model.Substring(manu.Length);
                        }
                    }
                    if (model != this.Model)
                    {
                        this.Model = model.Trim();
                    }
                    this.Processor = info.processor;

                    // Memory strings such as "2GB" are converted to whole megabytes by
                    // CapacityToMB.
                    this.MemoryCapacity = CapacityToMB(info.memtotal);
                    this.AvailableMemory = CapacityToMB(info.memfree);
                    this.IMEI = info.imei;
                    this.Bootloader = info.bootloader;
                    this.Baseband = info.baseband;
                    this.BatteryLevel = info.batterylevel;
                    this.PhoneNumber = info.number;
                    this.HasRoot = info.phoneroot != 0;
                    this.device.DaemonManager.HasRootPower = info.myroot != 0;

                    this.Carrier = info.carrier;
                    this.OSVersion = info.osversion;
                    try
                    {
                        // A version string that Version cannot parse falls back to 2.2, so the
                        // major/minor properties and AndroidVersionCode always have a value after
                        // a successful load.
                        this.OSVersionCode = new Version(info.osversion);
                    }
                    catch (Exception)
                    {
                        this.OSVersionCode = new Version(2, 2);
                    }

                    this.ScreenSize = new Size(info.widthpixels, info.heightpixels);

                    this.AndroidId = info.deviceid;
                    this.GoogleAccount = info.googleaccount;

                    this.DaemonVersion = device.DaemonManager.Version;

                    string locale = info.locale;
                    if (locale != null)
                    {
                        try
                        {
                            CultureInfo cultureInfo;
                            try
                            {
                                // An exact culture name is tried first. If that throws, the loop
                                // takes the first culture whose two- or three-letter ISO language
                                // name equals the whole locale string.
                                cultureInfo = CultureInfo.GetCultureInfo(locale);
                            }
                            catch (Exception)
                            {
                                cultureInfo = null;
                                foreach (CultureInfo cul in CultureInfo.GetCultures(CultureTypes.AllCultures))
                                {
                                    if (string.Equals(cul.TwoLetterISOLanguageName, locale, StringComparison.InvariantCultureIgnoreCase)
                                        || string.Equals(cul.ThreeLetterISOLanguageName, locale, StringComparison.InvariantCultureIgnoreCase)
                                        )
                                    {
                                        cultureInfo = cul;
                                        break;
                                    }
                                }
                            }

                            if (cultureInfo != null)
                            {
                                this.Language = cultureInfo.NativeName;

                                // RegionInfo throws for a neutral culture. The outer catch then
                                // traces the message, with Language already set and Country
                                // unchanged.
                                RegionInfo reg = new RegionInfo(cultureInfo.LCID);
                                if (reg != null)
                                {
                                    this.Country = reg.NativeName;
                                }
                            }
                            else
                            {
                                // With no culture found, the locale is split only on '-': "zz-QQ"
                                // gives Language "zz" and Country "QQ".
                                string[] split = locale.Split('-');
                                if (split.Length > 0)
                                {
                                    this.Language = split[0];
                                    if (split.Length > 1)
                                    {
                                        this.Country = split[1];
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex.Message);
                        }
                    }

                    // The version counter and change event advance only when the reply carried a
                    // deviceinfo node.
                    this.syncVersion++;
                    this.OnChanged(e);
                }
            }
            else
            {
                this.syncState = SyncState.SyncFailed;
            }

            SyncCompletedEventArgs eventArgs = e.ToSyncCompletedEventArgs(this.device, this);
            this.OnLoaded(eventArgs);
            // The callback is found only if the event's UserState is a SyncCompletedHandler.
            SyncCompletedHandler callback = e.UserState as SyncCompletedHandler;
            if (callback != null)
            {
                callback(this, eventArgs);
            }
        }

        private string CapacityToMB(string value)
        {
            // Integer division drops fractions: "2GB" is 2147483648 bytes, which gives "2048MB",
            // while "512KB" gives "0MB". Unparsable values also give "0MB".
            return string.Format("{0}MB", ParseCapacityStr(value) / 1024 / 1024);
        }
        private long ParseCapacityStr(string value)
        {
            // Only KB, MB and GB suffixes, in any case, are recognized, with a whole number before
            // them; "1000" or "1.5GB" gives 0.
            if (!string.IsNullOrEmpty(value))
            {
                long l;
                if (value.EndsWith("KB", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (long.TryParse(value.Substring(0, value.Length - 2), out l))
                    {
                        return l * 1024;
                    }
                }
                else if (value.EndsWith("MB", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (long.TryParse(value.Substring(0, value.Length - 2), out l))
                    {
                        return l * 1024 * 1024;
                    }
                }
                else if (value.EndsWith("GB", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (long.TryParse(value.Substring(0, value.Length - 2), out l))
                    {
                        return l * 1024 * 1024 * 1024;
                    }
                }
            }

            return 0;
        }

        public int MajorVersion
        {
            get
            {
                return this.OSVersionCode.Major;
            }
        }
        public int MinorVersion
        {
            get
            {
                return this.OSVersionCode.Minor;
            }
        }
        public AndroidVersionCode AndroidVersionCode
        {
            get
            {
                AndroidVersionCode result;

                // Maps the parsed version to a release name. For example 4.2 gives JellyBean, and
                // 4.4 or any higher 4.x gives KitKat. Major 0 gives Froyo, major 1 with a minor
                // other than 5 or 6 gives First, and major 6 or above gives Unknown.
                int minorVer = this.MinorVersion;
                switch (this.MajorVersion)
                {
                    case 0:
                        result = AndroidVersionCode.Froyo;
                        break;
                    case 1:
                        switch (minorVer)
                        {
                            case 5:
                                result = AndroidVersionCode.Cupcake;
                                break;
                            case 6:
                                result = AndroidVersionCode.Donut;
                                break;
                            default:
                                result = AndroidVersionCode.First;
                                break;
                        }
                        break;
                    case 2:
                        switch (minorVer)
                        {
                            case 0:
                            case 1:
                                result = AndroidVersionCode.Eclair;
                                break;
                            case 2:
                                result = AndroidVersionCode.Froyo;
                                break;
                            default:
                                result = AndroidVersionCode.Gingerbread;
                                break;
                        }
                        break;
                    case 3:
                        result = AndroidVersionCode.Honeycomb;
                        break;
                    case 4:
                        switch (minorVer)
                        {
                            case 0:
                                result = AndroidVersionCode.IceCreamSandwich;
                                break;
                            case 1:
                            case 2:
                            case 3:
                                result = AndroidVersionCode.JellyBean;
                                break;
                            default:
                                result = AndroidVersionCode.KitKat;
                                break;
                        }
                        break;
                    case 5:
                        result = AndroidVersionCode.Lollipop;
                        break;
                    default:
                        result = AndroidVersionCode.Unknown;
                        break;
                }

                return result;
            }
            internal set
            {
                // Writes one representative version string for each name; First, Unknown and any
                // other value leave OSVersion unchanged.
                switch (value)
                {
                    case AndroidVersionCode.Cupcake:
                        this.OSVersion = "1.5";
                        break;
                    case AndroidVersionCode.Donut:
                        this.OSVersion = "1.6";
                        break;
                    case AndroidVersionCode.Eclair:
                        this.OSVersion = "2.1";
                        break;
                    case AndroidVersionCode.Froyo:
                        this.OSVersion = "2.2";
                        break;
                    case AndroidVersionCode.Gingerbread:
                        this.OSVersion = "2.3";
                        break;
                    case AndroidVersionCode.Honeycomb:
                        this.OSVersion = "3.0";
                        break;
                    case AndroidVersionCode.IceCreamSandwich:
                        this.OSVersion = "4.0";
                        break;
                    case AndroidVersionCode.JellyBean:
                        this.OSVersion = "4.1";
                        break;
                    case AndroidVersionCode.KitKat:
                        this.OSVersion = "4.4";
                        break;
                    case AndroidVersionCode.Lollipop:
                        this.OSVersion = "5.0";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Held in an ordinary property, not the dictionary, so InitDict and GetDictString do not
        /// cover it.
        /// </summary>
        public string GoogleAccount
        {
            get;
            set;
        }
        public string AndroidId
        {
            get
            {
                // These properties read their dictionary key with an empty-string default and
                // write by key.
                return GetDictString("AndroidId", string.Empty);
            }
            set
            {
                this.dict["AndroidId"] = value;
            }
        }
        public string Processor
        {
            get
            {
                return GetDictString("Processor", string.Empty);
            }
            set
            {
                this.dict["Processor"] = value;
            }
        }
        public string MemoryCapacity
        {
            get
            {
                return GetDictString("MemoryCapacity", string.Empty);
            }
            set
            {
                this.dict["MemoryCapacity"] = value;
            }
        }
        public string AvailableMemory
        {
            get
            {
                return GetDictString("AvailableMemory", string.Empty);
            }
            set
            {
                this.dict["AvailableMemory"] = value;
            }
        }
        public string DaemonVersion
        {
            get
            {
                return GetDictString("DaemonVersion", string.Empty);
            }
            set
            {
                this.dict["DaemonVersion"] = value;
            }
        }

        /// <summary>
        /// Exposes the root flag that OnLoadDeviceInfo sets from the reply's phoneroot value.
        /// </summary>
        bool IAndroidDeviceInfo.HasRoot
        {
            get
            {
                return this.HasRoot;
            }
        }
    }
}
