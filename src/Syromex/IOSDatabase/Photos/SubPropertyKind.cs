namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 子属性类型
	/// </summary>
	public enum SubPropertyKind
	{
		/// <summary>
		/// 用户名（社交账户）
		/// </summary>
		UserName		= 0,
		/// <summary>
		/// 社交服务名称（社交账户）
		/// </summary>
		Service			= 1,
		/// <summary>
		/// 国家（地址账户）
		/// </summary>
		Country			= 2,
		/// <summary>
		/// 街道（地址账户）
		/// </summary>
		Street			= 3,
		/// <summary>
		/// 邮编（地址账户）
		/// </summary>
		ZIP				= 4,
		/// <summary>
		/// 省/州（地址账户）
		/// </summary>
		State			= 5,
		/// <summary>
		/// 城市（地址账户）
		/// </summary>
		City			= 6,
		/// <summary>
		/// 国家代码（地址账户）
		/// </summary>
		CountryCode		= 7,
		/// <summary>
		/// 链接（社交账户）
		/// </summary>
		Url				= 8
	}
}
