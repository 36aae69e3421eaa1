using System;
using Syromex.IOSDatabase.Photos;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 同步平台短信数据库读取
	/// </summary>
	public interface ISMSDB : IBatchDB, IDisposable
	{
		/// <summary>
		/// 获取短信的数目
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
		bool GetCount(out int count);

		/// <summary>
		/// 获取短信占用的总大小(字节)
		/// </summary>
		/// <returns></returns>
		bool GetSize(out long size);

		/// <summary>
		/// 获取所有的会话
		/// </summary>
		/// <returns></returns>
		SmsDBThread[] GetThreads();

		/// <summary>
		/// 获取特定的一个会话
		/// </summary>
		/// <param name="threadId">会话ID</param>
		/// <param name="roomname"></param>
		/// <param name="threadType">会话类型</param>
		/// <returns></returns>
		SmsDBThread GetThread(int threadId, string roomname, SmsDBServiceType threadType);

		/// <summary>
		/// 获取一个会话的所有短信
		/// </summary>
		/// <param name="threadId">会话ID</param>
		/// <param name="roomname"></param>
		/// <param name="threadType">会话类型</param>
		/// <returns></returns>
		SmsDBItem[] GetThreadItems(int threadId, string roomname, SmsDBServiceType threadType);

		/// <summary>
		/// 获取附件的数据流封装
		/// iMessage中的表有些会包含附件，附件的类型有图片、GIF、视频和Vcard
		/// </summary>
		/// <param name="attachmentDBItem">附件项</param>
		/// <returns></returns>
		System.IO.Stream GetAttachmentStream(AttachmentDBItem attachmentDBItem);

		/// <summary>
		/// 获取所有短信
		/// </summary>
		/// <returns></returns>
		SmsDBItem[] GetItems();

		/// <summary>
		/// 获取同步平台数据库文件路径
		/// </summary>
		string GetTempPath { get; }
	}
}
