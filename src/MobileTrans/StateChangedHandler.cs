/*
 * Delegate for item state changes, carrying ItemChangedEventArgs from ZALRELIN.Common.
 */
using ZALRELIN.Common;

namespace MobileTrans
{
	public delegate void StateChangedHandler ( object sender, ItemChangedEventArgs e );
}
