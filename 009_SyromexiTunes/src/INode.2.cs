/*
 * Contract for a node that parses from a reader given a length, writes itself, and reports its
 * offset and size.
 */
using System.IO;


namespace Syromex.iTunes
{
    public interface INode
    {
        bool Parse(BinaryReader reader, long length);

        bool Write(BinaryWriter witer);

        long Offset { get; }

        int Size { get;}
    }
}
