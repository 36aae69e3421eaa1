/*
 * Reads and writes integers and floating-point values in a byte order chosen per instance, so a
 * stream's byte order need not match the platform's. EndianAwareBinaryReader overrides
 * BinaryReader's multi-byte reads. Each one fills a private 8-byte buffer from the base stream,
 * then decodes it with a public static helper that assembles the value by shifting bytes.
 * EndianAwareBinaryWriter mirrors this: it encodes into its own 8-byte buffer with static helpers
 * and writes the filled prefix to the output stream. The static helpers take any array and offset,
 * so other code can patch integers inside existing header arrays without a stream.
 */
#define TRACE

using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace A
{
	/// <summary>
	/// The constructor discards its argument, so instances carry no state.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}

namespace Syromex.iTunes
{
	/// <summary>
	/// 支持大小端设置的BinaryReader
	/// </summary>
	public partial class EndianAwareBinaryReader : BinaryReader
	{
		/// <summary>
		/// Byte order used by every override. Only Endian.Little selects the little-endian
		/// branches; any other value falls through to the big-endian ones.
		/// </summary>
		private Endian endian;
		/// <summary>
		/// Scratch space shared by all reads. Eight bytes covers the widest values (long, ulong,
		/// double), so FillMyBuffer must never be asked for more. Each override decodes before
		/// returning, so the next read cannot disturb a value already returned.
		/// </summary>
		private byte[] buffer = new byte[8];

		/// <summary>
		/// 该构造函数用来初始化BinaryReader
		/// </summary>
		/// <param name="input">要读取的流</param>
		/// <param name="encoding">字符编码</param>
		/// <param name="endian">编码字节顺序</param>
		public EndianAwareBinaryReader(Stream input, Encoding encoding, Endian endian)
			: base(input, encoding)
		{
			this.endian = endian;
		}

		/// <summary>
		/// 该构造函数用来初始化BinaryReader，字符编码使用UTF8
		/// </summary>
		/// <param name="input">要读取的流</param>
		/// <param name="endian">编码字节顺序</param>
		public EndianAwareBinaryReader(Stream input, Endian endian)
			: this(input, Encoding.UTF8, endian)
		{
		}

		public override double ReadDouble()
		{
			this.FillMyBuffer(8);
			// Decoding goes to the static ReadDouble overload on the freshly filled buffer, the
			// same pattern the other overrides use.
			return EndianAwareBinaryReader.ReadDouble(this.buffer, 0, this.endian);
		}

		public static short ReadInt16(byte[] buffer, int startIndex, Endian endian)
		{
			// Example: bytes 0x01 0x02 give 0x0201 = 513 when little-endian and 0x0102 = 258
			// otherwise. Bytes are promoted to int before shifting, and the cast to short keeps
			// the low 16 bits, so 0xFF 0xFF yields -1.
			switch (endian)
			{
				case Endian.Little:
					return (short)((int)buffer[startIndex] | (int)buffer[1 + startIndex] << 8);
				default:
					return (short)((int)buffer[1 + startIndex] | (int)buffer[startIndex] << 8);
			}
		}

		public override short ReadInt16()
		{
			this.FillMyBuffer(2);
			return EndianAwareBinaryReader.ReadInt16(this.buffer, 0, this.endian);
		}

		public static int ReadInt32(byte[] buffer, int startIndex, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					return (int)buffer[startIndex] | (int)buffer[1 + startIndex] << 8 | (int)buffer[2 + startIndex] << 16 | (int)buffer[3 + startIndex] << 24;
				default:
					// The big-endian branch reads the same four bytes with buffer[startIndex] as
					// the most significant. The shift by 24 can set the sign bit, which is how
					// negative values come back.
					return (int)buffer[3 + startIndex] | (int)buffer[2 + startIndex] << 8 | (int)buffer[1 + startIndex] << 16 | (int)buffer[startIndex] << 24;
			}
		}

		public override int ReadInt32()
		{
			this.FillMyBuffer(4);
			return EndianAwareBinaryReader.ReadInt32(this.buffer, 0, this.endian);
		}

		public static long ReadInt64(byte[] buffer, int startIndex, Endian endian)
		{
			uint num2;
			uint num3;
			switch (endian)
			{
				case Endian.Little:
					// Each half is built as uint so that widening to ulong zero-extends. Building
					// them as int would sign-extend the low word and spoil the high 32 bits when
					// combined with OR. Example: little-endian bytes FF FF FF FF 00 00 00 00 give
					// num2 = 0xFFFFFFFF and num3 = 0, so the result is 4294967295.
					num2 = ((((uint)buffer[startIndex] | (uint)buffer[1 + startIndex] << 8) | (uint)buffer[2 + startIndex] << 16) | (uint)buffer[3 + startIndex] << 24);
					num3 = ((((uint)buffer[4 + startIndex] | (uint)buffer[5 + startIndex] << 8) | (uint)buffer[6 + startIndex] << 16) | (uint)buffer[7 + startIndex] << 24);
					return (long)((ulong)num3 << 32 | (ulong)num2);
				default:
					{
						// Big-endian: the first four bytes form the high word and the last four
						// the low word.
						uint num = ((((uint)buffer[3 + startIndex] | (uint)buffer[2 + startIndex] << 8) | (uint)buffer[1 + startIndex] << 16) | (uint)buffer[startIndex] << 24);
						uint num1 = ((((uint)buffer[7 + startIndex] | (uint)buffer[6 + startIndex] << 8) | (uint)buffer[5 + startIndex] << 16) | (uint)buffer[4 + startIndex] << 24);
						return (long)((ulong)num << 32 | (ulong)num1);
					}
			}
		}

		public override long ReadInt64()
		{
			this.FillMyBuffer(8);
			return EndianAwareBinaryReader.ReadInt64(this.buffer, 0, this.endian);
		}

		public override float ReadSingle()
		{
			this.FillMyBuffer(4);
			return EndianAwareBinaryReader.ReadSingle(this.buffer, 0, this.endian);
		}

		public static ushort ReadUInt16(byte[] buffer, int startIndex, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					return (ushort)((int)buffer[startIndex] | (int)buffer[1 + startIndex] << 8);
				default:
					return (ushort)((int)buffer[1 + startIndex] | (int)buffer[startIndex] << 8);
			}
		}

		public override ushort ReadUInt16()
		{
			this.FillMyBuffer(2);
			return EndianAwareBinaryReader.ReadUInt16(this.buffer, 0, this.endian);
		}

		public static uint ReadUInt32(byte[] buffer, int startIndex, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					// Same byte assembly as ReadInt32, reinterpreted as unsigned, so FF FF FF FF
					// gives 4294967295 instead of -1.
					return (uint)((int)buffer[startIndex] | (int)buffer[1 + startIndex] << 8 | (int)buffer[2 + startIndex] << 16 | (int)buffer[3 + startIndex] << 24);
				default:
					return (uint)((int)buffer[3 + startIndex] | (int)buffer[2 + startIndex] << 8 | (int)buffer[1 + startIndex] << 16 | (int)buffer[startIndex] << 24);
			}
		}

		public override uint ReadUInt32()
		{
			this.FillMyBuffer(4);
			return EndianAwareBinaryReader.ReadUInt32(this.buffer, 0, this.endian);
		}

		public static ulong ReadUInt64(byte[] buffer, int startIndex, Endian endian)
		{
			uint num2;
			uint num3;
			switch (endian)
			{
				case Endian.Little:
					num2 = ((((uint)buffer[startIndex] | (uint)buffer[1 + startIndex] << 8) | (uint)buffer[2 + startIndex] << 16) | (uint)buffer[3 + startIndex] << 24);
					num3 = ((((uint)buffer[4 + startIndex] | (uint)buffer[5 + startIndex] << 8) | (uint)buffer[6 + startIndex] << 16) | (uint)buffer[7 + startIndex] << 24);
					return (ulong)num3 << 32 | (ulong)num2;
				default:
					{
						uint num = ((((uint)buffer[3 + startIndex] | (uint)buffer[2 + startIndex] << 8) | (uint)buffer[1 + startIndex] << 16) | (uint)buffer[startIndex] << 24);
						uint num1 = ((((uint)buffer[7 + startIndex] | (uint)buffer[6 + startIndex] << 8) | (uint)buffer[5 + startIndex] << 16) | (uint)buffer[4 + startIndex] << 24);
						return (ulong)num << 32 | (ulong)num1;
					}
			}
		}

		public override ulong ReadUInt64()
		{
			this.FillMyBuffer(8);
			return EndianAwareBinaryReader.ReadUInt64(this.buffer, 0, this.endian);
		}

		/// <summary>
		/// Fills the first numBytes bytes of buffer from the base stream or throws
		/// EndOfStreamException. numBytes must be between 1 and 8 to fit the buffer.
		/// </summary>
		private void FillMyBuffer(int numBytes)
		{
			int index = 0;
			int num2 = 0;
			if (numBytes == 1)
			{
				// One-byte requests go through ReadByte, where -1 signals the end of the stream.
				num2 = this.BaseStream.ReadByte();
				if (num2 == -1)
				{
					throw new EndOfStreamException("Attempted to read past the end of the stream.");
				}
				this.buffer[0] = (byte)num2;
			}
			else
			{
				// Stream.Read may return fewer bytes than asked, so the loop keeps reading into
				// the remaining gap until numBytes are gathered. Example: for numBytes 8, if the
				// first Read returns 5, the second asks for 3 at index 5. A return of 0 means the
				// stream ended, and bytes already consumed are not handed back.
				do
				{
					num2 = this.BaseStream.Read(this.buffer, index, numBytes - index);
					if (num2 == 0)
					{
						throw new EndOfStreamException("Attempted to read past the end of the stream.");
					}
					index += num2;
				}
				while (index < numBytes);
			}
		}

		/// <summary>
		/// 表示编码字节顺序
		/// </summary>
		public Endian Endian
		{
			get
			{
				return endian;
			}
			// A new order applies only to later reads.
			set
			{
				endian = value;
			}
		}
	}

	/// <summary>
	/// 支持大小端设置的BinaryWriter
	/// </summary>
	public partial class EndianAwareBinaryWriter : BinaryWriter
	{
		/// <summary>
		/// Defaults to big-endian, though both constructors overwrite it.
		/// </summary>
		private Endian endian = Endian.Big;
		/// <summary>
		/// Scratch buffer reused by every Write override. Each override fills and emits only its
		/// own prefix (2, 4 or 8 bytes), so stale bytes beyond it are never written.
		/// </summary>
		private byte[] buffer = new byte[8];

		/// <summary>
		/// 该构造函数用来初始化BinaryWriter
		/// </summary>
		/// <param name="output">要写入的流</param>
		/// <param name="encoding">字符编码</param>
		/// <param name="endian">编码字节顺序</param>
		public EndianAwareBinaryWriter(Stream output, Encoding encoding, Endian endian)
			: base(output, encoding)
		{
			this.endian = endian;
		}

		/// <summary>
		/// 该构造函数用来初始化BinaryWriter，字符编码使用UTF8
		/// </summary>
		/// <param name="output">要写入的流</param>
		/// <param name="endian">编码字节顺序</param>
		public EndianAwareBinaryWriter(Stream output, Endian endian)
			: this(output, Encoding.UTF8, endian)
		{
		}

		public override void Write(double value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			// Writes straight to OutStream, so the byte order comes only from the static helper
			// and not from BinaryWriter's own encoding of the value.
			this.OutStream.Write(this.buffer, 0, 8);
		}

		public override void Write(short value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 2);
		}

		public static void Write(byte[] buffer, int offset, short value, Endian endian)
		{
			// Example: 0x0102 is written as 02 01 when little-endian and 01 02 otherwise. The
			// (byte) cast keeps only the low 8 bits after each shift.
			switch (endian)
			{
				case Endian.Little:
					buffer[offset] = (byte)value;
					buffer[1 + offset] = (byte)(value >> 8);
					return;
				default:
					buffer[1 + offset] = (byte)value;
					buffer[offset] = (byte)(value >> 8);
					return;
			}
		}

		public override void Write(int value)
		{
			EndianAwareBinaryWriter.WriteInt(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 4);
		}

		/// <summary>
		/// Named WriteInt rather than Write. The node collections and Hohm use it to rewrite counts
		/// and fields inside header arrays in place, so the caller must supply at least offset + 4
		/// bytes.
		/// </summary>
		public static void WriteInt(byte[] buffer, int offset, int value, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					buffer[offset] = (byte)value;
					buffer[1 + offset] = (byte)(value >> 8);
					buffer[2 + offset] = (byte)(value >> 16);
					buffer[3 + offset] = (byte)(value >> 24);
					return;
				default:
					// Big-endian stores the most significant byte at offset, so 258 becomes 00 00
					// 01 02.
					buffer[offset + 3] = (byte)value;
					buffer[offset + 2] = (byte)(value >> 8);
					buffer[offset + 1] = (byte)(value >> 16);
					buffer[offset] = (byte)(value >> 24);
					return;
			}
		}

		public override void Write(long value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 8);
		}

		/// <summary>
		/// A right shift on a negative long fills with ones, but only the low byte of each shift is
		/// kept, so -1 becomes eight 0xFF bytes in either order.
		/// </summary>
		public static void Write(byte[] buffer, int offset, long value, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					buffer[offset] = (byte)value;
					buffer[1 + offset] = (byte)(value >> 8);
					buffer[2 + offset] = (byte)(value >> 16);
					buffer[3 + offset] = (byte)(value >> 24);
					buffer[4 + offset] = (byte)(value >> 32);
					buffer[5 + offset] = (byte)(value >> 40);
					buffer[6 + offset] = (byte)(value >> 48);
					buffer[7 + offset] = (byte)(value >> 56);
					return;
				default:
					buffer[7 + offset] = (byte)value;
					buffer[6 + offset] = (byte)(value >> 8);
					buffer[5 + offset] = (byte)(value >> 16);
					buffer[4 + offset] = (byte)(value >> 24);
					buffer[3 + offset] = (byte)(value >> 32);
					buffer[2 + offset] = (byte)(value >> 40);
					buffer[1 + offset] = (byte)(value >> 48);
					buffer[offset] = (byte)(value >> 56);
					return;
			}
		}

		public override void Write(float value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 4);
		}

		public override void Write(ushort value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 2);
		}

		public static void Write(byte[] buffer, int offset, ushort value, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					buffer[offset] = (byte)value;
					buffer[1 + offset] = (byte)(value >> 8);
					return;
				default:
					buffer[1 + offset] = (byte)value;
					buffer[offset] = (byte)(value >> 8);
					return;
			}
		}

		public override void Write(uint value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 4);
		}

		public static void Write(byte[] buffer, int offset, uint value, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					buffer[offset] = (byte)value;
					buffer[1 + offset] = (byte)(value >> 8);
					buffer[2 + offset] = (byte)(value >> 16);
					buffer[3 + offset] = (byte)(value >> 24);
					return;
				default:
					buffer[3 + offset] = (byte)value;
					buffer[2 + offset] = (byte)(value >> 8);
					buffer[1 + offset] = (byte)(value >> 16);
					buffer[offset] = (byte)(value >> 24);
					return;
			}
		}

		public override void Write(ulong value)
		{
			EndianAwareBinaryWriter.Write(this.buffer, 0, value, this.endian);
			this.OutStream.Write(this.buffer, 0, 8);
		}

		public static void Write(byte[] buffer, int offset, ulong value, Endian endian)
		{
			switch (endian)
			{
				case Endian.Little:
					buffer[offset] = (byte)value;
					buffer[1 + offset] = (byte)(value >> 8);
					buffer[2 + offset] = (byte)(value >> 16);
					buffer[3 + offset] = (byte)(value >> 24);
					buffer[4 + offset] = (byte)(value >> 32);
					buffer[5 + offset] = (byte)(value >> 40);
					buffer[6 + offset] = (byte)(value >> 48);
					buffer[7 + offset] = (byte)(value >> 56);
					return;
				default:
					buffer[7 + offset] = (byte)value;
					buffer[6 + offset] = (byte)(value >> 8);
					buffer[5 + offset] = (byte)(value >> 16);
					buffer[4 + offset] = (byte)(value >> 24);
					buffer[3 + offset] = (byte)(value >> 32);
					buffer[2 + offset] = (byte)(value >> 40);
					buffer[1 + offset] = (byte)(value >> 48);
					buffer[offset] = (byte)(value >> 56);
					return;
			}
		}

		/// <summary>
		/// 表示编码字节顺序
		/// </summary>
		public Endian Endian
		{
			get
			{
				return endian;
			}
			set
			{
				endian = value;
			}
		}
	}
}
