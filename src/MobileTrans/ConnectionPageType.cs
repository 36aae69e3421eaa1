/*
 * Names the screens the device-connection view can show, starting at zero.
 */
namespace  MobileTrans
{
	//连接设备界面显示类型
	public enum ConnectionPageType
	{
		Welcome=0,
		Connecting,
		Info,
		Error
	}
}
