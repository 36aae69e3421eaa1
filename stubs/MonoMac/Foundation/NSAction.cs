// Stand-in for MonoMac.Foundation.NSAction: the work handed to the main thread.
namespace MonoMac.Foundation
{
	public delegate void NSAction ();
}
