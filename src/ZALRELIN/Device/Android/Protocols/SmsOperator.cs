/*
 * Static helpers that send SMS requests through a session: listing threads, listing all messages
 * or one thread's messages, and sending an MMS part update. Each builds one query and sends it
 * with SendIQPacket, using get for reads and set for the MMS update. Each returns the task that
 * call gives back.
 */
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Diagnostics.CodeAnalysis;

namespace ZALRELIN.Device.Android.Protocols
{
  internal static class SmsOperator
  {
    #region 对话框

    public static IAsyncTask LoadThreads(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed,
      object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new IQQuery("thread"), callback, completed,
        userState);
    }

    #endregion

    #region 短信

    /// <summary>
    /// A bare sms namespace query with no thread filter.
    /// </summary>
    public static IAsyncTask LoadSms(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed,
      object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new IQQuery("sms"), callback, completed,
        userState);
    }

    /// <summary>
    /// Overload for one thread: SmsQuery adds the thread id and the all action.
    /// </summary>
    public static IAsyncTask LoadSms(Session session, int threadId,
     IQResponseEventHandler callback, SyncCompletedHandler completed,
     object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new SmsQuery(threadId), callback, completed, userState);
    }

    #endregion

    /// <summary>
    /// Uses set with the filestream namespace rather than sms, passing mediaid and length through
    /// MMSUpdateQuery.
    /// </summary>
    public static IAsyncTask UpdateMMS(Session session, int mediaid, long length,
      IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(IQPacketType.set, new MMSUpdateQuery(mediaid, length),
        callback, completed, userState);
    }
  }

}
