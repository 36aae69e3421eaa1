/*
 * Whether a device is connected; NoConnect is zero, the enum's default.
 */
namespace  MobileTrans
{
	//设备状态
	public enum DeviceStates
	{
		NoConnect=0,
	    Connected
	}
}
