/*
 * Shared constants for reaching an Android device: a loopback address, a startup port, a category
 * id, and the package and daemon names.
 */
namespace ZALRELIN.Device.Android
{
    using ZALRELIN.Common;

    internal static class AndroidConfiger
    {
        public const string USBIP = "127.0.0.1";

        public const int StartupPort = 7767;

        public const int DCIM_CATGORY_ID = 3;

        public static string ANDROID_OLD_PACKAGENAME = "com.mobilego.daemon";
        public static string ANDROID_PACKAGENAME = "com.syromex.mobilego";
        /// <summary>
        /// Built from ANDROID_PACKAGENAME when the type is initialized, so a later assignment to
        /// that field does not change it.
        /// </summary>
        public static string ANDROID_DAEMONNAME = ANDROID_PACKAGENAME + "/.AndroidDaemon";
    }
}
