/*
 * Exposes an array of IAsyncTask values as Tasks.
 */
namespace ZALRELIN.Device
{
	public interface IMultiAsyncTask
	{
		IAsyncTask[] Tasks { get; }
	}
}
