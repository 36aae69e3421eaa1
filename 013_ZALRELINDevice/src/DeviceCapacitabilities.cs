namespace ZALRELIN.Device
{
    /// <summary>
    /// Each member is its own bit but there is no [Flags] attribute, so ToString prints a number
    /// for a combined value instead of the member names.
    /// </summary>
    public enum DeviceCapacitabilities : long
    {
        Audio = Music,
        File = FileManagable,
        Graph = Photo,
        MediaLibrary = Media,
        Message = Sms,
        Phone = Contact | CallLog,
        App = AppManagable,
        Apps = AppManagable,
        CallHistory = CallLog,
        Calllog = CallLog,
        Contacts = Contact,
        Musics = Music,
        Photos = Photo,
        SMS = Sms,
        None = 0,
        ProcessManager = 0x1,
        Daemon = 0x2,
        FileManagable = 0x4,
        AppManagable = 0x8,
        AppManager = AppManagable,
        Contact = 0x10,
        ContactManager = Contact,
        Sms = 0x20,
        SmsManager = Sms,
        CallLog = 0x40,
        CallManager = CallLog,
        Calendar = 0x80,
        CalendarManager = Calendar,
        Alarm = 0x100,
        BrowserMark = 0x200,
        Notes = 0x400,
        Email = 0x800,
        Photo = 0x1000,
        PhotoManager = Photo,
        Music = 0x2000,
        Video = 0x4000,
        RingTone = 0x8000,
        Recording = 0x10000,
        Snapshot = 0x20000,
        Media = 0x40000,
        Memory = 0x80000,
        Card = 0x100000,
        ExternalCard = 0x200000,
        Rename = 0x400000,
        RestoreMode = 0x800000,
        Rootable = 0x1000000,
        Statistics = 0x4000000,
        StorageInfos = 0x8000000,
        /// <summary>
        /// ClearPrivacy is bit 25; adding a capability must take the next unused bit.
        /// </summary>
        ClearPrivacy = 0x2000000,
        Application = AppManagable,
        FileExplorer = FileManagable,
        Picture = Photo,
        BackupRestore = 0x4000000,
        Chat = 0x8000000,
        DataTransferInOut = 0x10000000,
        DeviceInfo = 0x20000000,
        FtpManager = 0x40000000,
        Settings = 0x80000000,
        UserInfo = 0x100000000,
        Wipe = 0x200000000
    }
}
