/*
 * Declares the device-layer contracts for SMS, sound, wallpaper, storage, video, wipe and iTunes
 * or iCloud backup features, along with the enums, delegates and native-interop structs they
 * exchange. The interfaces only fix shapes. List interfaces pair non-generic collection access
 * with the sync contracts they inherit. Long-running operations return an IAsyncTask or AsyncTask
 * and report through a SyncCompletedHandler. Many enums give several names to one number, and a
 * member without an initializer takes the previous member's value plus one, so the alias placed
 * just before it decides its number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
namespace ZALRELIN.Device
{
	/// <summary>
	/// Joins ICollection with the list, read and write sync contracts. The indexer is read-only, so
	/// within this interface items enter only through Add and leave through Remove, RemoveAt or
	/// Clear.
	/// </summary>
	public interface ISmsItemList : System.Collections.ICollection, IMobileListSync, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		ISmsItem Add(SmsType SmsType, string numbers, string body);
		ISmsItem Find(int id);
		void Clear();
		bool Remove(ISmsItem value);
		void RemoveAt(int index);
		ISmsItem this[int index]
		{
			get;
		}
	}
	/// <summary>
	/// Exposes the same messages in two shapes: grouped by conversation through Threads and flat
	/// through AllSms. It also inherits IMobilePrepareSaveSync.
	/// </summary>
	public interface ISmsManager : IMobilePrepareSaveSync
	{
		ISmsThreadList Threads
		{
			get;
		}
		ISmsItemList AllSms
		{
			get;
		}
		/// <summary>
		/// Gives back both a message item and, through the out parameter, the task that tracks the
		/// send. The completed handler receives the outcome.
		/// </summary>
		ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task);
		/// <summary>
		/// Callers test SmsCapacitabilities bits here before using optional features. A test
		/// against SupportRead carries no information because that member is zero.
		/// </summary>
		SmsCapacitabilities Capacitabilities
		{
			get;
		}
		int SMSCount
		{
			get;
		}
		event SmsNotificationEventHandler SmsNotification;
	}
	public interface ISmsThread : IDataItem, IIntIdKeyDataItem, IMobileItemSync
	{
		/// <summary>
		/// Returns a task for loading this thread's contents, taking a completion handler and a
		/// caller-supplied state object.
		/// </summary>
		IAsyncTask Load(SyncCompletedHandler completed, object userState);
		ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task);
		int MessageCount
		{
			get;
		}
		int UnReadCount
		{
			get;
		}
		bool AllRead
		{
			get;
		}
		string Snippet
		{
			get;
		}
		DateTime Time
		{
			get;
		}
		string[] Numbers
		{
			get;
		}
		string DisplayName
		{
			get;
		}
		SmsContactName[] Names
		{
			get;
		}
		ISmsItemList Items
		{
			get;
		}
	}
	/// <summary>
	/// Threads are keyed two ways, by integer id or by the array of participant numbers. The two
	/// Find overloads match the two Add overloads.
	/// </summary>
	public interface ISmsThreadList : System.Collections.ICollection, IMobileListSync, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		ISmsThread Add(int id);
		ISmsThread Add(int id, string[] numbers, DateTime lastTime);
		ISmsThread Find(int id);
		ISmsThread Find(string[] numbers);
		void Clear();
		bool Remove(ISmsThread value);
		void RemoveAt(int index);
		ISmsThread this[int index]
		{
			get;
		}
	}
	/// <summary>
	/// Every property has a setter, and the interface inherits the read and write sync contracts.
	/// No range is fixed here for the two integer volumes.
	/// </summary>
	public interface ISoundSetting : IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		int RingerVolume
		{
			get;
			set;
		}
		int MediaVolume
		{
			get;
			set;
		}
		string CallRingtone
		{
			get;
			set;
		}
		string NotifyRingtone
		{
			get;
			set;
		}
		string AlarmRingtone
		{
			get;
			set;
		}
		bool Silent
		{
			get;
			set;
		}
		bool Vibrate
		{
			get;
			set;
		}
	}
	public interface IStatItem
	{
		int Count
		{
			get;
		}
		long Size
		{
			get;
		}
		bool IsDirtied
		{
			get;
		}
	}
	/// <summary>
	/// Total, Available and Used are 64-bit longs, so capacities above the int limit of 2^31-1
	/// bytes still fit.
	/// </summary>
	public interface IStorageSpaceInfo
	{
		long Total
		{
			get;
		}
		long Available
		{
			get;
		}
		long Used
		{
			get;
		}
		StoreMedium StoreMedium
		{
			get;
		}
		string RootPath
		{
			get;
		}
		StorageMountState MountState
		{
			get;
		}
		bool CanWrite
		{
			get;
		}
	}
	/// <summary>
	/// MountedChanged is a plain EventHandler whose arguments carry no storage details, so a
	/// listener has to re-read Memory, Card and ExternalCard to see what changed.
	/// </summary>
	public interface IStorageSpaceInfos : IMobileReadSync
	{
		IStorageSpaceInfo Memory
		{
			get;
		}
		IStorageSpaceInfo Card
		{
			get;
		}
		IStorageSpaceInfo ExternalCard
		{
			get;
		}
		event EventHandler MountedChanged;
	}
	public interface IStringIdKeyDataItem
	{
		string Id
		{
			get;
		}
	}
	public interface ISyncTaskEvents
	{
		event ProgressChangedEventHandler ProgressChanged;
		event SyncCompletedHandler Completed;
	}
	/// <summary>
	/// OnProgress takes a percent and ProgressPercentage reads one back. The interface itself does
	/// not enforce a 0 to 100 range.
	/// </summary>
	public interface ITaskProgresser
	{
		void OnProgress(int percent);
		int ProgressPercentage
		{
			get;
		}
	}
	public interface ITitledObject
	{
		string Title
		{
			get;
		}
	}
    /// <summary>
    /// Inherits the media-folder, keyed-item and item-sync contracts and narrows Items to
    /// IVideoList.
    /// </summary>
    public interface IVideoFolder : IMediaFolder, IBaseFolder, IObjectIdKeyDataItem, IDataItem, IMobileItemSync
	{
		IVideoList Items
		{
			get;
		}
	}
    /// <summary>
    /// Unlike the SMS lists, this list inherits no sync contract. Folders are looked up by path,
    /// and CameraFolder gives direct access to the camera folder.
    /// </summary>
    public interface IVideoFolderList : ICollection, IEnumerable
    {
        IVideoFolder Add(string path, MediaFolderCategory category);
        IVideoFolder Find(string path);
        IVideoFolder CameraFolder
        {
            get;
        }
        void Clear();
        bool Remove(IVideoFolder value);
        void RemoveAt(int index);
        IVideoFolder this[int index] { get; }
    }
    public interface IVideoList : ICollection, IEnumerable
    {
        /// <summary>
        /// The overload taking a MediaCategoryType lets the caller pick a category such as Movie or
        /// HomeVideos. This one leaves the category to the implementation.
        /// </summary>
        IVideo Add(string destFileName);
        IVideo Add(string destFileName, MediaCategoryType category);
        void Clear();
        bool Remove(IVideo value);
        void RemoveAt(int index);
        IVideo this[int index] { get; }
    }
    /// <summary>
    /// Combines list, read, write and prepare-save sync with the media capability contract, and
    /// exposes videos through their folders.
    /// </summary>
    public interface IVideoManager : IMobileListSync, IMobilePrepareSaveSync, IMediaCapacitability, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		IVideoFolderList Folders
		{
			get;
		}
		int VideoCount
		{
			get;
		}
	}
	public interface IVisualMedia : IMedia, IFileMedia, IBaseMedia, IDataItem, IMobileItemSync
	{
		Size Resolution
		{
			get;
		}
	}
	public interface IWallpaperSetting : IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		string Wallpaper
		{
			get;
			set;
		}
	}
	/// <summary>
	/// FullWipe takes a WipeCategory and PartWipe a WipeSomeCategory. Both return the task for the
	/// run and take a completion callback, a step-change handler and a state object.
	/// </summary>
	public interface IWipeManager
	{
		IAsyncTask FullWipe(WipeLevel level, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state);
		IAsyncTask PartWipe(WipeLevel level, WipeSomeCategory somecategory, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state);
        bool DeEncryBackup(string backupPassword);
	}
	/// <summary>
	/// PackageSize is an unsigned 64-bit value, so it can never be negative.
	/// </summary>
	public interface IiCloudBackupFileInfo : IBackupFileInfo
	{
		iCloudBackupDownloadState DownloadState
		{
			get;
		}
		string DeviceName
		{
			get;
		}
		string DeviceType
		{
			get;
		}
		ulong PackageSize
		{
			get;
		}
		string OsVersion
		{
			get;
		}
		void DeleteSrcFolder();
	}
	/// <summary>
	/// ProgressChanged uses the standard ProgressChangedEventHandler, whose arguments carry
	/// ProgressPercentage and UserState.
	/// </summary>
	public interface IiCloudSyncTask
	{
		void Cancel();
		void Pause();
		void Resume();
		event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;
	}
	public interface IiOSManagers
	{
		IiTunes ITunesManager
		{
			get;
		}
	}
	/// <summary>
	/// Mixes AsyncTask operations, which take a completion handler and user state, with blocking
	/// calls that return bool or int. The two Backup overloads differ in exactly that way.
	/// </summary>
	public interface IiTunes
	{
		string BackupFolder
		{
			get;
			set;
		}
        AsyncTask Backup(SyncCompletedHandler completed, object userState);
        AsyncTask BackupAndCopyFiles(SyncCompletedHandler completed, object userState, bool isDeleteFiles);
        int IsEncryBeforeBackup();
        bool IsEncryAfterBackup(string backupFolder);
        bool Backup(string backupFolder);
        bool SmsBackup(string folder);
        bool ChangePassword(string oldPassword, string newPassword);
		int ClearPassword(string password);
		bool AddPassword(string password);
		bool IsOpenFindMyiPhone(string backupFolder, string password);
		bool Restore(string backupFolder, string Password);
		void DeleteAllBackupFiles();
	}
	/// <summary>
	/// Bit flags for a media item's state and permissions, with many names sharing one bit.
	/// Writeable, Write, ReadWrite and ALLOWWRITE all equal CanModify (4), so ReadWrite does not
	/// include the read bit ALLOWREAD (512). Protected is SystemFile (0x100000) and Deleted is
	/// IsDeleteting (32). Combine with | and test with &amp;. ToString on a shared value shows only
	/// one of its names.
	/// </summary>
	[Flags]
	public enum MediaAttributes
	{
		Protected = SystemFile,
		None = 0,
		CanRemove = 1,
		CanRename = 2,
		CanModify = 4,
		Writeable = CanModify,
		Write = CanModify,
		ReadWrite = CanModify,
		CanAdd = 128,
		NewAdded = 8,
		Added = NewAdded,
		New = NewAdded,
		IsUploading = 16,
		IsDeleteting = 32,
		Deleted = IsDeleteting,
		ALLOWDELETE = CanRemove,
		Delete = CanRemove,
		Removable = CanRemove,
		Rename = CanRename,
		CanRenamed = CanRename,
		ALLOWWRITE = CanModify,
		ALLOWINSERT = CanAdd,
		Extendible = CanAdd,
		NEWADDED = NewAdded,
		NewCreated = NewAdded,
		Uploading = IsUploading,
		Overwrite = 256,
		ALLOWREAD = 512,
		Authorization = 2048,
		Authorized = 4096,
		Drag = 8192,
		HasArt = 16384,
		HideFileSystemFolder = 32768,
		HideInOnlineStore = 65536,
		HideInPC = 131072,
		SmartAlbum = 262144,
		ReadOnly = 1024,
		Visible = 0x80000,
		SystemFile = 0x100000,
		IncludeMtp = 0x200000,
		IsMovingPlace = 64,
		Modified = 0x400000,
		ConstAttributes = 0x800000,
		PersistAttrs = 0x1000000,
		Virtual = 0x2000000,
		Hidden = 0x4000000,
		Readable = ALLOWREAD,
		NameEdited = 0x10000000,
		Filter = 0x20000000,
		Population = 0x8000000,
	}
	/// <summary>
	/// Several differently named pairs share one bit: FullPath and Audio (0x4000000),
	/// MediaExtension and SaveObject (0x8000000), CameraSubFolder and FolderName (0x10000000),
	/// SyncFromFile and Duration (0x20000000), and SdProperty and CanSetThumbnail (0x40000000).
	/// CanGet equals CanRead (64) and CanPut equals CanWrite (128). A test for one member of a pair
	/// is true whenever the other is set, so setting Duration also reports SyncFromFile.
	/// </summary>
	[Flags]
	public enum MediaCapacitability
	{
		FullPath = 0x4000000,
		MediaExtension = 0x8000000,
		CameraSubFolder = 0x10000000,
		SyncFromFile = 0x20000000,
		SdProperty = 0x40000000,
		Audio = 0x4000000,
		Location = 1,
		GPS = Location,
		Stream = 2,
		RandomAccess = 4,
		DenyNotSupported = 8,
		FavoriteFolder = 16,
		CanRead = 64,
		ToPC = CanRead,
		CanWrite = 128,
		Save = CanWrite,
		Write = CanWrite,
		CanNewFile = 512,
		AddFromPC = CanNewFile,
		Add = CanNewFile,
		CanGet = 64,
		CanPut = 128,
		CanClear = 256,
		Asyncable = 1024,
		Batchable = 2048,
		DeleteFromDevice = 4096,
		LoadList = 8192,
		LoadThumbnail = 16384,
		ModifyName = 32768,
		Playback = 65536,
		QualitativeAspectRatio = 131072,
		Record = 262144,
		SyncFiles = 524288,
		Updatable = 1048576,
		Delete = 0x200000,
		Rename = 0x400000,
		CanReorder = 0x800000,
		Organized = 0x1000000,
		Avaliable = 0x2000000,
		CameraReadOnly = 32,
		SaveObject = 0x8000000,
		FolderName = 0x10000000,
		ThumbNail = LoadThumbnail,
		Duration = 0x20000000,
		Read = CanRead,
		ReadDevice = CanRead,
		WriteDevice = CanWrite,
		Thumbnail = LoadThumbnail,
		Play = Playback,
		Export = CanGet,
		Preview = LoadThumbnail,
		/// <summary>
		/// Reading and writing the iTunes library both map to SyncFiles (524288), so a value cannot
		/// distinguish the two.
		/// </summary>
		ReadiTunesLib = SyncFiles,
		WriteiTunesLib = SyncFiles,
		CanSetThumbnail = 0x40000000,
	}
	/// <summary>
	/// Photo and CameraPhoto are both 4. Media and All are the same mask:
	/// 1|2|64|128|256|512|1024|2048 = 4035. That mask leaves out Photo, CameraVideo, Tones,
	/// VoiceMemos, Book, Data, Keybag and Screenshots, so (category &amp; All) is zero for a plain
	/// photo.
	/// </summary>
	[Flags]
	public enum MediaCategoryType
	{
		Visual = CameraVideo,
		Normal = Photo,
		Unknown = 0,
		Music = 1,
		Realtime = Music,
		Movie = 2,
		Movies = Movie,
		Video = Movie,
		Photo = 4,
		CameraPhoto = 4,
		CameraVideo = 8,
		Tones = 16,
		VoiceMemos = 32,
		Podcast = 64,
		iTunesU = 128,
		MusicVideo = 256,
		TVShow = 512,
		AudioBook = 1024,
		HomeVideos = 2048,
		Book = 4096,
		Data = 8192,
		Keybag = 16384,
		Media = Music | Movie | Podcast | iTunesU | MusicVideo | TVShow | AudioBook | HomeVideos,
		All = Music | Movie | Podcast | iTunesU | MusicVideo | TVShow | AudioBook | HomeVideos,
		Camera = CameraVideo,
		PhotoCaptureVideo = CameraVideo,
		Screenshots = 32768,
	}
	/// <summary>
	/// Unnumbered members count on from the member just before them. Download follows PhoneCamera
	/// (2) and is 3, and Virtual is 4. MyStream follows Album (4) and is 5, and SharedStream is 6.
	/// RootFolder 7, ScreenshotsFolder 8, Hidden 11 and Video 12 are explicit. Moving an alias
	/// above an unnumbered member renumbers that member.
	/// </summary>
	public enum MediaFolderCategory
	{
		None,
		Library,
		System = Library,
		Camera,
		PhoneCamera = Camera,
		Download,
		Virtual,
		Playlist = Virtual,
		User = Virtual,
		Album = User,
		MyStream,
		SharedStream,
		MyCamera = Camera,
		MyPhotos = Library,
		Ordinary = None,
		CameraRoll = Camera,
		CameraSync = Camera,
		Hidden = 11,
		Video = 12,
		PhotoStream = MyStream,
		Pictures = Camera,
		RootFolder = 7,
		Favorite = Virtual,
		Photo = Library,
		Custom = User,
		Normal = None,
		Nas = SharedStream,
		ScreenshotsFolder = 8,
	}
	/// <summary>
	/// Not marked Flags, although its base values are powers of two. Media is Audio|Video = 3, and
	/// Photo, JPEG, JpgMedia and the other picture names all equal Image (4).
	/// </summary>
	public enum MediaType
	{
		VCard = vCard,
		Unknown = 0,
		File = Unknown,
		None = Unknown,
		Audio = 1,
		Video = 2,
		Image = 4,
		Picture = Image,
		Photo = Image,
		JPEG = Image,
		App = 8,
		Application = App,
		Text = 16,
		Book = 32,
		Playlist = 64,
		Archive = 128,
		Media = Audio | Video,
		vCard = 256,
		Vcard = vCard,
		TextFile = 512,
		Music = Audio,
		audio = Audio,
		video = Video,
		image = Image,
		Photos = Image,
		JpgMedia = Image,
		none = Unknown,
		SmilDocument = 1024
	}
	/// <summary>
	/// Numbered 0 to 7 in declaration order, with None as the zero default. Inserting a member
	/// shifts every later code.
	/// </summary>
	public enum MobileFileErrorCode
	{
		None,
		UnknownError,
		NotEnoughSpace,
		FileTooLarge,
		FileNotFound,
		FileCreate,
		AccessDenied,
		TooManyOpenFiles
	}
	/// <summary>
	/// All is 63, the OR of Android through MTK (1 to 32). Backup (64), also named Host, lies
	/// outside it, so (id &amp; All) drops that bit. Mac, AllVersion and AllDevice all equal All.
	/// </summary>
	[Flags]
	public enum MobilePlatformID
	{
		Other = Unknown,
		Mac = All,
		Apple = iOS,
		IOS = iOS,
		iPhoneOS = iOS,
		iPhoneiPod = iOS,
		kMobilePlatformID_iOS = iOS,
		WP = Windows,
		WinPhone = Windows,
		All = 63,
		AllVersion = All,
		AllDevice = All,
		Unknown = 0,
		Android = 1,
		iOS = 2,
		Symbian = 4,
		Windows = 8,
		BlackBerry = 16,
		MTK = 32,
		Host = Backup,
		Backup = 64,
		Blackberry = BlackBerry
	}
	/// <summary>
	/// Most aliases fall on Batch (1) and Smart (2). Replace, LocalMode, List, Copy and Auto are
	/// Batch, while Merge, RemoteMode, Incremental, TwoWay and Add are Smart. All is Batch|Smart =
	/// 3, and ReadWrite is Load|Save = Read|Write = 32|64 = 96.
	/// </summary>
	[Flags]
	public enum MobileSyncMethods
	{
		AsyncWrite = Write,
		save_one_after_stored = Smart,
		multiple_save = Batch,
		Tansaction = Transaction,
		Simple = Batch,
		BothSync = All,
		ReadonlySync = Batch,
		Local = LocalMode,
		Primary = 0x80000,
		Modify = 0x20000,
		Delete = 0x40000,
		Item = Smart,
		List = Batch,
		LocalMode = Batch,
		RemoteMode = Smart,
		Add = Smart,
		BackupProvider = 0x10000,
		None = 0,
		All = Smart | Batch,
		Batch = 1,
		Replace = Batch,
		Smart = 2,
		Merge = Smart,
		Auto = Batch,
		Transaction = 4,
		Incremental = Smart,
		GetAll = 8,
		PutAll = 16,
		Read = 32,
		Write = 64,
		Page = 256,
		Data = 512,
		Full = 1024,
		Asynchronous = 2048,
		Synchronous = 4096,
		PassiveReadWrite = Smart,
		Statistics = 16384,
		Async = Asynchronous,
		CompareOnly = 32768,
		DeviceDB = 0x100000,
		WebDAV = 0x200000,
		HelperSideDefault = 128,
		Load = Read,
		Save = Write,
		SaveObject = 0x400000,
		Copy = Batch,
		TwoWay = Smart,
		Refresh = Read,
		FullSync = Full,
		Clear = 0x800000,
		IncludeUserFolder = 0x1000000,
		CustomFolder = 0x2000000,
		ReadWrite = Load | Save,
	}
	/// <summary>
	/// RecordSortable is 32768|Read = 32769, so HasFlag(RecordSortable) also needs the read bit.
	/// ReadOnly, Readable, Load, CanLoad and GetAll are all Read (1), and PutAll is Write (2).
	/// </summary>
	[Flags]
	public enum MobileSyncSupports
	{
		Contact = 2048,
		ContactAccount = 4096,
		None = 0,
		Read = 1,
		ReadOnly = Read,
		Readable = Read,
		Load = Read,
		CanLoad = Read,
		Write = 2,
		Writeable = Write,
		Save = Write,
		ReadWrite = Read | Write,
		GetAll = Read,
		PutAll = Write,
		PageRead = 4,
		Add = 8,
		Remove = 16,
		Modified = 32,
		New = 64,
		GetInfo = 128,
		MultiFolder = 256,
		Sound = 512,
		Video = 1024,
		ModifiedTime = 8192,
		DeviceCanonicalId = 16384,
		Mobile = 65536,
		UserLibrary = 131072,
		RecordSortable = 32768 | Read,
	}
	/// <summary>
	/// Holds device problem codes with the CM_PROB_ prefix used by the Windows configuration
	/// manager, plus one fixed GUID. The codes are compile-time constants. The GUID is a static
	/// readonly field, parsed once when the class is first used.
	/// </summary>
	internal static class NativeMethods
	{
		public const int CM_PROB_NOT_CONFIGURED = 1;
		public const int CM_PROB_NEED_RESTART = 14;
		public const int CM_PROB_REINSTALL = 18;
		public const int CM_PROB_WILL_BE_REMOVED = 21;
		public const int CM_PROB_DISABLED = 22;
		public const int CM_PROB_DEVICE_NOT_THERE = 24;
		public const int CM_PROB_FAILED_INSTALL = 28;
		public const int CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD = 38;
		public const int CM_PROB_DRIVER_FAILED_LOAD = 39;
		public const int CM_PROB_HELD_FOR_EJECT = 47;
		public const int CM_PROB_FAILED_START = 10;
		public const int CM_PROB_WAITING_ON_DEPENDENCY = 51;
		public const int CM_PROB_UNSIGNED_DRIVER = 52;
		public static readonly Guid AndroidWinUSBClassId = new Guid("3F966BD9-FA04-4EC5-991C-D326973B5128");
	}
	/// <summary>
	/// Values are angles in degrees, so casting to int gives the angle directly: Left 90, Down 180,
	/// Right 270.
	/// </summary>
	public enum PhotoOrientation
	{
		Up = 0,
		Left = 90,
		Right = 270,
		Down = 180
	}
	public enum PhotoType
	{
		Camera,
		AllPhotos
	}
	/// <summary>
	/// Normal, Customer and Order all equal 0. Smart takes Customer's value plus one, so it is 1.
	/// </summary>
	public enum PlaylistKind
	{
		Normal,
		Customer = 0,
		Smart,
		Order = Normal
	}
	/// <summary>
	/// kPrivatedRooted is 0 and kNotPrivatedRooted is 1, so a zero-initialized value reads as
	/// rooted.
	/// </summary>
	public enum PrivatedRootStatus
	{
		kPrivatedRooted,
		kNotPrivatedRooted
	}
	/// <summary>
	/// Preset is 1, with Default, System, Static and Predefined as aliases. User follows System and
	/// is 2, and All is 3.
	/// </summary>
	public enum PropertyLabelKind
	{
		None,
		Preset,
		Default = Preset,
		System = Preset,
		User,
		All,
		Static = Preset,
		AllowEdit = User,
		Predefined = Preset,
	}
	/// <summary>
	/// All is 4095 (0xFFF), the bits 1 through 2048. It covers Custom through NickName, including
	/// Relation (16), but not Note (4096), InternetCall (8192) or Groups (16384).
	/// </summary>
	[Flags]
	public enum PropertyLabelType
	{
		Phone = Number,
		IM = Im,
		Sip = SipAddress,
		Date = Dates,
		Website = WebSites,
		None = 0,
		Custom = 1,
		Number = 2,
		MultiRecord = Number,
		Email = 4,
		Im = 8,
		Messaging = Im,
		Address = 32,
		Organization = 64,
		Title = Organization,
		SipAddress = 128,
		WebSites = 256,
		Url = WebSites,
		IMProviders = 512,
		Dates = 1024,
		Calendar = Dates,
		NickName = 2048,
		Note = 4096,
		InternetCall = 8192,
		Groups = 16384,
		All = 4095,
		ALL = All,
		PhoneNumber = Number,
		SpecialDate = Dates,
		Event = Dates,
		Relation = 16
	}
	/// <summary>
	/// kPublicRootedWithAllowed 0, kPublicRootedWithDenied 1, kNotPublicRooted 2, by position.
	/// </summary>
	public enum PublicRootStatus
	{
		kPublicRootedWithAllowed,
		kPublicRootedWithDenied,
		kNotPublicRooted
	}
	/// <summary>
	/// Only three numbers exist. Add is 1, Change is 2 (following Back, which is 1) and Clear is 3
	/// (following Modify, which is 2). Every other name is an alias of these. No member is 0, so
	/// default(PurposeOfPrepareSave) names no member.
	/// </summary>
	public enum PurposeOfPrepareSave
	{
		Save = Add,
		open = Add,
		WillAppend = Add,
		AppendUsingExchange = Add,
		PreAppendUsingExchange = Add,
		PrepareSaveForAppending = Add,
		SyncUsingExchange = Clear,
		PrepareSaveForReplacing = Clear,
		WillReplace = Clear,
		DeleteAll = Clear,
		ForReset = Clear,
		clean = Clear,
		Add = 1,
		OnlyNewMode = Add,
		EnsureLoaded = Add,
		SaveAsNewData = Add,
		Back = Add,
		Change,
		OnlyModifyMode = Change,
		SaveOptional = Change,
		UpdateExisted = Change,
		Restore = Change,
		Modify = Change,
		Clear,
		AllClearAndNewMode = Clear,
		ResetIfSavingNow = Clear,
		RewriteAll = Clear,
		SyncReplaceAll = Clear,
		Delete = Clear,
		SaveChanges = Add,
		SaveNowVisible = Add,
		SyncChanges = Add,
		DeletingItems = Add,
		Normal = Add,
		Load = Change,
		LoadAll = Change,
		AddNewChanges = Change,
		ModifyingItems = Change,
		MatchItem = Change,
		Sync = Change,
		ClearAll = Clear,
		SaveAll = Clear,
		SyncAll = Clear,
		OverwriteAllChanges = Clear,
		ReplacingAll = Clear,
		Replace = Clear,
		MakeVerion = Clear
	}
	/// <summary>
	/// Numbered by position from SE_NONE 0 to SE_Music 15, so reordering changes the stored
	/// numbers.
	/// </summary>
	public enum RecoverDataType
	{
		SE_NONE,
		SE_Contact,
		SE_Message,
		SE_CallHistory,
		SE_CalendarReminder,
		SE_Notes,
		SE_SafariBookmark,
		SE_VoiceEmail,
		SE_WhatsappMessage,
		SE_VoiceMemo,
		SE_PhotoStream,
		SE_CameraRoll,
		SE_MsgAttachment,
		SE_WhatsappAttachment,
		SE_Photos,
		SE_Music
	}
	/// <summary>
	/// Laid out for native interop. As a C# struct it is sequential by default, and with no CharSet
	/// given its strings marshal as ANSI. Each ByValTStr field is an inline buffer whose SizeConst
	/// includes the terminator, so model holds at most 49 characters. Field order and sizes must
	/// match the native struct exactly. rootMethods is an inline block of 100 RootMethodDetail
	/// entries.
	/// </summary>
	public struct RootDeviceDetail
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string manufacturer;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string model;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		public string androidVersion;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
		public string buildID;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string productName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		public string platform;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string bandVersion;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string linuxRelease;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
		public RootMethodDetail[] rootMethods;
	}
	/// <summary>
	/// Cdecl callback passed to native code. The managed delegate must stay referenced for as long
	/// as native code may call it, otherwise garbage collection can reclaim it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int RootEventCallback(int eventType, IntPtr data);
	/// <summary>
	/// RootName is a 10-character inline buffer (9 characters plus terminator), and Result is a
	/// 32-bit int.
	/// </summary>
	public struct RootMethodDetail
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
		public string RootName;

		public int Result;
	}
	[Flags]
	public enum RootStatus
	{
		NotRoot = 0,
		AdbRoot = 1,
		PublicRoot = 2,
		PrivateRoot = 4
	}
	/// <summary>
	/// kIsAdbRoot and kIsPublicRoot take 1 and 2 by position, and kIsPrivateRoot is set to 4. These
	/// are the same numbers as RootStatus, so a cast converts between the two. Because this enum
	/// lacks Flags, combined values print as plain numbers.
	/// </summary>
	public enum RootStatusFlags
	{
		kNotRoot,
		kIsAdbRoot,
		kIsPublicRoot,
		kIsPrivateRoot = 4
	}
	/// <summary>
	/// SupportRead is None (0), so Enum.HasFlag(SupportRead) is true for every value and (caps
	/// &amp; SupportRead) is always zero. Send equals SendMsg (32), Thread equals Folders (2) and
	/// Delete equals Remove (1024).
	/// </summary>
	[Flags]
	public enum SmsCapacitabilities
	{
		SupportRead = None,
		Send = SendMsg,
		Sync = 256,
		Add = 512,
		Remove = 1024,
		Clear = 2048,
		SmsChanged = 4096,
		None = 0,
		Thread = Folders,
		Folders = 2,
		MMS = 8,
		MultiRecipients = 16,
		SendMsg = 32,
		Asyncable = 1,
		Batchable = 4,
		Updatable = 64,
		Transactionable = 128,
		Open = 8192,
		Delete = Remove,
	}
	public enum SmsChatType
	{
		Chat,
		GroupChat = 1
	}
	/// <summary>
	/// A mutable value type. The default instance has null Number and ContactName and a ContactId
	/// of 0.
	/// </summary>
	public struct SmsContactName
	{
		public string Number;
		public int ContactId;
		public string ContactName;
	}
	/// <summary>
	/// Inbox, Incoming and Srv2MT are all 0, and Outbox is 1.
	/// </summary>
	public enum SmsDirection
	{
		Inbox,
		Outbox = 1,
		Incoming = Inbox,
		Srv2MT = Inbox
	}
	public delegate void SmsNotificationEventHandler(object sender, SmsNotificationEventArgs e);
    /// <summary>
    /// Unnumbered members count on from the alias just before them. InBox follows Before (0) and is
    /// 1, Sent is 2, Draft 3, Pending 4 and Fail 5. Sending follows Failed (5) and is 6.
    /// </summary>
    public enum SmsSendState
    {
        None,
        Before = None,
        InBox,
        Received = InBox,
        Sent,
        Success = Sent,
        Draft,
        Pending,
        Fail,
        NotSend = Fail,
        Inbox = InBox,
        Failed = Fail,
        Sending,
        InSending = Sending,
        Queued = Pending,
        Finish = Sent,
        PendingSend = Pending,
        SendFailed = Fail,
    }
    /// <summary>
    /// 表示sms的类型
    /// SMS —— 短信服务
    /// MMS —— 彩信
    /// </summary>
    public enum SmsType
	{
		/// <summary>
		/// 短信服务
		/// </summary>
		SMS,
		/// <summary>
		/// Numbering is not sequential. SMS is 0, MMS is 1 (following Text, which is 0), then
		/// iMessage 2, MmsPush 3, Received 4, Miscellaneous 5 and Unknown -1. A zero-initialized
		/// SmsType therefore reads as SMS, not Unknown.
		/// </summary>
		Text = SMS,
        /// <summary>
        /// 彩信
        /// </summary>
		MMS,
		Attach = MMS,
        Received = 4,
        Miscellaneous = 5,
        /// <summary>
        /// iMessage
        /// </summary>
        iMessage = 2,
        Sms = SMS,
        Mms = MMS,
        IMessage = iMessage,
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = -1,
		MmsPush = 3
	}
	/// <summary>
	/// Here Mounted is 0, while in StorageMountState None is 0 and Mounted is 2. A cast between the
	/// two maps Mounted here to None there.
	/// </summary>
	public enum StorageCardState
	{
		Mounted,
		Unmounted,
		Shared,
		Removed
	}
	public enum StorageMountState
	{
		None = 0,
		Unmounted,
		Mounted,
		Shared,
		Unmount = Unmounted
	}
	/// <summary>
	/// Unknown is 0. Memory is 1, shared by Phone, Internal, Mobile, Device and DeviceStore. SDCard
	/// is 2 (following Phone), BuiltinCard is 3 (following ExternalCard) and File is 4. Storage and
	/// DeviceStore refer to members declared later, which C# allows.
	/// </summary>
	public enum StoreMedium
	{
		Storage = Memory,
		Unknown = 0,
		Memory,
		Phone = Memory,
		SDCard,
		RemovableMass = SDCard,
		ExternalCard = SDCard,
		BuiltinCard,
		Card = BuiltinCard,
		Null = Unknown,
		Internal = Memory,
		ExtSDCard = SDCard,
		ExternalMemory = SDCard,
		DeviceStore = Device,
		Mobile = Memory,
		File = 4,
		Device = Memory
	}
	public delegate void SyncCompletedHandler(object sender, SyncCompletedEventArgs e);
	/// <summary>
	/// None 0, Add 1, Delete 2, Change 3. AsyncSaveRecord equals Delete.
	/// </summary>
	public enum SyncItemAction
	{
		None = 0,
		Unknown = None,
		Add,
		New = Add,
		Delete,
		Change,
		Modify = Change,
		Added = Add,
		Modified = Change,
		Remove = Delete,
		Removed = Delete,
		AsyncSaveRecord = Delete
	}
	public delegate void SyncItemCompletedHandler(object sender, SyncItemCompletedEventArgs e);
	public delegate void SyncPageReadHandler(object sender, SyncPageReadEventArgs e);
	/// <summary>
	/// Unknown 0, Success 1, Failure 2 (following Succeeded), Timeout 3, Cancelled 4, then the
	/// explicit SourceNotExists 5 and TargetNotExists 6. The first five match TaskCompletedStatus
	/// number for number.
	/// </summary>
	public enum SyncResult
	{
		Canceled = Cancelled,
		UserAbort = Cancelled,
		Successed = Success,
		Completed = Success,
		Done = Success,
		Cancel = Cancelled,
		Error = Failure,
		Fail = Failure,
		SourceNotExists = 5,
		TargetNotExists = 6,
		Unknown = 0,
		Success,
		Succeed = Success,
		Succeeded = Success,
		Failure,
		Failed = Failure,
		Timeout,
		Cancelled,
		OK = Success,
		Ok = Success,
		SucceedCompleted = Success,
		Successful = Success,
		Sucess = Success,
		completed = Success,
		error = Failure,
		UnkownError = Unknown,
		cancelled = Cancelled,
		timeout = Timeout
	}
	/// <summary>
	/// Only five numbers exist: None 0, Loading 1, Loaded 2, Saving 3 (following Clean) and Error
	/// 4. Cancelled, Aborted and LoadCanceled all equal Error, so a state value alone cannot
	/// separate a cancel from a failure.
	/// </summary>
	public enum SyncState
	{
		None,
		NotSyncedYet = None,
		NotLoad = None,
		Loading,
		Loaded,
		HasSyncedWithDevice = Loaded,
		Completed = Loaded,
		Clean = Loaded,
		Saving,
		Error,
		Unloaded = Error,
		Default = None,
		NotInited = None,
		NotLoaded = None,
		NotSync = None,
		Unsync = None,
		Unknown = None,
		Ready = None,
		Inited = Loading,
		InSync = Loading,
		Running = Loading,
		Sync = Loaded,
		Syncing = Loading,
		Pending = Loading,
		Complete = Loaded,
		Done = Loaded,
		Finish = Loaded,
		Succeed = Loaded,
		Successful = Loaded,
		SyncCompleted = Loaded,
		Synced = Loaded,
		Synchronized = Loaded,
		InSave = Saving,
		SaveSyncing = Saving,
		Saveing = Saving,
		Fail = Error,
		Failed = Error,
		LoadFailed = Error,
		NetError = Error,
		SyncExceptionError = Error,
		SyncFailed = Error,
		SyncFailure = Error,
		LoadComplete = Loaded,
		Success = Loaded,
		Cancelled = Error,
		Aborted = Error,
		Connected = Loaded,
		Failure = Error,
		Nosync = None,
		NotSynced = None,
		Synchronizing = Loading,
		Unsynchronized = Error,
		LoadCanceled = Error,
	}
	/// <summary>
	/// Timeout follows the obsolete alias Failed (2), so it is 3, and Cancelled is 4. Using Failed
	/// compiles with an obsolete warning.
	/// </summary>
	public enum TaskCompletedStatus
	{
		Unknown,
		Success,
		Failure,
        [System.Obsolete]
		Failed = Failure,
		Timeout,
		Cancelled
	}
	public enum TaskStep
	{
		Unknown
	}
	/// <summary>
	/// Exists is 1, and the rest count up to Reconnect at 5. No member is 0, so
	/// default(WaitReadyState) names no state. ReConnect and ReCheckUsbDebug refer forward to
	/// Reconnect and Online.
	/// </summary>
	public enum WaitReadyState
	{
		ReConnect = Reconnect,
		ReCheckUsbDebug = Online,
		Exists = 1,
		Online,
		Connected,
		Freeze,
		Reconnect,
		ADBDevice = Online,
		CommandChannel = Connected
	}
	/// <summary>
	/// Not marked Flags, though from Media (4) up the values are powers of two. The e-prefixed
	/// names are aliases: eWipePersonalInfo equals Message (256) and eWipeFreeSpace equals Sdcard
	/// (512). These numbers differ from WipeStep's, for example Photo is 8 here and 5 there.
	/// </summary>
	public enum WipeCategory
	{
		eWipeApp = App,
		eWipeMedia = Media,
		ewipePhoto = Photo,
		eWipeBattery = WipeData,
		eWipeFactoryReset = ResetFactory,
		eWipePersonalInfo = 256,
		eWipeFreeSpace = Sdcard,
		None = 0,
		BackupEncry,
		App,
		Media = 4,
		Photo = 8,
		Setting = 16,
		WipeData = 32,
		OpenFindMyiPhone = 64,
		ResetFactory = 128,
		FactoryRestore = ResetFactory,
		Message = 256,
		Sdcard = 512
	}
	/// <summary>
	/// High is 0 and therefore the default, Medium is 1 and Lower is 2. Privateinformation and
	/// TemporaryLevel alias the last two.
	/// </summary>
	public enum WipeLevel
	{
		Privateinformation = Medium,
		TemporaryLevel = Lower,
		High = 0,
		Medium,
		Lower
	}
	/// <summary>
	/// Values are powers of two from 1 to 16384 without Flags, so combined values print as numbers.
	/// </summary>
	public enum WipeSomeCategory
	{
		None = 0,
		BackupEncry,
		Contacts = 2,
		Messages = 4,
		CallHistory = 8,
		CalendarAndReminder = 16,
		Notes = 32,
		VoiceMemo = 64,
		SafariBookmark = 128,
		Photo = 256,
		App = 512,
		RestoreiDevice = 1024,
		WipeData = 2048,
		RebootEfficient = 4096,
		iTunesBackup = 8192,
		OpenFindMyiPhone = 16384
	}
	/// <summary>
	/// None 0, Backup 1 and OpenFindMyiPhone 2, then explicit numbers 3 through 21. The FullWipe
	/// and Common_Mobile names alias App, Media, Photo, WipeData and Messages, so FullWipeBattery
	/// is 17 and Common_Mobile_WipeSMS is 8.
	/// </summary>
	public enum WipeStep
	{
		None,
		Backup,
		OpenFindMyiPhone,
		Unknown = None,
		FullWipeApp = App,
		FullWipeMedia = Media,
		FullWipePhoto = Photo,
		FullWipeBattery = WipeData,
		App = 3,
		Media = 4,
		Photo = 5,
		Setting = 6,
		Contacts = 7,
		Messages = 8,
		CallHistory = 9,
		CalendarAndReminder = 10,
		Notes = 11,
		VoiceMemo = 12,
		SafariBookmark = 13,
		EraserPhoto = 14,
		EraseriTunesBackup = 15,
		Reboot = 16,
		WipeData = 17,
		BackupiDevice = 18,
		RestoreiDevice = 19,
		RebootEfficient = 20,
		Common_Mobile_WipeApp = App,
		Common_Mobile_WipeMusic = Media,
		Common_Mobile_WipePhoto = Photo,
		Common_Mobile_WipeSMS = Messages,
		Common_Mobile_WipeSdcard = 21
	}
	public delegate void WipeStepChangedEventHandler(object sender, WipeStepChangedEventArgs e);

    /// <summary>
    /// 用于表示iCloud的下载状态
    /// </summary>
    public enum iCloudBackupDownloadState
    {
        /// <summary>
        /// 未定义，无下载状态
        /// </summary>
        None,
        /// <summary>
        /// 全部下载
        /// </summary>
        All,
        /// <summary>
        /// 未全部下载，还有一部分在下载中
        /// </summary>
        Part
    }
}
