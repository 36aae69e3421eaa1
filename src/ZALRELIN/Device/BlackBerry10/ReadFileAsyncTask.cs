/*
 * Streams a local file into a caller-supplied stream in chunks and reports a percent after each
 * chunk. It stops early once Cancel has set the flag. Cancel only flips a field that the read loop
 * checks before each chunk, so it takes effect before the next read, or before the first read if
 * it was called ahead of WaitDone.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZALRELIN.Device.BlackBerry10 {
    /// <summary>
    /// Copies a file into the given stream on the calling thread inside WaitDone, then calls the
    /// completed handler. Most IAsyncResult members throw.
    /// </summary>
    class ReadFileAsyncTask : AsyncTask {
        private Stream stream;
        private string path;

        /// <summary>
        /// Set by Cancel and checked before each chunk read in WaitDone.
        /// </summary>
        private bool isCancelled = false;

        public ReadFileAsyncTask(Stream stream, string path, SyncCompletedHandler completed, object userState)
            : base(completed, userState) {
            this.stream = stream;
            this.path = path;
        }

        #region IAsyncResult Members

        public bool IsSuccessCompleted {
            get { throw new NotImplementedException(); }
        }

        public bool IsCancelled {
            get {
                return this.isCancelled;
            }
        }

        public void Cancel() {
            this.isCancelled = true;
        }

        public object SyncRoot {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The percent is currSize*100/fs.Length. For a 200000-byte file, the first 81960-byte
        /// chunk reports 40, the second 81 and the last 100. An empty file never enters the loop,
        /// so there is no division by zero and no progress event. Any exception, such as a missing
        /// file or a failed write, is handed to FireCompleted instead of being thrown.
        /// </summary>
        public override bool WaitDone() {
            try {
                int readSize = 0;
                long currSize = 0;
                // FileShare.ReadWrite lets the file be opened even while another handle has it
                // open for writing.
                using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    byte[] buffer = new byte[81960];
                    while (!this.IsCancelled && (readSize = fs.Read(buffer, 0, buffer.Length)) > 0) {
                        stream.Write(buffer, 0, readSize);
                        currSize += readSize;
                        // currSize is a long, so currSize * 100 is computed in 64 bits, and only
                        // the final quotient is cast to int.
                        if (ProgressChanged != null) {
                            ProgressChanged(this, new System.ComponentModel.ProgressChangedEventArgs((int)((currSize * 100) / fs.Length), null));
                        }
                    }
                }
            } catch (Exception ex) {
                Trace.WriteLine(ex);
                this.FireCompleted(ex);
                return false;
            }
            // Returns true even after a cancel. An error is traced and returns false.
            this.FireCompleted(true);
            return true;
        }

        public bool WaitDone(int millisecondsTimeout) {
            throw new NotImplementedException();
        }

        #endregion

        public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;

        #region IAsyncResult Members

        public object AsyncState {
            get { throw new NotImplementedException(); }
        }

        public System.Threading.WaitHandle AsyncWaitHandle {
            get { throw new NotImplementedException(); }
        }

        public bool CompletedSynchronously {
            get { throw new NotImplementedException(); }
        }

        public bool IsCompleted {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
