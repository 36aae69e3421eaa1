/*
 * Declares Android install and uninstall result codes, install media, version steps and startup
 * outcomes as plain enums. Members compare and convert by numeric value only, so the listing order
 * has no effect, and an alias shares its target's number.
 */
namespace ZALRELIN.Device.Android
{
    using System;

    /// <summary>
    /// Default and Unknown share 0, so the two cannot be told apart once stored.
    /// </summary>
    public enum AndroidAppInstallErrorCode
    {
        /// <summary>
        /// Each Failed name here is an alias that takes its value from a member below. For example,
        /// FailedOlderSdk equals OlderSdk at 16, so a stored value cannot tell the two names apart
        /// and ToString may print either.
        /// </summary>
        FaildConflictingProvider = ConflictingProvider,
        FailedConflictingShareUserID = SharedUserIncompatible,
        FailedUpdateExistingSystemApp = ReplaceCouldntDelete,
        FailedContainerResource = ContainerError,
        FailedOlderSdk = OlderSdk,
        FailedAlreadyExists = AlreadyExists,
        FailedInvalidApk = InvalidApk,
        FailedInvalidUri = InvalidUri,
        FailedInsufficientStorage = InsufficientStorage,
        /// <summary>
        /// Values 31 to 36 have no second name. Every other member uses a value from 0 to 30.
        /// </summary>
        FailedVerificationFailure = 31,
        FailedPackageChanged = 32,
        FailedVerificationTimeout = 33,
        FailedVerificationRejected = 34,
        FailedPackageUpdated = 35,
        FailedPackageCorrupted = 36,
        AlreadyExists = 5,
        CanceledByUser = 4,
        Confirm = 1,
        ConflictingProvider = 17,
        ContainerError = 22,
        CpuAbiIncompatible = 20,
        Default = 0,
        DeviceNotExists = 3,
        DeviceOffline = 2,
        DuplicatePackage = 9,
        Dexopt = 15,
        FailedMissingFeature = 21,
        InconsistentCertificate = 26,
        InsufficientStorage = 8,
        InternalError = 25,
        InvalidApk = 6,
        InvalidInstallLocation = 23,
        InvalidUri = 7,
        ManifestMalformed = 27,
        MediaUnavailable = 24,
        MissingSharedLibrary = 13,
        NewerSdk = 18,
        NoCertificates = 29,
        NoSharedUser = 10,
        OlderSdk = 16,
        PermissionDenied = 30,
        ReplaceCouldntDelete = 14,
        SharedUserIncompatible = 12,
        TestOnly = 19,
        UnexpectedException = 28,
        Unknown = 0,
        UpdateIncompatible = 11
    }

    /// <summary>
    /// Unknown is -1, so it lies outside the 0 to 2 range of AppInstallLocation.
    /// </summary>
    public enum AndroidAppInstallMedia
    {
        Unknown = -1,
        Auto = 0,
        Memory = 1,
        SD = 2
    }

    public enum AndroidAppUninstallErrorCode
    {
        /// <summary>
        /// Confirm is 2 here but 1 in the install codes, so converting a code between the two enums
        /// by number changes its meaning. No member here uses 1.
        /// </summary>
        Confirm = 2,
        Default = 0,
        DeviceNotExists = 4,
        DeviceOffline = 3,
        RemountBlockFailed = 7,
        SystemAppDeleteApkFailed = 6,
        SystemAppNoRoot = 5,
        /// <summary>
        /// Default and Unknown share 0.
        /// </summary>
        Unknown = 0
    }

    /// <summary>
    /// Unknown is 11, after Lollipop and not 0, so comparing versions by value puts Unknown above
    /// every named version.
    /// </summary>
    public enum AndroidVersionCode
    {
        /// <summary>
        /// Named versions run from 0 to 10 in release order, even though they are listed out of
        /// order.
        /// </summary>
        KitKat = 9,
        Lollipop = 10,
        Unknown = 11,
        First = 0,
        Cupcake = 1,
        Donut = 2,
        Eclair = 3,
        Froyo = 4,
        Gingerbread = 5,
        Honeycomb = 6,
        IceCreamSandwich = 7,
        JellyBean = 8,
    }


    public enum StartUpResult
    {
        Error = 1,
        NotExist = 2,
        /// <summary>
        /// Ok is 0, so an unassigned StartUpResult field reads as Ok.
        /// </summary>
        Ok = 0
    }
}
