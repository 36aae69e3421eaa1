using System;

namespace ZALRELIN.Device.IOS
{
	/// <summary>
	/// 日志记录级别
	/// </summary>
	[Flags]
	public enum LogerLevel
	{
		Trace	= 0x01,
		Debug	= 0x02,
		Info	= 0x04,
		Warn	= 0x08,
		Error	= Warn << 1,
		All		= Trace | Debug | Info | Warn | Error
	}
}
