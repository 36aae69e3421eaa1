namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 账户类型
	/// </summary>
	public enum StoreType
	{
		/// <summary>
		/// Device and Sync take fixed values 0 and 1; keep the numbers stable.
		/// </summary>
		Device	= 0, //本地设备账户
		Sync	= 1, //同步账户
	}
}
