/*
 * Turns a byte stream into plain bytes, applying DES decryption and then Deflate decompression as
 * selected by flag bits in a four-byte header. Read takes a static lock around Decode because
 * Decode clears and refills two static MemoryStreams for every call. ReadSafe falls back to
 * calling Decode directly when Read throws HostProtectionException. When the header's eight key
 * bytes are all zero, the DES key comes from the public key token of the executing assembly,
 * parsed by GetPublicKeyToken. If neither flag is set, Decode returns whatever follows the header
 * unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;

namespace Protection
{
    internal class ResourceDecoder
    {
        // Fields
        private static readonly object syncLock;
        private static readonly int decryptCapacity;
        private static readonly int inflateCapacity;
        /// <summary>
        /// Scratch buffers reused by every Decode call and emptied at its start; the returned array
        /// is a ToArray copy, so callers never hold the shared stream itself.
        /// </summary>
        private static readonly MemoryStream decryptBuffer;
        private static readonly MemoryStream inflateBuffer;
        private static readonly byte reserved;

        // Methods
        static ResourceDecoder()
        {
            decryptCapacity = int.MaxValue;
            inflateCapacity = int.MinValue;
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncLock = new object();
        }

        public ResourceDecoder()
        {
        }

        /// <summary>
        /// Keeps only the text before the first comma of the full name, so "Foo, Culture=neutral"
        /// yields "Foo"; a name without a comma is returned whole.
        /// </summary>
        private static string GetAssemblyShortName(Assembly assembly)
        {
            string name = assembly.FullName;
            int index = name.IndexOf(',');
            if (index >= 0)
            {
                name = name.Substring(0, index);
            }
            return name;
        }

        /// <summary>
        /// Skips the 15 characters of the marker, returns null for a token of "null", and otherwise
        /// parses the next 16 hex digits into a long. On a little-endian host BitConverter emits
        /// the low byte first, so the reversal puts the bytes in the order the digits were written
        /// ("0123456789abcdef" gives 01 23 … ef). Any parse or index failure ends in null.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string name = assembly.FullName;
                int index = name.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = name.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return null;
                }
                index += 15;
                if (name[index] == 'n' || name[index] == 'N')
                {
                    return null;
                }
                string token = name.Substring(index, 16);
                long value = long.Parse(token, NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(value);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }
            return null;
        }

        internal static byte[] Read(Stream stream)
        {
            lock (syncLock)
            {
                return Decode(97L, stream);
            }
        }

        internal static byte[] ReadSafe(long key, Stream stream)
        {
            try
            {
                return Read(stream);
            }
            catch (HostProtectionException)
            {
                return Decode(97L, stream);
            }
        }

        internal static byte[] Decode(long key, Stream stream)
        {
            Stream source = stream;
            MemoryStream result = null;
            // ReadByte returns -1 on an empty stream; (ushort)-1 is 0xFFFF, and its complement
            // truncates to 0, so no flag is set. A first byte of 0xF5 complements to a low byte of
            // 0x0A, setting both bit 2 (decrypt) and bit 8 (inflate).
            ushort flags = (ushort)stream.ReadByte();
            flags = (ushort)~flags;
            // The other three header bytes are read only to move past them.
            for (int i = 1; i < 4; i++)
            {
                stream.ReadByte();
            }

            if ((flags & 2) != 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] iv = new byte[8];
                // After the header come an 8-byte IV and then an 8-byte key; the ciphertext starts
                // right after them.
                stream.Read(iv, 0, 8);
                des.IV = iv;
                byte[] desKey = new byte[8];
                stream.Read(desKey, 0, 8);
                bool emptyKey = true;
                foreach (byte value in desKey)
                {
                    if (value != 0)
                    {
                        emptyKey = false;
                        break;
                    }
                }
                if (emptyKey)
                {
                    desKey = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                des.Key = desKey;

                decryptBuffer.SetLength(0L);
                decryptBuffer.Position = 0L;
                ICryptoTransform transform = des.CreateDecryptor();
                int inputSize = transform.InputBlockSize;
                byte[] output = new byte[transform.OutputBlockSize];
                byte[] input = new byte[transform.InputBlockSize];
                int position = (int)stream.Position;
                // Whole blocks go through TransformBlock only while more than one block remains,
                // so the last 1 to 8 bytes always reach TransformFinalBlock, which removes the
                // padding. With ciphertext starting at 20 and a length of 44, blocks at 20 and 28
                // are looped and the final 8 bytes at 36 are finished.
                while (position + inputSize < stream.Length)
                {
                    stream.Read(input, 0, inputSize);
                    int written = transform.TransformBlock(input, 0, inputSize, output, 0);
                    decryptBuffer.Write(output, 0, written);
                    position += inputSize;
                }
                stream.Read(input, 0, (int)(stream.Length - position));
                byte[] finalBlock = transform.TransformFinalBlock(input, 0, (int)(stream.Length - position));
                decryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                // Decompression below reads from the decrypted bytes, rewound to their start,
                // instead of the original stream.
                source = decryptBuffer;
                source.Position = 0L;
                result = decryptBuffer;
            }

            if ((flags & 8) != 0)
            {
                try
                {
                    inflateBuffer.SetLength(0L);
                    inflateBuffer.Position = 0L;
                    // Without decryption, source is still the original stream, positioned just
                    // past the header.
                    DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);
                    int chunkSize = 1000;
                    byte[] chunk = new byte[chunkSize];
                    int read;
                    do
                    {
                        read = inflater.Read(chunk, 0, chunkSize);
                        if (read > 0)
                        {
                            inflateBuffer.Write(chunk, 0, read);
                        }
                    } while (read >= chunkSize);
                    // On any exception, result keeps the decrypted buffer, or null when there was
                    // none.
                    result = inflateBuffer;
                }
                catch (Exception)
                {
                }
            }

            if (result != null)
            {
                return result.ToArray();
            }

            // Reached only when no flag produced a result: the remaining bytes of the original
            // stream are copied out, giving an empty array for an empty stream.
            byte[] rest = new byte[stream.Length - stream.Position];
            stream.Read(rest, 0, rest.Length);
            return rest;
        }
    }
}
