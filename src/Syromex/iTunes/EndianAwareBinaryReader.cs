/*
 * Reads floating-point values by reading an integer of the same width in the given byte order and
 * reinterpreting its bits unchanged.
 */
using System;

namespace Syromex.iTunes
{
	public partial class EndianAwareBinaryReader
	{
		public static double ReadDouble(byte[] buffer, int startIndex, Endian endian)
		{
			return BitConverter.Int64BitsToDouble(ReadInt64(buffer, startIndex, endian));
		}

		public static float ReadSingle(byte[] buffer, int startIndex, Endian endian)
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(ReadInt32(buffer, startIndex, endian)), 0);
		}
	}
}
