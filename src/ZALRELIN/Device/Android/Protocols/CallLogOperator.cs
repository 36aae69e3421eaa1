/*
 * Requests the call log by sending a get IQ packet with a calllog query over the session; replies
 * go to the supplied handlers.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    internal static class CallLogOperator
    {
        public static IIQAsyncResult LoadCallLogs(Session session, Packets.IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(new Packets.IQPacket(Packets.IQPacketType.get, new Packets.IQQuery("calllog")), callback, completed, userState);
        }
    }
}
