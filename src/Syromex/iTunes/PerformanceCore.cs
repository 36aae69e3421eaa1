/*
 * Applies the same list-plus-container pattern to property nodes. The base class wraps every child
 * container carrying a given signature, keeps the wrappers in an ArrayList, and rewrites their
 * count into the first four bytes of the parent container's own header whenever the container
 * reports a child added or removed. PropertyCollection fixes the signature to "hohm", wraps
 * children as Property objects and adds lookups by HohmKind. Lookups scan linearly and stop at the
 * first match, so with duplicate kinds only the earliest is read, changed or removed. Adds and
 * removes go through InnerAdd and InnerRemove, so the list and the container's children change
 * together.
 */
using System;
using System.Collections;

namespace Syromex.iTunes
{
	public abstract class NodePropertiesCollection : ICollection
	{
		protected NodeContainer nodeContainer;

		/// <summary>
		/// innerList实现了ICollection的基本项
		/// </summary>
		private ArrayList innerList = new ArrayList();

		protected Endian endian;

		/// <summary>
		/// Non-container children and containers with other signatures stay in the container
		/// untouched and are not listed.
		/// </summary>
		public NodePropertiesCollection(NodeContainer nodeContainer, string propertySignature, Endian endian)
		{
			this.nodeContainer = nodeContainer;
			this.endian = endian;
			foreach (INode node in nodeContainer.Children)
			{
				if (node is NodeContainer)
				{
					NodeContainer item = (NodeContainer)node;
					if (item.Signature == propertySignature)
					{
						IItem tmpitem = InitItem(item);
						innerList.Add(tmpitem);
						OnItemAdd(tmpitem);
					}
				}
			}
			nodeContainer.NodeAdded += new NodeEventHandler(NodeCountChange);
			nodeContainer.NodeRemoved += new NodeEventHandler(NodeCountChange);
		}

		private void NodeCountChange(object sender, NodeEventArgs e)
		{
			// Unlike the item collection, this writes the count into the parent container's own
			// header at offset 0, which therefore must hold at least four bytes.
			EndianAwareBinaryWriter.WriteInt(nodeContainer.Header, 0, innerList.Count, endian);
		}

		protected abstract IItem InitItem(NodeContainer item);

		protected virtual void OnItemAdd(IItem item)
		{
		}

		protected virtual void OnItemRemove(IItem item)
		{
		}

		protected void InnerAdd(IItem item)
		{
			// The list is updated before the container so that a NodeAdded raised during
			// Children.Add sees the new count.
			int index = innerList.Add(item);
			bool ret = nodeContainer.Children.Add(item.Data);
			OnItemAdd(item);
		}

		protected bool InnerRemove(IItem item)
		{
			// ArrayList.Remove drops only the first occurrence and does nothing if the item is
			// absent; the method returns true either way.
			innerList.Remove(item);
			bool ret = nodeContainer.Children.Remove(item.Data);
			OnItemRemove(item);
			return true;
		}

		public bool RemoveAt(int index)
		{
			IItem item = this[index];
			return InnerRemove(item);
		}

		/// <summary>
		/// 根据索引访问指定的集合成员
		/// </summary>
		public IItem this[int index]
		{
			get
			{
				return (IItem)innerList[index];
			}
		}

		/// <summary>
		/// 将此集合的元素复制到数组中。
		/// </summary>
		/// <param name="array">要从此集合中复制的元素的数组。</param>
		/// <param name="index">byte数组的索引，从此位置开始进行粘贴。</param>
		public void CopyTo(Array array, int index)
		{
			innerList.CopyTo(array, index);
		}

		/// <summary>
		/// 进行枚举的时候使用
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return innerList.GetEnumerator();
		}

		/// <summary>
		/// 获取此集合中实际包含的元素数。ICollection实现
		/// </summary>
		public int Count
		{
			get
			{
				return innerList.Count;
			}
		}

		/// <summary>
		/// 获取一个值，该值指示对 ICollection 的访问是否同步（线程安全）。ICollection实现
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return innerList.IsSynchronized;
			}
		}

		/// <summary>
		/// 获取可用于同步 ICollection 访问权限的对象。ICollection实现
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return innerList.SyncRoot;
			}
		}
	}

	public class PropertyCollection : NodePropertiesCollection
	{
		public PropertyCollection(NodeContainer nodeContainer, Endian endian)
			: base(nodeContainer, "hohm", endian)
		{
		}

		protected override IItem InitItem(NodeContainer item)
		{
			return new Property(item, endian);
		}

		public void Add(HohmKind kind, string value)
		{
			// Feed URLs are stored as ASCII, Location as UTF-8, and every other kind as Unicode in
			// the collection's byte order.
			PropertyEncoding flag = PropertyEncoding.Unicode;
			if (kind == HohmKind.AlbumFeedURL || kind == HohmKind.FeedURL)
			{
				flag = PropertyEncoding.ASCII;
			}
			else if (kind == HohmKind.Location)
			{
				//如果这一项内容为中文，那么目前只能支持 UTF8 格式的编码
				flag = PropertyEncoding.UTF8;
			}
			Property item = new Property(kind, flag, value, endian);
			InnerAdd(item);
		}

		public void Add(HohmKind kind, byte[] value)
		{
			Property item = new Property(kind, value, endian);
			InnerAdd(item);
		}

		/// <summary>
		/// The loop casts each element to Property, so any other IItem in the list would raise
		/// InvalidCastException. Returns null when no element has the kind.
		/// </summary>
		public Property Find(HohmKind kind)
		{
			foreach (Property item in this)
			{
				if (item.Kind == kind)
				{
					return item;
				}
			}
			return null;
		}

		public string GetStringValue(HohmKind kind)
		{
			// A missing kind yields an empty string, indistinguishable from a stored empty value;
			// TryGetStringValue tells the two apart.
			Property item = Find(kind);
			if (item != null)
			{
				return item.GetStringValue();
			}
			return String.Empty;
		}

		public bool Remove(HohmKind kind)
		{
			Property item = Find(kind);
			if (item != null)
			{
				return InnerRemove(item);
			}
			return false;
		}

		public bool TryGetStringValue(HohmKind kind, out string value)
		{
			Property item = Find(kind);
			if (item != null)
			{
				value = item.GetStringValue();
				return true;
			}
			value = String.Empty;
			return false;
		}

		public void SafeSetStringValue(HohmKind kind, string value)
		{
			// Null or empty values are ignored: they neither clear an existing property nor add a
			// new one. An existing property keeps its own stored encoding, and only a new one gets
			// the encoding chosen by Add.
			if (!String.IsNullOrEmpty(value))
			{
				Property item = Find(kind);
				if (item != null)
				{
					item.SetStringValue(value);
				}
				else
				{
					Add(kind, value);
				}
			}
		}

		public byte[] GetBytesValue(HohmKind kind)
		{
			Property item = Find(kind);
			if (item != null)
			{
				return item.GetBytesValue();
			}
			return new byte[0];
		}

		public bool TryGetBytesValue(HohmKind kind, out byte[] value)
		{
			Property item = Find(kind);
			if (item != null)
			{
				value = item.GetBytesValue();
				return true;
			}
			// Reports absence as null, whereas GetBytesValue returns an empty array.
			value = null;
			return false;
		}

		public void SafeSetBytesValue(HohmKind kind, byte[] value)
		{
			// Unlike the string setter, this passes a null value on to an existing property. A
			// missing property is created only for non-null data.
			Property item = Find(kind);
			if (item != null)
			{
				item.SetBytesValue(value);
			}
			else if (value != null)
			{
				Add(kind, value);
			}
		}

		/// <summary>
		/// 测试指定类型的属性是否存在。
		/// </summary>
		public bool Contains(HohmKind kind)
		{
			return (Find(kind) != null);
		}
	}

}
