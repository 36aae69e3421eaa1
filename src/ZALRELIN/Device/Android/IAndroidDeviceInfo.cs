/*
 * Read-only facts about an Android device: its Android id and version, memory figures given as
 * strings, the processor, the Google account and root availability.
 */
namespace ZALRELIN.Device.Android
{
    public interface IAndroidDeviceInfo
    {
        string AndroidId { get; }

        AndroidVersionCode AndroidVersionCode { get; }

        string AvailableMemory { get; }

        string GoogleAccount { get; }

        bool HasRoot { get; }

        string MemoryCapacity { get; }

        string Processor { get; }
    }
}
