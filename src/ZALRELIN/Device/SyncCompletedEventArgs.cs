/*
 * Carries the outcome of a load or save as a SyncResult beside the base task status, translating
 * between the two enums so both views agree. The two shorter constructors chain down to the one
 * taking a SyncResult, which passes a null task to the base and, through the middle constructor,
 * fills progress with 100 and the task result with null. The task-based constructor goes the other
 * way, deriving the SyncResult from the status and setting progress to 100 on Success and 0
 * otherwise.
 */
using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Completion of a load or save: the SyncResult, the error and the synced object.
	/// </summary>
	public class SyncCompletedEventArgs : AsyncTaskCompletedEventArgs
	{
		private SyncResult syncResult;
		private object syncObject;
		private int progressPercentage;

		/// <summary>
		/// Chains with a null sync object and null error; via the next constructor progress is 100
		/// even when the result is Failure.
		/// </summary>
		public SyncCompletedEventArgs(object userState, SyncResult result, int errorCode, string errorText)
			: this(userState, null, result, errorCode, errorText, null)
		{
		}

		public SyncCompletedEventArgs(object userState, object syncObject, SyncResult result,
			int errorCode, string errorText, Exception error)
			: this(userState, syncObject, result, errorCode, errorText, error, 100, null)
		{
		}

		/// <summary>
		/// The base gets no task object; its status comes from ToStatus, e.g. SyncResult.Timeout
		/// gives TaskCompletedStatus.Timeout.
		/// </summary>
		public SyncCompletedEventArgs(object userState, object syncObject, SyncResult result,
			int errorCode, string errorText, Exception error, int progressPercentage, object taskResult)
			: base(null, userState, taskResult, ToStatus(result), errorCode, errorText, error)
		{
			this.syncResult = result;
			this.syncObject = syncObject;
			this.progressPercentage = progressPercentage;
		}

		public SyncCompletedEventArgs(IAsyncTask task, object userState, object syncObject, object taskResult,
			TaskCompletedStatus status, int errorCode, string errorText, Exception error)
			: base(task, userState, taskResult, status, errorCode, errorText, error)
		{
			// The SyncResult is derived from the status, e.g. TaskCompletedStatus.Cancelled gives
			// SyncResult.Cancelled and progress 0.
			this.syncResult = ToResult(status);
			this.syncObject = syncObject;
			this.progressPercentage = status == TaskCompletedStatus.Success ? 100 : 0;
		}

		/// <summary>
		/// Hides the inherited Result, so code holding the object as the base type reads the base
		/// member instead of this SyncResult.
		/// </summary>
		public new SyncResult Result
		{
			get { return syncResult; }
		}

		public object SyncObject
		{
			get { return syncObject; }
		}

		public int ProgressPercentage
		{
			get { return progressPercentage; }
		}

		/// <summary>
		/// Values outside the four handled ones, SyncResult.Unknown included, fall through to
		/// TaskCompletedStatus.Unknown.
		/// </summary>
		private static TaskCompletedStatus ToStatus(SyncResult result)
		{
			switch (result)
			{
				case SyncResult.Success: return TaskCompletedStatus.Success;
				case SyncResult.Failure: return TaskCompletedStatus.Failure;
				case SyncResult.Timeout: return TaskCompletedStatus.Timeout;
				case SyncResult.Cancelled: return TaskCompletedStatus.Cancelled;
			}
			return TaskCompletedStatus.Unknown;
		}

		/// <summary>
		/// Mirrors ToStatus; any unhandled status becomes SyncResult.Unknown.
		/// </summary>
		private static SyncResult ToResult(TaskCompletedStatus status)
		{
			switch (status)
			{
				case TaskCompletedStatus.Success: return SyncResult.Success;
				case TaskCompletedStatus.Failure: return SyncResult.Failure;
				case TaskCompletedStatus.Timeout: return SyncResult.Timeout;
				case TaskCompletedStatus.Cancelled: return SyncResult.Cancelled;
			}
			return SyncResult.Unknown;
		}
	}
}
