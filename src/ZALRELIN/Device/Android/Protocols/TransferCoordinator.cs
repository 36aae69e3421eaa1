/*
 * Runs file transfers to and from an Android device on two independent channels, one for sends and
 * one for receives, each with its own queue and background thread. The Add methods build a
 * TransferItem and hand it to a channel. Enqueuing hosts the item on this coordinator so it can
 * reach the device and command session, then signals the channel thread. That thread dequeues
 * items one at a time and runs DoWork, so items in one channel run in order while sends and
 * receives overlap. A session disconnect or Dispose fails every queued item and cancels the
 * running one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
	internal class TransferCoordinator : IDisposable
	{
		private AndroidDevice device;
		private Session cmmdSession;

		#region TransferQueue

		/// <summary>
		/// Queue guarded by the inner queue's SyncRoot. Adding an item hosts it on the coordinator,
		/// and removing or clearing unhosts it. Dequeue leaves it hosted because the dequeued item
		/// is about to run.
		/// </summary>
		public class TransferQueue : ICollection
		{
			private TransferCoordinator transferCdr;
			private Queue innerQueue;
			private object root;

			public TransferQueue(TransferCoordinator transferCdr)
			{
				this.transferCdr = transferCdr;
				this.innerQueue = new Queue();
				this.root = innerQueue.SyncRoot;
			}

			public void Clear()
			{
				lock (root)
				{
					// Snapshot taken before clearing so every removed item can still be unhosted
					// under the same lock.
					Array array = innerQueue.ToArray();
					innerQueue.Clear();
					foreach (TransferItem item in array)
					{
						item.UnHostIt();
					}
				}
			}

			public object Clone()
			{
				lock (root)
				{
					return innerQueue.Clone();
				}
			}

			public bool Remove(TransferItem obj)
			{
				bool removed = false;

				lock (root)
				{
					// Queue has no remove, so it is rebuilt without obj. Every entry that is the
					// same reference is dropped, and the other items keep their order.
					Queue cloned = new Queue();
					while (innerQueue.Count > 0)
					{
						object item = innerQueue.Dequeue();

						if (item != obj)
						{
							cloned.Enqueue(item);
						}
						else
						{
							removed = true;
						}
					}

					innerQueue = cloned;

					if (removed) { obj.UnHostIt(); }
				}

				return removed;
			}

			public bool Contains(TransferItem obj)
			{
				lock (root)
				{
					return innerQueue.Contains(obj);
				}
			}

			public TransferItem Dequeue()
			{
				lock (root)
				{
					return (TransferItem)(innerQueue.Dequeue());
				}
			}

			public void Enqueue(TransferItem obj)
			{
				lock (root)
				{
					innerQueue.Enqueue(obj);
					obj.HostIt(transferCdr);
				}
			}

			public TransferItem Peek()
			{
				lock (root)
				{
					return (TransferItem)(innerQueue.Peek());
				}
			}

			#region ICollection Members

			public void CopyTo(Array array, int index)
			{
				lock (root)
				{
					innerQueue.CopyTo(array, index);
				}
			}

			public IEnumerator GetEnumerator()
			{
				lock (root)
				{
					return innerQueue.GetEnumerator();
				}
			}

			public int Count
			{
				get
				{
					lock (root)
					{
						return innerQueue.Count;
					}
				}
			}

			public bool IsSynchronized
			{
				get
				{
					return true;
				}
			}

			public object SyncRoot
			{
				get
				{
					return root;
				}
			}

			#endregion
		}

		#endregion

		#region FileTransferChannel

		public class TransferChannel : IDisposable
		{
			private string channelName;
			private TransferCoordinator coord;
			private TransferQueue transferQueue;

			private Thread transferThread;
			/// <summary>
			/// Auto-reset event that wakes the worker. A Set that arrives while the thread is busy
			/// stays signaled, so the next wait returns at once and the queue is checked again.
			/// </summary>
			private AutoResetEvent transferEvent;
			/// <summary>
			/// The item whose DoWork is running now, or null. IsTransing and CancelTransingItem
			/// read it from other threads.
			/// </summary>
			private TransferItem transingItem;
			private bool terminated = false;

			public TransferChannel(TransferCoordinator coord, string channelName)
			{
				this.coord = coord;
				this.channelName = channelName;
				this.transferQueue = new TransferQueue(coord);
			}

			#region IDisposable

			public void Dispose()
			{
				Dispose(true);
			}

			protected void Dispose(bool disposing)
			{
				// Set first so the worker loop stops and StartTransferItem fails new items instead
				// of queuing them.
				terminated = true;

				if (disposing)
				{
					this.AbortTransfer();
				}

				this.transferQueue.Clear();

				AutoResetEvent transEvent = this.transferEvent;
				if (this.transferThread != null)
				{
					Thread thread = this.transferThread;
					this.transferThread = null;
					terminated = true;

					if (thread.IsAlive)
					{
						// Wakes a thread blocked in WaitOne so it sees terminated and exits before
						// the event is closed below.
						transEvent.Set();
						thread.Join();
						transEvent.Reset();
					}
				}

				transEvent = this.transferEvent;
				if (transEvent != null)
				{
					this.transferEvent = null;
					transEvent.Close();
				}
			}

			#endregion End

			public void AbortTransfer()
			{
				// Every queued item is failed rather than silently dropped. The event is then set
				// so a waiting worker wakes, and the item already running is cancelled.
				lock (transferQueue.SyncRoot)
				{
					while (transferQueue.Count > 0)
					{
						TransferItem task = transferQueue.Dequeue();
						task.DoFail();
					}
				}

				if (this.transferEvent != null)
				{
					this.transferEvent.Set();
				}

				this.CancelTransingItem();
			}

			/// <summary>
			/// Enqueue and thread start share the queue lock with the worker's dequeue. Once
			/// terminated is set, the item is failed at once instead of queued.
			/// </summary>
			public void StartTransferItem(TransferItem item)
			{
				lock (transferQueue.SyncRoot)
				{
					// Append Last
					if (!terminated)
					{
						transferQueue.Enqueue(item);
						InitThread();
					}
					else
					{
						item.DoFail();
					}
				}
			}

			private void InitThread()
			{
				if (this.transferEvent == null)
				{
					this.transferEvent = new AutoResetEvent(false);
				}

				// A worker that has exited clears transferThread itself, so a new thread is
				// started for the next item.
				if (this.transferThread == null ||
					!this.transferThread.IsAlive)
				{
					this.transferThread = new Thread(TransferThreadProc);
					this.transferThread.Name = channelName;
					this.transferThread.IsBackground = true;
					this.transferThread.Start();
				}

				// Reset then Set leaves the event signaled once, which either wakes the worker or
				// lets its next wait pass.
				this.transferEvent.Reset();
				bool ret = this.transferEvent.Set();
			}

			private void TransferThreadProc()
			{
				try
				{
					// The outer loop sleeps until signaled and the inner loop drains the queue.
					// The lock is taken only to dequeue, so DoWork runs without blocking callers
					// that enqueue.
					while (!terminated && transferEvent.WaitOne())
					{
						while (!terminated)
						{
							TransferItem task;
							lock (transferQueue.SyncRoot)
							{
								if (transferQueue.Count == 0) { break; }
								task = transferQueue.Dequeue();
							}
							this.transingItem = task;
							try
							{
								task.DoWork(null);
							}
							catch (Exception e)
							{
								// An exception from one item is traced, and the loop moves on to
								// the next item.
								Trace.WriteLine(string.Format(
									"File Channel happend Exception {0}",
									e.Message));
							}
							finally
							{
								this.transingItem = null;
							}
						}
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(string.Format(
						"File Channel happend Exception {0}",
						e.Message));
				}

				this.transferThread = null;
			}

			public bool IsTransing(TransferItem item)
			{
				// Reference comparison, true only for the very item whose DoWork is running on
				// this channel's thread.
				return object.ReferenceEquals(item, this.transingItem);
			}

			public bool CancelTransingItem()
			{
				TransferItem item = this.transingItem;

				if (item != null)
				{
					item.Cancel();
					return true;
				}

				return false;
			}

			public TransferQueue TransferQueue
			{
				get
				{
					return this.transferQueue;
				}
			}
		}

		#endregion

		private TransferChannel sendChannel;
		private TransferChannel receiveChannel;

		internal TransferCoordinator(AndroidDevice device)
		{
			this.device = device;
			this.cmmdSession = device.Session;
			this.sendChannel = new TransferChannel(this, "AndroidFileSendChannel");
			this.receiveChannel = new TransferChannel(this, "AndroidFileReceiveChannel");
			// On disconnect both channels fail their queued items and cancel their running ones.
			this.cmmdSession.DisConnected += new EventHandler(cmmdSession_DisConnected);
		}

		private void cmmdSession_DisConnected(object sender, EventArgs e)
		{
			this.sendChannel.AbortTransfer();
			this.receiveChannel.AbortTransfer();
		}

		/// <summary>
		/// The finalizer path does nothing, since all cleanup is under disposing.
		/// </summary>
		~TransferCoordinator()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Queued items are failed and running ones cancelled before each channel's thread
				// is stopped and joined.
				this.sendChannel.AbortTransfer();
				this.receiveChannel.AbortTransfer();

				this.sendChannel.Dispose();
				this.receiveChannel.Dispose();

				this.cmmdSession = null;
			}
		}

		public SendTransferItem AddSendTask(string sourcePath, string destPath,
			SyncCompletedHandler completed, object userState)
		{
			try
			{
				// Opened read-only with shared read and passed on as owned, so the item closes it
				// when disposed. If the file can't be opened, the error is traced and null is
				// returned instead of an item.
				var srcStream = new FileStream(sourcePath,
					FileMode.Open, FileAccess.Read, FileShare.Read);

				return AddSendTask(srcStream, destPath, true, completed, userState);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				Trace.Flush();

				return null;
			}
		}

		public SendTransferItem AddSendTask(Stream sourceStream, string destPath,
			bool ownedSourceStream, SyncCompletedHandler completed, object userState)
		{
			SendTransferItem item = new SendTransferItem(sourceStream,
				destPath, ownedSourceStream, completed, userState);

			return AddSendTask(item);
		}

		public SendMediaTransferItem AddMediaFileTask(Stream sourceStream, string destPath,
			bool ownedSourceStream, SyncCompletedHandler completed, object userState)
		{
			SendMediaTransferItem item = new SendMediaTransferItem(sourceStream,
				destPath, ownedSourceStream, completed, userState);

			// Queued on the send channel like any send, and returned typed as the media item so
			// callers can read ScanResult afterwards.
			this.AddSendTask(item);

			return item;
		}

		public SendTransferItem AddSendTask(SendTransferItem transferItem)
		{
			this.sendChannel.StartTransferItem(transferItem);

			return transferItem;
		}

		/// <summary>
		/// A still-queued item is removed and unhosted, while one already running on the send
		/// channel is cancelled. Returns false when the item is in neither place, for example once
		/// it has finished.
		/// </summary>
		public bool RemoveSendTask(TransferItem item)
		{
			bool removed = this.sendChannel.TransferQueue.Remove(item);

			if (removed)
			{
				return removed;
			}

			if (this.sendChannel.IsTransing(item))
			{
				item.Cancel();
				removed = true;
			}

			return removed;
		}

		public ReceiveTransferItem AddReceiveFileTask(string sourcePath,
			string destPath, SyncCompletedHandler completed, object userState)
		{
			ReceiveFileTransferItem item = new ReceiveFileTransferItem(sourcePath,
				destPath, completed, userState);

			// Receive tasks share the receive channel and run one after another in the order they
			// are added.
			this.receiveChannel.StartTransferItem(item);

			return item;
		}

		public ReceiveTransferItem AddReceiveTask(string sourcePath,
			Stream destStream, bool ownedDestStream, 
			SyncCompletedHandler completed, object userState)
		{
			ReceiveTransferItem item = new ReceiveTransferItem(sourcePath,
				destStream, ownedDestStream, completed, userState);

			this.receiveChannel.StartTransferItem(item);

			return item;
		}

		public ReceiveThumbnailItem AddReceiveThumbnailTask(int sourceFileId,
			System.Drawing.Size thumbSize,
			string sourcePath, Stream destStream, bool ownedDestStream,
			ThumbnailType thumbnailType, SyncCompletedHandler completed, object userState)
		{
			ReceiveThumbnailItem item = new ReceiveThumbnailItem(sourceFileId,
				sourcePath, destStream, ownedDestStream, thumbnailType, thumbSize, completed, userState);

			this.receiveChannel.StartTransferItem(item);

			return item;
		}

		/// <summary>
		/// Cancels only the item running now; queued sends stay queued.
		/// </summary>
		public bool CancelSendingItem()
		{
			return this.sendChannel.CancelTransingItem();
		}

		public bool CancelReceivingItem()
		{
			return this.receiveChannel.CancelTransingItem();
		}

		#region Properties

		internal AndroidDevice Device
		{
			get
			{
				return device;
			}
		}

		public Session CommandSession
		{
			get
			{
				return cmmdSession;
			}
		}

		public TransferQueue SendQueue
		{
			get
			{
				return sendChannel.TransferQueue;
			}
		}

		public TransferQueue ReceiveQueue
		{
			get
			{
				return receiveChannel.TransferQueue;
			}
		}

		#endregion
	}
}
