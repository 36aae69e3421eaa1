/*
 * Contract for the top-level transfer task that its per-content items query for cancellation,
 * cache path, clean-first mode, device status and free space, and report progress to.
 */
namespace MobileTrans
{
	public interface IRootTransferTask
	{
		void Cancel();
		bool CheckDestDeviceFreeSpace(long needSpace);
		void UpdateProgress(int nGroupID, int step);
		string TransferCachePath { get; }
		bool CleanBeforeTransfer { get; }
		TransferWorkState CurrentState { get; }
		bool IsCompleted { get; }
		bool IsCanceled { get; }
		string TransferTipInfo { get; set; }
		MobileTrans.UI.Transface TransferUI { get; }
		bool IsDevicesOnline { get; }
	}
}
