/*
 * Root object of the message list file, holding its thread records.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MessageContent
    {
        public MsgThreadRecord[] Threads;
    }
}
