using System;
using System.Threading;
using Xunit;
using ZALRELIN.Device;

namespace Tests
{
	public class AsyncTaskTests
	{
		static SyncCompletedEventArgs Run (AsyncTaskWorkCallback work, Action<AsyncTask> whileRunning = null)
		{
			SyncCompletedEventArgs result = null;
			var done = new ManualResetEvent (false);
			var task = new AsyncTask (work, 21, (sender, e) => { result = e; done.Set (); }, "caller");
			task.Start ();
			if (whileRunning != null)
				whileRunning (task);
			Assert.True (done.WaitOne (5000));
			return result;
		}

		// The work runs on another thread and its caller gets the result and its own state back.
		[Fact]
		public void WorkRunsInTheBackgroundAndReportsSuccess ()
		{
			int caller = Thread.CurrentThread.ManagedThreadId, worker = 0;
			var e = Run ((t, s) => { worker = Thread.CurrentThread.ManagedThreadId; return (int)s == 21; });
			Assert.NotEqual (caller, worker);
			Assert.Equal (SyncResult.Success, e.Result);
			Assert.Equal ("caller", e.UserState);

			// A wait that begins once the task is done, while its completion handler still runs,
			// ends after the handler (a copy reads the step that handler sets).
			bool handled = false;
			var task = new AsyncTask ((t, s) => true, null, (sender, args) => { Thread.Sleep (300); handled = true; }, null);
			task.Start ();
			while (!task.IsCompleted)
				Thread.Sleep (1);
			task.WaitDone ();
			Assert.True (handled);
		}

		[Fact]
		public void FailureErrorAndCancelReachTheCaller ()
		{
			Assert.Equal (SyncResult.Failure, Run ((t, s) => false).Result);

			var e = Run ((t, s) => { throw new InvalidOperationException ("broken"); });
			Assert.Equal (SyncResult.Failure, e.Result);
			Assert.Equal ("broken", e.ErrorText);

			var started = new ManualResetEvent (false);
			e = Run ((t, s) => { started.Set (); while (!t.IsCancelled) Thread.Sleep (10); return false; },
				task => { started.WaitOne (5000); task.Cancel (); });
			Assert.Equal (SyncResult.Cancelled, e.Result);
			Assert.True (e.Cancelled);

			// A finished task's result says Failure too when its work returned false.
			var failed = new AsyncTask ((t, s) => false, null);
			failed.Start (true);
			Assert.Equal (TaskCompletedStatus.Failure, failed.WaitResult (0).Status);
		}

		// A batch runs each child's work once.
		[Fact]
		public void MultiAsyncTaskRunsEachChildOnce ()
		{
			int runs = 0;
			var m = new MultiAsyncTask (null, null);
			m.Add (new AsyncTask ((t, s) => { runs++; return true; }, null));
			Assert.True (m.Start (true));
			Assert.Equal (1, runs);
		}
	}
}
