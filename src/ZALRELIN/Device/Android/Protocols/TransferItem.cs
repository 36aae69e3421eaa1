/*
 * Defines the transfer tasks that the coordinator's channels run. An abstract item provides a
 * state machine with progress and cancel handling, and send items copy a stream into a file on the
 * device. An item is hosted on a coordinator while queued, which gives it the device and command
 * session. The channel thread then calls DoWork, which runs the subclass's OnWork, settles the
 * final state and reports completion. Sub-steps run as child tasks through ExecuteTask, so their
 * progress, errors and cancellation flow into the item. Media and app items follow the copy with a
 * device request that has to succeed as well.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
	#region TransferItem objects

	/// <summary>
	/// Each change of State raises StateChanged with the old and new values. Cancel treats
	/// Finished, Cancelled and Failed as end states it won't overwrite.
	/// </summary>
	internal abstract class TransferItem : BaseAsyncTask
	{
		private TransferCoordinator transferCdr;
		private TransferState transferState;
		private TransferStateChangedEventHandler stateChanged;
		private object executeArgs;
		/// <summary>
		/// The running sub-task, kept so Cancel can forward to it; null outside ExecuteTask.
		/// </summary>
		private IAsyncTask childTask;

		public TransferItem()
		{
		}

		internal void HostIt(TransferCoordinator transferCdr)
		{
			Host(transferCdr);
		}

		internal void UnHostIt()
		{
			UnHost();
		}

		internal void DoFail()
		{
			this.Failed();
		}

		protected virtual void DoCompletedResponse()
		{
		}

		protected virtual void Host(TransferCoordinator transferCdr)
		{
			this.transferCdr = transferCdr;
		}

		protected virtual void UnHost()
		{
			this.transferCdr = null;
		}

		#region Execute Task

		/// <summary>
		/// Runs childTask through Start(true) and relays its progress as this item's progress. The
		/// handler is removed before adding so it is never attached twice, and removed again in
		/// finally. When the child didn't succeed, its error code, text and exception are copied
		/// here, even if Start threw. Returns false for a null child.
		/// </summary>
		public bool ExecuteTask(AsyncTask childTask)
		{
			bool ret = false;
			if (childTask != null)
			{
				childTask.ProgressChanged -= OnStepProgressChanged;
				childTask.ProgressChanged += OnStepProgressChanged;
				
				try
				{
					this.childTask = childTask;
					ret = childTask.Start(true);
				}
				finally
				{
					childTask.ProgressChanged -= OnStepProgressChanged;
					this.childTask = null;

					if (!childTask.IsSuccess)
					{
						this.ErrorCode = childTask.ErrorCode;
						this.ErrorText = childTask.ErrorText;
						this.Error = childTask.Error;
					}
				}
			}
			else
			{
				return false;
			}

			return ret;
		}

		public void OnStepProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Clamped so a child reporting over 100 never pushes this item past it; 130 becomes
			// 100.
			this.OnProgress(Math.Min(100, e.ProgressPercentage));
		}

		#endregion

		protected virtual void Init()
		{
		}

		public virtual void Start(object args)
		{
			// Only None, Waiting and Failed go on to run, and only None calls Init first, so a
			// failed item restarts without reinitialising. Transing, Finished and Cancelled return
			// without doing any work.
			switch (this.transferState)
			{
				case TransferState.None:
					{
						Init();
					}
					break;
				case TransferState.Waiting:
				case TransferState.Failed:
					break;
				default:
					return;
			}

			// Kept so Restart runs again with the same arguments.
			this.executeArgs = args;
			DoWork(args);
		}

		public virtual void Restart()
		{
			Start(executeArgs);
		}

		internal void DoWork(object args)
		{
			try
			{
				// A cancelled item skips OnWork but still completes below.
				if (!this.IsCancelled)
				{
					this.OnProgress(0);
					OnWork(args);
				}

				// An OnWork that returns without setting an end state counts as finished.
				// Cancelled and Failed stay as they are.
				if (this.State == TransferState.Transing ||
					this.State == TransferState.Waiting ||
					this.State == TransferState.None)
				{
					this.State = TransferState.Finished;
				}

				// Progress is topped up to 100 only for a finished item that last reported less,
				// such as 97.
				if (this.LastPercent < 100)
				{
					if (this.State == TransferState.Finished)
					{
						this.OnProgress(100);
					}
				}
			}
			finally
			{
				// In finally so completion is reported even when OnWork throws. Success is
				// reported only if the state reached Finished, so an item left Transing by an
				// exception completes as unsuccessful.
				this.DoComplete(this.State == TransferState.Finished);
			}
		}

		protected abstract void OnWork(object args);

		#region Progress

		/// <summary>
		/// Lets progress listeners cancel the item. An already-cancelled item pre-sets e.Cancel,
		/// and a Cancel set by any listener cancels the item. Exceptions from listeners are traced
		/// and swallowed.
		/// </summary>
		protected virtual void OnProgressChanged(CancelableProgressChangedEventArgs e)
		{
			try
			{
				if (this.IsCancelled)
				{
					e.Cancel = true;
				}

				this.OnProgress(e);

				if (e.Cancel)
				{
					this.Cancel();
				}
			}
			catch (Exception e1)
			{
				Trace.WriteLine(e1.Message);
			}
		}

		#endregion

		#region Cancel/Failed

		public override void Cancel()
		{
			base.Cancel();

			// Cancel never overwrites an end state, so cancelling a finished item leaves it
			// Finished.
			if (this.State != TransferState.Cancelled &&
				this.State != TransferState.Finished &&
				this.State != TransferState.Failed)
			{
				this.State = TransferState.Cancelled;
			}

			// Read into a local because ExecuteTask clears the field in its finally, possibly on
			// the channel thread while Cancel runs elsewhere.
			IAsyncTask childTask = this.childTask;
			if (childTask != null)
			{
				childTask.Cancel();
			}
		}

		public void Failed()
		{
			// Cancel stops the child task; an item that was not cancelled before ends Failed.
			TransferState oldState = this.State;
			this.Cancel();

			// For example, Transing becomes Failed. A Finished item also becomes Failed, since
			// Cancel left it Finished.
			if (oldState != TransferState.Cancelled)
			{
				this.State = TransferState.Failed;
			}
		}

		#endregion

		protected void AppendErrorText(string errorText)
		{
			this.ErrorText += errorText;
		}

		protected void ClearErrorText()
		{
			this.ErrorText = string.Empty;
		}

		#region Events

		public event TransferStateChangedEventHandler StateChanged
		{
			add
			{
				this.stateChanged += value;
			}

			remove
			{
				this.stateChanged -= value;
			}
		}

		protected virtual void OnStateChanged(TransferStateChangedEventArgs e)
		{
			if (this.stateChanged != null)
			{
				this.stateChanged(this, e);
			}
		}

		#endregion

		#region Properties

		internal AndroidDevice Device
		{
			get
			{
				// Null while not hosted, that is, before the item is enqueued or after it is
				// removed or cleared from a queue.
				if (this.transferCdr != null)
				{
					return this.transferCdr.Device;
				}

				return null;
			}
		}

		public Session CommandSession
		{
			get
			{
				if (this.transferCdr != null)
				{
					return this.transferCdr.CommandSession;
				}

				return null;
			}
		}

		public TransferState State
		{
			get
			{
				return transferState;
			}

			protected set
			{
				// Setting the current state again raises no event.
				if (value != transferState)
				{
					TransferState oldValue = transferState;
					transferState = value;

					this.OnStateChanged(new TransferStateChangedEventArgs(
						this, oldValue, value));
				}
			}
		}

		public object Tag { get; set; }

		public bool IsFailed
		{
			get
			{
				return this.State == TransferState.Failed;
			}
		}

		#endregion
	}

	#endregion

	#region Send Mapping Task

	/// <summary>
	/// Copies a source stream into a file created on the device at destPath. The source stream is
	/// closed on dispose only when ownedSourceStream was true.
	/// </summary>
	internal class SendTransferItem : TransferItem
	{
		private Stream sourceStream;
		private string destPath;
		private AndroidFileStream destStream;
		private bool ownedSourceStream;
		private long sourceLength;
		private long sizeSended;

		public SendTransferItem(Stream sourceStream, string destPath,
			bool ownedSourceStream, SyncCompletedHandler completed, object userState)
		{
			Completed += completed;
			this.userState = userState;

			this.sourceStream = sourceStream;
			this.destPath = destPath;
			this.ownedSourceStream = ownedSourceStream;

			try
			{
				if (sourceStream.CanSeek)
				{
					// Only the bytes from the current position on count: Length 1000 at Position
					// 200 gives 800. If reading the length throws, -1 is stored.
					this.sourceLength = sourceStream.Length - sourceStream.Position;
				}
				else
				{
					this.sourceLength = sourceStream.Length;
				}
			}
			catch (Exception)
			{
				this.sourceLength = -1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (sourceStream != null)
				{
					Stream stream = this.sourceStream;
					this.sourceStream = null;

					if (this.ownedSourceStream)
					{
						stream.Close();
					}
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Also closes the destination stream that OnWork is copying into, if one is open.
		/// </summary>
		public override void Cancel()
		{
			base.Cancel();

			if (this.destStream != null)
			{
				this.destStream.Close();
			}
		}

		private bool Send(AndroidFileStream destStream)
		{
			if (destStream == null)
			{
				return false;
			}

			if (!destStream.CanWrite)
			{
				return false;
			}

			Stopwatch stopWatch = Stopwatch.StartNew();

			long length = this.sourceStream.Length - this.sourceStream.Position;
			this.sizeSended = 0;
			int tickCount = Environment.TickCount;

			if (length > 0)
			{
				Trace.WriteLine("[FileSession] transfer start!");

				destStream.SetLength(length);

				int bufferSize = 0;
				if (destStream.MMSFileRequest)
				{
					bufferSize = 8092;
				}
				else
				{
					bufferSize = 1024 * 64;
				}

				byte[] buffer = new byte[bufferSize];
				int read = 0;
				int percentLast = 0;

				while (!this.IsCancelled &&
					(read = this.sourceStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (destStream.MMSFileRequest)
					{
						try
						{
							destStream.WriteData(buffer, 0, read);
						}
						catch (Exception e1)
						{
							Trace.WriteLine(e1.Message);
						}
					}
					else
					{
						destStream.Write(buffer, 0, read);
					}

					sizeSended += (int)read;
					int percent = (int)((sizeSended * 100) / length);
					if (percent > percentLast)
					{
						var e = new CancelableProgressChangedEventArgs(percent, this);
						OnProgressChanged(e);

						if (e.Cancel)
						{
							Cancel();
						}

						percentLast = percent;
					}
				}

				stopWatch.Stop();
				double speed = 0;
				double time = stopWatch.Elapsed.TotalSeconds;
				if (time > 0)
				{
					speed = sizeSended / time;
				}

				Trace.WriteLine(string.Format("[FileSession] transfered {0} bytes, speed {1:###.##} MB/S!",
					sizeSended, speed / (1024 * 1024)));
			}

			return (sizeSended == length);
		}

		protected virtual void OnSendProgress(object sender, ProgressChangedEventArgs e)
		{
			CancelableProgressChangedEventArgs e1 = e as CancelableProgressChangedEventArgs;
			if (e1 != null) { this.OnProgressChanged(e1); }
		}

		#region Create Dest Stream

		internal virtual AndroidFileStream CreateDestStream()
		{
			// The size passed is the remaining source length measured in the constructor.
			return AndroidFileStream.Create(this.Device,
				destPath, FileStreamMode.create, FileOptions.SequentialScan,
				sourceLength, 20000, null, null);
		}

		#endregion

		protected override void OnWork(object args)
		{
			this.State = TransferState.Transing;

			Session session = this.CommandSession;
			if (!this.IsCancelled)
			{
				if (session != null)
				{
					try
					{
						// The destination is sized to the bytes remaining at this moment, then
						// filled by a copy task run through ExecuteTask, so its progress and
						// cancellation reach this item.
						this.destStream = this.CreateDestStream();
						long length = this.sourceStream.Length - this.sourceStream.Position;
						destStream.SetLength(length);
						var task = StreamHelper.CopyToAsync(this.sourceStream, destStream, 65536);
						
						if (ExecuteTask(task))
						{
							this.State = TransferState.Finished;
						}
						else
						{
							this.Failed();
						}
					}
					catch (MobileIOException e)
					{
						// Errors raised after cancellation are not recorded, so a cancelled item
						// stays Cancelled instead of turning Failed.
						if (!this.IsCancelled)
						{
							this.Error = e;
							this.ErrorCode = (int)e.ErrorCode;
							this.ErrorText = e.Message;
							Trace.WriteLine("[FileSession] " + this.ErrorText);

							this.Failed();
						}
					}
					catch (Exception ex)
					{
						if (!this.IsCancelled)
						{
							this.Error = ex;
							this.ErrorText = ex.Message;
							Trace.WriteLine("[FileSession] " + this.ErrorText);

							this.Failed();
						}
					}
					finally
					{
						// Closed and cleared on every path so a later Cancel, which also closes
						// destStream, never acts on a stream from a finished run.
						if (destStream != null)
						{
							destStream.Close();
						}

						destStream = null;
					}
				}
			}
		}

		#region Properties

		public Stream SourceStream
		{
			get
			{
				return this.sourceStream;
			}
		}

		public string DestPath
		{
			get
			{
				return destPath;
			}
		}

		public long SourceLength
		{
			get
			{
				return this.sourceLength;
			}
		}

		#endregion
	}

	/// <summary>
	/// Sends an MMS part: the device file is created with FileAction.mmspart and the given
	/// attachment id, sized from the remaining source length.
	/// </summary>
	internal class SendMMSTransferItem : SendTransferItem
	{
		private string destPath;
		private long sourceLength;
		private int attId;

		public SendMMSTransferItem(Stream sourceStream,
			string destPath, bool ownedSourceStream, int attId,
			SyncCompletedHandler completed, object userState)
			: base(sourceStream, destPath, ownedSourceStream, completed, userState)
		{
			this.destPath = destPath;
			this.sourceLength = sourceStream.Length - sourceStream.Position;
			this.attId = attId;
		}

		internal override AndroidFileStream CreateDestStream()
		{
			return AndroidFileStream.Create(this.Device,
				destPath, FileStreamMode.create, FileOptions.SequentialScan,
				FileAction.mmspart, sourceLength, 100000, attId,
				null, null);
		}
	}

	internal class SendMediaTransferItem : SendTransferItem
	{
		private MediaScanResponse scanResult;
		private IAsyncTask scanTask;

		public SendMediaTransferItem(Stream sourceStream, string destPath,
			bool ownedSourceStream, SyncCompletedHandler completed, object userState)
			: base(sourceStream, destPath, ownedSourceStream, completed, userState)
		{
		}

		/// <summary>
		/// A media scan still in progress is cancelled along with the copy.
		/// </summary>
		public override void Cancel()
		{
			if (this.scanTask != null)
			{
				this.scanTask.Cancel();
			}

			base.Cancel();
		}

		protected override void OnWork(object args)
		{
			base.OnWork(args);

			// The scan runs only after a successful copy. If it does not complete within 20000 ms,
			// the item fails.
			if (this.State == TransferState.Finished)
			{
				this.scanTask = MediaOperator.MediaScanner(CommandSession, DestPath,
					new IQResponseEventHandler(OnScanCompleted), null);

				if (!scanTask.WaitDone(20000))
				{
					this.Failed();
				}

				this.scanTask = null;
			}
		}

		private void OnScanCompleted(object sender, IQResponseEventArgs e)
		{
			scanTask = null;

			// A response without a usable result fails the item, and so does a timeout. Cancelled
			// cancels the item, and error only records the code and text.
			switch (e.State)
			{
				case IQResponseType.response:
					{
						this.scanResult = e.GetResponse<MediaScanResponse>();
						if (this.scanResult == null) { this.Failed(); }
					}
					break;
				case IQResponseType.cancelled:
					{
						this.Cancel();
					}
					break;
				case IQResponseType.error:
					{
						this.ErrorCode = e.ErrorCode;
						this.ErrorText = e.ErrorText;
					}
					break;
				case IQResponseType.timeout:
					{
						this.Failed();
					}
					break;
			}
		}

		public MediaScanResponse ScanResult
		{
			get
			{
				return scanResult;
			}
		}
	}

	internal class SendAppTransferItem : SendTransferItem
	{
		private InstallAppResponse installResult;
		private AppInstallLocation instalLocation;
		private IAsyncTask scanTask;

		public SendAppTransferItem(Stream sourceStream, string destPath,
			AppInstallLocation instalLocation,
			bool ownedSourceStream, SyncCompletedHandler completed,
			object userState)
			: base(sourceStream, destPath, ownedSourceStream, completed, userState)
		{
			this.instalLocation = instalLocation;
		}

		public override void Cancel()
		{
			if (this.scanTask != null)
			{
				this.scanTask.Cancel();
			}

			base.Cancel();
		}

		protected override void OnWork(object args)
		{
			base.OnWork(args);

			// After a successful copy, waits 500 ms, then starts the install request for DestPath
			// and waits without a time limit for its answer.
			if (this.State == TransferState.Finished)
			{
				// Sleep 500ms
				this.Sleep(500);

				this.scanTask = AppOperator.InstallApp(CommandSession, DestPath,
					instalLocation, 
					new IQResponseEventHandler(OnInstallCompleted), null, null);

				this.scanTask.WaitDone(System.Threading.Timeout.Infinite);
			}
		}

		private void OnInstallCompleted(object sender, IQResponseEventArgs e)
		{
			// A response stores the install result. Error and timeout both copy the response's
			// code and text and fail the item.
			switch (e.State)
			{
				case IQResponseType.response:
					{
						this.installResult = e.GetResponse<InstallAppResponse>();
					}
					break;
				case IQResponseType.error:
				case IQResponseType.timeout:
					{
						this.ErrorCode = e.ErrorCode;
						this.ErrorText = e.ErrorText;

						this.Failed();
					}
					break;
			}
		}

		public InstallAppResponse InstallResult
		{
			get
			{
				return this.installResult;
			}
		}
	}

	/// <summary>
	/// Adds nothing to SendTransferItem and sends its stream like a plain send.
	/// </summary>
	internal class ContactIconSendTransferItem : SendTransferItem
	{
		public ContactIconSendTransferItem(Stream sourceStream, 
			string destPath, bool ownedSourceStream, 
			SyncCompletedHandler completed, object userState) :
			base(sourceStream, destPath, ownedSourceStream, 
				completed, userState)
		{
		}
	}
	#endregion
}
