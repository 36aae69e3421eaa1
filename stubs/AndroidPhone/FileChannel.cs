// One connection to a file port of the stand-in phone: the stream a "filestream" query opened on that port
// (read, create or write of one file). Requests and answers are the program's AndroidFileStream.DataHeader
// (24 bytes: id, code, size, offset): a read is answered with the bytes granted and then the bytes, a write
// with the grant before the bytes come, a flush once the bytes are in the file; a close ends the stream.
using System;
using System.IO;
using System.Net.Sockets;
using ZALRELIN.Device.Android.Protocols;

namespace AndroidPhone
{
    class FileChannel
    {
        readonly Phone phone;
        readonly TcpClient client;
        readonly string path, file, action;

        public FileChannel(Phone phone, TcpClient client, string path, string action)
        {
            this.phone = phone;
            this.client = client;
            this.path = path;
            file = phone.Local(path);
            this.action = action;
        }

        public void Run()
        {
            long read = 0, written = 0;
            try
            {
                using (FileStream data = new FileStream(file, action == "create" || action == "write" ? FileMode.OpenOrCreate : FileMode.Open, action == "create" || action == "write" ? FileAccess.ReadWrite : FileAccess.Read))
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buf = new byte[AndroidFileStream.DataHeader.SizeOfDataHeader];
                    while (ReadFull(stream, buf, buf.Length))
                    {
                        AndroidFileStream.DataHeader request = AndroidFileStream.FromBytes(buf);
                        long size = request.size, offset = request.offset;
                        AndroidFileStream.DataCode answer;
                        switch (request.type)
                        {
                            case AndroidFileStream.DataCode.ReadRequest: answer = AndroidFileStream.DataCode.ReadResponse; size = Math.Max(0, Math.Min(size, data.Length - offset)); break;
                            case AndroidFileStream.DataCode.WriteRequest: answer = AndroidFileStream.DataCode.WriteResponse; break;
                            case AndroidFileStream.DataCode.FlushRequest: answer = AndroidFileStream.DataCode.FlushResponse; data.Flush(); break;
                            default: return;
                        }
                        byte[] head = AndroidFileStream.ToBytes(new AndroidFileStream.DataHeader(request.id, answer, 0, size));
                        stream.Write(head, 0, head.Length);
                        byte[] bytes = new byte[size];
                        data.Position = offset;
                        if (answer == AndroidFileStream.DataCode.ReadResponse)
                        {
                            data.Read(bytes, 0, bytes.Length);
                            stream.Write(bytes, 0, bytes.Length);
                            read += size;
                        }
                        else if (answer == AndroidFileStream.DataCode.WriteResponse && ReadFull(stream, bytes, bytes.Length))
                        {
                            data.Write(bytes, 0, bytes.Length);
                            written += size;
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            finally
            {
                phone.Log(string.Format("file {0}: {1} bytes read, {2} written", path, read, written));
            }
        }

        static bool ReadFull(Stream stream, byte[] buf, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buf, read, count - read)) <= 0)
                    return false;
            return true;
        }
    }
}
