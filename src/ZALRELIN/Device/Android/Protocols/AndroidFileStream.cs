namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.IO;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// The exchange on the file channel. A request is a DataHeader sent as its 24 bytes in memory
    /// order (little-endian): id, request code, size, offset (the stream position). The phone answers a
    /// read or write request with a ReadResponse or WriteResponse header whose size is the number of
    /// bytes granted and whose code is 0 or an error code; the granted bytes follow the read answer, or
    /// the write request's answer (WriteData). A flush is answered with a FlushResponse once the phone
    /// holds every byte written; a close is not answered. Streams opened by the older send and
    /// receive queries, and MMS parts, carry only the file bytes.
    /// </summary>
    partial class AndroidFileStream
    {
        long writeEnd;

        /// <summary>
        /// FileStreamAccess and FileStreamMode share their codes: Read is read, ReadWrite write and
        /// Create create.
        /// </summary>
        public static AndroidFileStream Create(AndroidDevice device, string deviceFilePath, FileStreamAccess mode,
                                       FileOptions options, long fileSize, int timeout, SyncCompletedHandler completed, object userState)
        {
            return Create(device, deviceFilePath, (FileStreamMode)mode, options, fileSize, timeout, completed, userState);
        }

        /// <summary>
        /// Asks for count bytes from the position; returns the bytes granted, or -1 when refused.
        /// </summary>
        long RequestRead(long count)
        {
            DataHeader answer = Exchange(new DataHeader(id, DataCode.ReadRequest, position, count), DataCode.ReadResponse);
            return answer.code == 0 ? answer.size : -1;
        }

        /// <summary>
        /// Announces count bytes to be written from the position; true when the phone takes them.
        /// </summary>
        bool RequestWrite(long count)
        {
            DataHeader answer = Exchange(new DataHeader(id, DataCode.WriteRequest, position, count), DataCode.WriteResponse);
            writeEnd = position + count;
            return answer.code == 0;
        }

        /// <summary>
        /// Waits until the phone holds what was written. While bytes of a write request are still
        /// to come, the phone takes no header, so nothing is asked.
        /// </summary>
        public override void Flush()
        {
            if (CanWrite && HasHeaders && position >= writeEnd)
            {
                DataHeader answer = Exchange(new DataHeader(id, DataCode.FlushRequest, position, 0), DataCode.FlushResponse);
                if (answer.code != 0)
                {
                    throw new MobileIOException(string.Format("Flush stream exception: {0}", answer.code), answer.code);
                }
            }
        }

        bool HasHeaders
        {
            get { return device.SupportStreamMode && !mmsFileRequest; }
        }

        void CloseSession()
        {
            if (filesession.IsConnected && HasHeaders)
            {
                try
                {
                    Send(new DataHeader(id, DataCode.CloseRequest, position, 0));
                }
                catch (IOException)
                {
                }
            }
        }

        DataHeader Exchange(DataHeader request, DataCode expect)
        {
            Send(request);
            byte[] buf = new byte[DataHeader.SizeOfDataHeader];
            Stream stream = filesession.Stream;
            for (int read = 0, n; read < buf.Length; read += n)
            {
                n = stream.Read(buf, read, buf.Length - read);
                if (n <= 0)
                {
                    throw new MobileIOException("File channel closed.");
                }
            }
            DataHeader answer = FromBytes(buf);
            if (answer.type != expect)
            {
                throw new MobileIOException(string.Format("File channel answered {0} to {1}", answer.type, request.type));
            }
            return answer;
        }

        void Send(DataHeader header)
        {
            Stream stream = filesession.Stream;
            stream.Write(ToBytes(header), 0, DataHeader.SizeOfDataHeader);
            stream.Flush();
        }

        internal static unsafe byte[] ToBytes(DataHeader header)
        {
            byte[] buf = new byte[DataHeader.SizeOfDataHeader];
            fixed (byte* p = buf)
            {
                *(DataHeader*)p = header;
            }
            return buf;
        }

        internal static unsafe DataHeader FromBytes(byte[] buf)
        {
            fixed (byte* p = buf)
            {
                return *(DataHeader*)p;
            }
        }
    }
}
