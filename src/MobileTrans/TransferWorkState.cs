/*
 * Overall state of a transfer run; None is zero, the default.
 */
namespace MobileTrans
{
	public enum TransferWorkState
	{
		None = 0,
		Working,
		Completed,
		Failed,
		Canceled
	}
}
