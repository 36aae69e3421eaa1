/*
 * Requests the account list or the contact group list by sending a get IQ packet with the matching
 * query name over the session and returning the task handle; replies reach the supplied callback
 * and completion handler.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    internal static class ContactOperator
    {
        public static IAsyncTask LoadAccounts(Session session, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(IQPacketType.get, new IQQuery("account"), callback, completed, userState);
        }
        public static IAsyncTask LoadGroups(Session session, IQResponseEventHandler callback, SyncCompletedHandler completed, object userState)
        {
            return session.SendIQPacket(IQPacketType.get, new IQQuery("contactgroup"), callback, completed, userState);
        }
    }
}
