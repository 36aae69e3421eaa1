/*
 * Represents a container node: a 12-byte prefix of signature and two length fields, an opaque
 * header block, then a run of child nodes. Parse expects the caller to have consumed the signature
 * already; it reads the lengths and header, then hands the remaining span to the nested
 * NodesCollection, which calls NodeHelper.Parse repeatedly to build the children. Write emits the
 * same layout with both lengths recomputed from the current tree and passes each child to
 * NodeHelper.Write. NodesCollection keeps a reference to its owning container so that Add and
 * Remove can raise the owner's NodeAdded and NodeRemoved events.
 */
namespace Syromex.iTunes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    public class NodeContainer : INode
    {
        /// <summary>
        /// Fixed prefix of every container: a 4-byte signature, a 4-byte header length and a 4-byte
        /// total length, so the stored header length counts these 12 bytes plus Header.
        /// </summary>
        public const int HEAD_LENGTH = 12;
        string signature;
        byte[] header;
        long offset;
        NodesCollection nodesCollection;

        public NodeContainer() { nodesCollection = new NodesCollection(this); }

        public NodeContainer(string signature, byte[] header)
        {
            this.signature = signature;
            this.header = header;
            nodesCollection = new NodesCollection(this);
        }

        public bool Parse(BinaryReader reader, long length)
        {
            offset = reader.BaseStream.Position;
            // Starts at 4 because the caller has already read the signature, which still counts
            // toward both the header length and the caller's length budget.
            int readLength = 4;
            uint headerLength = reader.ReadUInt32();
            readLength += 4;
            uint totalLength = reader.ReadUInt32();
            readLength += 4;
            // A header length under 12 cannot even cover the fields already read, so parsing stops
            // here instead of computing a negative header size.
            if (headerLength < readLength)
                throw new ItlException("Invalid header length " + headerLength + " at offset " + offset + ".");
            long available = Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position);
            // Header gets whatever the header length leaves after the 12 fixed bytes, cut down to
            // what remains in the stream, so a truncated file yields a short Header.
            header = reader.ReadBytes((int)Math.Min(headerLength - readLength, available));
            readLength += header.Length;
            // Children get the smaller of the caller's remaining budget and the span that the
            // total length declares after the header. For example, header length 20, total length
            // 100 and budget 150 give an 8-byte Header and 80 bytes of children.
            bool success = nodesCollection.Parse(reader, Math.Min(length - readLength, totalLength - headerLength));
            return true;
        }

        public bool Write(BinaryWriter writer)
        {
            Util.WriteSignature(writer, Signature);
            // Both length fields are recomputed from the current Header and children rather than
            // copied from the parsed values, so edits to the tree are reflected in them.
            writer.Write(HEAD_LENGTH + header.Length);
            writer.Write(Size);
            writer.Write(header);
            bool success = nodesCollection.Write(writer);
            return true;
        }


        #region INode 成员

        public string Signature { get => signature; internal set => signature = value; }

        public byte[] Header { get => header; set => header = value; }

        public long Offset => offset;

        public int Size
        {
            get
            {
                // Sums recursively: 12 fixed bytes, then Header, then each child's own Size, which
                // for a nested container already includes its children. Header must be set, either
                // by Parse or by the two-argument constructor.
                int baseSize = HEAD_LENGTH + header.Length;
                foreach (INode node in Children)
                    baseSize += node.Size;
                return baseSize;
            }
        }

        public NodeContainer.NodesCollection Children => nodesCollection;

        #endregion

        protected virtual void OnNodeAdd(INode node)
        {
            // Reading the event into a local keeps the null check and the call working on the same
            // handler list.
            NodeEventHandler addEvent = NodeAdded;
            if (addEvent != null)
                addEvent(this, new NodeEventArgs(node));
        }

        protected virtual void OnNodeRemoved(INode node)
        {
            NodeEventHandler removeEvent = NodeRemoved;
            if (removeEvent != null)
                removeEvent(this, new NodeEventArgs(node));
        }

        public event NodeEventHandler NodeAdded;
        public event NodeEventHandler NodeRemoved;

        public class NodesCollection : ICollection
        {
            List<INode> innerList;
            NodeContainer parent;

            internal NodesCollection(NodeContainer parent)
            {
                this.parent = parent;
                innerList = new List<INode>();
            }

            internal bool Parse(BinaryReader reader, long length)
            {
                long readLength = 0;
                // Progress is counted by each child's Size rather than by stream position, so the
                // loop relies on Size matching the bytes that child consumed.
                while (readLength < length)
                {
                    INode subNode = NodeHelper.Parse(reader, length - readLength);
                    // A zero-size child stops the loop; otherwise readLength would never advance
                    // and the loop would not end.
                    if (subNode == null || subNode.Size <= 0)
                        break;
                    readLength += subNode.Size;
                    // Parsed children go straight into the list, so NodeAdded fires only for nodes
                    // added later through Add.
                    innerList.Add(subNode);
                }
                return true;
            }

            public bool Write(BinaryWriter writer)
            {
                foreach (var i in innerList)
                {
                    NodeHelper.Write(writer, i);
                }
                return true;
            }

            #region ICollection Members

            public bool Add(INode value)
            {
                innerList.Add(value);
                parent.OnNodeAdd(value);
                return true;
            }
            public bool Contains(INode value) => innerList.Contains(value);
            /// <summary>
            /// Clear raises no NodeRemoved events.
            /// </summary>
            public void Clear() => innerList.Clear();

            public bool Remove(INode value)
            {
                // NodeRemoved is raised whether or not the node was present; the return value
                // tells which.
                bool removed = innerList.Remove(value);
                parent.OnNodeRemoved(value);
                return removed;
            }
            /// <summary>
            /// Unlike Remove, RemoveAt raises no NodeRemoved event.
            /// </summary>
            public void RemoveAt(int index) => innerList.RemoveAt(index);

            public INode this[int index] => innerList[index];

            public void CopyTo(Array array, int index) => ((ICollection)innerList).CopyTo(array, index);
            public int Count => innerList.Count;
            public bool IsSynchronized => ((ICollection)innerList).IsSynchronized;
            public object SyncRoot => ((ICollection)innerList).SyncRoot;

            public IEnumerator GetEnumerator() => innerList.GetEnumerator();

            #endregion
        }
    }
}
