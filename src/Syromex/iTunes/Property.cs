/*
 * Models a "hohm" node. Hohm owns a NodeContainer with that signature whose header is three 32-bit
 * integers in the given byte order: the kind at offset 0, Order at 4 and Unkown2 at 8. Property
 * adds a value held in the container's first child, an UnknownNode whose bytes are either raw data
 * or a string record. A string record is a 16-byte prefix, with the encoding flag at offset 0 and
 * the text's byte length at offset 4, followed by the encoded text. Readers take the length from
 * the prefix and the text from the end of the data. Writers replace the child's bytes, or create
 * the child when there is none.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;


namespace Syromex.iTunes
{
	public class Property : Hohm, IItem
	{
		public Property(INode node, Endian endian)
			: base(node, endian)
		{
		}


		public Property(HohmKind kind, PropertyEncoding encodingFlag, string value, Endian endian)
			: base(kind, 2, 0, endian)
		{
			SetStringValue(encodingFlag, value);
		}

		public Property(HohmKind type, byte[] data, Endian endian)
			: base(type, 0, 0, endian)
		{
			SetBytesValue(data);
		}

		public void SetStringValue(string value)
		{
			// Re-encodes with the flag already stored, so the property keeps its encoding.
			// Existing content is required, because ReadEncoding goes through Content.
			SetStringValue(this.ReadEncoding(), value);
		}

		/// <summary>
		/// 获取当前属性值（字符串）
		/// </summary>
		public string GetStringValue()
		{
			UnknownNode content = this.Content;
			// Example: "ab" stored as big-endian Unicode gives 20 bytes with length 4 at offset 4,
			// so the text is decoded from offset 20 - 4 = 16.
			int length = EndianAwareBinaryReader.ReadInt32(content.Data, 4, endian);
			//添加编码判断
			//若编码不是 Unicode，则以该编码来读取内存
			try
			{
				return GetEncoding(ReadEncoding()).GetString(content.Data, content.Data.Length - length, length);
			}
			catch (Exception e)
			{
				//DEBUG输出调试信息
				try
				{
					// If decoding with the recorded encoding throws, the same bytes are decoded
					// with Encoding.Default. If that throws too, "unknown" is returned, so
					// decoding errors never escape; errors from Content above still do.
					Trace.WriteLine(e);
					return System.Text.Encoding.Default.GetString(content.Data, content.Data.Length - length, length);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);

					return "unknown";
				}

			}
		}

		public void SetBytesValue(byte[] value)
		{
			// When a child exists, it takes the caller's array itself, without copying. Otherwise
			// a new child is appended.
			if (data != null && data.Children.Count > 0)
			{
				UnknownNode node = (UnknownNode)data.Children[0];
				if (node != null)
				{
					node.Data = value;
					return;
				}
			}
			UnknownNode newNode = new UnknownNode(value);
			bool ret = data.Children.Add(newNode);
		}

		/// <summary>
		/// 获取当前属性值（字节数组）
		/// </summary>
		public byte[] GetBytesValue()
		{
			if (data != null && data.Children.Count > 0)
			{
				UnknownNode node = (UnknownNode)data.Children[0];
				if (node != null)
				{
					// Returns a copy, so callers cannot change the stored bytes through the
					// result.
					return (byte[])node.Data.Clone();
				}
			}
			return new byte[0];
		}

		internal UnknownNode Content
		{
			get
			{
				// Throws InvalidOperationException when the property has no child. The cast throws
				// InvalidCastException if the first child is another node type.
				if (data.Children.Count <= 0)
				{
					throw new InvalidOperationException();
				}
				UnknownNode node = (UnknownNode)data.Children[0];
				if (node == null)
				{
					throw new InvalidOperationException();
				}
				return node;
			}

		}

		/// <summary>
		/// 返回当前属性值的数据编码类型
		/// </summary>
		private PropertyEncoding ReadEncoding()
		{
			return (PropertyEncoding)EndianAwareBinaryReader.ReadInt32(Content.Data, 0, endian);
		}

		private Encoding GetEncoding(PropertyEncoding encoding)
		{
			switch (encoding)
			{
				case PropertyEncoding.ASCII:
					return Encoding.ASCII;
				case PropertyEncoding.Unicode:
					// Unicode follows the property's byte order: big-endian UTF-16 for Endian.Big,
					// little-endian otherwise. Unrecognised flags fall back to Encoding.Default.
					if (endian == Endian.Big)
					{
						return Encoding.BigEndianUnicode;
					}
					else
					{
						return Encoding.Unicode;
					}
				case PropertyEncoding.UTF8:
					return Encoding.UTF8;
				case PropertyEncoding.UTF7:
					return Encoding.UTF8;
				default:
					return Encoding.Default;
			}
		}

		public void SetStringValue(PropertyEncoding encodingFlag, string value)
		{
			byte[] strBytes = GetEncoding(encodingFlag).GetBytes(value);

			int offset = 16;
			// Bytes 8 to 15 of the prefix stay zero; the text starts at 16.
			byte[] content = new byte[strBytes.Length + offset];
			EndianAwareBinaryWriter.WriteInt(content, 0, (int)encodingFlag, endian);
			EndianAwareBinaryWriter.WriteInt(content, 4, strBytes.Length, endian);
			Array.Copy(strBytes, 0, content, offset, strBytes.Length);
			if (data.Children.Count > 0)
			{
				UnknownNode node = (UnknownNode)data.Children[0];
				node.Data = content;
			}
			else
			{
				UnknownNode node = new UnknownNode(content);
				bool ret = data.Children.Add(node);
			}
		}

		/// <summary>
		/// 返回指定类型属性的值（字符串）
		/// </summary>
		public static string GetHohmChildValue(NodeContainer data, HohmKind type, Endian endian)
		{
			// Builds a temporary Property around each "hohm" child to read its kind. The first
			// match wins, and no match gives an empty string.
			foreach (INode node in data.Children)
			{
				if (node is NodeContainer)
				{
					NodeContainer hohmNode = (NodeContainer)node;
					if (hohmNode.Signature == "hohm")
					{
						Property prop = new Property(node, endian);
						if (prop.Kind == type)
						{
							return prop.GetStringValue();
						}
					}
				}
			}
			return String.Empty;
		}
	}

	public class Hohm
	{
		protected NodeContainer data;

		protected Endian endian;

		public Hohm(INode node, Endian endian)
		{
			this.endian = endian;
			this.data = iTunesLibrary.ConvertNodeContainer(node, "hohm");
		}

		/// <summary>
		/// 初始化新实例
		/// </summary>
		/// <param name="type">属性类型</param>
		/// <param name="Unkown1">未知属性标记，保存起来</param>
		/// <param name="Unkown2">未知属性标记，保存起来</param>
		/// <param name="endian">字节顺序</param>
		public Hohm(HohmKind type, int Unkown1, int Unkown2, Endian endian)
		{
			this.endian = endian;
			byte[] headerData = new byte[12];
			EndianAwareBinaryWriter.WriteInt(headerData, 0, (int)type, endian);
			EndianAwareBinaryWriter.WriteInt(headerData, 4, Unkown1, endian);
			EndianAwareBinaryWriter.WriteInt(headerData, 8, Unkown2, endian);
			this.data = new NodeContainer("hohm", headerData);
		}

		public HohmKind Kind
		{
			get
			{
				return (HohmKind)EndianAwareBinaryReader.ReadInt32(data.Header, 0, endian);
			}
		}

		public int Order
		{
			get
			{
				// Reads the same header field that the constructor fills from Unkown1.
				return EndianAwareBinaryReader.ReadInt32(data.Header, 4, endian);
			}
			set
			{
				EndianAwareBinaryWriter.WriteInt(data.Header, 4, value, endian);
			}
		}

		/// <summary>
		/// 暂时不知道有何用，所以放着先
		/// </summary>
		public int Unkown2
		{
			get
			{
				return EndianAwareBinaryReader.ReadInt32(data.Header, 8, endian);
			}
		}

		public INode Data
		{
			get
			{
				return data;
			}
		}
	}

}
