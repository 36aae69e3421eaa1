// Stand-in for MonoMac.AppKit.NSAlertType: what RunModal returns for an alert's default, alternate and other button.
namespace MonoMac.AppKit
{
	public enum NSAlertType
	{
		ErrorReturn = -2,
		OtherReturn = -1,
		AlternateReturn = 0,
		DefaultReturn = 1,
	}
}
