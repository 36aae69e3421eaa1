/*
 * Captures an Android device screen as a Bitmap by talking directly to the local adb server.
 * GetRawImage opens a TCP connection, selects the device by serial, requests the framebuffer
 * service, reads a version word and a header whose size depends on it, then streams the pixel data
 * into the locked bitmap memory. 16-bit RGB565 frames are copied as they are; other layouts are
 * rewritten pixel by pixel into the byte order Format32bppArgb uses. Requests carry adb's
 * four-hex-digit length prefix and status replies are checked for OKAY.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ZALRELIN.Device.Android
{
    internal class Screenshot
    {
        /// <summary>
        /// The adb server's default port on the host.
        /// </summary>
        private const int C_InternalPort = 5037;

        /// <summary>
        /// Framebuffer header; the offset and length fields are bit positions within one pixel.
        /// </summary>
        private class RawImage
        {
            internal int version;
            internal int bpp;
            internal int size;
            internal int width;
            internal int height;

            internal int red_offset;
            internal int red_length;
            internal int blue_offset;
            private int blue_length;
            internal int green_offset;
            private int green_length;
            internal int alpha_offset;
            internal int alpha_length;

            /// <summary>
            /// Header size in 32-bit words after the version word: 3 for version 16 (size, width,
            /// height) and 12 for version 1; other versions give 0 and ReadHeader rejects them.
            /// </summary>
            internal int GetHeaderSize(int version)
            {
                if (version == 16)
                    return 3;
                if (version == 1)
                    return 12;
                return 0;
            }

            /// <summary>
            /// Version 16 has a fixed RGB565 layout, so only size and dimensions are read. Version
            /// 1 reads twelve ints in the order bpp, size, width, height, then offset and length
            /// for red, blue and green, then alpha; blue comes before green.
            /// </summary>
            internal bool ReadHeader(int pVersion, byte[] buf)
            {
                this.version = pVersion;

                int offset = 0;
                if (this.version == 16)
                {
                    this.bpp = 16;
                    this.size = BitConverter.ToInt32(buf, offset);
                    this.width = BitConverter.ToInt32(buf, offset += 4);
                    this.height = BitConverter.ToInt32(buf, offset += 4);
                    this.red_offset = 11;
                    this.red_length = 5;
                    this.green_offset = 5;
                    this.green_length = 6;
                    this.blue_offset = 0;
                    this.blue_length = 5;
                    this.alpha_offset = 0;
                    this.alpha_length = 0;
                }
                else if (this.version == 1)
                {
                    this.bpp = BitConverter.ToInt32(buf, offset);
                    this.size = BitConverter.ToInt32(buf, offset += 4);
                    this.width = BitConverter.ToInt32(buf, offset += 4);
                    this.height = BitConverter.ToInt32(buf, offset += 4);
                    this.red_offset = BitConverter.ToInt32(buf, offset += 4);
                    this.red_length = BitConverter.ToInt32(buf, offset += 4);
                    this.blue_offset = BitConverter.ToInt32(buf, offset += 4);
                    this.blue_length = BitConverter.ToInt32(buf, offset += 4);
                    this.green_offset = BitConverter.ToInt32(buf, offset += 4);
                    this.green_length = BitConverter.ToInt32(buf, offset += 4);
                    this.alpha_offset = BitConverter.ToInt32(buf, offset += 4);
                    this.alpha_length = BitConverter.ToInt32(buf, offset += 4);
                }
                else
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Send and receive timeout in milliseconds, applied to the socket.
        /// </summary>
        private int timeout;

        internal Screenshot(string serialNumber)
        {
            this.SerialNumber = serialNumber;
            this.timeout = 5000;
        }

        public string SerialNumber { get; private set; }

        public Bitmap GetScreenshot()
        {
            Bitmap b = this.GetRawImage(this.SerialNumber);
            return b;
        }

        /// <summary>
        /// The while loop runs a single pass: each failed step breaks out to the socket cleanup and
        /// yields null if the bitmap was not yet created. Exceptions from Receive during the pixel
        /// transfer are not caught here.
        /// </summary>
        private unsafe Bitmap GetRawImage(string serialNumber)
        {
            Bitmap ret = null;
            Socket socket = CreateSocket(serialNumber);
            while (socket != null)
            {
                // Service request sent on the connection CreateSocket already switched to the
                // device.
                byte[] sendData = FormAdbRequest("framebuffer:");
                bool result = Write(socket, sendData);
                if (!result) break;

                if (!IsResultOkay(socket)) break;

                byte[] data = new byte[4];
                result = Read(socket, data);
                if (!result) break;

                RawImage raw = new RawImage();
                int version = BitConverter.ToInt32(data, 0);
                int headerSize = raw.GetHeaderSize(version);

                // Header words are 4 bytes each: 12 bytes for version 16, 48 for version 1.
                byte[] buf = new byte[headerSize * 4];
                result = Read(socket, buf);
                if (!result)
                {
                    break;
                }

                result = raw.ReadHeader(version, buf);
                // Rejects unknown versions and impossible sizes before any bitmap is allocated.
                if (!result || raw.width <= 0 || raw.height <= 0 || raw.size < 0) break;
                byte[] send = new byte[1];
                result = Write(socket, send);
                if (!result) break;

                // Version 16, or version 1 at 16 bpp, is treated as RGB565 and copied unchanged;
                // every other layout is converted to 32-bit ARGB.
                PixelFormat format = PixelFormat.Format32bppArgb;
                if (raw.version == 16 || (raw.version == 1 && raw.bpp == 16))
                {
                    format = PixelFormat.Format16bppRgb565;
                }

                if (format == PixelFormat.Format32bppArgb)
                {
                    // Conversion reads each colour as one whole byte, so each channel offset must
                    // fall in bytes 0 to 3 and a pixel must have at least one byte.
                    if ((raw.bpp >> 3) < 1
                        || !IsByteOffsetInPixel(raw.red_offset)
                        || !IsByteOffsetInPixel(raw.green_offset)
                        || !IsByteOffsetInPixel(raw.blue_offset)
                        || (raw.alpha_length != 0 && !IsByteOffsetInPixel(raw.alpha_offset)))
                    {
                        break;
                    }
                }

                ret = new Bitmap(raw.width, raw.height, format);
                BitmapData bitmapdata = ret.LockBits(new Rectangle(0, 0, raw.width, raw.height), ImageLockMode.WriteOnly, ret.PixelFormat);

                byte[] buffer = new byte[0x2000];
                int size = raw.size;
                // Stride is negative for bottom-up bitmaps, hence Abs; size is capped at the
                // bitmap memory so the stream never writes past it.
                long capacity = (long)Math.Abs(bitmapdata.Stride) * raw.height;
                if (size > capacity)
                {
                    size = (int)capacity;
                }
                int receivedSize = 0;
                UnmanagedMemoryStream mem = new UnmanagedMemoryStream((byte*)bitmapdata.Scan0, capacity, capacity, FileAccess.ReadWrite);


                // Bytes per pixel and the byte position of each channel; for 32 bpp with offsets
                // 0, 8, 16, 24 this gives 4 and bytes 0, 1, 2, 3 for red, green, blue, alpha.
                int add = raw.bpp >> 3;
                int red_offset = raw.red_offset / 8;
                int green_offset = raw.green_offset / 8;
                int blue_offset = raw.blue_offset / 8;
                int alpha_offset = raw.alpha_offset / 8;
                // Bytes of an incomplete pixel are kept at the start of buffer for the next receive.
                int pending = 0;
                // Room for the converted output of one full buffer: 8192 bytes at 4 bytes per
                // pixel are 2048 pixels, 8192 output bytes.
                byte[] pixels = new byte[buffer.Length / Math.Max(add, 1) * 4];

                while (receivedSize < size)
                {
                    // Receives after any leftover partial pixel so its bytes join the new data.
                    int received = socket.Receive(buffer, pending, buffer.Length - pending, SocketFlags.None);
                    // Bytes beyond the declared or capped size are ignored.
                    if (received > size - receivedSize)
                    {
                        received = size - receivedSize;
                    }
                    receivedSize += received;
                    if (received > 0)
                    {
                        if (format == PixelFormat.Format32bppArgb)
                        {
                            byte r, b, g, a;
                            int i = 0;
                            int o = 0;
                            int avail = pending + received;
                            // Converts each whole pixel into the B,G,R,A byte order that
                            // Format32bppArgb uses in memory. RGB565 data is copied unchanged.
                            while (i + add <= avail && i + 3 < buffer.Length && o + 4 <= capacity - mem.Position)
                            {
                                r = buffer[i + red_offset];
                                g = buffer[i + green_offset];
                                b = buffer[i + blue_offset];
                                // An alpha sharing a byte with a colour, no alpha, or an alpha of
                                // 0 all become fully opaque 255.
                                if (alpha_offset == red_offset || alpha_offset == green_offset || alpha_offset == blue_offset)
                                    a = 255;
                                else
                                    a = raw.alpha_length == 0 ? (byte)255 : buffer[i + alpha_offset];
                                if (a == 0) a = 255;
                                pixels[o] = b;
                                pixels[o + 1] = g;
                                pixels[o + 2] = r;
                                pixels[o + 3] = a;
                                o += 4;
                                i += add;
                            }
                            mem.Write(pixels, 0, o);
                            pending = avail - i;
                            // Moves the leftover partial pixel to the front of the buffer for the
                            // next receive.
                            Buffer.BlockCopy(buffer, i, buffer, 0, pending);
                        }
                        else
                        {
                            // RGB565 bytes go straight into the bitmap, since the version 16
                            // layout matches Format16bppRgb565.
                            mem.Write(buffer, 0, received);
                        }
                    }
                    else
                    {
                        // Receive returned 0: the transfer ended early and the partly filled
                        // bitmap is still returned.
                        break;
                    }
                }

                ret.UnlockBits(bitmapdata);
                break;
            }

            if (socket != null)
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            }

            return ret;
        }

        /// <summary>
        /// Converts a bit offset to a byte index and accepts 0 to 3; bit 24 is byte 3, while bit 32
        /// is byte 4 and fails.
        /// </summary>
        private static bool IsByteOffsetInPixel(int bitOffset)
        {
            int byteOffset = bitOffset / 8;
            return byteOffset >= 0 && byteOffset <= 3;
        }

        /// <summary>
        /// Switches this connection to the device with the given serial; an empty serial sends
        /// nothing and returns false.
        /// </summary>
        private bool SetDevice(Socket socket, string serialNumber)
        {
            if (!string.IsNullOrEmpty(serialNumber))
            {
                string req = "host:transport:" + serialNumber;
                byte[] sendData = FormAdbRequest(req);
                bool result = Write(socket, sendData);
                if (result)
                    return IsResultOkay(socket);
            }
            return false;
        }

        private Socket CreateSocket(string serialNumber)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // 512 KB receive buffer for the framebuffer stream; both timeouts use the 5 s default.
            socket.ReceiveBufferSize = 512 * 1024;
            socket.NoDelay = true;
            socket.SendTimeout = this.timeout;
            socket.ReceiveTimeout = this.timeout;

            try
            {
                // Connection errors propagate to the caller.
                socket.Connect(IPAddress.Loopback, C_InternalPort);
                bool state = SetDevice(socket, serialNumber);
            }
            catch (Exception)
            {
                throw;
            }

            return socket;
        }

        /// <summary>
        /// Prefixes the UTF-8 byte length as four uppercase hex digits: "framebuffer:" is 12 bytes
        /// and becomes "000Cframebuffer:".
        /// </summary>
        private byte[] FormAdbRequest(string req)
        {
            int reqLen = Encoding.UTF8.GetBytes(req).Length;
            string requestMessage = string.Format("{0:X4}{1}", reqLen, req);
            return Encoding.UTF8.GetBytes(requestMessage);
        }

        /// <summary>
        /// Reads four bytes and compares them with the ASCII status OKAY; a read error gives false.
        /// </summary>
        private bool IsResultOkay(Socket socket)
        {
            byte[] data = new byte[4];
            bool result = Read(socket, data);
            if (result)
            {
                string msg = Encoding.ASCII.GetString(data);
                result = (msg == "OKAY");
            }
            return result;
        }

        private bool Read(Socket socket, byte[] data)
        {
            return Read(socket, data, -1);
        }

        /// <summary>
        /// Fills data up to length bytes, where -1 means the whole array. Returns false only when
        /// Receive throws; a 0-byte receive ends the loop early and still returns true.
        /// </summary>
        private bool Read(Socket socket, byte[] data, int length)
        {
            int offset = 0;
            int expectedLength = length != -1 ? length : data.Length;
            try
            {
                while (offset < expectedLength)
                {
                    int count = socket.Receive(data, offset, expectedLength - offset, SocketFlags.None);
                    if (count <= 0)
                    {
                        break;
                    }

                    offset += count;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool Write(Socket socket, byte[] data)
        {
            return Write(socket, data, -1);
        }

        /// <summary>
        /// Same loop for sending: -1 sends the whole array, and the result is false only when Send
        /// throws.
        /// </summary>
        private bool Write(Socket socket, byte[] data, int length)
        {
            int offset = 0;
            int expectedLength = length != -1 ? length : data.Length;

            try
            {
                while (offset < expectedLength)
                {
                    int count = socket.Send(data, offset, expectedLength - offset, SocketFlags.None);
                    if (count <= 0)
                    {
                        break;
                    }

                    offset += count;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
