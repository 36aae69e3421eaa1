using System;
using System.IO;

namespace ZALRELIN.Device.Backup.Archive
{
    /// <summary>
    /// Reads an entry's data from the zip's input stream and gives the entry's size as its
    /// Length, which the zip's inflating stream does not know.
    /// </summary>
    internal class EntryInputStream : Stream
    {
        private Stream inner;
        private long length;
        private long position;

        public EntryInputStream(Stream inner, long length)
        {
            this.inner = inner;
            this.length = length;
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return false; } }

        /// <summary>
        /// This is the declared entry size. It is never checked against the bytes actually read.
        /// </summary>
        public override long Length { get { return length; } }

        public override long Position
        {
            get { return position; }
            // The stream reads forward only, so setting Position fails just as Seek does.
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int n = inner.Read(buffer, offset, count);
            // Counts only bytes actually returned. A read of 0 at the end leaves it unchanged.
            position += n;
            return n;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This stream owns the inner stream and closes it with itself.
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
