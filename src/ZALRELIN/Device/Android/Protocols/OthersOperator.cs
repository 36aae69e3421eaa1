/*
 * Static helpers that send device-wide requests over a session: storage and statistics reads, a
 * root-power request and three erase operations. Each builds one query and passes it with the
 * callback, completion handler and user state to SendIQPacket. Reads go as get and the erase
 * family as set. Apart from storage info, all of them send DeviceInfoQuery instances that differ
 * only in their MediaAction and, for erasing, in the file namespace replacing deviceinfo.
 */
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Diagnostics.CodeAnalysis;

namespace ZALRELIN.Device.Android.Protocols
{
  internal static class OthersOperator
  {
    #region 存储信息

    public static IAsyncTask GetStorageInfo(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new IQQuery("storageinfo"), callback, completed, userState);
    }

    #endregion

    #region 统计信息

    /// <summary>
    /// Statistics are asked for with the length action in the default deviceinfo namespace.
    /// </summary>
    public static IAsyncTask GetStatisticsInfo(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new DeviceInfoQuery(MediaAction.length), callback, completed, userState);
    }

    #endregion

    #region  手机服务

    /// <summary>
    /// Sent as get with the root action, using the same deviceinfo namespace as the statistics
    /// request.
    /// </summary>
    public static IAsyncTask RequestDaemonRootPower(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new DeviceInfoQuery(MediaAction.root), callback, completed, userState);
    }

    #endregion

    #region 擦除

    /// <summary>
    /// Reset, wipe and cancel-wipe all use set and the file namespace, chosen through the
    /// two-argument DeviceInfoQuery constructor; only the action differs.
    /// </summary>
    public static IAsyncTask ResetFactory(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.set,
        new DeviceInfoQuery(MediaAction.revert, "file"), callback, completed, userState);
    }

    public static IAsyncTask WipeSdcard(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.set,
        new DeviceInfoQuery(MediaAction.wipedata, "file"), callback, completed, userState);
    }

    public static IAsyncTask CancelWipeSdcard(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.set,
        new DeviceInfoQuery(MediaAction.stopwipedata, "file"), callback, completed, userState);
    }

    #endregion
  }
}
