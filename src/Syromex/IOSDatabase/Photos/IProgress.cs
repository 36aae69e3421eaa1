/*
 * Adds to task progress a completion call, an abort flag, a lock object, and settable error
 * details and sync result.
 */
using System;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 进度
	/// </summary>
	public interface IProgress : ITaskProgresser
	{
		void FireComplete();
		bool UserAbort { get; }
		object SyncRoot { get; }
		string ErrorText { get; set; }
		int ErrorCode { get; set; }
		/// <summary>
		/// 同步结果
		/// </summary>
		SyncResult SyncResult { get; set; }
	}
}
