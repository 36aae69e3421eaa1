/*
 * Runs an external program and collects every line it writes to standard output and standard error
 * into one shared buffer, raising NewOutputLine as each line arrives. OnWork blocks until the
 * program exits, OnCanceling kills the program while it runs, and OnCompleted passes the gathered
 * text, exit code and error text to the completion handler.
 */
using System;
using System.Diagnostics;
using System.Text;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Runs a program (Start(synchronous, ProcessStartInfo)), gathering the lines it writes to its
    /// output and error output. It succeeds when the program exits with 0; cancelling kills the
    /// program.
    /// </summary>
    public class AsyncExecuteProcessTask : AsyncTask
    {
        /// <summary>
        /// The process's reader callbacks append to this buffer and ResultStr reads it, so every
        /// access takes its lock.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        private readonly AsyncExecuteCompletedEventHandler executeCompleted;
        /// <summary>
        /// Non-null only between Start and exit, which gives OnCanceling a process to kill.
        /// </summary>
        private Process process;

        public AsyncExecuteProcessTask(AsyncExecuteCompletedEventHandler completed, object userState)
            : this(completed, null, userState)
        {
        }

        public AsyncExecuteProcessTask(AsyncExecuteCompletedEventHandler completed, AsyncExecuteCompletedEventHandler newOutputLine, object userState)
            : base(userState)
        {
            executeCompleted = completed;
            NewOutputLine += newOutputLine;
        }

        /// <summary>
        /// Raised, on another thread, for each line the program writes.
        /// </summary>
        public event AsyncExecuteCompletedEventHandler NewOutputLine;

        /// <summary>
        /// The lines written so far, each ended by a new line; all of them once the task is done.
        /// </summary>
        public string ResultStr
        {
            get
            {
                lock (output)
                {
                    return output.ToString();
                }
            }
        }

        protected override bool OnWork(object workUserState)
        {
            ProcessStartInfo info = (ProcessStartInfo)workUserState;
            // Redirecting output requires UseShellExecute to be off; note that the caller's
            // ProcessStartInfo is changed in place.
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process p = new Process())
            {
                p.StartInfo = info;
                p.OutputDataReceived += OnOutputLine;
                p.ErrorDataReceived += OnOutputLine;
                p.Start();
                // Assigned only after Start, so a cancel that arrives earlier finds null and kills
                // nothing.
                process = p;
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // WaitForExit without a timeout also waits for the asynchronous readers to reach
                // end of stream, so the output is complete before ExitCode is read.
                p.WaitForExit();
                process = null;
                ErrorCode = p.ExitCode;
            }
            if (ErrorCode != 0)
            {
                ErrorText = info.FileName + " exited with " + ErrorCode;
            }
            // IsCancelled is checked as well, so a cancel that races a zero exit code still
            // returns false.
            return ErrorCode == 0 && !IsCancelled;
        }

        protected override void OnCanceling(EventArgs e)
        {
            base.OnCanceling(e);
            Process p = process;
            try
            {
                // The process can exit between the HasExited check and Kill, and that race is
                // caught below.
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                }
            }
            catch (InvalidOperationException)
            {
                // it has just exited
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            base.OnCompleted(e);
            AsyncExecuteCompletedEventHandler handler = executeCompleted;
            if (handler != null)
            {
                handler(this, new AsyncExecuteCompletedEventArgs(ResultStr, ErrorCode, ErrorText, Error, IsCancelled, UserState));
            }
        }

        private void OnOutputLine(object sender, DataReceivedEventArgs e)
        {
            // Null Data marks the end of that stream and carries no line.
            if (e.Data == null)
            {
                return;
            }
            lock (output)
            {
                output.AppendLine(e.Data);
            }
            AsyncExecuteCompletedEventHandler handler = NewOutputLine;
            if (handler != null)
            {
                // Each line is reported with exit code 0 and no error because the program has not
                // finished yet.
                handler(this, new AsyncExecuteCompletedEventArgs(e.Data, 0, null, null, false, UserState));
            }
        }
    }
}
