/*
 * Root object holding the array of call log records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class CalllogContent
    {
        public CalllogRecord[] Calllog;
    }
}
