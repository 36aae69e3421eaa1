/*
 * Builds requests about installed apps and sends each one through the given Session, returning the
 * IIQAsyncResult from SendIQPacket. Every method wraps a query payload in an IQPacket, typed get
 * for reads or set for changes, and the payload's MediaAction selects the operation. The two list
 * readers use the SendIQPacket overload that also takes a SyncPageReadHandler. They pass a page
 * size that AppInfoQuery packs into the query's param attribute. The single-item calls name one
 * package and use the overload without a page handler. Callbacks and userState are passed through
 * unchanged.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    static class AppOperator
    {
#region 阅读信息
        /// <summary>
        /// Reads the boot-start list as a get with MediaAction.bootapp and the system-app flag set
        /// to true. ClearBoot sends the same action as a set, with a package name instead of a page
        /// size.
        /// </summary>
        public static IIQAsyncResult GetBootAppList(Session session, int pageSize, IQResponseEventHandler callback, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(
                        new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.bootapp, pageSize, true)),
                        callback, pageCompleted, completed, userState);
        }

        /// <summary>
        /// 阅读应用程序信息
        /// </summary>
        public static IIQAsyncResult GetAppList(Session session, int pageSize, IQResponseEventHandler callback, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(
                        new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.read, pageSize, true)),
                        callback,pageCompleted, completed, userState);
        }

        /// <summary>
        /// A null or empty packageName leaves the query's item unset, so the get carries no package
        /// element and no paging param.
        /// </summary>
        public static IIQAsyncResult GetAppInfo(Session session, string packageName, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            IQPacket pkt = new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.read, packageName));
            return session.SendIQPacket(pkt, callback, completed, userState);
        }
#endregion


        public static IIQAsyncResult ClearAppdata(Session session, string packeageName, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            IQPacket pkt = new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.clearappdata, packeageName));
            return session.SendIQPacket(pkt, callback, completed, userState);
        }
        public static IIQAsyncResult ClearBoot(Session session, string packeageName, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            IQPacket pkt = new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.bootapp, packeageName));
            return session.SendIQPacket(pkt, callback, completed, userState);
        }
        public static IIQAsyncResult GetAppThumbnail(Session session, string packageName, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            IQPacket pkt = new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.thumbnail, packageName));
            return session.SendIQPacket(pkt, callback, completed, userState);
        }
        /// <summary>
        /// Unlike the other calls, this one names a package file path on the device rather than a
        /// package name. It uses AppQuery, which also carries the install location as an int.
        /// </summary>
        public static IIQAsyncResult InstallApp(Session session, string devicePackagePath, AppInstallLocation location, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(
                new IQPacket(IQPacketType.set, new AppQuery(MediaAction.add, devicePackagePath, location)),
                callback, completed, userState);
        }

        /// <summary>
        /// 卸载应用程序
        /// </summary>
        public static IIQAsyncResult UnInstallApp(Session session, string packageName, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(
                new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.remove, packageName)),
                callback, completed, userState);
        }
        public static IIQAsyncResult MovePlaceApp(Session session, string packageName, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState) {
            return session.SendIQPacket(
                new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.app2sd, packageName)),
                callback, completed, userState);
        }
    }
}
