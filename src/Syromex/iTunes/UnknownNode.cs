/*
 * Holds a span of bytes the parser did not recognize, reading up to the given length and writing
 * the bytes back unchanged unless a WriteEvent handler takes over. Its Size is the number of bytes
 * held, which NodesCollection uses to advance and NodeContainer adds into its total length.
 */
namespace Syromex.iTunes
{
    using System.IO;
  
    public class UnknownNode : INode
    {
        byte[] data;
        long offset;

        public UnknownNode()
        { }

        public UnknownNode(byte[] data) => this.data = data;

        public bool Parse(BinaryReader reader, long length)
        {
            offset = reader.BaseStream.Position;
            long available = reader.BaseStream.Length - reader.BaseStream.Position;
            // Reads the smaller of length and the bytes left in the stream, never below zero, so a
            // budget that runs past the end of the file just yields fewer bytes.
            data = reader.ReadBytes((int)System.Math.Max(0L, System.Math.Min(length, available)));
            return true;
        }

        public bool Write(BinaryWriter writer)
        {
            OnWriteEvent(new WriteEventArgs(writer));
            return true;
        }

        protected virtual void OnWriteEvent(WriteEventArgs e)
        {
            // An attached handler replaces the default output entirely. Data is written only when
            // no handler is attached, and nothing is written when Data is null. Size still reports
            // the length of Data either way.
            WriteEventHandler handler = WriteEvent;
            if (handler != null)
                handler(this, e);
            else
                if (data != null)
                e.Writer.Write(data);
        }

        #region INode 成员

        public long Offset => offset;

        public byte[] Data { get => data; set => data = value; }

        public int Size
        {
            get
            {
                if (data != null)
                    return data.Length;
                return 0;
            }
        }

        #endregion

        public event WriteEventHandler WriteEvent;
    }
}
