/*
 * Joins read and write sync and reports the supported sync methods.
 */
namespace ZALRELIN.Device
{
	public interface IMobileSync: IMobileReadSync, IMobileWriteSync
	{
		MobileSyncMethods SupportSyncMethods { get;}
	}
}
