/*
 * Contract for list entries that expose a read-only mobile device.
 */
using ZALRELIN.Device;
using ZALRELIN.Common;


namespace MobileTrans
{
	interface IListItem
	{
		IMobileDevice Device
		{ get; }
	}
}
