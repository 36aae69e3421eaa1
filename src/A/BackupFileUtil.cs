/*
 * Unpacks a stream whose first byte, after bitwise inversion, holds flags: bit 2 means the rest is
 * DES-decrypted with an IV and key stored in the stream, and bit 8 means the data is then
 * deflate-decompressed. Results are staged in two static MemoryStreams that every call shares, so
 * DecryptByte serializes calls through ObjLock. DecryptByteGuarded runs the same core without the
 * lock if the locked call raises HostProtectionException. When neither flag is set, the unread
 * remainder of the input is returned as it is.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace A
{
    internal class BackupFileUtil
    {
        private static readonly object ObjLock;
        /// <summary>
        /// Holds the decrypted bytes. It is cleared at the start of each decryption and becomes the
        /// deflate input when both flags are set.
        /// </summary>
        private static readonly MemoryStream m_StreamRestore;
        private static readonly MemoryStream m_StreamRestore_Decompress;

        static BackupFileUtil()
        {
            m_StreamRestore = new MemoryStream(0);
            m_StreamRestore_Decompress = new MemoryStream(0);
            ObjLock = new object();
        }

        /// <summary>
        /// Turns the 16 hex digits after PublicKeyToken= in the assembly's full name into 8 bytes.
        /// Returns null when the token is absent, when it starts with n or N, or when any step
        /// throws.
        /// </summary>
        private static byte[] GetPublicKeyByRuntime(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                    index = fullName.IndexOf("publickeytoken=");
                if (index < 0)
                    return null;

                // 15 is the length of "PublicKeyToken=", so index now points at the first token
                // character.
                index += 15;
                if (fullName[index] == 'n' || fullName[index] == 'N')
                    return null;

                string token = fullName.Substring(index, 16);
                long value = long.Parse(token, System.Globalization.NumberStyles.HexNumber);
                byte[] key = BitConverter.GetBytes(value);
                // On a little-endian machine BitConverter emits the low byte first, so reversing
                // restores digit order: token 0011223344556677 yields bytes 00 11 22 33 44 55 66
                // 77.
                Array.Reverse(key);
                return key;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The lock is needed because DecryptByteCore clears and refills the shared static
        /// MemoryStreams.
        /// </summary>
        internal static byte[] DecryptByte(System.IO.Stream iStream)
        {
            lock (ObjLock)
                return DecryptByteCore(97, iStream);
        }

        /// <summary>
        /// The leng argument is not used by either path.
        /// </summary>
        internal static byte[] DecryptByteGuarded(long leng, System.IO.Stream iStream)
        {
            try
            {
                return DecryptByte(iStream);
            }
            catch (System.Security.HostProtectionException)
            {
                return DecryptByteCore(97, iStream);
            }
        }

        /// <summary>
        /// Reads the property byte, then decrypts and decompresses the remaining data as flagged.
        /// </summary>
        /// <param name="leng">leng==97</param>
        /// <param name="iStream"></param>
        /// <returns></returns>
        internal static byte[] DecryptByteCore(long leng, System.IO.Stream iStream)
        {

            System.IO.Stream OStream = iStream;
            MemoryStream res = null;
            #region GetPropertyBit

            // The header is four bytes. Only the first one carries flags, after inversion; the
            // other three are skipped. For example, byte 0xF5 inverts to 0x0A, which sets bits 2
            // and 8. At end of stream ReadByte gives -1, which casts and inverts to 0, so no flag
            // is set.
            ushort propertyInt = (ushort)iStream.ReadByte();
            propertyInt = (ushort)~propertyInt;

            for (int i = 1; i < 4; i++)
                iStream.ReadByte();
            #endregion

            #region Decryption
            if ((propertyInt & 2) != 0)
            {
                System.Security.Cryptography.DESCryptoServiceProvider desc = new System.Security.Cryptography.DESCryptoServiceProvider();
                // After the header the stream holds an 8-byte IV, then an 8-byte key, then the
                // ciphertext up to the end of the stream.
                byte[] IV = new byte[8];
                iStream.Read(IV, 0, IV.Length);
                desc.IV = IV;

                byte[] key = new byte[8];
                iStream.Read(key, 0, key.Length);
                bool isAllEmpty = true;
                foreach (byte b in key)
                    if (b != 0)
                    {
                        isAllEmpty = false;
                        break;
                    }

                if (isAllEmpty)
                    key = GetPublicKeyByRuntime(Assembly.GetExecutingAssembly());
                desc.Key = key;

                m_StreamRestore.SetLength(0);
                m_StreamRestore.Position = 0;

                ICryptoTransform decryptProvider = desc.CreateDecryptor();

                int inputBlockSize = decryptProvider.InputBlockSize;
                int outputBlockSize = decryptProvider.OutputBlockSize;
                byte[] outBytes = new byte[decryptProvider.OutputBlockSize];
                byte[] inputBytes = new byte[decryptProvider.InputBlockSize];

                int i;
                // Whole blocks are fed while more than one block remains past i, so the last block
                // always goes through TransformFinalBlock. With length 44 and data starting at 20,
                // blocks at 20 and 28 are transformed, the loop stops at i=36, and the last 8
                // bytes go to the final transform.
                for (i = (int)iStream.Position;
                            i + inputBlockSize < iStream.Length;
                            i += inputBlockSize)
                {
                    int j = iStream.Read(inputBytes, 0, inputBlockSize);
                    int count = decryptProvider.TransformBlock(inputBytes, 0, inputBlockSize, outBytes, 0);
                    m_StreamRestore.Write(outBytes, 0, count);
                }
                int k = iStream.Read(inputBytes, 0, (int)(iStream.Length - i));
                byte[] outFinalBytes = decryptProvider.TransformFinalBlock(inputBytes, 0, (int)(iStream.Length - i));
                m_StreamRestore.Write(outFinalBytes, 0, outFinalBytes.Length);

                OStream = m_StreamRestore;
                // The buffer is rewound so that the decompression step reads the decrypted data
                // from its start.
                OStream.Position = 0;

                res = m_StreamRestore;
            }
            #endregion

            #region Decompress
            if ((propertyInt & 8) != 0)
            {
                // If inflating throws, the exception is swallowed and res keeps its earlier value.
                try
                {
                    m_StreamRestore_Decompress.SetLength(0);
                    m_StreamRestore_Decompress.Position = 0;
                    // Reads the decrypted buffer when bit 2 was set, and otherwise the input
                    // stream from its current position, collecting output in 1000-byte chunks.
                    DeflateStream deco = new DeflateStream(OStream, CompressionMode.Decompress);
                    int BYTESIZE = 1000;

                    int numreaded;
                    byte[] values = new byte[BYTESIZE];
                    do
                    {
                        numreaded = deco.Read(values, 0, BYTESIZE);
                        if (numreaded > 0)
                            m_StreamRestore_Decompress.Write(values, 0, numreaded);
                    }
                    while (numreaded > 0);

                    res = m_StreamRestore_Decompress;

                }
                catch (System.Exception) { }
            }
            #endregion

            #region replitesInfo

            // ToArray copies the whole staging stream, so the returned array does not change when
            // the next call clears the shared buffer.
            if (res != null)
                return res.ToArray();

            byte[] info = new byte[iStream.Length - iStream.Position];
            int re = iStream.Read(info, 0, info.Length);

            return info;
            #endregion


        }

    }
}
