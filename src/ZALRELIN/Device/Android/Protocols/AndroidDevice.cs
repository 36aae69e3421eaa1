/*
 * Exposes a file on an Android device as a System.IO.Stream. Setup commands go as IQ packets on
 * the device's command session, while file bytes travel over a separate transfer session. Each
 * static factory builds a stream and sends a query carrying that session's RemotePort, then waits
 * for the reply. OnCreate is passed as the reply callback: it records the file length and connects
 * the data socket. When the wait fails, the factory disposes the stream and throws. Read and Write
 * then either request each block (random access) or send one request and stream sequentially, and
 * both advance a shared position. Dispose tears down the transfer session once.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Net.Sockets;
    using System.Timers;
    using ZALRELIN.Common;
    using ZALRELIN.Device.Android.Protocols.Packets;
    using ZALRELIN.Serialization;

    /// <summary>
    /// 作为文件数据的Stream对象
    /// 文件传输部分的Stream类似于Pc仿真中的FileStream。
    /// Create方法会返回"FileStream",但实际是用Socket等方式连接到目标设备上传输。
    /// 目前主要提供Read和Write功能。
    /// </summary>
    partial class AndroidFileStream : System.IO.Stream
    {
        /// <summary>
        /// Owning device; supplies the command Session and the file session, and takes the session
        /// back in Dispose.
        /// </summary>
        AndroidDevice device;
        /// <summary>
        /// Data channel: its RemotePort goes into every setup query, its Stream carries the file
        /// bytes, and its IsConnected gates CanRead, CanWrite, CanSeek, Read and Write.
        /// </summary>
        FileTransferSession filesession;
        string path;
        FileStreamMode mode;
        FileOptions options;
        int id;
        /// <summary>
        /// Offset of the next Read or Write. ReadData and WriteData advance it, and Seek and
        /// SetLength clamp it.
        /// </summary>
        long position;
        /// <summary>
        /// Comes from the create reply in OnCreate or from SetLength; Read returns 0 once position
        /// reaches it.
        /// </summary>
        long length;
        /// <summary>
        /// Makes the teardown in Dispose run once, even if Close, Cancel and Dispose all reach it.
        /// </summary>
        bool cleanup;
        /// <summary>
        /// In sequential mode, true once the single request covering the rest of the file has been
        /// sent, so later calls only move bytes; the legacy factories preset both flags.
        /// </summary>
        bool hasReadRequest;
        bool hasWriteRequest;
        int timeout = 60000;
        bool mmsFileRequest=false;
        /// <summary>
        /// Only captures settings and takes a new file session from the device; nothing is sent
        /// until a factory sends its query.
        /// </summary>
        protected AndroidFileStream(AndroidDevice device, string deviceFilePath, FileStreamMode mode,
                                    FileOptions options, int timeout, bool mmsFileRequest=false)
        {
            this.device = device;
            this.mmsFileRequest = mmsFileRequest;
            // IsMMSSession is a device-wide flag, so each stream constructed overwrites it with
            // its own mmsFileRequest value.
            device.IsMMSSession = MMSFileRequest;
            filesession = device.NewFileSession;
            path = deviceFilePath;
            this.mode = mode;
            // Other option bits are dropped here; for example, Asynchronous | SequentialScan is
            // stored as SequentialScan.
            this.options = options & (FileOptions.RandomAccess | FileOptions.DeleteOnClose | FileOptions.SequentialScan);
            this.timeout = timeout;
            id = 0;
            if ((options & FileOptions.SequentialScan) != FileOptions.SequentialScan)
            {
                options |= FileOptions.RandomAccess;
            }
        }

        /// <summary>
        /// Static lock taken by the common Create, GetMediaThumbnailStream and GetStream, so only
        /// one of these setups runs at a time across all devices; the MMS Create does not take it.
        /// </summary>
        static object syncObject = new object();
        /// <summary>
        /// 新协议的Read Create
        /// </summary>
        public static AndroidFileStream Create(AndroidDevice device, string deviceFilePath, FileStreamAccess mode,
                                            FileOptions options, int timeout, SyncCompletedHandler completed, object userState)
        {
            // Forwards to an eight-argument Create with a file size of 0.
            return Create(device, deviceFilePath, mode, options, 0, timeout, completed, userState);
        }
        /// <summary>
        /// 新协议的Create
        /// </summary>
        [Obsolete]
        public static AndroidFileStream Create(AndroidDevice device, string deviceFilePath, FileStreamMode mode,
                                               FileOptions options, int timeout, SyncCompletedHandler completed, object userState)
        {
            // Forwards to the common Create with fileSize 0L, which is the size sent in the
            // FileStreamQuery.
            return Create(device, deviceFilePath, mode, options, 0L, timeout, completed, userState);
        }
        /// <summary>
        /// 彩信专用
        /// </summary>
        public static AndroidFileStream Create(AndroidDevice device, string deviceFilePath, FileStreamMode mode,
                                       FileOptions options, FileAction fileAction, long fileSize, int timeout, int mediaId,
                                       SyncCompletedHandler completed, object userState)
        {
            // The MMS stream has an empty path and sets mmsFileRequest; its query carries
            // FileAction.initmms, the file size and the media id instead of a path.
            AndroidFileStream stream = new AndroidFileStream(device, string.Empty, mode, options, timeout,true);
            IQPacketType iqtype = IQPacketType.get;
            // Read sends an IQ get; every other mode sends an IQ set.
            if (mode != FileStreamMode.read)
            {
                iqtype = IQPacketType.set;
            }

            IIQAsyncResult result;
            MMSFileStreamQuery query = new MMSFileStreamQuery(FileAction.initmms, fileSize, mediaId);
            result = device.Session.SendIQPacket(new IQPacket(iqtype, query), stream.OnCreate, completed, userState);
            // WaitDone is called here without the timeout argument that the other factories pass.
            if (result.WaitDone())
            {
                //第一次请求返回成功即认为Stream创建成功
                stream.hasWriteRequest = true;
                // Presetting only hasWriteRequest means that, in SequentialScan mode, Write sends
                // data without a request while the first Read still sends one.
                return stream;
            }

            // Disposing first releases the file session before the exception leaves the method.
            stream.Dispose();
            if (result!=null && result.Response != null)
            {
                throw new AndroidFileStreamException(string.Format("Create file stream Exception: {0}", result.Response.ErrorText), result.Response.ErrorCode);
            }
            else
            {
                throw new AndroidFileStreamException("Create file stream Exception");
            }
        }
        /// <summary>
        /// 新协议的Create，创建Stream连接的Common方法。
        /// </summary>
        public static AndroidFileStream Create(AndroidDevice device, string deviceFilePath, FileStreamMode mode,
                                       FileOptions options, long fileSize, int timeout, SyncCompletedHandler completed, object userState)
        {
            lock (syncObject)
            {
                AndroidFileStream stream = CreateStream(device, deviceFilePath, mode, options, fileSize, timeout, completed, userState);
                return stream;
            }
        }

        /// <summary>
        /// Chooses one of three handshakes by device capability and mode and returns on the first
        /// success; every failing path falls through to dispose the stream and throw a
        /// mode-specific exception.
        /// </summary>
        private static AndroidFileStream CreateStream(AndroidDevice device, string deviceFilePath, FileStreamMode mode,
                FileOptions options, long fileSize, int timeout, SyncCompletedHandler completed, object userState)
        {
            AndroidFileStream stream = new AndroidFileStream(device, deviceFilePath, mode, options, timeout);
            IQPacketType iqtype = IQPacketType.get;
            if (mode != FileStreamMode.read)
            {
                iqtype = IQPacketType.set;
            }

            IIQAsyncResult result;
            if (device.SupportStreamMode)
            {
                // Stream mode: one query carries path, mode, port and size, and OnCreate connects
                // the data session when the reply arrives, so no Connect call is made here.
                FileStreamQuery query = new FileStreamQuery(deviceFilePath, mode, stream.filesession.RemotePort, fileSize);
                result = device.Session.SendIQPacket(new IQPacket(iqtype, query), stream.OnCreate, completed, userState);
                if (result.WaitDone(timeout))
                {
                    //第一次请求返回成功即认为Stream创建成功
                    return stream;
                }
            }
            else if (mode == FileStreamMode.read)
            {
                //新协议中，不支持Stream模式时，send和receive命令放到Read方法中，根据不同状态进行调用。
                result = device.Session.SendIQPacket(new IQPacket(iqtype,
                        new ReceiveFileQuery(deviceFilePath, stream.filesession.RemotePort)), null, null, userState);

                // Without stream mode, a read sends ReceiveFileQuery with no reply callback, then
                // connects the session itself before waiting; if Connect fails, the reply is never
                // waited for.
                if (stream.filesession.Connect())
                {
                    if (result.WaitDone(timeout))
                    {
                        // The legacy paths force sequential mode and clear RandomAccess, so
                        // CanSeek is false; with both request flags preset, Read and Write never
                        // send requests of their own.
                        stream.options |= FileOptions.SequentialScan;
                        stream.options &= ~FileOptions.RandomAccess;
                        stream.hasWriteRequest = stream.hasReadRequest = true;
                        return stream;
                    }
                }
            }
            else
            {
                // A legacy write takes two steps: CreateFileQuery must succeed before
                // SendFileQuery announces the size and port, and the SendFileQuery reply goes to
                // OnCreate.
                result = device.Session.SendIQPacket(new IQPacket(iqtype,
                        new CreateFileQuery(deviceFilePath, false)), null, null, userState);

                if (result.WaitDone(timeout))
                {
                    result = device.Session.SendIQPacket(new IQPacket(iqtype, new SendFileQuery(deviceFilePath, fileSize,
                        stream.filesession.RemotePort)), stream.OnCreate, completed, userState);
                    // 等待连接
                    if (stream.filesession.Connect())
                    {
                        if (result.WaitDone(timeout))
                        {
                            stream.options |= FileOptions.SequentialScan;
                            stream.options &= ~FileOptions.RandomAccess;
                            stream.hasWriteRequest = stream.hasReadRequest = true;
                            return stream;
                        }
                    }
                }
            }

            stream.Dispose();
            {
                // Without a device reply, for example after a timeout, code 0 and empty text reach
                // HandleException, which takes its default branch.
                string errormsg = string.Empty;
                int errorCode = 0;
                if (result != null && result.Response != null)
                {
                    errormsg = result.Response.ErrorText;
                    errorCode = result.Response.ErrorCode;
                }
                throw HandleException(mode, deviceFilePath, errorCode, errormsg);
            }
        }

        /// <summary>
        /// Device error codes that HandleException checks; None and UnauthorizedAccess have no case
        /// of their own, so they take its default branch.
        /// </summary>
        public enum DataErrorCode
        {
            None = 0,
            UnauthorizedAccess = 6,
            NotEnoughSpace = 21,
            FileTooLarge = 22,
            FileDoesNotExist = 24,
        }

        /// <summary>
        /// Maps a device code to an exception, for example 21 to MobileNotEnoughSpaceException. Any
        /// unlisted code, such as 6, becomes MobileFileCreateException with the path and device
        /// text in create mode, and MobileFileNotFoundException otherwise. It returns the exception
        /// rather than throwing it, so callers write throw HandleException(...).
        /// </summary>
        static Exception HandleException(FileStreamMode mode, string filePath, int errorCode, string errorText)
        {
            Exception exception;
            switch ((DataErrorCode)errorCode)
            {
                case DataErrorCode.NotEnoughSpace:
                    exception = new MobileNotEnoughSpaceException();
                    break;
                case DataErrorCode.FileTooLarge:
                    exception = new MobileFileTooLargeException();
                    break;
                case DataErrorCode.FileDoesNotExist:
                    exception = new MobileFileNotFoundException();
                    break;
                default:
                    if (mode == FileStreamMode.create)
                    {
                        exception = new MobileFileCreateException(string.Format("Could not create file {0}", filePath)
                             + Environment.NewLine + errorText, errorCode);
                    }
                    else
                    {
                        exception = new MobileFileNotFoundException();
                    }
                    break;
            }
            return exception;
        }

        /// <summary>
        /// 根据媒体ID获取Stream
        /// </summary>
        [Obsolete]
        public static AndroidFileStream GetMediaThumbnailStream(AndroidDevice device, string deviceFilePath, int mediaId,
         ThumbnailType thumbType, int width, int height, int timeout)
        {
            lock (syncObject)
            {
                // Read-only sequential stream for a media thumbnail; OnCreate supplies the length
                // and connects the session when the reply arrives.
                AndroidFileStream stream = new AndroidFileStream(device, deviceFilePath, FileStreamMode.read,
                                 FileOptions.SequentialScan, timeout);

                MediaThumbnailQuery query = new MediaThumbnailQuery(mediaId, deviceFilePath, stream.filesession.RemotePort,
                    thumbType, width, height);

                IIQAsyncResult result = device.Session.SendIQPacket(
                    IQPacketType.get, query, stream.OnCreate, null, null);

                if (result.WaitDone(timeout))
                {
                    return stream;
                }

                stream.Dispose();
                if (result != null)
                {
                    // A request that has not completed is cancelled; a reply that did arrive
                    // supplies its code and text to HandleException.
                    if (!result.IsCompleted)
                    {
                        result.Cancel();
                    }
                    if (result.Response != null)
                    {
                        throw HandleException(FileStreamMode.read, deviceFilePath, result.Response.ErrorCode, result.Response.ErrorText);
                    }
                }

                // No reply: code 0 in read mode maps to MobileFileNotFoundException.
                throw HandleException(FileStreamMode.read, deviceFilePath, 0, string.Empty);
            }
        }

        /// <summary>
        /// 根据来媒体ID获取Stream
        /// </summary>
        public static AndroidFileStream GetStream(AndroidDevice device, FileStreamQuery query, int timeout)
        {
            lock (syncObject)
            {
                // Like the thumbnail factory, but it sends a query built by the caller, and
                // failures throw AndroidFileStreamException instead of HandleException's mapping.
                AndroidFileStream stream = new AndroidFileStream(device, query.path, FileStreamMode.read,
                                 FileOptions.SequentialScan, timeout);

                // Overwrites whatever port the caller put in the query with this stream's session
                // port.
                query.port = stream.filesession.RemotePort;

                IIQAsyncResult result = device.Session.SendIQPacket(IQPacketType.get, query, stream.OnCreate, null, null);

                if (result.WaitDone(timeout))
                {
                    return stream;
                }

                stream.Dispose();
                if (result != null)
                {
                    if (!result.IsCompleted)
                    {
                        result.Cancel();
                    }
                    if (result.Response != null)
                    {
                        throw new AndroidFileStreamException(string.Format("get file stream Exception: {0}", result.Response.ErrorText), result.Response.ErrorCode);
                    }
                }

                throw new AndroidFileStreamException("get file stream Exception");
            }
        }

        /// <summary>
        /// Reply callback for the factories. On a successful reply that parses as
        /// ReceiveFileResponse, it stores the length and calls TryConnect with max 2 and interval
        /// 1000. Any failure sets mode to 0, which makes CanRead, CanWrite and CanSeek false; a
        /// failed connect also rewrites the reply as an error with a text.
        /// </summary>
        void OnCreate(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                ReceiveFileResponse response = e.GetResponse<ReceiveFileResponse>();
                if (response != null)
                {
                    length = response.length;
                    if (!filesession.TryConnect(max: 2, interval: 1000))
                    {
                        e.State = IQResponseType.error;
                        e.ErrorText = "File transport connect failure.";
                        mode = 0;
                    }
                }
                else
                {
                    mode = 0;
                }
            }
            else
            {
                mode = 0;
            }
        }

        /// <summary>
        /// 24-byte header with explicit offsets: id at 0, type at 4, size at 8, and code and offset
        /// both at 16, so they share storage; buff overlays all 24 bytes to read or write the
        /// header as raw bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Size = 24)]
        public unsafe struct DataHeader
        {
            public const int SizeOfDataHeader = 24;


            [System.Runtime.InteropServices.FieldOffset(0)]
            public int id;
            [System.Runtime.InteropServices.FieldOffset(4)]
            public DataCode type;

            [System.Runtime.InteropServices.FieldOffset(16)]
            public int code;
            [System.Runtime.InteropServices.FieldOffset(16)]
            public long offset;

            [System.Runtime.InteropServices.FieldOffset(8)]
            public long size;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public fixed byte buff[SizeOfDataHeader];

            public DataHeader(int id, DataCode type, long offset, long size)
            {
                this.id = id;
                this.type = type;
                this.code = 0;
                // Because offset shares bytes 16 to 23 with code, this assignment overwrites the
                // code = 0 written just before, so the header holds the offset.
                this.offset = offset;
                this.size = size;
            }
        }

        /// <summary>
        /// Values for DataHeader.type: requests are 1, 2, 3 and 7, and responses are 4, 5 and 6.
        /// </summary>
        public enum DataCode
        {
            WriteRequest = 1,
            ReadRequest = 2,
            FlushRequest = 3,
            WriteResponse = 4,
            ReadResponse = 5,
            FlushResponse = 6,
            CloseRequest = 7,
        }

        public void Close(int timeout)
        {
            // Accepts -1 or more; it then does a plain Close, which for a Stream calls
            // Dispose(true).
            if (timeout < -1)
            {
                throw new ArgumentOutOfRangeException("timeout");
            }
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // CloseSession runs first, while the session is still connected; the stream then
            // detaches the session from the device, disconnects it and disposes it.
            if (!cleanup)
            {
                cleanup = true;
                CloseSession();
                device.RemoveTransferSession(filesession);
                filesession.DisConnect();
                filesession.Dispose();
            }
            base.Dispose(disposing);
        }

        public override bool CanRead
        {
            // Needs the read bit of mode; mode 0 set by a failed OnCreate turns this off.
            get { return filesession.IsConnected && (mode & FileStreamMode.read) == FileStreamMode.read; }
        }

        public override bool CanWrite
        {
            get { return filesession.IsConnected && (mode & FileStreamMode.write) == FileStreamMode.write; }
        }

        public override bool CanSeek
        {
            // Only streams that kept RandomAccess can seek; sequential and legacy streams cannot.
            get { return filesession.IsConnected && mode != 0 && ((options & FileOptions.RandomAccess) == FileOptions.RandomAccess); }
        }

        public override int ReadTimeout
        {
            get
            {
                // While a TcpClient exists, the value reflects and updates its socket timeout.
                TcpClient client = filesession.TcpClient;
                if (client != null)
                {
                    return client.ReceiveTimeout;
                }
                else
                {
                    return base.ReadTimeout;
                }
            }
            set
            {
                base.ReadTimeout = value;
                TcpClient client = filesession.TcpClient;
                if (client != null)
                {
                    client.ReceiveTimeout = value;
                }
            }
        }

        public override int WriteTimeout
        {
            get
            {
                TcpClient client = filesession.TcpClient;
                if (client != null)
                {
                    return client.SendTimeout;
                }
                else
                {
                    return base.WriteTimeout;
                }
            }
            set
            {
                base.WriteTimeout = value;
                TcpClient client = filesession.TcpClient;
                if (client != null)
                {
                    client.SendTimeout = value;
                }
            }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                // Goes through Seek, so it throws when CanSeek is false and clamps the same way.
                Seek(value, SeekOrigin.Begin);
            }
        }

        public override long Length
        {
            get { return length; }
        }

        /// <summary>
        /// 设定Read&Write访问的超时
        /// 设定值被传给Socket.ReceiveTimeout/SendTimeout
        /// </summary>
        public override bool CanTimeout
        {
            get { return true; }
        }

        /// <summary>
        /// Sets only the local position; nothing is sent until the next Read or Write. Values below
        /// 0 become 0, and values past length are cut back to length unless the stream is writable.
        /// Example: with length 100 and read-only access, Seek(-10, End) gives 90, and Seek(50,
        /// Current) from 80 gives 130, which is clamped to 100.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (!CanSeek)
            {
                throw new System.InvalidOperationException("This stream not support seek");
            }
            long pos = position;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    pos = offset;
                    break;
                case SeekOrigin.Current:
                    pos += offset;
                    break;
                case SeekOrigin.End:
                    pos = length + offset;
                    break;
            }

            if (pos < 0)
            {
                pos = 0;
            }
            else if (pos > length && !CanWrite)
            {
                pos = length;
            }
            position = pos;

            return position;
        }


        /// <summary>
        /// Random-access read: caps count to the bytes left, asks RequestRead for that many, then
        /// reads the size it reports. Example: with length 1000, position 900 and count 4096, count
        /// becomes 100; a reported size over 100 throws, and 0 or less is returned as is.
        /// </summary>
        int RandomRead(byte[] buf, int offset, int count)
        {
            count = (int)Math.Min(count, Length - position);
            int resize = (int)RequestRead(count);
            if (resize > 0)
            {
                if (resize <= count)
                {
                    resize = ReadData(buf, offset, count, resize);
                }
                else
                {
                    resize = 0;
                    throw new MobileIOException(string.Format("Read stream exception: expect size {0} actual {1}", count, resize));
                }
            }
            return resize;
        }


        /// <summary>
        /// A single network Read can return fewer bytes than asked, so it loops until resize bytes
        /// have arrived or the stream returns 0. Position moves by resize, while the return value
        /// is the number of bytes actually read.
        /// </summary>
        private int ReadData(byte[] buf, int offset, int expect, int resize)
        {
            Stream stream = filesession.Stream;
            int readSize = 0;
            while (readSize < resize)
            {
                int rlen = stream.Read(buf, offset + readSize, resize - readSize);
                if (rlen <= 0)
                {
                    break;
                }
                else
                {
                    readSize += rlen;
                }
            }

            position += resize;
            return readSize;
        }

        /// <summary>
        /// Returns 0 at or past length, and throws ObjectDisposedException with the path when the
        /// session is not connected.
        /// </summary>
        public override int Read(byte[] buf, int offset, int count)
        {
            if (position >= length)
            {
                return 0;
            }
            if (filesession.IsConnected)
            {
                int resize = 0;
                if ((options & FileOptions.SequentialScan) != FileOptions.SequentialScan)
                {
                    resize = RandomRead(buf, offset, count);
                }
                else
                {
                    if (!hasReadRequest)
                    {
                        // A RequestRead result of 0 or more counts as a sent request; for example,
                        // with length 500 and position 0, one request for 500 bytes covers every
                        // later call.
                        hasReadRequest = RequestRead(Length - position) >= 0;
                    }
                    if (hasReadRequest)
                    {
                        count = (int)Math.Min(count, Length - position);
                        resize = ReadData(buf, offset, count, count);
                    }
                }
                return resize;
            }
            else
            {
                throw new System.ObjectDisposedException(path);
            }
        }

        /// <summary>
        /// 发送数据，不判断命令，供2个Write方法调用
        /// </summary>
        public void WriteData(byte[] buf, int offset, int count)
        {
            Stream stream = filesession.Stream;
            stream.Write(buf, offset, count);
            position += count;
            stream.Flush();
        }

        public override void Write(byte[] buf, int offset, int count)
        {
            // A count of 0 or less does nothing, even on a closed stream.
            if (count > 0)
            {
                if (filesession.IsConnected)
                {
                    if ((options & FileOptions.SequentialScan) != FileOptions.SequentialScan)
                    {
                        // Random mode asks RequestWrite for every call and writes nothing when it
                        // returns false.
                        if (RequestWrite(count))
                        {
                            WriteData(buf, offset, count);
                        }
                    }
                    else
                    {
                        if (!hasWriteRequest)
                        {
                            // The single sequential request covers Length - position, the rest of
                            // the size given at creation.
                            hasWriteRequest = RequestWrite(Length - position);
                        }
                        if (hasWriteRequest)
                        {
                            WriteData(buf, offset, count);
                        }
                    }
                }
                else
                {
                    throw new MobileIOException("Stream has been Closed.");
                }
            }
        }

        /// <summary>
        /// Changes only the local length, with no device command, and pulls position back if it now
        /// lies beyond the new length; requires write access.
        /// </summary>
        public override void SetLength(long value)
        {
            if (!CanWrite)
            {
                throw new InvalidOperationException();
            }
            length = value;
            if (position > length)
            {
                position = length;
            }
        }

        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        public bool MMSFileRequest
        {
            get
            {
                return mmsFileRequest;
            }
        }
    }

    #region AndroidFileStreamException

    /// <summary>
    /// IOException that carries the device's error code; the message-only constructor leaves
    /// ErrorCode at 0.
    /// </summary>
    public class AndroidFileStreamException : System.IO.IOException
    {
        private int errorCode;

        public AndroidFileStreamException(string message, int errorCode)
            : base(message)
        {
            this.errorCode = errorCode;
        }

        public AndroidFileStreamException(string message)
            : base(message)
        {
        }

        public int ErrorCode
        {
            get { return errorCode; }
        }
    }

    #endregion
}
