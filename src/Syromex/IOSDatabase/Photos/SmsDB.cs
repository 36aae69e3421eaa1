namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 短信类型
	/// </summary>
	public enum SmsDBType
	{
		/// <summary>
		/// 标准短信
		/// </summary>
		SMS	= 0,
		/// <summary>
		/// 彩信,附加文件
		/// </summary>
		MMS	= 1,
		/// <summary>
		/// iOS自有协议的服务短信
		/// </summary>
        IMessage = 2
	}

	/// <summary>
	/// 内容载体服务提供者类型：传统SMS？iPhone OS的IMessage？
	/// </summary>
	public enum SmsDBServiceType
	{
		/// <summary>
		/// 传统SMS（这个不一定适合于国产机和国外机）
		/// </summary>
		SMS	= 0,
		/// <summary>
		/// iPhone OS的IMessage
		/// </summary>
        IMeassage = 1
	}

	/// <summary>
	/// 聊天类型
	/// </summary>
	public enum SmsDBChatType
	{
		/// <summary>
		/// 普通
		/// </summary>
		Chat		= 0,
		/// <summary>
		/// 群组
		/// </summary>
		GroupChat	= 1
	}

	/// <summary>
	/// 已传输消息的传输方向
	/// </summary>
	public enum SmsDBDirection
	{
		/// <summary>
		/// 内部
		/// </summary>
		Inbox	= 0,
		/// <summary>
		/// 外部
		/// </summary>
		Outbox	= 1
	}

	/// <summary>
	/// 未传输消息的状态（可以是发出，可以是收到无法读取，可以是发送失败，发送中）
	/// </summary>
	public enum SmsDBSendState
	{
		/// <summary>
		/// 初始化值，未知
		/// </summary>
		None	= 0,
		/// <summary>
		/// 信箱;收到未读
		/// </summary>
		InBox	= 1,
		/// <summary>
		/// 发出
		/// </summary>
		Sent	= 2,
		/// <summary>
		/// 草稿
		/// </summary>
		Draft	= 3,
		/// <summary>
		/// 等待发送
		/// </summary>
		Pending	= 4,
		/// <summary>
		/// 发送失败
		/// </summary>
		Fail	= 5,
		/// <summary>
		/// 发送中
		/// </summary>
		Sending	= 6,
	}
}
