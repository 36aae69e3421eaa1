/*
 * Defines what every node in the parsed binary tree offers: reading itself from a stream, writing
 * itself back, and reporting its offset and size.
 */
using System.IO;
namespace Syromex.iTunes
{
    public interface INode
    {
        /// <summary>
        /// 获取节点的偏移量
        /// </summary>
        long Offset { get; }

        /// <summary>
        /// 获取节点的大小
        /// </summary>
        int Size { get; }

        bool Parse(BinaryReader reader, long length);
        bool Write(BinaryWriter writer);
    }
}
