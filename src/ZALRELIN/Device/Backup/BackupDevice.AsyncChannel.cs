/*
 * Runs queued asynchronous tasks one after another on a single background thread. Start adds a
 * task to the synchronized TransferQueue, then makes sure the worker thread exists and its
 * AutoResetEvent is signalled. The worker wakes, drains the queue in order and records the running
 * task, so IsWorking and CancelWorking can see it from other threads. Cancel empties the queue,
 * cancelling each pending task, and then cancels the running one. Dispose sets the terminated
 * flag, wakes and joins the worker, and closes the event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Collections;

namespace ZALRELIN.Device.Backup
{
    public class AsyncChannel : IDisposable
    {
        /// <summary>
        /// Used only as the worker thread's name.
        /// </summary>
        string channelName;
        TransferQueue queue;

        private Thread workerThread;
        private AutoResetEvent workEvent;
        /// <summary>
        /// Set by the worker thread for the length of one task's Start call, and read from other
        /// threads by IsWorking and CancelWorking.
        /// </summary>
        private IAsyncTask workingItem;

        /// <summary>
        /// Once true, the worker leaves both loops. Nothing sets it back, so a thread started after
        /// Dispose exits without running any task.
        /// </summary>
        private bool terminated;

        public AsyncChannel()
            : this(String.Empty)
        {
        }

        public AsyncChannel(string channelName)
        {
            this.channelName = channelName;
            queue = new TransferQueue();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The flag is set before the event so that the woken worker sees it and exits. Join then
        /// blocks until any task already inside Start returns.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            queue.Clear();

            EventWaitHandle evt = workEvent;

            if (workerThread != null)
            {
                Thread th = workerThread;
                
                workerThread = null;

                terminated = true;

                if (th.IsAlive)
                {
                    // The worker may be blocked in WaitOne, so it has to be woken here or Join
                    // would never return.
                    evt.Set();

                    th.Join();

                    evt.Reset();
                }

            }

            evt = workEvent;
            if (evt != null)
            {
                workEvent = null;
                evt.Close();
            }
        }

        public void Cancel()
        {
            // This is the same root object that TransferQueue locks inside each member, and the
            // lock is reentrant. The Count check and each Dequeue therefore form one step, and an
            // Enqueue from Start can't slip between them.
            lock (queue.SyncRoot)
            {
                while (queue.Count > 0)
                {
                    AsyncTask task = queue.Dequeue();
                    task.Cancel();
                }
            }

            EventWaitHandle evt = workEvent;
            if (evt != null)
            {
                evt.Set();
            }

            CancelWorking();
        }

        public void Start(AsyncTask item)
        {
            queue.Enqueue(item);

            InitThread();
        }

        private void InitThread()
        {
            if (workEvent == null)
            {
                workEvent = new AutoResetEvent(false);
            }

            // A worker that exited after an exception has cleared workerThread, and a finished one
            // may still be referenced but dead. In either case a new thread is created.
            if (workerThread == null || !workerThread.IsAlive)
            {
                workerThread = new Thread(ThreadWorkProc);
                workerThread.Name = channelName;
                workerThread.IsBackground = true;
                workerThread.TrySetApartmentState(ApartmentState.MTA);
                workerThread.Start();
            }

            // Reset then Set leaves the event signalled. If the worker is busy draining, the
            // signal stays pending and costs only one extra pass over an empty queue.
            workEvent.Reset();
            workEvent.Set();
        }

        private void ThreadWorkProc()
        {
            try
            {
                // Each wake drains the whole queue, so several Start calls that land while it runs
                // need only one signal.
                while (!terminated && workEvent.WaitOne())
                {
                    while (!terminated && queue.Count > 0)
                    {
                        AsyncTask item = queue.Dequeue();

                        workingItem = item;

                        try
                        {
                            // An exception from one task is traced and the loop moves on to the
                            // next task. The finally block clears workingItem whether or not the
                            // task threw.
                            item.Start(true);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(String.Format("Async Channel happend Exception {0}", ex.Message));
                        }
                        finally
                        {
                            workingItem = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside a task ends the worker. workerThread is then cleared so
                // the next Start creates a fresh thread.
                Trace.WriteLine(String.Format("Async Channel happend Exception {0}", ex.Message));
            }

            workerThread = null;
        }

        public bool IsWorking(AsyncTask item)
        {
            // The object cast makes this a reference comparison.
            return (object)item == workingItem;
        }

        public bool CancelWorking()
        {
            IAsyncTask task = workingItem;
            if (task != null)
            {
                task.Cancel();
                return true;
            }
            return false;
        }

        public TransferQueue Queue
        {
            get { return queue; }
        }

        /// <summary>
        /// Wraps a non-generic Queue so that every member locks the same root, which callers can
        /// also lock through SyncRoot to join several calls into one step.
        /// </summary>
        public class TransferQueue : ICollection
        {
            Queue innerQueue;
            object root;

            public TransferQueue()
            {
                innerQueue = new Queue();
                // The root is captured once, so the lock object stays the same after Remove swaps
                // in a new inner queue.
                root = innerQueue.SyncRoot;
            }

            public void Clear()
            {
                lock (root)
                {
                    Array items = innerQueue.ToArray();

                    innerQueue.Clear();
                }
            }

            public object Clone()
            { 
                lock (root)
                {
                    return innerQueue.Clone();
                }
            }

            /// <summary>
            /// Rebuilds the queue without every reference-equal occurrence of obj and keeps the
            /// order of the rest. For example, A, B, A, C with obj A leaves B, C and returns true.
            /// </summary>
            public bool Remove(AsyncTask obj)
            {
                bool found = false;
                lock (root)
                {
                    Queue newQueue = new Queue();
                    while (innerQueue.Count > 0)
                    {
                        object item = innerQueue.Dequeue();
                        if (item != obj)
                        {
                            newQueue.Enqueue(item);
                        }
                        else
                        {
                            found = true;
                        }
                    }
                    innerQueue = newQueue;
                }
                return found;
            }

            public bool Contains(AsyncTask obj)
            {
                lock (root)
                {
                    return innerQueue.Contains(obj);
                }
            }

            /// <summary>
            /// Queue.Dequeue throws InvalidOperationException on an empty queue, so the callers in
            /// this class check Count first.
            /// </summary>
            public AsyncTask Dequeue()
            {
                lock (root)
                {
                    return (AsyncTask)innerQueue.Dequeue();
                }
            }

            public void Enqueue(AsyncTask obj)
            {
                lock (root)
                {
                    innerQueue.Enqueue(obj);
                }
            }

            public AsyncTask Peek()
            {
                lock (root)
                {
                    return (AsyncTask)innerQueue.Peek();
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
                get { lock (root) { return innerQueue.Count; } }
            }

            public bool IsSynchronized
            {
                // True because every member takes the lock on root.
                get { return true; }
            }

            public object SyncRoot
            {
                get { return root; }
            }

            #endregion
        }
    }
}
