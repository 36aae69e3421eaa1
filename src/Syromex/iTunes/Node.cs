namespace Syromex.iTunes
{
    using System;
    using System.IO;

    /// <summary>
    /// A tagged record with no children: signature, total length (eight plus the header), then the
    /// header bytes. The list records (htlm, hplm...) hold their item count in the first four.
    /// </summary>
    public class Node : INode
    {
        string signature;
        byte[] header;
        long offset;

        /// <summary>
        /// Expects the reader just past the four-byte signature, like NodeContainer.Parse.
        /// </summary>
        public bool Parse(BinaryReader reader, long length)
        {
            offset = reader.BaseStream.Position;
            int totalLength = reader.ReadInt32();
            long available = reader.BaseStream.Length - reader.BaseStream.Position;
            header = reader.ReadBytes((int)Math.Max(0L, Math.Min(totalLength - 8, Math.Min(length - 8, available))));
            return true;
        }

        public bool Write(BinaryWriter writer)
        {
            Util.WriteSignature(writer, Signature);
            writer.Write(Size);
            writer.Write(header);
            return true;
        }

        public string Signature { get => signature; internal set => signature = value; }

        public byte[] Header { get => header; set => header = value; }

        public long Offset => offset;

        public int Size => 8 + header.Length;
    }
}
