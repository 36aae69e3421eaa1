/*
 * Shared types used across the app: enums for backup kinds, pages, task steps, states and device
 * roles, delegate signatures for task and item events, and interfaces for restore callbacks, root
 * transfer tasks and XML serialization. It also binds two native crash-reporter entry points.
 * Every enum member has an explicit integer value, so its number does not depend on declaration
 * order.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;

namespace MobileTrans
{
    /// <summary>
    /// Each member carries a Description attribute string that reflection can read in place of the
    /// member name. Some strings match the member name, such as iCloud, and some differ, such as
    /// SyroMex.
    /// </summary>
    public enum BackupFileType
    {
        [Description("INF_TransBackup")]
        SyroMex = 0,
        [Description("INF_BlackBerryBackup")]
        BlackBerry = 1,
        [Description("INF_iTunesBackup")]
        iTunesBackup = 2,
        [Description("iTunesMusic")]
        iTunesMusic = 3,
        [Description("MobileGo")]
        MobileGo = 4,
        [Description("iCloud")]
        iCloud = 5,
    }

    /// <summary>
    /// Task progress events that use CancelableTaskProgressChangedEventArgs follow this signature.
    /// </summary>
    public delegate void CancelableTaskProgressChangedEventHandler(object sender, CancelableTaskProgressChangedEventArgs e);

    public static class CheckUp
    {
        [DllImport("@executable_path/PhoneTransfercheckuplib.dylib", EntryPoint = "runCrashReporter", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void runCrashReporter();

        /// <summary>
        /// This binding uses the same library and conventions as runCrashReporter and also takes no
        /// arguments and returns nothing.
        /// </summary>
        [DllImport("@executable_path/PhoneTransfercheckuplib.dylib", EntryPoint = "stopCrashReporter", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopCrashReporter();
    }

    public enum ConnectionPageType
    {
        Welcome = 0,
        Connecting = 1,
        Info = 2,
        Error = 3,
    }

    public enum ConversionTaskErrorReason
    {
        None = 0,
        ParamError = 1,
        ConverterError = 2,
        NoEnoughSpace = 3,
    }

    public enum ConversionTaskStep
    {
        None = 0,
        CheckParams = 1,
        InitConverter = 2,
        Conversion = 3,
        AddToItunes = 4,
    }

    public enum DetialStepStates
    {
        Normal = 0,
        Loading = 1,
        Start = 2,
        Converting = 3,
        Uploading = 4,
        Failed = 5,
        Cancelled = 6,
        Finish = 7,
    }

    public enum DeviceStates
    {
        NoConnect = 0,
        Connected = 1,
    }

    public enum DeviceTypes
    {
        Source = 0,
        Destination = 1,
    }

    /// <summary>
    /// Callbacks a RestoreControl sends to its owner, and each one passes the control itself. Most
    /// come in Will/Did pairs around a change, such as the playlist selection or the music state
    /// reset. The Did side of the selection pair also reports the new count and size.
    /// </summary>
    public interface IRestoreDelegate
    {
        void SelectedPlaylistItemWillChange(RestoreControl ctl);
        void SelectedPlaylistItemDidChange(RestoreControl ctl, int count, long size);
        void MusicStateWillReset(RestoreControl ctl);
        void MusicStateDidReset(RestoreControl ctl);
        void ShowBackupFileEncryptedAlert(RestoreControl ctl, BackupFileType type);
        void ShowiTunesOpenedAlert(RestoreControl ctl);
        void UpdateRestoreData(RestoreControl ctl, MonoMac.Foundation.NSArray restoreData);
        void ResetStatisticsInformation(RestoreControl ctl);
        void ReloadStatisticsInformation(RestoreControl ctl);
        void ReloadMusicStatisticsInformation(RestoreControl ctl, bool forceReload);
    }

    /// <summary>
    /// Contract for a top-level transfer task. Callers query its state and flags, can cancel it,
    /// and can ask whether the destination device has a given amount of free space before copying.
    /// Progress is reported per group ID and step number.
    /// </summary>
    public interface IRootTransferTask
    {
        string TransferCachePath { get; }
        bool CleanBeforeTransfer { get; }
        TransferWorkState CurrentState { get; }
        bool IsCompleted { get; }
        bool IsCanceled { get; }
        string TransferTipInfo { get; set; }
        MobileTrans.UI.Transface TransferUI { get; }
        bool IsDevicesOnline { get; }
        void Cancel();
        bool CheckDestDeviceFreeSpace(long needSpace);
        void UpdateProgress(int nGroupID, int step);
    }

    /// <summary>
    /// Lets a task read itself from or write itself to an XmlElement node, and each call returns a
    /// bool the caller can test.
    /// </summary>
    public interface ITaskSerializable
    {
        bool Load(XmlElement node);
        bool Save(XmlElement node);
    }

    public enum RecommendType
    {
        None = 0,
        Android = 1,
        iOS = 2,
    }

    public delegate void StateChangedHandler(object sender, ItemChangedEventArgs e);

    public enum StepStates
    {
        Normal = 0,
        Loading = 1,
        Loaded = 2,
        Start = 3,
        Synchron = 4,
        Finish = 5,
        Failed = 6,
    }

    public delegate void TaskCompletedEventHandler(object sender, TaskCompletedEventArgs e);

    public delegate void TaskEventHandler(object sender, TaskEventArgs e);

    public enum TaskExecuteMode
    {
        Asynchronous = 0,
        Synchronous = 1,
    }

    public enum TaskListChangeType
    {
        Add = 0,
        Remove = 1,
    }

    public delegate void TaskListEventHandler(object sender, TaskListEventArgs e);

    public enum TaskScheduleReason
    {
        TaskRequest = 0,
        TaskFinish = 1,
        TaskStateChange = 2,
        TaskStepChange = 3,
        SchedulePolicyChange = 4,
    }

    public enum TaskState
    {
        None = 0,
        Waiting = 1,
        Running = 2,
        Paused = 3,
        Stopped = 4,
        Finished = 5,
        Failed = 6,
        Cancelled = 7,
    }

    public delegate void TaskStateChangedEventHandler(object sender, TaskStateChangedEventArgs e);

    /// <summary>
    /// The generic task type must derive from TaskItem, while the step type has no constraint.
    /// </summary>
    public delegate void TaskStepChangedEventHandler<TaskType, TaskStepType>(object sender, TaskStepChangedEventArgs<TaskType, TaskStepType> e) where TaskType : TaskItem;

    /// <summary>
    /// IRootTransferTask.CurrentState reports this state.
    /// </summary>
    public enum TransferWorkState
    {
        None = 0,
        Working = 1,
        Completed = 2,
        Failed = 3,
        Canceled = 4,
    }

    public enum UpdateState
    {
        None = 0,
        Loading = 1,
        Loaded = 2,
    }

    public delegate void iTunesDBErrorHandler(object sender, iTunesDBErrorEventArgs e);
}
