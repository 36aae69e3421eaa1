namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// The numbers 0 to 9 are fixed values, so existing members must keep their numbers.
	/// </summary>
	public enum PropertyKind
	{
		Unknown			= 0, //未知
		EmailAddress	= 1, //Email
		PhoneNumber		= 2, //电话
		StreetAddress	= 3, //地址
		Url				= 4, //URL
		RelatedName		= 5, //相关的名称
		IM				= 6, //即时消息工具：QQ,淘宝旺旺,MSN...
		Date			= 7, //日期
		RingTone		= 8, //铃音
		Social			= 9, //社交账户
	}
}
