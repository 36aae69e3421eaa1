/*
 * Writes floating-point values by turning their bits into an integer of the same width and writing
 * that in the given byte order.
 */
using System;

namespace Syromex.iTunes
{
	public partial class EndianAwareBinaryWriter
	{
		public static void Write(byte[] buffer, int offset, double value, Endian endian)
		{
			Write(buffer, offset, BitConverter.DoubleToInt64Bits(value), endian);
		}

		public static void Write(byte[] buffer, int offset, float value, Endian endian)
		{
			WriteInt(buffer, offset, BitConverter.ToInt32(BitConverter.GetBytes(value), 0), endian);
		}
	}
}
