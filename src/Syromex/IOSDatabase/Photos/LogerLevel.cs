using System;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 日志记录级别
	/// </summary>
	[Flags]
	public enum LogerLevel
	{
		/// <summary>
		/// 跟踪
		/// </summary>
		Trace	= 0x01,
		/// <summary>
		/// 调试
		/// </summary>
		Debug	= 0x02,
		/// <summary>
		/// 信息
		/// </summary>
		Info	= 0x04,
		/// <summary>
		/// 警告
		/// </summary>
		Warn	= 0x08,
		/// <summary>
		/// 错误
		/// </summary>
		Error	= Warn << 1,
		/// <summary>
		/// 所有
		/// </summary>
		All		= Trace | Debug | Info | Warn | Error
	}
}
