/*
 * Holds the IOKit power-management null assertion ID, zero, as an enum.
 */
namespace MobileTrans
{
	internal enum kIOPMAssertionID
	{
		kIOPMNullAssertionID = 0
	}
}
