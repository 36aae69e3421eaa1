/*
 * Presents selected child containers of one NodeContainer as an indexed collection of IItem,
 * keeping an ArrayList in step with the container's children. The constructor scans the existing
 * children once. Containers carrying the element signature are wrapped by the subclass's InitItem,
 * and a plain Node carrying the counter signature becomes the header. After that, add and remove
 * events on the container rewrite the item count into the first four bytes of that header.
 */
using System;
using System.Collections;

namespace Syromex.iTunes
{
	public abstract class NodeItemsCollection : ICollection
	{
		protected NodeContainer nodeContainer;
		protected Node header;

		protected int headLength;

		private string serializeName;

		/// <summary>
		/// innerList实现了ICollection的基本项
		/// </summary>
		private ArrayList innerList = new ArrayList();

		protected Endian endian = Endian.Big;

		/// <summary>
		/// Items keep the container's child order. If several nodes carry the counter signature,
		/// the last one seen becomes the header. OnItemAdd runs for each found item during base
		/// construction, before the subclass constructor body has run.
		/// </summary>
		public NodeItemsCollection(NodeContainer nodeContainer, string elementSignature, string counterSignature, string serializeName, Endian endian, int headLength)
		{
			this.endian = endian;
			this.headLength = headLength;
			this.nodeContainer = nodeContainer;
			foreach (INode node in nodeContainer.Children)
			{
				if (node is NodeContainer)
				{
					NodeContainer item = (NodeContainer)node;
					if (item.Signature == elementSignature)
					{
						IItem tmpitem = InitItem(item);
						int index = innerList.Add(tmpitem);
						OnItemAdd(tmpitem);
					}
				}
				else if ((node is Node) && ((Node)node).Signature == counterSignature)
				{
					header = (Node)node;
				}
			}
			this.serializeName = serializeName;
			nodeContainer.NodeAdded += new NodeEventHandler(NodeCountChange);
			nodeContainer.NodeRemoved += new NodeEventHandler(NodeCountChange);
		}

		private void NodeCountChange(object sender, NodeEventArgs e)
		{
			// Writes the list's count, not the container's child count, so the list must already
			// be updated when the event fires.
			EndianAwareBinaryWriter.WriteInt(header.Header, 0, innerList.Count, endian);
		}

		protected abstract IItem InitItem(NodeContainer item);

		protected virtual void OnItemAdd(IItem item)
		{
		}

		protected virtual void OnItemRemove(IItem item)
		{
		}

		/// <summary>
		/// The item joins the list before the container, so if the container raises NodeAdded
		/// during Add, the count written by NodeCountChange already includes it.
		/// </summary>
		protected void InnerAdd(IItem item)
		{
			int index = innerList.Add(item);
			bool ret = nodeContainer.Children.Add(item.Data);
			OnItemAdd(item);
		}

		/// <summary>
		/// Returns true even when the item was absent, because ArrayList.Remove silently ignores
		/// missing items.
		/// </summary>
		public bool Remove(IItem item)
		{
			innerList.Remove(item);
			bool ret = nodeContainer.Children.Remove(item.Data);
			OnItemRemove(item);
			return true;
		}

		public bool RemoveAt(int index)
		{
			IItem item = this[index];
			return Remove(item);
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

		public string SerializeName
		{
			get
			{
				return serializeName;
			}
		}
	}
}
