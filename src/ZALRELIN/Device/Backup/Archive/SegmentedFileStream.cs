using System;
using System.IO;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup.Archive
{
    /// <summary>
    /// An implementation that allows a file to be split into sections that can be treated individually
    /// and then recombined into a final archive that is understood by other applications.
    /// </summary>
    internal class SegmentedFileStream : System.IO.Stream, IZipSegmentStream
    {
        class Segment
        {
            public Segment(SegmentedFileStream owner, string path)
            {
                this.owner = owner;
                this.path = path;
            }

            public void Dispose()
            {
                if (stream != null)
                {
                    System.IO.Stream tmp = stream;
                    stream = null;
                    tmp.Dispose();
                }
            }

            public void Flush()
            {
                if (stream != null && stream.CanWrite)
                {
                    stream.Flush();
                }
            }

            public System.IO.Stream Stream
            {
                get
                {
                    if (stream == null)
                    {
                        stream = new FileStream(path, owner.fileMode, owner.fileAccess, owner.fileShare);
                    }
                    return stream;
                }
            }

            public string Path
            {
                get { return path; }
            }

            private SegmentedFileStream owner;
            private string path;
            private Stream stream;
        }

        private string path;
        private long segmentSize;
        private List<Segment> segments;
        private FileMode fileMode;
        private FileAccess fileAccess;
        private FileShare fileShare;

        private string zipExtension;
        private char firstExtensionChar;

        #region Constructor, Disponse and etc.
        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedFileStream"/> class.
        /// </summary>
        /// <param name="path">The absolute path to the first segment of the archive.</param>
        /// <param name="mode">One of the <see cref="System.IO.FileMode"/> values that
        /// determines whether the file is created, opened, or overwritten.</param>
        /// <param name="access">A <see cref="System.IO.FileAccess"/> value that specifies whether the file
        /// will be accessed as read-only or read-write. </param>
        /// <param name="share">A <see cref="System.IO.FileShare"/> value that specifies the type
        /// of access that other <see cref="System.IO.FileStream"/> objects have to this file.</param>
        /// <param name="segmentSize">The size of each individual archive segment.
        /// This can be zero(0) which will cause only 1 segment to be used or negative value
        /// which cause to auto calc segment size.</param>
        public SegmentedFileStream(string path, FileMode mode, FileAccess access, FileShare share, long segmentSize)
        {
            this.path = path;
            this.fileMode = mode;
            this.fileAccess = access;
            this.fileShare = share;

            this.segmentSize = segmentSize;
            this.segments = new List<Segment>();

            AutoCalcSegmentSize();
            InitSegments();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.IO.Stream"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Segment segment in this.segments)
                {
                    segment.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// When overridden in a derived class, clears all buffers for this stream and causes any buffered data to be written to the underlying device.
        /// </summary>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
        public override void Flush()
        {
            foreach (Segment segment in this.segments)
            {
                segment.Flush();
            }
        }

        /// <summary>
        /// Gets the segment files.
        /// </summary>
        /// <param name="fileInfo">The file info.</param>
        /// <returns></returns>
        public static FileInfo[] GetSegmentFiles(FileInfo fileInfo)
        {
            DirectoryInfo directoryInfo = fileInfo.Directory;

            string extension = fileInfo.Extension.TrimStart(new char[] { '.' });
            char zipLetter = 'z';
            if (extension.Length > 0)
            {
                zipLetter = extension[0];
            }

            string segmentPattern = Path.ChangeExtension(fileInfo.Name, null) + "." + zipLetter + new string('?', Math.Max(extension.Length - 1, 0));
            return directoryInfo.GetFiles(segmentPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            foreach (Segment segment in this.segments)
            {
                File.Delete(segment.Path);
            }
        }
        #endregion

        #region Segment methods
        /// <summary>
        /// Automatics the calc segment size.
        /// </summary>
        private void AutoCalcSegmentSize()
        {
            if (this.segmentSize < 0)
            {
                string driveFormat = "FAT";
                try
                {
                    FileInfo fileInfo = new System.IO.FileInfo(path);
                    DirectoryInfo root = fileInfo.Directory.Root;

                    DriveInfo driveInfo = new DriveInfo(root.Name);
                    driveFormat = driveInfo.DriveFormat;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("GetDriveFormat Error: " + e.Message);
                }
                switch (driveFormat.ToUpper())
                {
                    case "NTFS":
                        this.segmentSize = 2147483647L * 1024; //2T
                        break;
                    case "FAT32":
                        this.segmentSize = 4294967295L;        //4G
                        break;
                    case "FAT":
                    default:
                        this.segmentSize = 2147483647L;       //2G
                        break;
                }
            }
        }

        /// <summary>
        /// Initializes the segments.
        /// </summary>
        private void InitSegments()
        {
            FileInfo fileInfo = new FileInfo(path);
            DirectoryInfo directoryInfo = fileInfo.Directory;

            FileInfo[] segments;
            if( !fileInfo.Directory.Exists && (fileMode != FileMode.Open) ) 
            {
                directoryInfo.Create();
                segments = new FileInfo[0];
            }
            else
            {
                segments = GetSegmentFiles(fileInfo);
            }

            zipExtension = fileInfo.Extension.TrimStart(new char[] { '.' });
            firstExtensionChar = 'z';
            if (zipExtension.Length > 0)
            {
                firstExtensionChar = zipExtension[0];
            }
            
            switch (fileMode)
            {
                case FileMode.Create:
                case FileMode.Truncate:
                    foreach (FileInfo fi in segments)
                    {
                        fi.Delete();
                    }
                    this.fileMode = FileMode.Create;
                    break;
                case FileMode.CreateNew:
                    if (segments.Length > 0)
                    {
                        throw new MobileIOException(string.Format("File '{0}' Exists.", segments[0]));
                    }
                    break;
                case FileMode.Append:
                    throw new ArgumentException(null, "fileMode");
                case FileMode.Open:
                case FileMode.OpenOrCreate:
                    SortedList<int, FileInfo> sortedFileInfos = new SortedList<int, FileInfo>();
                    foreach (FileInfo fi in segments)
                    {
                        string extension = fi.Extension.TrimStart(new char[] { '.' });
                        if (string.Equals(extension, this.zipExtension, StringComparison.InvariantCultureIgnoreCase))
                        {
                            Segment zipSegment = AddFirstSegment();
                            length += fi.Length;
                        }

                        string suffix = extension.TrimStart(new char[] { Char.ToUpper(this.firstExtensionChar), Char.ToLower(this.firstExtensionChar) });
                        int index;
                        if (Int32.TryParse(suffix, out index))
                        {
                            sortedFileInfos.Add(index, fi);
                        }
                    }

                    if (sortedFileInfos.Count > 0)
                    {
                        if (this.segments.Count > 0)
                        {
                            this.segmentSize = this.segments[0].Stream.Length;
                            foreach (KeyValuePair<int, FileInfo> value in sortedFileInfos)
                            {
                                Segment segment = new Segment(this, value.Value.FullName);
                                this.segments.Add(segment);
                                length += value.Value.Length;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the first segment.
        /// </summary>
        /// <returns></returns>
        private Segment AddFirstSegment()
        {
            if (segments.Count == 0)
            {
                Segment segment = new Segment(this, path);
                this.segments.Add(segment);
                return segment;
            }
            return this.segments[0];
        }

        /// <summary>
        /// Gets the segment.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private Segment GetSegment(int index)
        {
            if (index == 0)
            {
                return AddFirstSegment();
            }

            int count = this.segments.Count;
            if (index >= count)
            {
                Segment oldLast = this.segments[count - 1];
                oldLast.Flush();

                for (int i = count; i <= index; i++)
                {
                    string n = Path.ChangeExtension(this.path, string.Format(this.firstExtensionChar + "{0:D2}", i));
                    Segment segment = new Segment(this, n);
                    this.segments.Add(segment);
                }
            }
            return this.segments[index];
        }

        /// <summary>
        /// Gets the current segment.
        /// </summary>
        /// <param name="segPosition">The seg position.</param>
        /// <returns></returns>
        private Segment GetCurrentSegment(out long segPosition)
        {
            int segIndex = 0;

            if (segmentSize > 0)
            {
                segIndex = (int)(position / segmentSize);
                segPosition = position % segmentSize;
            }
            else
            {
                segPosition = position;
            }
            return GetSegment(segIndex);
        }
        #endregion

        #region Stream
        /// <summary>
        /// When overridden in a derived class, reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between <paramref name="offset"/> and (<paramref name="offset"/> + <paramref name="count"/> - 1) replaced by the bytes read from the current source.</param>
        /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin storing the data read from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
        /// <returns>
        /// The total number of bytes read into the buffer. This can be less
        /// than the number of bytes requested if that many bytes are not currently
        /// available, or zero (0) if the end of the stream has been reached.
        /// </returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            int remaining = count;

            do
            {
                long segPositon;

                Stream stream = this.GetCurrentSegment(out segPositon).Stream;
                if (segPositon != stream.Position)
                {
                    stream.Position = segPositon;
                }
                long freeBytes = segmentSize - segPositon;
                if (!CanWrite)
                {
                    freeBytes = stream.Length - segPositon;
                }
                if (segmentSize <= 0)
                {
                    freeBytes = long.MaxValue;
                }

                int readCount;
                if (remaining <= freeBytes)
                {
                    readCount = stream.Read(buffer, offset, remaining);
                }
                else
                {
                    readCount = stream.Read(buffer, offset, (int)freeBytes);
                }

                if (readCount > 0)
                {
                    total += readCount;
                    remaining -= readCount;
                    offset += readCount;
                    this.position += readCount;
                }
                else
                {
                    break;
                }
            } while (remaining > 0);

            return total;
        }

        /// <summary>
        /// When overridden in a derived class, sets the position within the current stream.
        /// </summary>
        /// <param name="offset">A byte offset relative to the <paramref name="origin"/> parameter.</param>
        /// <param name="origin">A value of type <see cref="T:System.IO.SeekOrigin"/> indicating the reference point used to obtain the new position.</param>
        /// <returns>
        /// The new position within the current stream.
        /// </returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            long tempPosition = this.position;
            long endPosition = tempPosition;

            switch (origin)
            {
                case SeekOrigin.Begin:
                    endPosition = offset;
                    break;
                case SeekOrigin.Current:
                    endPosition += offset;
                    break;
                case SeekOrigin.End:
                    endPosition = this.length + offset;
                    break;
            }

            if (endPosition < 0)
                throw new MobileIOException("An attempt was made to move the position before the beginning of the stream.");

            this.position = endPosition;

            return endPosition;
        }

        /// <summary>
        /// When overridden in a derived class, sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        public override void SetLength(long value)
        {
            length = value;
        }

        /// <summary>
        /// When overridden in a derived class, writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies <paramref name="count"/> bytes from <paramref name="buffer"/> to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            int remaining = count;

            do
            {
                long segPosition;
                Stream stream = this.GetCurrentSegment(out segPosition).Stream;

                stream.Position = segPosition;

                long freeBytes = segmentSize - segPosition;

                if (segmentSize <= 0)
                {
                    freeBytes = long.MaxValue;
                }

                int writeCount;
                if (remaining <= freeBytes)
                {
                    writeCount = remaining;
                    stream.Write(buffer, offset, remaining);
                }
                else
                {
                    writeCount = (int)freeBytes;
                    stream.Write(buffer, offset, writeCount);
                }

                remaining -= writeCount;
                offset += writeCount;
                this.position += writeCount;

                if (this.position > this.length)
                {
                    this.length = this.position;
                }
            } while (remaining > 0);
        }

        #region IZipSegmentStream Members
        /// <summary>
        /// Gets a value indicating whether [need segment].
        /// </summary>
        /// <value><c>true</c> if [need segment]; otherwise, <c>false</c>.</value>
        public bool NeedSegment
        {
            get { return this.segmentSize > 0; }
        }
        /// <summary>
        /// Gets the index of the segment.
        /// </summary>
        /// <value>The index of the segment.</value>
        public int SegmentIndex
        {
            get
            {
                int index = 0;
                if (segmentSize > 0)
                {
                    index = (int)(this.position / this.segmentSize);
                }
                return index;
            }
        }
        #endregion

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports reading.
        /// </summary>
        /// <value></value>
        /// <returns>true if the stream supports reading; otherwise, false.
        /// </returns>
        public override bool CanRead
        {
            get { return (this.fileAccess & FileAccess.Read) == FileAccess.Read; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports seeking.
        /// </summary>
        /// <value></value>
        /// <returns>true if the stream supports seeking; otherwise, false.
        /// </returns>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports writing.
        /// </summary>
        /// <value></value>
        /// <returns>true if the stream supports writing; otherwise, false.
        /// </returns>
        public override bool CanWrite
        {
            get { return (this.fileAccess & FileAccess.Write) == FileAccess.Write; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the length in bytes of the stream.
        /// </summary>
        /// <value></value>
        /// <returns>A long value representing the length of the stream in bytes.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">A class derived from Stream does not support seeking.
        /// </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed.
        /// </exception>
        public override long Length
        {
            get
            {
                return this.length;
            }
        }

        private long position;
        private long length;

        /// <summary>
        /// When overridden in a derived class, gets or sets the position within the current stream.
        /// </summary>
        /// <value></value>
        /// <returns>The current position within the stream.
        /// </returns>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs.
        /// </exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support seeking.
        /// </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed.
        /// </exception>
        public override long Position
        {
            get
            {
                return this.position;
            }

            set
            {
                long newPos = Seek(value, SeekOrigin.Begin);
            }
        }
        #endregion
    }
}
