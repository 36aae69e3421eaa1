/*
 * Marks a device as the source or destination side; Source is zero.
 */
namespace  MobileTrans
{
	//设备类型
	public enum DeviceTypes
	{
		Source=0,
		Destination
	}
}
